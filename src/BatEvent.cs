using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Flying creature that keeps all FishEvent behaviour; it can be frozen and destroyed like the fish.
/// </summary>
public class BatEvent : FishEvent
{
    public BatEvent(GameObject prefab, List< ActionWithGridEvent > actions, GameGrid grid, GameMap map, int enemyIndex)
        : base(prefab, actions, grid, map, enemyIndex)
    {
    }
}
