/*
 * Picks one link for the running platform at start and opens it when the button is pressed; a rate
 * button also records in the save data that the player has rated before opening it.
 */
using UnityEngine;

public class AdvertismentButton : MonoBehaviour
{

    public string AndroidAdvURL;
    public string AndroidAdvURLFree;

    public string AppleAdvURL;
    public string AppleAdvURLFree;

    public string WinAdvURL;
    public string WinAdvURLFree;

    public bool RateButton;

    private string AdvURL;

    public bool disable_on_ios = false;

    void Start ()
	{
	    // The platform is compared by its enum name; both editors use the Android link, and any
	    // platform not listed leaves AdvURL null.
	    var platform = Application.platform.ToString();
	    if (platform == "Android" || platform == "OSXEditor" || platform == "WindowsEditor")
	    {
	        AdvURL = AndroidAdvURL;
	    }

	    else if (platform == "IPhonePlayer")
	    {
	        
	            AdvURL = AppleAdvURL;
	    }
	    else if (platform == "WindowsPlayer")
	    {

	        AdvURL = WinAdvURL;
	    }
        
    }

    public void OpenUrl()
    {
        Debug.Log("Open URL");
        if (RateButton)
        {
            SaveManager.Rated = true;
            SaveManager.Save();
        }
        Application.OpenURL(AdvURL);
    }
}
