using UnityEngine;

public abstract class Booster
{
    protected GameObject prefab;
    #region Public
    private GameObject go;

    private bool needActiveObject;

    public GameObject GO
    {
        get;
        set;
    }
    public GameGrid Grid
    {
        get;
        protected set;
    }
    public GameMap Map
    {
        get;
        protected set;
    }
    public EBoosterType Type
    {
        get;
        protected set;
    }

    public bool IsActiveObjectNeeded
    {
        get;
        protected set;
    }

    public virtual int Price
    {
        get;
        set;
    }
    #region public functions
    /// <summary>
    /// return true if booster started successfully. False - if for some reason it cannot be started (for example no useble move for shuffle booster)
    /// </summary>
    public bool Activate()
    {
        // Switching boosters refunds the one already active before this one prepares, so only one
        // booster is charged at a time.
        if(GameManager.Instance.ActiveBooster != this && GameManager.Instance.ActiveBooster != null)
        {
            GameData.Get().ReceiveCarrots(GameManager.Instance.ActiveBooster.Price);
            GameManager.Instance.ActiveBooster.Deactivate();
        }
        // The caller charges the price only when this returns true.
        if (Preparation())
        {
            GameManager.Instance.ActiveBooster = this;
            InputManager.Instance.InformToReleaseGameMoves(true);
            return true;
        }
        // Does nothing unless this booster is already the active one, so a failed preparation
        // leaves any earlier state as it was.
        this.Deactivate();
        return false;
    }
    public virtual void Deactivate()
    {
        // Only the active booster clears the shared state, so calling this on an inactive booster
        // does nothing.
        if(GameManager.Instance.ActiveBooster == this)
        {
            GameManager.Instance.ActiveBooster = null;
            GameManager.Instance.ActiveObject = null;
            InputManager.Instance.InformToReleaseGameMoves(false);
        }
    }





    /// <summary>
    /// To use booster in current move.
    /// </summary>
    public void DoEvent()
    {
        // The effect runs before Deactivate so it still sees the active booster and object. The
        // price is not refunded here: using the booster keeps the charge.
        DoEventImpl();
        Deactivate();
        DestroyBooster();
        rg.GameAnalytics.Instance.UseBooster(Type);
    }
    #endregion
    #endregion
    #region private functions
    protected virtual void DestroyBooster()
    {
    }
    #endregion
    #region Override
    /// <summary>
    /// Overrides of this function must return true only if it can be activate without additional settings (for example to chose object or color for red ball)
    /// </summary>
    protected abstract bool Preparation();
    protected abstract void DoEventImpl();
    public abstract bool IsEnabled();

    #endregion
}
