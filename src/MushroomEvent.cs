/*
 * Drives one entry of the map's enemy list as a mushroom object on the grid. While visible on a
 * filled, non-chameleon tile, a call of DoEventImpl recolors that tile to a different palette
 * color, records the old color for undo and hides the mushroom. Each later call advances the
 * hidden counter until it can relocate to an empty tile and reappear. hiddenCd is the shared
 * state: it is zero while visible and nonzero while hidden. ApplyState and SaveEnemy copy state
 * between event instances and keep a separate Enemy snapshot for resumed games.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;

public class MushroomEvent : GridEvent
{

    #region Constants

    private const int INITIAL_COUNTDOWN = 1;
    private const int MAX_HIDDEN_COUNTDOWN = 5;
    private const int HIDDEN_COUNTDOWN_RESET_VALUE = 0;
    private const int MAX_RANDOM_ATTEMPTS = 100;
    #endregion

    /// <summary>
    /// Set to 1 on hiding, then raised by one per call; on the call that finds it at 5, a move is
    /// tried, so relocation happens on the fifth call after hiding at the earliest.
    /// </summary>
    private int hiddenCd;
    protected System.Random generator;
    protected int enemyIndex;
    protected GameGrid.Point lastChangedPosition;
    protected GameObject mainPrefab;
    /// <summary>
    /// -1 together with a null lastChangedPosition means there is nothing to undo.
    /// </summary>
    protected int lastChangedColor = -1;

    /// <summary>
    /// if we saved game and resumed we need to save our previous state of enemy
    /// </summary>
    protected Enemy savedEnemyState;

    public MushroomEvent(GameObject prefab, List<ActionWithGridEvent> actions, GameGrid grid, GameMap map, int enemyIndex)
    { 
        actionsList = actions;
        this.Grid = grid;
        this.Map = map;
        StartCountDown = INITIAL_COUNTDOWN;
        CurrentCountDown = StartCountDown;
        IsCyclicEvent = true;
        this.enemyIndex = enemyIndex;
        mainPrefab = prefab;

        Map.enemies[enemyIndex] = map.enemies[enemyIndex];
        Map.enemies[enemyIndex].InitStartXY(map.width, map.height);

        generator = new System.Random();
        // CreateGO must run before MoveEnemy, because MoveEnemy positions GO.
        CreateGO();
        MoveEnemy();
        hiddenCd = HIDDEN_COUNTDOWN_RESET_VALUE;
    }

    protected MushroomEvent()
    {

    }
        
    private void CreateGO()
    {
        GO = UnityEngine.Object.Instantiate<GameObject>(mainPrefab, Grid.GetTilesParent());
        Map.enemies[enemyIndex].IsAlive = true;
        GO.transform.localScale = Grid.GetTilesScale() * SCALE_MULTIPLIER;
        // The new object is handed to every action as its only parent.
        var arr = new[] { GO };

        foreach (ActionWithGridEvent act in actionsList)
        {
            act.SetParents(arr);
        }
        hiddenCd = HIDDEN_COUNTDOWN_RESET_VALUE;
    }

    public override bool IsHidden()
    {
        return hiddenCd != HIDDEN_COUNTDOWN_RESET_VALUE;
    }

    protected override void DoEventImpl()
    {
        if(!IsHidden())
        {
            // A chameleon tile is left alone and the mushroom stays visible.
            if (Grid.IsTileChameleon(Map.enemies[enemyIndex].X, Map.enemies[enemyIndex].ReverseY))
            {
                return;
            }
            if(!Grid.IsTileEmpty(Map.enemies[enemyIndex].X, Map.enemies[enemyIndex].ReverseY))
            {
                int colorIndex = 0;
                if (Map.palette != null)
                {
                    // Rerolls until the index differs from the tile's current id, e.g. palette of
                    // 4, tile id 2: draws 2, then 0, so 0 is used.
                    do
                    {
                        colorIndex = generator.Next(0, Map.palette.Count);
                    }
                    while (Grid.GetTilesId(Map.enemies[enemyIndex].X, Map.enemies[enemyIndex].ReverseY) == colorIndex);
                }
                else
                {
                    // Without a palette nothing changes and the mushroom stays visible.
                    return;
                }
                // Read before ChangeTileColor below, otherwise undo would store the new color
                // instead of the old one.
                lastChangedColor = Grid.GetTilesId(Map.enemies[enemyIndex].X, Map.enemies[enemyIndex].ReverseY);
                lastChangedPosition = new GameGrid.Point(Map.enemies[enemyIndex].X, Map.enemies[enemyIndex].ReverseY);
                Grid.ChangeTileColor(Map.enemies[enemyIndex].X, Map.enemies[enemyIndex].ReverseY, colorIndex);
                hiddenCd++;
                HideMushroom(true);
            }
        }
        else
        {
            // If no position is found, hiddenCd stays at the maximum and the move is retried on
            // every later call.
            if (hiddenCd >= MAX_HIDDEN_COUNTDOWN)
            {
                if(ChooseNewPosition())
                {
                    hiddenCd = HIDDEN_COUNTDOWN_RESET_VALUE;
                    MoveEnemy();
                    HideMushroom(false);
                }
            }
            else
            {
                hiddenCd++;
            }
        }
    }



    private void HideMushroom(bool hide)
    {
        GO.SetActive(!hide);
    }

    /// <summary>
    /// Tries random cells first; after each failure attempt grows, and once it exceeds 100 (101
    /// failed draws) it scans row by row and takes the first match. It returns false if no cell
    /// qualifies, leaving the enemy's coordinates unchanged.
    /// </summary>
    private bool ChooseNewPosition()
    {
        int x, y;
        bool positionFound = false;
        int attempt = 0;
        while(true)
        {
            x = generator.Next(Map.width);
            y = generator.Next(Map.height);
            bool isOwnCell = x == Map.enemies[enemyIndex].X && y == Map.enemies[enemyIndex].Y;
            // The tile check uses the flipped row, e.g. height 8 and y 0 give grid row 7, while
            // the enemy check gets y as drawn.
            positionFound = Grid.AreCurrentAndInitialTilesEmpty(x, Map.height - y - 1) && !Grid.IsTileHasEnemy(x, y) 
                                                                                           && !isOwnCell;
            if (positionFound)
            {
                break;
            }
            attempt++;
            //after 100 attempts we just loop through grid to find at least one empty place
            if(attempt > MAX_RANDOM_ATTEMPTS)
            {
                for(int i = 0; i < Map.height; i++)
                {
                    for(int j = 0;  j < Map.width; j++)
                    {
                        isOwnCell = j == Map.enemies[enemyIndex].X && i == Map.enemies[enemyIndex].Y; 
                    positionFound =  Grid.AreCurrentAndInitialTilesEmpty(j, Map.height - i - 1) && 
                        !Grid.IsTileHasEnemy(j, i) && !isOwnCell;
                        if (positionFound)
                        {
                            x = j;
                            y = i;
                            break;
                        }
                    }
                    if(positionFound)
                    {
                        break;
                    }
                }
                // Ends the random search whether or not the scan found a cell.
                break;//just outer loop break
            }
        }
        if (positionFound)
        {
            Map.enemies[enemyIndex].X = x;
            Map.enemies[enemyIndex].Y = y;
        }
        return positionFound;
    }

    private void MoveEnemy()
    {
        Vector3 tmpPos = Grid.GetTilesPosition(Map.enemies[enemyIndex].X, Map.enemies[enemyIndex].ReverseY);
        // Depth is pinned so the mushroom keeps the same z order regardless of the tile position.
        tmpPos.z = DEPTH;
        GO.transform.localPosition = tmpPos;
    }

    public override void ApplyState(GridEvent source)
    {
        // Throws if the source is not a MushroomEvent; generator and actionsList become shared
        // references, not copies.
        MushroomEvent other = (MushroomEvent)source;
        actionsList = other.actionsList;
        CurrentCountDown = other.CurrentCountDown;
        Destroyed = other.Destroyed;
        enemyIndex = other.enemyIndex;
        generator = other.generator;
        Grid = other.Grid;
        hiddenCd = other.hiddenCd;
        IsCyclicEvent = other.IsCyclicEvent;
        Map = other.Map;
        StartCountDown = other.StartCountDown;
        Id = other.Id;
        lastChangedColor = other.lastChangedColor;
        lastChangedPosition = other.lastChangedPosition;
        // A source with no snapshot takes one from its current map entry, so a snapshot always
        // exists before it is installed.
        if(other.savedEnemyState == null)
        {
            other.SaveEnemy();
        }
        // The map entry becomes the source's snapshot object itself, and SaveEnemy then gives this
        // instance its own separate copy.
        Map.enemies[enemyIndex] = other.savedEnemyState;
        SaveEnemy();
    }

    public override void ResetSavedData()
    {
        // Clearing this forces the next ApplyState from this instance to take a fresh snapshot.
        savedEnemyState = null;
    }

    private void SaveEnemy()
    {
        // A new Enemy is built so later changes to the map entry do not alter the snapshot.
        savedEnemyState = new Enemy();
        savedEnemyState.CellIndex = Map.enemies[enemyIndex].CellIndex;
        savedEnemyState.IsAlive = Map.enemies[enemyIndex].IsAlive;
        savedEnemyState.type = Map.enemies[enemyIndex].type;
        savedEnemyState.InitBounds(Map.width, Map.height);
        savedEnemyState.X = Map.enemies[enemyIndex].X;
        savedEnemyState.Y = Map.enemies[enemyIndex].Y;
    }

    public override void UpdateGoPosition()
    {
        if (GO == null)
        {
            // CreateGO also resets hiddenCd, so a recreated mushroom is shown as visible.
            CreateGO();
        }
        MoveEnemy();
        HideMushroom(IsHidden());
    }

    protected override GridEvent GetEmptyEvent()
    {
        return new MushroomEvent();
    }

    public override void MoveEvent(int x, int y)
    {
        // Input stays disabled until the one-second tween finishes.
        InputManager.Instance.DisableInput();
        Map.enemies[enemyIndex].X = x;
        Map.enemies[enemyIndex].Y = y;
        Vector3 tmpPos = Grid.GetTilesPosition(Map.enemies[enemyIndex].X, Map.enemies[enemyIndex].ReverseY);
        tmpPos.z = DEPTH;
        GO.transform.DOLocalMove(tmpPos, 1f).OnComplete(()=>InputManager.Instance.EnableInput());
    }

    public override GameGrid.Point GetCoords()
    {
        // Returns the map Y, not the flipped grid row used for tile lookups.
        return new GameGrid.Point(Map.enemies[enemyIndex].X, Map.enemies[enemyIndex].Y);
    }

    public override void UndoLastAction()
    {
        // Restores only while the counter is at the reset value and a change is recorded, then
        // clears the record so a repeated undo does nothing.
        if(hiddenCd == HIDDEN_COUNTDOWN_RESET_VALUE && lastChangedPosition != null)
        {
            Grid.ChangeTileColor(lastChangedPosition.X, lastChangedPosition.Y, lastChangedColor);
            lastChangedPosition = null;
            lastChangedColor = -1;
        }
    }

    public override void UpdateUndoInfo(GridEvent gEvent)
    {
        // Throws if the given event is not a MushroomEvent.
        lastChangedColor = ((MushroomEvent)gEvent).lastChangedColor;
        lastChangedPosition = ((MushroomEvent)gEvent).lastChangedPosition;
    }

    public override bool IsPlaceAlwaysNeeded()
    {
        return false;
    }

    public override void DestroyGridEvent()
    {
        base.DestroyGridEvent();
        // The map entry is kept but marked dead after the base cleanup.
        Map.enemies[enemyIndex].IsAlive = false;
    }
}
