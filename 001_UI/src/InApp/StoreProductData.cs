/*
 * Extends the server's product record with store-side data: localized title and price, currency,
 * the store-specific id used to buy, and a best-value flag. PurchaseManager and MobilePurchase
 * fill these fields once the server catalogue and the store answer arrive.
 */
namespace InApp
{
    using Messages;

    public class StoreProductData : StoreProduct
    {
        private string m_Title;
        private string m_Description;
        private float m_Price;
        private string m_Currency;
        private float m_UsdPrice;
        private string m_PlatformId;
        private bool m_IsBestValueOffer;

        public string Title { get { return this.m_Title; } set { this.m_Title = value; } }
        public string Description { get { return this.m_Description; } set { this.m_Description = value; } }
        public float Price { get { return this.m_Price; } set { this.m_Price = value; } }
        public string Currency { get { return this.m_Currency; } set { this.m_Currency = value; } }
        public float UsdPrice { get { return this.m_UsdPrice; } set { this.m_UsdPrice = value; } }
        public string PlatformId { get { return this.m_PlatformId; } set { this.m_PlatformId = value; } }
        public bool IsBestValueOffer { get { return this.m_IsBestValueOffer; } set { this.m_IsBestValueOffer = value; } }

        public string Format
        {
            // One-line summary of title, price, currency and store id, for logs.
            get { return "Title=" + this.m_Title + ",price=" + this.m_Price + ",currency=" + this.m_Currency + ",platformId=" + this.m_PlatformId; }
        }
    }
}
