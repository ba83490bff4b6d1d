/*
 * Opens every address in Url in turn when the button is pressed.
 */
using UnityEngine;

public class UrlButton : MonoBehaviour
{

    public string[] Url;

    public void OpenBrowser()
    {
        foreach (var url in Url)
        {
            Application.OpenURL (url);
        }
    }
}
