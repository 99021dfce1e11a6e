/*
 * Hidden-creature event that alternates between hidden and shown on each event step. When showing,
 * it picks a random free cell, moves its object there and plays the HiddenEnemyController
 * animation. While shown, it marks its row and column as blocked in Grid.blockLst; hiding, moving
 * and destroying clear those marks. Position lives in Map.enemies[enemyIndex]: Y is the map row,
 * and ReverseY is the grid row used for tiles, depth and blocking. ApplyState and SaveEnemy keep a
 * copied Enemy snapshot so state can be restored from another instance.
 */
using System.Collections.Generic;
using UnityEngine;


public class WolfEvent : GridEvent
{
	private const int INITIAL_COUNTDOWN = 1;
	/// <summary>
	/// Random draws tried before falling back to a full scan of the grid.
	/// </summary>
	private const int MAX_RANDOM_ATTEMPTS = 100;
	private const int WOLF_DEPTH = 100;
    
	/// <summary>
	/// Whether the creature is visible; IsHidden returns its inverse, and the blocked row and
	/// column follow it.
	/// </summary>
	private bool	shown		= false;
    protected System.Random generator = null;
	protected int			enemyIndex	= -1;
	protected GameObject	mainPrefab	= null;
	/// <summary>
	/// Copy of the enemy taken by SaveEnemy; null until the first ApplyState, and set back to null
	/// by ResetSavedData.
	/// </summary>
	protected Enemy savedEnemyState = null;

	public WolfEvent(GameObject prefab, List< ActionWithGridEvent > actions, GameGrid grid, GameMap map, int enemyIndex)
	{
		actionsList				= actions;
		Grid					= grid;
		Map						= map;

		StartCountDown			= INITIAL_COUNTDOWN;
		CurrentCountDown		= StartCountDown;
		IsCyclicEvent			= true;
		this.enemyIndex			= enemyIndex;
		mainPrefab				= prefab;
		Map.enemies[enemyIndex] = Map.enemies[enemyIndex];
		// Start coordinates are set before CreateGO and MoveEnemy read them; the creature begins
		// hidden with nothing blocked.
		Map.enemies[enemyIndex].InitStartXY(Map.width, Map.height);
        generator = new System.Random();

        CreateGO();

		shown = false;

		MoveEnemy();
		PlayAnimation();
	}

	protected WolfEvent()
	{
	}

	private void CreateGO()
	{
		GO								= GameObject.Instantiate(mainPrefab, Grid.GetTilesParent());
		// Creating the object also marks the enemy alive; DestroyGridEvent clears it.
		Map.enemies[enemyIndex].IsAlive = true;

		GO.transform.localScale				= Grid.GetTilesScale() * SCALE_MULTIPLIER;

		GameObject[]	objects				= new GameObject[1] { GO };
		foreach (var ev in actionsList)
		{
			ev.SetParents(objects);
		}
	}


	protected override void DoEventImpl()
	{
		// If no free cell exists, the creature stays hidden, no animation plays, and the block
		// calls below clear its row and column.
		shown = ! shown;
		if (shown)
		{
			if (ChooseNewPosition())
			{
				MoveEnemy();
				PlayAnimation();
			}
			else
			{
				shown = false;
			}
		}
		else
		{
            PlayAnimation();
        }

        // Blocking follows shown at the enemy's current grid row and column: set when it appears,
        // cleared when it hides.
        Grid.blockLst.SetRowBlockedStatus(Map.enemies[enemyIndex].ReverseY, shown);
        Grid.blockLst.SetColBlockedStatus(Map.enemies[enemyIndex].X, shown);
    }

    private bool ChooseNewPosition()
	{
		int x, y;
		bool result = false;
		int attempts = 0;
		// Up to 101 random draws are tried, since attempts exceeds MAX_RANDOM_ATTEMPTS only after
		// the 101st miss.
		while (true)
		{
			x = generator.Next(Map.width);
			y = generator.Next(Map.height);

			bool isOtherCell = (x != Map.enemies[enemyIndex].X || y != Map.enemies[enemyIndex].Y);
			// A cell qualifies if its tile is empty now and initially, no enemy stands at (x, y),
			// and it is not the current cell. The tile is found at grid row Map.height - y - 1, so
			// height 6 and y = 0 check grid row 5.
			result =	Grid.AreCurrentAndInitialTilesEmpty(x, Map.height - y - 1) &&
						!Grid.IsTileHasEnemy(x, y) &&
						isOtherCell;
			if (result)
			{
				break;
			}
            
            attempts++;
			if (attempts > MAX_RANDOM_ATTEMPTS)
			{
				// The fallback scans row by row from row 0 and takes the first qualifying cell;
				// the outer loop then ends whether or not one was found.
				for (int i = 0; i < Map.height; i++)
				{
					for (int j = 0; j < Map.width; j++)
					{
						isOtherCell = (j != Map.enemies[enemyIndex].X || i != Map.enemies[enemyIndex].Y);
						result =	Grid.AreCurrentAndInitialTilesEmpty(j, Map.height - i - 1) &&
									!Grid.IsTileHasEnemy(j, i) &&
									isOtherCell;
						if (result)
						{
							x = j;
							y = i;
							break;
						}
					}
					if (result)
					{
						break;
					}
				}
				break;
			}
		}

		// X and Y are written only on success; on failure the creature keeps its cell.
		if (result)
		{
			Map.enemies[enemyIndex].X = x;
			Map.enemies[enemyIndex].Y = y;
		}

		return result;
	}


