/*
 * Drives the attack screen's two HUDs. ShowAttackHud fills the upper HUD with the opponent and
 * picks either the Ok button or the brag buttons. AttackResolved plays the hit effects and reveals
 * the lower result HUD. The Ok button, or CancelAttackAndGoToWheel, then returns the camera and UI
 * to the wheel. The revenge and friends buttons open a shared AttackListManager list. Shield
 * state, reward, attacked item and destruction are saved when a result is shown and read later by
 * the reward metrics and the brag. Most steps set UIManager.CurrentScreen, so call order decides
 * which screen analytics records.
 */
using System.Collections;
using Core;
using Manager;
using Messages;
using Town;
using UnityEngine;
using UnityEngine.UI;
using Metrics;
using Utils;
using System.Collections.Generic;

namespace UI
{
    public class AttackPanel : BaseBehaviour
    {
        /// <summary>
        /// Upper HUD: opponent name, level and avatar, the revenge and friends buttons, and the
        /// notice shown when the opponent has nothing left to attack.
        /// </summary>
        [SerializeField, Header("Upper Attack HUD")]
        private GameObject m_AttackHud;

        [SerializeField]
        private Text m_OpponentUserName;

        [SerializeField]
        private TMPro.TextMeshProUGUI m_OpponentUserLevel;

        [SerializeField]
        private Button m_RevengeButton;

        [SerializeField]
        private Button m_FriendsButton;

        [SerializeField]
        private Animator m_AttackHudAnimator;

        [SerializeField]
        private Image m_UserAvatar;

        /// <summary>
        /// These two sprites swap on the revenge and friends buttons to mark which list is open.
        /// Both go back to the not-selected sprite when the HUD is shown or the list closes.
        /// </summary>
        [SerializeField]
        private Sprite m_SelectedButtonSprite;

        [SerializeField]
        private Sprite m_NotSelectedButtonSprite;

        [SerializeField]
        private GameObject m_NoItemsText;

        [SerializeField, Header("Shield")]
        private GameObject BrokenShieldPrefab;

        [Header("Lower Attack result HUD")]
        [SerializeField]
        private GameObject m_AttackResultHud;

        [SerializeField]
        private Text m_AttackResultText;

        [SerializeField]
        private Button m_AttackResultButton;

        [SerializeField]
        private Animator m_AttackResultAnimator;

        /// <summary>
        /// Holds the brag and Ok-brag buttons. It is shown in place of the plain result button only
        /// for an opponent who is a Facebook friend.
        /// </summary>
        [SerializeField]
        private GameObject m_BragsGroupButton;

        [SerializeField]
        private Button m_AttackOkBragButton;

        [SerializeField]
        private Button m_AttackBragButton;

        [Header("Friend/Revenge UI")]
        [SerializeField]
        private AttackListManager m_AttackRevengeList;
        [SerializeField]
        private Animator m_AttackRevengeAnimator;

        [SerializeField]
        private Button m_RevengeListCloseButton;

        /// <summary>
        /// A second control that closes the list; it is active only while a list is open.
        /// </summary>
        [SerializeField]
        private Button m_RevengeListDisabling;

        /// <summary>
        /// Saved by ShowResultHud and read by both reward metrics and by the brag choice, so these
        /// describe the last result shown.
        /// </summary>
        private bool lastEnemyHasShield;
        private int coinsReward;
        /// <summary>
        /// Looked up in OnEnable from the two buttons and reused to swap their sprites.
        /// </summary>
        private Image m_RevengeButtonImage;
        private Image m_FriendsButtonImage;

        /// <summary>
        /// Set in AttackResolved. The index builds the localisation key for the item name in the
        /// brag, and destroyed is true only when the reported item level is exactly 100.
        /// </summary>
        private int m_ItemAttacked;
        private bool m_ItemDestroyed;
        /// <summary>
        /// Refreshed in ShowAttackHud; closing a list restores the no-items notice from this value.
        /// </summary>
        private bool m_HasItemToAttack = true;

