/*
 * Builds GridEvent objects for map line effectors and for enemies, giving each one a prefab chosen
 * by fixed array position and a freshly made list of follow-up actions. The effector overload
 * switches on the MapLineEffectors value, and the enemy overload switches on the type of
 * map.enemies[enemyIndex]. Both return null for a kind they do not handle. The three prefab arrays
 * are filled in the Unity inspector and every case indexes them directly, so each array must be
 * long enough for the highest index its cases use.
 */
using System.Collections.Generic;
using UnityEngine;

public class GridEventFactory : MonoBehaviour
{
    /// <summary>
    /// Element 0 feeds every FrozenEventAction built here; elements 1 to 4 are the secondary effect
    /// prefabs for the volcano, meteorite, spider and whale events.
    /// </summary>
    public GameObject[] effectsWithEventPrefabs;

    /// <summary>
    /// Indexed by effector: 0 frozen road, 1 volcano, 2 meteorite, 3 spider.
    /// </summary>
    public GameObject[] effectorsPrefabs;

    /// <summary>
    /// Indexed by enemy type in switch order, from 0 for Fish to 10 for Bat, so the inspector order
    /// must match.
    /// </summary>
    public GameObject[] enemiesPrefabs;

    /// <summary>
    /// Each call builds a new action list, so no two events share one, and the list order is the
    /// order handed to the event.
    /// </summary>
    public GridEvent GetGridEvent(GameGrid grid, GameMap map, MapLineEffectors effector, int cellIndex, int countDown = 0)
    {
        switch (effector)
        {
            case MapLineEffectors.FrozenRoad:
                // The frozen road carries only a destroy action, with no frozen effect attached.
                var ffActions = new List<ActionWithGridEvent>();
                ffActions.Add(new DestroyGridEventAction(null));
                return new FrozenLineEvent(effectorsPrefabs[0], ffActions, grid, map, cellIndex);
            case MapLineEffectors.Volcano:
                var vaActions = new List<ActionWithGridEvent>();
                // The volcano gets only a frozen action and no destroy action, unlike the
                // meteorite and the spider.
                vaActions.Add(new FrozenEventAction(effectsWithEventPrefabs[0]));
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

    public GridEvent GetGridEvent(GameGrid grid, GameMap map, int enemyIndex, int countDown = 0)
    {
        // Dispatch uses the enemy's stored type, so enemyIndex must be a valid index into
        // map.enemies.
        switch (map.enemies[enemyIndex].type)
        {
            case EnemyType.Fish:
                var fishActions = new List<ActionWithGridEvent>();
                fishActions.Add(new FrozenEventAction(effectsWithEventPrefabs[0]));
                fishActions.Add(new DestroyGridEventAction(null));
                return new FishEvent(enemiesPrefabs[0], fishActions, grid, map, enemyIndex);
            case EnemyType.Jellyfish:
                var jellyfishActions = new List<ActionWithGridEvent>();
                jellyfishActions.Add(new FrozenEventAction(effectsWithEventPrefabs[0]));
                jellyfishActions.Add(new DestroyGridEventAction(null));
                return new JellyfishEvent(enemiesPrefabs[1], jellyfishActions, grid, map, enemyIndex);
            case EnemyType.Whale:
                var whaleActions = new List<ActionWithGridEvent>();
                // From the whale on, the destroy action is listed before the frozen one, the
                // reverse of the fish and jellyfish order.
                whaleActions.Add(new DestroyGridEventAction(null));
                whaleActions.Add(new FrozenEventAction(effectsWithEventPrefabs[0]));
                // The whale is the only enemy that also receives a secondary effect prefab.
                return new WhaleEvent(enemiesPrefabs[2], effectsWithEventPrefabs[4], whaleActions, grid, map, enemyIndex);
            case EnemyType.Wolf:
                var wolfActions = new List<ActionWithGridEvent>();
                // Wolf, fox and raccoon get a destroy action only.
                wolfActions.Add(new DestroyGridEventAction(null));
                return new WolfEvent(enemiesPrefabs[3], wolfActions, grid, map, enemyIndex);
            case EnemyType.Fox:
                var foxActions = new List<ActionWithGridEvent>();
                foxActions.Add(new DestroyGridEventAction(null));
                return new FoxEvent(enemiesPrefabs[4], foxActions, grid, map, enemyIndex);
            case EnemyType.Mushroom:
                var mushroomActions = new List<ActionWithGridEvent>();
                mushroomActions.Add(new DestroyGridEventAction(null));
                mushroomActions.Add(new FrozenEventAction(effectsWithEventPrefabs[0]));
                return new MushroomEvent(enemiesPrefabs[5], mushroomActions, grid, map, enemyIndex);
            case EnemyType.Star:
                var starActions = new List<ActionWithGridEvent>();
                starActions.Add(new DestroyGridEventAction(null));
                starActions.Add(new FrozenEventAction(effectsWithEventPrefabs[0]));
                return new StarEvent(enemiesPrefabs[6], starActions, grid, map, enemyIndex);
            case EnemyType.UFO:
                var ufoActions = new List<ActionWithGridEvent>();
                ufoActions.Add(new DestroyGridEventAction(null));
                ufoActions.Add(new FrozenEventAction(effectsWithEventPrefabs[0]));
                return new UFOEvent(enemiesPrefabs[7], ufoActions, grid, map, enemyIndex);
            case EnemyType.SeaHorse:
                var seaHorseActions = new List<ActionWithGridEvent>();
                seaHorseActions.Add(new DestroyGridEventAction(null));
                seaHorseActions.Add(new FrozenEventAction(effectsWithEventPrefabs[0]));
                return new SeaHorseEvent(enemiesPrefabs[8], seaHorseActions, grid, map, enemyIndex);
            case EnemyType.Raccoon:
                var raccoonActions = new List<ActionWithGridEvent>();
                raccoonActions.Add(new DestroyGridEventAction(null));
                return new RaccoonEvent(enemiesPrefabs[9], raccoonActions, grid, map, enemyIndex);
            case EnemyType.Bat:
                var batActions = new List<ActionWithGridEvent>();
                batActions.Add(new DestroyGridEventAction(null));
                batActions.Add(new FrozenEventAction(effectsWithEventPrefabs[0]));
                return new BatEvent(enemiesPrefabs[10], batActions, grid, map, enemyIndex);
        }
        // Enemy types without a case fall out of the switch and yield null.
        return null;
    }
}
