/*
 * Drives the news panel. Open moves the camera to the wheel, hides the main menu if it is showing,
 * raises the animator's OpenNews flag and makes News the current screen, remembering the screen to
 * return to. Close restores that screen and lowers the flag. The class also keeps a lazily created
 * cache of up to six news item instances and can show or hide every child of the news grid.
 */
using UnityEngine;
using Core;
using UnityEngine.UI;

namespace UI
{
    public class NewsManager : Singleton<NewsManager>
    {
        /// <summary>
        /// Size of the item cache: CreateNewItem accepts positions 0 to 5 only, and any other value
        /// is outside the array's range.
        /// </summary>
        private const int c_MaxNumberOfNews = 6;

        [SerializeField]
        private Sprite[] m_Icons;

        [SerializeField]
        private NewItem m_Prefab;
        [SerializeField]
        private GridLayoutGroup m_Grid;
        [SerializeField]
        private Button m_Disabling;
        [SerializeField]
        public GameObject m_NoNews;

        private NewItem[] m_NewItems;

        private UIManager.Screen m_LastScreen;

        public NewItem prefab
        {
            get { return m_Prefab; }
        }

        public GridLayoutGroup grid
        {
            get { return m_Grid; }
        }

        public Sprite[] icons
        {
            get { return m_Icons; }
        }

        private bool m_IsOpened;
        public bool IsOpened
        {
            get { return m_IsOpened; }
        }

        public void Open()
        {
            AudioController.Play("sfxFold");
            m_Disabling.gameObject.SetActive(true);
            // Camera state names are compared as strings. From the daily reward view a dedicated
            // return call is used, and from any other state that isn't the wheel an animation is
            // run.
            if (CameraController.instance.currentState == "DailyReward")
            {
                CameraController.instance.ReturnToWheelFromDailyReward();
            }
            else if (CameraController.instance.currentState != "Wheel")
            {
                // Animates to wheel
                StartCoroutine(CameraController.instance.Animate(1));
            }

            if (UIManager.instance.CurrentScreen == UIManager.Screen.Menu)
            {
                UIManager.instance.AnimateMainMenu(false);
            }

            UIManager.instance.animator.SetBool("OpenNews", true);

            // With user state none the current screen is not kept, and Close goes back to the
            // wheel instead.
            if (GameManager.instance.localUser.state != (int)GameManager.UserStates.none)
            {
                m_LastScreen = UIManager.instance.CurrentScreen;
            }
            else
            {
                m_LastScreen = UIManager.Screen.Wheel;     // Back to the wheel in case the "last screen" stuff is wrong
            }

            UIManager.instance.CurrentScreen = UIManager.Screen.News;

            m_IsOpened = true;
        }

        public void Close()
        {
            AudioController.Play("sfxBtnClick");
            AudioController.Play("sfxUnfold");

            UIManager.instance.CurrentScreen = m_LastScreen;
            m_Disabling.gameObject.SetActive(false);
            UIManager.instance.animator.SetBool("OpenNews", false);

            m_IsOpened = false;
        }

        public NewItem CreateNewItem(int pos)
        {
            if (m_NewItems == null)
            {
                m_NewItems = new NewItem[c_MaxNumberOfNews];
            }

            // An item is instantiated once per slot, and later calls return the same instance.
            if (m_NewItems[pos] == null)
            {
                NewItem newItem = Instantiate(prefab);
                m_NewItems[pos] = newItem;
            }
            return m_NewItems[pos];
        }

        public void SetItemsActive(bool active)
        {
            // Works through the grid's current children rather than the cached items.
            for (int i = 0; i < grid.transform.childCount; i++)
            {
                grid.transform.GetChild(i).gameObject.SetActive(active);
            }
        }
    }
}
