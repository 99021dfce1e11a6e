/*
 * Shows friends or world App42 scores in a list laid out by a UITable. Update polls the stored
 * Game for currentMode and rebuilds the list once when it is present. No requests are made here:
 * gameFriends, gameWorld and the wait flags have to be set from outside through the properties and
 * public fields. Awake needs a child named root_list that carries a UITable.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using com.shephertz.app42.paas.sdk.csharp.game;

public class UsersRankings : MonoBehaviour {
	public enum Mode { FRIENDS, WORLD, NONE }

	/// <summary>
	/// Set from outside; while true and the friends board is null, Update shows the waiting object.
	/// </summary>
	public bool WaitForFriends;
	public bool WaitForGlobals;
	public GameObject userItemPrefab;
	public Mode currentMode;
	public Mode lastMode;

	public GameObject[] buttons;
	public GameObject waitingObject;

	private Transform root_list ;
	private UITable	rootTable ;

	private Game gameWorld ;
	private Game gameFriends ;


	public Game GameFriends {
		get {
			return this.gameFriends;
		}
		set {
			gameFriends = value;
		}
	}

	public Game GameWorld {
		get {
			return gameWorld;
		}
		set {
			gameWorld = value;
		}
	}

	/// <summary>
	/// Null only clears the rows; after adding rows it lays the table out now and sets
	/// repositionNow so it lays out again.
	/// </summary>
	public void fillFromApp42Game(Game g) {
		clearChildsInTransform(root_list);

		if (g == null) {
			return;
		}

		IList<Game.Score> scores = g.GetScoreList();
		foreach(Game.Score score in scores) {
			// The cast truncates before Abs, so -1234.7 shows as 1234.
			int val = Mathf.Abs((int)score.GetValue());
			string userName = "Anonymous" ;
			string pictureUrl = null;
			// maybe the score has no associated fb profile, so must check for null
			if(score.facebookProfile != null) {
				userName = score.facebookProfile.name;
				pictureUrl = score.facebookProfile.picture ;
			}
			createUserItem(userName ,val , pictureUrl);
		}

		rootTable.Reposition();
		rootTable.repositionNow = true;
	}

	/// <summary>
	/// Only clears the list and switches the mode; no fetch starts, so the list fills only once
	/// gameWorld is set.
	/// </summary>
	public void btnShowWorld() {
		if(this.currentMode == Mode.FRIENDS) {
			this.fillFromApp42Game(null);
		}
		currentMode = Mode.WORLD;
		this.lastMode = Mode.NONE;

		animateModeButtons();
	}

	public void btnShowFriends() {
		if(currentMode == Mode.WORLD) {
			this.fillFromApp42Game(null);
		}
		currentMode = Mode.FRIENDS;
		this.lastMode = Mode.NONE;

		animateModeButtons();
	}



	void Awake() {
		// Needs a direct child named root_list; without it root_list is null and the next line
		// throws.
		root_list = transform.Find("root_list");
		rootTable = root_list.GetComponent(typeof(UITable)) as UITable;

		this.lastMode = Mode.NONE;

		waitingObject.SetActive(false);
	}

	/// <summary>
	/// Runs on every enable, the first included, resetting to friends mode and making Update refill
	/// the list.
	/// </summary>
	void OnEnable() {
		LogLog.Warning("enabling user rankings") ;
		this.lastMode = Mode.NONE;

		this.currentMode = Mode.FRIENDS ;

		animateModeButtons();

		waitingObject.SetActive(false);
	}

	// Use this for initialization
	void Start () {
	}

	// Update is called once per frame
	void Update () {
		if (this.lastMode == Mode.NONE) {
			switch (currentMode) {
			case Mode.FRIENDS:
				if(gameFriends != null) {
					fillFromApp42Game(gameFriends);
					this.lastMode = Mode.FRIENDS;
					waitingObject.SetActive(false);
				}
				else if(this.WaitForFriends) {
					waitingObject.SetActive(true);
				}
				else {
					waitingObject.SetActive(false);
				}
				break;

			case Mode.WORLD:
				if(gameWorld != null) {
					fillFromApp42Game(gameWorld);
					this.lastMode = Mode.WORLD;
					waitingObject.SetActive(false);
				}
				else if(this.WaitForGlobals) {
					waitingObject.SetActive(true);
				}
				else {
					waitingObject.SetActive(false);
				}
				break;
			}
		}
	}

	/// <summary>
	/// The prefab needs children name and score with UILabel and icon with UITexture; only the
	/// scale is reset after parenting.
	/// </summary>
	private void createUserItem(string userName, int userScore, string pictureUrl) {

		GameObject obj = Instantiate(userItemPrefab) ;
		obj.transform.parent = root_list;

		obj.transform.localScale = new Vector3(1,1,1);

		UILabel scoreName = obj.transform.Find("name").GetComponent(typeof(UILabel)) as UILabel;
		UILabel scoreValue = obj.transform.Find("score").GetComponent(typeof(UILabel)) as UILabel;
		UITexture profileIco = obj.transform.Find("icon").GetComponent(typeof(UITexture)) as UITexture ;

		scoreName.text = userName;
		scoreValue.text = userScore.ToString();
		StartCoroutine(dlAndAssignIcon(pictureUrl, profileIco));
	}

	private void	clearChildsInTransform(Transform root) {
		foreach(Transform tr in root) {
			Destroy(tr.gameObject) ;
		}
	}

	/// <summary>
	/// A null or empty URL leaves the icon as it is; otherwise it reuses a cached texture or
	/// downloads and caches one, and a failed download sets mainTexture to null.
	/// </summary>
	IEnumerator dlAndAssignIcon(String iconUrl, UITexture destTex) {
        if(iconUrl == null || iconUrl == string.Empty) {
            yield break ;
        }

		Texture2D t = IconsCache.get(iconUrl);
		
		if(t == null) {
			WWW dl = new WWW(iconUrl);
			yield return dl;

			if(dl.error == null || dl.error == string.Empty ){
				LogLog.Log("Set profile icon for url:" + iconUrl);
				if(destTex != null) {
					t = dl.texture;
					IconsCache.addIcon(iconUrl,t);
				}
				else {
					LogLog.Warning("Missing destination texture for url:"+ iconUrl );
				}
			}
			else {
				LogLog.Warning("Could not download user profile icon: " + dl.error + "url:" + iconUrl);
			}
		}
		
		if(destTex != null) {
			destTex.mainTexture = t;
		}
		else {
			LogLog.Warning("Missing destination texture for url:"+ iconUrl );
		}
	}

	/// <summary>
	/// Pulses each button whose lowercased name contains the current mode name and stops the
	/// others, returning them to unit scale.
	/// </summary>
	private void animateModeButtons() {
		string textScope = currentMode.ToString().ToLower();
		foreach(GameObject btObj in buttons) {
			if(btObj.name.ToLower().Contains(textScope)) {
				btObj.GetComponent<Animation>().Play("scale_pulse_normal");
			}
			else {
				btObj.GetComponent<Animation>().Stop();
				btObj.transform.localScale = new Vector3(1,1,1);
			}
		}
	}

}
