/*
 * Runs a single helicopter that chases the player's vehicle along the race track, hovers above it,
 * turns to face the player and drops missiles from its child launchers in turn. Start caches the
 * components that Spawn and FixedUpdate read, so it must run before a spawn. Spawn places the
 * helicopter on the track and starts a timed run. Each physics step, FixedUpdate then steers its
 * speed from the track gap to the player, smooths its pose, and fires missiles in two stages: a
 * muzzle flash, then the missile 0.5 s later. Once the run time passes, _goOut makes it fall back,
 * and it deactivates when far enough behind.
 */
using UnityEngine;

using System;
using SBS.Core;
using SBS.Math;


public class Helicopter : MonoBehaviour
{
	/// <summary>
	/// Set in Awake and cleared in OnDestroy; Awake asserts it is still null, so a second
	/// helicopter fails that assert.
	/// </summary>
	static protected Helicopter instance = null ;
		
	static public Helicopter Instance{ get{ return instance;} }

	public GameObject	player;
		
	
	protected	VehicleTrackData	playerTrackData ;
	protected	VehiclePhysics		playerPhysics ;
	protected	VehicleTrackData 	trackData;
	protected 	MissileLauncher[] 	missileLauncher;
	/// <summary>
	/// Index of the launcher used next. It also indexes muzzleList and muzzleListTimer, and it
	/// wraps to 0 after each successful shot.
	/// </summary>
	protected	int 				missileLauncherId;
	protected 	Muzzle[] 			muzzleList;
	/// <summary>
	/// Time at which a launcher's muzzle flash started; -1 means no launch is pending for that
	/// slot.
	/// </summary>
	protected	float[] 			muzzleListTimer =new float[] { -1,-1 };
	
	
	protected	bool				_aiEnabled;
	protected	bool				_bigTruckActivated;
	
	protected	bool				_active;
	/// <summary>
	/// Track-evaluated position before the 15-unit height offset is added; _gfxdir is the smoothed
	/// facing used only for rotation.
	/// </summary>
	protected 	SBSVector3 			_pos;
	protected 	SBSVector3 			_dir;
	protected 	SBSVector3 			_gfxdir;
	
	protected	float				_vel;	
	protected	float				_gfxSteer;
	protected	float				_gfxAcc;	
	
	protected	float				_startTime;
	protected	Vector3				_prevDir;
	protected	Vector3				_prevPos;
	protected	Vector3				futureMissileDir;
	
	public float maxVel = 160* VehicleUtils.ToMetersPerSecs;
	
	protected Quaternion prevRot;
	
	/// <summary>
	/// Throttle kept within -1..1; FixedUpdate multiplies it by 15 to get the change in speed per
	/// second.
	/// </summary>
	protected float _acc =1f;
	
	protected float _accGain 		= 50f;
	protected float _brakeGain 	= 50f;	
	
	
	protected float _timeLenght 		= 55;
	
	public float TimeLenght { get { return _timeLenght ;}set { _timeLenght = value;}}
	
	protected	bool	_goOut = false;

	public	bool 	GoOut { get { return _goOut ;}set { _goOut = value;}}

	/// <summary>
	/// Turning AI off stamps every launcher's LastShotTime with now, so none passes CanFire until
	/// its reloadTime has elapsed.
	/// </summary>
	public void IsPlayerAiEnabled(bool flag)
	{
		
		_aiEnabled = flag;
		
		if (!_aiEnabled)
		{
			float time = TimeManager.Instance.MasterSource.TotalTime;
			foreach(MissileLauncher i in missileLauncher) {
				i.LastShotTime = time;
			}
		}
	}

