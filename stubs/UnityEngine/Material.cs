// Stand-in for Unity's engine: Material and Shader; a material keeps its shader, render queue, colors, textures and values.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
		readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
		readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
		Vector2 m_MainTextureScale = new Vector2(1f, 1f);

		public Material() : this(Shader.Find("Diffuse")) { }
		public Material(Shader shader) { this.shader = shader; }

		public Shader shader { get; set; }
		public int renderQueue { get; set; } = 2000;

		public void SetColor(string propertyName, Color color) { colors[propertyName] = color; }
		public void SetFloat(string propertyName, float value) { floats[propertyName] = value; }
		public void SetTexture(string propertyName, Texture texture) { textures[propertyName] = texture; }

		// Where a texture is sampled from (kept per property; _MainTex is the main texture's) and how much of the main texture.
		public void SetTextureOffset(string propertyName, Vector2 offset) { offsets[propertyName] = offset; }

		public Vector2 mainTextureOffset
		{
			get { Vector2 v; return offsets.TryGetValue("_MainTex", out v) ? v : new Vector2(0f, 0f); }
			set { offsets["_MainTex"] = value; }
		}

		public Vector2 mainTextureScale
		{
			get { return m_MainTextureScale; }
			set { m_MainTextureScale = value; }
		}
	}

	public sealed class Shader : Object
	{
		static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

		Shader() { }

		// The shader of that name (one object per name).
		public static Shader Find(string name)
		{
			if (name == null) return null;
			lock (shaders)
			{
				Shader s;
				if (!shaders.TryGetValue(name, out s))
				{
					s = new Shader();
					s.name = name;
					shaders[name] = s;
				}
				return s;
			}
		}
	}
}
