using UnityEngine;
using AppodealAds.Unity.Common;
using AppodealAds.Unity.Api;

public class AppodealManager : MonoBehaviour, IVideoAdListener
{
	public static AppodealManager instance = null;
	public delegate void OnVideoFinished(bool finished);
	OnVideoFinished callback;

	string appodeal_app_key = "YOUR_APPODEAL_APP_KEY"; // Set an Appodeal Application Key.

	void Awake()
	{
		instance = this;
		Appodeal.initialize(appodeal_app_key, Appodeal.VIDEO);
		Appodeal.setVideoCallbacks(this);
	}

	// starts ad video show
	public void show_video(OnVideoFinished _callback = null)
	{
		Debug.Log("show video");
		// Only the latest callback is kept; a new show replaces a pending one.
		callback = _callback;
		if(Appodeal.isLoaded(Appodeal.VIDEO)){
			Appodeal.show(Appodeal.VIDEO);
		}else if(callback != null){
			callback(false);
		}
	}

	public void onVideoLoaded ()
	{
		// video ad load (available for Appodeal.show(Appodeal.VIDEO)).
	}

	public void onVideoFailedToLoad()
	{
		if(callback != null){
			callback(false);
			// Cleared after use so a callback fires at most once per show.
			callback = null;
		}
	}

	public void onVideoShown() 
	{
		// video ad show.
	}

	public void onVideoFinished()
	{
		// video ad watching finished.
		if(callback != null){
			callback(true);
			callback = null;
		}
	}

	public void onVideoClosed() 
	{
		// video ad close.
	}

	public void onVideoClicked()
	{
		// video ad clicked.
	}
}
