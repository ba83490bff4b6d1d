/*
 * Exit dialog: one button quits the application, the other hides the dialog's object.
 */
using UnityEngine;

public class ExitFrameController : MonoBehaviour
{

	// Use this for initialization
	void Start ()
	{
	}
	
	public void Exit()
    {
        Application.Quit();
    }

    public void Cancel()
    {
        gameObject.SetActive(false);
    }
}
