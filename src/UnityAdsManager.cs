using UnityEngine;

public class UnityAdsManager : MonoBehaviour {

	public bool testMode = false;
	static public UnityAdsManager instance = null;

	bool adFinished = false;

	void Awake() {
		if (instance == null) {
			instance = this;
		} else {
			Destroy (gameObject);
		}
		DontDestroyOnLoad(gameObject);

		// Initialize only once, and only on platforms that support ads.
		if (!UnityEngine.Advertisements.Advertisement.isInitialized && UnityEngine.Advertisements.Advertisement.isSupported) {
			UnityEngine.Advertisements.Advertisement.Initialize 
			("YOUR_UNITY_ADS_GAME_ID", testMode);
		}
	}
	
	// The ad's result comes back when the ad closes, on a later frame: resultHandler is then told whether it
	// finished (and at once that it did not, when no ad was ready). Returns whether an ad was shown.
	public bool ShowAd(System.Action<bool> resultHandler) {
			
		adFinished = true;
		
		if (UnityEngine.Advertisements.Advertisement.IsReady (null)) {
			
			UnityEngine.Advertisements.ShowOptions options = new UnityEngine.Advertisements.ShowOptions ();
			// This callback runs after the ad closes. Only a finished ad sets the flag true; a
			// skipped or failed ad sets it false.
			options.resultCallback = result => {
				
				switch (result) {
				case UnityEngine.Advertisements.ShowResult.Finished:
					adFinished = true;
					break;
				case UnityEngine.Advertisements.ShowResult.Skipped:
					adFinished = false;
					break;
				case UnityEngine.Advertisements.ShowResult.Failed:
					adFinished = false;
					break;
				}
				resultHandler (adFinished);
			};
			// Show with default zone and using callback
			UnityEngine.Advertisements.Advertisement.Show (null, options);
			return true;
		} 
		// No ad was shown because none was ready.
		resultHandler (false);
		return false;
	}	
}