        /// <summary>
        /// Each listener added here is cleared in OnDisable with RemoveAllListeners, so toggling
        /// the panel never stacks duplicate handlers. The Ok-brag button shares the plain result
        /// handler, and both list-closing controls share one handler.
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();
            m_RevengeButton.onClick.AddListener(RevengeButtonClicked);
            m_RevengeButtonImage = m_RevengeButton.GetComponent<Image>();
            m_FriendsButton.onClick.AddListener(FriendsButtonClicked);
            m_FriendsButtonImage = m_FriendsButton.GetComponent<Image>();
            m_AttackResultButton.onClick.AddListener(AttackResultButtonClicked);
            m_RevengeListCloseButton.onClick.AddListener(RevengeListDisablingClicked);
            m_RevengeListDisabling.onClick.AddListener(RevengeListDisablingClicked);
            m_AttackBragButton.onClick.AddListener(BragButtonClicked);
            m_AttackOkBragButton.onClick.AddListener(AttackResultButtonClicked);
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            m_RevengeButton.onClick.RemoveAllListeners();
            m_FriendsButton.onClick.RemoveAllListeners();
            m_AttackResultButton.onClick.RemoveAllListeners();
            m_RevengeListCloseButton.onClick.RemoveAllListeners();
            m_RevengeListDisabling.onClick.RemoveAllListeners();
            m_AttackBragButton.onClick.RemoveAllListeners();
            m_AttackOkBragButton.onClick.RemoveAllListeners();
        }

        /// <summary>
        /// Only sets the upper HUD animator's ShowHud flag; it does not change any object's active
        /// state.
        /// </summary>
        public void ShowRevengeOption(bool aValue)
        {
            m_AttackHudAnimator.SetBool("ShowHud", aValue);
        }

        /// <summary>
        /// Called once per opponent to show the upper HUD and reset the lower one.
        /// </summary>
        public void ShowAttackHud(User opponentUser)
        {
            // Components for the upper attack HUD
            m_OpponentUserName.text = opponentUser.Name();
            m_OpponentUserLevel.text = opponentUser.xp.ToString();
            // The avatar arrives through a callback and is assigned whether or not success is
            // true.
            opponentUser.GetAvatar(delegate(bool success, Sprite avatar)
            {
                m_UserAvatar.sprite = avatar;
            });

            // Activation must come before the sprite resets: if the object was inactive, its
            // OnEnable is what caches the two button Images used just below.
            gameObject.SetActive(true);
            m_AttackResultHud.SetActive(false);
            m_RevengeButtonImage.sprite = m_NotSelectedButtonSprite;
            m_FriendsButtonImage.sprite = m_NotSelectedButtonSprite;

            m_AttackHud.gameObject.SetActive(true);
            m_AttackHudAnimator.SetBool("ShowHud", true);

            // Not show if opponent attacked all items
            m_HasItemToAttack = AttackManager.instance.HasItemToAttack(opponentUser);
            m_NoItemsText.SetActive(!m_HasItemToAttack);

            // Re-enabled here because BackToWheel disables both buttons when it leaves a previous
            // result.
            m_AttackResultButton.interactable = true;
            m_AttackOkBragButton.interactable = true;

            // Only an opponent with a non-empty social id who is a Facebook friend gets the brag
            // buttons; everyone else gets the plain result button.
            if (!string.IsNullOrEmpty(opponentUser.socialId) && FacebookHelper.IsFriend(opponentUser.socialId))
            {
                m_BragsGroupButton.SetActive(true);
                m_AttackResultButton.gameObject.SetActive(false);
            }
            else
            {
                m_BragsGroupButton.SetActive(false);
                m_AttackResultButton.gameObject.SetActive(true);
            }

            if (UIManager.instance.PopupController.hasOpenPopups)
            {
                TownManager.instance.DisableAttackSelectionSprites(false);
            }
        }

