namespace InApp
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.Purchasing;
    using Facebook.MiniJSON;

    /// <summary>
    /// Bridges Unity IAP to the shop: one store controller is kept per process in static fields,
    /// while product data and callbacks belong to each instance.
    /// </summary>
    public class MobilePurchase : IStoreListener
        , IPurchaseListener
    {
        // This base string should be different between publisher's IAPs.
        private const string c_baseProductId = "com.renravex.catraiders.";

        // Unity IAP objects
        private static IStoreController m_StoreController;
        private static IExtensionProvider m_StoreExtensionProvider;

        private bool m_CanMakePayments;
        private bool m_ProductInfoReceived;

        private List<StoreProductData> m_ProductsData;

        private System.Action<List<StoreProductData>> m_InitCallback;

        // Handler when buying product
        private System.Action<bool, string, string> m_BuyCallback;

        /// <summary>
        /// Products and the init callback are only stored when no static controller exists yet. A
        /// second instance made after a successful init keeps a null product list and its callback
        /// never fires.
        /// </summary>
        public void Init(List<StoreProductData> productsData, System.Action<List<StoreProductData>> initCallback = null)
        {
            m_InitCallback = initCallback;
            // Cleared here and set again by OnInitialized or OnInitializeFailed, so waiters poll
            // this flag rather than the callback.
            m_ProductInfoReceived = false;

            if (m_StoreController == null)
            {
                m_ProductsData = productsData;
                InitializePurchasing(productsData);
            }
        }

        /// Gets product ids.
        public string[] GetAllProductIds(List<StoreProductData> products)
        {
            string[] productIds = new string[products.Count];

            for (int i = 0; i < products.Count; ++i)
            {
                productIds[i] = GetProductId(products[i]);
            }
            return productIds;
        }

        public string GetProductId(StoreProductData productData)
        {
            // The store id is the fixed prefix plus the lower-cased server id. For example, id
            // "Coins_100" becomes the prefix followed by "coins_100". PlatformId must be built the
            // same way, or WithStoreSpecificID lookups miss.
            return c_baseProductId + productData.id.ToLower();
        }

        public void InitializePurchasing(List<StoreProductData> productsData)
        {
            if (IsInitialized())
            {
                return;
            }

            // Create a builder, first passing in a suite of Unity provided Stores.
            ConfigurationBuilder builder = ConfigurationBuilder.Instance(
                StandardPurchasingModule.Instance());

            List<ProductDefinition> products = new List<ProductDefinition>();

            for (int i = 0; i < productsData.Count; ++i)
            {
                // The server id is the product id and PlatformId is the store-specific id. Every
                // pack is registered as consumable, so each buy can be repeated and nothing is
                // owned for good.
                ProductDefinition product = new ProductDefinition(
                    productsData[i].id,
                    productsData[i].PlatformId,
                    ProductType.Consumable);

                products.Add(product);
            }

            // Add iap products to the builder config
            builder.AddProducts(products);
            
            // On Apple players the device setting decides whether buying is allowed. Every other
            // platform is assumed able to pay.
            if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer)
            {
                // Determine if the current iOS device can make payments to the user's Apple account
                m_CanMakePayments = (bool)builder.Configure<IAppleConfiguration>().canMakePayments;
            }
			else
			{
				m_CanMakePayments = true;
			}

            // Call Unity Purchasing to initialize
            UnityPurchasing.Initialize(this, builder);
        }

        private bool IsInitialized()
        {
            // Only say we are initialized if both the Purchasing references are set.
            return m_StoreController != null && m_StoreExtensionProvider != null;
        }

        /// <summary>
        /// The callback receives (success, receipt, status). Every failure path reports (false,
        /// null, null), so the caller sees one shape for "not bought".
        /// </summary>
        public void BuyProduct(string productId, System.Action<bool, string, string> buyCallback)
        {
            try
            {
                // If Purchasing has been initialized ...
                if (IsInitialized() && m_CanMakePayments)
                {
                    // Set only once a purchase can start. ProcessPurchase and OnPurchaseFailed
                    // report to the callback of the latest attempt, including purchases the store
                    // delivers later.
                    m_BuyCallback = buyCallback;

                    // Pass in the product identifier to purchase
                    Product product = m_StoreController.products.WithStoreSpecificID(productId);

                    // If the attempted product is available and ready for purchase ...
                    if (product != null && product.availableToPurchase)
                    {
                        Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));

                        // ... buy the product
                        m_StoreController.InitiatePurchase(product);
                    }
                    else
                    {
                        Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
                        if (buyCallback != null)
                        {
                            buyCallback(false, null, null);
                        }
                    }
                }
                // Otherwise ...
                else
                {
                    Debug.Log("BuyProductID FAIL. Not initialized.");
                    if (buyCallback != null)
                    {
                        buyCallback(false, null, null);
                    }
                }
            }
            catch (Exception e)
            {
                Debug.Log("BuyProductID: FAIL. Exception during purchase. " + e);
                if (buyCallback != null)
                {
                    buyCallback(false, null, null);
                }
            }
        }

        // Restore purchases previously made by this customer. 
        // Some platforms automatically restore purchases, like Google. Apple currently requires explicit purchase restoration for IAP.
        public void RestorePurchases()
        {
            // If Purchasing has not yet been set up ...
            if (!IsInitialized())
            {
                // ... report the situation and stop restoring. Consider either waiting longer, or retrying initialization.
                Debug.Log("RestorePurchases FAIL. Not initialized.");
                return;
            }

            // If we are running on OSX/iOS ...
            if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer)
            {
                // ... begin restoring purchases
                Debug.Log("RestorePurchases started ...");

                // Fetch the Apple store-specific subsystem.
                var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();

                // Begin the asynchronous process of restoring purchases. 
                apple.RestoreTransactions((result) => {

                    // The first phase of restoration. If no more responses are received on ProcessPurchase then no purchases are available to be restored.
                    Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
                });
            }
            // Otherwise ...
            else
            {
                // ... we are not running on an iOS device. Restoration is not supported. 
                Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
            }
        }

        /// Only for iOS version.
        public void FetchAppReceipt()
        {
            if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer)
            {
                // Fetch the Apple store-specific subsystem.
                var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();

                // Begin the asynchronous process of fetch.
                apple.RefreshAppReceipt((receipt) => {
                    // The receipt is only written to the console and nothing else uses it. The
                    // failure handler does nothing.
                    Console.WriteLine( receipt);
                }, () => { });
            }
        }

        public bool CanMakePurchase()
        {
            return m_CanMakePayments;
        }

        public bool ProductsInfoReceived()
        {
            return m_ProductInfoReceived;
        }

        /// <summary>
        /// Called by Unity IAP when setup succeeds. It fills each product's title, price and
        /// currency from the store.
        /// </summary>
        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            m_StoreController = controller;
            m_StoreExtensionProvider = extensions;
            m_ProductInfoReceived = true;

            for (int i = 0; i < m_ProductsData.Count; ++i)
            {
                // Looked up by PlatformId. A product the store does not know yields null, and
                // reading its metadata then throws.
                Product product = controller.products.WithStoreSpecificID(m_ProductsData[i].PlatformId);

                m_ProductsData[i].Title = product.metadata.localizedTitle;
                // The store price is decimal and is narrowed to float for display.
                m_ProductsData[i].Price = (float)product.metadata.localizedPrice;
                m_ProductsData[i].UsdPrice = 0;
                m_ProductsData[i].Currency =  product.metadata.isoCurrencyCode;
            }

            if (m_InitCallback != null)
            {
                m_InitCallback (m_ProductsData);
            }
        }

        public void OnInitializeFailed(InitializationFailureReason error)
        {
            Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
            // Marked as received even on failure, so waiting loops stop and the list is handed on
            // with its server data only, without store prices.
            m_ProductInfoReceived = true;

            if (m_InitCallback != null)
            {
                m_InitCallback(m_ProductsData);
            }
        }

        /// <summary>
        /// Always returns Complete, so the store finishes the consumable before the server
        /// validates it. A later validation failure cannot make the store redeliver it.
        /// </summary>
        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
        {
            string unityReceipt = ParseReceipt(args.purchasedProduct.receipt);

            if (m_BuyCallback != null)
            {
                // The status "completed" is what makes PurchaseManager start server validation.
                m_BuyCallback(true, unityReceipt, "completed");
            }

            return PurchaseProcessingResult.Complete;
        }

        public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
        {
            Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));

            if (m_BuyCallback != null)
            {
                m_BuyCallback(false, null, null);
            }
        }

        /// <summary>
        /// Returns null when the receipt is not JSON. A Google Play receipt is reduced to its
        /// "data" and "signature" fields. Any other store's receipt is returned as it came.
        /// </summary>
        private string ParseReceipt(string receipt)
        {
            Dictionary<string, object> unityReceipt = (Dictionary<string, object>)Json.Deserialize(receipt);
            if (unityReceipt == null)
            {
                return null;
            }

            // Assumes the Unity receipt wrapper, where a missing "Store" or "Payload" key throws
            // KeyNotFoundException.
            string store = (string)unityReceipt["Store"];

            if (store.Equals("GooglePlay"))
            {
                // GooglePlay save payload in Json, get it and deserialize.
                string payload = (string)unityReceipt["Payload"];
                // On Google Play the Payload is itself a JSON string, so it is deserialized a
                // second time.
                Dictionary<string, object> deserealizedJsonPayload = (Dictionary<string, object>)Json.Deserialize(payload);

                // Get only necessary data from Google receipt
                string receiptJson = (string)deserealizedJsonPayload["json"];
                string receiptSignature = (string)deserealizedJsonPayload["signature"];

                // Create a new dictionary with only the GooglePlay necessary stuff
                Dictionary<string, object> validateReceipt = new Dictionary<string, object>();
                validateReceipt.Add("data", receiptJson);
                validateReceipt.Add("signature", receiptSignature);

                return Json.Serialize(validateReceipt);
            }

            return receipt;
        }
    }
}
