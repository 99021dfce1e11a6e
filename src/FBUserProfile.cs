using System.Collections;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// The signed-in Facebook player, saved with GameData. The picture is downloaded, not saved.
/// </summary>
public class FBUserProfile
{
    public string UserName;
    public string UserId;
    [JsonIgnore]
    public Texture2D Picture;

    /// <summary>
    /// On success the picture is also cached in IconsCache under its url.
    /// </summary>
    public IEnumerator SetPicture(string url)
    {
        WWW www = new WWW(url);
        yield return www;
        if (!string.IsNullOrEmpty(www.error))
        {
            LogLog.Warning("Could not download the profile picture: " + www.error);
            yield break;
        }
        Picture = www.texture;
        IconsCache.addIcon(url, Picture);
    }
}
