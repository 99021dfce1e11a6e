/*
 * Column sweep event: an obstacle appears just outside one edge of column X and widens over three
 * turns. It then drives a line effect across the whole column, shifting each occupied row left or
 * right at random, and finally destroys itself. DoEventImpl creates the objects lazily and counts
 * the internal countdown down. At zero it starts the DoIteration chain, which advances one row per
 * LineAnimationController callback. IsFromUpToDown, X and Y are derived from iterationsStep and
 * cellIndex. Input stays disabled from the final step until the sweep's closing callback runs.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;


public class VolcanoEvent : GridEvent
{
    private const int INITIAL_COUNTDOWN			= 1;
    /// <summary>
    /// Number of growing turns before the sweep; the field initializer runs before the constructor
    /// body, so stepScaleDelta is divided by this value.
    /// </summary>
    private const int INITIAL_INTERNAL_EVENT_COUNTDOWN	= 3;    // immutable C'tor value

    public const int DEPTH							= -5;
    public const int EFFECTS_DEPTH					= -2;

    private const float SCALE_DURATION				= 1f;

    public const float VOLCANO_SCALE_MULTIPLIER		= 52.5f;    // Volcano size in relation to current cell size

    protected int eventCountDown					= INITIAL_INTERNAL_EVENT_COUNTDOWN;
    protected GameObject effect;

    /// <summary>
    /// First map row of the sweep and the amount added per step; a negative step walks down to -1,
    /// a positive one up to Map.height.
    /// </summary>
    protected int iterationsStart;
    protected int iterationsStep					= 1;

    protected int cellIndex;

    protected GameObject mainPrefab;
    protected Vector3 currentStepScale				= Vector3.zero;
    /// <summary>
    /// Offset passed to ReturnEffect whenever the line effect is reset; zero here, SpiderEvent sets
    /// it.
    /// </summary>
    protected Vector3 effectStartPos				= Vector3.zero;
    protected GameObject effectPrefab;
    protected Vector3 stepScaleDelta;

    /// <summary>
    /// Passed to ReturnEffect and MoveMainEffect; false unless a subclass sets it.
    /// </summary>
    protected bool isEffectForDestroy;

    /// <summary>
    /// Picks the shift direction for each row; ApplyState makes this instance share the source's
    /// generator.
    /// </summary>
    protected System.Random generator;


    public VolcanoEvent(GameObject prefab, GameObject effectPrefab, List< ActionWithGridEvent > actions, GameGrid grid, GameMap map, int cellIndex)
    {
        actionsList		= actions;
        Grid			= grid;
        Map				= map;

        // InitialIterationStart is virtual and reads Map, so Map must be assigned first; by
        // default it gives Map.height - 1.
        iterationsStart	= InitialIterationStart;
        // A step of -1 makes IsFromUpToDown false, so Y is row 0 and the sweep walks i from height
        // - 1 down to -1.
        iterationsStep	= -1;

        // The obstacle starts at full height but zero width and depth, and grows only in x and z.
        currentStepScale = GetGOScale();
        currentStepScale.x = 0f;
        currentStepScale.z = 0f;

        // Example: a full scale of (3, 6, 1) gives a start of (0, 6, 0) and a delta of (1, 0,
        // 0.33), reaching (3, 6, 1) after three growing steps.
        stepScaleDelta		= GetGOScale() / eventCountDown;
        stepScaleDelta.y	= 0f;

        this.cellIndex		= cellIndex;
        mainPrefab			= prefab;
        this.effectPrefab	= effectPrefab;

        StartCountDown		= INITIAL_COUNTDOWN;
        CurrentCountDown	= StartCountDown;
        IsCyclicEvent		= true;

        // GO stays null until the first DoEventImpl or UpdateGoPosition call creates it.
        GO					= null;

        generator = new System.Random();

        // EVENT CAN BE DESTROYED IN CONSTRUCTOR (look at DestroyAll())
        if (X >= Map.width)
        {
            DestroyAll();
        }
    }

    /// <summary>
    /// Used by GetEmptyEvent; fields keep their initializers until ApplyState fills them.
    /// </summary>
    protected VolcanoEvent() {}

    public bool IsFromUpToDown	=> iterationsStep > 0;
    public int X                => cellIndex;
    public int Y                => IsFromUpToDown ? Map.height - 1 : 0;

    private void CreateGO()
    {
        // Columns at or past the width get no object; the constructor has already destroyed such
        // an event.
        if ((X >= Map.width))
        {
            return;
        }

        GO = GameObject.Instantiate(mainPrefab, Grid.GetTilesParent());
        GO.transform.localScale = currentStepScale;
        GO.SetActive(false);

        // The obstacle sits one cell beyond row Y, outside the grid, at DEPTH, and stays inactive
        // until the first growing step.
        Vector3 pos = Grid.GetTilesPosition(X, Y);
        pos.y += IsFromUpToDown ? Grid.CellSizeUnits : -Grid.CellSizeUnits;
        pos.z = DEPTH;
        GO.transform.localPosition = pos;


        GameObject[] objects = new GameObject[1] { GO };

        foreach (var ev in actionsList)
        {
            ev.SetParents(objects);
        }

        // The line effect is created hidden and drawn at EFFECTS_DEPTH; it is shown only when the
        // countdown reaches zero.
        effect = GameObject.Instantiate(effectPrefab, Grid.GetTilesParent());
        effect.SetActive(false);

        effect.GetComponent<LineAnimationController>().OverrideDepth(EFFECTS_DEPTH);
    }

    protected override void DoEventImpl()
    {
		if (GO == null)
		{
			CreateGO();
			// EVENT CAN BE DESTROYED IN CreateGO (look at DestroyAll())
			if (GO == null)
			{
				DestroyGridEvent();
				return;
			}
		}

        eventCountDown--;

        // A turn where the grid reports LastLockedWasX cancels the decrement, so the obstacle
        // neither grows nor moves closer to the sweep.
        if (Grid.LastLockedWasX)
        {
            eventCountDown++;
        }
        else
        {
            SFX.ObstacleExpansion();
            currentStepScale += stepScaleDelta;
            GO.SetActive(true);
            GO.transform.DOScale(currentStepScale, SCALE_DURATION);
        }

        // Only the step that reaches zero starts the sweep; input stays disabled until
        // DoIteration's final callback runs DestroyAll.
        if (eventCountDown == 0)
        {
            InputManager.Instance.DisableInput();
            PlaySFX();

            
            LineAnimationController lac = effect.GetComponent<LineAnimationController>();
            lac.ReturnEffect(effectStartPos, isEffectForDestroy, true);

            Vector3 pos = Grid.GetTilesPosition(X, Y);
            pos.y += IsFromUpToDown ? Grid.CellSizeUnits : -Grid.CellSizeUnits;
            lac.SetLineEffectStartPos(pos);

            effect.SetActive(true);

            // The main effect aims at the opposite edge row, Map.height - Y - 1 (row height - 1
            // when Y is 0), with y made relative to the effect and shifted two cells, or minus one
            // when IsFromUpToDown.
            Vector3 endPos = Grid.GetTilesPosition(X, Map.height - Y - 1);
            endPos.x  = 0;
            endPos.y -= lac.transform.position.y;
            endPos.y += IsFromUpToDown ? -Grid.CellSizeUnits : Grid.CellSizeUnits * 2f ;

            lac.SetHeight(Map.height);
            lac.MoveMainEffect(endPos, isEffectForDestroy);

            DoIteration(lac, iterationsStart);
        }
    }

    private void DoIteration(LineAnimationController lac, int i)
    {
        // The chain stops one past the last row: at Map.height when stepping up, at -1 when
        // stepping down.
        bool isFinished = IsFromUpToDown ? i == Map.height : i == - 1;

        Grid.ForceTilesPositions();

        if (isFinished)
        {
            // This is not last animation, but next iteration will be done only after the last cell will be reached.
            // Another words - we have total delay ~ MovementDuration*2
            lac.ReturnEffect(effectStartPos, isEffectForDestroy, false, ()=>
            {
                DestroyAll();
                InputManager.Instance.EnableInput();
            });
        }
        else
        {
            // Map row i and grid row revI name the same row in opposite order; tiles are checked
            // by revI and enemies by i. Example: height 5, i = 4 gives revI = 0.
            int revI = Map.height - i - 1;
            // Deferred to the end of the frame: a row is shifted one step in a random direction
            // only if column X holds a tile or an enemy there, and the timer's events on that row
            // move the same way.
            GlobalActions.Instance.InvokeWithDelay(()=>
            {
				int dir = (generator.Next(0,2)==0)? -1:1;
                if (!Grid.IsTileEmpty(X, revI) || Grid.IsTileHasEnemy(X, i))
                {
                    Grid.shiftHorizontal(revI, dir);
                    // пересчет координат на которые возможен перескок события
                    GameManager.Instance.gTimer.ShiftHorizontalEvents(i, dir);
                }
            }, GlobalActions._waitForEndOfFrame);

            Vector3 endPos = Grid.GetTilesPosition(X, revI);
            endPos.x  = 0;
            endPos.y -= lac.transform.position.y;
            endPos.y += IsFromUpToDown ? Grid.CellSizeUnits * 1 : -Grid.CellSizeUnits * 1;

            // The next row is handled only when the dummy effect reaches this one, so rows advance
            // one per movement.
            lac.MoveEffectDummy(endPos, () => DoIteration( lac , i + iterationsStep));
        }
    }

    private void DestroyAll()
    {

        // Input is disabled during teardown and then re-enabled unconditionally.
        InputManager.Instance.DisableInput();
        if (effect != null)
        {
            GameObject.Destroy(effect);
        }
        DestroyGridEvent();
        InputManager.Instance.EnableInput();
    }

    public override void ApplyState(GridEvent source)
    {
        // The cast throws if source is another type. GO and effect are not copied, so this
        // instance keeps its own objects.
        VolcanoEvent other				= (VolcanoEvent)source;

        actionsList						= other.actionsList;

        cellIndex						= other.cellIndex;
        CurrentCountDown				= other.CurrentCountDown;
        mainPrefab						= other.mainPrefab;
        effectPrefab					= other.effectPrefab;
        Destroyed						= other.Destroyed;
        Grid							= other.Grid;
        IsCyclicEvent					= other.IsCyclicEvent;
        Map								= other.Map;
        StartCountDown					= other.StartCountDown;
        Id								= other.Id;

        iterationsStart					= other.iterationsStart;
        iterationsStep					= other.iterationsStep;
        eventCountDown					= other.eventCountDown;

        currentStepScale				= other.currentStepScale;
        stepScaleDelta					= other.stepScaleDelta;
        effectStartPos					= other.effectStartPos;
        isEffectForDestroy				= other.isEffectForDestroy;

        generator						= other.generator;
    }

    protected override GridEvent GetEmptyEvent()
    {
        return new VolcanoEvent();
    }

    public override void UpdateGoPosition()
    {
        // With no object yet, it is created and shown at the stored scale.
        if (GO == null)
        {
            CreateGO();
            GO.transform.localScale = currentStepScale;
            GO.SetActive(true);
        }
        else
        {
            GO.transform.localScale = currentStepScale;
            // A countdown still at its initial value means no growth yet, so the object is hidden.
            if (eventCountDown == INITIAL_INTERNAL_EVENT_COUNTDOWN)
            {
                GO.SetActive(false);
            }
        }
    }

    public override void ResetSavedData() {}

    public override void MoveEvent(int x, int y) {}

    public override GameGrid.Point GetCoords()
    {
        return new GameGrid.Point(X, Y);
    }

    public override void UndoLastAction() {}

    public override void UpdateUndoInfo(GridEvent gEvent) {}

    public override bool IsPlaceAlwaysNeeded()
    {
        return false;
    }

    public override bool IsHidden()
    {
        return false;
    }

    /// <summary>
    /// Subclasses change the action sound and the sweep's starting row through these two members.
    /// </summary>
    protected virtual void PlaySFX()   { SFX.MeteoriteVolcanoAction(); }
    protected virtual int  InitialIterationStart { get { return Map.height - 1; }}
}
