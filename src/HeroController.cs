/*
 * Spawns the hero avatar from a prefab under this object and drives its animation from how far the
 * map has scrolled. After each GlobalActions delay, Update compares the map root's vertical
 * offset, divided by the canvas scale, with the last sample. It then tells the avatar's
 * IHeroAnimationController to move or to go idle.
 */
using UnityEngine;
using DG.Tweening;

public class HeroController : MonoBehaviour {
  
	public static readonly int[] BLOCKS_AVATAR = new int[] {
		0, 0, 0, 1, 2, 3, 3, 4, 4
	};
	public const float BASE_AVATAR_SCALE = 0.0033834584f;

	public MapManager mapManager;
	public GameObject[] avatarsPrefabs;
	public Canvas canv;
	public RectTransform mapRoot;
	
	GameObject avatar;
	int lastAvatarId;

	IHeroAnimationController aController;

	float lastY;
	bool isWaitingPeriod;

	// Use this for initialization
	void Start () {
		CreateAvatar();
		lastAvatarId = 0;
		lastY = GetCurrentY();
		isWaitingPeriod = false;
	}
	
	// Update is called once per frame
	void Update () {
		if (!isWaitingPeriod) {
			isWaitingPeriod = true;
			float currentY = GetCurrentY();
			// A change of more than 10 units starts movement, with isUp true when the value grew;
			// for example, going from 100 to 115 gives true. A change of exactly 10 does nothing.
			if (Mathf.Abs(lastY - currentY) > 10f && aController.IsInIdle()) {
				aController.StartMovement(lastY - currentY < 0);
			} else if (Mathf.Abs(lastY - currentY) < 10f && !aController.IsInIdle()) {
				aController.StartIdle();
			}
			lastY = currentY;
			GlobalActions.Instance.InvokeWithDelay(() => {
				isWaitingPeriod = false;
			}, GlobalActions._wait0dot01Second);
		}
	}

	float GetCurrentY() {
		return Mathf.Abs(mapRoot.position.y) / canv.transform.localScale.x;
	}

	void CreateAvatar(int id = 0) {
		if (avatar != null) {
			Destroy(avatar);
		}
		avatar = Instantiate(avatarsPrefabs[id], transform);
		avatar.GetComponent<RectTransform>().localScale = new Vector3(BASE_AVATAR_SCALE, BASE_AVATAR_SCALE, 1);
		aController = avatar.GetComponent<IHeroAnimationController>();
	}
}
