/*
 * Shows the local user's coins, level and energy in text fields. It listens to UIManager's static
 * events and to Wheel.OnSpinStart, subscribing only for the fields that are assigned. A coin
 * change either snaps to the new value or rolls toward it over ten 0.1-second steps, and
 * m_CurrentCoins holds the value the last finished roll ended at. Energy is written to whichever
 * of a legacy Text or a TextMeshProUGUI the energy object carries, either in a capped plain format
 * or as a value over the spin maximum.
 */
using TMPro;
using UnityEngine;
using System.Collections;
using Core;
using UnityEngine.UI;
using Utils;

namespace UI
{
    public class UserInfoScreen : BaseBehaviour
    {
        #region Consts
        /// <summary>
        /// Number of steps in a coin roll; at 0.1 s per step, a roll lasts about one second.
        /// </summary>
        private const int c_CoinsRollIterations = 10;
        #endregion

        #region Editor Fields
        [Header("UserInfo")]
        [SerializeField]
        private TextMeshProUGUI m_UserCoinsText;
        [SerializeField]
        private TextMeshProUGUI m_UserLevelText;
        [SerializeField]
        private GameObject m_UserEnergyText;
        #endregion

        #region State vars
        /// <summary>
        /// Start value of the next roll. It starts at 0 to match the "0" set in Awake and is
        /// written only after a roll finishes, so an update that arrives mid-roll starts from the
        /// older value.
        /// </summary>
        private int m_CurrentCoins;
        #endregion

        #region Mono
        [SerializeField]
        private bool m_UseCoinsFx = true;
        [SerializeField]
        private bool m_SimpleEnergyFormat = true;

        protected override void Awake()
        {
            base.Awake();

            if (m_UserCoinsText != null)
            {
                m_UserCoinsText.text = "0";
            }

        }

        /// <summary>
        /// Subscriptions are made on enable but only removed in OnDestroy. A disabled object keeps
        /// receiving updates; each enable drops its earlier subscription first, so it is held once.
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();

            if (m_UserCoinsText != null)
            {
                UIManager.OnUserCoinsChanged -= UpdateUserCoins;
                UIManager.OnUserCoinsChanged += UpdateUserCoins;
            }

            if (m_UserLevelText != null)
            {
                UIManager.OnUserLevelChanged -= UpdateUserLevel;
                UIManager.OnUserLevelChanged += UpdateUserLevel;
            }

            if (m_UserEnergyText != null)
            {
                UIManager.OnUserRollsChanged -= UpdateEnergy;
                UIManager.OnUserRollsChanged += UpdateEnergy;
            }

            // SpinStart is bound under the energy field's check as well, since all it does is
            // redraw the energy text.
            if (m_UserEnergyText != null)
            {
                Wheel.OnSpinStart -= SpinStart;
                Wheel.OnSpinStart += SpinStart;
            }
        }

        /// <summary>
        /// When hasSpin is true, shows one less than localUser.energy as soon as the spin starts.
        /// It only changes the display, not the stored energy; false leaves the display alone.
        /// </summary>
        protected virtual void SpinStart(bool hasSpin)
        {
            if (hasSpin)
                UpdateEnergy(GameManager.instance.localUser.energy -1);
        }

        /// <summary>
        /// Uses the same null checks as OnEnable; removing a handler that was never added leaves a
        /// C# event unchanged.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();

            if (m_UserCoinsText != null)
            {
                UIManager.OnUserCoinsChanged -= UpdateUserCoins;
            }

            if (m_UserLevelText != null)
            {
                UIManager.OnUserLevelChanged -= UpdateUserLevel;
            }

            if (m_UserEnergyText != null)
            {
                UIManager.OnUserRollsChanged -= UpdateEnergy;
            }

            if (m_UserEnergyText != null)
                Wheel.OnSpinStart -= SpinStart;
        }
        #endregion

        #region User Info
        /// <summary>
        /// The roll coroutine runs on UIManager.instance rather than on this object, so it keeps
        /// running while this screen is inactive.
        /// </summary>
        public void UpdateUserCoins(int newCoins)
        {
            if (m_UseCoinsFx)
            {
                UIManager.instance.StartCoroutine(RollUserCoins(newCoins));
            }
            else
            {
               
                m_UserCoinsText.text = Formater.ToCurrency(newCoins);
            }
        }

        public void UpdateUserLevel(string newLevel)
        {
            m_UserLevelText.text = newLevel;
        }

        /// <summary>
        /// Looks for a legacy Text first, then a TextMeshProUGUI; if the object has neither, the
        /// update is ignored.
        /// </summary>
        protected virtual void UpdateEnergy(int newEnergy)
        {
            if (m_UserEnergyText != null)
            {
                if (m_UserEnergyText.GetComponent<Text>() != null)
                {
                    m_UserEnergyText.GetComponent<Text>().text = GetEnergyUIText(newEnergy);
                }
                else if (m_UserEnergyText.GetComponent<TextMeshProUGUI>() != null)
                {
                    m_UserEnergyText.GetComponent<TextMeshProUGUI>().text = GetEnergyUIText(newEnergy);
                }
            }
        }
        #endregion

        #region Internal Logic
        /// <summary>
        /// Snapshots m_CurrentCoins before waiting on the stepped roll and stores the target only
        /// once that roll ends.
        /// </summary>
        protected IEnumerator RollUserCoins(int newCoins)
        {
            int fromCoins = m_CurrentCoins;
            int toCoins = newCoins;

            yield return UIManager.instance.StartCoroutine(RollUserCoins(fromCoins, toCoins));

            m_CurrentCoins = toCoins;
        }

        private IEnumerator RollUserCoins(int from, int to, System.Func<int, int, bool> theOperator)
        {
            int increment = (to - from) / c_CoinsRollIterations;
            while (theOperator(from, to))
            {
                from += increment;
                m_UserCoinsText.text = Formater.ToCurrency(from);

                yield return new WaitForSeconds(0.1f);
            }
        }

        /// <summary>
        /// Integer division leaves a remainder that is added after the loop, so the last value
        /// shown equals to. For example, 0 to 1234 gives increment 123 and rest 4, showing 123, 246
        /// … 1230 and then 1234. 100 to 55 gives increment -4 and rest -5 and ends at 55. A zero
        /// difference still waits all ten steps.
        /// </summary>
        private IEnumerator RollUserCoins(int from, int to)
        {
            int diff = to - from;
            int increment = diff / c_CoinsRollIterations;
            int rest = diff - (increment * c_CoinsRollIterations);
            for (int i=0;i < c_CoinsRollIterations; i++)
            {
                from += increment;
                m_UserCoinsText.text = Formater.ToCurrency(from);
                yield return new WaitForSeconds(0.1f);
            }

            from += rest;
            m_UserCoinsText.text = Formater.ToCurrency(from);
        }

        /// <summary>
        /// The simple format caps at 999, so 1500 shows "999". Otherwise the value is shown over
        /// Constants.MaxSpinAmount, and anything above the maximum shows as max/max.
        /// </summary>
        private string GetEnergyUIText(int newEnergy)
        {
            if (m_SimpleEnergyFormat)
            {
                if(newEnergy > 999)
                {
                    return string.Format("{0}", 999);
                }
                else
                {
                    return string.Format("{0}", newEnergy);
                }
            }
            else
            {
                if (newEnergy > Constants.MaxSpinAmount)
                {
                    return Constants.MaxSpinAmount + "/" + Constants.MaxSpinAmount;
                }
                else
                {
                    return string.Format("{0}/{1}", newEnergy, Constants.MaxSpinAmount);
                }
            }
        }

        #endregion
    }
}
