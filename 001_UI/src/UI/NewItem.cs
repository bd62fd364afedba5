/*
 * Fills one news entry with a user's name, an event icon and legend, a time-ago label, and an
 * avatar that is fetched asynchronously.
 */
using Core;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Utils;

namespace UI
{
	public class NewItem : MonoBehaviour
	{
		[SerializeField]
		Image m_Picture;
		[SerializeField]
		Text m_UserName;
		[SerializeField]
		Text m_Leyend;
		[SerializeField]
		TextMeshProUGUI m_Time;
		[SerializeField]
		Image m_Icon;

		long m_Timestamp;

		public void Set(int iconType, string name, long time, int result, string socialId, int avatar)
		{
			m_UserName.text = name;

			// Types 4, 5 and 6 are remapped to 2, 3 and 1 before both lookups, so GetLegend
			// receives the remapped value; e.g. 5 shows the icon and text of 3.
			if (iconType == 4)
			{
				iconType = 2;
			}

			if (iconType == 5)
			{
				iconType = 3;
			}

			if (iconType == 6)
			{
				iconType = 1;
			}

			// The clamp keeps the icon index within 0–3: -1 uses icon 0 and 7 uses icon 3, while
			// GetLegend returns an empty string for either.
			m_Icon.sprite = NewsManager.instance.icons[Mathf.Clamp(iconType, 0, 3)];
			m_Leyend.text = GetLegend(iconType);

			m_Timestamp = time;
			UpdateTime();

			new Messages.User { socialId = socialId, avatar = avatar}.GetAvatar((success, av) =>
			{
				m_Picture.sprite = av;
            });

		}

		string GetLegend(int type)
		{
			switch (type)
			{
				case 0:
					return Language.Get("LOG_STEAL");
				case 1:
					return Language.Get("LOG_ATTACK_TRY");
				case 2:
					return Language.Get("LOG_ATTACK_DAMAGE");
				case 3:
					return Language.Get("LOG_ATTACK_DESTROY");
				case 4:
					return Language.Get("LOG_REVENGE_DAMAGE");
				case 5:
					return Language.Get("LOG_REVENGE_DESTROY");
				case 6:
					return Language.Get("LOG_REVENGE_TRY");
				default:
					return string.Empty;
			}
		}

		void UpdateTime()
		{
			// The difference is read as milliseconds, so 90,000 gives a 1.5-minute span; the label
			// is computed only when Set runs, so it does not advance on its own.
			TimeSpan time = TimeSpan.FromMilliseconds(TimeHelper.SyncedTime() - m_Timestamp);
			m_Time.text = string.Format(Language.Get("LOG_TIME_AGO"), TimeHelper.FormatTimeSpan(time));
		}
	}
}
