/*
 * Drives in-app purchases for the UI. It picks a store listener by platform, loads the product
 * catalogue from the game server and hands it to the listener to fetch store prices. It then sells
 * products through pop-ups and reports the outcome. A purchase flows from BuyProduct to the
 * listener, then to BuyCallback, server validation, ValidationCallback, a result pop-up and
 * finally CloseResult. m_Products, m_CurrentBuyingProduct and m_BuyConfirmCallback are shared
 * across these steps, so only one purchase is tracked at a time. Init must run before any buy or
 * pop-up call, since those read m_purchaseListener and m_Products.
 */
namespace InApp
{
    using System.Collections;
    using System.Collections.Generic;
    using Core;
    using Messages;
    using UI;
    using UnityEngine;
    using UnityEngine.Events;

    public class PurchaseManager : MonoBehaviour
    {
        /// <summary>
        /// Either an FBPurchase or a MobilePurchase chosen in Init; every purchase and
        /// product-readiness query goes through it.
        /// </summary>
        private IPurchaseListener m_purchaseListener;
        /// <summary>
        /// Catalogue built from the server response; after InitCallback it is sorted by ascending
        /// amount, which the coin pop-up search relies on.
        /// </summary>
        private List<StoreProductData> m_Products;
        /// <summary>
        /// PlatformId of the purchase in flight; SendBuyMetric uses it to find the product for the
        /// confirmed metric, and it is cleared on failure or once that metric is logged.
        /// </summary>
        private string m_CurrentBuyingProduct;

        /// <summary>
        /// Caller action run once when the result pop-up closes, then dropped.
        /// </summary>
        private UnityAction m_BuyConfirmCallback;
		
        // best value flags, in the order of the shop products
        private static bool[] s_BestValueOffers = new bool[] {
            false,
            false,
            false,
            true,
            false,
            false,
            false,
            false,
            false,
            true };

        /// <summary>
        /// WebGL gets the FBPurchase listener; every other platform, the editor included, gets
        /// MobilePurchase. The catalogue request starts right after, so the listener exists before
        /// the server answers.
        /// </summary>
        public void Init(User localUser)
        {
            if (Application.platform == RuntimePlatform.WebGLPlayer)
            {
                m_purchaseListener = new FBPurchase();
            }
            else if (Application.platform == RuntimePlatform.Android ||
                Application.platform == RuntimePlatform.IPhonePlayer)
            {
                m_purchaseListener = new MobilePurchase();
            }
            else
            {
                m_purchaseListener = new MobilePurchase();
            }
            LoadStoreProducts(localUser);
        }

        /// <summary>
        /// productId is a PlatformId (the pop-ups pass iapData.PlatformId), which is what
        /// SendBuyMetric matches and what MobilePurchase looks up as a store-specific id. The
        /// spinner shown here is hidden by CloseResult after the result pop-up.
        /// </summary>
        public void BuyProduct(string productId, UnityAction confirmCallback = null)
        {
            m_BuyConfirmCallback = confirmCallback; 
            Singleton<UIManager>.instance.ShowLoadingSpinner(true);
            
            m_CurrentBuyingProduct = productId;
            SendBuyMetric(productId, true);

            m_purchaseListener.BuyProduct(productId, BuyCallback);
        }

        public void ShowSpinsPopUp(float timeToFinish)
        {
            // The energy pop-up buys without a confirm callback; closing it opens the
            // invite-friends UI instead.
            ShowPopUp(StoreProductType.energy, 0, timeToFinish, null, delegate() { Singleton<UIManager>.instance.SetActiveInviteFriendsUI(true); });
        }

        public void ShowCoinsPopUp(int coinsNeeded, UnityAction confirmCallback)
        {
            ShowPopUp(StoreProductType.coins, coinsNeeded, 0, confirmCallback, null);
        }
        
        public void ShowKeysPopUp(UnityAction confirmCallback)
        {
            ShowPopUp(StoreProductType.tickets, 0, 0, confirmCallback, null);
        }

