/*
 * Manages ads through the AdmobAd singleton. Start initializes it with the serialized banner and
 * interstitial IDs, subscribes to the AdmobAdAgent interstitial events, then requests an
 * interstitial and a bottom smart banner. The ready flag is set only by the load callback and
 * gates ShowInterstitial. Resuming from pause requests a new interstitial while none is ready.
 */
using UnityEngine;

public class AdmobManager : MonoBehaviour {

	[SerializeField]
	private string _bannerID;

	[SerializeField]
	private string _interstitialID;

	private bool isInterstitialReady = false;
	
	public bool IsInterstitialReady {
		get { return isInterstitialReady; }
	}

	public void ShowInterstitial () {
		if (!isInterstitialReady) {
			return;
		}
		// The flag is cleared before showing, so further calls do nothing until the next load
		// callback sets it again.
		isInterstitialReady = false;
		AdmobAd.Instance().ShowInterstitialAd ();
	}

	public void ShowBanner () {
		AdmobAd.Instance().RefreshBannerAd ();
		AdmobAd.Instance().ShowBannerAd ();
	}

	public void HideBanner () {
		AdmobAd.Instance().HideBannerAd ();
	}

	public void OnInterstisialsLoaded () {
		Debug.Log ("Interstitial Received");
		isInterstitialReady = true;
	}

	public void OnFailedToReceiveAdInterstitial (string error) {
		Debug.LogError (error);
	}

	// Use this for initialization
	void Start () {
		AdmobAd.Instance().Init (_bannerID, _interstitialID);

		AdmobAdAgent.OnReceiveAdInterstitial += OnInterstisialsLoaded;
		AdmobAdAgent.OnFailedToReceiveAdInterstitial += OnFailedToReceiveAdInterstitial;

		AdmobAd.Instance().LoadInterstitialAd (true);
		AdmobAd.Instance().LoadBannerAd (AdmobAd.BannerAdType.SMART_BANNER, AdmobAd.AdLayout.Bottom, true);
	}

	void OnApplicationPause(bool pause) {
		// Runs only on resume (pause false); a loaded interstitial is kept rather than requested
		// twice.
		if (!pause && !isInterstitialReady) {
			AdmobAd.Instance().LoadInterstitialAd (true);
		}
	}
}
