// Stand-in for the engine's UI layout and scrolling (UnityEngine.UI): plain stand-ins that keep
// their values; nothing is laid out.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class LayoutElement : UIBehaviour {}

	public abstract class LayoutGroup : UIBehaviour
	{
		RectOffset m_Padding = new RectOffset();

		public RectOffset padding
		{
			get { return m_Padding; }
			set { m_Padding = value; }
		}

		public virtual void SetLayoutVertical() {}
	}

	public class GridLayoutGroup : LayoutGroup {}

	public class VerticalLayoutGroup : LayoutGroup {}

	public class ScrollRect : UIBehaviour
	{
		public Vector2 normalizedPosition { get; set; }
	}
}
