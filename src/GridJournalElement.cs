/*
 * Records one journal entry: a tile layout plus data-only copies of grid events, taken with saved
 * data cleared before and after copying, so both the stored copy and the live event start clean.
 */
using System.Collections;
using System.Collections.Generic;

public class GridJournalElement
{
    public GridJournalElement(TileView[,] tilesMap)
    {
        TilesMap = tilesMap;
        GridEvents = new List<GridEvent>();
    }

    public TileView[,] TilesMap { get; private set; }
    private List<GridEvent> GridEvents { get; set; }

    public GridEvent AddGridEvent(GridEvent gEvent)
    {
        gEvent.ResetSavedData();
        GridEvent gridEventClone = gEvent.CloneOnlyData();
        GridEvents.Add(gridEventClone);
        gEvent.ResetSavedData();
        return gridEventClone;
    }

    public IEnumerable GetAllGridEvents()
    {
        return GridEvents;
    }
}
