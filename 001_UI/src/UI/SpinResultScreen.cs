/*
 * Shows a spin result, either a number converted by SpinnerResult or ready text, then deactivates
 * itself after 1.5 seconds.
 */
using Core;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Spinner;
using Messages;

namespace UI
{
    [System.Obsolete("Not used anymore, it was for showing a temp message with the spin result")]
    public class SpinResultScreen : BaseBehaviour
    {
        [SerializeField]
        private Text m_ResultText;

        public void SpinResultReceived(int result)
        {
            m_ResultText.text = SpinnerResult.ResultAsString(result);
            gameObject.SetActive(true);
            // Stopping earlier coroutines means a new result restarts the full 1.5-second timer
            // instead of being hidden by an older one.
            StopAllCoroutines();
            StartCoroutine(HideResult());
        }

        public void SpinResultReceived(string text)
        {
            m_ResultText.text = text;
            gameObject.SetActive(true);
            StopAllCoroutines();
            StartCoroutine(HideResult());
        }

        private IEnumerator HideResult()
        {
            yield return new WaitForSeconds(1.5f);
            gameObject.SetActive(false);
        }
    }
}
