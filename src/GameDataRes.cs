/*
 * ScriptableObject asset holding a name, a list of map worlds and a separate test world.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using path;

[Serializable]
public class GameDataRes : ScriptableObject
{
    public string name;
	public List<WorldOfMaps> worlds;
	public WorldOfMaps testWorld;

	void XXXOnEnable() 
    {
		this.worlds = new List<WorldOfMaps>();
		this.testWorld = new WorldOfMaps();
	}
}
