/*
 * Shows an App42 leaderboard as a Unity UI list and switches it between a friends board and a
 * world board. The button handlers and OnEnable set currentMode, reset lastMode to NONE and start
 * a coroutine. That coroutine waits for the social service to be ready, then requests both boards;
 * the callbacks only store the results in gameFriends and gameWorld. Update polls while lastMode
 * is NONE and rebuilds the list once the board for currentMode has arrived. Each row then loads
 * its profile icon through IconsCache or a download.
 */
#region Using Directives
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using com.shephertz.app42.paas.sdk.csharp.game;
#endregion

// base UI versions
public class GlobalRankings : MonoBehaviour {
	/// <summary>
	/// NONE is only assigned to lastMode, where it means the list has not been filled for
	/// currentMode yet.
	/// </summary>
	public enum Mode { FRIENDS, WORLD, NONE }

	/// <summary>
	/// True while the friends request is in flight, so a repeated fetch skips it instead of sending
	/// a duplicate; the success and error callbacks both clear it.
	/// </summary>
	public bool WaitForFriends;
	public bool WaitForGlobals;
	public GameObject userItemPrefab;
	public Mode currentMode;
	public Mode lastMode;

	public GameObject[] buttons;
	public GameObject waitingObject;


	public Transform root_list;

	private int pendingRequests ;

	private Game gameWorld ;
	private Game gameFriends ;

	private bool hasStarted;	// tell if Start() has completed first time. used by OnEnable to not to call checkCoroutine until has been started

	private Coroutine checkCoroutine;

	public int defaultCount = 5;	// number of users to request (if there are enough users)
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
	/// Clears the list first, so passing null just empties it; each score becomes one row, named
	/// "Anonymous" with no picture when it has no Facebook profile.
	/// </summary>
	public void fillFromApp42Game(Game g) {
		clearChildsInTransform(root_list);

		if (g == null) {
			return;
		}

		IList<Game.Score> scores = g.GetScoreList();
		foreach(Game.Score score in scores) {
			// The cast truncates before Abs, so a value of -1234.7 becomes -1234 and then 1234.
			int val = Mathf.Abs((int)score.GetValue());
			string userName = "Anonymous" ;
			string pictureUrl = null;
			// maybe the score has no associated fb profile, so must check for null
			if(score.facebookProfile != null) {
				userName = score.facebookProfile.name;
				pictureUrl = score.facebookProfile.picture ;
				if(userName.Length > 50) {
					userName = userName.Substring(0,50);
				}
			}
			createUserItem(userName ,string.Format("{0}", score.GetRank()), val , pictureUrl);
		}
	}

	/// <summary>
	/// Clears the list only when leaving friends mode; lastMode NONE lets Update fill the world
	/// list once gameWorld is set, and the new fetch skips any board still in flight.
	/// </summary>
	public void btnShowWorld() {
		if(this.currentMode == Mode.FRIENDS) {
			this.fillFromApp42Game(null);
		}
		currentMode = Mode.WORLD;
		this.lastMode = Mode.NONE;

		animateModeButtons();

		checkCoroutine = StartCoroutine(checkAndFetchDataFromServer());
	}

	public void btnShowFriends() {
		if(currentMode == Mode.WORLD) {
			this.fillFromApp42Game(null);
		}
		currentMode = Mode.FRIENDS;
		this.lastMode = Mode.NONE;

		animateModeButtons();
		checkCoroutine = StartCoroutine(checkAndFetchDataFromServer());
	}



	void Awake() {
		this.lastMode = Mode.NONE;

		waitingObject.SetActive(false);

		this.pendingRequests = 0 ;
	}

	/// <summary>
	/// Unity runs OnEnable before Start, so the first enable returns here and Start's
	/// btnShowFriends starts the only fetch.
	/// </summary>
	void OnEnable() {
		if (!this.hasStarted) {
			return;
		}
		LogLog.Warning("enabling user rankings") ;
		this.lastMode = Mode.NONE;

		this.currentMode = Mode.FRIENDS ;

		animateModeButtons();

		waitingObject.SetActive(false);
		checkCoroutine = StartCoroutine(checkAndFetchDataFromServer());
	}

	void OnDisable() {
		// Stops the fetch started last, by its handle.
		if (checkCoroutine != null) {
			StopCoroutine(checkCoroutine);
		}
		this.pendingRequests = 0 ;
	}

