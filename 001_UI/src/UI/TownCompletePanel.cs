/*
 * Shows the town-complete message and the new-town button. When the button is pressed, it hides
 * both, disables the town UI, logs a level-advance metric and runs the town change. UIManager's
 * CurrentScreen moves from TownCompleted to TownCmtedTrstion while the change runs, then to Town
 * once it finishes.
 */
namespace UI
{
    using System;
    using System.Collections;
    using Core;
    using UnityEngine;
    using UnityEngine.UI;
    using Collections = System.Collections.Generic;
    using Random = UnityEngine.Random;

    public class TownCompletePanel : BaseBehaviour
    {
        [SerializeField] private Transform m_TargetParent;
        [SerializeField] private GameObject m_CongratsMessage;
        [SerializeField] private GameObject m_BtnNewTown;
        [SerializeField] private Animator   m_MessageAnimator;
        [SerializeField] private Animator   m_BttnAnimator;

        public void ActivateTownCompleteHUD()
        {
            m_CongratsMessage.SetActive(true);
            m_BtnNewTown.SetActive(true);
            m_MessageAnimator.SetBool("isHidden" , false);
            m_BttnAnimator.SetBool("isHidden" , false);
            UIManager.instance.CurrentScreen = UIManager.Screen.TownCompleted;
        }

        public void OnTownCompleteClick()
        {
            AudioController.Play("sfxBtnClick");
            m_MessageAnimator.SetBool("isHidden" , true);
            m_BttnAnimator.SetBool("isHidden" , true);
            UIManager.instance.DisableTownUI();
            SendNewEraMetric();
            StartCoroutine(OnTonwCompletedCoroutine());
        }

        /// <summary>
        /// Invokes the button's onClick listeners, so whatever is wired there runs as if the player
        /// pressed it.
        /// </summary>
        public void SimulateTownCompletedClicked()
        {
            var btn = m_BtnNewTown.GetComponent<Button>();
            btn.onClick.Invoke();
        }

        private IEnumerator OnTonwCompletedCoroutine()
        {
            UIManager.instance.CurrentScreen = UIManager.Screen.TownCmtedTrstion;
            // CurrentScreen becomes Town only after the town change coroutine completes.
            yield return StartCoroutine(Town.TownManager.instance.StartChangingUserTown());
            UIManager.instance.CurrentScreen = UIManager.Screen.Town;
        }

        private void SendNewEraMetric()
        {
            // Level is treated as one-based. Example: level 3 gives town 2 and logs town_3,
            // TownEras[2], town_4 and TownEras[3], so TownEras needs at least level + 1 entries.
            var town = GameManager.instance.localUser.level - 1;
            var parameters = new Collections.List<string>();
            parameters.Add(string.Format("town_{0}", town + 1));
            parameters.Add(Utils.Constants.TownEras[town]);
            parameters.Add(string.Format("town_{0}", town + 2));
            parameters.Add(Utils.Constants.TownEras[town + 1]);
            Metrics.AnalyticsHelper.instance.LogServer(UIManager.Screen.Town,
            "level_advance_accepted" , parameters);
        }

        /// <summary>
        /// Shrinks the button label to 95% while pressed, and BtnNewTownOnPointerUp restores it to
        /// full size.
        /// </summary>
        public void BtnNewTownOnPointerDown()
        {
            AudioController.Play("sfxBtnClick");
            var txtComponent = m_BtnNewTown.GetComponentInChildren<Text>();
            if (txtComponent  != null)
            {
                txtComponent.transform.localScale = new Vector3(0.95f, 0.95f, 0.95f);
            }
        }
        public void BtnNewTownOnPointerUp()
        {
            var txtComponent = m_BtnNewTown.GetComponentInChildren<Text>();
            if (txtComponent  != null)
            {
                txtComponent.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            }
        }
    }
}
