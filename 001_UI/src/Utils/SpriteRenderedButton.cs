/*
 * Receives pointer down, up and exit events from the EventSystem and only logs each one to the
 * console, keeping no state.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Utils
{
	public class SpriteRenderedButton : Core.BaseBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
	{
		public void OnPointerDown (PointerEventData eventData)
		{
			Debug.Log("Down");
		}

		public void OnPointerUp (PointerEventData eventData)
		{
			Debug.Log("Up");
		}

		public void OnPointerExit (PointerEventData eventData)
		{
			Debug.Log("Exit");
		}

	}
}
