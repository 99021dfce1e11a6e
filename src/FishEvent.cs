using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Creature living in the holes of the picture: each turn it swims to another cell picked at random
/// among those empty now and in the picture and without an enemy.
/// </summary>
public class FishEvent : GridEvent
{
    private const int INITIAL_COUNTDOWN = 1;
    private const float MOVE_DURATION = 0.5f;

    protected System.Random generator;
    protected int enemyIndex;
    protected GameObject mainPrefab;
    protected Enemy savedEnemyState;

    public FishEvent(GameObject prefab, List<ActionWithGridEvent> actions, GameGrid grid, GameMap map, int enemyIndex)
    {
        actionsList = actions;
        Grid = grid;
        Map = map;
        StartCountDown = INITIAL_COUNTDOWN;
        CurrentCountDown = StartCountDown;
        IsCyclicEvent = true;
        this.enemyIndex = enemyIndex;
        mainPrefab = prefab;
        Map.enemies[enemyIndex].InitStartXY(Map.width, Map.height);
        generator = new System.Random();

        UpdateGoPosition();
    }

    protected FishEvent()
    {
    }

    private Enemy Fish => Map.enemies[enemyIndex];

    private void CreateGO()
    {
        GO = Object.Instantiate(mainPrefab, Grid.GetTilesParent());
        Fish.IsAlive = true;
        GO.transform.localScale = GetGOScale();
        var objects = new[] { GO };

        foreach (ActionWithGridEvent act in actionsList)
        {
            act.SetParents(objects);
        }
    }

    private Vector3 GetGOLocalPosition()
    {
        Vector3 pos = Grid.GetTilesPosition(Fish.X, Fish.ReverseY);
        pos.z = DEPTH;
        return pos;
    }

    /// <summary>
    /// With no free cell the creature stays and no move callback runs.
    /// </summary>
    protected override void DoEventImpl()
    {
        var cells = new List<GameGrid.Point>();
        for (int y = 0; y < Map.height; y++)
        {
            for (int x = 0; x < Map.width; x++)
            {
                // Enemy Y and tile rows run in opposite directions.
                if ((x != Fish.X || y != Fish.Y) && Grid.AreCurrentAndInitialTilesEmpty(x, Map.height - y - 1)
                    && !Grid.IsTileHasEnemy(x, y))
                {
                    cells.Add(new GameGrid.Point(x, y));
                }
            }
        }

        if (cells.Count == 0)
        {
            return;
        }

        GameGrid.Point cell = cells[generator.Next(cells.Count)];
        OnMoveSfx();
        MoveTo(cell.X, cell.Y);
    }

    /// <summary>
    /// Input stays off until the tween ends; the coordinates change at once.
    /// </summary>
    private void MoveTo(int x, int y)
    {
        InputManager.Instance.DisableInput();
        Fish.X = x;
        Fish.Y = y;
        GO.transform.DOLocalMove(GetGOLocalPosition(), MOVE_DURATION).OnComplete(OnMoveCompletedCallback);
    }

    protected virtual void OnMoveCompletedCallback()
    {
        InputManager.Instance.EnableInput();
    }

    protected virtual void OnMoveSfx()
    {
    }

    /// <summary>
    /// Follows its shifted row; coordinates wrap at the edges, e.g. -1 becomes width - 1.
    /// </summary>
    public override void MoveEvent(int x, int y)
    {
        x = (x >= Map.width) ? 0 : (x < 0) ? Map.width - 1 : x;
        y = (y >= Map.height) ? 0 : (y < 0) ? Map.height - 1 : y;
        MoveTo(x, y);
    }

    public override GameGrid.Point GetCoords()
    {
        return new GameGrid.Point(Fish.X, Fish.Y);
    }

    public override void ApplyState(GridEvent source)
    {
        FishEvent other = (FishEvent)source;
        actionsList = other.actionsList;
        CurrentCountDown = other.CurrentCountDown;
        Destroyed = other.Destroyed;
        enemyIndex = other.enemyIndex;
        generator = other.generator;
        Grid = other.Grid;
        IsCyclicEvent = other.IsCyclicEvent;
        Map = other.Map;
        StartCountDown = other.StartCountDown;
        Id = other.Id;

        // As MushroomEvent: the map gets the source's snapshot, this event keeps a fresh copy.
        if (other.savedEnemyState == null)
        {
            other.SaveEnemy();
        }
        Map.enemies[enemyIndex] = other.savedEnemyState;
        SaveEnemy();
    }

    private void SaveEnemy()
    {
        savedEnemyState = new Enemy();
        savedEnemyState.CellIndex = Fish.CellIndex;
        savedEnemyState.IsAlive = Fish.IsAlive;
        savedEnemyState.type = Fish.type;
        savedEnemyState.InitBounds(Map.width, Map.height);
        savedEnemyState.X = Fish.X;
        savedEnemyState.Y = Fish.Y;
    }

    public override void ResetSavedData()
    {
        savedEnemyState = null;
    }

    public override void UpdateGoPosition()
    {
        if (GO == null)
        {
            CreateGO();
        }
        GO.transform.localPosition = GetGOLocalPosition();
    }

    protected override GridEvent GetEmptyEvent()
    {
        return new FishEvent();
    }

    public override void UndoLastAction() {}

    public override void UpdateUndoInfo(GridEvent gEvent) {}

    public override void DestroyGridEvent()
    {
        base.DestroyGridEvent();
        Fish.IsAlive = false;
    }

    /// <summary>
    /// Starts on its map cell: a shuffled board seldom has a free cell, where
    /// GameGridTimer.PrepareEventsStartPositions would destroy it.
    /// </summary>
    public override bool IsPlaceAlwaysNeeded()
    {
        return false;
    }

    public override bool IsHidden()
    {
        return false;
    }
}
