/*
 * Runs translation setup on Awake so labels can look up texts.
 */
using UnityEngine;

public class TranslationInitializer : MonoBehaviour
{
	void Awake ()
	{
        TranslationManager.Instance.Initialize();
	}
}
