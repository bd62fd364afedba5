/*
 * Keeps the GameObjects it deactivates on a stack, so EnableAll reactivates them last-disabled
 * first; Flush forgets them without reactivating.
 */
using Core;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UI
{
    public class DisableStack : Singleton<DisableStack> {

        [Serializable]
        private class SuperStack : Stack<GameObject> {
        }

        private SuperStack m_Stack = new SuperStack();

        /// <summary>
        /// A null or destroyed object fails Unity's bool check and is neither touched nor recorded.
        /// </summary>
        public void DisableObject(GameObject go) {
            if( !go ) {
                return;
            }

            go.SetActive(false);
            m_Stack.Push(go);
        }

        public void Flush() {
            m_Stack.Clear();
        }

        public void EnableAll() {
            while( m_Stack.Count > 0 ) {
                GameObject go = m_Stack.Pop();
                go.SetActive( true );
            }
        }
    }
}
