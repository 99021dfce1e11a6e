/*
 * Decides whether a map or the current level brings an enemy, line effector or booster that the
 * tutorial briefing has not shown yet, and remembers which one. It then serves that item's sprite,
 * size and description from parallel inspector lists. HasNewObstacle must run before
 * RegisterNewObstacle and the GetObstacle getters, because they read the lastEnemy, lastEffector
 * and isLastWasEnemy state it sets. HasNewBooster sets lastBooster in the same way for
 * RegisterNewBooster and the GetBooster getters. The register methods add the item to GameData's
 * records and save. One instance is reachable through a static property that Start sets, and it is
 * kept across scene loads.
 */
using UnityEngine;
using System.Collections.Generic;

public class BriefingTutorialManager : MonoBehaviour
{
    /// <summary>
    /// The four enemy lists are parallel: the position of a type in enemiesTypes selects its
    /// sprite, size and description, so all four must keep the same length and order.
    /// </summary>
    [SerializeField]
    List<EnemyType>         enemiesTypes;
    [SerializeField]
    List<Sprite>            enemiesSprites;
    [SerializeField]
    List<Vector3>           enemiesSize;
    [SerializeField]
    List<string>            enemiesDescrition;

    /// <summary>
    /// Parallel effector lists, indexed the same way as the enemy lists through effectorsTypes.
    /// </summary>
    [SerializeField]
    List<MapLineEffectors>  effectorsTypes;
    [SerializeField]
    List<Sprite>            effectorsSprites;
    [SerializeField]
    List<Vector3>           effectorsSize;
    [SerializeField]
    List<string>            effectorsDescrition;

    /// <summary>
    /// Parallel booster lists, indexed through boostersTypes.
    /// </summary>
    [SerializeField]
    List<EBoosterType>      boostersTypes;
    [SerializeField]
    List<Sprite>            boostersSprites;
    [SerializeField]
    List<Vector3>           boostersSize;
    [SerializeField]
    List<string>            boostersDescrition;

    /// <summary>
    /// Assigned in Start, so Instance is null until the first Start has run, and a later object's
    /// Start replaces it.
    /// </summary>
    static BriefingTutorialManager instance = null;
    public static BriefingTutorialManager Instance { get { return instance; } }

    EnemyType           lastEnemy;
    MapLineEffectors    lastEffector;
    EBoosterType        lastBooster;

    /// <summary>
    /// Selects which remembered value the obstacle getters and RegisterNewObstacle read: true means
    /// lastEnemy, false means lastEffector.
    /// </summary>
    bool                isLastWasEnemy;

	// Use this for initialization
	void Start () 
    {
        lastEnemy       = EnemyType.Unknown;
        lastEffector    = MapLineEffectors.None;
        lastBooster     = EBoosterType.Unknown;
        isLastWasEnemy  = true;

        DontDestroyOnLoad(this);
        instance = this;
    }

    /// <summary>
    /// Enemies are checked before effectors, and the first one in map order that is missing from
    /// the tutorial record wins. For example, if every enemy is known and the effectors are [None,
    /// X] with X unseen, lastEffector becomes X, isLastWasEnemy becomes false and the result is
    /// true.
    /// </summary>
    public bool HasNewObstacle(GameMap map)
    {
        if (map.enemies != null)
        {
            foreach (Enemy e in map.enemies)
            {
                if (!GameData.Get().HasTutorialUsedEnemy( e.type ))
                {
                    lastEnemy       = e.type;
                    isLastWasEnemy  = true;

                    return true;
                }
            }
        }
        else
        {
            // A map with no enemy array clears any enemy left over from an earlier call.
            lastEnemy = EnemyType.Unknown;
        }

        foreach (MapLineEffectors e in map.Effectors)
        {
            // None marks an empty line slot, so it is never offered as new.
            if (e == MapLineEffectors.None) 
            {
                continue;
            }

            if (!GameData.Get().HasTutorialUsedEffector( e ))
            {
                lastEffector    = e;
                isLastWasEnemy  = false;

                return true;
            }
        }

        // When nothing is new, both remembered values are cleared, so the obstacle getters return
        // null or Vector3.zero whichever branch isLastWasEnemy picks.
        lastEnemy       = EnemyType.Unknown;
        lastEffector    = MapLineEffectors.None;

        return false;
    }

