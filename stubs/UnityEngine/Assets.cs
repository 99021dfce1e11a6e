// Stand-in for Unity's asset types: TextAsset, Texture, Texture2D, Sprite, Material (values kept, nothing drawn).
using System.Collections.Generic;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		public TextAsset(string text) { this.text = text; }
		public string text { get; }
	}

	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		public static Texture2D whiteTexture { get; } = new Texture2D(4, 4) { name = "white" };
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; } = new Texture2D(1, 1);

		/// <summary>
		/// rect and pivot are ignored, unlike Unity, which cuts the sprite from that region of the
		/// texture.
		/// </summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture };
	}

	public class Material : Object
	{
		readonly Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();

		public Texture mainTexture { get; set; }
		public void SetColor(string name, Color value) => m_Colors[name] = value;
	}
}
