/*
 * A FishEvent under its own type; the constructor forwards every argument to FishEvent unchanged
 * and adds no behaviour of its own.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class JellyfishEvent : FishEvent
{
    private const int INITIAL_COUNTDOWN = 1;

    public JellyfishEvent(GameObject prefab,
                              List<ActionWithGridEvent> actions,
                              GameGrid grid,
                              GameMap map,
                              int enemyIndex)
        : base(prefab, actions, grid, map, enemyIndex)
    {
    }
}
