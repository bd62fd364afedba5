/*
 * Two plain holders for a level's wheel art: WheelResources pairs the 3D wheel texture with a
 * WheelUIResources, which holds four sprites for the wheel's UI frames. Both are filled once
 * through their constructors and only read afterwards.
 */
using UnityEngine;
using WorldResources;
using Core;

namespace WorldResources
{
    public class WheelResources
    {
        private Texture m_WheelTexture;
        private WheelUIResources m_WheelUIResources;

        public WheelResources(Texture wheelTexture, WheelUIResources uiResources)
        {
            m_WheelTexture = wheelTexture;
            m_WheelUIResources = uiResources;
        }

        public Texture WheelTexture
        {
            get { return m_WheelTexture; }
        }

        public WheelUIResources WheelUIResources
        {
            get { return m_WheelUIResources; }
        }
    }

    /// <summary>
    /// Built by ResourcesManager from four frame files in a level's wheel folder; any of the
    /// sprites can be null if its file is missing.
    /// </summary>
    public class WheelUIResources
    {
        private Sprite m_FatCatFrameSprite;
        private Sprite m_MiddleFrameSprite;
        private Sprite m_SpinnerFrameSprite;
        private Sprite m_ArrowSprite;

        public WheelUIResources(Sprite fatCatSrpite, 
                                Sprite middleSprite, 
                                Sprite spinnerSprite, 
                                Sprite arrowSprite)
        {
            m_FatCatFrameSprite = fatCatSrpite;
            m_MiddleFrameSprite = middleSprite;
            m_SpinnerFrameSprite = spinnerSprite;
            m_ArrowSprite = arrowSprite;
        }
        public Sprite FatCatFrameSprite
        {
            get { return m_FatCatFrameSprite; }
        }
        public Sprite MiddleFrameSprite
        {
            get { return m_MiddleFrameSprite; }
        }
        public Sprite SpinnerFrameSprite
        {
            get { return m_SpinnerFrameSprite; }
        }
        /// <summary>
        /// One sprite serves both arrows: WheelResourcesManager assigns it to the left and to the
        /// right arrow image.
        /// </summary>
        public Sprite ArrowSprite
        {
            get { return m_ArrowSprite; }
        }
    }
}
