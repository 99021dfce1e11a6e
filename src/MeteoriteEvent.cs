/*
 * A volcano event variant: after the base constructor runs, it starts its iterations at 0, steps
 * by 1, places its effect at (0, 0.8) and marks the effect for destruction.
 */
using System.Collections.Generic;
using UnityEngine;

public class MeteoriteEvent : VolcanoEvent
{
    private const int INITIAL_COUNTDOWN = 1;

    public MeteoriteEvent(GameObject prefab,
                              GameObject effectPrefab,
                              List<ActionWithGridEvent> actions,
                              GameGrid grid,
                              GameMap map,
                              int cellIndex)
        : base(prefab, effectPrefab, actions, grid, map, cellIndex)
    {
        iterationsStart = InitialIterationStart;
        iterationsStep = 1;
        effectStartPos = new Vector3(0.0f, 0.8f);
        isEffectForDestroy = true;
    }

    protected override int InitialIterationStart
    {
        get
        {
            return 0;
        }
    }
}
