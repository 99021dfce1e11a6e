/// <summary>
/// Unlocks every shown event that can be frozen; the one tapped next skips its next turn.
/// </summary>
public class FrostX1Booster : Booster
{
    public FrostX1Booster()
    {
        IsActiveObjectNeeded = true;
        Type = EBoosterType.FrostX1;
    }

    protected override bool Preparation()
    {
        return GameManager.Instance.gTimer.ActivateAllOfActionType(GridEventActionType.Frozen);
    }

    protected override void DoEventImpl()
    {
        GridEvent target = GameManager.Instance.ActiveObject.GetComponent<GridEventController>().Logic;
        target.GetAction(GridEventActionType.Frozen).IsActive = true;
    }

    /// <summary>
    /// Locks the unlocked events again when the booster is cancelled or replaced.
    /// </summary>
    public override void Deactivate()
    {
        if (GameManager.Instance.ActiveBooster == this)
        {
            GameManager.Instance.gTimer.DeactivateAll();
        }
        base.Deactivate();
    }

    public override bool IsEnabled()
    {
        if (GameManager.Instance == null || GameManager.Instance.gTimer == null)
        {
            return false;
        }

        return GameManager.Instance.gTimer.HasEventsOfActionType(GridEventActionType.Frozen);
    }
}