	/// <summary>
	/// Waits one frame, then polls every 0.25 s while showing the waiting object until the social
	/// service is ready, then requests both boards regardless of the current mode.
	/// </summary>
	IEnumerator checkAndFetchDataFromServer() {
	
		yield return GlobalActions._waitForEndOfFrame;	// wait to prevent self freeze on first call

		waitingObject.SetActive(true);
		while(! GameLeaderboardSocial.Instance.IsReady) {
			yield return GlobalActions._wait0dot25Second;
			LogLog.Log("Waiting for ready social service");
		}

		waitingObject.SetActive(false);
			

		if(! this.WaitForFriends) {
			this.WaitForFriends = true;
			GameLeaderboardSocial.Instance.app42GetTotalPassedFriendsBoard(this.defaultCount, delegate(Game g){
                this.gameFriends = g ;
				this.WaitForFriends = false ;  
			},delegate(Exception e){
                // A failed request leaves the board null, so Update hides the waiting object and
                // leaves that mode's list empty.
                gameFriends = null ;
                this.WaitForFriends = false ;
                LogLog.Error("Error getting freinds leaderboard: "+ e.Message);
			});
		}
			

		if(!this.WaitForGlobals) {
			this.WaitForGlobals = true;
			GameLeaderboardSocial.Instance.app42GetTotalPassedGlobalBoard(this.defaultCount, delegate(Game g){
                this.gameWorld = g ;
                this.WaitForGlobals = false ;
			},delegate(Exception e){
				this.gameWorld = null ;
				this.WaitForGlobals = false ;
                LogLog.Error("Error getting global leaderboard: "+ e.Message);
			});
		}

	}

	// Use this for initialization
	void Start () {
		this.hasStarted = true;
		btnShowFriends();
	}

	// Update is called once per frame
	void Update () {
		// Example: after btnShowWorld, frames show the waiting object while WaitForGlobals is
		// true; once the callback sets gameWorld, one frame fills the list and sets lastMode to
		// WORLD, stopping further rebuilds.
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
	/// The prefab needs children named rank, name and score with Text and ico with RawImage, or a
	/// Find returns null and the assignments throw; the local transform is reset after parenting so
	/// each row starts at unit scale.
	/// </summary>
	private void createUserItem(string userName, string userRank,int scoreVal, string pictureUrl) {

		GameObject obj = Instantiate(userItemPrefab) ;
		obj.GetComponent<RectTransform>().SetParent(root_list);

		obj.transform.localScale = new Vector3(1,1,1);
		obj.transform.localPosition = Vector3.zero;
		obj.transform.localRotation = Quaternion.identity;

		Text scoreRank = obj.transform.Find("rank").GetComponent(typeof(Text)) as Text;
		Text scoreName = obj.transform.Find("name").GetComponent(typeof(Text)) as Text;
		Text scoreValue = obj.transform.Find("score").GetComponent(typeof(Text)) as Text;

		RawImage profileIco = obj.transform.Find("ico").GetComponent(typeof(RawImage)) as RawImage ;

		scoreName.text = userName;
		scoreRank.text = userRank;
		scoreValue.text = string.Format("{0}",scoreVal);

		StartCoroutine(dlAndAssignIcon(pictureUrl, profileIco));
	}

	/// <summary>
	/// Destroy is deferred to the end of the frame, so the old rows are still children while the
	/// new ones are added.
	/// </summary>
	private void	clearChildsInTransform(Transform root) {
		foreach(Transform tr in root) {
			Destroy(tr.gameObject) ;
		}
	}

	/// <summary>
	/// A null or empty URL leaves the icon untouched; a cached texture is reused, otherwise it is
	/// downloaded and cached on success, and after a failure the icon gets a null texture.
	/// </summary>
	IEnumerator dlAndAssignIcon(String iconUrl, RawImage destTex) {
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
					IconsCache.addIcon(iconUrl,dl.texture);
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
			destTex.texture = t;
		}
		else {
			LogLog.Warning("Missing destination texture for url:"+ iconUrl );
		}
	}

	private void animateModeButtons() {
		// A button pulses when its lowercased name contains the mode name, e.g. "friends" for
		// FRIENDS; the others stop and return to unit scale.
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
