/*
 * Initializes the VungleAndroid ad plugin on start, plays a modal video ad only when one is
 * available, and passes app pause and resume to the plugin.
 */
using UnityEngine;

public class AdManager : MonoBehaviour {

	void Start(){
		VungleAndroid.init("YOUR_VUNGLE_APP_ID");
		Debug.Log("Ads initialized");
	}
	
	public void ShowInterstitial (){
		if(VungleAndroid.isVideoAvailable()){
			VungleAndroid.playModalAd();
		}else{
			Debug.Log("No ad fill");
		}
	}

	public void OnApplicationPause(bool isPaused){
		if(isPaused){
			VungleAndroid.onPause();
		}else{
			VungleAndroid.onResume();
		}
	}
}
