#define UNITY_ANDROID

using Manager;
using Messages;
using Metrics;
using Network;
using System;
using System.Collections;
using System.Collections.Generic;
using Town;
using UI;
using UnityEngine;
using UnityEngine.Events;
using Utils;

namespace Town{
    public class TownManager : Core.Singleton<TownManager>  {

        private Town m_UserTown, m_AttackTown, m_UserNextTown;
        private Town[] m_StealsTown;
        private Town[] m_FakesTown = new Town[3];
        public List<Prices> pricesToApply;

        private GameObject m_StealTownParent;
        private Town nextAttackTown;

        [SerializeField]
        private GameObject m_TownPrefab;
        [SerializeField]
        private GameObject m_StealTownPrefab;
        [SerializeField]
        private WorldTiles.WorldTilesManager m_WorldManager;
        [SerializeField]
        private TownSpritesDictionary m_spritesDictionary;

        // === DAMAGES / DESTROYS ===
        public GameObject m_ItemDestroyed, m_DamagedDestroyed, m_DamagedFlying;

        public Vector3 oldTownPosition;

        public bool processing;

        public WorldTiles.WorldTilesManager WorldManager {
            get
            {
                return m_WorldManager;
            }
        }

        public TownSpritesDictionary SpritesDictionary {
            get
            {
                return m_spritesDictionary;
            }
        }

        public Town GetStealTown(int townIndex) {
            return m_StealsTown[townIndex];
        }

        /// <summary>
        /// Creates the user town and randomly loads 
        /// until the last item to be upgraded or maxed
        /// </summary> 
        public void CreateUserTown(User localUser, List<Prices> prices)
        {
            ResetTowns();
            
            if (m_UserTown == null)
            {
                m_UserTown = CreateTownInWorld(localUser);
            }
            else
            {
                m_WorldManager.CreateWorld(localUser.level, m_UserTown.transform);
            }

            CreateUserTown(localUser);
            m_UserTown.SetPricesForTown(prices);
        }

        public void SetInitialPositiOnBoarding(){

            m_WorldManager.RepositionWorldForTutorial();
        }

        /// <summary>
        /// Creates the user town randomly by items' level, for the PI
        /// Randomly loads until the last item that has been upgraded or maxed
        /// </summary> 
        public void CreateUserTown(User localUser)
        {
            if (m_UserTown)
            {
                if (!m_UserTown.IsTownComplete)
                {
                    CreateTown(m_UserTown, localUser);
                }
                else
                {
                    UpdateTownItems(m_UserTown, localUser);
                }
            }
        }

        public IEnumerator CreateAttackTown(User attackUser) {
            
            yield return StartCoroutine(CheckAndLoadTownResources(attackUser.level));
            
            if (m_AttackTown == null) {
                m_AttackTown = CreateTownInWorld(attackUser);
            }
            else {
                m_WorldManager.CreateWorld(attackUser.level, m_AttackTown.transform);
            }

            m_AttackTown.IsAttackTown = true;
            CreateTown(m_AttackTown, attackUser);
        }

        public IEnumerator CreateFakeAttackTownOfLevel()
        {
            for (int i = 0; i < 3; i++)
            {
                int fakeTownLevel = i + 1;

                yield return StartCoroutine(CheckAndLoadTownResources(fakeTownLevel));
            
                if (m_FakesTown[i] == null) {
                    m_FakesTown[i] = CreateFakeTownInWorld(fakeTownLevel);
                }
                else {
                    m_WorldManager.CreateWorld(fakeTownLevel, m_FakesTown[i].transform);
                }

                CreateFakeTown(m_FakesTown[i], fakeTownLevel);
            }
        }

        private IEnumerator ReplaceAttackTown(User attackUser)
        {
            yield return StartCoroutine(CheckAndLoadTownResources(attackUser.level));

            nextAttackTown = CreateTownInWorld(attackUser);
            nextAttackTown.IsAttackTown = true;

            CreateTown(nextAttackTown, attackUser);
        }

        private IEnumerator ReplaceUserTown()
        {
            yield return StartCoroutine(GameManager.instance.ResourcesManager.LoadCurrentUserResources(GameManager.instance.localUser.level));

            m_UserNextTown = CreateTownInWorld(GameManager.instance.localUser);
            m_UserNextTown.IsTownComplete = false;

            CreateTown(m_UserNextTown, GameManager.instance.localUser);
        }

