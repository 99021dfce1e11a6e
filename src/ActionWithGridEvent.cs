/*
 * Base for grid event actions: subclasses set GO and Type, receive parents through SetParents, and
 * implement DoAction, whose int result the constants name.
 */
using UnityEngine;

public abstract class ActionWithGridEvent
{
    public const int CANT_DO_EVENT = 0;
    public const int CAN_DO_EVENT = 1;
    
    protected GameObject[] parents;
    protected GameObject effectPrefab;

    public GameObject[] GO { get; protected set; }
    public GridEventActionType Type { get; protected set; }
    public virtual bool IsActive { get; set; }

    /// <summary>
    /// Keeps the caller's array reference rather than a copy, so later changes to that array show
    /// here.
    /// </summary>
    public void SetParents(GameObject[] parents) { this.parents = parents; }

    public abstract int DoAction();
};
