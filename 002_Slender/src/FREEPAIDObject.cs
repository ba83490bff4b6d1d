/*
 * Deactivates its object on Awake when marked FREEOnly; PAIDOnly objects stay active.
 */
using UnityEngine;

public class FREEPAIDObject : MonoBehaviour
{
	public FREEPAID AppearIn;
	
	private void Awake()
	{
		if (AppearIn == FREEPAID.FREEOnly)
		{
			gameObject.SetActive(false);
		}
	}
	
	public enum FREEPAID
	{
		PAIDOnly,
		FREEOnly
	}
}
