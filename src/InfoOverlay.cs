/*
 * Drives a single overlay in one of three modes: a waiting spinner, a dialog with a close button,
 * or a message that hides itself after a delay. Each mode goes through show, which cancels any
 * pending timed hide and plays the appear animation only when the overlay was inactive. hide plays
 * the hide animation and deactivates the object at its end. While the overlay is shown without its
 * close button, Update adds up time and hides after timeoutForAutoClose seconds.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;


public class InfoOverlay : MonoBehaviour {

public GameObject closeBtn;
public UILabel mainMessage;
public GameObject waitWheel;
public float timeoutForAutoClose = 20.0f;

float timeOnShow;
bool requestedHide;
Coroutine hideRoutine;
static Action OnTimeout;

// Use this for initialization
void Start ()
{
	UIPlayTween btn = closeBtn.GetComponent(typeof(UIPlayTween)) as UIPlayTween;

	btn.onFinished.Add(new EventDelegate(onCloseBtn));
}

// Update is called once per frame
void Update() { 

if (gameObject.activeSelf && !closeBtn.activeSelf) {
	timeOnShow += Time.deltaTime;

	// requestedHide blocks repeat hide calls until the hide animation's callback clears it.
	if (timeOnShow > timeoutForAutoClose && !requestedHide) {
		requestedHide = true;

		hide();
	}
 }
}

void onCloseBtn() {

	hide();
}


public void setWaiting() {

	show();


	waitWheel.SetActive(true);
	closeBtn.SetActive(false);
	mainMessage.gameObject.SetActive(true);

	mainMessage.text = Loc.Get("MSG_WAITING");
}

public void setDialogMode(string message) {

	show();


	waitWheel.SetActive(false);
	closeBtn.SetActive(true);

	mainMessage.text = message;
}


public void setMessageAndHide(string message, float timeout = 3.0f) {
	show();


	waitWheel.SetActive(false);
	closeBtn.SetActive(false);

	mainMessage.text = message;

	// show has already stopped any earlier timed hide, so only this one stays pending.
	hideRoutine = StartCoroutine(hideAfterTime(timeout));
}

System.Collections.IEnumerator hideAfterTime(float t) {


	yield return new WaitForSeconds(t);

	hide();
}

public void show() {

	// A newer message cancels the timed hide of an earlier one.
	if (hideRoutine != null) {
		StopCoroutine(hideRoutine);
	}
	if (gameObject.activeSelf) {
		return;
	}

	gameObject.SetActive(true);
	timeOnShow = 0f;

	Animation anim = GetComponent<Animation>();
	StartCoroutine(anim.Play("wait_overlay_appear", false, () => {  }));
}


public void hide() {

	if (!gameObject.activeSelf) {
		return;
	}

	Animation anim = GetComponent<Animation>();


	StartCoroutine(anim.Play("wait_overlay_hide", false, () => { gameObject.SetActive(false);

	requestedHide = false;
	} ));
}

public void refreshPanel() {
	var uipanel= GetComponent(typeof(UIPanel)) as UIPanel;
	uipanel.Invalidate(true);
}
}
