/*
 * Unlocks each level parsed from every world's map assets and records fixed stats for it, then
 * saves once.
 */
using UnityEngine;
using Newtonsoft.Json;

public class BtnAllProgress : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	void OnClick () {
		LogLog.Log("Click allprogress");

		GameData gData = GameData.Get();
		int count = 0;
		GameDataRes levels = gData.GetWorldsConfig();
		
		foreach (WorldOfMaps world in levels.worlds) {
			foreach (TextAsset txtMap in world.maps) {
				GameMap map = null;
				
				try {
					map = JsonConvert.DeserializeObject<GameMap> (txtMap.text);
				} catch (System.Exception e) {
					Debug.LogError ("Load error: "+e);
					// Aborts on the first unparsable map, so Save below is never reached.
					return;
				}
				count++;
				gData.UnlockLevel(world.id, map.id, false);
				gData.SetLevelStats(world.id, map.id, 1000, 9999, false);

			}
		}

		gData.Save();
		// count is the number of maps processed.
		LogLog.Log("count="+count);
	}
}