        /// <summary>
        /// Logs the choice to both analytics channels under the screen that is current before the
        /// list opens.
        /// </summary>
        public void RevengeButtonClicked()
        {
            var properties = new List<string>();
            properties.Add("Revenge");
            AnalyticsHelper.instance.LogServer(UIManager.instance.CurrentScreen, "Other_User_Selected", properties);
            AnalyticsHelper.instance.LogButton("RevengeSelected", UIManager.instance.CurrentScreen.ToString(), AnalyticsHelper.Platform.Facebook);
            AudioController.Play("sfxBtnClick");
            ShowRevengeList();
        }

        public void FriendsButtonClicked()
        {
            var properties = new List<string>();
            properties.Add("Friend");
            AnalyticsHelper.instance.LogServer(UIManager.instance.CurrentScreen, "Other_User_Selected", properties);
            AnalyticsHelper.instance.LogButton("FriendSelected", UIManager.instance.CurrentScreen.ToString(), AnalyticsHelper.Platform.Facebook);
            AudioController.Play("sfxBtnClick");
            ShowFriendsList();
        }

        /// <summary>
        /// Effects play at the attacked item's transform. A shielded hit skips the explosion but
        /// still plays the coin sound and coin effect.
        /// </summary>
        private void InstantiateFXS(int itemSelected, bool hasShield)
        {
            Transform target = TownManager.instance.GetItemTransform(itemSelected);
            if (!hasShield)
                FXManager.instance.InstantiateExplosionFX(target);

            AudioController.Play("sfxCoins");
            FXManager.instance.InstantiateIslandCoinsFX(target);
        }

        // Animates the attack results
        public void AttackResolved(int itemSelected, int itemLevel, int result, bool hasShield)
        {
            // Order per resolved attack: effects first, then the upper HUD hides and the main HUD
            // returns after half a second. The result HUD follows at once, or after the
            // broken-shield effect when there is a shield.
            InstantiateFXS(itemSelected, hasShield);
            m_NoItemsText.SetActive(false);
            // We hide the attack hud...
            m_AttackHudAnimator.SetBool("ShowHud", false);

            m_ItemAttacked = itemSelected;
            // Example: itemLevel 100 marks the item destroyed and selects the destroy text and
            // destroy brag; 99 or any other value counts as damage.
            m_ItemDestroyed = itemLevel == 100;
            StartCoroutine(DoActivateHud());

            // And show the result
            if (hasShield)
            {
                StartCoroutine(ShowBrokenShield(result, hasShield));
            } else {
                ShowResultHud(result, hasShield);
            }
        }

        /// <summary>
        /// Waits 0.5 seconds and then reactivates the main HUD; both AttackResolved and the cancel
        /// path use it.
        /// </summary>
        private IEnumerator DoActivateHud()
        {
            yield return new WaitForSeconds(0.5f);
            UIManager.instance.ActivateHud(true);
        }

        private IEnumerator ShowCatapult()
        {
            CameraController.instance.CatapultEnterAnimation();
            yield return new WaitForSeconds(2);
        }

        private IEnumerator HideCatapult()
        {
            CameraController.instance.CatapultExitAnimation();
            yield return new WaitForSeconds(.5f);
        }

        /// <summary>
        /// The shield effect is parented to the camera with zero local offset and rotation, so it
        /// appears in view wherever the camera is. It destroys itself after 1.5 seconds, while the
        /// result HUD opens after 0.5.
        /// </summary>
        private IEnumerator ShowBrokenShield(int result, bool hasShield)
        {
            GameObject shield = Instantiate(BrokenShieldPrefab) as GameObject;
            shield.transform.SetParent(CameraController.instance.gameObject.transform);
            shield.transform.localPosition = Vector3.zero;
            shield.transform.localRotation = Quaternion.identity;
            Destroy(shield, 1.5f);
            yield return new WaitForSeconds(.5f);
            ShowResultHud(result, hasShield);
        }