	public void Spawn(HelicopterSpawnController.SpawnInfo spawnInfo)
	{
		
		
	
		// Placed on the player's track branch at spawnInfo.trackpos with zero transversal offset.
		RacingManager.Instance.track.EvaluateAt (this.playerTrackData.TrackBranch, spawnInfo.trackpos, 0.0f,  this.playerTrackData.branchesMask, ref _pos,ref _dir);
		transform.position = _pos;
		transform.LookAt(_pos + _dir, Vector3.up);
		
		// Seeds the rotation smoothing in FixedUpdate so the first slerp starts from the spawn
		// orientation.
		prevRot = transform.rotation;
		
		// Anchors both the 3 s close-approach phase and the _timeLenght run timer.
		_startTime = TimeManager.Instance.MasterSource.TotalTime;
		
		
		_vel = spawnInfo.startVel;
		
		
		_timeLenght = spawnInfo.timeLenght;
		_gfxdir = _dir;
		gameObject.SetActiveRecursively(true);	
		
		_goOut =false;
		
		// Reset here so the first dirVel in FixedUpdate does not include the jump from the old
		// location.
		_prevPos = transform.position;
		_prevDir = transform.forward;
		
		trackData.ForceUpdate();		
		
		_active = true;
		
		_gfxSteer = 0;
		_gfxAcc = 0;
		
		if(audio != null)
		{
			SoundsManager.Instance.PlaySource(audio);
		}
		Debug.Log("HELICOPTER SPAWNED");
	}
	
	
	void GoToOffgame()
	{
		Deactivate();
	}
	
	/// <summary>
	/// Clears _active so FixedUpdate does nothing, and moves the object 50 units down; the
	/// GameObject itself stays active.
	/// </summary>
	void Deactivate()
	{
		_active = false;
		
		gameObject.transform.position = gameObject.transform.position+Vector3.up*-50;
		if(audio != null)
		{
			audio.Stop();
		}
	}

	public bool Activate { get { return _active ;}set { _active = value;}}
		

	void Awake()
	{
		Asserts.Assert(null==instance);
		
		instance = this;
			
		transform.position = transform.position - Vector3.up*10;
	}
	
	void Start()
	{
		// The player field must be assigned, or these lookups fail.
		playerTrackData = player.GetComponent<VehicleTrackData>();
		playerPhysics 	= player.GetComponent<VehiclePhysics>();
		trackData = gameObject.GetComponent<VehicleTrackData> ();
		missileLauncher = gameObject.GetComponentsInChildren<MissileLauncher>();
		muzzleList = gameObject.GetComponentsInChildren<Muzzle>();
		
		// Propellers are searched only among the children of child objects named police_copter...;
		// if several match, the last one wins.
		foreach(Transform trans in transform)
		{
			if (trans.name.StartsWith("police_copter"))
			{
				foreach(Transform part in trans)
				{
					if (part.name.StartsWith("MainPropeller"))
					{
						_mainPropeller = part;
					}
					else if (part.name.StartsWith("BackPropeller"))
					{
						_backPropeller = part;
					}
				}
			}
		}
	}
	
	
	
	protected Transform _mainPropeller;
	protected Transform _backPropeller;

