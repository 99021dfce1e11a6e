/*
 * Meteorite-style event that puts its line effect start 0.75 units up, clears the effect-destroy
 * flag, and plays the spider sound for its action.
 */
using System.Collections.Generic;
using UnityEngine;


public class SpiderEvent : MeteoriteEvent
{
    public SpiderEvent(GameObject prefab, GameObject effectPrefab, List< ActionWithGridEvent > actions, GameGrid grid, GameMap map, int cellIndex)
    : base(prefab, effectPrefab, actions, grid, map, cellIndex)
    {
        effectStartPos = new Vector3(0f, 0.75f);
        isEffectForDestroy = false;
    }

    protected override void PlaySFX()
    {
        SFX.SpiderAction();
    }
}
