/*
 * Names the kinds of store product and the two places products are offered.
 */
namespace InApp
{
    public enum StoreProductType
    {
        coins,
        energy,
        tickets,
    }

    public enum StoreProductLocation
    {
        shop,
        popup,
    }
}