	void FixedUpdate()
	{	
		
		if (!_active)
		{
			return;	
		}
		
		_dir = trackData.TokenTangent;

		float deltaTime = Time.fixedDeltaTime;

		float time = TimeManager.Instance.MasterSource.TotalTime;
	
	
		// Positive when the player is ahead of the helicopter on the track.
		float distToPlayer = playerTrackData.TrackPosition - trackData.TrackPosition ;
		
		// The target point is 70 ahead of the player, the player itself for the first 3 s, and 180
		// behind the player once leaving. Example: player at 500, helicopter at 480 gives a gap of
		// 20 + 70 = 90, clamped to 50, so speedScale = 1.5.
		float deltaDesiredDist = distToPlayer + 70;
		
		if (time - _startTime < 3.0f)
		{
			deltaDesiredDist = distToPlayer;
		}
		
		if (_goOut)
		{
			deltaDesiredDist = distToPlayer - 180;	
		}
		
		float desiredVel = _vel;
		float speedScale = 1.0f;
		
		// Behind the target, speed follows the player's speed scaled from 1.0 to 1.5, plus 10. For
		// example, a gap of 20 gives speedScale = 1.2 and a desired speed of 10 + 1.2 times the
		// player's speed.
		if (deltaDesiredDist > 0)
		{	
			
			if (deltaDesiredDist > 50f)
			{
				deltaDesiredDist = 50f;
			}
			speedScale = 1.0f + 0.5f*(deltaDesiredDist/50f);	
			desiredVel = 10.0f +playerPhysics.CurrentSpeed*speedScale ;
			
		}
		else
		{
			// Past the target, the gap is clamped to -10, so speedScale runs from 0 down to -1 and
			// the desired speed from 0 down to -10.
			if (deltaDesiredDist < -10f)
			{
				deltaDesiredDist = -10f;
				
			}
			
			speedScale = deltaDesiredDist/10.0f;
			desiredVel = 10.0f * speedScale;
		}
		
		// Recomputes _pos and _dir at the current track position, moving the transversal offset
		// toward the player's by at most 0.2 per second.
		RacingManager.Instance.track.EvaluateAt (this.trackData.TrackBranch, 
			trackData.TrackPosition,
			Mathf.MoveTowards(trackData.Trasversal,playerTrackData.Trasversal,deltaTime*0.20f),
			this.trackData.branchesMask, 
			ref _pos,ref _dir);

		if(playerPhysics.EngineNitroPower > 0)
			desiredVel *= 0.75f;
		
		// desiredVel only picks the direction of _acc. With a gain of 50 per second, swinging from
		// 1 to -1 takes 0.04 s, so speed changes at nearly ±15 per second; at dt 0.02 that is 0.3
		// per step.
		if (_vel < desiredVel){
			//Gain
			_acc = _acc + deltaTime*_accGain;
			if(_acc > 1)
				_acc = 1;
		}
		else if (_vel > desiredVel) {
			//Gainbrake
			_acc = _acc - deltaTime*_brakeGain;
			if(_acc < -1)
				_acc = -1;
		}
		
		_vel = _vel + _acc*15*deltaTime;
		
		
		_pos =  _pos + _vel *deltaTime  * _dir;
		
		// Hovers 15 units up. In replay camera mode it also shifts 30 units sideways,
		// perpendicular to the online world direction.
		SBSVector3 upVec = _pos;
		float height = 15f;
		upVec.IncrementBy(SBSVector3.up * height);
		if(CameraController.Instance.CameraMode == CameraMode.REPLAY )
		{
			
			upVec.IncrementBy((SBSVector3.Cross(SBSVector3.up,-OnlineManager.Instance._dir_world)* 30f));
		}
		gameObject.transform.position = upVec;
		
		// The vertical part of the aim is cut to 75% before renormalising, which flattens pitch;
		// the lerp factor is 2.35 × dt.
		SBSVector3 playerDir = (player.transform.position - gameObject.transform.position).normalized;
		playerDir.y *= 0.75f;
		playerDir.Normalize();
					
		_gfxdir =   SBSVector3.Lerp(_gfxdir, playerDir, deltaTime*2.35f);
		
		gameObject.transform.LookAt(upVec+_gfxdir, SBSVector3.up);
		
		// Measured from the rendered position change, so it includes the height and replay
		// offsets.
		Vector3 dirVel = (gameObject.transform.position - _prevPos)/deltaTime;
		
		// The double negation makes this the forward speed; deltaSteerX is the speed toward
		// -right. After scaling they are angles in degrees, so a forward speed of 40 gives a 10°
		// tilt about the forward axis.
		float deltaSteerY = -Vector3.Dot(dirVel, -gameObject.transform.forward);
		float deltaSteerX = Vector3.Dot(dirVel, -gameObject.transform.right);
		
		// Falls back to the previous tilt when the speed is NaN.
		if(float.IsNaN(deltaSteerY))
			deltaSteerY = _gfxSteer;
		
		if(float.IsNaN(deltaSteerX))
			deltaSteerX = _gfxAcc;
		
		deltaSteerY*=0.25f;
		deltaSteerX*=0.35f;

		_gfxSteer = deltaSteerY; 
		_gfxAcc = deltaSteerX;

		
		Quaternion r = Quaternion.AngleAxis(deltaSteerY, Vector3.forward);
		Quaternion r2 = Quaternion.AngleAxis(deltaSteerX, Vector3.right);
		
		// Slerp factor 9 × dt, i.e. 0.18 at a 0.02 step, which smooths the tilt against the
		// previous rotation.
		gameObject.transform.rotation = Quaternion.Slerp( prevRot ,  gameObject.transform.rotation*r*r2, deltaTime*9f);
		
		prevRot = gameObject.transform.rotation;
					
		// ***** MISSILE LAUNCH.
		Vector3 dirToCar = ( ((player.transform.position + playerPhysics.rigidbody.velocity*0.55f) - missileLauncher[missileLauncherId].transform.position)).normalized; 

		// Fires only while the helicopter is 45 to 85 track units ahead of the player with AI off,
		// and only when the launcher's horizontal heading is within 5° of the horizontal aim.
		if((distToPlayer <- 45 && distToPlayer >-85 ) && !_aiEnabled )
		{
			Vector3 a_directionHelicopter = missileLauncher[missileLauncherId].transform.forward; a_directionHelicopter.y = 0.0f;
			Vector3 a_directionTargetPosition = dirToCar; a_directionTargetPosition.y = 0.0f;
			
			if(Vector3.Angle((a_directionHelicopter),(a_directionTargetPosition)) < 5 && missileLauncher[missileLauncherId].CanFire(time))
			{
				// Starts the flash once per pending shot; later steps leave the timer untouched.
				if (muzzleListTimer[missileLauncherId] == -1)
				{
					muzzleListTimer[missileLauncherId] = time;
					muzzleList[missileLauncherId].startMuzzle(time);
					futureMissileDir = dirToCar;
					missileLauncher[missileLauncherId].SendMessage("PlayLaunchSound");
				}
			}
		}
		
		// Checked outside the firing window, so a started launch still fires 0.5 s after its
		// flash. If Fire returns null, the timer stays set and Fire is retried next step.
		if (muzzleListTimer[missileLauncherId] != -1 && time - muzzleListTimer[missileLauncherId] > 0.5f)
		{
			Missile missile = missileLauncher[missileLauncherId].Fire();
			
			if(missile != null)
			{

				Vector2.Lerp(futureMissileDir, dirToCar,0.9f); 
				
				muzzleListTimer[missileLauncherId] = -1;
			
				// The missile is released straight down, not toward the aim point.
				missile.SetDir(Vector3.down);
				missile.Acc = 2.5f;
				missile.SetInitialVel(Vector3.down * 2.5f);
				
				if (++missileLauncherId == missileLauncher.Length )
				{
					missileLauncherId = 0;
				}
				
				// The next launcher must then wait its reloadTime before CanFire allows it.
				missileLauncher[missileLauncherId].LastShotTime = time;
			}
		}
		_mainPropeller.RotateAroundLocal(Vector3.up, deltaTime*35f);
		_backPropeller.RotateAroundLocal(Vector3.right, deltaTime*30f);
		
		
		_prevPos = gameObject.transform.position;


		// The run ends after _timeLenght seconds. Deactivation then needs the player more than 75
		// units ahead, plus AI off or _bigTruckActivated.
		if(!_goOut)
		{
			if(time - _startTime > _timeLenght)
			{
				_goOut = true;
			}
		}
		else
		{
			if(distToPlayer > 75f)
			{
				if (!_aiEnabled || _bigTruckActivated)
				{
					Deactivate();
				}
			}
		}
	}
	
	
	void OnDestroy()
	{	
		Asserts.Assert(this == instance);
		
		instance = null;
	}
}
