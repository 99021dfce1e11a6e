/*
 * Counts turns down from FROZEN_TURNS once activated and ends the freeze when the count runs out.
 * Setting IsActive both resets the count and rebuilds the effect objects, one per parent.
 */
using UnityEngine;

/// <summary>
/// While active, the event skips its turns and shows the frozen effect on its parent objects; the
/// freeze melts after FROZEN_TURNS skipped turns.
/// </summary>
public class FrozenEventAction : ActionWithGridEvent
{
    public const int FROZEN_TURNS = 1;

    private int turnsLeft;

    public FrozenEventAction(GameObject effectPrefab)
    {
        this.effectPrefab = effectPrefab;
        Type = GridEventActionType.Frozen;
    }

    public override bool IsActive
    {
        get { return base.IsActive; }
        set
        {
            base.IsActive = value;
            // Reactivating restarts the count, and deactivating zeroes it.
            turnsLeft = value ? FROZEN_TURNS : 0;
            ShowEffect(value);
        }
    }

    public override int DoAction()
    {
        // With FROZEN_TURNS at 1, the first call takes turnsLeft from 1 to 0 and deactivates, yet
        // that turn still returns CANT_DO_EVENT.
        turnsLeft--;
        if (turnsLeft <= 0)
        {
            IsActive = false;
        }

        return CANT_DO_EVENT;
    }

    private void ShowEffect(bool show)
    {
        // Old effects go first, so setting IsActive twice leaves no duplicates.
        if (GO != null)
        {
            foreach (GameObject effect in GO)
            {
                if (effect != null)
                {
                    Object.Destroy(effect);
                }
            }
            GO = null;
        }

        if (!show || parents == null)
        {
            return;
        }

        GO = new GameObject[parents.Length];
        for (int i = 0; i < parents.Length; i++)
        {
            GO[i] = Object.Instantiate(effectPrefab, parents[i].transform);
        }
    }
}
