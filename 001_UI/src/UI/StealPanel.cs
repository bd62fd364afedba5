/*
 * Drives the steal screen, where three town buttons stand for three target users and targets[0] is
 * the lord (fat cat) shown in the HUD. The static places array maps each button slot to a target
 * index and can be reshuffled with Shuffle before ShowStealHud wires the buttons. A tap goes
 * through SelectTarget into the DoSelectTarget coroutine, which sends the steal request, copies
 * the stolen amount into the target, reveals the towns one by one, moves the camera and towns, and
 * opens the result HUD. The result buttons end the steal through OkClicked, which reverses the
 * camera move recorded in buttonPressedId and reports analytics with the values SendStealMetrics
 * stored.
 */
using Core;
using Manager;
using Messages;
using Network;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Town;
using System.Collections;
using System.Collections.Generic;
using Utils;
using TMPro;
using Metrics;

namespace UI
{
    public class StealPanel : BaseBehaviour
    {
        [SerializeField] private Transform m_TargetParent;

        [SerializeField] private Button m_Target1;

        [SerializeField] private Button m_Target2;

        [SerializeField] private Button m_Target3;

        [SerializeField] private Text m_LordName;

        [SerializeField] private TextMeshProUGUI m_LordLoot;

        [SerializeField] private Transform m_StealResultParent;

        [SerializeField] private Text m_StealText;

        [SerializeField] private Button m_StealResultButton;

        [SerializeField] private GameObject m_StealBragButtonGroup;
        [SerializeField] private Button m_StealBragButton;
        [SerializeField] private Button m_StealBragResultButton;        

        [SerializeField] private Transform m_TownsParent;

        [SerializeField] private Transform m_FindTownLord;

        [SerializeField] private Transform m_TownLord;

        [SerializeField] private Text m_TownLordCoins;

        [SerializeField] private Text m_TownLordName;

        [SerializeField] private Image m_TownLordAvatarHud;

        [SerializeField] private Image m_TownLordAvatar;

        [SerializeField] private Animator m_StealHudAnimator;

        [SerializeField] private Animator m_StealResultAnimator;

        [SerializeField] private Animator m_FindFatCatAnimator;

        [SerializeField] private Animator m_FoundFatCatAnimator;

        [SerializeField] private Animator m_BtnsAnimator;

        /// <summary>
        /// Amount the last steal response reported; outside onboarding, DoSelectTarget copies it
        /// into the chosen target's coins.
        /// </summary>
        private int m_Stolen;

        /// <summary>
        /// Set by SendStealMetrics and read again by SendRewardButtonMetric, so the reward metric
        /// reports the coins recorded when the steal succeeded.
        /// </summary>
        private int coinsReward;

        /// <summary>
        /// Whether the pick was target 0, as passed to SendStealMetrics before any onboarding swap.
        /// </summary>
        private bool isFatCat;

        /// <summary>
        /// Slot index (0 to 2) of the pressed button; OkClicked uses it to choose the camera move
        /// back that mirrors the zoom in DoSelectTarget.
        /// </summary>
        private int buttonPressedId;

        /// <summary>
        /// Static like places, so every panel instance draws from the same generator.
        /// </summary>
        private static System.Random rng = new System.Random();

        /// <summary>
        /// In-place Fisher–Yates shuffle: n walks down from the last index and each element is
        /// swapped with a random one at or below it, so every ordering is equally likely. Arrays of
        /// length 0 or 1 are left as they are.
        /// </summary>
        private static void Shuffle<T>(T[] list)
        {
            int n = list.Length;
            while (n > 1)
            {
                n--;
                int k = rng.Next(n + 1);
                T value = list[k];
                list[k] = list[n];
                list[n] = value;
            }
        }

        /// <summary>
        /// Maps slot i to the index in the targets list shown there; as the identity, slot 0 shows
        /// targets[0]. It stays a permutation of 0..2, which the reverse searches in
        /// DoSelectTarget, ShowCoinsFX and SendStealMetrics need to find a slot from a target
        /// index.
        /// </summary>
        public static int[] places = {
            0, 1, 2
        };

