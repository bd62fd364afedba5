/*
 * Purchase listener backed by FacebookHelper. Init first asks for the user's currency and USD
 * exchange rate; only on success does it query product info by fbId and fill each StoreProductData
 * with title and price. The init callback runs after that query, and also runs with unchanged data
 * when the currency step fails. BuyProduct forwards to FacebookHelper and relays its result to the
 * last given callback. Product ids are page URLs derived from the game server address.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Utils;

namespace InApp
{
    public class FBPurchase : IPurchaseListener
    {
        private const string c_baseProductUrl = "/payments";
        private const string c_baseSpinsProductUrl = "/spins/";
        private const string c_baseCoinsProductUrl = "/coins/";
        
        string m_UserCurrency;
        float m_UsdExchange = 1.0f;
        bool m_ProductInfoReceived;
        Action<List<StoreProductData>> m_InitCallback;
        Action<bool, string, string> m_BuyCallback;

        public void Init(List<StoreProductData> productsData, Action<List<StoreProductData>> initCallback = null)
        {
            m_InitCallback = initCallback;
            // Stays false when the currency lookup fails, since GetProductsInfo is then never
            // called.
            m_ProductInfoReceived = false;

            FacebookHelper.GetUserCurrency((success, currency, exchange) => {
                if (success)
                {
                    m_UserCurrency = currency;
                    m_UsdExchange = exchange;

					Debug.Log("User currency=" + m_UserCurrency + ",currentExchange=" + m_UsdExchange);
                    GetProductsInfo(productsData);
                }
                else
                {
                    if (m_InitCallback != null)
                        m_InitCallback(productsData);
                }
            });
        }

        public void BuyProduct(string productId, Action<bool, string, string> buyCallback)
        {
            // Only one callback is kept, so a second BuyProduct before the first completes
            // replaces it, and both results go to the newer one.
            m_BuyCallback = buyCallback;
            
            FacebookHelper.BuyProduct(productId, null, BuyProductCallback);
        }

        void BuyProductCallback(bool success, string paymentId, string status)
        {
            if (m_BuyCallback != null)
                m_BuyCallback(success, paymentId, status);
        }

        public bool CanMakePurchase()
        {
            return true;
        }

        public bool ProductsInfoReceived()
        {
            return m_ProductInfoReceived;
        }

        /// <summary>
        /// Returns product page URLs, unlike GetFBProductIds, which gives the fbId strings used for
        /// the info query.
        /// </summary>
        public string[] GetAllProductIds(List<StoreProductData> productsData)
        {
            string[] ids = new string[productsData.Count];
            for (int i = 0; i < productsData.Count; i++)
            {
                ids[i] = GetProductId(productsData[i].id, productsData[i].type);
            }
            return ids;
        }

        string[] GetFBProductIds(List<StoreProductData> products)
        {
            string[] ids = new string[products.Count];
            for (int i = 0; i < products.Count; i++)
            {
                ids[i] = products[i].fbId.ToString();
            }
            return ids;
        }

        public string GetProductId(StoreProductData productData)
        {
            return GetProductId(productData.id, productData.type);
        }

        string GetProductId(string productId, string productType)
        {
            string facebookUrl = Network.Client.instance.server.address;
            // Expects a ':' in the address and drops everything from the last one on, such as a
            // port; an id "7" of type "coins" then gives the host without any "-backend", plus
            // "/payments/coins/7.html", and any other type uses "/spins/".
            facebookUrl = facebookUrl.Substring(0, facebookUrl.LastIndexOf(":"));
            if (facebookUrl.Contains("-backend"))
            {
                facebookUrl = facebookUrl.Replace("-backend", string.Empty);
            }

            return facebookUrl + c_baseProductUrl + ((productType.Equals("coins")) ? c_baseCoinsProductUrl : c_baseSpinsProductUrl) + productId + ".html";
        }

        void GetProductsInfo(List<StoreProductData> productsData)
        {
            FacebookHelper.GetProductsInfo(GetFBProductIds(productsData), (success, resutlDictionary) => {
                if (success)
                {
                    // Assumes the response is a dictionary keyed by the fbId strings sent in the
                    // request.
                    Dictionary<string, object> products = resutlDictionary as Dictionary<string, object>;
                    for (int i = 0; i < productsData.Count; i++)
                    {
                        object item = null;
                        // Products missing from the response keep their existing title and price.
                        if (products.TryGetValue(productsData[i].fbId.ToString(), out item))
                        {
                            GetProductData(item, productsData[i]);
                        }
                    }
                }

                // Set even on failure so callers see false, and the callback runs either way.
                m_ProductInfoReceived = success;

                if (m_InitCallback != null)
                    m_InitCallback(productsData);
            });
        }

        void GetProductData(object item, StoreProductData data)
        {
            // Title comes from "title" and the price list from "data" then "price"; a missing key
            // leaves that field unchanged.
            IDictionary<string, object> productDic = item as IDictionary<string, object>;

            object titleObj = null;
            if (productDic.TryGetValue("title", out titleObj))
            {
                data.Title = titleObj as string;
            }

            object metaInfo = null;
            if (productDic.TryGetValue("data", out metaInfo))
            {
                IDictionary<string, object> metaInfoDic = metaInfo as IDictionary<string, object>;

                object priceObj = null;
                if (metaInfoDic.TryGetValue("price", out priceObj))
                {
                    GetProductPrice(priceObj as List<object>, data);
                }
            }
        }

        void GetProductPrice(List<object> pricesList, StoreProductData data)
        {
            float price = 0.0f;
            string currency = null;
            float usdPrice = 0.0f;
            bool localPriceNotFound = true;

            // The first entry in the user's currency wins and ends the scan, and USD entries seen
            // before it are kept in usdPrice; when the user currency is USD the first branch
            // matches, so UsdPrice stays 0.
            for (int i = 0; i < pricesList.Count; i++)
            {
                IDictionary<string, object> priceDic = pricesList[i] as IDictionary<string, object>;
                currency = priceDic["currency"] as string;

                if (currency.Equals(m_UserCurrency))
                {
                    price = Convert.ToSingle (priceDic ["amount"]);
                    localPriceNotFound = false;
                    break;
                }
                else if (currency.Equals("USD"))
                {
                    usdPrice = Convert.ToSingle(priceDic["amount"]);
                }
            }

            // Without a local price the USD price is converted, e.g. 4.99 USD at exchange 0.5
            // gives 9.98 before truncation; with no USD entry either, the price is 0.
            if (localPriceNotFound)
            {
                currency = m_UserCurrency;
                price = ChangeCurrency(usdPrice);
            }

            data.Price = price;
            data.UsdPrice = usdPrice;
            data.Currency = currency;
        }

        float ChangeCurrency(float usdPrice)
        {
            usdPrice = usdPrice / m_UsdExchange;

            return Formater.TruncateDecimals(usdPrice);
        }
    }
}
