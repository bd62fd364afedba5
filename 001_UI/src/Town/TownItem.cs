/*
 * Shows one town item as a sprite chosen by island, type, level and state, and animates its
 * upgrades and repairs. TownItemHelper turns those values into a sprite name and fetches it from
 * the ResourcesManager. SetLevel uses that sprite and toggles lazily created destroyed and damaged
 * overlays. SetLevelWithFX shrinks the item, then _BuildFX plays build effects and regrows it
 * after 2.2 seconds before raising OnUpgradeAnimationComplete; the item stays in the static
 * upgrading list meanwhile. CreateAttackSprite adds a marker for raid selection on built,
 * non-destroyed items.
 */
using UnityEngine;
using Prime31.ZestKit;
using System.Collections;
using System;
using Core;
using System.Collections.Generic;
using UI;
using Network;

namespace Town {

    public static class TownItemHelper {
        /// <summary>
        /// Names follow item-type name, "_lv", level, then state. For example, a damaged pet at
        /// level 3 gives pet_lv3_destroyed, while Normal and Destroyed both end in _unlock.
        /// </summary>
        static string SpriteName( int itemType, int itemLevel, ItemState itemState )
        {
            var levelType = string.Empty;

            switch ( itemState ) {
            case ItemState.Damaged:
                levelType = "destroyed";
                break;

            default:
                levelType = "unlock";
                break;
            }

            return ( (ItemType)itemType ) + "_lv" + itemLevel + "_" + levelType;
        }

        public static Sprite GetSprite( int island, int level, int itemType, ItemState itemState )
        {
            string spriteName = SpriteName( itemType, level, itemState );
            // The island level selects the sprite set, and the built name is looked up within it.
            return Singleton<GameManager>.instance.ResourcesManager.GetTownItemSprite( island, spriteName );
        }
    }

    public class TownItem : BaseBehaviour
    {
        /// <summary>
        /// Items whose upgrade animation is running, shared by every TownItem. SetLevelWithFX adds
        /// each one, and it is removed when the regrow tween completes.
        /// </summary>
        public static List<TownItem> upgrading = new List<TownItem>();

        /// <summary>
        /// Raised with islandLevel, itemLevel and itemType after the regrow tween finishes.
        /// </summary>
        public static event Action<int, int, int> OnUpgradeAnimationComplete;

        SpriteRenderer m_ItemSprite;
        GameObject m_AttackSelectionSprite;
        GameObject m_ItemDestroyedObject;
        GameObject m_ItemDamagedObject;
        /// <summary>
        /// Scale captured at Start and restored after each upgrade animation.
        /// </summary>
        Vector3 m_Scale;
        /// <summary>
        /// Raw level from the last SetLevel, still holding 100 or -100, read by
        /// SetActiveAttackSelectionSprite.
        /// </summary>
        int m_itemLevel;

        protected override void Awake()
        {
            base.Awake();
            // The ItemSprite setter writes through this renderer, so it needs Awake to have run.
            m_ItemSprite = gameObject.GetComponent<SpriteRenderer>();           
        }

        protected override void Start()
        {
            base.Start();
            m_Scale = transform.localScale;            
        }

        public Sprite ItemSprite
        {
            set { m_ItemSprite.sprite = value; }
        }