        /// Check if the purchase manager has the product info or if something went wrong with the IAP system.
        public IEnumerator TryGetProducts(System.Action<bool, List<StoreProductData>> resultCallback)
        {
            // Set when the listener still has no product info after the frame limit.
            bool kaputten = false;
            if (!m_purchaseListener.ProductsInfoReceived())
            {
                Singleton<UIManager>.instance.ShowLoadingSpinner(true);
                int framesCount = 0;
                while (!m_purchaseListener.ProductsInfoReceived())
                {
                    ++framesCount;
                    // The counter rises before the check, so the loop yields at most 250 frames:
                    // on the 251st pass framesCount is 251 and the wait gives up.
                    if (framesCount > 250)
                    {
                        kaputten = true;
                        break;
                    }
                    yield return new WaitForEndOfFrame();
                }
                Singleton<UIManager>.instance.ShowLoadingSpinner(false);
            }

            if (kaputten)
            {
                Singleton<UIManager>.instance.ShowBasicPopUp(Language.Get("IAP_PRODUCTS_ERROR_TITLE"), Language.Get("IAP_PRODUCTS_ERROR_TEXT"), null, null, true);
                if (resultCallback != null)
                {
                    // On timeout the caller still gets the current list, which may lack store
                    // prices, or be null if the server gave no products.
                    resultCallback(false, m_Products);
                }
            }
            else if (resultCallback != null)
            {
                resultCallback(true, m_Products);
            }
        }

        /// <summary>
        /// The request runs as a coroutine on this MonoBehaviour; the answer arrives in
        /// GetInAppProductsCallback.
        /// </summary>
        private void LoadStoreProducts(User localUser)
        {
            Debug.Log("Loading inApp products");

            StartCoroutine(Singleton<global::Network.Client>.instance.GetInAppProducts(localUser.id, localUser.socialId, localUser.token, GetInAppProductsCallback));
        }

        private void GetInAppProductsCallback(StorePayload requestData, StorePayload responseData)
        {
            // With no response or no products, m_Products stays unset and the listener is never
            // initialized.
            if (responseData != null && responseData.products != null)
            {
                 m_Products = new List<StoreProductData>();
                 StoreProductData productData = null;
                 int i = 0;
                
                 for (int j = 0; j < responseData.products.Count; ++j)
                 {
                     productData = new StoreProductData();
                     productData.id = responseData.products[j].id;
                     productData.type = responseData.products[j].type;
                     // The store id comes from the listener; for MobilePurchase it is a fixed
                     // prefix plus the lowercased id, and this same value is later used to buy and
                     // to find metrics data.
                     productData.PlatformId = m_purchaseListener.GetProductId(productData);
                     productData.amount = responseData.products[j].amount;
                     productData.fbId = responseData.products[j].fbId;
                     productData.locationId = responseData.products[j].locationId;

                     // i counts shop products only, so the flags match by position among shop
                     // items, not among all products.
                     i = IsBestValueProduct(productData, i);
                    
                     m_Products.Add(productData);
                }
                m_purchaseListener.Init(m_Products, InitCallback);
            }
        }

        /// <summary>
        /// Sets a shop product's best-value flag from s_BestValueOffers at index and returns the
        /// next index; products in other locations leave both the flag and the index unchanged. For
        /// example, with products shop, popup, shop the indices used are 0 and 1, so neither is
        /// flagged; the fourth shop product (index 3) is the first flagged one.
        /// </summary>
        private int IsBestValueProduct(StoreProductData product, int index)
        {
            if (product.locationId.Equals(StoreProductLocation.shop.ToString()))
            {
                product.IsBestValueOffer = s_BestValueOffers[index];
                return index + 1;
            }
            return index;
        }

        /// <summary>
        /// On Android and iOS, the list filled with store titles, prices and currency replaces
        /// m_Products; MobilePurchase passes back the same list it was given. Sorting by ascending
        /// amount lets TryGetPopupProduct take the first coin product that covers a need, e.g.
        /// amounts 1000, 100, 500 become 100, 500, 1000.
        /// </summary>
        private void InitCallback(List<StoreProductData> productList)
        {
            if (Application.platform == RuntimePlatform.Android ||Application.platform == RuntimePlatform.IPhonePlayer)
            {
                m_Products = productList;
            }

            m_Products.Sort(delegate (StoreProductData x, StoreProductData y)
            {
                return x.amount < y.amount ? -1 : (x.amount > y.amount ? 1 : 0);
            });
        }

