/*
 * Looks up the PlatformSocial singleton in Start and keeps it in a private field.
 */
using UnityEngine;

public class SocialBtnEnabled : MonoBehaviour {
	private PlatformSocial  platformSocial ;

	void Start () {
		platformSocial = PlatformSocial.Instance () ;
	}	
}
