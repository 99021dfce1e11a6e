/*
 * Parses the map list through ConfigParser on first use into a static cache shared by all callers,
 * then answers lookups by id and the map count.
 */
using System.Collections.Generic;
using UnityEngine;
using DarkTonic.MasterAudio;

public class MapData {
	private static List<GameMap> maps;

	public MapData() {}

	public static GameMap getMap (int id) {
		if(maps == null){
			maps = ConfigParser.parseConfig();
		}
		GameMap map = maps.Find(delegate(GameMap a){ return a.id == id;});
		return map;
	}

	public static int getMapsCount(){
		if(maps == null){
			maps = ConfigParser.parseConfig();
		}
		return maps.Count;
	}

}
