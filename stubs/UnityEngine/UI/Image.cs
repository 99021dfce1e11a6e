// Stand-in for Unity UI's Image, RawImage and Text (UnityEngine.UI): graphics that keep their sprite, texture or text.
namespace UnityEngine.UI
{
	public class Image : MaskableGraphic
	{
		[SerializeField] Sprite m_Sprite;
		public Sprite sprite { get => m_Sprite; set { m_Sprite = value; SetAllDirty(); } }
		public override Texture mainTexture => m_Sprite != null ? m_Sprite.texture : base.mainTexture;
	}

	public class RawImage : MaskableGraphic
	{
		[SerializeField] Texture m_Texture;
		public Texture texture { get => m_Texture; set { m_Texture = value; SetAllDirty(); } }
		public override Texture mainTexture => m_Texture != null ? m_Texture : base.mainTexture;
	}

	public class Text : MaskableGraphic
	{
		[SerializeField] string m_Text = "";
		public string text { get => m_Text; set { m_Text = value ?? ""; SetAllDirty(); } }
	}
}
