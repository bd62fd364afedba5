/*
 * Shows the progression map popup. Open fills in the XP value, the avatar and the level nodes,
 * moves the camera toward the wheel view, and then starts OpenPopup, which scales the window up
 * from near zero. Close plays the reverse tween and deactivates the panel once it ends.
 * CurrentScreen is switched to ProgressionMap when the popup appears and back to Wheel after it
 * has closed.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using TMPro;
using Prime31.ZestKit;
using System.Collections;

namespace UI
{
    public class MapPanel : MonoBehaviour
    {
        [SerializeField, HeaderAttribute("Window stuff")]
        private RectTransform m_WindowTransform;
        [SerializeField]
        private GameObject m_Disabling;
        [SerializeField]
        private Transform m_Content;
        [SerializeField]
        private Color m_Locked;
        [SerializeField]
        private Color m_Unlocked;
        [SerializeField]
        private TextMeshProUGUI m_XP;
        [SerializeField]
        private Image m_Avatar;
        [SerializeField]
        private Transform m_Card;

        private GridLayoutGroup m_GridLayout;

        /// <summary>
        /// Near-zero scale that the window shrinks to on close and grows from on open; z stays 1.
        /// </summary>
        private static Vector3 m_InitSize = new Vector3(0.01f, 0.01f, 1f);

        private void Start()
        {

        }

        public void Close()
        {
            ClosePopup();
        }

        public void Open()
        {
            // Padding is computed only the first time Open runs, using the camera aspect at that
            // moment.
            if (m_GridLayout == null)
            {
                m_GridLayout = m_Content.GetComponent<GridLayoutGroup>();
                if (m_GridLayout != null)
                {
                    var ratio = Camera.main.aspect;
                    // Below 0.57 a fixed -20 is used; otherwise padding grows by 500 per aspect
                    // unit above 0.56, e.g. aspect 0.75 gives about 0.19 × 500 + 5 ≈ 100, with the
                    // int cast dropping any fraction.
                    if (ratio < 0.57f)
                    {
                        m_GridLayout.padding.left = -20;
                    }
                    else
                    {
                        m_GridLayout.padding.left = (int)((ratio - 0.56f) * 500) + 5;
                    }
                }
            }

            m_XP.text = GameManager.instance.localUser.xp.ToString();
            GameManager.instance.localUser.GetAvatar((success, sprite) =>
            {
                m_Avatar.sprite = sprite;
            });

            for (int i = 0; i < m_Content.childCount; i++)
            {
                var child = m_Content.GetChild(i);

                // Nodes up to and including the user's level get the unlocked color; with level 2,
                // children 0–2 are unlocked and the card sits on child 2, and if the level is past
                // the last child the card stays where it was.
                child.GetComponent<Image>().color = i <= GameManager.instance.localUser.level ? m_Unlocked : m_Locked;

                if (i == GameManager.instance.localUser.level)
                {
                    m_Card.SetParent(child);
                    m_Card.localPosition = Vector3.zero;
                }
            }

            if (CameraController.instance.currentState == "DailyReward")
            {
                CameraController.instance.ReturnToWheelFromDailyReward();
            }
            else if (CameraController.instance.currentState != "Wheel")
            {
                CameraController.instance.StartCoroutine(CameraController.instance.Animate(1));
            }

            // Runs on CameraController because a coroutine cannot start on an inactive GameObject,
            // and this panel is only activated inside OpenPopup.
            CameraController.instance.StartCoroutine(OpenPopup());
        }

        private void ClosePopup()
        {
            AudioController.Play("sfxBtnClick");
            // Deactivation waits for the completion handler so that the 0.3 s shrink stays
            // visible.
            m_WindowTransform.ZKlocalScaleTo(m_InitSize, 0.3f).setEaseType(EaseType.BackIn).setCompletionHandler(t =>
            {
                UIManager.instance.CurrentScreen = UIManager.Screen.Wheel;
                gameObject.SetActive(false);
                m_Disabling.SetActive(false);
            }).start();
        }

        IEnumerator OpenPopup()
        {
            // The window is made visible only after 0.2 s.
            yield return new WaitForSeconds(0.2f);

            // Reset to the small scale before activating so that the grow tween starts from the
            // same size every time.
            m_WindowTransform.localScale = m_InitSize;

            gameObject.SetActive(true);
            m_Disabling.SetActive(true);
            m_WindowTransform.ZKlocalScaleTo(Vector3.one, 0.3f).setEaseType(EaseType.BackOut).start();

            UIManager.instance.CurrentScreen = UIManager.Screen.ProgressionMap;
            Metrics.AnalyticsHelper.instance.LogServer(UIManager.instance.CurrentScreen, "ProgressionMapOpened", null);
        }
    }
}
