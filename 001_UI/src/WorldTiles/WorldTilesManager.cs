/*
 * Builds the ground as a row of tiles along z and scrolls that row past the camera. Each world is
 * a block of m_NumTilesInWorld tiles appended to m_WorldTiles: an opening transition, one
 * decorated tile per tile prefab and a closing transition. Slot k of block b therefore sits at
 * index k + b * m_NumTilesInWorld, the arithmetic behind nBlocks and townBlockOffset. A move
 * coroutine sets a stopping index, sets every tile moving and waits until ShouldStopTiles_NCV
 * finds that tile close enough to the camera. Afterwards a Reposition method lays all tiles out
 * again one tile size apart.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using WorldResources;

namespace WorldTiles
{
    public class WorldTilesManager : Core.BaseBehaviour
    {
        private const int c_TownPosition = 0;
        /// <summary>
        /// Handed to every tile as its z movement: negative for the forward moves, positive for the
        /// return trip, which ShouldStopTiles_NCV checks with a shorter distance.
        /// </summary>
        private const int c_MoveVelocity = 40;
        [Header("Prefabs to create town tiles")]
        [SerializeField]
        private GameObject[] m_TilesPrefabs;
        [SerializeField]
        private GameObject m_TransitionPrefab;
        [Header("Prefab to create water between worlds")]
        [SerializeField]
        private GameObject m_WaterTile;

        /// <summary>
        /// All tiles of every world in z order; its indexes are what StopAtIndex and the block
        /// arithmetic refer to. Created in Start, so world creation before Start fails.
        /// </summary>
        private List<WorldTile> m_WorldTiles;
        /// <summary>
        /// Only ever set to 0, so the list's first tile sets the tile size and FirstTilePos.
        /// </summary>
        private int m_FirstTile;
        private int m_LastTile;
        /// <summary>
        /// Spacing used until UpdateFirstAndLastPos replaces it with the first tile's rounded
        /// ground size, so the first world's tiles are laid 10 apart.
        /// </summary>
        private int m_TileZSize = 10;
        private float m_firstTilePos;
        private float m_LastTilePos;
        /// <summary>
        /// List index of the tile whose distance to the camera ends a move; StopAtIndex sets it one
        /// below the index asked for.
        /// </summary>
        private int m_StopingIndex;

        /// <summary>
        /// Tiles per world block; CreateWorldTiles recomputes it as the tile prefab count plus the
        /// two transitions, so 4 prefabs give 6.
        /// </summary>
        private int m_NumTilesInWorld = 6;

        private bool m_IsMoving;
        private bool m_Returning;

        /// <summary>
        /// Whole blocks added to townBlockOffset to reach a target block in the move and swap
        /// arithmetic; MoveBackToFirstTile resets it to 0.
        /// </summary>
        private int nBlocks;
        public List<WorldTile> WorldTiles
        {
            get { return m_WorldTiles; }
        }
        public float FirstTilePos
        {
            get { return m_firstTilePos; }
        }
        public float LastTilePos
        {
            get { return m_LastTilePos; }
        }
        public bool WorldIsMoving
        {
            get { return m_IsMoving; }
        }
        /// <summary>
        /// Always the first town tile
        /// </summary>
        public static int TownPosition
        {
            get { return c_TownPosition; }
        }

        public int NBlocks
        {
            get
            {
                return nBlocks;
            }

            set
            {
                nBlocks = value;
            }
        }

        private int townBlockOffset;

        public int TownBlockOffset
        {
            get
            {
                return townBlockOffset;
            }

            set
            {
                townBlockOffset = value;
            }
        }

        protected override void Start()
        {
            base.Start();
            m_WorldTiles = new List<WorldTile>();
        }

        #region World Generation
        /// <summary>
        /// Generates the amount that a world should have
        /// </summary>
        public void CreateWorld(int townLevel, Transform town)
        {
            // A later world starts one tile after the current last tile and gets the town on its
            // own first tile: with 6 tiles already present, the town goes to index 6. This relies
            // on m_LastTile, which UpdateFirstAndLastPos refreshes at the end of each
            // CreateWorldTiles.
            float worldPosz = 0;
            int townPosition = c_TownPosition;
            if (m_WorldTiles.Count > 0)
            {
                worldPosz = m_WorldTiles[m_LastTile].transform.position.z + m_TileZSize;
                townPosition += m_LastTile + 1;
            }
            CreateWorldTiles(townLevel, worldPosz);
            AddTownToWorld(town, townPosition);
        }

        /// <summary>
        /// For each slot i, the tile in block townBlockOffset takes the place of the matching tile
        /// in block nBlocks + townBlockOffset, which then drops 15 units. With 6 tiles, offset 0
        /// and nBlocks 1, tile 0 moves to tile 6's place and tile 6 goes below it. Both blocks must
        /// exist.
        /// </summary>
        public void UpdateOurTownPosition()
        {
            for (int i = 0; i < m_NumTilesInWorld; ++i)
            {
                m_WorldTiles[i + townBlockOffset * m_NumTilesInWorld].transform.position = m_WorldTiles[i + (nBlocks + townBlockOffset) * m_NumTilesInWorld].transform.position;
                m_WorldTiles[i + (nBlocks + townBlockOffset) * m_NumTilesInWorld].transform.position += new Vector3(0, -15, 0);
            }
        }

        /// <summary>
        /// Creates the tiles of a world
        /// </summary>
        private void CreateWorldTiles(int world, float tileZpos = 0)
        {
            // Recomputed for every world, so the block arithmetic holds only while the prefab
            // count stays the same.
            m_NumTilesInWorld = m_TilesPrefabs.Length + 2;
            m_FirstTile = 0;
            m_WorldTiles.Add(CreateTransitionWorldTile(world, ref tileZpos));
            for (int i = 1; i < m_NumTilesInWorld - 1; i++)
            {
                // Slot i takes decoration i - 1, so the level's TownDecorations needs at least as
                // many entries as there are tile prefabs, or this indexes past its end.
                m_WorldTiles.Add(CreateWorldTile(world, i - 1, ref tileZpos));
            }
            m_WorldTiles.Add(CreateTransitionWorldTile(world, ref tileZpos, true));

            UpdateFirstAndLastPos();
        }
        /// <summary>
        /// Only the opening transition (ending false) gets a water tile, and ending is passed
        /// negated to WorldTile.CreateWorldTile. A world of -1 means the local user's level.
        /// </summary>
        private WorldTile CreateTransitionWorldTile(int world, ref float posZ, bool ending = false)
        {
            // Named with the list index it will get, since it is added after this returns.
            GameObject tileGO = new GameObject("Plane_" + m_WorldTiles.Count);
            tileGO.transform.SetParent(transform);
            WorldTile nWorldTile = tileGO.AddComponent<WorldTile>();
            GameObject tilePrefab = m_TransitionPrefab;
            Texture image = (world == -1) ? GetTownResources(GameManager.instance.localUser.level).TownTileTexure : GetTownResources(world).TownTileTexure;
            nWorldTile.CreateWorldTile(tilePrefab, null, image, !ending);
            if (!ending)
            {
                nWorldTile.AddWaterTile(m_WaterTile);
            }

            // Each tile creator places its tile at posZ and advances the caller's posZ by one tile
            // size, so successive calls lay tiles end to end.
            tileGO.transform.localPosition = new Vector3(0, 0, posZ);
            posZ += m_TileZSize;
            return nWorldTile;
        }

        private WorldTile CreateWaterWorldTile(ref float posZ)
        {
            GameObject tileGO = new GameObject("Plane_" + m_WorldTiles.Count);
            tileGO.transform.SetParent(transform);
            WorldTile nWorldTile = tileGO.AddComponent<WorldTile>();
            nWorldTile.AddWaterTile(m_WaterTile);

            tileGO.transform.localPosition = new Vector3(0, 0, posZ);
            posZ += m_TileZSize;
            return nWorldTile;
        }
        /// <summary>
        /// Creates the tile with all its components
        /// </summary>
        private WorldTile CreateWorldTile(int world, int decorationIndex, ref float posZ)
        {
            GameObject tileGO = new GameObject("Plane_" + m_WorldTiles.Count);
            tileGO.transform.SetParent(transform);
            WorldTile nWorldTile = tileGO.AddComponent<WorldTile>();
            WorldResources.TownResources tRes = (world == -1) ? GetTownResources(GameManager.instance.localUser.level) : GetTownResources(world);
            // The ground prefab is picked at random for every tile, while the decoration follows
            // the slot.
            GameObject tilePrefab = m_TilesPrefabs[Random.Range(0, m_TilesPrefabs.Length)];
            GameObject decorationPrefab = tRes.TownDecorations[decorationIndex];
            Texture image = tRes.TownTileTexure;
            nWorldTile.CreateWorldTile(tilePrefab, decorationPrefab, image, false);

            tileGO.transform.localPosition = new Vector3(0, 0, posZ);
            posZ += m_TileZSize;
            return nWorldTile;
        }

        /// <summary>
        /// Parenting makes the town move with the tile; the local offset is fixed.
        /// </summary>
        private void AddTownToWorld(Transform town, int townPosition = c_TownPosition)
        {
            town.SetParent(m_WorldTiles[townPosition].transform);
            town.localPosition = new Vector3(-3.5f, 0.37f, 2.2f);
        }

        private WorldResources.TownResources GetTownResources(int worldLevel)
        {
            return GameManager.instance.ResourcesManager.GetTownResources(worldLevel);
        }
        #endregion

        #region World Movement
        /// <summary>
        /// With 6 tiles per world, offset 0 and nBlocks 1 request index 7, which gives stop tile 6;
        /// offset 2 requests 7 + 6 = 13, which gives stop tile 12.
        /// </summary>
        public IEnumerator MoveToTownTile()
        {
            if(townBlockOffset != 0)
            {
                StopAtIndex(7 + (townBlockOffset - 1) * m_NumTilesInWorld );
            }
            else
            {
                StopAtIndex(1 + (nBlocks + townBlockOffset) * m_NumTilesInWorld);
            }
            // The wait ends only when ShouldStopTiles_NCV calls StopTiles, the one path that
            // clears m_IsMoving.
            MoveTiles(-c_MoveVelocity);
            while (m_IsMoving)
                yield return new WaitForEndOfFrame();
        }

        /// <summary>
        /// Uses the same stopping index as MoveToTownTile but a positive direction, so the stop
        /// check uses the shorter return distance and skips RepositionAfterMovement; this method
        /// lays the tiles out itself afterwards.
        /// </summary>
        public IEnumerator MoveBackToFirstTile(bool fromUserTown)
        {
           
            if (townBlockOffset != 0)
            {
                StopAtIndex(7 + (townBlockOffset - 1) * m_NumTilesInWorld);
            }
            else
            {
                StopAtIndex(1 + (nBlocks + townBlockOffset) * m_NumTilesInWorld);
            }
            MoveTiles(c_MoveVelocity);
            while (m_IsMoving)
                yield return new WaitForEndOfFrame();

            // Unless coming from the user's town, drops every block after the town block first, so
            // the layout and UpdateFirstAndLastPos only see the remaining tiles.
            if (!fromUserTown)
                DeleteSecondWorldTiles();

           // With no block offset the row restarts at z 0; otherwise it starts at the town
           // manager's oldTownPosition.
           if (townBlockOffset==0)
                RepositionTiles();
            else
                RepositionTilesAfterLevelUp();
            UpdateFirstAndLastPos();

            // Reset last, after nBlocks has served the stop index above.
            nBlocks = 0;
        }

        public IEnumerator MoveToAttackPosition()
        {
            // Offset 0 with 6 tiles requests index 7, so the stop tile is 6.
            StopAtIndex(7 + townBlockOffset * m_NumTilesInWorld);
            MoveTiles(-c_MoveVelocity);
            while (m_IsMoving)
                yield return new WaitForEndOfFrame();
        }

        public IEnumerator MoveToRevengePosition()
        {
            AudioController.Play("sfxTransition01");
            // Both counts shift the target by whole blocks: 6 tiles, nBlocks 1 and offset 0
            // request 13, so the stop tile is 12.
            StopAtIndex(7 + nBlocks * m_NumTilesInWorld + townBlockOffset * m_NumTilesInWorld);
            MoveTiles(-c_MoveVelocity);
            while (m_IsMoving)
                yield return new WaitForEndOfFrame();
        }
        public IEnumerator MoveToTheNewEra()
        {
            AudioController.Play("sfxTransition01");

            // Set before moving because ShouldStopTiles_NCV and RepositionAfterMovement read these
            // flags when the stop is reached.
            GameManager.instance.goingToSteal = false;
            GameManager.instance.goingToAttack = true;
            // With offset 0 and 6 tiles this requests index 1 and stops at tile 0; a lower request
            // wraps to the last tile in StopAtIndex.
            StopAtIndex(7 + (townBlockOffset - 1)* m_NumTilesInWorld);
            MoveTiles(-c_MoveVelocity);
            while (m_IsMoving)
                yield return new WaitForEndOfFrame();
        }

        public IEnumerator MoveToStealPosition()
        {
            StopAtIndex(7 + townBlockOffset * m_NumTilesInWorld);
            MoveTiles(-c_MoveVelocity);
            while (m_IsMoving)
                yield return new WaitForEndOfFrame();
        }

        /// <summary>
        /// Every tile gets the same z movement; the moving flag and direction are kept here so the
        /// stop check knows which distance applies. Zero marks the row as stopped.
        /// </summary>
        private void MoveTiles(int zDirection)
        {
            Vector3 movement = Vector3.zero;
            movement.z = zDirection;

            // move the Chunk
            for (int i = 0; i < m_WorldTiles.Count; i++)
            {
                m_WorldTiles[i].MoveTile(movement);
            }
            m_IsMoving = (zDirection != 0);
            if (zDirection > 0)
                m_Returning = true;
            else
                m_Returning = false;
        }

        private void StopTiles()
        {
            MoveTiles(0);
        }

        /// <summary>
        /// Stores one below the requested index; a request of 0 or less stores the last tile
        /// instead. For example, 7 stores 6 and 0 stores Count - 1.
        /// </summary>
        private void StopAtIndex(int tileIndex)
        {
            int result = tileIndex - 1; //One before of the index we want to stop
            if (result >= 0)
            {
                m_StopingIndex = result;
            }
            else
            {
                m_StopingIndex = m_WorldTiles.Count - 1;
            }

        }
        /// <summary>
        /// Stops the tiles at the specify index in non critial version
        /// </summary>
        public void ShouldStopTiles_NCV()
        {
            // Compares only the z of the stopping tile and of the main camera, so the test is
            // |tileZ - camZ| <= distance. The return trip stops within 3.5, and every forward case
            // uses 5.7.
            float distance;
            float tileZ = m_WorldTiles[m_StopingIndex].transform.position.z;
            float camZ = Camera.main.transform.position.z;
            if (m_Returning)
            {
                distance = 3.5f;
            }
            else if (GameManager.instance.goingToSteal)
            {
                
                distance = 5.7f;
            }
            else if (GameManager.instance.goingToAttack)
            {
                distance = 5.7f;
            }
            else
            {
                distance = 5.7f;
            }
            if (Vector3.Distance(new Vector3(0, 0, tileZ), new Vector3(0, 0, camZ)) <= distance)
            {
                StopTiles();
                // A forward move ends by snapping every tile to a layout built from the stop
                // index; for the return trip, MoveBackToFirstTile does the layout.
                if (!m_Returning)
                    RepositionAfterMovement();
            }
        }

        /// <summary>
        /// Destroys and removes everything from block townBlockOffset + 1 onward: with 6 tiles per
        /// world, offset 0 and 12 tiles, indexes 6 to 11 go, a range of 12 - 6 = 6.
        /// </summary>
        public void DeleteSecondWorldTiles()
        {
            int firstPosition = m_NumTilesInWorld + townBlockOffset * m_NumTilesInWorld;
            int lastTile = m_WorldTiles.Count;
            for (int i = firstPosition; i < lastTile; i++)
            {
                WorldTile tile = m_WorldTiles[i];
                Destroy(tile.gameObject);
            }
            m_WorldTiles.RemoveRange(firstPosition, lastTile - (m_NumTilesInWorld * (townBlockOffset + 1)));
        }

        /// <summary>
        /// Needs at least one tile, since it reads the first and last entries. FirstTilePos lies
        /// one tile size before the first tile, and LastTilePos at the last tile.
        /// </summary>
        public void UpdateFirstAndLastPos()
        {
            m_LastTile = m_WorldTiles.Count - 1;
            m_TileZSize = Mathf.RoundToInt(m_WorldTiles[m_FirstTile].GroundTileSize);
            m_firstTilePos = m_WorldTiles[m_FirstTile].transform.position.z - m_TileZSize;
            m_LastTilePos = m_WorldTiles[m_LastTile].transform.position.z;
            Debug.Log("[UpdateFirstAndLastPos] : " + m_WorldTiles.Count);
        }

        /// <summary>
        /// Stealing puts the first tile at -((stop - 2) * 10) - 2 and attacking at -(stop * 10);
        /// attacking wins when both flags are set because it is assigned second, and with neither
        /// flag the row starts at 0. Example: attacking with stop tile 6 puts tile 0 at -60, so
        /// tile 6 lands at 0 when the tile size is 10.
        /// </summary>
        private void RepositionAfterMovement()
        {
            Vector3 worldPosition = Vector3.zero;
            if (GameManager.instance.goingToSteal)
            {
                worldPosition = Vector3.zero - new Vector3(0, 0, (m_StopingIndex -2) * 10) - new Vector3(0,0,2);
            }
            if (GameManager.instance.goingToAttack)
            {
                worldPosition = Vector3.zero - new Vector3(0, 0, (m_StopingIndex) * 10);
            }
            for (int i = 0; i < m_WorldTiles.Count; i++)
            {
                m_WorldTiles[i].transform.localPosition = worldPosition;
                worldPosition.z += m_TileZSize;
            }
        }

        /// <summary>
        /// Same layout, with the first tile fixed at z -140.
        /// </summary>
        public void RepositionWorldForTutorial()
        {
            Vector3 worldPosition = Vector3.zero;
            worldPosition = Vector3.zero - new Vector3(0, 0, 14 * 10);
            for (int i = 0; i < m_WorldTiles.Count; i++)
            {
                m_WorldTiles[i].transform.localPosition = worldPosition;
                worldPosition.z += m_TileZSize;
            }
        }

        /// <summary>
        /// Waits one second of scaled time, then runs the camera's BackToWheelV2 coroutine to its
        /// end.
        /// </summary>
        public IEnumerator InitialTravellingOnBoarding()
        {
            yield return new WaitForSeconds(1f);

            yield return StartCoroutine(CameraController.instance.BackToWheelV2(false));
        }
        /// <summary>
        /// In case the first tile is in a strange position, it allows us to move the world
        /// </summary>
        private void RepositionTiles()
        {
            Vector3 worldPosition = Vector3.zero;
            for (int i = 0; i < m_WorldTiles.Count; i++)
            {
                m_WorldTiles[i].transform.localPosition = worldPosition;
                worldPosition.z += m_TileZSize;
            }
        }

        /// <summary>
        /// Lays the row out from oldTownPosition instead of 0, keeping that position's x and y as
        /// well.
        /// </summary>
        private void RepositionTilesAfterLevelUp()
        {
            Vector3 worldPosition = Town.TownManager.instance.oldTownPosition;
            for (int i = 0; i < m_WorldTiles.Count; i++)
            {
                m_WorldTiles[i].transform.localPosition = worldPosition;
                worldPosition.z += m_TileZSize;
            }
        }
        #endregion
        #region MemoryNeeds
        /// <summary>
        /// Destroys every tile and empties the list, so the next CreateWorld starts a fresh first
        /// world at z 0 with the town on tile 0.
        /// </summary>
        public void ResetWorldTiles()
        {
            for (int i = 0; i < m_WorldTiles.Count; i++)
            {
                Destroy(m_WorldTiles[i].gameObject);
            }
            m_WorldTiles.Clear();
        }
        #endregion
    }
}
