/*
 * Serializable bundle of prefab references for one kind of world tile: arrays of ground,
 * decoration and limit prefabs and a single transition prefab, set in the inspector and exposed
 * through read-only properties.
 */
using System;
using UnityEngine;
namespace WorldTiles
{
    /// <summary>
    /// World tile prefab.
    /// </summary>
    [Serializable]
    public class WorldTilePrefab
    {
        #region Serialized Fields
        [SerializeField]
        private GameObject[] m_GroudPrefab;

        [SerializeField]
        private GameObject m_TransitionPrefab;

        [SerializeField]
        private GameObject[] m_DecorationsPrefab;

        [SerializeField]
        private GameObject[] m_LimitsPrefab;
        #endregion
        #region Public Properties
        /// <summary>
        /// The getters hand out the stored arrays themselves, so callers that change elements
        /// change this set.
        /// </summary>
        public GameObject[] GroundPrefab
        {
            get 
            {
                return m_GroudPrefab; 
            }
        }
        public GameObject TransitionPrefab
        {
            get 
            {
                return m_TransitionPrefab; 
            }
        }
        public GameObject[] DecorationsPrefab
        {
            get 
            {
                return m_DecorationsPrefab; 
            }
        }
        public GameObject[] LimitsPrefab
        {
            get 
            {
                return m_LimitsPrefab; 
            }
        }
        #endregion
    }
}