    /// <summary>
    /// Records only the item that the last HasNewObstacle call picked. The repeated used-check
    /// keeps a type from being added twice, and Save runs only when something was added.
    /// </summary>
    public void RegisterNewObstacle()
    {
        if (isLastWasEnemy)
        {
            if (lastEnemy != EnemyType.Unknown && !GameData.Get().HasTutorialUsedEnemy( lastEnemy ))
            {
                GameData.Get().TutorialUsedEnemies.Add( lastEnemy, true );
                GameData.Get().Save();
            }
        }
        else
        {
            if (lastEffector != MapLineEffectors.None && !GameData.Get().HasTutorialUsedEffector( lastEffector ))
            {
                GameData.Get().TutorialUsedEffectors.Add( lastEffector, true );
                GameData.Get().Save();
            }
        }
    }

    /// <summary>
    /// FindIndex gives the position of the remembered type in the types list, and the same position
    /// is read from the sprite list. The type must be present there, because an index of -1 makes
    /// the List indexer throw.
    /// </summary>
    public Sprite GetObstacleSprite()
    {
        if (isLastWasEnemy)
        {
            if (lastEnemy != EnemyType.Unknown)
            {
                return enemiesSprites[enemiesTypes.FindIndex( (e) => { return e == lastEnemy; } )];
            }
        }
        else
        {
            if (lastEffector != MapLineEffectors.None)
            {
                return effectorsSprites[effectorsTypes.FindIndex( (e) => { return e == lastEffector; } )];
            }
        }

        return null;
    }

    /// <summary>
    /// Uses the same parallel-index lookup as GetObstacleSprite, and returns Vector3.zero when
    /// nothing is remembered.
    /// </summary>
    public Vector3 GetObstacleSize()
    {
        if (isLastWasEnemy)
        {
            if (lastEnemy != EnemyType.Unknown)
            {
                return enemiesSize[enemiesTypes.FindIndex( (e) => { return e == lastEnemy; } )];
            }
        }
        else
        {
            if (lastEffector != MapLineEffectors.None)
            {
                return effectorsSize[effectorsTypes.FindIndex( (e) => { return e == lastEffector; } )];
            }
        }

        return Vector3.zero;
    }

    /// <summary>
    /// Uses the same parallel-index lookup, and returns null when nothing is remembered.
    /// </summary>
    public string GetObstaclesDescription()
    {
        if (isLastWasEnemy)
        {
            if (lastEnemy != EnemyType.Unknown)
            {
                return enemiesDescrition[enemiesTypes.FindIndex( (e) => { return e == lastEnemy; } )];
            }
        }
        else
        {
            if (lastEffector != MapLineEffectors.None)
            {
                return effectorsDescrition[effectorsTypes.FindIndex( (e) => { return e == lastEffector; } )];
            }
        }

        return null;
    }

    /// <summary>
    /// Undo is offered first, once CurrentLevelId reaches 3. Demolisher is offered only when the
    /// current map has enemies or non-Volcano effectors. For example, on level 2 with an enemy and
    /// both boosters locked, Undo is skipped because 2 &lt; 3 and Demolisher is chosen. lastBooster
    /// is left unchanged when the result is false.
    /// </summary>
    public bool HasNewBooster()
    {
        GameMap curMap = GameData.Get().GetCurrentMap(true);

        if (!GameData.Get().HasUnlockedBooster( EBoosterType.Undo ) && GameData.CurrentLevelId >= 3)
        {
            lastBooster = EBoosterType.Undo;

            return true;
        }

        if (!GameData.Get().HasUnlockedBooster( EBoosterType.Demolisher ) && curMap.HasObjectsToInteract)
        {
            lastBooster = EBoosterType.Demolisher;

            return true;
        }

        return false;
    }

    /// <summary>
    /// Save runs even when the booster was already unlocked.
    /// </summary>
    public void RegisterNewBooster()
    {
        if (!GameData.Get().HasUnlockedBooster(lastBooster))
        {
            GameData.Get().UnlockedBoosters.Add(lastBooster, true);
        }

        GameData.Get().Save();
    }

    /// <summary>
    /// Expects lastBooster to have been set by a HasNewBooster call that returned true, and to
    /// appear in boostersTypes.
    /// </summary>
    public Sprite GetBoosterSprite()
    {
        return boostersSprites[boostersTypes.FindIndex( (b) => { return b == lastBooster; } )];
    }

    public Vector3 GetBoosterSize()
    {
        return boostersSize[boostersTypes.FindIndex( (b) => { return b == lastBooster; } )];
    }

    public string GetBoosterDescription()
    {
        return boostersDescrition[boostersTypes.FindIndex( (b) => { return b == lastBooster; } )];
    }
}