        // STEAL - TARGETS CAROUSEL
        public IEnumerator CreateStealTowns(List<User> targets, int[] places)
        {

            if(m_StealTownParent == null)
            {
                m_StealTownParent = Instantiate(m_StealTownPrefab);
                m_WorldManager.CreateWorld(-1, m_StealTownParent.transform);
                m_StealsTown = m_StealTownParent.GetComponentsInChildren<Town>();
            }
            else
            {
                m_WorldManager.CreateWorld(-1, m_StealTownParent.transform);
            }
            
            for(int i = 0 ; i < m_StealsTown.Length ; i++){

                yield return StartCoroutine(CheckAndLoadTownResources(targets[places[i]].level));

                CreateTown(m_StealsTown[i], targets[places[i]]);

                m_StealsTown[i].gameObject.SetActive(true);
            }
        }


        private Town CreateTownInWorld(User user) {
            GameObject theTown = Instantiate(m_TownPrefab);
            Town finalTown = theTown.GetComponent<Town>();
            m_WorldManager.CreateWorld(user.level, theTown.transform);
            return finalTown;
        }

        private Town CreateFakeTownInWorld(int townLevel) {
            GameObject theTown = Instantiate(m_TownPrefab);
            Town finalTown = theTown.GetComponent<Town>();
            m_WorldManager.CreateWorld(townLevel, theTown.transform);
            return finalTown;
        }

        private IEnumerator CheckAndLoadTownResources(int level)
        {
            if (!GameManager.instance.ResourcesManager.IsTownResourcesLoaded(level))
            {
                yield return StartCoroutine(GameManager.instance.ResourcesManager.LoadTownResources(level));
            }
        }

        public void UpgradeItem(int itemType, Action<bool> callback = null) {

            if (processing) {
                return;
            }

            int itemLevel = GameManager.instance.localUser.GetInventoryItem(itemType);

            // An item that is max level, shouldn't get here
            if(Mathf.Abs(itemLevel) != 100)
            {
                itemLevel++;
            }

            if (CanUpgradeItem(itemType, itemLevel)) {

                processing = true;

                AudioController.Play ("sfxBuy");

                StartCoroutine(Core.Singleton<Client>.instance.BuyItem(GameManager.instance.localUser.id, itemType,
                    (req, res) => {
                        processing = false;
                        if (res == null) {
                            if (callback != null) {
                                callback(false);
                            }
#if UNITY_EDITOR
                            UIManager.instance.ShowBasicPopUp("CONN ERROR", "Simulando OK", true);
#else
                            if (Core.Singleton<Client>.instance.maintenance || Core.Singleton<Client>.instance.invalidVersion) {
                                return;
                            }
                            switch (Core.Singleton<Client>.instance.lastError.id) {
                                case 403:
                                    UIManager.instance.ShowBasicPopUp(Language.Get("POPUP_CHANGED_ERROR_TITLE"), Language.Get("POPUP_CHANGED_ERROR_TEXT"), true);
                                    break;
                                case 405:
                                    UIManager.instance.ShowBasicPopUp(Language.Get("POPUP_NOMONEY_ERROR_TITLE"), Language.Get("POPUP_NOMONEY_ERROR_TEXT"), true);
                                    break;
                                default:
                                    Debug.LogError("Got unlocalized error " + Core.Singleton<Client>.instance.lastError.id);
                                    UIManager.instance.ShowBasicPopUp(Language.Get("POPUP_GENERIC_ERROR_TITLE"), Language.Get("POPUP_GENERIC_ERROR_TEXT"), true);
                                    break;
                            }
#endif
                            Core.Singleton<Client>.instance.SuperRefresh(-1);
                            return;
                        }

                        UpgradeCallback(req, res);

                        if (callback != null) {

                            callback(res != null);
                        }
                    }));
            }
            else {
                SendMetrics("Object_purchased_Fail", (ItemType)itemType, itemLevel, instance.PriceForItem(itemType, itemLevel));

                var parameters = new List<string> {
                    ((ItemType)itemType).ToString(),
                    "Level_" + itemLevel,
                    instance.PriceForItem(itemType, itemLevel).ToString()
                };

                AnalyticsHelper.instance.LogServer(UIManager.instance.CurrentScreen, "Object_purchased_Fail", parameters);
                Debug.Log("No money to buy/upgrade this item");

                int coinsMissing = this.PriceForItem(itemType, itemLevel) - GameManager.instance.localUser.coins;

                GameManager.instance.PurchaseManager.ShowCoinsPopUp(coinsMissing, () => {

                    if (UIManager.instance.CurrentScreen == UIManager.Screen.Collection) {
                        UIManager.instance.ShowInventory();
                    }
                });
            }
        }