        private void ShowResultHud(int result, bool hasShield)
        {
            // The Ok and brag handlers read these later to build metrics and to choose the brag
            // type, so they must be set here.
            lastEnemyHasShield = hasShield;
            coinsReward = result;
            m_AttackResultButton.interactable = true;
            m_AttackOkBragButton.interactable = true;
            // Set the text result
            if (!hasShield)
            {
                // The first format argument is the opponent name already on the upper HUD, so
                // ShowAttackHud must have run first. The second is the reward as signed currency,
                // and m_ItemDestroyed picks the destroy or success text.
                m_AttackResultText.text = string.Format(m_ItemDestroyed ? Language.Get("ATTACK_RESULT_DESTROY_SUCCESS_TEXT") : Language.Get("ATTACK_RESULT_SUCCESS_TEXT"), m_OpponentUserName.text, Formater.ToSignedCurrency(result));
            }
            else
            {
                // A shielded attack always uses the fail text, still with the name and the reward
                // value.
                m_AttackResultText.text = string.Format(Language.Get("ATTACK_RESULT_FAIL_TEXT"), m_OpponentUserName.text, Formater.ToSignedCurrency(result));
            }

            m_AttackResultHud.SetActive(true);
            m_AttackResultAnimator.SetBool("ShowHud", true);
            // The Ok and brag metrics read CurrentScreen, so they record this value unless
            // something changes it first.
            UIManager.instance.CurrentScreen = UIManager.Screen.AttackResult;
        }

        /// <summary>
        /// The metric and coin refresh run before the coroutines start. BackToWheel runs on the
        /// CameraController because it deactivates this panel partway through, and Unity stops
        /// coroutines owned by a deactivated object.
        /// </summary>
        private void AttackResultButtonClicked()
        {
            AudioController.Play("sfxBtnClick");
            SendRewardButtonMetric();
            UIManager.instance.UpdateUserCoins();
            StartCoroutine(HideCatapult());
            CameraController.instance.StartCoroutine(BackToWheel());
        }

        private IEnumerator BackToWheel()
        {
            // Both result buttons are made non-interactable first, so clicks during the transition
            // are ignored.
            m_AttackResultButton.interactable = false;
            m_AttackOkBragButton.interactable = false;
            // Waits for the result HUD to hide before deactivating this panel, which still owns
            // that coroutine at this point.
            yield return StartCoroutine(HideAttackResultHud());
            gameObject.SetActive(false);
            m_AttackHud.SetActive(false);
            m_AttackRevengeList.gameObject.SetActive(false);
            // Waits for the camera's Animate(3) coroutine to finish before handing control back to
            // the wheel screen.
            yield return CameraController.instance.StartCoroutine(CameraController.instance.Animate(3));
            UIManager.instance.ActivateHudAndMainMenu(false);
            UIManager.instance.CurrentScreen = UIManager.Screen.Wheel;
        }

        /// <summary>
        /// Yields one frame at a time for as long as Util.HasAnimationEnded reports true for the
        /// result animator, then waits 0.25 seconds more before deactivating the result HUD.
        /// </summary>
        private IEnumerator HideAttackResultHud()
        {
            m_AttackResultAnimator.SetBool("ShowHud", false);

            while (Util.HasAnimationEnded(m_AttackResultAnimator))
            {
                yield return new WaitForEndOfFrame();
            }

            yield return new WaitForSeconds(0.25f);
            m_AttackResultHud.SetActive(false);
        }

        /// <summary>
        /// Properties are positional: shield state, coin reward as text, then Ok.
        /// SendBragButtonMetric sends the same shape ending in Brag. Example: an unshielded reward
        /// of 500 logs NotShield, 500, Ok.
        /// </summary>
        private void SendRewardButtonMetric()
        {
            var lstProp = new List<string>();
            lstProp.Add(lastEnemyHasShield ? "Shield" : "NotShield");
            lstProp.Add(coinsReward.ToString());
            lstProp.Add("Ok");
            AnalyticsHelper.instance.LogServer(UIManager.instance.CurrentScreen, "Reward_Acepted", lstProp);
        }

