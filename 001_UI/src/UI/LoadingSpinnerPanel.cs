using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
	public class LoadingSpinnerPanel : MonoBehaviour
	{
		[SerializeField]
		Image m_SpinnerImage;

		bool m_IsSpinning;
		IEnumerator m_SpinRoutine;

		public void SetActive(bool active)
		{
			gameObject.SetActive(active);
			m_IsSpinning = active;

			// One coroutine instance is kept and resumed, so rotation goes on from where it paused
			// instead of starting twice; a running one is stopped before it is started again.
			if (m_SpinRoutine == null)
			{
				m_SpinRoutine = StartSpinning();
			}
			if (active)
			{
				StopCoroutine(m_SpinRoutine);
				StartCoroutine(m_SpinRoutine);
			}
			else
			{
				StopCoroutine(m_SpinRoutine);
			}
		}

		[ContextMenu("Start Spinning")]
		void Spinn()
		{
			SetActive(!gameObject.activeSelf);
		}

		IEnumerator StartSpinning()
		{
			// Setting m_IsSpinning false ends the loop; after that the stored routine is spent and
			// later starts add nothing.
			while (m_IsSpinning)
			{
				// Turns 7 degrees clockwise per frame, about 420 degrees a second at 60 fps.
				m_SpinnerImage.transform.Rotate(Vector3.back, 7f);
				yield return new WaitForEndOfFrame();
			}
		}
	}
}