        public void AttackItem(int islandLevel, int selection)
        {
            int currentItemLevel = m_AttackTown.GetItem(selection).GetLevel();

            if (currentItemLevel == 100)
            {
                currentItemLevel = 0;
            }
            else if (currentItemLevel > 0)
            {
                currentItemLevel = -currentItemLevel;
            }
            else
            {
                currentItemLevel = 100;
            }

            ChangeAttackTownState(selection, currentItemLevel, islandLevel);
        }

        public void ActivateShield(bool status, bool userTown=false) {

            if (!userTown)
            {
                m_AttackTown.ActivateShield(status, userTown);
            }
            else
            {
                m_UserTown.ActivateShield(status, userTown);
            }
        }

        public void ChangeAttackTownState(int selection, int level, int islandLevel)
        {
            m_AttackTown.GetItem(selection).SetLevel(islandLevel, level, selection);
        }

        private void UpgradeCallback(BuyPayload requestPayload, BuyPayload responsePayload) {

            if (responsePayload == null) {
                UIManager.instance.ShowBasicPopUp(Language.Get("INVNETORY_MENU_TITLE"), 
                                                Language.Get("POPUP_GENERIC_ERROR_TITLE"), 
                                                null, null, 
                                                true);
                return;
            }

            bool isTownComplete = m_UserTown.TownCompleted(responsePayload.user.level);
            int itemSelection = responsePayload.selection;

            // if the town was completed then upgrade to max level
            // otherwise maintain item level
            int newItemLevel = isTownComplete? Town.LevelsPerItem : responsePayload.user.GetInventoryItem(itemSelection);

            m_UserTown.UpdateItem(responsePayload.selection, newItemLevel, isTownComplete, false);

            UIManager.instance.UpdateUserCoins();

            if (isTownComplete) {
                Debug.Log("TownCompleted - 1");
                pricesToApply = responsePayload.prices;
                PreTownCompleted();
            }

            SendMetrics("Object_purchased_Done", (ItemType)itemSelection, newItemLevel, instance.PriceForItem(itemSelection, newItemLevel - 1));
            if (GameManager.instance.localUser.level == 0
                && itemSelection == (int)ItemType.pet
                && newItemLevel == Town.LevelsPerItem)
            {
                GameServicesManager.instance.CompleteAchievement(GameServicesManager.AchievementId.PetCollector);
            }
        }

        private void PreTownCompleted(){
            Debug.Log("PRETownCompleted - 2.0");
            UIManager.instance.CurrentScreen = UIManager.Screen.TownCmtedTrstion;
            UIManager.instance.ActivateMainMenu(false);
            UIManager.instance.DisableTownUI();
            Invoke("TownCompleted", 3.5f); //3.5
        }
        private void TownCompleted()
        {
            Debug.Log("TownCompleted - 2");
            UIManager.instance.ActivateHudAndMainMenu(false);
            UIManager.instance.TownInfoClose();
            m_UserTown.ActivateFireworks();
            UIManager.instance.ActiveTownCompletedHud();
            if (GameManager.instance.localUser.level == 1)
            {
                GameServicesManager.instance.CompleteAchievement(GameServicesManager.AchievementId.Pioneer);
            }
        }

        private void SendRewardTownComplete()
        {

        }

