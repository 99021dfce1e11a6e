using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Ice over a whole column or row (cellIndex counts the columns first, then the rows, as
/// GameMap.Effectors does): the line cannot be moved while the ice stands; a destroy action
/// removes it.
/// </summary>
public class FrozenLineEvent : GridEvent
{
    private const int INITIAL_COUNTDOWN = 1;

    protected int cellIndex;
    protected GameObject mainPrefab;

    public FrozenLineEvent(GameObject prefab, List<ActionWithGridEvent> actions, GameGrid grid, GameMap map, int cellIndex)
    {
        actionsList = actions;
        Grid = grid;
        Map = map;
        StartCountDown = INITIAL_COUNTDOWN;
        CurrentCountDown = StartCountDown;
        IsCyclicEvent = true;
        this.cellIndex = cellIndex;
        mainPrefab = prefab;

        UpdateGoPosition();
    }

    protected FrozenLineEvent()
    {
    }

    public bool IsColumn => cellIndex < Map.width;

    /// <summary>
    /// Row of a row line counted like enemy Y; the tile row is mirrored from it.
    /// </summary>
    private int Row => cellIndex - Map.width;

    private int TileRow => Map.height - Row - 1;

    private void CreateGO()
    {
        GO = Object.Instantiate(mainPrefab, Grid.GetTilesParent());
        GO.transform.localScale = GetGOScale();

        // Centred on the line.
        Vector3 pos = IsColumn
            ? (Grid.GetTilesPosition(cellIndex, 0) + Grid.GetTilesPosition(cellIndex, Map.height - 1)) / 2f
            : (Grid.GetTilesPosition(0, TileRow) + Grid.GetTilesPosition(Map.width - 1, TileRow)) / 2f;
        pos.z = DEPTH;
        GO.transform.localPosition = pos;

        var objects = new[] { GO };
        foreach (ActionWithGridEvent act in actionsList)
        {
            act.SetParents(objects);
        }
    }

    private void SetBlocked(bool blocked)
    {
        if (IsColumn)
        {
            Grid.blockLst.SetColFrozenStatus(cellIndex, blocked);
        }
        else
        {
            Grid.blockLst.SetRowFrozenStatus(TileRow, blocked);
        }
    }

    /// <summary>
    /// The line only holds still while the ice stands; nothing happens on its turn.
    /// </summary>
    protected override void DoEventImpl()
    {
    }

    public override void DestroyGridEvent()
    {
        base.DestroyGridEvent();
        SetBlocked(false);
    }

    public override void ApplyState(GridEvent source)
    {
        FrozenLineEvent line = (FrozenLineEvent)source;
        actionsList = line.actionsList;
        cellIndex = line.cellIndex;
        CurrentCountDown = line.CurrentCountDown;
        Destroyed = line.Destroyed;
        Grid = line.Grid;
        IsCyclicEvent = line.IsCyclicEvent;
        Map = line.Map;
        StartCountDown = line.StartCountDown;
        Id = line.Id;
    }

    /// <summary>
    /// Undo brings a destroyed line back with its object and block.
    /// </summary>
    public override void UpdateGoPosition()
    {
        if (GO == null)
        {
            CreateGO();
        }
        SetBlocked(true);
    }

    protected override GridEvent GetEmptyEvent()
    {
        return new FrozenLineEvent();
    }

    public override void ResetSavedData() {}

    public override void MoveEvent(int x, int y) {}

    /// <summary>
    /// The coordinate along the line is -1, so the line never matches a cell.
    /// </summary>
    public override GameGrid.Point GetCoords()
    {
        return IsColumn ? new GameGrid.Point(cellIndex, -1) : new GameGrid.Point(-1, Row);
    }

    public override void UndoLastAction() {}

    public override void UpdateUndoInfo(GridEvent gEvent) {}

    public override bool IsPlaceAlwaysNeeded()
    {
        return false;
    }

    public override bool IsHidden()
    {
        return false;
    }
}
