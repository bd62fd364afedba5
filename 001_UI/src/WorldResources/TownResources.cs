/*
 * Holds one town level's art: item sprites, terrain, platform and decal textures, and decoration
 * prefabs. The constructor fills it once, and the getters only read it afterwards.
 */
using UnityEngine;

namespace WorldResources
{
    public class TownResources
    {
        private Sprite[] m_TownItemSprites;
        private Texture m_TownTileTexure;
        private Texture m_TownPlatformTexure;
		private Texture m_TownPlatformDecal;
        //Decorators uses 3d prefabs
		private GameObject[] m_TownDecorations;

        /// <summary>
        /// Arguments are stored as given, with no null or length checks; WorldTilesManager indexes
        /// TownDecorations by tile slot, so that array needs one entry per tile prefab.
        /// </summary>
        public TownResources(Sprite[] townItems, Texture townTile, Texture townPlatform,Texture townDecal, GameObject[] townDecorations)
        {
            m_TownItemSprites = townItems;
			m_TownTileTexure = townTile;
            m_TownPlatformTexure = townPlatform;
            m_TownDecorations = townDecorations;
			m_TownPlatformDecal = townDecal;
        }

        public Sprite[] TownItemSprites
        {
            get { return m_TownItemSprites; }
        }
        public Texture TownTileTexure
        {
            get { return m_TownTileTexure; }
        }

        public Texture TownPlatformTexure
        {
            get { return m_TownPlatformTexure; }
        }

        public Texture TownPlatformDecal
        {
            get { return m_TownPlatformDecal; }
        }
        public GameObject[] TownDecorations
        {
            get { return m_TownDecorations; }
        }
    }
}
