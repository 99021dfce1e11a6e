using UnityEngine;

/// <summary>
/// The shop: a button for each product that Purchaser sells, priced by a LocalizePrice on its label.
/// </summary>
public class ShopPopupView : BasePopupView
{
    public override ScreenType Type
    {
        get { return ScreenType.Shop; }
    }

    /// <summary>
    /// productId is the name of a PurchaseItem, e.g. "carrot005". Purchaser grants what is paid.
    /// </summary>
    public void DoBuy(string productId)
    {
        SFX.ClickMenu();
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            NoInternetConnectionView.Instance.Show();
            return;
        }
        Purchaser.Instance.BuyProduct(productId);
    }

    public void DoRestorePurchases()
    {
        SFX.ClickMenu();
        Purchaser.Instance.RestorePurchases();
    }
}
