/*
 * Shows the Google Play or Game Center button for the running platform and switches its on and off
 * visuals by whether game services are authenticated.
 */
using UnityEngine;
using Core;

namespace UI {
	public class GameServicesPanel : MonoBehaviour {
		#region Editor 
		[Header("Game services button")]

		[SerializeField]
		private GameObject m_GoogleCenterParent;

		[SerializeField]
		private GameObject m_GoogleCenterOff;

		[SerializeField]
		private GameObject m_GoogleCenterOn;

		[SerializeField]
		private GameObject m_GameCenterParent;

		[SerializeField]
		private GameObject m_GameCenterOff;

		[SerializeField]
		private GameObject m_GameCenterOn;
		#endregion	
		
		public void Refresh() {
			RefreshGameServicesButtons();
		}

		private void RefreshGameServicesButtons() {
			m_GoogleCenterParent.SetActive(Application.platform == RuntimePlatform.Android);
			m_GameCenterParent.SetActive(Application.platform == RuntimePlatform.IPhonePlayer);
			// The on/off pairs for both services follow the same flag. The pair for the other
			// platform is hidden by its inactive parent.
			if(GameServicesManager.instance.IsGSAuthenticated()) {
				m_GoogleCenterOn.SetActive(true);
				m_GoogleCenterOff.SetActive(false);
				m_GameCenterOn.SetActive(true);
				m_GameCenterOff.SetActive(false);
			}
			else {
				m_GoogleCenterOn.SetActive(false);
				m_GoogleCenterOff.SetActive(true);
				m_GameCenterOn.SetActive(false);
				m_GameCenterOff.SetActive(true);
			}
		}

		public void GameServicesClicked() {
			// The success flag is ignored, because the refresh reads the authentication state
			// again.
			GameServicesManager.instance.Authenticate((success) => {
				RefreshGameServicesButtons();
			});
		}

		public void AchievementsClicked() {
			GameServicesManager.instance.ShowAchievements(() => {
				RefreshGameServicesButtons();
			});
		}

		public void LeaderboardsClicked() {
			GameServicesManager.instance.ShowLeaderboards(() => {
				RefreshGameServicesButtons();
			});
		}
	}
}
