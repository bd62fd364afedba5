/*
 * Lets a horizontal drag slide two panels together. OnBeginDrag records, for each panel, its local
 * position and the pointer position in its parent's space. OnDrag shifts each panel's x by how far
 * the pointer has moved since then, and OnEndDrag hands over to MainMenuPanel.FinishAnimation.
 * Both parents are cached in Awake, so the panels must already have RectTransform parents at that
 * point.
 */
using Core;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UI
{
	public class MenuDragController : BaseBehaviour, IDragHandler, IEndDragHandler, IBeginDragHandler
	{
		[SerializeField]
		private RectTransform m_DraggingPanel;
		[SerializeField]
		private RectTransform m_RelatedPanel;
		[SerializeField]
		private MainMenuPanel m_MenuPanel;

		private RectTransform m_DraggingParentPanel;
		private RectTransform m_RelatedParentPanel;
		private Vector2 m_OriginalPosition;
		private Vector3 m_OriginalPanelPosition;
		private Vector2 m_RelatadOriginalPosition;
		private Vector3 m_RelatedOriginalPanelPosition;

		protected override void Awake()
		{
			base.Awake();
			m_DraggingParentPanel = m_DraggingPanel.parent as RectTransform;
			m_RelatedParentPanel = m_RelatedPanel.parent as RectTransform;
		}

		public void OnBeginDrag(PointerEventData eventData)
		{
			InitDrag(eventData, m_DraggingPanel, m_DraggingParentPanel, out m_OriginalPosition, out m_OriginalPanelPosition);
			InitDrag(eventData, m_RelatedPanel, m_RelatedParentPanel, out m_RelatadOriginalPosition, out m_RelatedOriginalPanelPosition);
		}

		public void OnDrag(PointerEventData eventData)
		{
			Drag(eventData, m_DraggingPanel, m_DraggingParentPanel, m_OriginalPosition, m_OriginalPanelPosition);
			Drag(eventData, m_RelatedPanel, m_RelatedParentPanel, m_RelatadOriginalPosition, m_RelatedOriginalPanelPosition);
		}

		public void OnEndDrag(PointerEventData eventData)
		{
			m_MenuPanel.FinishAnimation();
		}

		private void InitDrag(PointerEventData eventData, RectTransform draggedTransform, RectTransform parentDraggedTransform, out Vector2 originalPos, out Vector3 originalPanelPos)
		{
			originalPanelPos = draggedTransform.localPosition;
			// The pointer is converted into the parent's local space so that later offsets are
			// measured in the same units as localPosition.
			RectTransformUtility.ScreenPointToLocalPointInRectangle(parentDraggedTransform, eventData.position, eventData.pressEventCamera, out originalPos);
		}

		private void Drag(PointerEventData eventData, RectTransform draggedTransform, RectTransform draggedParent, Vector2 startPosition, Vector3 panelStartPosition)
		{
			Vector2 localPointerPosition;
			// If the conversion fails, the panel keeps its position for this event.
			if (RectTransformUtility.ScreenPointToLocalPointInRectangle(draggedParent, eventData.position, eventData.pressEventCamera, out localPointerPosition))
			{
				// Example: a press at local x 100 with the panel at 0, and the pointer now at 160,
				// gives panel x 60; y and z keep their current values.
				Vector3 offsetToOriginal = localPointerPosition - startPosition;
				Vector3 temp = draggedTransform.localPosition;
				temp.x = panelStartPosition.x + offsetToOriginal.x;
				draggedTransform.localPosition = temp;
			}
		}

		/// <summary>
		/// Keeps the dragging panel's rect inside its parent's rect by clamping its local position
		/// between the differences of the two rects' min corners and of their max corners.
		/// </summary>
		private void ClampToParentPanel()
		{
			Vector3 temp = m_DraggingPanel.localPosition;
			Vector3 minPosition = m_DraggingParentPanel.rect.min - m_DraggingPanel.rect.min;
			Vector3 maxPosition = m_DraggingParentPanel.rect.max - m_DraggingPanel.rect.max;

			temp.x = Mathf.Clamp(m_DraggingPanel.localPosition.x, minPosition.x, maxPosition.x);
			temp.y = Mathf.Clamp(m_DraggingPanel.localPosition.y, minPosition.y, maxPosition.y);

			m_DraggingPanel.localPosition = temp;
		}
	}
}
