/*
 * Loads the scene named by LvlName as soon as this object starts.
 */
using UnityEngine;

public class LoadLvl : MonoBehaviour 
{
    public string LvlName;
	void Start () 
	{
        Application.LoadLevel(LvlName);

	}
	
	
}
