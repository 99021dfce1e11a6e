// Stand-in for Unity UI's Graphic, MaskableGraphic and VertexHelper (UnityEngine.UI): values kept, meshes built and not drawn.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour
	{
		protected static Texture2D s_WhiteTexture = Texture2D.whiteTexture;
		static readonly VertexHelper s_VertexHelper = new VertexHelper();

		[SerializeField] protected Material m_Material;
		[SerializeField] Color m_Color = Color.white;
		bool m_Dirty = true;

		public virtual Color color { get => m_Color; set { m_Color = value; SetAllDirty(); } }
		public virtual Material material { get => m_Material; set { m_Material = value; SetAllDirty(); } }
		public virtual Texture mainTexture => s_WhiteTexture;
		public RectTransform rectTransform => (RectTransform)transform;

		/// <summary>The mesh is rebuilt (OnPopulateMesh) in this frame's LateUpdate, as Unity does before rendering.</summary>
		public virtual void SetAllDirty() => m_Dirty = true;

		void LateUpdate()
		{
			if (!m_Dirty) return;
			m_Dirty = false;
			s_VertexHelper.Clear();
			OnPopulateMesh(s_VertexHelper);
		}

		public Rect GetPixelAdjustedRect() => rectTransform.rect;

		/// <summary>A quad over the rect, in the graphic's colour.</summary>
		protected virtual void OnPopulateMesh(VertexHelper vh)
		{
			var r = GetPixelAdjustedRect();
			Color32 c = color;
			vh.Clear();
			vh.AddVert(new Vector3(r.x, r.y), c, new Vector2(0, 0));
			vh.AddVert(new Vector3(r.x, r.y + r.height), c, new Vector2(0, 1));
			vh.AddVert(new Vector3(r.x + r.width, r.y + r.height), c, new Vector2(1, 1));
			vh.AddVert(new Vector3(r.x + r.width, r.y), c, new Vector2(1, 0));
			vh.AddTriangle(0, 1, 2);
			vh.AddTriangle(2, 3, 0);
		}
	}

	public abstract class MaskableGraphic : Graphic { }

	public class VertexHelper
	{
		readonly List<(Vector3 position, Color32 color, Vector2 uv0)> m_Verts = new List<(Vector3, Color32, Vector2)>();
		readonly List<int> m_Indices = new List<int>();

		public int currentVertCount => m_Verts.Count;
		public void Clear() { m_Verts.Clear(); m_Indices.Clear(); }
		public void AddVert(Vector3 position, Color32 color, Vector2 uv0) => m_Verts.Add((position, color, uv0));
		public void AddTriangle(int idx0, int idx1, int idx2) { m_Indices.Add(idx0); m_Indices.Add(idx1); m_Indices.Add(idx2); }
	}
}
