// Stand-in for the engine's rendering: plain stand-ins that keep their values (materials, textures,
// sprites, fonts, particle systems); nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum FontStyle
	{
		Normal = 0
	}

	public class Texture : Object
	{
		public virtual int width { get; set; }

		public virtual int height { get; set; }
	}

	public class Texture2D : Texture
	{
		public Texture2D() {}

		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}
	}

	public class Sprite : Object
	{
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			Sprite sprite = new Sprite();
			sprite.name = texture ? texture.name : "Sprite";
			return sprite;
		}
	}

	public class Font : Object
	{
		public void RequestCharactersInTexture(string characters, int size = 0, FontStyle style = FontStyle.Normal) {}
	}

	public class Material : Object
	{
		readonly Dictionary<string, Vector4> m_Vectors = new Dictionary<string, Vector4>();
		readonly Dictionary<string, Vector2> m_TextureOffsets = new Dictionary<string, Vector2>();
		Color m_Color = new Color(1f, 1f, 1f, 1f);

		public Color color
		{
			get { return m_Color; }
			set { m_Color = value; }
		}

		public Texture mainTexture { get; set; }

		public void SetVector(string name, Vector4 value)
		{
			m_Vectors[name] = value;
		}

		public void SetTextureOffset(string name, Vector2 value)
		{
			m_TextureOffsets[name] = value;
		}
	}

	public static class RenderSettings
	{
		public static Material skybox { get; set; }
	}

	public class Renderer : Component
	{
		bool m_Enabled = true;
		Material[] m_Materials;

		public bool enabled
		{
			get { return m_Enabled; }
			set { m_Enabled = value; }
		}

		// Every renderer has a material; a blank one is made on first use.
		public Material material
		{
			// Unity's getter clones a material that other renderers share, so that changes stay on
			// this renderer. Here the stored material is returned as it is.
			get { return materials[0]; }
			set { materials[0] = value; }
		}

		public Material[] materials
		{
			get
			{
				if (m_Materials == null || m_Materials.Length == 0)
				{
					m_Materials = new Material[] { new Material() };
				}
				return m_Materials;
			}
			set { m_Materials = value; }
		}
	}

	public class MeshRenderer : Renderer {}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
	}

	public class TextMesh : Component
	{
		string m_Text = string.Empty;

		public string text
		{
			get { return m_Text; }
			set { m_Text = value; }
		}
	}

	public class ParticleSystem : Component
	{
		// A played system stands in as a one-second burst.
		const float c_Duration = 1f;

		float m_PlayEnd = float.NegativeInfinity;
		int m_MaxParticles = 1000;

		public bool isPlaying
		{
			get { return Time.time < m_PlayEnd; }
		}

		public int maxParticles
		{
			get { return m_MaxParticles; }
			set { m_MaxParticles = value; }
		}

		public void Play(bool withChildren = true)
		{
			m_PlayEnd = Time.time + c_Duration;
		}

		/// <summary>
		/// The body is empty here. Unity's Clear removes the system's live particles.
		/// </summary>
		public void Clear(bool withChildren = true) {}
	}
}
