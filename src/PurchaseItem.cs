/// <summary>
/// The names are the store product ids.
/// </summary>
public enum PurchaseItem
{
    unknown,
    carrot005,
    carrot025,
    carrot050,
    lives_unlim_24,
    no_ads
}
