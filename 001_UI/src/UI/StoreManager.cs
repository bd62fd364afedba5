/*
 * Opens the store screen on either the coins tab or the milk tab, moves the camera back to the
 * wheel view and shows the local user's balances. Once products load, it fills two grids with
 * store items. OpenCoins and OpenMilk switch the tab and log an opening metric before calling
 * Open, so the metric carries the screen the store was opened from. m_StoreOpened is true between
 * Open and Close and gates the category-change metrics.
 */
namespace UI
{
    using System.Collections;
    using System.Collections.Generic;
    using Core;
    using InApp;
    using TMPro;
    using UnityEngine;
    using UnityEngine.SceneManagement;
    using UnityEngine.UI;
    using Utils;

    public class StoreManager : Core.Singleton<StoreManager>
    {
        [SerializeField] private StoreItem    m_StoreItemPrefab;
        [SerializeField] private LayoutGroup  m_CoinsGrid;
        [SerializeField] private LayoutGroup  m_SpinsGrid;
        [SerializeField] private Button       m_Disabling;
        [SerializeField] [Header("Coins")] private TextMeshProUGUI m_Coins;
        [Header("Milk")]
        [SerializeField] private TextMeshProUGUI m_Milk;
        
        [SerializeField] private ToggleGroup m_Toggles;
        [SerializeField] private Toggle m_MilkToggle;
        [SerializeField] private Toggle m_CoinsToggle;
        [SerializeField] [Header("Store Images")] private Sprite[] m_coinsImages;
        [SerializeField] private Sprite[] m_spinsImages;

        /// <summary>
        /// Set last in Open, after the tab toggle has already been switched, so category-change
        /// handlers see false during that switch when the store was closed.
        /// </summary>
        private bool m_StoreOpened = false;

        [ContextMenu("Open Coins")]
        public void OpenCoins(bool fromPopUp)
        {
            AudioController.Play("sfxFold");
            m_CoinsToggle.isOn = true;
            AudioController.Play("sfxBtnClick");
            m_Toggles.NotifyToggleOn(m_CoinsToggle);
            SendMoreMetrics(fromPopUp, true);
            Open();
        }

        [ContextMenu("Open Milk")]
        public void OpenMilk(bool fromPopUp)
        {
            m_MilkToggle.isOn = true;
            AudioController.Play("sfxBtnClick");
            m_Toggles.NotifyToggleOn(m_MilkToggle);
            SendMoreMetrics(fromPopUp, false);
            Open();
        }

        public void Open()
        {
            // A daily reward view has its own way back to the wheel. Any other state that is not
            // the wheel runs Animate(1) as a coroutine on this object.
            if (CameraController.instance.currentState == "DailyReward")
            {
                CameraController.instance.ReturnToWheelFromDailyReward();
            }
            else if (CameraController.instance.currentState != "Wheel")
            {
                StartCoroutine(CameraController.instance.Animate(1));
            }
            if(UIManager.instance.CurrentScreen == UIManager.Screen.Menu)
            {
                UIManager.instance.AnimateMainMenu(false);
            }
            // Set after the menu check above, since that check needs the previous screen.
            UIManager.instance.CurrentScreen = UIManager.Screen.Shop;
            m_Coins.text = Formater.ToCurrency(GameManager.instance.localUser.coins);
            m_Milk.text = GameManager.instance.localUser.energy.ToString();
            m_Disabling.gameObject.SetActive(true);
            // Runs asynchronously, so the store animation starts before products arrive.
            StartCoroutine(CreateStoreItems());
            UIManager.instance.animator.SetBool("OpenStore" , true);
            m_StoreOpened = true;
        }

        public void Close()
        {
            // Always returns to the wheel screen, whatever screen the store was opened from.
            UIManager.instance.CurrentScreen = UIManager.Screen.Wheel;
            m_Disabling.gameObject.SetActive(false);
            UIManager.instance.animator.SetBool("OpenStore" , false);
            m_StoreOpened = false;
            AudioController.Play("sfxBtnClick");
            AudioController.Play("sfxUnfold");
        }

        private void SendMoreMetrics(bool fromPopUp, bool coinsToggleled)
        {
            var parameters = new List<string>();
            // Runs before Open changes CurrentScreen. Example: opening coins from a popup on the
            // wheel logs PopUp and coins against the wheel screen, while opening milk from the
            // menu logs only milk against the menu.
            if(UIManager.instance.CurrentScreen != UIManager.Screen.Menu)
                parameters.Add(fromPopUp ? "PopUp" : "PlayerHUD");
            parameters.Add(coinsToggleled ? "coins" : "milk");
            Metrics.AnalyticsHelper.instance.LogServer(UIManager.instance.CurrentScreen, "HardCurrency_Opened", parameters);
            
        }

