/*
 * Puts the error message in this screen's text and activates it; a coroutine deactivates the
 * object after 1.5 seconds, and each call starts its own timer.
 */
using Core;
using Manager;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Messages;

namespace UI
{
    [System.Obsolete("Not used anymore, it was for showing a error message")]
    public class TmpErrorScreen : BaseBehaviour
    {
        [SerializeField]
        private Text m_ErrorText;

        public void ShowError(string errorText)
        {
            m_ErrorText.text = errorText;
            gameObject.SetActive(true);
            StartCoroutine(HideResult());
        }

        private IEnumerator HideResult()
        {
            yield return new WaitForSeconds(1.5f);
            gameObject.SetActive(false);
        }
    }
}
