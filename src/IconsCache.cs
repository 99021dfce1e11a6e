/*
 * A static, size-limited cache that maps icon URLs to textures and looks them up by linear search
 * over a list.
 */
using System.Collections.Generic;
using UnityEngine;

class CachedIcon
{
	public Texture2D icon;
	public string url;

	public CachedIcon(string aUrl,Texture2D t)
	{
		url = aUrl;
		icon = t;
	}
}


public class IconsCache{

	public static int MAX_SIZE = 30;

	static List<CachedIcon> icons = new List<CachedIcon>();

	public static void addIcon(string url, Texture2D tex){
		CachedIcon obj = icons.Find(p => p.url == url);
		if (obj == null)
		{
			icons.Add(new CachedIcon(url,tex));
		}
		// Removes the oldest-added entry once the count exceeds MAX_SIZE. Adding a URL already
		// present keeps the stored texture and does not refresh its position.
		if (icons.Count > MAX_SIZE)
		{
			icons.RemoveAt(0);
		}
	}

	public static Texture2D get(string url){
		CachedIcon obj = icons.Find(p => p.url == url);
		if (obj != null)
		{
			return obj.icon;
		}

		return null;
	}

}
