/*
 * Builds and drives one town island. CreateTown, CreateFakeTown or UpdateTownItemsToLastLevel set
 * each of the five TownItem slots for an island level, and the first two also set the platform
 * textures. Attack and steal views add hover markers, the avatar, name, treasure and effects.
 * SetPricesForTown fills a per-type price table that PriceForItem, CanUpgradeItem and
 * AvailableItemsToUpgrade read against the local user's inventory and coins. Item levels use one
 * scheme: 0 unbuilt, 1 to 5 built, negative damaged, and 100 or -100 destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using Core;
using Prime31.ZestKit;
using UnityEngine;
using Messages;
using UI;
using Network;
using TMPro;

namespace Town {
    public class Town : BaseBehaviour {

        public static int ItemsInTown
        {
            get { return c_ItemsInTown; }
        }

        public static int LevelsPerItem
        {
            get { return c_LevelsPerItem; }
        }

        /// <summary>
        /// Also the count every item loop uses, so m_townItems needs at least five entries, indexed
        /// by item type.
        /// </summary>
        public const int c_ItemsInTown = 5;

        /// <summary>
        /// Highest normal level of an item. CanUpgradeItem refuses anything above it except 100,
        /// and CreateFakeTown and UpdateTownItemsToLastLevel show every item at this level.
        /// </summary>
        const int c_LevelsPerItem = 5;

        [SerializeField] private TownItem[] m_townItems;
        [SerializeField] private GameObject m_Shield;
        [SerializeField] private Gradient m_ShieldGradientTown;
        [SerializeField] private Gradient m_ShieldGradient;
        [SerializeField] private Renderer m_TownPlatformRenderer;
        [SerializeField] private Renderer m_AdditionalRocksRenderer;
        [SerializeField] private Renderer m_TownDecalRenderer;

        // Steal-specific components
        [SerializeField] private SpriteRenderer m_UserAvatar;
        [SerializeField] private SpriteRenderer m_Crown;
        [SerializeField] private GameObject m_FxFireworks;
        public GameObject m_FXFatCat;
        public GameObject m_Confetti;
        public TextMesh m_UserName;
        public TextMeshPro m_UserTreasure;

        /// <summary>
        /// Cached from m_Shield by CreateTown or CreateFakeTown and null until one of them runs, so
        /// ActivateShield(true) needs one of those calls first.
        /// </summary>
        MeshRenderer m_ShieldRenderer;

        /// <summary>
        /// Island level the town was last built for. TownCompleted compares against it but never
        /// updates it.
        /// </summary>
        int m_currentTownLevel = 0;
        /// <summary>
        /// Prices indexed by item type, then by level tier, filled by SetPricesForTown. It stays
        /// null until that call, so no price method may run before it.
        /// </summary>
        int[][] m_ItemPrices;

        /// <summary>
        /// Base seconds of the shield colour sweep. The user's own town uses 2.5 times this.
        /// </summary>
        private float m_GradientTime = 1f;
        /// <summary>
        /// Starts at -1 so the first ChangeTownPlatform call loads textures for any non-negative
        /// level.
        /// </summary>
        private int lastPlatformLevel = -1;
        /// <summary>
        /// Must be set before items are created. When true, CreateItem adds a raid marker to each
        /// raidable item and enables the hover components.
        /// </summary>
        private bool m_isAttackTown = false;
        private bool m_TownCompleted = false;

        #region External Methods

        public bool IsAttackTown {
            set { m_isAttackTown = value; }
        }

        public bool IsTownComplete {
            get { return m_TownCompleted; }
            set { m_TownCompleted = value; }
        }

        public void CreateTown( User user )
        {
            // Create user shield
            if ( m_Shield != null ) {
                // The shield starts hidden and fully transparent until ActivateShield shows it.
                m_Shield.SetActive( false );
                m_ShieldRenderer = m_Shield.GetComponent<MeshRenderer>();
                m_ShieldRenderer.material.color = Color.black.WithAlpha( 0 );
            }

            // Hide steal-specific items
            ResetStealTownInfo();

            //Create items in user island
            m_currentTownLevel = user.level;

            // Inventory slot i feeds item slot i, so the inventory order and m_townItems order
            // must both follow the item type index.
            for ( int i = 0; i < c_ItemsInTown; i++ )
                CreateItem( user.level, user.GetInventoryItem( i ), i , m_townItems[ i ] );

            ChangeTownPlatform( user.level );
        }

        /// <summary>
        /// Shows every item at top level c_LevelsPerItem with the sprites of island user.level - 1.
        /// The platform texture and steal objects are left unchanged.
        /// </summary>
        public void UpdateTownItemsToLastLevel(User user)
        {
            for ( int i = 0; i < c_ItemsInTown; i++ )
                CreateItem( user.level - 1, c_LevelsPerItem, i, m_townItems[ i ] );
        }

        /// <summary>
        /// Same set-up as CreateTown, but for any level with every item maxed and no user data.
        /// Steal-specific objects are not reset here.
        /// </summary>
        public void CreateFakeTown(int townLevel)
        {
            if (m_Shield != null)
            {
                m_Shield.SetActive(false);
                m_ShieldRenderer = m_Shield.GetComponent<MeshRenderer>();
                m_ShieldRenderer.material.color = Color.black.WithAlpha(0);
            }
            m_currentTownLevel = townLevel;

            for (int i = 0; i < c_ItemsInTown; i++)
                CreateItem(townLevel, c_LevelsPerItem, i, m_townItems[i]);

            ChangeTownPlatform(townLevel);
        }

        private void ResetStealTownInfo()
        {
            if (m_UserAvatar != null) {
                m_UserAvatar.transform.parent.gameObject.SetActive(false);
                m_UserAvatar.gameObject.SetActive(false);
            }
            if (m_Confetti != null)
                m_Confetti.gameObject.SetActive(false);
            if (m_Crown != null)
                m_Crown.gameObject.SetActive(false);
            if (m_FXFatCat != null)
                m_FXFatCat.SetActive(false);
            if (m_UserName != null)
                m_UserName.gameObject.SetActive(false);
            if (m_UserTreasure != null)
                m_UserTreasure.gameObject.SetActive(false);
            if (m_FxFireworks != null)
                m_FxFireworks.SetActive(false);
        }

        /// <summary>
        /// Updates the item.
        /// </summary>
        /// <param name="itemType">Item type.</param>
        /// <param name="newLevel">New level of the item.</param>
        /// <param name="repair">If set to <c>true</c> the item is repaired.</param>
        /// <param name="townCompleted">If set to <c>true</c> town completed.</param>
        public void UpdateItem( int itemType, int newLevel, bool repair = false, bool townCompleted = false )
        {
            // With townCompleted, sprites and FX use the previous island level (local user level -
            // 1); otherwise they use the current one.
            if (townCompleted)
                GetItem( itemType ).SetLevelWithFX (Singleton<GameManager>.instance.localUser.level - 1, newLevel, itemType, repair );
            else
                GetItem( itemType ).SetLevelWithFX( Singleton<GameManager>.instance.localUser.level, newLevel, itemType, repair );
        }

        public int PriceForItem( int itemType, int level )
        {
            // Unbuilt (0) and destroyed (100 or -100) items both cost the first tier.
            if ( level == 0 || Mathf.Abs( level ) == 100 )
                return m_ItemPrices[ itemType ][ 0 ];

            // The tier index is |level| - 1, so level 3 or -3 reads tier 2. A negative (damaged)
            // level pays half, rounded down to a multiple of 100: 2350 * 0.005 = 11.75, floored to
            // 11, gives 1100.
            int result = m_ItemPrices[ itemType ][ Mathf.Abs( level ) - 1 ];
            return level >= 0 ? result : Mathf.FloorToInt( result * 0.005f ) * 100;
        }

        public int[] PricesForItem( int itemType ) {
            // One entry per level 0 to LevelsPerItem - 1, each taken from PriceForItem.
            int[] prices = new int[ LevelsPerItem ];
            for ( int i = 0; i < LevelsPerItem; i++ )
                prices[ i ] = PriceForItem( itemType, i );
            return prices;
        }

        public bool CanUpgradeItem( int itemType, int level )
        {
            // Levels above the top tier are refused, except 100, which is priced at the first
            // tier. Negative levels always pass this check.
            if ( level > LevelsPerItem && level != 100 ) return false;

            int price = PriceForItem( itemType, level );
            // The only other condition is affordability: coins must be at least the price.
            return Singleton<GameManager>.instance.localUser.coins >= price;
        }

        public int AvailableItemsToUpgrade ()
        {
            int availableItems = 0;
            int actualLevel = 0;

            for( int i = 0; i < ItemsInTown; ++i )
            {
                actualLevel = Singleton<GameManager>.instance.localUser.GetInventoryItem(i);
                // Built items are checked at their next level (3 becomes 4), while destroyed or
                // damaged items are checked at their current value. An item at 5 asks for 6 and is
                // never counted.
                if( CanUpgradeItem( i, (actualLevel == 100 || actualLevel < 0?actualLevel:actualLevel + 1) ) )
                    availableItems++;
            }

            return availableItems;
        }

        public bool TownCompleted(int newTownLevel)
        {
            // True only for a strictly higher level. The stored level stays the same, so repeated
            // calls with the same higher level keep returning true.
            m_TownCompleted = newTownLevel > m_currentTownLevel ? true : false;

            return m_TownCompleted;
        }

        /// <summary>
        /// initialize or update all item prices
        /// </summary>
        public void SetPricesForTown( List<Prices> prices )
        {
            // Rebuilt from scratch on every call. The outer index is the item type, and each inner
            // length follows its received list, so lengths may differ per item.
            m_ItemPrices = new int[ prices.Count ][];

            for ( int i = 0; i < prices.Count; ++i )
            {
                m_ItemPrices[ i ] = new int[ prices[ i ].prices.Count ];
                for ( int j = 0; j < prices[ i ].prices.Count; ++j ) {
                    m_ItemPrices[ i ][ j ] = prices[ i ].prices[ j ];
                }
            }
        }

        #endregion

        #region Internal Methods

        void CreateItem( int islandLevel, int itemLevel, int itemType, TownItem townItem )
        {
            // Pets on island levels 0, 2 and 4 float unless destroyed. The component is added once
            // and never removed here; SetLevel switches it off for destroyed items.
            if (islandLevel == 0 || islandLevel == 2 || islandLevel == 4)
            {
                if (itemType == (int)ItemType.pet && Mathf.Abs(itemLevel) != 100)
                {
                    if (townItem.gameObject.GetComponent<FloatBehaviour>() == null)
                    {
                        townItem.gameObject.AddComponent<FloatBehaviour>();
                    }
                }
            }

            townItem.SetLevel(islandLevel, itemLevel, itemType);
            if (m_isAttackTown)
            {
                townItem.CreateAttackSprite(itemType, itemLevel);
                // Called once per item, and enabling components that are already on has no further
                // effect.
                EnableFingerHoverComponents();
            }
        }

        void ChangeTownPlatform(int level)
        {
            // Skips the texture lookups when the level equals the last one applied.
            if (lastPlatformLevel != level)
            {
                lastPlatformLevel = level;
                Texture platformTexture = Singleton<GameManager>.instance.ResourcesManager.GetTownPlatformTexure( level );
                m_TownPlatformRenderer.material.mainTexture = platformTexture;
                // The platform and the extra rocks share one texture. The decal renderer is
                // optional.
                m_AdditionalRocksRenderer.material.mainTexture = platformTexture;

                if (m_TownDecalRenderer != null)
                {
                    Texture townDecalTexture = Singleton<GameManager>.instance.ResourcesManager.GetTownPlatformDecalTexture(level);
                    m_TownDecalRenderer.material.mainTexture = townDecalTexture;
                }
            }
        }

        public void EnableFingerHoverComponents()
        {
            // Each component is enabled only if it is present on this object.
            FingerDownDetector fpt = gameObject.GetComponent<FingerDownDetector>();
            if (fpt != null)
            {
                fpt.enabled = true;
            }

            ScreenRaycaster hs = gameObject.GetComponent<ScreenRaycaster>();
            if (hs != null)
            {
                hs.enabled = true;
            }
        }

        public TownItem GetItem( int itemIndex )
        {
            return m_townItems[ itemIndex ];
        }

        public void DisableAttackSelectionSprites(bool disabled)
        {
            // The flag is passed through as each marker's active state. An item only toggles its
            // marker when it has one and a raidable level.
            for (int i = 0; i < m_townItems.Length; i++)
            {
                m_townItems[i].SetActiveAttackSelectionSprite(disabled);
            }
        }

        public void ActivateShield( bool status, bool userTown = false )
        {
            m_Shield.SetActive( status );

            // The colour sweep runs only when showing. Hiding leaves the last colour on the
            // material.
            if (status)
                StartCoroutine( GradientShieldColor(userTown) );
        }

        IEnumerator GradientShieldColor( bool userTown = false )
        {
            float date = 0;
            float duration = 0;
            if (userTown)           
                duration = m_GradientTime * 2.5f;
            else
                duration = m_GradientTime;

            // Samples the gradient at elapsed / duration; 0.5 s into a 2.5 s sweep gives 0.2. The
            // loop ends before reaching 1, so the final colour is the last frame sampled.
            while (date < duration)
            {
                if (!userTown)
                    m_ShieldRenderer.material.color = m_ShieldGradient.Evaluate(date/duration);
                else
                    m_ShieldRenderer.material.color = m_ShieldGradientTown.Evaluate(date / duration);

                // Advances by frame time, one step per frame.
                date += Time.deltaTime;
                yield return null;
            }
        }


        public SpriteRenderer GetUserAvatar()
        {
            return m_UserAvatar;
        }

        public void UpdateUserTownAvatar( Sprite avatar )
        {
            // A null sprite keeps the current avatar.
            if (avatar != null)
                m_UserAvatar.sprite = avatar;
        }

        public void SetUserTownName( string name )
        {
            m_UserName.text = name;
        }

        public string GetUserTownName()
        {
            return m_UserName.text;
        }

        public void SetTownRewads( string amount )
        {
            m_UserTreasure.text = amount;
        }

        public void DisableTownRewards()
        {
            m_UserTreasure.gameObject.SetActive( false );
        }

        public void PlayFXTownReward()
        {
        }



        public void ShowConfetti()
        {
            m_Confetti.SetActive( true );
        }

        public void HideConfetti()
        {
            // Invoke looks up DisableConfetti by name after one second, so the string must stay
            // equal to that method's name.
            Invoke( "DisableConfetti", 1 );
        }

        public void DisableConfetti()
        {
            m_Confetti.SetActive( false );
        }

        public void ShowCrown()
        {
            m_Crown.gameObject.SetActive( true );
        }

        public void ActiveStealInfo( bool state, bool selection = false )
        {
            // Show or hide steal-specific items
            m_UserAvatar.transform.parent.gameObject.SetActive( state );
            // The avatar and its parent are toggled together, the same pair ResetStealTownInfo
            // hides.
            m_UserAvatar.gameObject.SetActive( state );

            // Change town info only if necessary
            if (state && selection)
                m_UserName.gameObject.SetActive(false);
            else
                m_UserName.gameObject.SetActive( state );

            // Treasure follows state even in selection mode, where only the name is hidden.
            m_UserTreasure.gameObject.SetActive( state );

        }

        public void ActivateFireworks()
        {
            if (m_FxFireworks != null)
            {
                m_FxFireworks.SetActive(true);
            }
        }

        public void DisableFireworks()
        {
            if (m_FxFireworks != null)
            {
                m_FxFireworks.SetActive(false);
            }
        }


        #endregion

    }
}
