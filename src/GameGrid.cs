using UnityEngine;

using System.Collections.Generic;

/// <summary>
/// The board: one chip per cell, a picture to rebuild by dragging rows and columns. Tile
/// coordinates run x to the right and y upwards, so tile row y holds map row height - y - 1.
/// </summary>
public class GameGrid : MonoBehaviour
{
	public delegate void MoveCompletedAction();
	public delegate void EventCompleted( EventType eventType );
	public delegate void SmoothMoveCompleted( int dx, int dy );

	public enum EventType
	{
		SHUFFLE_START,
		SHUFFLE_FINISH,
		GAME_FINISH
	}

	public class Point
	{
		public Point( int x, int y )
		{
			X = x;
			Y = y;
		}

		public int X { get; set; }
		public int Y { get; set; }
	}

	public static readonly Color BASE_CHIP_COLOR = Color.white;

	/// <summary>
	/// The longer side of the board spans this many world units.
	/// </summary>
	private const float BOARD_SIZE_UNITS = 4.5f;

	/// <summary>
	/// A drag locks to a row or a column once it has gone this part of a cell.
	/// </summary>
	private const float DRAG_THRESHOLD = 0.25f;

	private const int MAX_SHUFFLE_ATTEMPTS = 10;

	public event MoveCompletedAction OnMoveComplete;
	public event EventCompleted OnEventComplete;
	public event SmoothMoveCompleted OnSmoothMoveComplete;

	public GridBlockList blockLst = new GridBlockList();

	private GameMap map;
	private Transform tilesParent;
	private ChipController[,] chips;
	private int[,] picture;

	private bool pressed;
	private bool dragging;
	private bool locked;
	private int dragX, dragY;
	private Vector3 dragStart;
	private float dragOffset;

	private bool settling;
	private bool shuffling;
	private int pendingSteps;

	public static GameGrid Instance { get; private set; }

	/// <summary>
	/// Until init, the level about to be played, so the moves limit can be shown from Awake.
	/// </summary>
	public GameMap CurrentMap
	{
		get { return map ?? GameData.Get().GetCurrentMap(); }
	}

	public int Width
	{
		get { return CurrentMap.width; }
	}

	public int Height
	{
		get { return CurrentMap.height; }
	}

	public float CellSizeUnits { get; private set; }
	public int MovesSinceStart { get; set; }
	public bool DisabledControl { get; set; }
	public bool LastLockedWasX { get; private set; }

	/// <summary>
	/// The board as it was before the last move.
	/// </summary>
	public TileView[,] SavedMap { get; private set; }

	void Awake()
	{
		Instance = this;
		tilesParent = new GameObject( "Tiles" ).transform;
		tilesParent.SetParent( transform, false );
	}

	void OnDestroy()
	{
		if ( Instance == this )
		{
			Instance = null;
		}
	}

	void Update()
	{
		if ( chips == null )
		{
			return;
		}

		if ( DisabledControl )
		{
			ResetDragPos();
		}

		ReadPointer();
		MoveChips();
	}

	public void init( GameMap map )
	{
		this.map = map;
		CellSizeUnits = BOARD_SIZE_UNITS / Mathf.Max( map.width, map.height );
		chips = new ChipController[map.width, map.height];
		picture = new int[map.width, map.height];
		List<Color> palette = map.isColored ? map.palette : null;

		for ( int y = 0; y < map.height; y++ )
		{
			for ( int x = 0; x < map.width; x++ )
			{
				picture[x, y] = map.getMapData( x, map.height - y - 1 );
				chips[x, y] = ChipController.Create( GetTilesPosition( x, y ), tilesParent.gameObject, picture[x, y], palette );
				chips[x, y].transform.localPosition = GetTilesPosition( x, y );
				chips[x, y].UpdateSize( Vector3.one * CellSizeUnits );
			}
		}
	}

	/// <summary>
	/// Mixes the picture with random row and column shifts; SHUFFLE_FINISH comes once the chips
	/// are in place.
	/// </summary>
	public void startShuffle()
	{
		RaiseEvent( EventType.SHUFFLE_START );

		// A board of one colour stays the picture however it is mixed.
		for ( int attempt = 0; attempt < MAX_SHUFFLE_ATTEMPTS && IsCompleted(); attempt++ )
		{
			for ( int i = 0; i < Width + Height; i++ )
			{
				bool row = Random.Range( 0, 2 ) == 0;
				Shift( row, Random.Range( 0, row ? Height : Width ), Random.Range( 1, row ? Width : Height ) );
			}
		}

		shuffling = true;
		settling = true;
	}

	public Transform GetTilesParent()
	{
		return tilesParent;
	}

	/// <summary>
	/// Local position in GetTilesParent of the cell, the board centred on it.
	/// </summary>
	public Vector3 GetTilesPosition( int x, int y )
	{
		return new Vector3( ( x - ( Width - 1 ) * 0.5f ) * CellSizeUnits, ( y - ( Height - 1 ) * 0.5f ) * CellSizeUnits, 0f );
	}

