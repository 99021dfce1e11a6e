using System;
using UnityEngine;

/// <summary>
/// Lights the aura of every coloured chip that is not a chameleon yet; the one tapped next becomes
/// a chameleon, which matches any colour.
/// </summary>
public class ChameleonBooster : Booster
{
    public ChameleonBooster()
    {
        IsActiveObjectNeeded = true;
        Type = EBoosterType.Chameleon;
    }

    private static bool IsTarget(ChipController chip)
    {
        return chip.Id >= 0 && !chip.IsChameleon;
    }

    protected override bool Preparation()
    {
        bool found = false;
        foreach (ChipController chip in UnityEngine.Object.FindObjectsOfType<ChipController>())
        {
            if (IsTarget(chip))
            {
                chip.UpdateAura(true);
                found = true;
            }
        }

        return found;
    }

    protected override void DoEventImpl()
    {
        GameManager.Instance.ActiveObject.GetComponent<ChipController>().IsChameleon = true;
    }

    public override void Deactivate()
    {
        if (GameManager.Instance.ActiveBooster == this)
        {
            foreach (ChipController chip in UnityEngine.Object.FindObjectsOfType<ChipController>())
            {
                chip.UpdateAura(false);
            }
        }
        base.Deactivate();
    }

    public override bool IsEnabled()
    {
        return Array.Exists(UnityEngine.Object.FindObjectsOfType<ChipController>(), IsTarget);
    }
}
