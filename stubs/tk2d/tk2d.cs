// Stand-in for 2D Toolkit (tk2d): sprites that keep their colour, scale and sprite name; draws nothing.
using UnityEngine;

public class tk2dBaseSprite : MonoBehaviour
{
	public Color color = Color.white;
	public Vector3 scale = Vector3.one;
	public tk2dSpriteCollectionData Collection;
	public string spriteName;

	/// <summary>A null collection keeps the current one.</summary>
	public void SetSprite(tk2dSpriteCollectionData newCollection, string spriteName)
	{
		if (newCollection != null) Collection = newCollection;
		this.spriteName = spriteName;
	}
}

public class tk2dSprite : tk2dBaseSprite { }

public class tk2dSpriteCollectionData : MonoBehaviour { }

public class tk2dUIMask : MonoBehaviour { }

public static class tk2dSystem
{
	/// <summary>The resource of that name (Resources.Load), or the component T on it.</summary>
	public static T LoadResourceByName<T>(string name) where T : Object
	{
		Object o = Resources.Load(name);
		return o as T ?? (o as GameObject)?.GetComponent<T>();
	}
}
