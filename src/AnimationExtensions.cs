/*
 * Extension helpers that start an Animator state or a legacy Animation clip, with coroutine forms
 * that call onComplete once the state or clip length has passed. The IEnumerator overloads do
 * nothing until run with StartCoroutine. With useTimeScale false, the clip is driven by hand from
 * Time.realtimeSinceStartup, so it advances even while Time.timeScale is zero.
 */
using UnityEngine;
using System.Collections;

public static class AnimationExtensions {
	
	public static void AnimatorPlayState(this GameObject gameObject, string stateName){
		Animator animator = gameObject.GetComponent( typeof(Animator) ) as Animator ;
		if( animator != null){
			animator.Play(stateName);
		}
	}
	
	public static IEnumerator AnimatorPlayState(this GameObject gameObject, string stateName, System.Action onComplete){
		Animator anm = gameObject.GetComponent( typeof(Animator) ) as Animator ;
		if( anm != null){
			anm.Play(stateName);
			// Waits one frame so that layer 0's state info reports the state just played rather
			// than the previous one.
			yield return null;
			AnimatorStateInfo ai = anm.GetCurrentAnimatorStateInfo(0);
			
			// WaitForSeconds runs on scaled time, so the wait stretches or shrinks with
			// Time.timeScale.
			yield return new WaitForSeconds( ai.length );
			
			if( onComplete != null){
				onComplete();
			}
		}
	}

	public static IEnumerator Play(this Animation animation, string clipName, bool useTimeScale, System.Action onComplete) {
		if(!useTimeScale) {
		AnimationState _currState = animation[clipName];
		bool isPlaying = true;
		float _startTime = 0;
		float _progressTime = 0;
		float _timeAtLastFrame = 0;
		float _timeAtCurrentFrame = 0;
		float deltaTime = 0;

		animation.Play (clipName);
		_timeAtLastFrame = Time.realtimeSinceStartup;

		while(isPlaying) {
			_timeAtCurrentFrame = Time.realtimeSinceStartup;
			deltaTime = _timeAtCurrentFrame - _timeAtLastFrame;
			_timeAtLastFrame = _timeAtCurrentFrame;
			
			_progressTime += deltaTime;
			// For example, 0.5 s elapsed on a 2 s clip gives normalizedTime 0.25, and Sample then
			// poses the object at that point.
			_currState.normalizedTime = _progressTime / _currState.length;
			animation.Sample ();
			
			if (_progressTime >= _currState.length) {
				// A looping clip restarts from zero and never leaves the loop, so onComplete is
				// reached only for non-looping wrap modes.
				if (_currState.wrapMode != WrapMode.Loop) {
					isPlaying = false;
				} else {
					_progressTime = 0.0f;
				}
			}
			
			yield return GlobalActions._waitForEndOfFrame;
		}

		yield return null;
		if( onComplete != null) {
			onComplete();
		}
		} else {
			animation.Play (clipName);
			yield return new WaitForSeconds( animation[clipName].length );
			if( onComplete != null) {
				onComplete();
			}
		}
	}

}
