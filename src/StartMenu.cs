/*
 * Starts the menu music and social platform, then a coroutine waits until the remote level config
 * is initialized or its update has started, and any popup loading bar is hidden.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DarkTonic.MasterAudio;
using Ionic.Zip;



using UnityEngine.SceneManagement;
using CodeControl;

public class StartMenu : MonoBehaviour {
    public Button start;

    public void Start ()
	{
		MasterAudio.StartPlaylist("menu");
		PlatformSocial.Instance().Initialize(null);
		StartCoroutine(StartingSequence());
	}

	IEnumerator StartingSequence()
	{
		yield return new WaitUntil(() => IsLoadingWasCompleted());
		while (LoadingBarViewPopups.InstancePopup != null && LoadingBarViewPopups.InstancePopup.IsShown)
		{
			yield return GlobalActions._waitForEndOfFrame;
		}
		int launches = GameData.Get().launches;
		// More than two launches go to the map. Earlier launches jump straight into level 0,
		// spending one life and flagging the stats panel to show an extra life.
		if (launches > 2)
		{
			SceneManager.LoadScene(Constants.SceneNames.MapScene.ToString(), LoadSceneMode.Single);
		}
		else
		{
			GameData.CurrentLevelId = 0;
			GameData.Get().lastOpenedLevelId = 0;
			GameData.CurrentWorldId = 0;
			GameData.Get().PlayerLives.SpendLife(1);
			StatsPanelView.ShowExtraLife = true;
			SceneManager.LoadScene(Constants.SceneNames.InGame.ToString(), LoadSceneMode.Single);
		}
		yield return null;
	}

	public bool IsLoadingWasCompleted()
	{
		return RemoteLevelsConfig.Instance != null &&
		       (RemoteLevelsConfig.Instance.IsInitialized || RemoteLevelsConfig.Instance.IsUpdateStarted);
	}
}
