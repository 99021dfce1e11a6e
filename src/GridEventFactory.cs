using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds a board event for a line hazard or an enemy, with its follow-up actions in the order
/// given; the prefab arrays are indexed by position, so their inspector order must match the
/// indices used below.
/// </summary>
public class GridEventFactory : MonoBehaviour
{
    public GameObject[] effectsWithEventPrefabs;

    public GameObject[] effectorsPrefabs;

    public GameObject[] enemiesPrefabs;

    /// <summary>
    /// Returns null for any effector without a case here; countDown is accepted but not used by
    /// either overload.
    /// </summary>
    public GridEvent GetGridEvent(GameGrid grid, GameMap map, MapLineEffectors effector, int cellIndex, int countDown = 0)
    {
        switch (effector)
        {
            // A frozen road only gets a destroy action, so no frozen-effect prefab is needed and
            // effectsWithEventPrefabs is not touched.
            case MapLineEffectors.FrozenRoad:
                var ffActions = new List<ActionWithGridEvent>();
                ffActions.Add(new DestroyGridEventAction(null));
                return new FrozenLineEvent(effectorsPrefabs[0], ffActions, grid, map, cellIndex);
            case MapLineEffectors.Volcano:
                var vaActions = new List<ActionWithGridEvent>();
                // effectsWithEventPrefabs[0] is the shared frozen effect for every event below, so
                // slot 0 must always be filled; slots 1 to 3 belong to volcano, meteorite and
                // spider.
                vaActions.Add(new FrozenEventAction(effectsWithEventPrefabs[0]));
                // The volcano gets no destroy action, unlike the meteorite and spider.
                return new VolcanoEvent(effectorsPrefabs[1], effectsWithEventPrefabs[1], vaActions, grid, map, cellIndex);
            case MapLineEffectors.Meteorite:
                var meActions = new List<ActionWithGridEvent>();
                meActions.Add(new FrozenEventAction(effectsWithEventPrefabs[0]));
                meActions.Add(new DestroyGridEventAction(null));
                return new MeteoriteEvent(effectorsPrefabs[2], effectsWithEventPrefabs[2], meActions, grid, map, cellIndex);
            case MapLineEffectors.Spider:
                var spActions = new List<ActionWithGridEvent>();
                spActions.Add(new FrozenEventAction(effectsWithEventPrefabs[0]));
                spActions.Add(new DestroyGridEventAction(null));
                return new SpiderEvent(effectorsPrefabs[3], effectsWithEventPrefabs[3], spActions, grid, map, cellIndex);
            default:
                return null;
        }
    }

    /// <summary>
    /// enemyIndex must be a valid index into map.enemies; an enemy type without a case returns
    /// null.
    /// </summary>
    public GridEvent GetGridEvent(GameGrid grid, GameMap map, int enemyIndex, int countDown = 0)
    {
        switch (map.enemies[enemyIndex].type)
        {
            case EnemyType.Fish:
                var active1Actions = new List<ActionWithGridEvent>();
                active1Actions.Add(new FrozenEventAction(effectsWithEventPrefabs[0]));
                active1Actions.Add(new DestroyGridEventAction(null));
                return new FishEvent(enemiesPrefabs[0], active1Actions, grid, map, enemyIndex);
            case EnemyType.Jellyfish:
                var active2Actions = new List<ActionWithGridEvent>();
                active2Actions.Add(new FrozenEventAction(effectsWithEventPrefabs[0]));
                active2Actions.Add(new DestroyGridEventAction(null));
                return new JellyfishEvent(enemiesPrefabs[1], active2Actions, grid, map, enemyIndex);
            case EnemyType.Whale:
                var active3Actions = new List<ActionWithGridEvent>();
                // Whale, mushroom, star, UFO, seahorse and bat put the destroy action before the
                // frozen action, which is the reverse of fish and jellyfish, so the list order
                // differs between enemies.
                active3Actions.Add(new DestroyGridEventAction(null));
                active3Actions.Add(new FrozenEventAction(effectsWithEventPrefabs[0]));
                // The whale is the only enemy that takes an extra effect, from
                // effectsWithEventPrefabs[4].
                return new WhaleEvent(enemiesPrefabs[2], effectsWithEventPrefabs[4], active3Actions, grid, map, enemyIndex);
            case EnemyType.Wolf:
                var active4Actions = new List<ActionWithGridEvent>();
                // Wolf, fox and raccoon get only a destroy action and never use the frozen effect.
                active4Actions.Add(new DestroyGridEventAction(null));
                return new WolfEvent(enemiesPrefabs[3], active4Actions, grid, map, enemyIndex);
            case EnemyType.Fox:
                var active5Actions = new List<ActionWithGridEvent>();
                active5Actions.Add(new DestroyGridEventAction(null));
                return new FoxEvent(enemiesPrefabs[4], active5Actions, grid, map, enemyIndex);
            case EnemyType.Mushroom:
                var active6Actions = new List<ActionWithGridEvent>();
                active6Actions.Add(new DestroyGridEventAction(null));
                active6Actions.Add(new FrozenEventAction(effectsWithEventPrefabs[0]));
                return new MushroomEvent(enemiesPrefabs[5], active6Actions, grid, map, enemyIndex);
            case EnemyType.Star:
                var active7Actions = new List<ActionWithGridEvent>();
                active7Actions.Add(new DestroyGridEventAction(null));
                active7Actions.Add(new FrozenEventAction(effectsWithEventPrefabs[0]));
                return new StarEvent(enemiesPrefabs[6], active7Actions, grid, map, enemyIndex);
            case EnemyType.UFO:
                var active8Actions = new List<ActionWithGridEvent>();
                active8Actions.Add(new DestroyGridEventAction(null));
                active8Actions.Add(new FrozenEventAction(effectsWithEventPrefabs[0]));
                return new UFOEvent(enemiesPrefabs[7], active8Actions, grid, map, enemyIndex);
            case EnemyType.SeaHorse:
                var active9Actions = new List<ActionWithGridEvent>();
                active9Actions.Add(new DestroyGridEventAction(null));
                active9Actions.Add(new FrozenEventAction(effectsWithEventPrefabs[0]));
                return new SeaHorseEvent(enemiesPrefabs[8], active9Actions, grid, map, enemyIndex);
            case EnemyType.Raccoon:
                var active10Actions = new List<ActionWithGridEvent>();
                active10Actions.Add(new DestroyGridEventAction(null));
                return new RaccoonEvent(enemiesPrefabs[9], active10Actions, grid, map, enemyIndex);
            case EnemyType.Bat:
                var active11Actions = new List<ActionWithGridEvent>();
                active11Actions.Add(new DestroyGridEventAction(null));
                active11Actions.Add(new FrozenEventAction(effectsWithEventPrefabs[0]));
                return new BatEvent(enemiesPrefabs[10], active11Actions, grid, map, enemyIndex);
        }
        return null;
    }
}
