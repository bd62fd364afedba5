/*
 * Wraps a progress bar and its caption; UpdateProgress advances the bar and replaces the caption
 * only when given non-empty text.
 */
using UnityEngine;
using Core;
using Town;

namespace UI
{
	public class LoadingScreen : BaseBehaviour
	{
		[SerializeField]
		ProgressBarController m_ProgressBar;
		[SerializeField]
		UnityEngine.UI.Text m_ProgressText;

		public void UpdateProgress(string progressText = "")
		{
			m_ProgressBar.UpdateProgress();

			if (progressText.Length > 0) m_ProgressText.text = progressText;
		}

		public void ResetProgress()
		{
			m_ProgressBar.ResetProgress();
		}

		public void SetProgressActive(bool active)
		{
			gameObject.SetActive(active);
		}
	}
}
