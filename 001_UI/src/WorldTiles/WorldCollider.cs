/*
 * Each frame, while the assigned WorldTilesManager reports that the world is moving, asks it to
 * run ShouldStopTiles_NCV; with no manager assigned it does nothing.
 */
using UnityEngine;

using Utils;
using Core;

namespace WorldTiles
{
    /// <summary>
    /// World collider.
    /// </summary>
    public class WorldCollider : BaseBehaviour
    {
        #region Serialize

        [SerializeField]
        private WorldTilesManager m_TilesManager;

        #endregion
        #region Private Methods
        private void Update()
        {
            if (m_TilesManager != null && m_TilesManager.WorldIsMoving)
            {
                m_TilesManager.ShouldStopTiles_NCV();
            }
        }



        #endregion
    }
}