	public Vector3 GetTilesScale()
	{
		return chips[0, 0].Scale;
	}

	public int GetTilesId( int x, int y )
	{
		return chips[x, y].Id;
	}

	public bool IsTileEmpty( int x, int y )
	{
		return chips[x, y].Id < 0;
	}

	public bool AreCurrentAndInitialTilesEmpty( int x, int y )
	{
		return IsTileEmpty( x, y ) && picture[x, y] < 0;
	}

	public bool IsTileChameleon( int x, int y )
	{
		return chips[x, y].IsChameleon;
	}

	/// <summary>
	/// Takes enemy coordinates: y counts map rows from the top.
	/// </summary>
	public bool IsTileHasEnemy( int x, int y )
	{
		return CurrentMap.enemies != null && System.Array.Exists( CurrentMap.enemies, e => e.IsAlive && e.X == x && e.Y == y );
	}

	public void ChangeTileColor( int x, int y, int colorIndex )
	{
		chips[x, y].SetId( colorIndex );
	}

	/// <summary>
	/// A chameleon chip stands for any colour of the picture.
	/// </summary>
	public bool IsCompleted()
	{
		for ( int y = 0; y < Height; y++ )
		{
			for ( int x = 0; x < Width; x++ )
			{
				if ( chips[x, y].Id != picture[x, y] && !( chips[x, y].IsChameleon && picture[x, y] >= 0 ) )
				{
					return false;
				}
			}
		}

		return true;
	}

	public bool isInMove()
	{
		return settling || dragging;
	}

	/// <summary>
	/// Drops a drag in progress: its line goes back to its cells and a new drag needs a new press.
	/// </summary>
	public void ResetDragPos()
	{
		if ( dragging )
		{
			dragging = false;
			settling = true;
		}
	}

	public void ForceTilesPositions()
	{
		for ( int y = 0; y < Height; y++ )
		{
			for ( int x = 0; x < Width; x++ )
			{
				chips[x, y].transform.localPosition = GetTilesPosition( x, y );
			}
		}
	}

	/// <summary>
	/// Shifts a tile row one cell by dir (1 right, -1 left); the chip pushed out comes in at the
	/// other end.
	/// </summary>
	public void shiftHorizontal( int row, int dir )
	{
		Shift( true, row, dir );
		int entry = dir > 0 ? 0 : Width - 1;
		chips[entry, row].transform.localPosition = GetTilesPosition( entry - dir, row );
		settling = true;
	}

	/// <summary>
	/// Undo: puts back the chips, ids and chameleons of a saved board and gives the move back.
	/// </summary>
	public void RestoreToState( TileView[,] tilesMap )
	{
		for ( int y = 0; y < Height; y++ )
		{
			for ( int x = 0; x < Width; x++ )
			{
				TileView tile = tilesMap[x, y];
				chips[x, y] = tile.Chip;

				if ( tile.Chip.Id != tile.Id )
				{
					tile.Chip.SetId( tile.Id );
				}

				if ( tile.Chip.IsChameleon != tile.IsChameleon )
				{
					tile.Chip.IsChameleon = tile.IsChameleon;
				}
			}
		}

		ForceTilesPositions();
		MovesSinceStart = Mathf.Max( 0, MovesSinceStart - 1 );
	}

	/// <summary>
	/// The drag follows the first touch, else the mouse's left button, on the board.
	/// </summary>
	private void ReadPointer()
	{
		Touch[] touches = Input.touches;
		if ( touches.Length == 0 && !Input.GetMouseButton( 0 ) )
		{
			if ( dragging )
			{
				Release();
			}

			pressed = false;
			return;
		}

		Vector3 screen = touches.Length > 0 ? (Vector3)touches[0].position : Input.mousePosition;
		Vector3 local = tilesParent.InverseTransformPoint( Camera.main.ScreenToWorldPoint( screen ) );

		if ( !pressed )
		{
			pressed = true;
			Press( local );
		}
		else if ( dragging )
		{
			Drag( local );
		}
	}

	private void Press( Vector3 local )
	{
		dragX = Mathf.RoundToInt( local.x / CellSizeUnits + ( Width - 1 ) * 0.5f );
		dragY = Mathf.RoundToInt( local.y / CellSizeUnits + ( Height - 1 ) * 0.5f );
		dragging = !DisabledControl && !settling && !IsUnderPopup() && dragX >= 0 && dragX < Width && dragY >= 0 && dragY < Height;
		dragStart = local;
		dragOffset = 0f;
		locked = false;
	}

	/// <summary>
	/// A popup over the in-game screen (Pause, Fail, Debriefing, ...) takes the touch, not the board.
	/// </summary>
	private bool IsUnderPopup()
	{
		return UIViewManager.Instance != null && UIViewManager.Instance.Count > 1;
	}