        //Attack Sprites setup
        public void CreateAttackSprite( int itemType, int itemLevel )
        {
            // Only built, non-destroyed levels get a marker. Levels 0, 100 and -100 hide any
            // existing one instead.
            if ( itemLevel != 0 && Mathf.Abs( itemLevel ) != 100 )
            {
                // A new marker is created on every call with a raidable level, in place of the
                // one kept in m_AttackSelectionSprite.
                if ( m_AttackSelectionSprite != null )
                    Destroy( m_AttackSelectionSprite );
                GameObject m_AttackSprite = Instantiate( Singleton<TownManager>.instance.SpritesDictionary.ItemSpritePrefab);
                m_AttackSprite.transform.SetParent(transform);

                // Gives the marker a collider for raycasts, offset 0.6 below its origin.
                // HoverChangeScale carries the item type.
                BoxCollider m_Collider = m_AttackSprite.AddComponent<BoxCollider>();
                m_Collider.size = new Vector3(0.75f, 0.75f, 0.5f);
                m_Collider.center = new Vector3(0, -0.6f , 0);

                HoverChangeScale m_ObjectInfo = m_AttackSprite.AddComponent<HoverChangeScale>();
                m_ObjectInfo.itemType = itemType;

                Vector3 m_AttackSpritePos =  Vector3.zero;
                // Per-type offsets from the SpritesDictionary, applied as local position after
                // parenting to this item.
                m_AttackSpritePos.x = Singleton<TownManager>.instance.SpritesDictionary.AttackSpritePosXAtIndex(itemType);
                m_AttackSpritePos.y = Singleton<TownManager>.instance.SpritesDictionary.AttackSpritePosYAtIndex(itemType);
                m_AttackSpritePos.z =  Singleton<TownManager>.instance.SpritesDictionary.AttackSpritePosZAtIndex(itemType);

                m_AttackSprite.transform.localPosition = m_AttackSpritePos;
                m_AttackSprite.transform.localScale = new Vector3( 0.35f, 0.35f, 0.35f );
                m_AttackSprite.transform.localRotation = Quaternion.identity;


                SpriteRenderer m_SpriteRenderer = m_AttackSprite.GetComponent<SpriteRenderer>();
                m_SpriteRenderer.sprite = Singleton<TownManager>.instance.SpritesDictionary.AttackSpriteAtIndex(itemType);

                m_AttackSelectionSprite = m_AttackSprite;
            }
            else
            {
                if(m_AttackSelectionSprite != null)
                    m_AttackSelectionSprite.gameObject.SetActive(false); 
            }
        }

        public int GetLevel()
        {
            return m_itemLevel;
        }

        public void SetLevelWithFX( int islandLevel, int itemLevel, int itemType, bool repair = false )
        {
            // Stays in the list until the regrow tween in _BuildFX completes.
            upgrading.Add(this);

            Vector3 finalScale = m_Scale;

            int actualLevel = Singleton<GameManager>.instance.localUser.GetInventoryItem(itemType);
            
            // The shrink tween runs only when the stored inventory level is built and not
            // destroyed. Otherwise the item snaps straight to 0.01 scale.
            bool showAnimWhenUpgrading = actualLevel != 0 && Mathf.Abs( actualLevel ) != 100;

            // Coins, shield and news are refreshed before any animation starts.
            Singleton<UIManager>.instance.UpdateUserCoins();
            Singleton<UIManager>.instance.UpdateUserShield();

            Singleton<GameManager>.instance.RefreshNews();

            if ( showAnimWhenUpgrading )
            {
                transform.ZKlocalScaleTo(Vector3.one * 0.01f , showAnimWhenUpgrading == true ? 0.30f : 0.00f ).setEaseType( EaseType.BackIn ).setCompletionHandler( (tin) => {
                    _BuildFX(islandLevel, itemLevel, itemType, finalScale, repair);
                }).start();
            }
            else
            {
                transform.localScale = Vector3.one * 0.01f;
                _BuildFX(islandLevel, itemLevel, itemType, finalScale, repair);
            }
        }

        void _BuildFX( int islandLevel, int itemLevel, int itemType, Vector3 finalScale, bool repair = false )
        {
            AudioController.Play( "sfxConstructionLoop" );
            Singleton<FXManager>.instance.BuildFX(transform);

            // Upgrades refresh the island and throw a pickup after 2.2 s, while repairs call
            // SuperRefresh(-1) instead.
            if (repair == false) {
                Singleton<GameManager>.instance.RefreshIsland();
            }

            if ( repair ) {
                Singleton<Client>.instance.SuperRefresh( -1 );
            } else {
                StartCoroutine( ThrowPickup( 2.2f, islandLevel, itemType, itemLevel ) );
            }

            // The 2.2 s delay matches the pickup delay, so regrowth to the Start scale begins as
            // the pickup is thrown. Only after the 0.6 s tween is the item removed from upgrading
            // and the event raised.
            transform.ZKlocalScaleTo( finalScale ,0.6f ).setDelay( 2.2f ).setEaseType( EaseType.BackOut ).setCompletionHandler( (obj) => {
                upgrading.Remove(this);
                if ( OnUpgradeAnimationComplete != null )
                    OnUpgradeAnimationComplete ( islandLevel, itemLevel, itemType );
            } ).start();
        }

