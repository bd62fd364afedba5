/*
 * Gives pressed UI elements a press effect: pointer down sets the scale to 0.92 on every axis, and
 * pointer up sets it to 1, whatever scale the object had before.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace UI
{
    public class ScaleUIFx : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        private static Vector3 m_DownScale = new Vector3(0.92f, 0.92f, 0.92f);
        private static Vector3 m_UpScale = Vector3.one;
        
        private Transform m_Transform;

        private void Start()
        {
            m_Transform = GetComponent<Transform>();
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            m_Transform.localScale = m_DownScale;
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            m_Transform.localScale = m_UpScale;
        }
    }
}
