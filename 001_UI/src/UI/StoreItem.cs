/*
 * Shows one store product and starts its purchase. Init must run first: it stores the product id
 * the buy button uses and fills in title, price, currency and the best-value styling. The buy
 * listener is added in OnEnable and removed in OnDisable, while the price press handlers shrink
 * the price and currency text and restore it.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Core;
using InApp;
using UnityEngine.Events;

namespace UI
{
    public class StoreItem : MonoBehaviour
    {
        [SerializeField]
        private Button m_BuyButton;

        [SerializeField]
        private TextMeshProUGUI m_TitleText;

        [SerializeField]
        private TextMeshProUGUI m_PriceText;
        [SerializeField]
        private TextMeshProUGUI m_CurrencyText;
        
        [SerializeField]
        private Image m_StoreImage;

        [SerializeField]
        private Image m_BestValueImage;

        [SerializeField]
        private Sprite m_BestValueFrameSprite;

        private Image m_FrameImage;

        private string m_ProductId;

        /// <summary>
        /// Paired with OnDisable so enabling the item again keeps a single listener.
        /// </summary>
        private void OnEnable()
        {
            m_BuyButton.onClick.AddListener(BuyClicked);
        }
        private void OnDisable()
        {
            m_BuyButton.onClick.RemoveAllListeners();
        }
        private void BuyClicked()
        {
            // Uses the id stored by Init and passes RefreshBalance as the purchase callback.
            GameManager.instance.PurchaseManager.BuyProduct(m_ProductId, StoreManager.instance.RefreshBalance);
        }
        public void Init(StoreProductData data)
        {
            
            m_ProductId = data.PlatformId;
            // The title is used as a localization key; an empty title leaves the current text.
            if (!string.IsNullOrEmpty(data.Title))
            {
                string tmp = data.Title;
                // The first parenthesis onward and the character before it are dropped: "Coin Pack
                // (Bonus)" becomes "Coin Pack".
                if (tmp.Contains("("))
                {
                    tmp = tmp.Substring(0, tmp.IndexOf("(") - 1);
                }
                m_TitleText.text = Language.Get(tmp);
            }            
            m_PriceText.text = Utils.Formater.FormatIAPPrice(data.Price);
            m_CurrencyText.text = data.Currency;

            // The badge follows the flag; the frame below is changed only for best-value items.
            m_BestValueImage.gameObject.SetActive(data.IsBestValueOffer);

            if (data.IsBestValueOffer)
            {
                Text text = m_BestValueImage.gameObject.GetComponentInChildren<Text>();
                if (text != null)
                {
                    // Coin products read as best seller, all other types as best value.
                    text.text = data.type.Equals(StoreProductType.coins.ToString()) ? Language.Get("STORE_BEST_SELLER") : Language.Get("STORE_BEST_VALUE");
                }

                // The frame is this object's own Image; without one the frame is left as it is.
                m_FrameImage = gameObject.GetComponent<Image>();
                if (m_FrameImage != null)
                {
                    m_FrameImage.sprite = m_BestValueFrameSprite;
                    // Color takes 0..1 channels, so the 0..255 values are given as fractions of 255.
                    m_FrameImage.color = data.type.Equals(StoreProductType.coins.ToString()) ? new Color(0f, 128f / 255f, 1f) : new Color(1f, 0f, 237f / 255f);
                }
            }


        }

        public void SetSprite(Sprite itemSprite)
        {
            m_StoreImage.sprite = itemSprite;
        }

        /// <summary>
        /// Press feedback that shrinks price and currency to 95%; BtnPriceOnPointerUp restores full
        /// size.
        /// </summary>
        public void BtnPriceOnPointerDown()
        {
            AudioController.Play("sfxBtnClick");

            m_PriceText.transform.localScale = new Vector3(0.95f, 0.95f, 0.95f);
            m_CurrencyText.transform.localScale = new Vector3(0.95f, 0.95f, 0.95f);
        }

        public void BtnPriceOnPointerUp()
        {
            m_PriceText.transform.localScale = new Vector3(1f, 1f, 1f);
            m_CurrencyText.transform.localScale = new Vector3(1f, 1f, 1f);
        }
    }
}