        private void ShowRevengeList()
        {
            AudioController.Play("sfxFold");
            // Selection sprites stay off while a list is open; only RevengeListDisablingClicked
            // turns them back on.
            TownManager.instance.DisableAttackSelectionSprites(false);
            // The list's opponent comes from AttackManager.RandomOponent, not from the user passed
            // to ShowAttackHud.
            User oponent = AttackManager.instance.RandomOponent;
            m_AttackRevengeList.LoadRevengeList(oponent.Name(), oponent.xp.ToString(), oponent.id, oponent.socialId,oponent);
            m_RevengeButtonImage.sprite = m_SelectedButtonSprite;
            m_FriendsButtonImage.sprite = m_NotSelectedButtonSprite;
            m_NoItemsText.SetActive(false);

            m_RevengeListDisabling.gameObject.SetActive(true);
            m_AttackRevengeList.gameObject.SetActive(true);
            m_AttackRevengeAnimator.SetBool("ShowList", true);
            UIManager.instance.CurrentScreen = UIManager.Screen.Revenge;
        }

        /// <summary>
        /// Mirrors ShowRevengeList with the friends list, the friends button marked as selected and
        /// the screen set to Friend.
        /// </summary>
        private void ShowFriendsList()
        {
            AudioController.Play("sfxFold");
            TownManager.instance.DisableAttackSelectionSprites(false);
            m_AttackRevengeList.LoadFriendsList();
            m_RevengeButtonImage.sprite = m_NotSelectedButtonSprite;
            m_FriendsButtonImage.sprite = m_SelectedButtonSprite;
            m_NoItemsText.SetActive(false);

            m_RevengeListDisabling.gameObject.SetActive(true);
            m_AttackRevengeList.gameObject.SetActive(true);
            m_AttackRevengeAnimator.SetBool("ShowList", true);
            UIManager.instance.CurrentScreen = UIManager.Screen.Friend;
        }

        /// <summary>
        /// The close is logged under the current screen, normally Revenge or Friend, before the
        /// screen goes back to Attack. It also runs when no list is open, as in
        /// CancelAttackAndGoToWheel.
        /// </summary>
        public void CloseRevengeFriendsList()
        {
            AudioController.Play("sfxUnfold");
            m_AttackRevengeList.CloseList();
            m_RevengeButtonImage.sprite = m_NotSelectedButtonSprite;
            m_FriendsButtonImage.sprite = m_NotSelectedButtonSprite;
            m_NoItemsText.SetActive(!m_HasItemToAttack);
            m_RevengeListDisabling.gameObject.SetActive(false);
            m_AttackRevengeAnimator.SetBool("ShowList", false);
            AnalyticsHelper.instance.LogServer(UIManager.instance.CurrentScreen, "Window_closed", null);
            AnalyticsHelper.instance.LogButton("Window_closed", UIManager.instance.CurrentScreen.ToString(), AnalyticsHelper.Platform.Facebook);
            UIManager.instance.CurrentScreen = UIManager.Screen.Attack;
        }

        /// <summary>
        /// Only this path turns the town's selection sprites back on; CloseRevengeFriendsList alone
        /// leaves them as they are.
        /// </summary>
        public void RevengeListDisablingClicked()
        {
            TownManager.instance.DisableAttackSelectionSprites(true);
            CloseRevengeFriendsList();
        }

        /// <summary>
        /// True makes both buttons interactable and false disables them.
        /// </summary>
        public void DisableRevengeFriendsButtons(bool active)
        {
            m_RevengeButton.interactable = active;
            m_FriendsButton.interactable = active;
        }

        /// <summary>
        /// Leaves the attack without a result. It repeats AttackResolved's HUD hiding and delayed
        /// main HUD, closes any list, then follows the Ok button's catapult and camera return, but
        /// sends no reward metric and no coin update.
        /// </summary>
        public void CancelAttackAndGoToWheel()
        {
            m_NoItemsText.SetActive(false);
            m_AttackHudAnimator.SetBool("ShowHud", false);
            StartCoroutine(DoActivateHud());
            CloseRevengeFriendsList();
            StartCoroutine(HideCatapult());
            CameraController.instance.StartCoroutine(BackToWheel());
        }

