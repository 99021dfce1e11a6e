using System.Collections.Generic;

/// <summary>
/// Rows (tile rows) and columns of the board that obstacles hold still: a drag on them does nothing.
/// </summary>
public class GridBlockList
{
	private readonly HashSet<int> blockedRows = new HashSet<int>();
	private readonly HashSet<int> blockedCols = new HashSet<int>();

	public void SetRowBlockedStatus( int row, bool blocked )
	{
		SetStatus( blockedRows, row, blocked );
	}

	public void SetColBlockedStatus( int col, bool blocked )
	{
		SetStatus( blockedCols, col, blocked );
	}

	public bool IsRowBlocked( int row )
	{
		return blockedRows.Contains( row );
	}

	public bool IsColBlocked( int col )
	{
		return blockedCols.Contains( col );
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
