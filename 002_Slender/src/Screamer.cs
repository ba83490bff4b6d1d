/*
 * A trigger-driven jump scare: when the player enters this object's trigger and can see the
 * target, it rolls a chance, spends one use and fires an effect chosen by Type, then may play the
 * player's breathing and spoken reactions. Start caches the scene's camera, player, AI layer mask
 * and the parts each type needs, and for Ghost may hide the whole scare for the level.
 * OnTriggerEnter starts Boo, which times the custom audio against ScreamSwitch. ScreamSwitch
 * dispatches on Type, and for Ghost it runs OffSprite, which flickers the sprite, pulls it toward
 * the camera while fading it, fades its sound with OffSound and deactivates the object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
 
using Random = UnityEngine.Random;
 
[RequireComponent(typeof(AudioSource))]
public class Screamer: MonoBehaviour {
	private LvlMainScript MS;
	

	/// <summary>
	/// Percent chance per trigger entry, compared against Random.Range(0,100), which yields 0..99
	/// inclusive; 50 passes on 51 of 100 values.
	/// </summary>
	[Range(1f, 100f)]
	public int Chance = 50;
	public enum EScreamerType {
		Faller = 0,
		Animator = 1,
		SoundOnly = 2,
		Ghost = 3
	}
	public EScreamerType Type;

	public GameObject Target;
	/// <summary>
	/// Remaining uses; Boo spends one per scare unless DebugMode is set, and does nothing once it
	/// reaches zero.
	/// </summary>
	public int Times = 1;
	public Vector3 Velocity;
	public float CustomDelay = 0f;
	public AudioClip CustomAudio;
	public float CustomAudioDelay = 0f;
	
	/// <summary>
	/// Sprite part
	/// </summary>
	public float SpriteMinDist = 2f;
	/// <summary>
	/// SpriteMinDist and SpriteMaxDist bound the distance band in which OffSprite keeps flickering;
	/// SpriteMaxTime caps that phase and SpriteOffTime sets the length of the final fade.
	/// </summary>
	public float SpriteMaxDist = 5f;
	public float SpriteMaxTime = 5f;
	public float SpriteOffTime = 2f;
	public bool DebugMode = false;
 
	public ParticleSystem HeadRndr;
	public ParticleSystem BodyRndr;
	public UI2DSprite GUIFace;
	public enum ESpriteType {
		FlyFace,
		GUIFace,
		Disapear,
		Random
	}
	public ESpriteType SpriteType = ESpriteType.Random;

	public ParticleSystem[] ChildPS;
 
	private Rigidbody Faller;
	private Animation Animation;
	/// <summary>
	/// The head particle system's AudioSource, assigned only in the Ghost setup, so it stays null
	/// for other types.
	/// </summary>
	private AudioSource SecondAS;
	private AudioSource AS;

	private Transform TargetTransform;
	private Transform CameraTransform;
	private PlayerScript Player;
	private AudioSource breathAS;


	
	
	private Transform SecondTargTransform;
 
	private Camera _camera;
	private LayerMask pLayerMask;
	private SlenderAI AI;
	/// <summary>
	/// When non-empty, these points replace the frustum test in IsInPlayerCamera with line-of-sight
	/// rays only.
	/// </summary>
	public List<Transform> RaycastPoints;


	public bool ExtraPhrases = false;
	

	void Start () {
		// Every later lookup reads Target or TargetTransform, so HeadRndr must be assigned when
		// Target is left empty.
		if(Target == null) { //If no special target, using the head particle system
 
			Target = HeadRndr.gameObject;
		}
		MS = FindObjectOfType<LvlMainScript>();



		AS = gameObject.GetComponent<AudioSource>(); //Getting own AudioSource
		// SlenderAI and PlayerScript must exist in the scene; each lookup here dereferences its
		// result directly.
		_camera = FindObjectOfType<SlenderAI>().PlayerCamera; //Getting playerCamera
		CameraTransform = FindObjectOfType<SlenderAI>().PlayerCamera.transform;
		AI = FindObjectOfType<SlenderAI>();
		pLayerMask = AI.pLayerMask;
		Player = FindObjectOfType<PlayerScript>(); //Cache Player
		TargetTransform = Target.transform; //Reducing CPU load
		breathAS = FindObjectOfType<PlayerScript>().AS2; //Cache AudioSource for StaminaLoss

		switch(Type) {
			case EScreamerType.Faller:
				if (Velocity == Vector3.zero) Debug.LogError("Velocity is 0!", this);
				Faller = Target.GetComponent<Rigidbody>(); //Caching RigidBody
			break;

			case EScreamerType.Animator:
				Animation = Target.GetComponent<Animation>();
			break;

			case EScreamerType.Ghost:
				if (HeadRndr && BodyRndr) {
					ExtraPhrases = true;
					SecondAS = HeadRndr.GetComponent<AudioSource>();
					// About 70% of the time, if the head has a Ghost component, the sprite is
					// hidden until triggered; otherwise the whole screamer is deactivated, so this
					// ghost never appears in that level.
					if (Random.Range(0f, 1f) < 0.7f && HeadRndr.GetComponent<Ghost>()) {
						HeadRndr.GetComponent<Ghost>().enabled = false;
						BodyRndr.Stop();
						HeadRndr.Stop();
						HeadRndr.gameObject.SetActive(false);
					}
					else gameObject.SetActive(false);
					TargetTransform = HeadRndr.transform;
				}
				break;
		}	
	}

	private void OnTriggerEnter(Collider other)
	{
		// Any collider starts Boo; the player tag, remaining uses, chance and visibility are all
		// checked inside it.
		StartCoroutine(Boo(other));
	}
 

	void ScreamSwitch() {
		switch(Type) {
		case EScreamerType.Faller:
			if(Faller != null) Faller.AddForce(Velocity);
			break;
		case EScreamerType.Animator:
			if(Animation != null) Animation.Play();
			else Debug.LogError("Animation is null!");
			break;
		case EScreamerType.Ghost:
			if(HeadRndr != null && BodyRndr != null) StartCoroutine(OffSprite());
			else Debug.LogError("Target HASN'T Sprite!");
			break;
		}
		// Runs for every type, so SoundOnly, which has no case above, only plays these child
		// particle systems.
		if (ChildPS != null && ChildPS.Length > 0) foreach (var ps in ChildPS) {
			if (ps != null && !ps.gameObject.activeInHierarchy) ps.gameObject.SetActive(true);
			if (ps != null) ps.Play();
		}
	}

	/// <summary>
	/// Casts a ray from each point toward the player, limited to the camera's far clip distance and
	/// the AI layer mask; a point counts when the first hit is tagged Player. An empty list gives
	/// false.
	/// </summary>
	bool ArePointsInCamera()
	{
		int count = 0;
 
		if(RaycastPoints.Count > 0)
		{
			foreach(Transform obj in RaycastPoints) {
				Vector3 point = obj.position;
				Vector3 start = Player.CachedTransform.position;
				Vector3 direction = (start - point).normalized;
				Ray ray = new Ray (point, direction);
				RaycastHit hitInfo;
				Physics.Raycast (ray, out hitInfo, _camera.farClipPlane, pLayerMask);
				if(hitInfo.collider == null) continue;
				if(hitInfo.collider.tag == "Player") count++;
			}
		}
		return count > 0;
	}
	
	/// <summary>
	/// Checks whether the target is visible from the player camera.
	/// </summary>
	/// <returns><c>true</c> if the target is in the player camera; otherwise, <c>false</c>.</returns>
	bool IsInPlayerCamera() {
		if(!_camera) return false;
		if(RaycastPoints.Count > 0)
		{
				return ArePointsInCamera();
		}
		Vector3 point = Target != null ? TargetTransform.position : HeadRndr.transform.position;
		Plane[] planes = GeometryUtility.CalculateFrustumPlanes (_camera);
		// A point on the negative side of any of the six frustum planes is outside the view.
		foreach(var plane in planes) {
			if(plane.GetSide(point) == false)
				return false;
		}
		Vector3 start = Player.CachedTransform.position;
		Vector3 direction = (start - point).normalized;
		Ray ray = new Ray (point, direction);
		RaycastHit hitInfo;
		Physics.Raycast (ray, out hitInfo, _camera.farClipPlane, pLayerMask);
		if(hitInfo.collider == null) return false;
		return hitInfo.collider.tag == "Player";
	}
 
	IEnumerator Boo(Collider other) { // Boo function
		// The second clause gives another roll when the AI noise sprite is visible, at Chance /
		// 1.5; with Chance 50 that passes on 0..33, 34 of 100 values.
		if((other.tag == "Player" && Times > 0 && Random.Range(0,100)<= Chance && IsInPlayerCamera()) 
			|| (AI.NoiseSprite.color.a>0.008f && other.tag == "Player" && Times > 0 && Random.Range(0,100)<= Chance / 1.5 && IsInPlayerCamera())) {
			// Spent before the first yield, so with Times 1 a second entry during the same scare
			// fails the check above.
			if (!DebugMode) { Times -= 1; }
			if(Type==EScreamerType.Ghost) SoundManager.PlaySFX(AS, SoundManager.LoadFromGroup("Trap"), false, 0f, SoundManager.GetVolumeSFX());
			if (CustomAudioDelay > CustomDelay && Type != EScreamerType.Ghost && SecondAS != null && !SecondAS.isPlaying && CustomAudio != null) {
				SoundManager.PlaySFX(SecondAS, CustomAudio);
			}
			// The scare and the custom audio are ordered by which of the two delays is larger.
			// When CustomAudioDelay is the larger one, the scare fires in the last branch below,
			// after the audio; exactly one of the three branches fires it.
			if (CustomDelay - CustomAudioDelay == 0) {				
				// Trace with CustomDelay 2 and CustomAudioDelay 0.5: the scare fires at once, the
				// wait below lasts 1.5 s, then the audio branch waits 0.5 s, so the audio plays at
				// 2 s. With both at 1, the scare fires at once and the audio plays at 2 s.
				ScreamSwitch();				
				yield return new WaitForSeconds(CustomDelay);
			}	
			if (CustomDelay - CustomAudioDelay > 0) {
				ScreamSwitch();
				yield return new WaitForSeconds(CustomDelay - CustomAudioDelay);
			}
			if (CustomAudio && Type != EScreamerType.Ghost) {
				yield return new WaitForSeconds(CustomAudioDelay);
				// Plays on the ghost head's source when it exists and is idle, otherwise on this
				// object's own source.
				if(SecondAS != null && !SecondAS.isPlaying)	SoundManager.PlaySFX(SecondAS, CustomAudio);
				else SoundManager.PlaySFX(AS, CustomAudio);
			}
			if (CustomDelay - CustomAudioDelay < 0) {
				ScreamSwitch();
			}
 
			// Reacts on 70% of scares, or always while the player is talking, but never if
			// breathing is already set.
			if ((Random.Range(0,100) < 70 && !Player.Breathing) || (Player.Talking && !Player.Breathing)) {
				Player.Breathing = true;
				SoundManager.PlaySFX(breathAS, SoundManager.LoadFromGroup("breath screamer"), false, 0f, SoundManager.GetVolumeSFX());
				if (Random.Range(0,100)<80 && ExtraPhrases) {
					SoundManager.PlaySFX(breathAS, TranslationManager.Instance.language==SystemLanguage.Russian?SoundManager.Load("GGRus_GotDamn"):SoundManager.Load("GGEng_Crap"), false, 0f, SoundManager.GetVolumeSFX());
					if (Random.Range(0,100)<50) {
						SoundManager.PlaySFX(breathAS, TranslationManager.Instance.language==SystemLanguage.Russian?SoundManager.Load("GGRus_WhoSThere"):SoundManager.Load("GGEng_WhoSThere"), false, 0f, SoundManager.GetVolumeSFX());
					}
					if (Random.Range(0,100)<50 && TranslationManager.Instance.language!=SystemLanguage.Russian) {
						SoundManager.PlaySFX(Player.AS2, SoundManager.Load("GGEng_WhoAreYou"), false, 0f, SoundManager.GetVolumeSFX());
					}
				}
				// Holds the coroutine until the reaction clip ends, so the calm breathing below
				// does not cut it off.
				while (breathAS.isPlaying) {
					yield return null;
				}
			}
			// Half the time, unless the player is running, loops breathing for 1 to 3 s and then
			// clears the flag.
			if (Random.Range(0,100) < 50 && !Player.GetComponent<PlayerMovementController>().bRun) {
				Player.Breathing = true;
				breathAS.loop = true;
				SoundManager.PlaySFX(breathAS, SoundManager.LoadFromGroup("breath"), false, 0f, SoundManager.GetVolumeSFX());
				yield return new WaitForSeconds(Random.Range(1f,3f));
				Player.Breathing = false;
			}
		}
	}
	IEnumerator OffSprite() {
		var startTime = Time.timeSinceLevelLoad; //set time
		var endTime = Time.timeSinceLevelLoad + SpriteMaxTime;
 
		Vector3 StartPos = TargetTransform.position;
 
		BodyRndr.Play();
		HeadRndr.Play();
 
		HeadRndr.gameObject.SetActive(true);
		BodyRndr.gameObject.SetActive(true);
 
		int Case = 2;
		// Keeps flickering while the player is inside the distance band and SpriteMaxTime has not
		// elapsed, and always while the target is out of sight. With distances 2 and 5 the squared
		// bounds are 4 and 25: a player 3 m away sees it flicker until the time runs out, and
		// stepping within 2 m ends it at the next check.
		while(
			(AdditionalFunctionality.SqrDistanceTo(TargetTransform.position, Player.CachedTransform.position) > SpriteMinDist * SpriteMinDist && 
			 AdditionalFunctionality.SqrDistanceTo(TargetTransform.position, Player.CachedTransform.position) < SpriteMaxDist * SpriteMaxDist && 
			 Time.timeSinceLevelLoad < endTime) || !IsInPlayerCamera()) {
 
			// Random.Range with ints excludes the top value, so this gives 2 to 4 blinks.
			int NoiseTimes = Random.Range(2, 5);
			for(int i = 1; i <= NoiseTimes; i++)
			{
				HeadRndr.gameObject.SetActive(false);
				float NoisePeriod = Random.Range(0.03f, 0.1f);
				yield return new WaitForSeconds(NoisePeriod); //wait a little bit
				HeadRndr.gameObject.SetActive(true);
 
				float SilencePeriod = Random.Range(0.05f, 0.1f);
				yield return new WaitForSeconds(SilencePeriod); //wait a little bit
			}
 
			startTime = Time.timeSinceLevelLoad;
			float LongSilenceTime = Random.Range(1f, 2f);
			// This long pause ends early under the same rules, measured from the camera instead of
			// the player.
			while(
				(Time.timeSinceLevelLoad - startTime < LongSilenceTime && 
				 AdditionalFunctionality.SqrDistanceTo(TargetTransform.position, CameraTransform.position) > SpriteMinDist * SpriteMinDist && 
				 AdditionalFunctionality.SqrDistanceTo(TargetTransform.position, CameraTransform.position) < SpriteMaxDist * SpriteMaxDist && 
				 Time.timeSinceLevelLoad < endTime) || !IsInPlayerCamera())
				yield return null;
		}
		// Stores the loaded clip in the field, so later calls reuse it.
		if (CustomAudio == null) CustomAudio = SoundManager.LoadFromGroup("Ghost");
		
		if (SecondAS != null && !SecondAS.isPlaying)
			SoundManager.PlaySFX(SecondAS, CustomAudio);
		// The two waits total the larger delay: 1.5 and 0.5 wait 1.0 and then 0.5, giving 1.5 s.
		if (CustomAudioDelay > CustomDelay) yield return new WaitForSeconds(CustomAudioDelay - CustomDelay);
		if (CustomDelay > 0) yield return new WaitForSeconds(CustomDelay);
		
		


 		
		// Case 2 leaves the switch and falls through to the fade below; cases 1 and 3 instead
		// schedule offTrigger and end the coroutine.
		switch(Case)
		{
 
			case 1: //just turn off
				HeadRndr.Stop();
				BodyRndr.Stop();
				Invoke("offTrigger", 4f);
			yield break;

			case 2: //Just disappear
				// ничё не делаем
			break;

			case 3: // GhostBook
				if(!GUIFace) // Error
				{
					
					break;
				}else{
					BodyRndr.Stop();
					HeadRndr.Stop();
					//show the face with noise
					int NoiseTimes = Random.Range(4, 8);
					for(int i = 1; i <= NoiseTimes; i++)
					{
						GUIFace.gameObject.SetActive(true);
						float NoisePeriod = Random.Range(0.01f, 0.03f);
						yield return new WaitForSeconds(NoisePeriod); //wait a little bit
						GUIFace.gameObject.SetActive(false);
 
						float SilencePeriod = Random.Range(0.01f, 0.05f);
						yield return new WaitForSeconds(SilencePeriod); //wait a little bit
					}
					NoiseTimes = Random.Range(4, 8);
					for(int i = 1; i <= NoiseTimes; i++)
					{
						float NoisePeriod = Random.Range(0.005f, 0.01f);
						yield return new WaitForSeconds(NoisePeriod); //wait a little bit
 
						float SilencePeriod = Random.Range(0.005f, 0.01f);
						yield return new WaitForSeconds(SilencePeriod); //wait a little bit
					}
					Invoke("offTrigger", 4f);
					yield break;
				}
		}
			
 
			BodyRndr.gameObject.SetActive(false);
			startTime = Time.timeSinceLevelLoad; //set time
			endTime = Time.timeSinceLevelLoad + SpriteOffTime;
			float startAlpha = HeadRndr.startColor.a;
			Vector3 randPos = Vector3.zero;
			bool Iterator = true;
			CharacterController Controller = Player.GetComponent<CharacterController>();
			// With SpriteOffTime 0, endTime equals startTime, so the loop never runs and the
			// division below is never reached.
			while(Time.timeSinceLevelLoad < endTime) 
			{ //while screamer is going...
			while(MS.Paused) yield return null;
				// t runs from 0 to 1; it moves the head from its position when OffSprite started
				// toward the camera and fades both particle systems to transparent.
				float t = (Time.timeSinceLevelLoad - startTime) / (endTime - startTime); //get procentage of time
				// Alternating an offset with its negation makes the player controller shake in
				// place rather than drift.
				randPos = Iterator?new Vector3(Random.Range(-0.02f, 0f), Random.Range(-0.02f, 0.02f), 0f):-randPos;
				TargetTransform.position = Vector3.Lerp(StartPos, CameraTransform.position, t); //lerp position
				Color newcolor = new Color(1f, 1f, 1f, Mathf.Lerp(startAlpha, 0f, t)); //lerp alpha channel(fade out sprite)
				HeadRndr.startColor = newcolor; //set color HeadRndr
				BodyRndr.startColor = newcolor; //set color BodyRndr
				Iterator = !Iterator;
				Controller.Move(randPos);
				yield return null; //wait for next frame
			}
			StartCoroutine(OffSound(SecondAS)); //turn off audiosource
			HeadRndr.Stop();
			// Invoke finds the method by name, so renaming offTrigger breaks all three scheduled
			// calls.
			Invoke("offTrigger", 3f);
 
		}
 
		void offTrigger() { // turn off the trigger object
			// Deactivating the GameObject also stops the coroutines still running on this
			// component.
			gameObject.SetActive(false);
		}
 
	IEnumerator OffSound(AudioSource AS, float delay = 0f) {
			yield return new WaitForSeconds(delay);
			// Lowers the volume by 0.005 each frame; from 1.0 it stops after 200 frames, then
			// restores the SFX volume for reuse and clears the player's breathing flag.
			while(AS.volume >= 0f) {
				AS.volume -= 0.005f;
				if(AS.volume <= 0.002f) {
					AS.volume = 0f;
					AS.loop = false;
					AS.Stop();
					AS.volume = SoundManager.GetVolumeSFX();
					Player.Breathing = false;
					yield break;
				}
				yield return null;
			}
		}
	
	
	void OnDrawGizmosSelected() {
		// Drawn in the editor only while selected, as a line from the target to the target-local
		// point at Velocity.
		if(Target!=null && Type == EScreamerType.Faller) Gizmos.DrawLine (Target.transform.position, Target.transform.TransformPoint(Velocity));
	}
}
