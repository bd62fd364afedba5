/*
 * Applies wheel art to the scene: while enabled it listens to
 * ResourcesManager.OnWheelResourcesLoadEnded and, on each event, copies the texture and sprites
 * held by GameManager's ResourcesManager onto the serialized renderer and images.
 */
using UnityEngine;
using WorldResources;
using UnityEngine.UI;

namespace WorldResources {
    public class WheelResourcesManager : MonoBehaviour
    {
        [SerializeField]
        private Renderer m_WheelRenderer;
        [SerializeField]
        private Image m_FatCatFrame;
        [SerializeField]
        private Image m_MiddleFrame;
        [SerializeField]
        private Image m_SpinnerFrame;
        [SerializeField]
        private Image m_ArrowLeft;
        [SerializeField]
        private Image m_ArrowRight;

        /// <summary>
        /// Every serialized reference must be assigned in the inspector, or the first null one
        /// throws and the remaining images are not set.
        /// </summary>
        private void SetWheelResources(WheelResources wheelResources)
        {
            m_WheelRenderer.material.mainTexture = wheelResources.WheelTexture;
            m_FatCatFrame.sprite = wheelResources.WheelUIResources.FatCatFrameSprite;
            m_MiddleFrame.sprite = wheelResources.WheelUIResources.MiddleFrameSprite;
            m_SpinnerFrame.sprite = wheelResources.WheelUIResources.SpinnerFrameSprite;
            m_ArrowLeft.sprite = wheelResources.WheelUIResources.ArrowSprite;
            m_ArrowRight.sprite = wheelResources.WheelUIResources.ArrowSprite;
        }

        private void OnEnable()
        {
            // Pairing this with the removal in OnDisable keeps the static event from calling this
            // object while it is disabled; art loaded before it was enabled is not applied.
            ResourcesManager.OnWheelResourcesLoadEnded += ResourcesLoadEnded;
        }
        private void OnDisable()
        {
            ResourcesManager.OnWheelResourcesLoadEnded -= ResourcesLoadEnded;
        }
        private void ResourcesLoadEnded()
        {
            SetWheelResources(GameManager.instance.ResourcesManager.WheelResources);
        }
    }

}
