/*
 * Steps an Image's fill amount by 0.05 per call: up when filling left to right, down otherwise.
 * Reset sets the matching starting value, 0 or 1. The Image is read from the same GameObject in
 * Start.
 */
using UnityEngine;
using Core;
using UnityEngine.UI;
using System.Collections;

namespace UI
{
    public class ProgressBarController : BaseBehaviour
    {
        [SerializeField]
        private bool m_UseImage;
        [SerializeField]
        private bool m_LeftToRight = true;

        private const float m_ProgressStep = 0.05f;

        private Image m_ProgressImage;

        protected override void Start()
        {
            base.Start();
            m_ProgressImage = GetComponent<Image>();
        }

        public void UpdateProgress()
        {
            if (m_LeftToRight)
                m_ProgressImage.fillAmount += m_ProgressStep;
            else
                m_ProgressImage.fillAmount -= m_ProgressStep;
        }

        public void ResetProgress()
        {
            if (m_LeftToRight)
                m_ProgressImage.fillAmount = 0.0f;
            else
                m_ProgressImage.fillAmount = 1.0f;
        }

        private IEnumerator Progress()
        {
            // Steps once every half second while the fill is above 0.01.
            while (m_ProgressImage.fillAmount > 0.01f)
            {
                UpdateProgress();

                yield return new WaitForSeconds(0.5f);
            }
        }
    }
}
