using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Creature living on empty cells: each turn it swims one cell up, down, left or right, picked at
/// random among the neighbours that are free now and in the picture and hold no other enemy.
/// </summary>
public class FishEvent : GridEvent
{
    private const int INITIAL_COUNTDOWN = 1;
    private const float MOVE_DURATION = 0.5f;
    private static readonly int[] STEP_X = { 1, -1, 0, 0 };
    private static readonly int[] STEP_Y = { 0, 0, 1, -1 };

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

    private bool IsFreeCell(int x, int y)
    {
        // Enemy Y and tile rows run in opposite directions.
        return x >= 0 && y >= 0 && x < Map.width && y < Map.height
            && Grid.AreCurrentAndInitialTilesEmpty(x, Map.height - y - 1) && !Grid.IsTileHasEnemy(x, y);
    }

    /// <summary>
    /// With no free neighbour the creature stays and no move callback runs.
    /// </summary>
    protected override void DoEventImpl()
    {
        var steps = new List<int>();
        for (int i = 0; i < STEP_X.Length; i++)
        {
            if (IsFreeCell(Fish.X + STEP_X[i], Fish.Y + STEP_Y[i]))
            {
                steps.Add(i);
            }
        }

        if (steps.Count == 0)
        {
            return;
        }

        int step = steps[generator.Next(steps.Count)];
        OnMoveSfx();
        MoveTo(Fish.X + STEP_X[step], Fish.Y + STEP_Y[step]);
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
        FishEvent fish = (FishEvent)source;
        actionsList = fish.actionsList;
        CurrentCountDown = fish.CurrentCountDown;
        Destroyed = fish.Destroyed;
        enemyIndex = fish.enemyIndex;
        generator = fish.generator;
        Grid = fish.Grid;
        IsCyclicEvent = fish.IsCyclicEvent;
        Map = fish.Map;
        StartCountDown = fish.StartCountDown;
        Id = fish.Id;

        // As MushroomEvent: the map gets the source's snapshot, this event keeps a fresh copy.
        if (fish.savedEnemyState == null)
        {
            fish.SaveEnemy();
        }
        Map.enemies[enemyIndex] = fish.savedEnemyState;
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
    /// Placed on a free cell at the start, see GameGridTimer.PrepareEventsStartPositions.
    /// </summary>
    public override bool IsPlaceAlwaysNeeded()
    {
        return true;
    }

    public override bool IsHidden()
    {
        return false;
    }
}
