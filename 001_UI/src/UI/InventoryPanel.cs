/*
 * Shows a grid of upgradeable items with one row per inventory slot of the local user, and drives
 * their buy and repair buttons. Open, Close and Toggle set the animator bool "Inventory", which
 * State reads back, so that flag is the panel's only record of being open. The same three methods
 * also swap the tab arrows, show or hide m_Disabling, and show or hide the town info. Reload reads
 * the user's value for each row and marks every item as sold, repairable, available or locked. The
 * buy and repair actions report back through OnUpgradeComplete, which reloads, closes, logs the
 * screen change and raises OnBuyComplete.
 */
using System.Collections.Generic;
using Core;
using Metrics;
using Network;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class InventoryPanel : BaseBehaviour
    {
        [SerializeField]
        private Button m_Disabling;
        [SerializeField]
        List<Row> m_Rows;
        [SerializeField]
        private Image m_TabArrowDown;
        [SerializeField]
        private Image m_TabArrowUp;
        public Transform tab;

        public event System.Action<bool> OnBuyComplete;

        /// <summary>
        /// Returns item j of row i; List indexing throws ArgumentOutOfRangeException when either
        /// index is outside its list.
        /// </summary>
        public InventoryItem GetInventoryItem(int i, int j) {

            return m_Rows[i].items[j];
        }

        /// <summary>
        /// Locks every item except the one at row r, column c, which keeps whatever state Reload
        /// gave it; an (r, c) outside the grid locks all items.
        /// </summary>
        public void WhitelistItem(int r, int c) {
            for (int i = 0; i < m_Rows.Count; i++) {
                for (int j = 0; j < m_Rows[i].items.Count; j++) {
                    if(r == i && c == j) {
                        continue;
                    }
                    m_Rows[i].items[j].Locked();
                }
            }
        }

        public void Open() {
            m_Disabling.gameObject.SetActive(true);
            m_TabArrowDown.gameObject.SetActive(true);
            m_TabArrowUp.gameObject.SetActive(false);
            Singleton<UIManager>.instance.animator.SetBool("Inventory", true);
        }

        public void Close() {

            Singleton<UIManager>.instance.TownInfoOpen(Singleton<GameManager>.instance.localUser);

            m_Disabling.gameObject.SetActive(false);
            m_TabArrowDown.gameObject.SetActive(false);
            m_TabArrowUp.gameObject.SetActive(true);
            Singleton<UIManager>.instance.animator.SetBool("Inventory", false);
        }

        /// <summary>
        /// The animator bool is the only open/closed state, so State is accurate only after Open,
        /// Close or Toggle has set it.
        /// </summary>
        public bool State() {
            return Singleton<UIManager>.instance.animator.GetBool("Inventory");
        }

        public void Toggle() {
            Debug.Log("Inventory Toggle - Inventory");
            // open is the state being switched to; items are reloaded only when opening, before
            // the animator starts showing them.
            bool open = !State();

            if (open)
            {
                Reload();
            }

            if (open)
            {
                Singleton<UIManager>.instance.TownInfoClose();
            }
            else
            {
                Singleton<UIManager>.instance.TownInfoOpen(Singleton<GameManager>.instance.localUser);
            }


            m_Disabling.gameObject.SetActive(open);
            if (open)
                AudioController.Play("sfxFold");
            else
                AudioController.Play("sfxUnfold");
            m_TabArrowDown.gameObject.SetActive(open);
            m_TabArrowUp.gameObject.SetActive(!open);
            Singleton<UIManager>.instance.animator.SetBool("Inventory", open);
        }

        public void SendScreenMetric()
        {
            // Reads the animator flag, so it must run after the flag changes. When closed it logs
            // Collection_Close and returns the screen to Town unless it is TownCmtedTrstion; when
            // open it logs the screen being left before setting Collection.
            bool open = State();
            if (!open)
            {
                Singleton<AnalyticsHelper>.instance.LogServer(UIManager.Screen.Collection, "Collection_Close");
                if (Singleton<UIManager>.instance.CurrentScreen != UIManager.Screen.TownCmtedTrstion)
                {
                    Singleton<UIManager>.instance.CurrentScreen = UIManager.Screen.Town;
                }
            }
            else
            {
                Singleton<AnalyticsHelper>.instance.LogServer(Singleton<UIManager>.instance.CurrentScreen, "Collection");
                Singleton<UIManager>.instance.CurrentScreen = UIManager.Screen.Collection;
            }
        }


        protected override void OnDisable()
        {

            // Closing on disable clears the animator flag and restores the arrows and town info,
            // so the panel is not left marked open while inactive.
            base.OnDisable();
            Close();
        }

        /// <summary>
        /// Callback for UpgradeItem and RepairItem. On success the panel reloads and closes, and
        /// because State now reads closed, SendScreenMetric logs Collection_Close; OnBuyComplete is
        /// raised for success and failure alike.
        /// </summary>
        void OnUpgradeComplete(bool success)
        {
            if (success)
            {
                Reload();
                Close();

                SendScreenMetric();
            }

            if (OnBuyComplete != null)
            {
                OnBuyComplete(success);
            }
        }

        /// <summary>
        /// A closed panel is not reloaded here; Toggle reloads it when it next opens.
        /// </summary>
        public void Refresh() {
            if (State()) {
                Reload();
            }
        }

        //Muda a tela inteira do inventário de acordo com os valores do User
        public void Reload() {
            // The absolute value of the user's number for row c counts the items shown as sold,
            // with 100 treated as 0, and a negative sign marks the last of them as repairing.
            // Example: -3 gives index 3, so items 0 and 1 are sold, item 2 is repairable, and item
            // 3 and every later item are locked. A value of 2 marks items 0 and 1 sold and item 2
            // available.
            for (int c = 0; c < m_Rows.Count; c++) {

                int inventoryIndex = Mathf.Abs(Singleton<GameManager>.instance.localUser.GetInventoryItem(c));
                if (inventoryIndex == 100)
                {
                    inventoryIndex = 0;
                }

                // Item is in repair
                bool isRepairing = Singleton<GameManager>.instance.localUser.GetInventoryItem(c) < 0;

                // e indexes the list from 0, but levels given to TownItemHelper and TownManager
                // start at 1, hence e + 1. Each item first gets the normal icon and a signed
                // price, and the branches below override its state or price.
                for (int e = 0; e < m_Rows[c].items.Count; e++) {
                    // default icon
                    m_Rows[c].items[e].icon.sprite = Town.TownItemHelper.GetSprite(Singleton<GameManager>.instance.localUser.level, e + 1, c, Town.ItemState.Normal);
                    
                    // default price
                    m_Rows[c].items[e].price = Utils.Formater.ToSignedCurrency(Singleton<Town.TownManager>.instance.PriceForItem(c, e + 1));

                    // Only the most recent item, just below the next purchase, can be under
                    // repair.
                    if (e == inventoryIndex - 1) {

                        // Item is repairing (last bought)
                        if (isRepairing) {

                            // row copies c so that the lambda captures this iteration's value; the
                            // shared loop variable would equal m_Rows.Count by the time the action
                            // runs. The repair price and check use the negated level.
                            int row = c;
                            m_Rows[c].items[e].price = Utils.Formater.ToCurrency(Singleton<Town.TownManager>.instance.PriceForItem(row, -(e + 1)));
                            m_Rows[c].items[e].Repairable
                                (
                                () => Singleton<Town.TownManager>.instance.RepairItem(row, OnUpgradeComplete),
                                Singleton<Town.TownManager>.instance.CanUpgradeItem(c, -(e + 1)));
                        }
                        // Ready for use(last available)
                        else {
                            m_Rows[c].items[e].Sold();
                        }
                    }
                    // default Already bought
                    else if (e < inventoryIndex) {
                        m_Rows[c].items[e].Sold();
                    }

                    // Next item available to buy
                    else if (e == inventoryIndex) {
                        // A pending repair locks the next item, but not item 0: a value of -100
                        // gives index 0 with repairing true, and item 0 is still offered for
                        // purchase.
                        if (isRepairing
                            && e != 0)
                        {
                            m_Rows[c].items[e].Locked();
                        }
                        else
                        {
                            int row = c;
                            m_Rows[c].items[e].Available
                            (
                            () => Singleton<Town.TownManager>.instance.UpgradeItem(row, OnUpgradeComplete),
                            Singleton<Town.TownManager>.instance.CanUpgradeItem(c, e + 1));
                        }
                    }

                    // default Need to buy previous item
                    else {
                        m_Rows[c].items[e].Locked();
                    }
                }
            }
        }

        /// <summary>
        /// Serializable so each row's items can be set in the Unity inspector; items returns the
        /// list itself, not a copy.
        /// </summary>
        [System.Serializable]
        private class Row {
            [SerializeField]
            private List<InventoryItem> m_Items;
            public List<InventoryItem> items { get { return m_Items; } }
        }
    }
}
