/// <summary>
/// Unlocks every shown event that has a destroy action; the one tapped next is destroyed.
/// </summary>
public class DemolisherBooster : Booster
{
    public DemolisherBooster()
    {
        IsActiveObjectNeeded = true;
        Type = EBoosterType.Demolisher;
    }

    protected override bool Preparation()
    {
        return GameManager.Instance.gTimer.ActivateAllOfActionType(GridEventActionType.Destroy);
    }

    protected override void DoEventImpl()
    {
        GridEvent target = GameManager.Instance.ActiveObject.GetComponent<GridEventController>().Logic;
        target.GetAction(GridEventActionType.Destroy).DoAction();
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

        return GameManager.Instance.gTimer.HasEventsOfActionType(GridEventActionType.Destroy);
    }
}
