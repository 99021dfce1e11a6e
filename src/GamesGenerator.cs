/*
 * An IMGUI tool that bulk-creates App42 games named g_{pack}_{level} for every pack and level
 * combination through GameService, using the admin key typed into the field. generateGames
 * initializes the SDK, resets the counters and starts gameCreationProcessor as a coroutine. The
 * shared creationsInProcess counter goes up before each request and down in gameCb's success or
 * error callback, which throttles the loop. Stop halts the coroutine, but requests already sent
 * still report into the counters.
 */
using UnityEngine;
using System.Collections;
using com.shephertz.app42.paas.sdk.csharp;
using com.shephertz.app42.paas.sdk.csharp.game;
using com.shephertz.app42.paas.sdk.csharp.user;
using system = System;
using com.shephertz.app42.paas.sdk.csharp.storage;
using Ionic.Zip;

public class GamesGenerator : MonoBehaviour {

	float t = 0;

	int createdGames = 0;
	int creationErrors = 0;
	bool runToCreate = false;

	IEnumerator cEnum = null;

	GameService gs;

	string apiKey = "YOUR_APP42_API_KEY";
	string adminApiKey = string.Empty;
	string secretKey = "YOUR_APP42_SECRET_KEY";
	
	int maxPacks = 10;
	int maxLevels = 500;

	App42GameCb gameCb;

	int creationsInProcess = 0;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void OnGUI(){
		GUILayout.BeginHorizontal ();
		GUILayout.Label ("Admin key:");
		adminApiKey = GUILayout.TextField(adminApiKey, GUILayout.MinWidth(300));
		GUILayout.EndHorizontal ();

		if (GUILayout.Button ("Generate")) {
			// runToCreate is cleared only by Stop, so after a run finishes, Stop must be pressed
			// before Generate works again.
			if(!runToCreate) {
				generateGames();
			}
		}

		if (GUILayout.Button ("Stop")) {
			runToCreate = false;
			if (cEnum != null) {
				StopCoroutine(cEnum);
			}
			cEnum = null;
		}

		GUILayout.Label ("t=" + t);
		GUILayout.Label ("running: " + runToCreate);
		GUILayout.Label ("created: " + createdGames);
		GUILayout.Label ("errors: " + creationErrors);

		if(GUILayout.Button("Create db's")) {
			createDBs();
		}
	}

	void generateGames(){
		runToCreate = true;

		App42API.Initialize(apiKey, secretKey);
		App42Log.SetDebug(true);

		gs = App42API.BuildGameService();
		gs.SetAdminKey (adminApiKey);

		creationsInProcess = 0;
		gameCb = new App42GameCb (
				(o) => {
					creationsInProcess--;
					createdGames++;
				},
				(e) => {
					Debug.LogError ("Error creating game:" + e.Message);
					creationsInProcess--;
					creationErrors++;
				}
				);

		createdGames = 0;
		creationErrors = 0;

		cEnum = gameCreationProcessor ();
		StartCoroutine (cEnum);
	}

	IEnumerator gameCreationProcessor(){
		for (int p = 0; p < maxPacks; p++) {
			for (int l = 0; l < maxLevels; l++) {
				// With the defaults of 10 packs and 500 levels, this issues 5000 requests, from
				// g_0_0 to g_9_499.
				string gameName = string.Format("g_{0}_{1}", p, l);

				LogLog.Log("Create gamename: " + gameName);

				// Yields a frame while more than five requests are pending, so at most six are in
				// flight at once.
				while(creationsInProcess > 5) {
					yield return null;
				}

				creationsInProcess++;

				gs.CreateGame(gameName, "Game config: " + gameName, gameCb);
			}
		}
	}

	void createDBs() {
		App42API.Initialize(apiKey, secretKey);
		App42Log.SetDebug(true);

		StorageService service = App42API.BuildStorageService();
	}
}
