using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Hidden creature that reuses all WolfEvent behaviour: it appears on a free cell and blocks its
/// row and column while shown.
/// </summary>
public class FoxEvent : WolfEvent
{
    public FoxEvent(GameObject prefab, List< ActionWithGridEvent > actions, GameGrid grid, GameMap map, int enemyIndex)
        : base(prefab, actions, grid, map, enemyIndex)
    {
    }
}
