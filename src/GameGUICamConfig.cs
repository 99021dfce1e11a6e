using UnityEngine;

/// <summary>
/// Has no behaviour of its own, because Start is empty.
/// </summary>
public class GameGUICamConfig : MonoBehaviour {

	// Use this for initialization
	void Start () {
	}
}
