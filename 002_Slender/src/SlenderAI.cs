/*
 * Drives a pursuing enemy. Each unpaused frame, Update steps three hand-held enumerators (path
 * rebuilding, noise control and movement), then turns the body toward the player on the vertical
 * axis. RebuildPath picks the waypoint nearest the player within WpMaxDistance that has line of
 * sight to the player, and publishes a finished path in _readyPath; Move jumps one node along it,
 * but only while unseen. NoiseController folds path distance, close-up visibility and unseen
 * nearness into one noise level that drives audio, the overlay sprite, tentacle scale, forced
 * running and, at its threshold, Death. Death sets _killing, which ends those loops and runs the
 * death-camera sequence that ends in the player's loss.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Pathfinding;
using Random = UnityEngine.Random;

public sealed class SlenderAI : MonoBehaviour {

	public bool bKilling {get {return _killing;}}
	
	//Distance from wp to player when wp is PathEnd
	const float WpMaxDistance = 2f;
	/// <summary>
	/// RebuildPath yields when the waypoint index is a multiple of this value, so 10 gives one
	/// yield per ten points, with index 0 always yielding; it is a modulus divisor and must not be
	/// zero.
	/// </summary>
	public int CheckDistancesPerFrame = 10;
	/// <summary>
	/// Same modulus rule for the raycast loops; the default of 1 yields after every raycast.
	/// </summary>
	public int RaycastPointsPerFrame = 1;
	/// <summary>
	/// Radius within which being in the player's view raises the eye-contact accumulator.
	/// </summary>
	public float EyeContactDistance = 6f;
	/// <summary>
	/// Multiplies the combined noise before smoothing, so it is the ceiling that _lerpNoiseValue
	/// approaches.
	/// </summary>
	public float DeadlyNoiseValue = 0.75f;
	/// <summary>
	/// Scaled-time delay before the death camera track starts; SlowMo begins 0.15 s earlier.
	/// </summary>
	public float TimeCorrection = 1f;
	public Camera PlayerCamera;
	public AudioSource NoiseAS;
	public AudioSource SlenderBreathAS;
	public AudioSource TrapAS;
	/// <summary>
	/// The player's second audio source, taken in Start because _player is only found in Awake.
	/// </summary>
	private AudioSource breathAS;

	public Transform Tentacles;
	public UISprite WhiteScreen;

	public Camera DeathCamera;
	public Animator[] DeathSlender;
	public Animator[] DeathTentacles;
	public SkinnedMeshRenderer[] DeathMeshes;
	public Transform LeftFinger2;
	public Transform RightFinger2;
	public Transform DeathHead;

	public GameObject Avatar;
	public GameObject[] Avatars;
	bool IsAvatarAppearing;

	private float LastBreathTime;
	/// <summary>
	/// Level time of the last avatar flash that went ahead; it gates new flashes to one per 2 s.
	/// </summary>
	private float LastAvatarTime;
	private float SoundPeriod;
	private float LastTrapTime;

	/// <summary>
	/// Layers that every line-of-sight raycast can hit.
	/// </summary>
	public LayerMask pLayerMask;
	/// <summary>
	/// Minimum seconds between two movement jumps.
	/// </summary>
	public float MovementDeltaTime;
	
	private LvlMainScript MS;
	private PlayerScript _player;
	private PlayerMovementController _playerController;
	private Seeker _pathSeeker;
	private Transform _cachedTransform;
	public UISprite NoiseSprite;
	/// <summary>
	/// Path length at or beyond which distance adds nothing to the noise.
	/// </summary>
	public float NoiseFarDistance;
	/// <summary>
	/// Per-second rise and fall rate of the in-view accumulator.
	/// </summary>
	public float EyeContactNoiseSpeed;
	/// <summary>
	/// Per-second rise and fall rate of the unseen-nearness accumulator.
	/// </summary>
	public float PathEndNoiseSpeed;

	/// <summary>
	/// The three curves are sampled over the normalized t of CameraPosRot: height offset, backward
	/// offset and look-target height.
	/// </summary>
	public AnimationCurve UpCorrection;
	public AnimationCurve BackCorrection;
	public AnimationCurve TangashCorrection;
	
	/// <summary>
	/// Update advances these by hand rather than through StartCoroutine, so returning early while
	/// paused freezes all three.
	/// </summary>
	private IEnumerator _moveEnumerator;
	private IEnumerator _rebuildPathEnumerator;
	private IEnumerator _noiseControllerEnumerator;

	private AnimatedAlpha WhiteScreenAlpha;

	private List<WayPoint> _tmpClosestPoints;

	private WayPoint[] _points;
	/// <summary>
	/// Persists across passes; points leave it only when re-checked as too far or blocked.
	/// </summary>
	private List<WayPoint> _closestPoints;
	public float KillDistance;
	private float _lastRebuildTime;
	/// <summary>
	/// Holds only completed paths; it stays null until the first one finishes, and Move waits on
	/// it.
	/// </summary>
	private Path _readyPath;
	private WayPoint _lastClosest;

	#region Public Functions
	#endregion //Public Functions
	
	/// <summary>
	/// Frame-smoothed noise level shared by the audio, the overlay, the tentacles and running.
	/// </summary>
	private float _lerpNoiseValue;
	public bool _killing;
	/// <summary>
	/// View state from the previous check, used to detect the frame the enemy comes into view.
	/// </summary>
	private bool LastIsInPCamera;

	
	#region Private Functions

	/// <summary>
	/// Start reads _player.AS2, so the references found here must be set first.
	/// </summary>
	private void Awake() {
		WhiteScreenAlpha = WhiteScreen.gameObject.GetComponent<AnimatedAlpha>();
		_playerController = FindObjectOfType<PlayerMovementController>();
		_cachedTransform = transform;
		_player = FindObjectOfType<PlayerScript>();
		_pathSeeker = GetComponent<Seeker>();

		_rebuildPathEnumerator = this.RebuildPath();
		_noiseControllerEnumerator = this.NoiseController();
		_moveEnumerator = this.Move();
	}
	
	private void Start() {
		breathAS = _player.AS2;
		MS = FindObjectOfType<LvlMainScript>();
		for(int i = 0; i < Avatars.Length; i++)
			Avatars[i].SetActive(false);

		// Clearing the tag keeps Camera.main from returning this camera; Death restores
		// MainCamera.
		DeathCamera.tag = string.Empty;
		DeathCamera.enabled = false;
		DeathCamera.gameObject.SetActive(false);
		DeathCamera.GetComponent<AudioListener>().enabled = false;
		
		// The mesh-flicker loop alternates pairs 0/2 and 1/3, so the scene starts with only 0 and
		// 2 shown.
		DeathMeshes[1].enabled = false;
		DeathMeshes[3].enabled = false;

		// Waypoints are gathered once; any created later are never considered.
		_points = FindObjectsOfType<WayPoint>();
		_closestPoints = new List<WayPoint>();
	}

	private void Update() {

		// Mutes the breath source and skips every enumerator step, freezing the chase.
		if(MS.Paused) {
			SlenderBreathAS.volume = 0;
			return;
		}

		_rebuildPathEnumerator.MoveNext();
		if (!_killing) _noiseControllerEnumerator.MoveNext();
		// Moves every frame while not killing; once Death has begun, it steps only while out of
		// view.
		if (!IsInPlayerCamera() || !_killing)
			_moveEnumerator.MoveNext();

		var vector = (_player.CachedTransform.position - _cachedTransform.position).normalized;
		var localrot = Quaternion.LookRotation(vector, Vector3.up);
		// Only the Y angle is kept, so the body stays upright when the player is higher or lower.
		_cachedTransform.rotation = Quaternion.Euler(0f, localrot.eulerAngles.y, 0f);
	}

	/// <summary>
	/// After each MovementDeltaTime interval it teleports to vectorPath[1], the node after the
	/// start, and reverts the jump if that lands in view. _readyPath is not cleared, so later steps
	/// land on the same node until a new path arrives. Paths of fewer than two points skip to the
	/// next interval.
	/// </summary>
	private IEnumerator Move() {
		float lastMoveTime = Time.time;
		while (!_killing) {
			while (Time.time - lastMoveTime < MovementDeltaTime)
				yield return null;
			lastMoveTime = Time.time;
			while (_readyPath == null) yield return null;
			if(_readyPath.vectorPath.Count < 2) continue;
			var cachedpos = _cachedTransform.position;
			_cachedTransform.position = _readyPath.vectorPath[1];
			if(IsInPlayerCamera()) {
				_cachedTransform.position = cachedpos;
			}
			for (int i = 0; i < _readyPath.vectorPath.Count - 1; i++) {
				Debug.DrawLine(_readyPath.vectorPath[i], _readyPath.vectorPath[i+1], Color.red, 0.2f);
			}
			yield return null;
		}
	}
	
	/// <summary>
	/// True only when a point 0.5 units above the pivot is inside all six frustum planes and a ray
	/// from it toward the player, within the far clip distance, first hits a collider tagged
	/// Player. Walls on pLayerMask therefore hide it even inside the frustum. Planes and ray are
	/// recomputed on every call.
	/// </summary>
	private bool IsInPlayerCamera() {
		var position = _cachedTransform.position + new Vector3(0f, 0.5f, 0f);

		var planes = GeometryUtility.CalculateFrustumPlanes(PlayerCamera);
		foreach (var plane in planes)
		{
			if (!plane.GetSide(position))
			{
				return false;
			}

		}
		
		var targetPosition = _player.CachedTransform.position;
		var dir = (targetPosition - position).normalized;
		var ray = new Ray(position, dir);

		RaycastHit pHit;
		
		Physics.Raycast(ray, out pHit, PlayerCamera.farClipPlane, pLayerMask);
		Debug.DrawLine(position, pHit.point, Color.blue);
		// A ray that hits nothing leaves pHit with a null collider, which counts as unseen.
		if(pHit.collider == null) return false;
		return (pHit.collider.tag == "Player");
	}

	#region Enumerators

	#region SlowScriptsEnumerator

	/// <summary>
	/// One pass spans many frames: a distance scan into a fresh candidate list, a re-check of the
	/// kept list, the adding of candidates with line of sight, then a path toward the kept point
	/// nearest the player. If no point qualifies, _readyPath keeps its previous path.
	/// </summary>
	private IEnumerator RebuildPath() {
		while (!_killing) {

			_tmpClosestPoints = new List<WayPoint>();
			for (var i = 0; i < _points.Length; i++) {

				// Squared distances compared against 2² = 4 avoid square roots.
				if (AdditionalFunctionality.SqrDistanceTo(_points[i].CachedTransform.position, _player.CachedTransform.position) <= WpMaxDistance * WpMaxDistance)
					_tmpClosestPoints.Add(_points[i]);

				if (i % CheckDistancesPerFrame == 0) yield return null;
			}

			for(int i = 0; i < _closestPoints.Count; i++) {
				if(AdditionalFunctionality.SqrDistanceTo(_closestPoints[i].CachedTransform.position, _player.CachedTransform.position) > WpMaxDistance * WpMaxDistance) {
					_closestPoints.RemoveAt(i);
					continue;
				}
				var direction = (_player.CachedTransform.position - _closestPoints[i].CachedTransform.position).normalized;
				RaycastHit pHit;
				
				// A ray limited to 2 units that hits nothing leaves the point kept; only a hit on
				// something not tagged Player drops it.
				Physics.Raycast(_closestPoints[i].CachedTransform.position, direction, out pHit, WpMaxDistance, pLayerMask);

				if(pHit.collider != null && pHit.collider.tag != "Player") 
					_closestPoints.RemoveAt(i);
				
				if ( i % RaycastPointsPerFrame == 0) yield return null;
			}
			for (int i = 0; i < _tmpClosestPoints.Count; i++) {
				var direction = (_player.CachedTransform.position - _tmpClosestPoints[i].CachedTransform.position).normalized;
				RaycastHit pHit;
				
				// Unlike the re-check, adding needs an actual hit on Player; the 2.1-unit range
				// reaches slightly past the 2-unit radius. Contains prevents duplicates.
				if(Physics.Raycast(_tmpClosestPoints[i].CachedTransform.position, direction, out pHit, WpMaxDistance + 0.1f, pLayerMask))
					if(pHit.collider != null && pHit.collider.tag == "Player" && !_closestPoints.Contains(_tmpClosestPoints[i]))
						_closestPoints.Add(_tmpClosestPoints[i]);

				if ( i % RaycastPointsPerFrame == 0) yield return null;
			}
			WayPoint closestPoint = null;
			// Linear minimum by squared distance; on ties the earlier point wins.
			foreach (var point in _closestPoints) {
				if (closestPoint == null)
					closestPoint = point;
				else {
					if (AdditionalFunctionality.SqrDistanceTo(point.CachedTransform.position, _player.CachedTransform.position) < AdditionalFunctionality.SqrDistanceTo(closestPoint.CachedTransform.position, _player.CachedTransform.position))
						closestPoint = point;
				}
			}
			
			if (closestPoint != null) {
				_lastClosest = closestPoint;
				var path = _pathSeeker.StartPath(_cachedTransform.position, closestPoint.CachedTransform.position);
				// Update steps this enumerator by hand, so the wait is stepped here too.
				var wait = path.WaitForPath();
				while (wait.MoveNext()) yield return wait.Current;
				// Assigned only after completion, so Move never reads a pending path.
				_readyPath = path;
			}
		}
	}
	#endregion //SlowScriptsEnumerator

	private IEnumerator NoiseController() {
		var eyecontactvalue = 0f;
		var endpathnoisevalue = 0f;
		// The looping noise starts at zero volume as a 2D sound and is then driven entirely by
		// volume.
		SoundManager.PlaySFX(NoiseAS, SoundManager.LoadFromGroup("Noise"), true, 0f, 0f);
		SoundManagerTools.make2D(ref NoiseAS);
		while (!_killing) {
			var RCast = false;

			var target = _player.CachedTransform.position;
			// Line of sight is sampled every frame, so RCast follows the player in and out of it.
			var dir = (target - _cachedTransform.position + new Vector3(0, 0.5f, 0)).normalized;
			var ray = new Ray(_cachedTransform.position + new Vector3(0, 0.5f, 0), dir);
			RaycastHit hit;
			Physics.Raycast(ray, out hit, PlayerCamera.farClipPlane, pLayerMask);
			Debug.DrawLine(_cachedTransform.position + new Vector3(0, 0.5f, 0), hit.point, Color.blue);
			if (hit.collider != null)
				RCast = hit.collider.tag == "Player";

			if(_readyPath != null) {
				// path counts graph nodes: more than five mutes the breathing source, otherwise it
				// plays at SFX volume.
				if(_readyPath.path.Count > 5)
					SlenderBreathAS.volume = 0;
				else SlenderBreathAS.volume = SoundManager.GetVolumeSFX();
			}
			// Rises while in view within EyeContactDistance, otherwise falls; at a speed of 0.5 it
			// fills from 0 to 1 in 2 s of view, then the clamp holds it.
			eyecontactvalue += IsInPlayerCamera() && AdditionalFunctionality.SqrDistanceTo(_player.CachedTransform.position, _cachedTransform.position) < EyeContactDistance*EyeContactDistance ? EyeContactNoiseSpeed*Time.smoothDeltaTime : -EyeContactNoiseSpeed*Time.smoothDeltaTime;
			// Rises while out of view but with line of sight (RCast) inside KillDistance.
			endpathnoisevalue += !IsInPlayerCamera() && RCast && AdditionalFunctionality.SqrDistanceTo(_cachedTransform.position, _player.CachedTransform.position) < KillDistance*KillDistance ? PathEndNoiseSpeed*Time.smoothDeltaTime : -PathEndNoiseSpeed*Time.smoothDeltaTime;

			eyecontactvalue = Mathf.Clamp(eyecontactvalue, 0, 1);
			endpathnoisevalue = Mathf.Clamp(endpathnoisevalue, 0, 1);

			var distancevalue = 0f;
			if(_readyPath != null) 
				distancevalue = 1f - Mathf.Min(_readyPath.Length(_player.CachedTransform), NoiseFarDistance)/NoiseFarDistance;

			float value;
			// The accumulator for the current view state fills the remaining headroom: 0.75 + 0.25
			// × 0.4 = 0.85.
			if(IsInPlayerCamera()) 
				value = distancevalue + (1f - distancevalue)*eyecontactvalue;
			else value = distancevalue + (1f - distancevalue)*endpathnoisevalue;

			// Moves 20% of the gap each frame; toward 0.6 from 0 it gives 0.12, then 0.216.
			_lerpNoiseValue = Mathf.Lerp(_lerpNoiseValue, value*DeadlyNoiseValue, 0.2f);
			SoundManager.SetVolumeSFX(_lerpNoiseValue>0.02f ? _lerpNoiseValue : 0f, false, NoiseAS);
			// Near silence hides the overlay and stops running, but only once the run started more
			// than 5 s ago.
			if(_lerpNoiseValue < 0.001f) {
				if(NoiseSprite.enabled)
					NoiseSprite.enabled = false;

				if(Time.time - _playerController.RunStartTime > 5f) {
					_playerController.Run(false);
					_player.Breathing = false;
				}
			}
			if(_lerpNoiseValue > 0.001f && !NoiseSprite.enabled)
				NoiseSprite.enabled = true;
			// Above 0.15 it loops the breath clip unless that clip is already set, and forces
			// running.
			if(_lerpNoiseValue > 0.15f && !bKilling) {
				if(breathAS.clip != SoundManager.Load("breath")){
					SoundManager.PlaySFX(breathAS, SoundManager.Load("breath") ,true, 0, SoundManager.GetVolumeSFX());
				}
				_player.Breathing = true;
				_playerController.Run(true);
			}

			NoiseSprite.alpha = _lerpNoiseValue;
			
			// AvatarAppear leaves at once while out of view without updating LastAvatarTime, so it
			// is started again every frame until it is seen.
			if(Time.timeSinceLevelLoad - LastAvatarTime > 2f)
				StartCoroutine(AvatarAppear());

			var TentacleScale = _lerpNoiseValue;
			Tentacles.localScale = new Vector3(TentacleScale, TentacleScale, TentacleScale);

			// Uses the unsmoothed value; repeat starts are ignored because Death checks and sets
			// _killing before its first yield.
			if(value > 0.99f || (AdditionalFunctionality.SqrDistanceTo(_cachedTransform.position, _player.CachedTransform.position) < KillDistance*KillDistance && IsInPlayerCamera())) {
				StartCoroutine(Death());
			}

			yield return null;
			// Runs after the yield; the trap clip plays when the enemy has just come into view and
			// killing has begun since the last check.
			if(!LastIsInPCamera && IsInPlayerCamera() && _killing) {
				SoundManager.PlaySFX(TrapAS, SoundManager.LoadFromGroup("Trap"), false);
			}
			LastIsInPCamera = IsInPlayerCamera();
		}
	}

	/// <summary>
	/// Swaps the main Avatar for a random avatar turned to face the player for three frames, with
	/// the noise volume raised by 0.1 meanwhile.
	/// </summary>
	private IEnumerator AvatarAppear() {
		if(!IsInPlayerCamera()) yield break;
		IsAvatarAppearing = true;
		var i = Random.Range(0, Avatars.Length);
		LastAvatarTime = Time.timeSinceLevelLoad;
		
		var plAvDir = (_player.CachedTransform.position - Avatars[i].transform.position).normalized;
		var localrot = Quaternion.LookRotation(plAvDir, Vector3.up);
		Avatars[i].transform.rotation = Quaternion.Euler(0f, localrot.eulerAngles.y, 0f);
		Avatar.SetActive(false);
		Avatars[i].SetActive(true);
		SoundManager.SetVolumeSFX(NoiseAS.volume + 0.1f, false, NoiseAS);		
		yield return null;
		yield return null;
		yield return null;
		SoundManager.SetVolumeSFX(NoiseAS.volume - 0.1f, false, NoiseAS);		
		Avatars[i].SetActive(false);
		Avatar.SetActive(true);
		
		IsAvatarAppearing = false;
	}
	/// <summary>
	/// For the first second, the overlay's alpha lerps toward 1, reaching it at 0.8 s, and speed is
	/// multiplied each frame by 1 − elapsed/0.8, hitting zero at 0.8 s. It then hands control to
	/// the death camera, and at the end fades the overlay by 0.03 per frame, about 33 frames from
	/// full.
	/// </summary>
	private IEnumerator Death() {
		if(_killing) yield break;

		_killing = true;
		_player.Breathing = false;
		breathAS.Stop();
		DeathCamera.transform.LookAt(DeathHead);
		var StartTime = Time.time;
		while(Time.time - StartTime < 1f) {
			var a = Mathf.Lerp(NoiseSprite.color.a, 1f, (Time.time - StartTime)/0.8f);
			NoiseSprite.color = new Color(1f, 1f, 1f, a);
			_playerController.Speed = _playerController.Speed * (1f - (Time.time - StartTime)/0.8f);
			
			yield return null;
		}
		breathAS.Stop();
		FindObjectOfType<PlayerMovementController>().enabled = false;
		MainMenuControl.Instance.State = MainMenuState.None;
		StartCoroutine(OffSound(NoiseAS));
		StartCoroutine(CameraPosRot());
		SoundManager.StopMusicImmediately();
		// The player camera is deactivated before the death camera is tagged and its listener
		// enabled.
		PlayerCamera.gameObject.SetActive(false);
		DeathCamera.enabled = true;
		DeathCamera.GetComponent<AudioListener>().enabled = true;
		DeathCamera.tag = "MainCamera";
		DeathCamera.gameObject.SetActive(true);

		while(NoiseSprite.color.a > 0.01f) {
			var a = NoiseSprite.color.a - 0.03f;
			NoiseSprite.color = new Color(1f, 1f, 1f, a);
			yield return null;
		}
	}

	/// <summary>
	/// For 3.067 s of scaled level time, every 0.5–0.7 s it shows meshes 0/2 for one frame, then
	/// 1/3 together with a four-frame noise and overlay flash.
	/// </summary>
	private IEnumerator DeathSlenderWrap() {
		var StartTime = Time.timeSinceLevelLoad;
		SoundManager.SetVolumeSFX(0.5f, false, NoiseAS);
		while(Time.timeSinceLevelLoad - StartTime < 3.067f) {
			yield return new WaitForSeconds(Random.Range(0.5f, 0.7f));
			DeathMeshes[0].enabled = true;
			DeathMeshes[1].enabled = false;
			DeathMeshes[2].enabled = true;
			DeathMeshes[3].enabled = false;
			
			yield return null;
			DeathMeshes[0].enabled = false;
			DeathMeshes[1].enabled = true;
			DeathMeshes[2].enabled = false;
			DeathMeshes[3].enabled = true;

			NoiseSprite.color = new Color(1f, 1f, 1f, 0.3f);
			NoiseAS.Play();
			yield return null;
			yield return null;
			yield return null;
			yield return null;
			NoiseSprite.color = new Color(1f, 1f, 1f, 0f);
			NoiseAS.Stop();
		}
	}

	/// <summary>
	/// Starts both animator pairs (indices 0 and 1) plus flicker and slow motion, then waits
	/// TimeCorrection. Because t counts from before the wait, the track begins partway: with
	/// TimeCorrection 1, t starts at about 0.33.
	/// </summary>
	private IEnumerator CameraPosRot() {
		var CameraTr = DeathCamera.transform;
		var StartPos = DeathCamera.transform.position;
		var StartRot = DeathCamera.transform.rotation;
		SoundManager.PlaySFX(TrapAS, SoundManager.LoadFromGroup("Trap"));
		SoundManager.PlaySFX(SlenderBreathAS, SoundManager.Load("DeathScene"));
		WhiteScreen.gameObject.SetActive(true);
		WhiteScreen.color = new Color(0.5f, 0f, 0f, 0f);
		WhiteScreenAlpha.alpha = 0f;
		CameraTr.position = StartPos;
		CameraTr.rotation = StartRot;
		
		for(int i = 0; i < 2; i++)
		{
			DeathSlender[i].CrossFade("Death", 0);	
			DeathTentacles[i].CrossFade("TentacleDeath", 0);
		}
		
		StartCoroutine(DeathSlenderWrap());
		StartCoroutine(SlowMo());
		var StartTime = Time.timeSinceLevelLoad;

		yield return new WaitForSeconds(TimeCorrection);
		
		var t = (Time.timeSinceLevelLoad - StartTime)/3.067f;
		StartCoroutine(BlackScreen());
		while(t < 1f) {

			t = (Time.timeSinceLevelLoad - StartTime)/3.067f;
			// Starts 40% of the way from the left finger to the right, is raised by UpCorrection
			// and pulled back along the camera's forward axis, then its x is locked to the head.
			var NewPos = Vector3.Lerp(LeftFinger2.position, RightFinger2.position, 0.4f) + Vector3.up*UpCorrection.Evaluate(t) - CameraTr.forward*BackCorrection.Evaluate(t);
			NewPos = new Vector3(DeathHead.position.x, NewPos.y, NewPos.z);
			if(t > 0.5868927f) {
				NewPos += new Vector3(Random.Range(-0.002f, 0.002f), Random.Range(-0.002f, 0.002f), 0f);
			}
			if(t > 0.7825237f && t < 0.88033915f){
				// The bound is re-rolled on every check, so 5 to 7 flashes occur; t catches up
				// from the clock afterward.
				for(int i = 0; i < Random.Range(5, 8); i++) {
					NoiseSprite.color = new Color(1f, 1f, 1f, 1f);
					yield return new WaitForSeconds(Random.Range(0.01f, 0.03f));
					NoiseSprite.color = new Color(1f, 1f, 1f, 0f);
					yield return new WaitForSeconds(Random.Range(0.03f, 0.05f));
				}
			}
			var dir = ((DeathHead.transform.position + Vector3.up*TangashCorrection.Evaluate(t)) - CameraTr.position).normalized;
			var newRot = Quaternion.LookRotation(dir);
			// Aims at the head plus the TangashCorrection height, keeping pitch and roll but
			// forcing a world yaw of 180°.
			var rot = Quaternion.Euler(newRot.eulerAngles.x, 180f, newRot.eulerAngles.z);
			CameraTr.rotation = rot;
			CameraTr.position = NewPos;

			yield return null;
		}
		WhiteScreen.gameObject.SetActive(false);
		_player.Lose(CauseOfDeath.Slender);
	}
	/// <summary>
	/// After 0.2 s, each frame adds 0.013 to alpha and removes 0.0065 from red: from alpha 0 that
	/// takes about 77 frames, and red falls from 0.5 to near zero over the same span.
	/// </summary>
	private IEnumerator BlackScreen() {
		WhiteScreen.gameObject.SetActive(true);
		yield return new WaitForSeconds(0.2f);
		var newColor = new Color(0.5f, 0f, 0f, 0f);
		while(WhiteScreen.color.a < 0.999f) {
			newColor = new Color(WhiteScreen.color.r - 0.0065f , 0f, 0f, WhiteScreen.color.a + 0.013f);
			WhiteScreenAlpha.alpha = WhiteScreen.color.a + 0.013f;
			WhiteScreen.color = newColor;
			yield return null;
		}
	}
	/// <summary>
	/// Ramps timeScale from 1 toward 0.15 over 0.15 real seconds. The loop exits at t ≥ 0.93,
	/// around 0.21, so the 0.25 s scaled hold lasts about 1.2 real seconds. It then ramps back and
	/// forces 1.
	/// </summary>
	private IEnumerator SlowMo() {
		yield return new WaitForSeconds(TimeCorrection - 0.15f);
		var StartTime = Time.realtimeSinceStartup;
		float t = 0f;
        while(t < 0.93f) {
			t = (Time.realtimeSinceStartup - StartTime)/0.15f;
			Time.timeScale = Mathf.Lerp(1f, 0.15f, t);
			yield return null;
		}
		yield return new WaitForSeconds(0.25f);
		// The restore ramp starts afresh after the hold and eases back over the same 0.15 s.
		StartTime = Time.realtimeSinceStartup;
		t = 0f;
		while(t < 0.93f) {
			t = (Time.realtimeSinceStartup - StartTime)/0.15f;
			Time.timeScale = Mathf.Lerp(0.15f, 1f, t);
			yield return null;
		}
		Time.timeScale = 1f;

	}
	#endregion //Enumerators

	/// <summary>
	/// Lowers the volume by 0.005 per frame, about 100 frames from 0.5. At 0.002 or less it zeroes
	/// the volume; NoiseAS is left playing silently, while other sources are stopped.
	/// </summary>
	public IEnumerator OffSound(AudioSource AS, float delay = 0f) {
		yield return new WaitForSeconds(delay);
		while(AS.volume >= 0f) {
			AS.volume -= 0.005f;
			if(AS.volume <= 0.002f) {
				AS.volume = 0f;
				if(AS == NoiseAS) yield break;
				SoundManager.StopSFXObject(AS);
				if(AS == breathAS)
					LastBreathTime = Time.realtimeSinceStartup;
				if(AS == SlenderBreathAS)
					LastTrapTime = Time.realtimeSinceStartup;
				AS.Stop();
				yield break;
			}
			yield return null;
		}
	}

	#endregion //Private Functions

}
