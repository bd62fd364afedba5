/*
 * Sets the contract for a store backend: start it with product data, check that purchases are
 * possible and product info has arrived, map product data to store ids, and buy with a result
 * callback.
 */
using System;
using System.Collections.Generic;

namespace InApp
{
    public interface IPurchaseListener
    {
        void Init(List<StoreProductData> productsData, Action<List<StoreProductData>> initCallback = null);
        void BuyProduct(string productId, Action<bool, string, string> buyCallback);
        string[] GetAllProductIds(List<StoreProductData> productsData);
        string GetProductId(StoreProductData productData);
        bool CanMakePurchase();
        bool ProductsInfoReceived();
    }
}
