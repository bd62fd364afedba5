/*
 * Loads a level's wheel and town art from Unity Resources folders and keeps the town art cached
 * per level. LoadCurrentUserResources builds the wheel art, raises OnWheelResourcesLoadEnded so
 * listeners can read WheelResources, then runs the town loading coroutine and finally sets
 * IsReady. Town art is built by CreateTownResources and stored in a dictionary keyed by level,
 * which either that coroutine or the synchronous GetTownResources can fill. The per-level getters
 * all go through GetTownResources and so load on demand.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Core;

namespace WorldResources
{
    /// <summary>
    /// Resources manager.
    /// Loads and caches the wheel and town resources of each level.
    /// </summary>
    public class ResourcesManager : MonoBehaviour
    {
        /// <summary>
        /// Static, so subscribers need no reference to the manager; listeners read the new art
        /// through the WheelResources property.
        /// </summary>
        public static event Action OnWheelResourcesLoadEnded;

        private WheelResources m_WheelResources;
        /// <summary>
        /// Town art per level; an entry, once added, is never replaced or removed here. Created in
        /// Start, so calls made before Start hit a null dictionary.
        /// </summary>
        private Dictionary<int, TownResources> m_TownResources;
        private bool m_IsReady;

        public WheelResources WheelResources
        {
            get { return m_WheelResources; }
        }
        public bool IsReady
        {
            get { return m_IsReady; }
        }

        private void Start()
        {
            m_IsReady = false;
            m_TownResources = new Dictionary<int, TownResources>();
            GameManager.instance.ResourcesManager = this;
        }

        public IEnumerator LoadCurrentUserResources(int townLevel)
        {
            // Wheel art loads synchronously; IsReady turns true one frame after the town art.
            GetWheelResources(townLevel);

            yield return StartCoroutine(LoadTownResources(townLevel));

            yield return null;
            m_IsReady = true;
        }

        #region Wheel Resources
        /// <summary>
        /// Paths come from the level padded to two digits: level 3 gives the folder town03/wheel/
        /// and file names such as w03_fatcat_frame. Resources.Load returns null for a missing
        /// asset, and that null is stored as is. The 3D texture uses the same file name in every
        /// level's folder.
        /// </summary>
        private void GetWheelResources(int townLevel)
        {
            string townPathSufix = "town" + townLevel.ToString("00");
            string imgSufix = "w" + townLevel.ToString("00") + "_";
            string wheelPath = townPathSufix + "/wheel/";
            //Front
            Sprite fatCatSprite = Resources.Load<Sprite>(wheelPath + imgSufix + "fatcat_frame");
            Sprite middleSprite = Resources.Load<Sprite>(wheelPath + imgSufix + "midle_frame");
            Sprite spinnerSprite = Resources.Load<Sprite>(wheelPath + imgSufix + "spins_frame");
            Sprite arrowSprite = Resources.Load<Sprite>(wheelPath + imgSufix + "arrow_frame");

            WheelUIResources wUIRes = new WheelUIResources(
                fatCatSprite,
                middleSprite,
                spinnerSprite,
                arrowSprite
                );
			//Resources 3D
			Texture wheelSkin = Resources.Load<Texture>(wheelPath + "3dwheel01_difuse"); // 3D branch

			m_WheelResources = new WheelResources(
				wheelSkin,
                wUIRes);

            // Raised only after m_WheelResources is assigned, so handlers see this level's art.
            if (OnWheelResourcesLoadEnded != null)
                OnWheelResourcesLoadEnded();
        }
        #endregion

        #region Town Resources
        /// <summary>
        /// Dictionary.Add throws if the level is already cached, so this may only run for a level
        /// not yet loaded.
        /// </summary>
        private void GetCurrentTownResources(int townLevel)
        {
            TownResources tRes = CreateTownResources(townLevel);
            m_TownResources.Add(townLevel, tRes);
        }
        /// <summary>
        /// Builds, without caching, everything for one level: level 1 reads every sprite under
        /// town01/townItems, three textures under town01/townTextures, and every prefab under
        /// town01/townDecorations.
        /// </summary>
        private TownResources CreateTownResources(int townLevel)
        {
            string townPathSufix = "town" + townLevel.ToString("00") + "/";
            Sprite[] itemsSprites = Resources.LoadAll<Sprite>(townPathSufix + "townItems");
			//Resources 3D
			Texture tileTexture = Resources.Load<Texture>(townPathSufix + "townTextures/town_terrain");
			Texture platformTexture = Resources.Load<Texture>(townPathSufix + "townTextures/town_platform");

			Texture decalTexture = Resources.Load<Texture>(townPathSufix + "townTextures/town_decal");

			GameObject[] decoratorsPrefabs = Resources.LoadAll<GameObject>(townPathSufix + "townDecorations");

			return new TownResources(itemsSprites, tileTexture, platformTexture, decalTexture, decoratorsPrefabs);
        }
        public IEnumerator LoadTownResources(int townLevel)
        {
            TownResources townRes = null;
            if (!m_TownResources.TryGetValue(townLevel, out townRes))
            {
                Debug.Log("->Loading town res level=" + townLevel);
                float startTime = Time.realtimeSinceStartup;
                townRes = CreateTownResources(townLevel);
                // The entry is stored only after a frame. If GetTownResources runs for the same
                // level in that frame, it caches its own entry first, and that one is kept.
                yield return null;
                if (!m_TownResources.ContainsKey(townLevel))
                    m_TownResources.Add(townLevel, townRes);
                float elapsedTime = Time.realtimeSinceStartup - startTime;
                Debug.Log("->End loading AB in " + elapsedTime + " seconds");
            }
        }

        /// <summary>
        /// Returns the cached entry, or builds and caches it within the same call, so the result is
        /// never null; fields inside it can still be null if assets are missing.
        /// </summary>
        public TownResources GetTownResources(int townLevel)
        {
            TownResources tRes = null;
            if (!m_TownResources.TryGetValue(townLevel, out tRes))
            {
                Debug.Log("->Creating town res level=" + townLevel);
                tRes = CreateTownResources(townLevel);
                m_TownResources.Add(townLevel, tRes);
            }
            return tRes;
        }

        /// <summary>
        /// Linear search by exact, case-sensitive name; the first match wins, and null means there
        /// is no sprite of that name. The level's art is loaded first if needed.
        /// </summary>
        public Sprite GetTownItemSprite(int townLevel, string spriteName)
        {
            Sprite[] itemSps = GetTownResources(townLevel).TownItemSprites;
            for (int i = 0; i < itemSps.Length; i++)
            {
                if (itemSps[i].name.Equals(spriteName))
                {
                    return itemSps[i];
                }
            }
            return null;
        }

		public Texture GetTownPlatformTexure(int townLevel)
        {
			return GetTownResources(townLevel).TownPlatformTexure;
		}

		public Texture GetTownPlatformDecalTexture(int townLevel)
        {
			return GetTownResources(townLevel).TownPlatformDecal;
		}

        /// <summary>
        /// True only once an entry is stored; for LoadTownResources that is one frame after its
        /// assets were loaded.
        /// </summary>
        public bool IsTownResourcesLoaded(int townLevel)
        {
            return m_TownResources.ContainsKey(townLevel);
        }
        #endregion
    }
}
