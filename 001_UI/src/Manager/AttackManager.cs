/*
 * Runs an attack session against another player's town and can switch it to a revenge or friend
 * target. BeginAttack loads the first opponent and remembers it as the random opponent. It also
 * builds the revenge list from the local battle log and asks the server for friends' data.
 * GetTownToRevenge changes the target and, on success, the attack type. ResolveAttack sends the
 * chosen item through the server call that fits the current type. Each server callback on failure
 * gives back target selection and the revenge option, and on success runs DoAttackCallback. That
 * method plays the shot, applies damage, logs analytics and reports the result. m_CurrentOponent
 * and m_CurrentAttackType are shared by all these steps.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Core;
using Utils;
using UI;
using Town;
using Network;

using Messages;

using Metrics;

namespace Manager
{
    public class AttackManager : Singleton<AttackManager>
    {	
	    public enum AttackType
	    {
		    Random, Revenge, Friends
	    };

        /// <summary>
        /// The town currently on screen and under attack; the callbacks read its level and
        /// inventory when a result arrives.
        /// </summary>
        private User m_CurrentOponent;
        /// <summary>
        /// The opponent loaded by BeginAttack, kept so the player can switch back to it.
        /// </summary>
        private User m_RandomOponent;
        private List<User> m_FriendsInfo;
        /// <summary>
        /// Rebuilt by each BeginAttack, with at most one entry per user.
        /// </summary>
        private List<BattleLog> m_RevengeList;

        private AttackType m_CurrentAttackType;

        public User              CurrentOpponent  { get { return m_CurrentOponent; } }
        public User              RandomOponent    { get { return m_RandomOponent; } }
        /// <summary>
        /// Stays null until the first successful friends-info reply, and is sorted by xp from high
        /// to low.
        /// </summary>
        public List<User>        FriendsInfo      { get { return m_FriendsInfo; } }
        public List<BattleLog>   RevengeList      { get { return m_RevengeList; } }

	    public IEnumerator BeginAttack(User opponentUser, bool cameFromLogin = false)
	    {
		    // Generate & Switch towns
            yield return StartCoroutine(TownManager.instance.CreateAttackTown(opponentUser));

            // Little hack. We need to wait until the ProcessState is called
            // in order to get the catapult prefab ready.
            if (cameFromLogin)
                yield return new WaitForSeconds(1.5f);

            // The opponent is recorded only after the town has been built, so callbacks never see
            // it before its town exists.
            m_CurrentOponent = opponentUser;
            // Each new attack session starts as Random; GetTownToRevenge switches the type when
            // another target's town is loaded.
            m_CurrentAttackType = AttackType.Random;
            m_RandomOponent = opponentUser;
            GetRevengeList();
            // Starts a server request without waiting; FriendsInfo fills in later, after the
            // camera animation may already have run.
            GetFriendsInfo();


		    yield return StartCoroutine(CameraController.instance.Animate(2));	
	    }

        /// <summary>
        /// The screen goes to Transition and the revenge option is hidden before the request, and
        /// the failure callbacks show the option again. Random attacks go straight to
        /// Client.Attack, and any other type is sent through BeginRevenge.
        /// </summary>
        public void ResolveAttack(int itemSelected, int bonus = -1)
        {
            int selectedBonus = 0;
            
            UIManager.instance.CurrentScreen = UIManager.Screen.Transition;
            UIManager.instance.ShowRevengeOption(false);
            if (m_CurrentAttackType == AttackType.Random)
            {
                StartCoroutine(Client.instance.Attack(GameManager.instance.localUser.id, itemSelected, selectedBonus, AttackCallback));
            }
            else
            {

                BeginRevenge(itemSelected, selectedBonus);
            }
        } 

        public void GetTownToRevenge(string opponentId, AttackType type)
        {
	        // The list buttons stay disabled until a branch turns them back on. The first branch
	        // does so directly, the others in VisitCallbackCourutine or in VisitCallback's failure
	        // path.
	        UIManager.instance.DisableRevengeFriendsButtons(false);

	        // Picking the town already on screen only closes the list, without loading anything.
	        if(opponentId.Equals(m_CurrentOponent.id))
	        {
		        UIManager.instance.CloseAttackRevengeFriendsList(true);
		        UIManager.instance.DisableRevengeFriendsButtons(true);
	        }
	        else if (OnboardingManager.instance.hasOnboarding && opponentId.Equals(RandomOponent.id))
	        {
		        m_CurrentAttackType = type;
		        UIManager.instance.CloseAttackRevengeFriendsList(false);
		        LoadRandomOpponent(RandomOponent);
	        }
	        else
	        {
		        UIManager.instance.CloseAttackRevengeFriendsList(false);

		        // The type is passed through the lambda and applied only once the visit succeeds.
		        StartCoroutine(
			        Client.instance.VisitTown(GameManager.instance.localUser.id, 
				        opponentId, (req, res) => VisitCallback(req, res, type)));
	        }
        }

        /// <summary>
        /// Revenge uses Client.Revenge with RevengeCallback. Every other type, including Friends,
        /// uses Client.Target with RevengeFriendCallback.
        /// </summary>
        public void BeginRevenge(int itemSelected, int bonusToUse)
        {
            if (m_CurrentAttackType == AttackType.Revenge)
            {
                StartCoroutine(Client.instance.Revenge(GameManager.instance.localUser.id,
                            m_CurrentOponent.id, itemSelected, bonusToUse, RevengeCallback));
            }
            else
            {
                StartCoroutine(Client.instance.Target(GameManager.instance.localUser.id,
                            m_CurrentOponent.id, itemSelected, bonusToUse, RevengeFriendCallback));
            }
        }

        private void AttackCallback(AttackPayload requestPayload, AttackPayload resultPayload)
        {
            // Catch communication errors. If so, show revenge option
            if (resultPayload == null)
            {
                TownManager.instance.DisableAttackSelectionSprites(true);
                UIManager.instance.ShowRevengeOption(true);
                return;
            }

            // bonusZone later indexes Constants.AttackBonusMultiplier, so the server's value must
            // lie inside that array.
            StartCoroutine(DoAttackCallback(resultPayload.success, resultPayload.bonusZone, m_CurrentOponent.level, resultPayload.selection));
        }

        /// <summary>
        /// Returns the projectile coroutine so DoAttackCallback can wait until the shot lands.
        /// </summary>
        private Coroutine AttackResultFeedback(Transform targetTransform, bool opponentHasShield)
        {
            return FXManager.instance.LaunchProjectile(targetTransform);
        }

        private int SelectRandomBonus()
        {
            // The integer overload of Range excludes its upper bound, so the result is always a
            // valid multiplier index.
            return UnityEngine.Random.Range(0,Constants.AttackBonusMultiplier.Length);
        }

        /// <summary>
        /// Takes any user, not only the random one, and makes it the current opponent before the
        /// town changes.
        /// </summary>
        private void LoadRandomOpponent(User opponent)
        {
            m_CurrentOponent = opponent;
            StartCoroutine(VisitCallbackCourutine());
        }

        /// <summary>
        /// The attack type switches only with the opponent. A failed visit keeps the opponent on
        /// screen and its type, and gives back its target selection and list buttons.
        /// </summary>
        private void VisitCallback(InfoPayload requestPayload, InfoPayload resultPayload, AttackType type)
        {
            if (resultPayload != null)
            {
                m_CurrentAttackType = type;
                // The first returned target becomes the new opponent.
                LoadRandomOpponent(resultPayload.targets[0]);
            }
            else
            {
                TownManager.instance.DisableAttackSelectionSprites(true);
                UIManager.instance.DisableRevengeFriendsButtons(true);
            }
        }

        private IEnumerator VisitCallbackCourutine()
        {
            // The metric is sent before the town changes and uses the attack type already set by
            // the caller.
            SendRevengeMetric(m_CurrentOponent);

            yield return StartCoroutine(TownManager.instance.StartChangingAttackTown(m_CurrentOponent));
            UIManager.instance.ShowAttackHud(m_CurrentOponent);
            // Buttons are turned back on only after the new town and HUD are ready.
            UIManager.instance.DisableRevengeFriendsButtons(true);
        }

        private void RevengeCallback(RevengePayload requestPayload, RevengePayload resultPayload)
        {
            // Catch communication errors
            if (resultPayload == null)
            {
                TownManager.instance.DisableAttackSelectionSprites(true);
                UIManager.instance.ShowRevengeOption(true);
                return;
            }

            StartCoroutine(DoAttackCallback(resultPayload.success, resultPayload.bonusZone, m_CurrentOponent.level, resultPayload.selection));
        }

        private void RevengeFriendCallback(TargetPayload requestPayload, TargetPayload resultPayload)
        {
            // Catch communication errors
            if (resultPayload == null)
            {
                TownManager.instance.DisableAttackSelectionSprites(true);
                UIManager.instance.ShowRevengeOption(true);
                return;
            }

            StartCoroutine(    DoAttackCallback(resultPayload.success, 
                                                resultPayload.bonusZone, 
                                                m_CurrentOponent.level, 
                                                resultPayload.selection));
        }

        /// <summary>
        /// The shield shows before the shot on a failed attack. The fire animation runs 0.5 seconds
        /// ahead of the HUD, and the projectile is awaited before any damage or result is shown.
        /// </summary>
        private IEnumerator DoAttackCallback(bool success, int bonus, int townLevel, int selection)
        {
            bool opponentHasShield = !success;
            // The same base amount goes both to the analytics log and to the result screen.
            int baseResult = success ? Constants.AttackSuccess : Constants.AttackFailAmount;
            int bonusUsed = bonus;

            if (!success)
            {
                TownManager.instance.ActivateShield(true, false);
            }

            FXManager.instance.CatapultFireAnim(TownManager.instance.GetItemTransform(selection));
            yield return new WaitForSeconds(0.5f);

            UIManager.instance.ActivateHud(true);

            yield return AttackResultFeedback(TownManager.instance.GetItemTransform(selection), opponentHasShield);

            Client.instance.SuperRefresh(-1);

            if (success)
            {
                // Damage is applied before GetAttackItemLevel is read below, so the result screen
                // shows the item's level after the hit.
                TownManager.instance.AttackItem(townLevel, selection);
            }

            // ANALYTICS
            SendMetrics(selection, m_CurrentOponent.GetInventoryItem(selection), 
                        opponentHasShield, baseResult, Constants.AttackBonusMultiplier[bonusUsed]);

            UIManager.instance.AttackResolved(selection, TownManager.instance.GetAttackItemLevel(selection), baseResult, opponentHasShield);

            // Reached on every resolved attack, whether it hit or was blocked by a shield.
            GameServicesManager.instance.CompleteAchievement(GameServicesManager.AchievementId.Conqueror);
        }

        /// <summary>
        /// When no friend IDs are available, no request is sent and FriendsInfo keeps its earlier
        /// value.
        /// </summary>
        private void GetFriendsInfo()
        {
            List<string> friends = Utils.FacebookHelper.GetFriendsIds();

            if (friends != null)
            {
                StartCoroutine(Client.instance.GetFriendsInfo(GameManager.instance.localUser.id, friends, FriendsInfoCallback));
            }
        }

        private void FriendsInfoCallback(InfoPayload requestPayload, InfoPayload responsePayload)
        {
            if (responsePayload != null)
            {
                m_FriendsInfo = responsePayload.targets;
                // Comparing y to x sorts in descending order, so xp values 10, 50 and 30 end up as
                // 50, 30, 10.
                m_FriendsInfo.Sort(   delegate(User x, User y)
                                     {
                                         return y.xp.CompareTo(x.xp);
                                     });
            }
        }

        /// <summary>
        /// Keeps the first revengeable entry per user, in battle-log order. A user is marked as
        /// used only when one of their entries is added. For logs A(can), A(can), B(cannot),
        /// B(can), the result is the first A and the second B.
        /// </summary>
        private void GetRevengeList()
        {
	        List<BattleLog> battleLogs =  GameManager.instance.localUser.battleLog; 
	        if(m_RevengeList == null )
		        m_RevengeList = new List<BattleLog>();
	        else
		        m_RevengeList.Clear();

	        if(battleLogs == null)
		        return;

	        List<string> userIdsUsed = new List<string>();
	        for(int i = 0; i < battleLogs.Count; i++)
	        {
		        if (!userIdsUsed.Contains(battleLogs[i].userId) && battleLogs[i].canRevenge) 
		        {
			        userIdsUsed.Add(battleLogs[i].userId);
			        m_RevengeList.Add(battleLogs[i]);
		        }
	        }
        }

        /// <summary>
        /// A linear scan that matches on userId over whatever list it is given.
        /// </summary>
        public bool IsInRevengeList(List<BattleLog> revengeList, string id)
        {
            for (int i = 0; i < revengeList.Count; i++)
            {
                if (revengeList[i].userId.Equals(id))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// The result label is Shield_Destroyed when a shield blocked the shot. Otherwise it is
        /// destroyed when the opponent's inventory value at the target is below zero, and damaged
        /// in any other case.
        /// </summary>
        private void SendMetrics(int targetSelection, int damage, bool 
                                 hasShield, int coinsResult, float bonus)
        {
            // The selection index is cast to ItemType to give the item name that is logged.
            string item = ((ItemType)targetSelection).ToString();
            string result = "damaged";
            float customInt = hasShield ? coinsResult : coinsResult;

            if (hasShield)
            {
                result = "Shield_Destroyed";
            }
            else if (damage < 0)
            {
                result = "destroyed";
            }

            AnalyticsHelper.instance.Log("Attack", item, result, (int)customInt, null, AnalyticsHelper.Platform.Facebook);
        }

        /// <summary>
        /// Random attacks log nothing. Revenge metrics also record whether the opponent is a
        /// friend.
        /// </summary>
        private void SendRevengeMetric(User opponent)
        {
            if (m_CurrentAttackType == AttackType.Revenge)
            {
                List<string> properties = new List<string>();
                properties.Add(HasItemToAttack(opponent) ? "with items" : "without items" );
                properties.Add(opponent.id);
                properties.Add(opponent.xp.ToString());
                properties.Add(Utils.FacebookHelper.IsFriend(opponent.socialId) ? "friend" : "not friend");
                
                AnalyticsHelper.instance.LogServer(UI.UIManager.Screen.Revenge, "Revenge_Selected", properties );
                AnalyticsHelper.instance.LogButton("Revenge_Selected", "Revenge", AnalyticsHelper.Platform.Facebook);
            }
            else if (m_CurrentAttackType == AttackType.Friends)
            {
                List<string> properties = new List<string>();
                properties.Add(HasItemToAttack(opponent) ? "with items" : "without items" );
                properties.Add(opponent.id);
                properties.Add(opponent.xp.ToString());
                
                AnalyticsHelper.instance.LogServer(UI.UIManager.Screen.Friend, "Friend_Selected", properties );
                AnalyticsHelper.instance.LogButton("Friend_Selected", "Friend", AnalyticsHelper.Platform.Facebook);
            }
        }

        /// <summary>
        /// Inventory values 0, 100 and -100 count as nothing to attack; any other value in the
        /// first ItemsInTown slots does.
        /// </summary>
        public bool HasItemToAttack(User opponentUser)
        {
            // For example, with inventory values 0, -100, 100 and 25 in the first four slots, the
            // loop returns true at the fourth.
            for ( int i = 0; i < Town.Town.ItemsInTown; i++)
            {
                if ( opponentUser.GetInventoryItem(i) != 0 &&
                    Mathf.Abs(opponentUser.GetInventoryItem(i)) != 100 )
                    return true;
            }

            return false;
        }
    }
}