        /// <summary>
        /// Should run before ShowStealHud: the button listeners read places when tapped, while
        /// avatars are assigned when the HUD is shown, so shuffling in between would show one user
        /// and steal from another.
        /// </summary>
        public static void Shuffle()
        {
            Shuffle(places);
        }

        /// <summary>
        /// Prepares the three target buttons for a list whose first entry is the lord. The result
        /// buttons are re-enabled here because OkClicked disabled them at the end of the previous
        /// steal.
        /// </summary>
        public void ShowStealHud(List<User> targets)
        {
            m_StealResultButton.interactable = true;
            m_StealBragResultButton.interactable = true;
            // Clearing first keeps a repeated call from stacking a second SelectTarget on each
            // tap.
            m_Target1.onClick.RemoveAllListeners();
            m_Target2.onClick.RemoveAllListeners();
            m_Target3.onClick.RemoveAllListeners();

            // Only logs; the code below still runs and indexes three entries.
            if (targets == null || targets.Count < 3)
            {
                Debug.Log("Invalid targets");
            }

            if (targets != null)
            {
                m_LordName.text = targets[0].Name();
                m_LordLoot.text = Formater.ToSignedCurrency(targets[0].coins);

                // The lord's avatar fills both the HUD portrait and the town-lord panel shown
                // after a fat cat win.
                targets[0].GetAvatar((success, avatar) =>
           {
               m_TownLordAvatarHud.sprite = avatar;
               m_TownLordAvatar.sprite = avatar;
           });

                // Each town slot gets the avatar of the target that places puts there.
                targets[places[0]].GetAvatar((success, avatar) =>
                {
                    TownManager.instance.GetStealTown(0).UpdateUserTownAvatar(avatar);
                });
                targets[places[1]].GetAvatar((success, avatar) =>
                {
                    TownManager.instance.GetStealTown(1).UpdateUserTownAvatar(avatar);
                });
                targets[places[2]].GetAvatar((success, avatar) =>
                {
                    TownManager.instance.GetStealTown(2).UpdateUserTownAvatar(avatar);
                });
            }

            m_Target1.interactable = true;
            m_Target2.interactable = true;
            m_Target3.interactable = true;

            // Each listener passes the target index and the slot; with places = {2, 0, 1}, the
            // first button calls SelectTarget(2, targets, 0).
            m_Target1.onClick.AddListener(() => { SelectTarget(places[0], targets, 0); });
            m_Target2.onClick.AddListener(() => { SelectTarget(places[1], targets, 1); });
            m_Target3.onClick.AddListener(() => { SelectTarget(places[2], targets, 2); });
        }

        /// <summary>
        /// Puts the map into its choosing state: towns and target buttons visible, result panel
        /// hidden, HUD and buttons animated in.
        /// </summary>
        public void ActivateStealHud()
        {
            m_TownsParent.gameObject.SetActive(true);

            m_StealResultParent.gameObject.SetActive(false);
            m_TargetParent.gameObject.SetActive(true);
            m_FindTownLord.gameObject.SetActive(true);

            m_FindFatCatAnimator.SetBool("isHiddem", false);

            m_StealHudAnimator.SetBool("ShowHud", true);

            m_BtnsAnimator.SetBool("isHidden", false);
        }

        /// <summary>
        /// Fills the result text with the target's coins and name; outside onboarding those coins
        /// already hold the stolen amount. A null target keeps the previous text.
        /// </summary>
        public void ShowStealResultHud(User target)
        {
            if (target != null)
            {
                m_StealText.text = string.Format(Language.Get("STEAL_RESULT_TEXT"), target.coins.ToSignedCurrency(), target.Name());
            }

            m_StealResultParent.gameObject.SetActive(true);

            m_StealResultAnimator.SetBool("ShowHud", true);

            // The handlers of the result buttons log this screen value as analytics context.
            UIManager.instance.CurrentScreen = UIManager.Screen.StealResult;
        }

