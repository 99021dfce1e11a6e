using UnityEngine;

public class BalloonHeroAnimationController : MonoBehaviour, IHeroAnimationController {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	/// <summary>
	/// Always reports idle, so HeroController never calls StartIdle on this avatar and only calls
	/// StartMovement.
	/// </summary>
	public bool IsInIdle() {
		return true;
	}

	public void StartIdle() {
	}

	public void StartMovement(bool isUp) {
	}
}
