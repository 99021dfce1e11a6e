// Stand-in for NGUI: widgets that keep their text, colour, sprite and texture; draws nothing.
using System.Collections.Generic;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public Color color = Color.white;
}

public class UILabel : UIWidget
{
	public string text = "";
}

public class UISprite : UIWidget { }

public class UITexture : UIWidget
{
	public Texture mainTexture;
}

public class UIRoot : MonoBehaviour
{
	public int manualHeight = 720;
}

public class UIPanel : MonoBehaviour
{
	/// <summary>Nothing is drawn, so there is no cached geometry to rebuild.</summary>
	public void Invalidate(bool includeChildren) { }
}

/// <summary>
/// Lays out its active children in sibling order, in rows of columns cells from the top left.
/// repositionNow lays out again one frame later, once the objects destroyed meanwhile are gone.
/// </summary>
public class UITable : MonoBehaviour
{
	public int columns = 1;
	public Vector2 cellSize = new Vector2(100, 100);
	public bool repositionNow;
	bool m_Due;

	void LateUpdate()
	{
		if (m_Due) Reposition();
		m_Due = repositionNow;
		repositionNow = false;
	}

	public void Reposition()
	{
		int i = 0;
		foreach (Transform t in transform)
		{
			if (!t.gameObject.activeSelf) continue;
			t.localPosition = new Vector3(i % columns * cellSize.x, -(i / columns) * cellSize.y, 0);
			i++;
		}
	}
}

/// <summary>Plays its tweens on click; nothing is animated, so they finish at once.</summary>
public class UIPlayTween : MonoBehaviour
{
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	void OnClick()
	{
		foreach (EventDelegate d in onFinished.ToArray()) d.Execute();
	}
}

public class EventDelegate
{
	public delegate void Callback();

	readonly Callback m_Call;

	public EventDelegate(Callback call) { m_Call = call; }

	public void Execute() => m_Call?.Invoke();
}

public static class NGUITools
{
	public static T FindInParents<T>(Transform trans) where T : Component
	{
		for (; trans != null; trans = trans.parent)
		{
			T c = trans.GetComponent<T>();
			if (c != null) return c;
		}
		return null;
	}
}