        /// <summary>
        /// MobilePurchase calls this with (true, receipt, "completed") from ProcessPurchase, and
        /// with (false, null, null) on every failure path.
        /// </summary>
        private void BuyCallback(bool success, string paymentId, string status)
        {
            Debug.Log("PurchaseManager::BuyCallback success=" + success);
            if (success)
            {
                //Android call back with paymentId, this is necessary to validate the receipt.
                if (!string.IsNullOrEmpty(paymentId))
                {
                    // start validation
                    if (!string.IsNullOrEmpty(status) && status.Equals("completed"))
                    {
                        User localUser = Singleton<GameManager>.instance.localUser;
                        // A completed purchase with a receipt is checked by the server before
                        // success is shown; the server's answer goes to ValidationCallback.
                        StartCoroutine(Singleton<global::Network.Client>.instance.ValidateProductBuy(localUser.id, localUser.socialId, localUser.token, paymentId, ValidationCallback));
                    }
                    else if (!string.IsNullOrEmpty(status) && status.Equals("initiated"))
                    {
                        // An "initiated" status skips validation and reports the sync message
                        // directly.
                        ShowResult(Language.Get("IAP_SUCCESS_TITLE"), Language.Get("IAP_SYNC_SUCCESS_TEXT"));
                    }
                }
                else
                {
                    // get product and show feedback
                    ValidationCallback(null, null);
                }
            }
            else
            {
                // The failure text depends on whether the device can pay at all; MobilePurchase
                // reports false only when the Apple configuration says payments are disabled.
                if (m_purchaseListener.CanMakePurchase())
                {
                    ShowResult(Language.Get("IAP_CANCEL_TITLE"), Language.Get("IAP_CANCEL_TEXT"));
                }
                else
                {
                    ShowResult(Language.Get("IAP_CANCEL_TITLE"), Language.Get("IAP_NOTAVAILABLE_TEXT"));
                }
                // Clearing ends tracking, so a later metric lookup does not use this product.
                m_CurrentBuyingProduct = null;
            }
        }

        /// <summary>
        /// A null response, including the direct call with nulls when a success arrives without a
        /// receipt, shows the error pop-up; a non-null one logs the confirmed purchase before the
        /// success pop-up.
        /// </summary>
        private void ValidationCallback(PurchasePayload requestData, PurchasePayload responseData)
        {
            if (responseData != null)
            {
                SendBuyMetric(m_CurrentBuyingProduct, false);
                
                ShowResult(Language.Get("IAP_SUCCESS_TITLE"), Language.Get("IAP_SUCCESS_TEXT"));
            }
            else
            {
                ShowResult(Language.Get("IAP_ERROR_TITLE"), Language.Get("IAP_ERROR_TEXT"));
                m_CurrentBuyingProduct = null;
            }
        }

        /// <summary>
        /// Finds the product whose PlatformId equals productId; if none matches, nothing is logged
        /// and m_CurrentBuyingProduct is left as it is. start selects the started metric; otherwise
        /// the confirmed metric is logged plus a revenue entry with the store price and currency.
        /// </summary>
        private void SendBuyMetric(string productId, bool start)
        {
            StoreProductData productData = null;
             for (int i = 0; i < m_Products.Count; ++i)
             {
                 if (m_Products[i].PlatformId.Equals(productId))
                {
                    productData = m_Products[i];
                        break;
                    }
                }
            
            if (productData != null)
                    {
                List<string> metricsData = new List<string>();
                metricsData.Add(productData.type);
                metricsData.Add(productData.id);
                // UsdPrice is reported as is; MobilePurchase sets it to 0 when filling store data.
                metricsData.Add(productData.UsdPrice.ToString());

                if (start)
                {
                    Singleton<Metrics.AnalyticsHelper>.instance.LogServer(Singleton<UIManager>.instance.CurrentScreen, "Purchase_Started", metricsData);
                        }
                        else
                        {
                    Singleton<Metrics.AnalyticsHelper>.instance.LogServer(Singleton<UIManager>.instance.CurrentScreen, "Purchase_Confirmed", metricsData);
                    Singleton<Metrics.AnalyticsHelper>.instance.LogPurchase(productData.id, productData.Price, productData.Currency, null);
                    // Clearing here ends the purchase once it is recorded.
                    m_CurrentBuyingProduct = null;
                }
            }
        }