	private void MoveEnemy()
	{
		Vector3 pos						= Grid.GetTilesPosition(Map.enemies[enemyIndex].X, Map.enemies[enemyIndex].ReverseY);
		// Depth grows with the grid row: ReverseY 2 gives z = 300.
		pos.z = WOLF_DEPTH * (Map.enemies[enemyIndex].ReverseY + 1);
		GO.transform.localPosition		= pos;
	}

	private void PlayAnimation(HiddenEnemyController.AfterAnimationAction callback = null)
	{ 
        var hiddenEnemy = GO.GetComponent(typeof(HiddenEnemyController)) as HiddenEnemyController;
        // The controller gets the inverse of shown and an optional callback to run after the
        // animation.
        hiddenEnemy.PlayAnimation(!shown, callback);
    }

    public override void ApplyState(GridEvent source)
	{
		WolfEvent other					= (WolfEvent)source;

		actionsList						= other.actionsList;
		CurrentCountDown				= other.CurrentCountDown;
		Destroyed						= other.Destroyed;
		enemyIndex						= other.enemyIndex;
		generator						= other.generator;
		Grid							= other.Grid;
		IsCyclicEvent					= other.IsCyclicEvent;
		Map								= other.Map;
		StartCountDown					= other.StartCountDown;
		Id								= other.Id;

		// First sync from a source without a snapshot: the source and this instance each save a
		// copy of the current enemy.
		if (other.savedEnemyState == null)
		{
			other.SaveEnemy();
			shown						= other.shown;
			SaveEnemy();
		}
		else
		{
			// Later syncs clear the old blocked row and column before the enemy is replaced by the
			// source's snapshot, then reapply blocking at the restored position if shown.
			if (shown == true)
			{
                Grid.blockLst.SetRowBlockedStatus(Map.enemies[enemyIndex].ReverseY, false);
                Grid.blockLst.SetColBlockedStatus(Map.enemies[enemyIndex].X, false);
            }
			shown					= other.shown;
			// The map entry becomes the source's snapshot object itself; SaveEnemy then gives this
			// instance its own copy.
			Map.enemies[enemyIndex]	= other.savedEnemyState;
			SaveEnemy();
			if (shown == true)
			{
                Grid.blockLst.SetRowBlockedStatus(Map.enemies[enemyIndex].ReverseY, shown);
                Grid.blockLst.SetColBlockedStatus(Map.enemies[enemyIndex].X, shown);
            }
		}
	}

	private void SaveEnemy()
	{
		savedEnemyState					= new Enemy();
		savedEnemyState.CellIndex		= Map.enemies[enemyIndex].CellIndex;
		savedEnemyState.IsAlive			= Map.enemies[enemyIndex].IsAlive;
		savedEnemyState.type			= Map.enemies[enemyIndex].type;
		savedEnemyState.InitBounds(Map.width, Map.height);
		savedEnemyState.X				= Map.enemies[enemyIndex].X;
		savedEnemyState.Y				= Map.enemies[enemyIndex].Y;
	}

	public override void ResetSavedData()
	{
		// With the snapshot cleared, the next ApplyState that uses this instance as its source
		// takes the first-sync branch.
		savedEnemyState					= null;
	}

	public override void UpdateGoPosition()
	{
		if (GO == null)
		{
			CreateGO();
		}
		MoveEnemy();
		PlayAnimation();
	}

	protected override GridEvent GetEmptyEvent()
	{
		return new WolfEvent();
	}

	public override void MoveEvent(int x, int y)
	{
		// Only a shown creature moves, and its old row and column are unblocked first.
		if (shown)
		{
            Grid.blockLst.SetRowBlockedStatus(Map.enemies[enemyIndex].ReverseY, !shown);
            Grid.blockLst.SetColBlockedStatus(Map.enemies[enemyIndex].X, !shown);
        }
		else
		{
			return;		// Wasn't shown before...
		}

		// Coordinates wrap by one step: with width 5, x = 5 becomes 0 and x = -1 becomes 4.
		x = (x >= Map.width) ? 0: (x<0) ? Map.width-1: x;
		y = (y >= Map.height) ? 0: (y<0) ? Map.height-1: y;

		// If the target is occupied, the creature hides in place and its row and column stay
		// unblocked.
		if (!Grid.AreCurrentAndInitialTilesEmpty(x, Map.height - y - 1) || Grid.IsTileHasEnemy(x, y))
		{
			shown = false;
			PlayAnimation();
			return;
		}

		Map.enemies[enemyIndex].X = x;
		Map.enemies[enemyIndex].Y = y;
		shown = false;

		// It hides first; the callback moves the object, blocks the new row and column and plays
		// the show animation.
		PlayAnimation(()=>
		{
			MoveEnemy();
			shown = true;
            Grid.blockLst.SetRowBlockedStatus(Map.enemies[enemyIndex].ReverseY, shown);
            Grid.blockLst.SetColBlockedStatus(Map.enemies[enemyIndex].X, shown);
            PlayAnimation();
		});
	}

	public override GameGrid.Point GetCoords()
	{
		return new GameGrid.Point(Map.enemies[enemyIndex].X, Map.enemies[enemyIndex].Y);
	}

	public override void UndoLastAction() {}

	public override void UpdateUndoInfo(GridEvent gEvent) {}

	public override void DestroyGridEvent()
	{
		base.DestroyGridEvent();
		// The row and column are cleared even if the creature was hidden.
		Map.enemies[enemyIndex].IsAlive = false;
        Grid.blockLst.SetRowBlockedStatus(Map.enemies[enemyIndex].ReverseY, false);
        Grid.blockLst.SetColBlockedStatus(Map.enemies[enemyIndex].X, false);

        DeathAnimation();
	}

	private void DeathAnimation()
	{
	}

	public override bool IsPlaceAlwaysNeeded()
	{
		return false;
	}

	public override bool IsHidden()
	{
		return !shown;
	}
}