        public void RepairItem(int itemType, Action<bool> callback=null) {

            if (processing) {
                return;
            }

            int itemLevel = GameManager.instance.localUser.GetInventoryItem(itemType);

            if (CanUpgradeItem(itemType, itemLevel) == true) {

                processing = true;

                AudioController.Play ("sfxBuy");

                StartCoroutine(Client.instance.RepairItem(GameManager.instance.localUser.id, itemType,
                    (req, res) => {
                        
                        processing = false;

                        if (res == null) {
                            if (callback != null) {
                                callback(false);
                            }

#if UNITY_EDITOR
                            UIManager.instance.ShowBasicPopUp("CONN ERROR", "Simulando OK", true);
#else
                            if (Core.Singleton<Client>.instance.maintenance || Core.Singleton<Client>.instance.invalidVersion) {
                                return;
                            }
                            switch (Core.Singleton<Client>.instance.lastError.id) {
                                case 403:
                                    UIManager.instance.ShowBasicPopUp(Language.Get("POPUP_CHANGED_ERROR_TITLE"), Language.Get("POPUP_CHANGED_ERROR_TEXT"), true);
                                    break;
                                case 405:
                                    UIManager.instance.ShowBasicPopUp(Language.Get("POPUP_NOMONEY_ERROR_TITLE"), Language.Get("POPUP_NOMONEY_ERROR_TEXT"), true);
                                    break;
                                default:
                                    Debug.LogError("Got unlocalized error " + Core.Singleton<Client>.instance.lastError.id);
                                    UIManager.instance.ShowBasicPopUp(Language.Get("POPUP_GENERIC_ERROR_TITLE"), Language.Get("POPUP_GENERIC_ERROR_TEXT"), true);
                                    break;
                            }
#endif
                            Core.Singleton<Client>.instance.SuperRefresh(-1);
                            return;
                        }

                        RepairCallback(req, res);

                        if (callback != null) {
                            callback(res !=null);
                        }
                    }));
            }
            else {
                SendMetrics("Object_repared_Fail", (ItemType)itemType, itemLevel, instance.PriceForItem(itemType, itemLevel));

                var parameters = new List<string> {
                ((ItemType)itemType).ToString(),
                "Level_" + itemLevel,
                instance.PriceForItem(itemType, itemLevel).ToString()
                };

                AnalyticsHelper.instance.LogServer(UIManager.instance.CurrentScreen, "Object_repared_Fail", parameters);
                Debug.Log("No money to buy/upgrade this item");

                int coinsMissing = this.PriceForItem(itemType, itemLevel) - GameManager.instance.localUser.coins;

                GameManager.instance.PurchaseManager.ShowCoinsPopUp(coinsMissing, () => {

                    if (UIManager.instance.CurrentScreen == UIManager.Screen.Collection) {
                        UIManager.instance.ShowInventory();
                    }
                });
            }
        }

        private void RepairCallback(RepairPayload requestPayload, RepairPayload responsePayload) {

            bool isTownComplete = m_UserTown.TownCompleted(responsePayload.user.level);
            int itemSelection = responsePayload.selection;

            int newItemLevel = isTownComplete ? Town.LevelsPerItem : responsePayload.user.GetInventoryItem(itemSelection);
            int itemLevel = responsePayload.user.GetInventoryItem(itemSelection);

            m_UserTown.UpdateItem(itemSelection, itemLevel, true, false);

            UIManager.instance.UpdateUserCoins();

            if (isTownComplete) {
                Debug.Log("TownCompleted - 1");
                pricesToApply = responsePayload.prices;
                PreTownCompleted();
            }

            SendMetrics("Object_repared_Done", (ItemType)itemSelection, itemLevel, instance.PriceForItem(itemSelection, itemLevel));
            if (GameManager.instance.localUser.level == 0
                && itemSelection == (int)ItemType.pet
                && newItemLevel == Town.LevelsPerItem)
            {
                GameServicesManager.instance.CompleteAchievement(GameServicesManager.AchievementId.PetCollector);
            }
        }

        private void SendMetrics(string metricName, ItemType itemType, int currentLevel, int coins) {

            AnalyticsHelper.instance.Log(metricName, itemType.ToString(),
                 "Level_" + currentLevel, coins, null,
                  AnalyticsHelper.Platform.Facebook);
        }

        public int[] PricesForItem(int itemType) {
            return m_UserTown.PricesForItem(itemType);
        }

        public int AvailableItemsToUpgrade()
        {
            if (m_UserTown == null)
            {
                return 0;
            }

            return m_UserTown.AvailableItemsToUpgrade();
        }

        public int PriceForItem(int itemType, int level) {
            return m_UserTown.PriceForItem(itemType, level);
        }

        public bool CanUpgradeItem(int itemType, int level) {
            return m_UserTown.CanUpgradeItem(itemType, level);
        }

        public Transform GetItemTransform(int itemIndex)
        {
            TownItem townItem = m_AttackTown.GetItem(itemIndex);
            return townItem.transform;
        }

        public Transform GetAttackParent()
        {
            return m_AttackTown.transform.parent;
        }

        public int GetAttackItemLevel(int itemType)
        {
            return m_AttackTown.GetItem(itemType).GetLevel();
        }

        public Transform GetStealTownTransform(int townIndex){
            return m_StealsTown[townIndex].transform;
        }

