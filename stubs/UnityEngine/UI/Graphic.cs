// Stand-in for the engine's UI graphics (UnityEngine.UI): plain stand-ins that keep their values
// (colour, sprite, fill, text, font); nothing is drawn.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour
	{
		Color m_Color = new Color(1f, 1f, 1f, 1f);

		public virtual Color color
		{
			get { return m_Color; }
			set { m_Color = value; }
		}

		public RectTransform rectTransform
		{
			get { return transform as RectTransform; }
		}
	}

	public abstract class MaskableGraphic : Graphic {}

	public class Image : MaskableGraphic, ICanvasRaycastFilter
	{
		float m_FillAmount = 1f;

		public Sprite sprite { get; set; }

		public float fillAmount
		{
			get { return m_FillAmount; }
			set { m_FillAmount = Mathf.Clamp01(value); }
		}

		public virtual bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera)
		{
			return true;
		}
	}

	public class Text : MaskableGraphic
	{
		string m_Text = string.Empty;
		Font m_Font;
		int m_FontSize = 14;

		public virtual string text
		{
			get { return m_Text; }
			set { m_Text = value ?? string.Empty; }
		}

		// A scene's text always has a font; a blank one stands in when none was given.
		public Font font
		{
			get
			{
				if (!m_Font)
				{
					m_Font = new Font();
				}
				return m_Font;
			}
			set { m_Font = value; }
		}

		public int fontSize
		{
			get { return m_FontSize; }
			set { m_FontSize = value; }
		}

		public FontStyle fontStyle { get; set; }

		public void FontTextureChanged() {}
	}

	public class GraphicRaycaster : BaseRaycaster
	{
		public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList) {}
	}
}