        /// <summary>
        /// Logs only when a toggle turns on while the store is open, so a tab turning off or a
        /// switch while closed sends nothing.
        /// </summary>
        public void SendCategoryChangeMilkMetric(bool enabled)
        {
            if (enabled && m_StoreOpened)
            {
                AudioController.Play("sfxBtnClick");
                var parameters = new List<string>();
                parameters.Add("Milk");
                Metrics.AnalyticsHelper.instance.LogServer(UIManager.instance.CurrentScreen, "SoftCoin_Changed", parameters);    
            }
        }

        public void SendCategoryChangeCoinsMetric(bool enabled)
        {
            if (enabled && m_StoreOpened)
            {
                AudioController.Play("sfxBtnClick");
                var parameters = new List<string>();
                parameters.Add("Coins");
                Metrics.AnalyticsHelper.instance.LogServer(UIManager.instance.CurrentScreen, "SoftCoin_Changed", parameters);    
            }
        }

        /// <summary>
        /// Same balance fill as in Open. Call it when coins or energy change while the store is
        /// showing.
        /// </summary>
        public void RefreshBalance()
        {
            m_Coins.text = Formater.ToCurrency(GameManager.instance.localUser.coins);
            m_Milk.text = GameManager.instance.localUser.energy.ToString();
        }

        private IEnumerator CreateStoreItems()
        {
            // More than one child in the coins grid is taken to mean the items were built on an
            // earlier open, so products are not fetched again. A failed fetch builds nothing, and
            // the next open tries again.
            if(m_CoinsGrid.transform.childCount > 1)
            {
                yield break;
            }
            yield return StartCoroutine(GameManager.instance.PurchaseManager.TryGetProducts((success, productsResult) => {
                if (success)
                {
                    CreateStoreItems(productsResult);    
                }
            }));
        }

        private void CreateStoreItems(IList<StoreProductData> products)
        {
            StoreItem item = null;
            int count = 0, count2 = 0;
            for (int i = 0; i < products.Count; i++)
            {
                // Only products whose locationId equals the name of StoreProductLocation.shop are
                // shown. Others are skipped without using an image.
                if (products[i].locationId.Equals(StoreProductLocation.shop.ToString()))
                {
                    item = Instantiate(m_StoreItemPrefab);
                    item.Init(products[i]);
                    // Type coins goes to the coins grid and every other type to the spins grid.
                    // Images are taken in product order per grid, so the third shop coin product
                    // gets m_coinsImages[2]. Each image array needs at least as many sprites as
                    // there are products of its kind.
                    if (products[i].type.Equals("coins"))
                    {
                        item.transform.SetParent(m_CoinsGrid.transform, false);
                        item.SetSprite(m_coinsImages[count++]);
                    }
                    else
                    {
                        item.transform.SetParent(m_SpinsGrid.transform, false);
                        item.SetSprite(m_spinsImages[count2++]);
                    }
                }
            }
        }

        /// <summary>
        /// Shrinks the milk tab label to 95% while pressed, and BtnMilkOnPointerUp restores it. The
        /// coins pair below does the same for the coins tab.
        /// </summary>
        public void BtnMilkOnPointerDown()
        {
            AudioController.Play("sfxBtnClick");
            var txtComponent = m_MilkToggle.GetComponentInChildren<Text>();
            if (txtComponent  != null)
            {
                txtComponent.transform.localScale = new Vector3(0.95f, 0.95f, 0.95f);
            }
        }
        public void BtnMilkOnPointerUp()
        {
            var txtComponent = m_MilkToggle.GetComponentInChildren<Text>();
            if (txtComponent  != null)
            {
                txtComponent.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            }
        }
        
        public void BtnCoinsOnPointerDown()
        {
            AudioController.Play("sfxBtnClick");
            var txtComponent = m_CoinsToggle.GetComponentInChildren<Text>();
            if (txtComponent  != null)
            {
                txtComponent.transform.localScale = new Vector3(0.95f, 0.95f, 0.95f);
            }
        }
        public void BtnCoinsOnPointerUp()
        {
            var txtComponent = m_CoinsToggle.GetComponentInChildren<Text>();
            if (txtComponent  != null)
            {
                txtComponent.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            }
        }
    }
}
