/*
 * Serves inspector-assigned attack sprites, their X/Y/Z offsets and an item sprite prefab by
 * index; each accessor reads its array directly, so an index outside the assigned length throws
 * IndexOutOfRangeException.
 */
using UnityEngine;

namespace Town{
    public class TownSpritesDictionary : Core.BaseBehaviour {

        [SerializeField]
        private GameObject m_itemSpritePrefab;
        [Tooltip("0 = landscape\n1 = monument\n2 = pet\n3 = home\n4 = native")]
        [SerializeField]
        private Sprite[] m_AttackSprites;
        [Tooltip("0 = landscape\n1 = monument\n2 = pet\n3 = home\n4 = native")]
        [SerializeField]
        private float[] m_AttackSpritesPosX;
        /// <summary>
        /// Per their tooltips, the Y and Z arrays use a three-entry index scale, unlike the
        /// item-indexed sprite and X arrays.
        /// </summary>
        [Tooltip("0 = 1\n1 = 2\n2 = 3")]
        [SerializeField]
        private float[] m_AttackSpritesPosY;
        [Tooltip("0 = 1\n1 = 2\n2 = 3")]
        [SerializeField]
        private float[] m_AttackSpritesPosZ;

        public GameObject ItemSpritePrefab{
            
            get {
                return m_itemSpritePrefab;
            }
        }

        public Sprite AttackSpriteAtIndex(int index)
        {
            return m_AttackSprites[index];
        }

        public float AttackSpritePosYAtIndex(int index)
        {
            return m_AttackSpritesPosY[index];
        }

        public float AttackSpritePosZAtIndex(int index)
        {
            return m_AttackSpritesPosZ[index];
        }

        public float AttackSpritePosXAtIndex(int index)
        {
            return m_AttackSpritesPosX[index];
        }
    }
}
