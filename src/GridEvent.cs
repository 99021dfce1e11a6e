/*
 * Defines the base logic for a countdown grid event and the Unity component that makes its game
 * object clickable. DoEvent runs the event's active actions, then lowers the countdown and calls
 * DoEventImpl when it reaches zero. Cyclic events repeat this with the carried-over remainder.
 * Subclasses supply position, undo and state-copy behaviour, and CloneOnlyData combines
 * GetEmptyEvent with ApplyState. The GO setter links the object's GridEventController back to the
 * event, and that controller's Locked flag decides whether the aura shows and whether a click
 * selects the object.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public abstract class GridEvent {
    public const int COUNTDOWN_FINISHED = 0;
    public const float SCALE_MULTIPLIER = 35f;
    public const int DEPTH = -2;
    public const long NO_ID = -1;
    private bool destroyed;
    protected List<ActionWithGridEvent> actionsList;
    public GameObject go;
    protected abstract void DoEventImpl();
    public abstract void UndoLastAction();
    public abstract void UpdateUndoInfo(GridEvent gEvent);
    public abstract void ApplyState(GridEvent source);
    public abstract void UpdateGoPosition();
    public abstract void ResetSavedData();
    protected abstract GridEvent GetEmptyEvent();
    public abstract void MoveEvent(int x, int y);
    public abstract GameGrid.Point GetCoords();
    public abstract bool IsPlaceAlwaysNeeded();
    public abstract bool IsHidden();

    private long id = NO_ID;
    /// <summary>
    /// Shared by all events. Ids are handed out in the order Id is first read, not in construction
    /// order.
    /// </summary>
    public static long _nextId = 0;

    protected GridEvent() {
    }

    /// <summary>
    /// Assigned lazily: the first read takes _nextId and increments it, unless the id was already
    /// set through the protected setter.
    /// </summary>
    public long Id {
        get {
            if (id == NO_ID) {
                id = _nextId;
                _nextId++;
            }

            return id;
        }
        protected set {
            id = value;
        }
    }

    public int StartCountDown { get; protected set; }

    public int CurrentCountDown { get; set; }

    public GameMap Map { get; protected set; }
    public GameGrid Grid { get; protected set; }

    public bool IsCyclicEvent { get; protected set; }

    /// <summary>
    /// A null value is ignored. A non-null object needs a GridEventController component, whose
    /// Logic is pointed back at this event.
    /// </summary>
    public GameObject GO {
        get {
            return go;
        }
        protected set {
            if (value != null) {
                go = value;
                value.GetComponent<GridEventController>().Logic = this;
            }
        }
    }
    
    public bool Destroyed {
        get {
            return destroyed;
        }

        set {
            destroyed = value;
        }
    }

    /// <summary>
    /// Zero or negative moves do nothing.
    /// </summary>
    public void DoEvent(int moves = 0) {
        if (Destroyed || (moves <= 0)) {
            return;
        }

        if (actionsList != null) {
            foreach (ActionWithGridEvent action in actionsList) {
                if (action.IsActive) {
                    // A single active action that returns CANT_DO_EVENT stops the whole call, so
                    // the countdown is not lowered this turn.
                    if (action.DoAction() == ActionWithGridEvent.CANT_DO_EVENT) {
                        // дальше ничего не делаем
                        return;
                    }
                }
            }
        }

        // Checked again because an action may have destroyed the event.
        if(Destroyed) {
            return;
        }

        CurrentCountDown -= moves;

        // Cyclic events carry the overshoot into the next cycle. With StartCountDown 3,
        // CurrentCountDown 1 and moves 5, the count becomes -4 and the event fires; then 3-4 = -1
        // and it fires again; then 3-1 = 2. A non-cyclic event fires once and stays at or below
        // zero.
        while (IsCountdownFinished) {
            DoEventImpl();

            if (IsCyclicEvent) {
                int restCount = -CurrentCountDown;
                CurrentCountDown = StartCountDown - restCount;
            } else {
                break;
            }
        }
    }

    public bool IsCountdownFinished {
        get {
            return (CurrentCountDown <= COUNTDOWN_FINISHED);
        }
    }

    /// <summary>
    /// The object shrinks to zero scale over one second with input disabled, and is destroyed when
    /// the tween completes. The flags below are set at once, before the animation ends.
    /// </summary>
    public virtual void DestroyGridEvent() {
        if (GO != null) {
            InputManager.Instance.DisableInput();

            GO.transform.DOScale(Vector3.zero, 1.0f).OnComplete(() => {
                Object.Destroy(GO);
                GO = null;
                InputManager.Instance.EnableInput();
            });
        }

        IsCyclicEvent = false;
        CurrentCountDown = COUNTDOWN_FINISHED;
        Destroyed = true;
    }

    /// <summary>
    /// Returns the first action of the given type, or null if there is none.
    /// </summary>
    public ActionWithGridEvent GetAction(GridEventActionType type) {
        foreach (ActionWithGridEvent action in actionsList) {
            if (action.Type == type) {
                return action;
            }
        }

        return null;
    }

    public virtual void ActivateGameObjects() {
        if (go != null) {
            go.GetComponent<GridEventController>().Locked = false;
        }
    }

    public virtual void DeactivateGameObjects() {
        if (go != null) {
            go.GetComponent<GridEventController>().Locked = true;
        }
    }

    public GridEvent CloneOnlyData() {
        GridEvent result = GetEmptyEvent();
        result.ApplyState(this);
        return result;
    }

    /// <summary>
    /// Tile scale times 35, unless a subclass overrides the multiplier.
    /// </summary>
    public Vector3 GetGOScale() {
        return (Grid.GetTilesScale() * GetGOScaleMultiplier());
    }

    protected virtual float GetGOScaleMultiplier() {
        return SCALE_MULTIPLIER;
    }
}

/// <summary>
/// Locked is set to true on Start. While unlocked, the aura is shown and a click makes this object
/// the active object.
/// </summary>
public class GridEventController : MonoBehaviour {
    private const float SCALE = 1.1f;

    public tk2dSprite activeAura;

    public GridEvent Logic { get; set; }

    protected bool locked;

    public bool Locked {
        get {
            return this.locked;
        }

        set {
            this.locked = value;
            UpdateAura();
        }
    }

    void Start() {
        Init();
    }

    protected virtual void Init() {
        Locked = true;
        UpdateAura();
    }

    public void OnClick() {
        if (!Locked) {
            GameManager.Instance.ActiveObject = this.gameObject;
        }
    }

    public void UpdateAura() {
        if (activeAura != null) {
            activeAura.gameObject.SetActive(!Locked);
        }
    }

    /// <summary>
    /// Unity calls this on a mouse press over the object's collider.
    /// </summary>
    void OnMouseDown() {
        OnClick();
    }
}
