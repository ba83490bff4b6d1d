/*
 * Switches this particle system's emission on or off by the player's distance. A coroutine checks
 * this every frame until SlenderAI reports _killing.
 */
using UnityEngine;
using System.Collections;

public class ParticlesSlender : MonoBehaviour 
{
    Transform PlayerTransform;
    SlenderAI AI;
    Transform cachedTransform;
    ParticleSystem PS;
	void Start () 
    {
        PlayerTransform = FindObjectOfType<PlayerScript>().transform;
        cachedTransform = transform;
        PS = GetComponent<ParticleSystem>();
        AI = FindObjectOfType<SlenderAI>();
        StartCoroutine(CheckDistance());
	}

    /// <summary>
    /// 16 is a squared distance, so emission turns on within 4 units and off beyond that; at
    /// exactly 4 nothing changes. Once _killing becomes true the loop ends and emission stays as it
    /// was last set.
    /// </summary>
    IEnumerator CheckDistance()
    {
        while (!AI._killing)
        {
            yield return null;
            if (AdditionalFunctionality.SqrDistanceTo(cachedTransform.position, PlayerTransform.position) < 16f && PS.enableEmission==false)
            {
                PS.enableEmission = true;
            }
            if (AdditionalFunctionality.SqrDistanceTo(cachedTransform.position, PlayerTransform.position) > 16f && PS.enableEmission == true)
            {
                PS.enableEmission = false;
            }
        }
    }
	
	
}
