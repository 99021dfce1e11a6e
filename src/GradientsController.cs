using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A background painted as a vertical gradient through its colours, the first at the top.
/// </summary>
public class GradientsController : Graphic
{
    [SerializeField]
    private Color[] m_Colors;

    public Color[] colors
    {
        get { return m_Colors; }
        set
        {
            m_Colors = value;
            SetAllDirty();
        }
    }

    protected override void OnPopulateMesh(VertexHelper vh)
    {
        if (m_Colors == null || m_Colors.Length == 0)
        {
            base.OnPopulateMesh(vh);
            return;
        }
        vh.Clear();
        Rect r = GetPixelAdjustedRect();
        // A single colour still needs two rows of vertices.
        int rows = Math.Max(m_Colors.Length, 2);
        for (int i = 0; i < rows; i++)
        {
            Color32 c = m_Colors[Math.Min(i, m_Colors.Length - 1)];
            float v = 1f - i / (rows - 1f);
            vh.AddVert(new Vector3(r.x, r.y + r.height * v), c, new Vector2(0f, v));
            vh.AddVert(new Vector3(r.x + r.width, r.y + r.height * v), c, new Vector2(1f, v));
            if (i > 0)
            {
                vh.AddTriangle(2 * i - 2, 2 * i - 1, 2 * i + 1);
                vh.AddTriangle(2 * i + 1, 2 * i, 2 * i - 2);
            }
        }
    }
}
