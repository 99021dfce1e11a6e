using UnityEngine;

/// <summary>
/// Destroys the event that owns its parent objects; the Demolisher booster runs it.
/// </summary>
public class DestroyGridEventAction : ActionWithGridEvent
{
    public DestroyGridEventAction(GameObject effectPrefab)
    {
        this.effectPrefab = effectPrefab;
        Type = GridEventActionType.Destroy;
    }

    public override int DoAction()
    {
        foreach (GameObject parent in parents)
        {
            GridEvent gEvent = parent.GetComponent<GridEventController>().Logic;
            if (!gEvent.Destroyed)
            {
                gEvent.DestroyGridEvent();
            }
        }

        return CANT_DO_EVENT;
    }
}
