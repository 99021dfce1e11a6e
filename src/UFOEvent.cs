/*
 * Fish-style event whose only change from FishEvent is playing the UFO moving sound when it moves.
 */
using System.Collections.Generic;
using UnityEngine;


public class UFOEvent : FishEvent
{
    private const int INITIAL_COUNTDOWN = 1;

    public UFOEvent(GameObject prefab, List< ActionWithGridEvent > actions, GameGrid grid, GameMap map, int enemyIndex)
        : base(prefab, actions, grid, map, enemyIndex)
    {
    }

    protected override void OnMoveSfx()
    {
        SFX.UfoMoving();
    }
}
