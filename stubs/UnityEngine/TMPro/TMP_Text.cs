// Stand-in for the TextMesh Pro text components (namespace TMPro): plain stand-ins that keep their
// text and style; nothing is drawn. (The game has its own TMPro.FastAction.)
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
	public enum FontStyles
	{
		Normal = 0
	}

	public abstract class TMP_Text : MaskableGraphic
	{
		string m_Text = string.Empty;

		public virtual string text
		{
			get { return m_Text; }
			set { m_Text = value ?? string.Empty; }
		}

		public FontStyles fontStyle { get; set; }

		public Material fontMaterial { get; set; }

		public Color outlineColor { get; set; }
	}

	public class TextMeshProUGUI : TMP_Text {}

	public class TextMeshPro : TMP_Text {}
}