        /// <summary>
        /// Without animation the four panels go off at once; with it, HideStealResultHud lets the
        /// result animator play first.
        /// </summary>
        public void HideStealHud(bool withAnimation)
        {
            if (withAnimation)
            {
                StartCoroutine(HideStealResultHud());
            }
            else
            {
                m_StealResultParent.gameObject.SetActive(false);
                m_TargetParent.gameObject.SetActive(false);
                m_FindTownLord.gameObject.SetActive(false);
                m_TownLord.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// DoSelectTarget shows either the plain result button or the brag group, and both carry
        /// OkClicked, so invoking whichever is active ends the steal as a tap would.
        /// </summary>
        public void GoBackFromStealResult()
        {
            if (m_StealResultButton.IsActive())
            {
                m_StealResultButton.onClick.Invoke();
            }
            else
            {
                m_StealBragResultButton.onClick.Invoke();
            }
        }

        /// <summary>
        /// Waits on the result animator and then a further quarter second before turning off the
        /// same four panels as the immediate path of HideStealHud.
        /// </summary>
        private IEnumerator HideStealResultHud()
        {
            m_StealResultAnimator.SetBool("ShowHud", false);

            while (Util.HasAnimationEnded(m_StealResultAnimator))
            {
                yield return new WaitForEndOfFrame();
            }

            yield return new WaitForSeconds(0.25f);

            m_StealResultParent.gameObject.SetActive(false);
            m_TargetParent.gameObject.SetActive(false);
            m_FindTownLord.gameObject.SetActive(false);
            m_TownLord.gameObject.SetActive(false);
        }
        /// <summary>
        /// Disables all three buttons together so a second tap cannot start another steal while the
        /// request runs, then hands off to DoSelectTarget.
        /// </summary>
        private void SelectTarget(int selection, List<User> targets, int btnId)
        {
            AudioController.Play("sfxBtnClick");
            m_Target1.interactable = false;
            m_Target2.interactable = false;
            m_Target3.interactable = false;

            m_BtnsAnimator.SetBool("isHidden", true);

            m_StealHudAnimator.SetBool("ShowHud", false);

            buttonPressedId = btnId;

            UIManager.instance.CurrentScreen = UIManager.Screen.Transition;

            StartCoroutine(DoSelectTarget(selection, targets, btnId));
        }

        /// <summary>
        /// selection is a target index and btnId the slot of the pressed button.
        /// </summary>
        private IEnumerator DoSelectTarget(int selection, List<User> targets, int btnId)
        {
            // Reverse lookup of the slot holding selection; since selection came from
            // places[btnId], this finds btnId unless places changed in between. With places = {2,
            // 0, 1} and selection 0, target ends at 1; with no match it ends at 3.
            int target = 0;

            while (target < places.Length)
            {
                if (places[target] == selection)
                {
                    break;
                }

                target++;
            }

            // The server gets the target index and the slot counted from 1; OnStealResponse,
            // passed as the callback, stores the amount in m_Stolen.
            var r = Client.instance.Steal(GameManager.instance.localUser.id, selection, target + 1, OnStealResponse);
            yield return StartCoroutine(r);

            // stealing failed
            if (r.error != null)
            {
                // Undoes what SelectTarget hid and disabled so the player can pick again.
                m_BtnsAnimator.SetBool("isHidden", false);
                m_Target1.interactable = true;
                m_Target2.interactable = true;
                m_Target3.interactable = true;

                m_StealHudAnimator.SetBool("ShowHud", true);

                yield break;
            }

            // Outside onboarding the shown coins become what the server reported as stolen; during
            // onboarding the preset amounts stay.
            if (!OnboardingManager.instance.hasOnboarding)
            {
                targets[selection].coins = m_Stolen;
            }

            // Metrics go out with the original pick, before the onboarding block below can change
            // selection.
            SendStealMetrics(selection, selection == 0, targets[selection].coins);

            // Names and rewards are laid out in the slot order of places; the onboarding block may
            // then overwrite two slots.
            TownManager.instance.GetStealTown(0).SetUserTownName(targets[places[0]].Name());
            TownManager.instance.GetStealTown(1).SetUserTownName(targets[places[1]].Name());
            TownManager.instance.GetStealTown(2).SetUserTownName(targets[places[2]].Name());
            TownManager.instance.GetStealTown(0).SetTownRewads(targets[places[0]].coins.ToSignedCurrency());
            TownManager.instance.GetStealTown(1).SetTownRewads(targets[places[1]].coins.ToSignedCurrency());
            TownManager.instance.GetStealTown(2).SetTownRewads(targets[places[2]].coins.ToSignedCurrency());

            // During onboarding a non-lord pick becomes a lord win: the chosen slot is relabelled
            // with targets[0], the slot that held targets[0] gets the chosen user, and selection
            // becomes 0. For places = {1, 0, 2} and the first button, selection is 1 and target 0;
            // slot 0 shows targets[0], repl finds slot 1, which then shows targets[1].
            if (OnboardingManager.instance && OnboardingManager.instance.hasOnboarding && selection != 0)
            {
                TownManager.instance.GetStealTown(target).SetUserTownName(targets[0].Name());
                TownManager.instance.GetStealTown(target).SetTownRewads(targets[0].coins.ToSignedCurrency());

                targets[0].GetAvatar((success, avatar) =>
                {
                    TownManager.instance.GetStealTown(target).UpdateUserTownAvatar(avatar);
                });

                int repl = 0;

                while (repl < places.Length)
                {
                    if (places[repl] == 0)
                    {
                        break;
                    }

                    repl++;
                }

                TownManager.instance.GetStealTown(repl).SetUserTownName(targets[selection].Name());
                TownManager.instance.GetStealTown(repl).SetTownRewads(targets[selection].coins.ToSignedCurrency());

                targets[selection].GetAvatar((success, avatar) =>
                {
                    TownManager.instance.GetStealTown(repl).UpdateUserTownAvatar(avatar);
                });

                // From here on the coroutine plays the lord win, including its achievement, result
                // text and OK handler argument.
                selection = 0;
            }

            // All info panels are hidden, then the unpicked towns are revealed one per second;
            // target 1 reveals towns 0 and 2, taking two seconds.
            TownManager.instance.GetStealTown(0).ActiveStealInfo(false, false);
            TownManager.instance.GetStealTown(1).ActiveStealInfo(false, false);
            TownManager.instance.GetStealTown(2).ActiveStealInfo(false, false);

            m_FindFatCatAnimator.SetBool("isHiddem", true);

            if (target != 0)
            {
                TownManager.instance.GetStealTown(0).ActiveStealInfo(true, false);
                yield return new WaitForSeconds(1);
            }
            if (target != 1)
            {
                TownManager.instance.GetStealTown(1).ActiveStealInfo(true, false);
                yield return new WaitForSeconds(1);
            }
            if (target != 2)
            {
                TownManager.instance.GetStealTown(2).ActiveStealInfo(true, false);
                yield return new WaitForSeconds(1);
            }

            UIManager.instance.ActivateHud(true);

            AudioController.Play("sfxStealPath");
            // Zoom and town moves follow the button slot, and the camera names run opposite to it
            // (slot 0 uses ZoomToStealTown3). The other two towns shift 7 units on x: those with a
            // lower index than the slot by +7, those with a higher index by -7.
            switch (btnId)
            {
                case 0:
                    CameraController.instance.ZoomToStealTown3();
                    {
                        var moveTown1Behaviour = TownManager.instance.GetStealTown(1).gameObject.GetComponent<MoveObjectLerping>();
                        var moveTown2Behaviour = TownManager.instance.GetStealTown(2).gameObject.GetComponent<MoveObjectLerping>();
                        moveTown1Behaviour.SetMovementOffsets(-7f, 0f, 0f);
                        moveTown2Behaviour.SetMovementOffsets(-7f, 0f, 0f);
                        moveTown1Behaviour.StartLerping();
                        moveTown2Behaviour.StartLerping();
                    }
                    break;
                case 1:
                    CameraController.instance.ZoomToStealTown2();
                    {
                        var moveTown1Behaviour = TownManager.instance.GetStealTown(0).gameObject.GetComponent<MoveObjectLerping>();
                        var moveTown2Behaviour = TownManager.instance.GetStealTown(2).gameObject.GetComponent<MoveObjectLerping>();
                        moveTown1Behaviour.SetMovementOffsets(7f, 0f, 0f);
                        moveTown2Behaviour.SetMovementOffsets(-7f, 0f, 0f);
                        moveTown1Behaviour.StartLerping();
                        moveTown2Behaviour.StartLerping();
                    }
                    break;

                case 2:
                    CameraController.instance.ZoomToStealTown1();
                    {
                        var moveTown1Behaviour = TownManager.instance.GetStealTown(0).gameObject.GetComponent<MoveObjectLerping>();
                        var moveTown2Behaviour = TownManager.instance.GetStealTown(1).gameObject.GetComponent<MoveObjectLerping>();
                        moveTown1Behaviour.SetMovementOffsets(7f, 0f, 0f);
                        moveTown2Behaviour.SetMovementOffsets(7f, 0f, 0f);
                        moveTown1Behaviour.StartLerping();
                        moveTown2Behaviour.StartLerping();
                    }
                    break;

            }
            // After one more second the chosen town's info is shown with its second flag set,
            // unlike the earlier reveals.
            yield return new WaitForSeconds(1f);
            switch (target)
            {
                case 0: TownManager.instance.GetStealTown(0).ActiveStealInfo(true, true); break;
                case 1: TownManager.instance.GetStealTown(1).ActiveStealInfo(true, true); break;
                case 2: TownManager.instance.GetStealTown(2).ActiveStealInfo(true, true); break;
            }

            m_FindTownLord.gameObject.SetActive(false);

            // A lord pick, or an onboarding swap, plays the win with the lord panel filled in.
            if (selection == 0)
            {
                m_TownLordCoins.text = targets[0].coins.ToSignedCurrency();
                m_TownLordName.text = targets[0].Name();

                AudioController.Play("sfxStealWin");

                CameraController.instance.ChangeAvatarAfterAnim();

                // Only the pass where i equals target acts, so the win effects appear on the
                // chosen slot alone.
                for (int i = 0; i < 3; i++)
                {
                    if (target == i)
                    {
                        TownManager.instance.GetStealTown(i).PlayFXTownReward();
                        TownManager.instance.GetStealTown(i).m_FXFatCat.SetActive(true);
                        TownManager.instance.GetStealTown(i).ShowCrown();
                        TownManager.instance.GetStealTown(i).ShowConfetti();
                    }
                }

                m_TownLord.gameObject.SetActive(true);

                m_FoundFatCatAnimator.SetBool("isHidden", false);
            }
            else
            {
                AudioController.Play("sfxStealLose");
            }

            // request the server to send new info           
            Client.instance.SuperRefresh();

            AudioController.Play("sfxCoins");
            // Passes the chosen slot's target index, which ShowCoinsFX turns back into that slot
            // (after the onboarding swap, selection no longer names it).
            ShowCoinsFX(places[target]);

            // Listeners are cleared before new ones are added so handlers from earlier steals do
            // not fire as well.
            m_StealResultButton.onClick.RemoveAllListeners();
            m_StealBragResultButton.onClick.RemoveAllListeners();
            m_StealBragButton.onClick.RemoveAllListeners();

            // The brag option appears only when the result target has a social id and is a
            // Facebook friend; both branches attach OkClicked. The lambdas capture selection after
            // any onboarding swap and read targets[selection].coins when tapped.
            if (!string.IsNullOrEmpty(targets[selection].socialId) && FacebookHelper.IsFriend(targets[selection].socialId))
            {
                m_StealBragButtonGroup.SetActive(true);
                m_StealResultButton.gameObject.SetActive(false);
                m_StealBragResultButton.onClick.AddListener(() => { OkClicked(selection, targets); });
                m_StealBragButton.onClick.AddListener(() => { BragClicked(targets[selection].socialId, targets[selection].coins); });
            }
            else
            {
                Debug.Log("SocialId=>" + targets[selection].socialId + ", not friend");
                m_StealBragButtonGroup.SetActive(false);
                m_StealResultButton.gameObject.SetActive(true);
                m_StealResultButton.onClick.AddListener(() => { OkClicked(selection, targets); });
            }
           
            // The achievements and result HUD follow half a second after the buttons are wired.
            yield return new WaitForSeconds(0.5f);

            // TopRaider completes on every successful steal; TopCatJudge only when the result is
            // the lord.
            GameServicesManager.instance.CompleteAchievement(GameServicesManager.AchievementId.TopRaider);

            if (selection == 0)
            {
                GameServicesManager.instance.CompleteAchievement(GameServicesManager.AchievementId.TopCatJudge);
            }
            
            ShowStealResultHud(targets[selection]);
        }

        /// <summary>
        /// Turns a target index back into its slot and spawns the coin effect at that town; places
        /// = {2, 0, 1} with 0 gives slot 1.
        /// </summary>
        private void ShowCoinsFX(int townSelection)
        {
            var pos = 0;
            while (pos < places.Length)
            {
                if (places[pos] == townSelection)
                {
                    break;
                }

                pos++;
            }

            var town = TownManager.instance.GetStealTownTransform(pos);
            FXManager.instance.InstantiateIslandCoinsFX(town);
        }

        /// <summary>
        /// A null response leaves m_Stolen unchanged. When the response names selection 0, the fat
        /// cat data is updated from stealMain.
        /// </summary>
        private void OnStealResponse(StealPayload req, StealPayload res)
        {
            if (res == null)
            {
                return;
            }

            if (res.selection == 0)
            {
                UIManager.instance.UpdateFatCatData(res.stealMain);
            }

            m_Stolen = res.stolen;
        }

        /// <summary>
        /// Stores the fat cat flag and coins for SendRewardButtonMetric, then logs the slot counted
        /// from 1; places = {2, 0, 1} with targetSel 1 gives pos 2 and the event Town_3.
        /// </summary>
        private void SendStealMetrics(int targetSel, bool fatCat, int coins)
        {
            isFatCat = fatCat;
            coinsReward = coins;

            var pos = 0;

            while (pos < places.Length)
            {
                if (places[pos] == targetSel)
                {
                    break;
                }

                pos++;
            }

            string eventName = "Town_" + (pos + 1);
            AnalyticsHelper.instance.Log("Steal", eventName, fatCat ? "FatCat" : "NotFatCat", coins);
        }

        /// <summary>
        /// Disabling both result buttons first keeps a second tap or a GoBackFromStealResult call
        /// from ending the steal twice; ShowStealHud turns them back on.
        /// </summary>
        private void OkClicked(int selection, List<User> targets)
        {
            m_StealResultButton.interactable = false;
            m_StealBragResultButton.interactable = false;

            AudioController.Play("sfxBtnClick");
            m_FoundFatCatAnimator.SetBool("isHidden", true);
            UIManager.instance.ActivateHudAndMainMenu(false);
            for (int i = 0; i < 3; i++)
            {
                TownManager.instance.GetStealTown(i).DisableConfetti();
                TownManager.instance.GetStealTown(i).DisableTownRewards();
            }
            // Mirrors the zoom in DoSelectTarget by the same slot, so slot 0 returns through
            // BackFromTown3.
            switch (buttonPressedId)
            {
                case 0:
                    CameraController.instance.BackFromTown3();
                    break;
                case 1:
                    CameraController.instance.BackFromTown2();
                    break;
                case 2:
                    CameraController.instance.BackFromTown1();
                    break;
            }
            SendRewardButtonMetric(false);
            AnalyticsHelper.instance.LogButton("OkReward", UIManager.instance.CurrentScreen.ToString());
            // EndSteal comes last, after the effects, camera and metrics are handled.
            StealManager.instance.EndSteal(selection, targets);
        }

        /// <summary>
        /// Bragging does not end the steal; the OK button in the brag group still has to be
        /// pressed. The coinsReward parameter hides the field of the same name.
        /// </summary>
        private void BragClicked(string socialId, int coinsReward)
        {
            AudioController.Play("sfxBtnClick");
            FacebookHelper.Brag(socialId, BragTypes.Steal, coinsReward.ToString(), null);
            SendRewardButtonMetric(true);
            AnalyticsHelper.instance.LogButton("BragReward", UIManager.instance.CurrentScreen.ToString());
        }

        /// <summary>
        /// Reports the stored flag, the coins and which button was pressed, in that order, under
        /// the current screen, which is StealResult once the result HUD is up.
        /// </summary>
        private void SendRewardButtonMetric(bool bragging)
        {
            List<string> contextData = new List<string>();
            contextData.Add(isFatCat ? "FatCat" : "NotFatCat");
            contextData.Add(coinsReward.ToString());
            contextData.Add(bragging ? "Brag" : "Ok");
            AnalyticsHelper.instance.LogServer(UIManager.instance.CurrentScreen, "Reward_Acepted", contextData);
        }
    }
}