        IEnumerator ThrowPickup( float delay, int islandLevel, int category, int level )
        {
            // After the delay, plays the built sound and passes the island, type and level to the
            // pickup effect.
            yield return new WaitForSeconds( delay );
            AudioController.Play( "sfxItemBuilt" );
            Singleton<FXManager>.instance.ThrowPickup( transform, islandLevel, category, level );
        }

        public void SetLevel( int islandLevel, int itemLevel, int itemType )
        {
            m_itemLevel = itemLevel;
            // Level 0 also counts as Damaged, giving a _lv0_destroyed sprite. Level 100 or -100
            // becomes Destroyed at level 0, giving _lv0_unlock.
            ItemState itemState = itemLevel > 0 ? ItemState.Normal : ItemState.Damaged;
            // Pets on island levels 0, 2 and 4 use the flying damaged overlay.
            bool flyingItem = (islandLevel == 0 || islandLevel == 2 || islandLevel == 4) && itemType == (int)ItemType.pet;

            if ( Mathf.Abs ( itemLevel ) == 100 ) {
                itemState = ItemState.Destroyed;
                // Reset to 0 so the damaged check and sprite lookup below use level 0, while
                // m_itemLevel keeps the raw value.
                itemLevel = 0;
                ActiveDestroyedSprite(true, flyingItem);
                if (gameObject.GetComponent<FloatBehaviour>() != null)
                    gameObject.GetComponent<FloatBehaviour>().DisableFloatingBehaviour();
            } else {
                ActiveDestroyedSprite(false, flyingItem);
            }

            // Negative levels show the damaged overlay; -3 shows it together with the lv3
            // destroyed sprite.
            if ( itemLevel < 0 )
                ActiveDamagedSprite(true, flyingItem);
            else
                ActiveDamagedSprite(false, flyingItem);

            ItemSprite = TownItemHelper.GetSprite( islandLevel, Mathf.Abs( itemLevel ), itemType , itemState );
        }

        public void ActiveDestroyedSprite( bool state, bool flyingItem = false )
        {
            if (state == true) {
                // Created once on first use and then only toggled. flyingItem plays no part here.
                if (m_ItemDestroyedObject == null) {
                    m_ItemDestroyedObject = Instantiate(Singleton<TownManager>.instance.m_ItemDestroyed, Vector3.zero, Quaternion.identity) as GameObject;
                    m_ItemDestroyedObject.transform.SetParent(transform);
                    m_ItemDestroyedObject.transform.localPosition = Vector3.zero;
                } else {
                    m_ItemDestroyedObject.SetActive(true);
                }
            } else {
                if (m_ItemDestroyedObject != null)
                    m_ItemDestroyedObject.SetActive(false);
            }
        }

        public void ActiveDamagedSprite( bool state, bool flyingItem = false )
        {
            if ( state == true ) {
                if ( m_ItemDamagedObject == null ) {
                    // The prefab is chosen only when the overlay is first created. Later calls
                    // reuse that object whatever flyingItem is.
                    if ( flyingItem == false ) {
                        m_ItemDamagedObject = Instantiate( Singleton<TownManager>.instance.m_DamagedDestroyed, Vector3.back, Quaternion.identity ) as GameObject;
                    } else {
                        m_ItemDamagedObject = Instantiate( Singleton<TownManager>.instance.m_DamagedFlying, Vector3.back, Quaternion.identity ) as GameObject;
                    }

                    m_ItemDamagedObject.transform.SetParent( transform );
                    // Instantiated at Vector3.back, then moved to this item's origin after
                    // parenting.
                    m_ItemDamagedObject.transform.localPosition = Vector3.zero;
                } else {
                    m_ItemDamagedObject.SetActive( true );
                }
            } else {
                if (m_ItemDamagedObject != null)
                    m_ItemDamagedObject.SetActive( false );
            }
        }

        public void SetActiveAttackSelectionSprite(bool active)
        {
            // Uses the same condition as CreateAttackSprite, so items without a raidable level
            // leave their marker as it is.
            if ( m_itemLevel != 0 && Mathf.Abs( m_itemLevel ) != 100 && m_AttackSelectionSprite != null )
                m_AttackSelectionSprite.SetActive( active );
        }
    }
}
