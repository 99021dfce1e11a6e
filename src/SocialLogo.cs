/*
 * Shows the logo only on the click numbered clicksToLogo; every other click, before or after,
 * hides it.
 */
using UnityEngine;

public class SocialLogo : MonoBehaviour {

	public		GameObject			logo ;
	public		int					clicksToLogo ;

	private		int					cnt ;

	// Use this for initialization
	void Start () {
		cnt = 0 ;
	}

	public void OnMouseDown () {
		cnt++ ;
		if(logo != null&& cnt == clicksToLogo) {
			logo.SetActive(true);
		}
		else if(logo != null) {
			logo.SetActive(false);
		}
	}
}
