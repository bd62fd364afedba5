/*
 * A movable piece of the scrolling world. Builder methods instantiate ground, decoration, limit,
 * transition and water prefabs as children of the tile, and MoveTile sets a velocity that Update
 * applies every frame. A direction with no z part also snaps the tile's z position to the nearest
 * whole unit.
 */
using UnityEngine;
using Core;

namespace WorldTiles
{
    /// <summary>
    /// World tile.
    /// </summary>
    public class WorldTile : BaseBehaviour
    {
        #region Private Declarations
        private const float c_GroudTileSize = 10.0f;
        private Vector3 m_Direction = Vector3.zero;
        #endregion
        #region Public Methods

        public float GroundTileSize
        {
            get 
            { 
                return c_GroudTileSize;
            }
        }

        public void CreateWorldTile(GameObject ground, GameObject decoration, Texture townTileTexture, bool rotate = false)
        {
            if(ground != null)
            {
                GameObject go;
                go = Instantiate(ground);
                go.transform.SetParent(transform);
                // The position setter works in world space, so the copy sits at the world origin
                // whatever the tile's own position.
                go.transform.position = Vector3.zero;
                if (rotate == true) // should rotate
                {
                    // The optional 180 degree turn about y makes the same ground piece face the
                    // opposite way.
                    go.transform.rotation = Quaternion.Euler(0.0f, 180.0f, 0.0f);
                }

                if (townTileTexture != null)
                {
                    // Renderer.material gives this copy its own material instance, so the texture
                    // swap affects only this ground piece; the renderer must be on the prefab's
                    // root.
                    go.GetComponent<Renderer>().material.mainTexture = townTileTexture;
                }
            }
            
            if(decoration != null)
            {
                GameObject go;
                go = Instantiate(decoration);
                go.transform.SetParent(transform);
                go.transform.position = Vector3.zero;
            }
        }

        public void AddTileLimit(GameObject decoration, int side)
        {
            // Side 0 places the limit at x 16; any other side places it at a random x between -26
            // and -15.
            if(side == 0)
            {
                GameObject go;
                if(decoration != null)
                {
                    go = Instantiate(decoration);
                    go.transform.SetParent(transform);
                    go.transform.position = new Vector3(16.0f, 0, 0.0f);

                }
            }
            else
            {
                GameObject go;
                if(decoration != null)
                {
                    go = Instantiate(decoration);
                    go.transform.SetParent(transform);
                    go.transform.position = new Vector3(Random.Range(-26.0f, -15.0f), 0, 0.0f);

                }
            }
        }

        private float TileSize(GameObject ground)
        {
            BoxCollider box = ground.GetComponent<BoxCollider>();
            // Twice the collider's z size, e.g. a box 5 deep gives 10.
            return box.size.z * 2.0f;
        }

        public void MoveTile(Vector3 direction)
        {
           
           m_Direction = direction;

            if (Mathf.Approximately(m_Direction.z, 0))
            {
                var position = transform.position;
                position.z = Mathf.Round(position.z);
                transform.position = position;
            }
            else
            {

            }
        }

        public void AddTransitionTile(GameObject transitionPrefab)
        {
            GameObject go;
            go = Instantiate(transitionPrefab);
            go.transform.SetParent(transform);
            go.transform.position = Vector3.zero;
        }

        public void AddWaterTile(GameObject waterTilePrefab)
        {
            GameObject go;
            go = Instantiate(waterTilePrefab);
            go.transform.SetParent(transform);
            go.transform.position = new Vector3(0, -0.9f, 0);
        }

        void Update ()
        {
            // Translate works in the tile's local axes by default, so the direction is in units
            // per second along those axes.
            transform.Translate(m_Direction * Time.deltaTime);
        }
        #endregion
    }
}
