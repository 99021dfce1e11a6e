/*
 * Fish-style event that passes every constructor argument to FishEvent and changes none of its
 * behaviour.
 */
using System.Collections.Generic;
using UnityEngine;


public class SeaHorseEvent : FishEvent
{
    public SeaHorseEvent(GameObject prefab, List< ActionWithGridEvent > actions, GameGrid grid, GameMap map, int enemyIndex)
        : base(prefab, actions, grid, map, enemyIndex)
    {
    }
}