        /// <summary>
        /// iapData is captured by the buy delegates, so a button press buys the product found when
        /// the pop-up opened.
        /// </summary>
        private void ShowPopUp(StoreProductType type, int coinsNeeded, float timeToFinish, UnityAction buyConfirmCallback, UnityAction closeCallback)
        {
             StoreProductData iapData = null;

             StartCoroutine(TryGetPopupProduct(type, coinsNeeded, (resultData) =>
                {
                    if (resultData != null)
                    {
                        iapData = resultData;
                        if (type == StoreProductType.energy)
                        {
                            Singleton<UIManager>.instance.OpenSpinsPopup(iapData.amount,
                            Utils.Formater.FormatIAPPrice(iapData.Price)  + " " + iapData.Currency, timeToFinish,
                                delegate () { BuyProduct(iapData.PlatformId); },
                                closeCallback);
                        }
                        else if (type == StoreProductType.tickets)
                        {
                            Singleton<UIManager>.instance.OpenKeysPopup(iapData.amount,
                                Utils.Formater.FormatIAPPrice(iapData.Price) + " " + iapData.Currency,
                                delegate () { BuyProduct(iapData.PlatformId, buyConfirmCallback); });
                        }
                        else
                        {
                            Singleton<UIManager>.instance.OpenCoinsPopup(iapData.amount,
                                Utils.Formater.FormatIAPPrice(iapData.Price) + " " + iapData.Currency,
                                delegate () { BuyProduct(iapData.PlatformId, buyConfirmCallback); },
                                null);
                        }
                    }
                    else
                    {
                        Singleton<UIManager>.instance.ShowBasicPopUp(Language.Get("IAP_PRODUCTS_ERROR_TITLE"), Language.Get("IAP_PRODUCTS_ERROR_TEXT"), null, null, true);
                    }
                }));
            }

        /// <summary>
        /// Waits up to 250 frames for product info, showing the spinner meanwhile, then picks the
        /// first popup-location product of the requested type. The spinner is hidden at the end in
        /// every case. If the wait timed out or nothing matched, the callback gets null and
        /// ShowPopUp shows the products error.
        /// </summary>
        private IEnumerator TryGetPopupProduct(StoreProductType type, int coinsNeeded, System.Action<StoreProductData> resultCallback)
        {
            if (!m_purchaseListener.ProductsInfoReceived())
            {
                Singleton<UIManager>.instance.ShowLoadingSpinner(true);
            }

            int framesCount = 0;
            bool broken = false;
            while (!m_purchaseListener.ProductsInfoReceived())
            {
                ++framesCount;
                if (framesCount > 250)
                {
                    broken = true;
                    break;
                }
                yield return new WaitForEndOfFrame();
            }
            
            StoreProductData popUpProduct = null;
            if (!broken)
            {
                if (type == StoreProductType.coins)
                {
                    for (int i = 0; i < m_Products.Count; i++)
                    {
                        if (m_Products[i].locationId.Equals(StoreProductLocation.popup.ToString()) && m_Products[i].type.Equals(type.ToString()))
                        {
                            // Coins take the first popup offer whose amount covers coinsNeeded,
                            // else the last one seen; with the ascending sort and amounts 100,
                            // 500, 1000, a need of 600 picks 1000, and a need of 2000 also picks
                            // 1000.
                            if (m_Products[i].amount >= coinsNeeded)
                            {
                                popUpProduct = m_Products[i];
                                break;
                            }
                            else
                            {
                                popUpProduct = m_Products[i];
                            }
                        }
                    }
                }
                else if (type == StoreProductType.energy)
                {
                    for (int i = 0; i < m_Products.Count; i++)
                    {
                        if (m_Products[i].locationId.Equals(StoreProductLocation.popup.ToString()) && m_Products[i].type.Equals(type.ToString()))
                        {
                            popUpProduct = m_Products[i];
                            break;
                        }
                    }
                }
                else if (type == StoreProductType.tickets)
                {
                    for (int i = 0; i < m_Products.Count; i++)
                    {
                        if (m_Products[i].locationId.Equals(StoreProductLocation.popup.ToString()) && m_Products[i].type.Equals(type.ToString()))
                        {
                            popUpProduct = m_Products[i];
                            break;
                        }
                    }
                }
            }

            Singleton<UIManager>.instance.ShowLoadingSpinner(false);
            if (resultCallback != null)
            {
                resultCallback(popUpProduct);
            }
        }

        private void ShowResult(string title, string text)
        {
            // Both buttons of the result pop-up run CloseResult.
            Singleton<UIManager>.instance.ShowBasicPopUp(title, text, CloseResult, CloseResult, true);
        }

        private void CloseResult()
        {
            if (m_BuyConfirmCallback != null)
            {
                m_BuyConfirmCallback();
                m_BuyConfirmCallback = null;
            }

            // When the collection screen is current, the inventory is shown again after a purchase
            // result.
            if (Singleton<UIManager>.instance.CurrentScreen == UIManager.Screen.Collection)
            {
                Singleton<UIManager>.instance.ShowInventory();
            }

            // Hides the spinner shown by BuyProduct.
            Singleton<UIManager>.instance.ShowLoadingSpinner(false);
        }
    }
}
