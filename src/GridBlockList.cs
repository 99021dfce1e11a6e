using System.Collections.Generic;

/// <summary>
/// Rows (tile rows) and columns of the board that obstacles hold still: a drag on them does nothing.
/// Frozen lines are kept apart, so an animal freeing its row and column leaves the ice in place.
/// </summary>
public class GridBlockList
{
	private readonly HashSet<int> blockedRows = new HashSet<int>();
	private readonly HashSet<int> blockedCols = new HashSet<int>();
	private readonly HashSet<int> frozenRows = new HashSet<int>();
	private readonly HashSet<int> frozenCols = new HashSet<int>();

	public void SetRowBlockedStatus( int row, bool blocked )
	{
		SetStatus( blockedRows, row, blocked );
	}

	public void SetColBlockedStatus( int col, bool blocked )
	{
		SetStatus( blockedCols, col, blocked );
	}

	public void SetRowFrozenStatus( int row, bool frozen )
	{
		SetStatus( frozenRows, row, frozen );
	}

	public void SetColFrozenStatus( int col, bool frozen )
	{
		SetStatus( frozenCols, col, frozen );
	}

	public bool IsRowBlocked( int row )
	{
		return blockedRows.Contains( row ) || frozenRows.Contains( row );
	}

	public bool IsColBlocked( int col )
	{
		return blockedCols.Contains( col ) || frozenCols.Contains( col );
	}

	private static void SetStatus( HashSet<int> lines, int line, bool blocked )
	{
		if ( blocked )
		{
			lines.Add( line );
		}
		else
		{
			lines.Remove( line );
		}
	}
}