	private void Drag( Vector3 local )
	{
		Vector3 delta = local - dragStart;

		if ( !locked )
		{
			if ( Mathf.Max( Mathf.Abs( delta.x ), Mathf.Abs( delta.y ) ) < CellSizeUnits * DRAG_THRESHOLD )
			{
				return;
			}

			locked = true;
			LastLockedWasX = Mathf.Abs( delta.x ) >= Mathf.Abs( delta.y );

			if ( LastLockedWasX ? blockLst.IsRowBlocked( dragY ) : blockLst.IsColBlocked( dragX ) )
			{
				dragging = false;
				return;
			}
		}

		dragOffset = LastLockedWasX ? delta.x : delta.y;
		PlaceLine();
	}

	/// <summary>
	/// Shows the dragged line moved by dragOffset; a chip pushed past one end shows at the other.
	/// </summary>
	private void PlaceLine()
	{
		int count = LastLockedWasX ? Width : Height;
		float length = count * CellSizeUnits;

		for ( int i = 0; i < count; i++ )
		{
			int x = LastLockedWasX ? i : dragX;
			int y = LastLockedWasX ? dragY : i;
			float start = ( i + 0.5f ) * CellSizeUnits;
			float shift = ( start + dragOffset ) % length;
			shift += ( shift < 0f ? length : 0f ) - start;

			Vector3 pos = GetTilesPosition( x, y );
			pos.x += LastLockedWasX ? shift : 0f;
			pos.y += LastLockedWasX ? 0f : shift;
			chips[x, y].transform.localPosition = pos;
		}
	}

	/// <summary>
	/// The line snaps to whole cells; a shift of one cell or more is one move.
	/// </summary>
	private void Release()
	{
		dragging = false;
		if ( !locked )
		{
			return;
		}

		settling = true;
		int steps = Mathf.RoundToInt( dragOffset / CellSizeUnits );
		if ( steps % ( LastLockedWasX ? Width : Height ) == 0 )
		{
			return;
		}

		SavedMap = GetState();
		Shift( LastLockedWasX, LastLockedWasX ? dragY : dragX, steps );
		MovesSinceStart++;
		pendingSteps = steps;
	}

	/// <summary>
	/// Turns a row (or a column) round by steps cells, towards higher x (or y) for positive steps.
	/// </summary>
	private void Shift( bool row, int index, int steps )
	{
		int count = row ? Width : Height;
		ChipController[] line = new ChipController[count];

		for ( int i = 0; i < count; i++ )
		{
			line[i] = row ? chips[i, index] : chips[index, i];
		}

		for ( int i = 0; i < count; i++ )
		{
			int to = ( ( i + steps ) % count + count ) % count;
			if ( row )
			{
				chips[to, index] = line[i];
			}
			else
			{
				chips[index, to] = line[i];
			}
		}
	}

	private TileView[,] GetState()
	{
		TileView[,] state = new TileView[Width, Height];
		for ( int y = 0; y < Height; y++ )
		{
			for ( int x = 0; x < Width; x++ )
			{
				state[x, y] = new TileView( chips[x, y] );
			}
		}

		return state;
	}

	/// <summary>
	/// Chips travel to their cells at kTilesSpeedMultiplier cells a second; a shuffle or a move
	/// finishes once all of them are there.
	/// </summary>
	private void MoveChips()
	{
		if ( !settling )
		{
			return;
		}

		float step = CellSizeUnits * Constants.kTilesSpeedMultiplier * Time.deltaTime;
		bool arrived = true;

		for ( int y = 0; y < Height; y++ )
		{
			for ( int x = 0; x < Width; x++ )
			{
				Transform tile = chips[x, y].transform;
				Vector3 target = GetTilesPosition( x, y );
				Vector3 pos = tile.localPosition;
				pos.x = Mathf.MoveTowards( pos.x, target.x, step );
				pos.y = Mathf.MoveTowards( pos.y, target.y, step );
				tile.localPosition = pos;
				arrived &= pos == target;
			}
		}

		if ( !arrived )
		{
			return;
		}

		settling = false;
		if ( shuffling )
		{
			shuffling = false;
			RaiseEvent( EventType.SHUFFLE_FINISH );
		}
		else if ( pendingSteps != 0 )
		{
			FinishMove();
		}
	}

	private void FinishMove()
	{
		int steps = pendingSteps;
		int dir = steps > 0 ? 1 : -1;
		pendingSteps = 0;

		for ( int i = 0; i < Mathf.Abs( steps ); i++ )
		{
			if ( OnSmoothMoveComplete != null )
			{
				OnSmoothMoveComplete( LastLockedWasX ? dir : 0, LastLockedWasX ? 0 : dir );
			}
		}

		// The picture is judged before the obstacles take their turn on OnMoveComplete.
		if ( IsCompleted() )
		{
			RaiseEvent( EventType.GAME_FINISH );
		}

		if ( OnMoveComplete != null )
		{
			OnMoveComplete();
		}
	}

	private void RaiseEvent( EventType eventType )
	{
		if ( OnEventComplete != null )
		{
			OnEventComplete( eventType );
		}
	}
}