        /// <summary>
        /// Invoking onClick runs whatever listeners are registered, which is
        /// AttackResultButtonClicked while the panel is enabled; after OnDisable has cleared them
        /// it does nothing.
        /// </summary>
        public void GoBackFromAttackResult()
        {
            m_AttackResultButton.onClick.Invoke();
        }

        /// <summary>
        /// Posts to the current opponent's social id. A shielded result brags with an empty item
        /// name. Otherwise a destroyed or damaged item is named through a localisation key; for
        /// example, item 3 looks up TOWN_ITEM_NAME_3.
        /// </summary>
        private void BragButtonClicked()
        {
            AudioController.Play("sfxBtnClick");
            string facebookId = AttackManager.instance.CurrentOpponent.socialId;
            BragTypes bragType;
            string buildingItem = string.Empty;
            if (lastEnemyHasShield)
            {
                bragType = BragTypes.AttackWithShield;
            }
            else
            {
                if (m_ItemDestroyed)
                {
                    bragType = BragTypes.AttackAndDestroy;
                    buildingItem = Language.Get("TOWN_ITEM_NAME_" + m_ItemAttacked);
                }
                else
                {
                    bragType = BragTypes.AttackAndDamage;
                    buildingItem = Language.Get("TOWN_ITEM_NAME_" + m_ItemAttacked);
                }
            }

            FacebookHelper.Brag(facebookId, bragType, buildingItem, null);
            SendBragButtonMetric();
        }

        private void SendBragButtonMetric()
        {
            AnalyticsHelper.instance.LogButton("BragReward", UIManager.instance.CurrentScreen.ToString(), AnalyticsHelper.Platform.Facebook);
            var lstProp = new List<string>();
            lstProp.Add(lastEnemyHasShield ? "Shield" : "NotShield");
            lstProp.Add(coinsReward.ToString());
            lstProp.Add("Brag");
            AnalyticsHelper.instance.LogServer(UIManager.instance.CurrentScreen, "Reward_Acepted", lstProp);
        }

        /// <summary>
        /// Press feedback scales the button's first child Text to 0.95, and the matching pointer-up
        /// handler restores it to 1. A button without a Text is left alone.
        /// </summary>
        public void BtnRevengeOnPointerDown()
        {
            Text btnText = m_RevengeButton.GetComponentInChildren<Text>();
            if (btnText != null)
            {
                btnText.transform.localScale = new Vector3(0.95f, 0.95f, 0.95f);
            }
        }

        public void BtnRevengeOnPointerUp()
        {
            Text btnText = m_RevengeButton.GetComponentInChildren<Text>();
            if (btnText != null)
            {
                btnText.transform.localScale = new Vector3(1f, 1f, 1f);
            }
        }
        public void BtnFriendsOnPointerDown()
        {
            Text btnText = m_FriendsButton.GetComponentInChildren<Text>();
            if (btnText != null)
            {
                btnText.transform.localScale = new Vector3(0.95f, 0.95f, 0.95f);
            }
        }

        public void BtnFriendsOnPointerUp()
        {
            Text btnText = m_FriendsButton.GetComponentInChildren<Text>();
            if (btnText != null)
            {
                btnText.transform.localScale = new Vector3(1f, 1f, 1f);
            }
        }

        /// <summary>
        /// The Ok press also plays the click sound on pointer down, besides the scale feedback.
        /// </summary>
        public void BtnOkOnPointerDown()
        {
            AudioController.Play("sfxBtnClick");
            Text btnText = m_AttackResultButton.GetComponentInChildren<Text>();
            if (btnText != null)
            {
                btnText.transform.localScale = new Vector3(0.95f, 0.95f, 0.95f);
            }
        }

        public void BtnOkOnPointerUp()
        {
            Text btnText = m_AttackResultButton.GetComponentInChildren<Text>();
            if (btnText != null)
            {
                btnText.transform.localScale = new Vector3(1f, 1f, 1f);
            }
        }
    }
}
