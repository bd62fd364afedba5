// Stand-in for the engine's event data (UnityEngine.EventSystems): plain values that the sender
// (the start, a test) fills in.
namespace UnityEngine.EventSystems
{
	public enum MoveDirection
	{
		Left,
		Up,
		Right,
		Down,
		None
	}

	public struct RaycastResult
	{
		public Vector3 worldPosition;
	}

	public class BaseEventData
	{
		public BaseEventData(EventSystem eventSystem) {}
	}

	public class PointerEventData : BaseEventData
	{
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) {}

		public int pointerId { get; set; }

		public Vector2 position { get; set; }

		public Vector2 pressPosition { get; set; }

		public RaycastResult pointerCurrentRaycast { get; set; }

		public RaycastResult pointerPressRaycast { get; set; }

		// No camera renders here: null is what a screen-space overlay canvas gives.
		public Camera pressEventCamera
		{
			get { return null; }
		}
	}
}
