/*
 * Switches the diver's DOTween animations between an idle tween and a movement tween by id, and
 * records which was last requested so HeroController can check IsInIdle before switching.
 */
using UnityEngine;
using DG.Tweening;

public class DiverAnimation : MonoBehaviour, IHeroAnimationController {
	public DOTweenAnimation[] animationsWithPeriod;

	bool isInIdle = true;

	public void StartIdle () {
		isInIdle = true;
		if (animationsWithPeriod != null) {
			for (int i = 0; i < animationsWithPeriod.Length; i++) {
				// Pausing first stops the other state's tween before the new id plays.
				animationsWithPeriod[i].DOPause();
				animationsWithPeriod[i].DOPlayById("an_hero_diver_idle");
			}
		}
	}

  public void StartMovement (bool isUp) {
		isInIdle = false;
		if (animationsWithPeriod != null) {
			for (int i = 0; i < animationsWithPeriod.Length; i++) {
				animationsWithPeriod[i].DOPause();
				animationsWithPeriod[i].DOPlayById("an_hero_diver_move");
			}
		}
  }

	public bool IsInIdle() {
		return this.isInIdle;
	}
}
