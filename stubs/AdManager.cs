// Stand-in for the game's ad service (AdMob): it shows no ad, it says that one would show.
using UnityEngine;

public class AdManager : MonoBehaviour {

	public void ShowAdmobAd() {
		Debug.Log("ad: an AdMob ad would show here");
	}
}