        private void CreateTown(Town theTown, User user)
        {
            if (theTown)
            {
                theTown.CreateTown(user);
            }
        }

        private void CreateFakeTown(Town theTown, int townLevel)
        {
            if (theTown)
            {
                theTown.CreateFakeTown(townLevel);
            }
        }

        private void UpdateTownItems(Town theTown, User user)
        {
            if (theTown)
            {
                theTown.UpdateTownItemsToLastLevel(user);
            }
        }

        private void LevelUpTown()
        {
            Util.OpenUrl(Constants.FBGamesPage);
        }

        private IEnumerator StartLevelingUpTown() {

            yield return StartCoroutine(CheckAndLoadTownResources(GameManager.instance.localUser.level));

            yield return new WaitForSeconds(1.0f);
            m_UserTown.gameObject.SetActive(false);
            yield return new WaitForSeconds(0.5f);

            CreateTown(m_UserTown, GameManager.instance.localUser);

            m_UserTown.gameObject.SetActive(true);
        }

        public void DisableAttackSelectionSprites(bool disabled)
        {
            m_AttackTown.DisableAttackSelectionSprites(disabled);
        }

        public void VisitTown(string bbid, Action<User> visitCallback) {

            StartCoroutine(Client.instance.VisitTown(GameManager.instance.localUser.id, 
                                                    bbid, 
                                                    (req, res) => {
                                                        if(res == null)
                                                        {
                                                            return;
                                                        }

                                                        if(visitCallback != null)
                                                        {
                                                            visitCallback(res.targets[0]);
                                                        }

                                                        StartCoroutine(GoToTargetTown(res.targets[0]));
                                                    }));
        }

        public IEnumerator StartChangingAttackTown(User attackUser) {

            m_WorldManager.NBlocks++;

            CameraController.instance.CatapultExitAnimation();
            UIManager.instance.ShowRevengeOption(false);
            yield return new WaitForSeconds(0.5f);            
            yield return StartCoroutine(ReplaceAttackTown(attackUser));
            StartCoroutine(FlyToRevengeTown());
            yield return new WaitForSeconds(0.5f);
            m_AttackTown = nextAttackTown;

            m_AttackTown.gameObject.SetActive(true);
            DisableAttackSelectionSprites(true);
        }

        public IEnumerator StartChangingUserTown()
        {
            m_WorldManager.TownBlockOffset++;
            yield return StartCoroutine(ReplaceUserTown());
            yield return StartCoroutine(FlyByToOurNewTown());
        }
            
        private IEnumerator FlyToRevengeTown(){
            
            CameraController.instance.currentState = "Attack";
            
            yield return StartCoroutine(m_WorldManager.MoveToRevengePosition());

            UIManager.instance.ShowAttackHud(AttackManager.instance.CurrentOpponent);
            CameraController.instance.CatapultEnterAnimation();
            m_WorldManager.UpdateOurTownPosition();
        }

        private IEnumerator FlyByToOurNewTown(){
            yield return new WaitForSeconds(1.0f);
            m_UserTown.DisableFireworks();
            yield return StartCoroutine(m_WorldManager.MoveToTheNewEra());
            m_UserTown = m_UserNextTown;
            m_UserTown.SetPricesForTown(pricesToApply);
            #if UNITY_EDITOR
            UIManager.instance.ShowBasicPopUp("GoToNewTownEra", "Check the metrics!");
            #else

            Client.instance.SuperRefresh(-1);
            #endif
            oldTownPosition = m_WorldManager.WorldTiles[0].transform.localPosition;
            UIManager.instance.ReenableUI();
            UIManager.instance.ActivateMyTownUI();
            UIManager.instance.ActivateHudAndMainMenu(true);
            if (Client.instance.sneakyRate)
            {
                UIManager.instance.ShowRateAppPanel();   
            }
        }

        private IEnumerator GoToTargetTown(User targetTown) {
            GameManager.instance.userToVisit = targetTown;

            yield return StartCoroutine(CheckAndLoadTownResources(targetTown.level));
            
            NewsManager.instance.Close();
            LeaderboardManager.instance.Close();
            yield return StartCoroutine(CreateAttackTown(targetTown));
            DisableAttackSelectionSprites(false);
            yield return StartCoroutine(CameraController.instance.Animate(11));
        }

        public void ResetTowns()
        {
            m_WorldManager.ResetWorldTiles();
        }
    }
}
