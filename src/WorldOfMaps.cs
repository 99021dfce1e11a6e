/*
 * A serializable record holding a world's name, its id and the text assets of its maps.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class WorldOfMaps
{
    public string name;
    public int id;
    public List<TextAsset> maps;
}
