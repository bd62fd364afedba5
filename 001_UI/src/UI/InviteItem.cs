/*
 * Represents one selectable friend entry in the invite grid. Create sets its label and reward text
 * and stores the friend data, and a click toggles the selection image and passes the new state to
 * the callback given to Create. The image's active state is the only selection state, so setting
 * IsSelected changes it without calling the callback.
 */
using Core;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Utils;
using Network;
using System;

namespace UI
{
    public class InviteItem : BaseBehaviour
    {
        [SerializeField]
        private Button m_SelectButton;
        [SerializeField]
        private GameObject m_SelectImage;
        [SerializeField]
        private Text m_FriendNameText;
        [SerializeField]
        TextMeshProUGUI m_SpinRewardAmountText;


        private Action<bool> m_SelectedCallback;
        private string m_FriendInviteId;
        private string m_FriendPicUrl;
        private string m_FriendName;

        public string FriendInviteId { get { return m_FriendInviteId; } }

        public bool IsSelected
        {
            set
            {
                m_SelectImage.SetActive(value);
            }
            get
            {
                return m_SelectImage.activeSelf;
            }
        }

        public string FriendPicUrl
        {
            get { return m_FriendPicUrl; }
        }
        public string FriendName
        {
            get { return m_FriendName; }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            // Paired with RemoveAllListeners in OnDisable, so re-enabling the item does not
            // register the click handler twice.
            m_SelectButton.onClick.AddListener(ItemClicked);
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            m_SelectButton.onClick.RemoveAllListeners();
        }

        public void Create(string name, string id, string picUrl, Action<bool> selectedCallback)
        {
            // Names longer than 16 characters are cut to 13 plus "...", so a 20-character name
            // shows as 16 characters while the full name is still stored; a null name throws here.
            if (name.Length > 16)
            {
                m_FriendNameText.text = name.Substring(0, 13) + "...";
            }
            else
            {
                m_FriendNameText.text = name;
            }
            m_FriendInviteId = id;
            m_FriendName = name;
            m_FriendPicUrl = picUrl;
            m_SelectedCallback = selectedCallback;
            m_SpinRewardAmountText.text = "+" + Constants.InviteAwardAmount;
        }

        private void ItemClicked()
        {
            m_SelectImage.SetActive(!m_SelectImage.activeSelf);
            if (m_SelectedCallback != null)
            {
                m_SelectedCallback(m_SelectImage.activeSelf);
            }
        }



    }
}
