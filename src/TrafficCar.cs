/*
 * Drives one pooled traffic vehicle along a track lane and handles its damage and death. Spawn,
 * sent by message with a lane and track position, picks a cruise speed, lateral offset and travel
 * direction, moves the spawn point forward until the ground raycast and overlap checks pass, then
 * places the rigidbody. Each Update after the first spins the wheel meshes and blends the lateral
 * offset during a lane change. It also reads the AI sensor for nearby cars to set a target speed
 * or start a lane move, and gives the shared AI component a look-ahead point on the track.
 * Collision, missile and truck-explosion handlers pass damage to Health, and Die stops the car and
 * plays an explosion.
 */
using UnityEngine;
using System.Collections.Generic;
using DALTETEC;
using DALTETEC.Core;
using DALTETEC.Math;
using DALTETEC.Racing;

public class TrafficCar : MonoBehaviour 
{
	
	/// <summary>
	/// Base look-ahead along the track for the steering target. Update adds lookAheadSpeedFactor
	/// times current speed, and scales both down on Bifork tokens.
	/// </summary>
	public float lookAheadDistance			= 25.0f;
	public float lookAheadSpeedFactor		= 1.5f;
	/// <summary>
	/// Cruise speeds in km/h. Spawn draws a random value in this range for each spawn.
	/// </summary>
	public float cruiseSpeedKmhMin			= 130.0f;
	public float cruiseSpeedKmhMax			= 150.0f;
	public GameObject explSource;
	public Vector3 centerOfMass				= Vector3.zero;
	
	public VehicleTrackData trackData;
	public float TrackPosition						{ get { return trackData.TrackPosition; } }
	public float Direction							{ get { return direction; } }
	/// <summary>
	/// changeLaneStartTime holds the blend start time while a lane change runs, and -1 otherwise.
	/// </summary>
	public bool IsChangingLane						{ get { return changeLaneStartTime > 0.0f; } }
	
	/// <summary>
	/// Set by TrafficManager when the car is taken from the pool. spawnTime also gives a one-second
	/// grace period against collision damage.
	/// </summary>
	[System.NonSerialized] public bool				used 			= false;
	[System.NonSerialized] public float				spawnTime		= 0.0f;
	
	protected OTR_SoundsManager soundsManager;
	
	protected VehiclePhysicsSimple controller;
	protected VehicleAIBase aiBase;
	protected Health healthRef;
	
	protected float cruiseSpeedKmh					= 0.0f;
	/// <summary>
	/// Lateral offset passed to track evaluation. prevTrasversal and targetTrasversal are the two
	/// endpoints of the lane-change blend.
	/// </summary>
	protected float trasversal						= 0.0f;
	protected float prevTrasversal					= 0.0f;
	protected float targetTrasversal				= 0.0f;
	/// <summary>
	/// Sign of travel along track position: -1 for lanes 0 and 1, +1 for lanes 2 and 3.
	/// </summary>
	protected float direction						= 0.0f;
	protected int currentLane						= -1;
	protected float changeLaneStartTime				= -1.0f;
	/// <summary>
	/// While the current time is before stopEndTime, Update forces the target speed to zero. Spawn
	/// resets it to 0.
	/// </summary>
	protected float stopEndTime						= 0.0f;
	protected GameObject explGo						= null;
	
    protected bool _aiEnabled						= false;
	 
	//Graphic
	protected Transform chassis						= null;
	protected Transform tankRef						= null;
	protected float tankRefAngle					= 0.0f;
	protected Transform wheelsFront					= null;
	protected float wheelsFrontRadius				= 0.0f;
	protected List<Transform> wheelsBack			= new List<Transform>();
	protected float wheelsBackRadius				= 0.0f;
	protected List<Transform> wheelsMiddle			= new List<Transform>();
	protected GameObject shadow						= null;
	
	protected bool died								= false;
	protected float diedTimer						= -1.0f;
	public class SpawnData
	{
		public TrackBranch trackBranch;
		public float trackPos;
		public int roadLane;
	}
	
	protected static float maxCarInFrontDistance	= 20.0f;
	/// <summary>
	/// 60 km/h converted to m/s, the minimum speed for any lane change.
	/// </summary>
	protected static float minVelocityToChangeLane	= 60.0f * VehicleUtils.ToMetersPerSecs;
	protected static float minRelVelToSurpass		= 6.0f * VehicleUtils.ToMetersPerSecs;
	/// <summary>
	/// Seconds taken by the lateral blend. It is also the time-to-reach threshold in both
	/// lane-change checks.
	/// </summary>
	protected static float changeLaneDuration		= 1.0f;
	
	protected bool firstFrame = true;
	protected bool changeRoadLineEnabled = true;
	protected float hitPlayerTimer = -1.0f;
	
	protected List<Vector3> wheelsBackTankRelativePos	= new List<Vector3>();
	protected List<Vector3> wheelsBackTankRelativeDir	= new List<Vector3>();
	
	public static float GetTrasversalFromLane(int roadLane)
	{
		switch (roadLane)
		{
            case 0: return -0.75f;
            case 1: return -0.25f;
            case 2: return 0.25f;
            case 3: return 0.75f;
			default: return 0.0f;
		}
	}
	
	public static float GetDirectionFromLane(int roadLane)
	{
		switch (roadLane)
		{
            case 0: return -1.0f;
            case 1: return -1.0f;
            case 2: return 1.0f;
            case 3: return 1.0f;
			default: return 0.0f;
		}
	}
	
	/// <summary>
	/// Outer lanes 0 and 3 overtake into inner lanes 1 and 2, keeping the same travel direction.
	/// Inner lanes and unknown values return -1, meaning no move.
	/// </summary>
	public static int GetSurpassLane(int currentLane)
	{
		switch (currentLane)
		{
            case 0: return 1;
            case 1: return -1;
            case 2: return -1;
            case 3: return 2;
            default: return -1;
		}
	}
	
	/// <summary>
	/// The opposite of GetSurpassLane: inner lanes 1 and 2 move out to 0 and 3. -1 means no move.
	/// </summary>
	public static int GetLowSpeedLane(int currentLane)
	{
		switch (currentLane)
		{
            case 0: return -1;
            case 1: return 0;
            case 2: return 3;
            case 3: return -1;
            default: return -1;
		}
	}
	
	/// <summary>
	/// Caches sibling components and sorts the children of TrafficCar_gfx by name. Each wheel's
	/// radius is half its renderer bounds height. If the chassis has a child named truck_tank, the
	/// back wheels' positions and forward vectors are stored in its local space, in wheelsBack
	/// order, so Spawn can put them back after turning the tank.
	/// </summary>
	void Awake()
	{
		trackData       		= gameObject.GetComponent<VehicleTrackData>();
		controller				= gameObject.GetComponent<VehiclePhysicsSimple>();
		aiBase          		= gameObject.GetComponent<VehicleAIBase>();
		healthRef				= gameObject.GetComponent<Health>();
		
		//Graphic
		Transform graphics = transform.FindChild("TrafficCar_gfx");
		
		foreach(Transform o in graphics)
		{
			if(o.name.EndsWith("wheel_f"))
			{
				wheelsFront = o;
				wheelsFrontRadius = (wheelsFront.renderer.bounds.size).y * 0.5f;
			}
			else if(o.name.Contains("wheel_b"))
			{
				wheelsBack.Add(o);
				wheelsBackRadius = (o.renderer.bounds.size).y * 0.5f;
			}	
			else if(o.name.Contains("wheel_m"))
			{
				wheelsMiddle.Add(o);
				wheelsBackRadius =( o.renderer.bounds.size).y * 0.5f;
			}	
			else if(o.name.Contains("chassis"))
				chassis = o;
		}
		
		foreach(Transform o1 in chassis)
		{
			if(o1.name.Equals("truck_tank"))
			{
				tankRef = o1;
				tankRefAngle = 0;

				for(int i = 0; i < wheelsBack.Count; i++)
				{
					wheelsBackTankRelativePos.Add(tankRef.InverseTransformPoint(wheelsBack[i].position));
					wheelsBackTankRelativeDir.Add(tankRef.InverseTransformDirection(wheelsBack[i].forward));							

				}
			}
		}
		
	}
	
	/// <summary>
	/// Registers with VehiclesManager and describes the front and back wheel sets, then asks the
	/// physics components by SendMessage to reset.
	/// </summary>
	void Start ()
	{
		VehiclesManager.Instance.AddVehicle(gameObject);
		VehiclesManager.Instance.SetWheels(gameObject,VehiclesManager.WheelsPosition.FRONT,new VehiclesManager.WheelsDesc(0,0,2));
		VehiclesManager.Instance.SetWheels(gameObject,VehiclesManager.WheelsPosition.BACK,new VehiclesManager.WheelsDesc(0,2,2));
		
		gameObject.SendMessage("ResetPhysics");
		gameObject.SendMessage("ResetWheels");
	}
	
	/// <summary>
	/// Hits within one second of spawnTime are ignored. A police or player hit applies its
	/// intensity as damage, and a player hit also records hitPlayerTimer. A hit on a collider named
	/// Wall deals double intensity only within two seconds of a player hit, otherwise zero. For
	/// example, intensity 5 at 1.5 s gives 10. All other hits deal nothing here.
	/// </summary>
	void OnHitWithDamage(VehicleCollisionsManager.VehicleCollisionHit vehicleCollisionHit)
	{
		if(TimeManager.Instance.MasterSource.TotalTime - spawnTime<1)
			return;
		
	 	var police 		 = vehicleCollisionHit.go.GetComponent<PoliceAI>();	
		var player       = vehicleCollisionHit.go.GetComponent<PlayerCollisionHandler>();
		var isPlayer     = player != null;
		var isPolice     = police != null;
		
		var currentTime = TimeManager.Instance.MasterSource.TotalTime;
		if (isPolice || isPlayer)
		{
			if (isPlayer)
				hitPlayerTimer = currentTime;
			
			if (vehicleCollisionHit.intensity > 0.0f)
				healthRef.ApplyDamage(vehicleCollisionHit.intensity, Vector3.zero);
		}
		else
		{
			if (vehicleCollisionHit.go.collider.name.StartsWith("Wall")  )
			{
				var intensity = vehicleCollisionHit.intensity;
				
				if (currentTime - hitPlayerTimer < 2.0f)
					intensity *= 2;
				else
					intensity = 0;
				   
				healthRef.ApplyDamage(intensity, vehicleCollisionHit.collision.impactForceSum);
			}
		}
	}
	
	void Update()
	{
		var currentTime = TimeManager.Instance.MasterSource.TotalTime;
		var dt = TimeManager.Instance.MasterSource.DeltaTime;
		
		// The first frame after a spawn does nothing. Spawn sets firstFrame again, so a respawned
		// car waits one frame before steering.
		if (firstFrame)
		{
			firstFrame = false;
			return;
		}
		
		#region Graphic
		// A dead car only holds its target speed at zero. Its wheels stop spinning and no
		// decisions are made.
		if(died) 
		{
			aiBase.targetSpeed = 0.0f;			
			return;
		}
		if(wheelsFront!=null)
		{
		    // Rolling angle is the distance covered this frame divided by the radius, converted
		    // with ToDegrees. For example, 20 m/s, dt 0.02 and radius 0.4 give 1 radian.
		    Quaternion quat = Quaternion.AngleAxis(this.controller.CurrentSpeed * dt * DALTETECMath.ToDegrees / wheelsFrontRadius, Vector3.right);
           wheelsFront.localRotation = wheelsFront.localRotation * quat;
		}
		
        foreach(Transform o in wheelsBack)
        {
            Quaternion quat = Quaternion.AngleAxis(this.controller.CurrentSpeed * dt * DALTETECMath.ToDegrees / wheelsBackRadius, Vector3.right);
            o.localRotation = o.localRotation * quat;
        }
		
		foreach(Transform x in wheelsMiddle)
		{
    		Quaternion quat = Quaternion.AngleAxis(this.controller.CurrentSpeed * dt * DALTETECMath.ToDegrees / wheelsBackRadius, Vector3.right);
			x.localRotation = x.localRotation * quat;
		}

		#endregion Graphic
	
      #region decision making
		
		// Without a current token there is nothing to evaluate, so the previous AI target stays in
		// place.
		if (trackData.Token == null)
		{
		    return;
		}

		// Linear blend from prevTrasversal to targetTrasversal. Halfway from -0.75 to -0.25 the
		// offset is -0.5. At completion both endpoints become the target and IsChangingLane turns
		// false.
		if ( changeLaneStartTime > 0.0f)
		{
			var changeProgress = (TimeManager.Instance.MasterSource.TotalTime - changeLaneStartTime) / changeLaneDuration;
			if (changeProgress >= 1.0f)
			{
				changeLaneStartTime = -1.0f;
				trasversal = prevTrasversal = targetTrasversal;
			}
			else
				trasversal = targetTrasversal * changeProgress + prevTrasversal * (1.0f - changeProgress);
		}
		
		// The sensor regions used as front and rear are swapped when direction is negative.
		var carInFront = aiBase.sensor.GetNearestNeighbour(direction >= 0.0f ? VehicleAISensor.Region.FRONT : VehicleAISensor.Region.REAR);
		var carInRear = aiBase.sensor.GetNearestNeighbour(direction >= 0.0f ? VehicleAISensor.Region.REAR : VehicleAISensor.Region.FRONT);
		var checkLeft = aiBase.sensor.GetNearestNeighbour(VehicleAISensor.Region.LEFT);
		var checkRight = aiBase.sensor.GetNearestNeighbour(VehicleAISensor.Region.RIGHT);
		var carInFrontTraffic = carInFront == null ? null : carInFront.GetComponent<TrafficCar>();
		var carInRearTraffic = carInRear == null ? null : carInRear.GetComponent<TrafficCar>();
		var relativeVelInFront = 0.0f;
		var relativeVelInRear = 0.0f;
		
		// Index 0 is the right neighbour and index 1 the left. The lane checks below use index 0
		// when the target lane number is higher and 1 when it is lower.
		var checkSideTraffic = new TrafficCar [2] 
		{ 
			checkRight == null ? null : checkRight.GetComponent<TrafficCar>(), 
			checkLeft == null ? null : checkLeft.GetComponent<TrafficCar>() 
		};
		
		var checkSidePlayer = new IVehiclePhysics[2] { null, null };
		IVehiclePhysics carInFrontPlayer = null;

		// A neighbour counts as a non-traffic vehicle if it has VehiclePhysics, or has
		// VehiclePhysicsSimple without being a TrafficCar. Traffic cars themselves carry
		// VehiclePhysicsSimple.
		if (checkRight != null)
		{
			checkSidePlayer[0] = checkRight.GetComponent<VehiclePhysics>();
			if (checkSidePlayer[0] == null && checkSideTraffic[0] == null) 
				checkSidePlayer[0] = checkRight.GetComponent<VehiclePhysicsSimple>();
		}
		if (checkLeft != null)
		{
			checkSidePlayer[1] = checkLeft.GetComponent<VehiclePhysics>();
			if (checkSidePlayer[1] == null && checkSideTraffic[1] == null) 
				checkSidePlayer[1] = checkLeft.GetComponent<VehiclePhysicsSimple>();
		}
		if (carInFront != null)
		{
			carInFrontPlayer = carInFront.GetComponent<VehiclePhysics>();
			if (carInFrontPlayer == null && carInFrontTraffic == null) 
				carInFrontPlayer = carInFront.GetComponent<VehiclePhysicsSimple>();
		}
		
		var motion = cruiseSpeedKmh * VehicleUtils.ToMetersPerSecs;
		
		// Behind a non-traffic vehicle, the target is that vehicle's speed along the track tangent
		// in this car's travel direction, clamped between zero and cruise speed. The car follows
		// and never reverses.
		if (carInFrontPlayer != null)
		{
			motion = Mathf.Clamp(DALTETECVector3.Dot(carInFrontPlayer.Velocity, trackData.TokenTangent) * direction, 0.0f, motion);
		}
		else if (carInFrontTraffic != null)
		{
			// A positive carInFrontVel means this car cruises faster than the one ahead. It then
			// tries to move into GetSurpassLane. This needs lane changes enabled, no change
			// already running, the side toward that lane clear of both traffic and other vehicles,
			// at least 60 km/h, and a time-to-reach above changeLaneDuration. Otherwise it matches
			// the leader's current speed.
			var carInFrontVel = cruiseSpeedKmh - carInFrontTraffic.cruiseSpeedKmh;
			var carInFrontSpeed = controller.CurrentSpeed - carInFrontTraffic.controller.CurrentSpeed;
			
			var timeToReachInFront =  
				DALTETECMath.Abs(carInFrontSpeed) > DALTETECMath.Epsilon ? relativeVelInFront / carInFrontSpeed : 1000f;

			if (carInFrontVel > 0.0f)
			{
				var surpassLane = GetSurpassLane(currentLane);
				var canSurpass =  changeRoadLineEnabled && 
							   	  surpassLane > -1 && !IsChangingLane && 
                                  (checkSideTraffic[surpassLane > currentLane ? 0 : 1] == null) &&                                     
							      (checkSidePlayer[surpassLane > currentLane ? 0 : 1] == null) &&
			                      controller.CurrentSpeed >= minVelocityToChangeLane && (timeToReachInFront > changeLaneDuration);

				if (canSurpass)
				{
					changeLaneStartTime = TimeManager.Instance.MasterSource.TotalTime;
					targetTrasversal = GetTrasversalFromLane(surpassLane);
					currentLane = surpassLane;
					Debug.Log("canSurpass " + surpassLane);
				}
				else
				{
					motion = DALTETECMath.Max(0.0f, carInFrontTraffic.controller.CurrentSpeed);
				}
			}
		}
		else if(carInRearTraffic != null)
		{
			// Reached only with no traffic car ahead. If the car behind cruises faster (negative
			// carInRearVel), this car moves aside to GetLowSpeedLane under the same side and speed
			// checks. Here the time-to-reach must be below changeLaneDuration. Its speed is not
			// changed.
			var carInRearVel = cruiseSpeedKmh - carInRearTraffic.cruiseSpeedKmh;
			var carInRearSpeed = controller.CurrentSpeed - carInRearTraffic.controller.CurrentSpeed;
			
			var timeToReachInRear =  
				DALTETECMath.Abs(carInRearSpeed) > DALTETECMath.Epsilon ? relativeVelInRear / carInRearSpeed : 1000f;

			if (carInRearVel < 0.0f)
			{
				var lowSpeedLane = GetLowSpeedLane(currentLane);
				var canSurpass =  changeRoadLineEnabled && lowSpeedLane > -1 && !IsChangingLane 
							   && (checkSideTraffic[lowSpeedLane > currentLane ? 0 : 1] == null) 
							   && (checkSidePlayer[lowSpeedLane > currentLane ? 0 : 1] == null) 
			         			&& controller.CurrentSpeed >= minVelocityToChangeLane && (timeToReachInRear < changeLaneDuration);

				if (canSurpass)
				{
					changeLaneStartTime = TimeManager.Instance.MasterSource.TotalTime;
					targetTrasversal = GetTrasversalFromLane(lowSpeedLane);
					currentLane = lowSpeedLane;
				}
			}
		}
		
		// A pending stop overrides every speed choice made above.
		if (currentTime < stopEndTime)
		{
			motion = 0.0f;
		}

		var lookAheadDistance = this.lookAheadDistance;
		var lookAheadSpeedFactor = this.lookAheadSpeedFactor;
		// On a Bifork token the distance drops to 30% and the speed term to 10%. With the defaults
		// at 30 m/s, the offset is 25 + 1.5 × 30 = 70 normally and 7.5 + 0.15 × 30 = 12 on a
		// bifork, then multiplied by direction.
		if (trackData.Token.type == Token.TokenType.Bifork)
		{
			lookAheadDistance *= 0.3f;
			lookAheadSpeedFactor *= 0.1f;
		}
        var offset = (lookAheadDistance + lookAheadSpeedFactor * DALTETECMath.Max(0.0f, controller.CurrentSpeed)) * direction;
		DALTETECVector3 pos = transform.position, tangent = default(DALTETECVector3);
		// With no branch, pos stays at the car's own position.
		if (trackData.TrackBranch != null)
		{
			RacingManager.Instance.track.EvaluateAt(trackData.TrackBranch, 
			                                        trackData.TrackPosition + offset, 
			                                        trasversal, trackData.branchesMask, 
			                                        ref pos, ref tangent);
		}
			
		aiBase.targetPosition = pos;
		aiBase.targetSpeed = motion;
		
		#region try to avoid cars in the wrong direction on curves
		var toTarget = aiBase.targetPosition - transform.position;
		toTarget.y = 0.0f;
		var heading = transform.forward;
		heading.y = 0.0f; heading.Normalize();
		// If the horizontal angle between the heading and the target exceeds 10 degrees, speed is
		// capped at 40 km/h.
		if (Vector3.Angle(toTarget, heading) > 10.0f)
		{
			aiBase.targetSpeed = Mathf.Min(aiBase.targetSpeed, 40 * VehicleUtils.ToMetersPerSecs);
		}
		#endregion
        #endregion
	}
	
	/// <summary>
	/// Sent by TrafficManager through BroadcastMessage. Resets physics, wheels and AI, removes a
	/// leftover explosion, and picks a speed and lane. It then searches for a free spot: each try
	/// raycasts down from 1000 above the lane point, skipping the Ignore Raycast and BranchWalls
	/// layers. A try fails on a non-traffic vehicle, on a traffic car within 0.4 lateral offset, or
	/// on a non-trigger collider that neither has a Token parent nor has Road, Stright, Straight or
	/// Rise in its name.
	/// </summary>
	void Spawn(SpawnData data)
	{
		rigidbody.centerOfMass = centerOfMass;
		SendMessage("ResetWheels");
		aiBase.Reset();
		if(explGo!=null)
		{
			Destroy(explGo);
		}
		
		soundsManager = GameObject.Find("OTR_SoundsManager").GetComponent<OTR_SoundsManager>();
		cruiseSpeedKmh = Random.Range(cruiseSpeedKmhMin, cruiseSpeedKmhMax);
		aiBase.targetSpeed = cruiseSpeedKmh * VehicleUtils.ToMetersPerSecs;
		
		currentLane = data.roadLane;
		trasversal = prevTrasversal = targetTrasversal = GetTrasversalFromLane(data.roadLane);
		direction = GetDirectionFromLane(data.roadLane);
		
		//spawn lane
		DALTETECVector3 position = default(DALTETECVector3), tangent = default(DALTETECVector3);
		RacingManager.Instance.track.EvaluateAt(data.trackBranch, data.trackPos, trasversal, trackData.branchesMask, ref position, ref tangent);
		
		//set up the terrain
		RaycastHit hit;
		var found = false;
		var checkSpawnTimes = 0;
		
		while (!found)
		{
			if (Physics.Raycast(position + DALTETECVector3.up * 1000.0f, Vector3.down, out hit, 1500, ~((1 << LayerMask.NameToLayer("Ignore Raycast") | 1 << LayerMask.NameToLayer("BranchWalls")))))
			{
				// The car sits 0.35 above the ground hit. The tangent is tilted by the
				// up-to-normal angle around their cross product to follow slopes. On flat ground
				// that axis is near zero, so the tangent is kept.
				position.y = hit.point.y + 0.35f;
				var normal = DALTETECVector3.Cross(DALTETECVector3.up, hit.normal);
				if (DALTETECVector3.Dot(normal, normal) > DALTETECMath.SqrEpsilon)
				{
					var q = DALTETECQuaternion.AngleAxis(DALTETECVector3.Angle(DALTETECVector3.up, hit.normal), normal);
					tangent = q * tangent;
				}
				
				//check overlap spawn settlement
				var countColliders = 0;
				found = true;
				// The radius is the box collider's full size diagonal, which reaches past the
				// car's own box on every side.
				Collider[] colliders = Physics.OverlapSphere(position, gameObject.GetComponent<BoxCollider>().size.magnitude);
				foreach(Collider collider in colliders)
				{
					countColliders++;
					if(collider.isTrigger) continue;
						
					if(collider.gameObject == this.gameObject) continue;
					
					var otherTraffic = collider.gameObject.GetComponent<TrafficCar>();
					
					var otherPlayer = collider.gameObject.GetComponent<VehiclePhysicsSimple>();
					if(otherPlayer!=null && otherTraffic==null) 
					{
						found=false;	
						break;
					}
					
					if(otherTraffic == null)
					{
						bool isPartOfToken = false;
						if(collider.transform.parent!=null && collider.transform.parent.name.StartsWith("Token")) 
							isPartOfToken = true;
					
						if(!isPartOfToken && !collider.gameObject.name.Contains("Road") && !collider.gameObject.name.Contains("Stright") 
						   && !collider.gameObject.name.Contains("Straight") && !collider.gameObject.name.Contains("Rise") ) 
						{
							Debug.Log("SPACE_check coll.gameObject " + collider.gameObject.name + " colliders " + colliders.Length + " this=" + gameObject.name + " cips " + countColliders);
							found=false;
							break;
						}
					}
					else
					{
						if(Mathf.Abs(otherTraffic.trackData.Trasversal - trasversal)<0.4f)
						{
							found=false;
							break;
						}
					}
				}
			}

			if (!found)
			{
				// After 15 failed tries the search stops, and the car is placed at the last point
				// tested.
				if (++checkSpawnTimes == 15)
				{
					Debug.Log("Guarda che ...");
					break;
				}
				
				// Each retry steps 10 along the track in travel direction and evaluates the lane
				// point again.
				data.trackPos += direction * 10;
				RacingManager.Instance.track.EvaluateAt(
					data.trackBranch, 
					data.trackPos, trasversal, 
					trackData.branchesMask, 
					ref position, ref tangent);
			}
		}
		
		//rigidbody
		rigidbody.position = position;
		// The car faces along tangent times direction and starts at a quarter of its target speed.
		rigidbody.rotation = Quaternion.LookRotation(tangent * direction);
		rigidbody.velocity = tangent * direction * aiBase.targetSpeed * 0.25f;
		rigidbody.angularVelocity = Vector3.zero;
		
		//init stuff
		gameObject.GetComponent<VehicleRestore>().enabled = true;
		
		//Graph
		if(tankRef!=null)
		{
			// The tank is turned to face against the car's forward, and the back wheels return to
			// their stored tank-relative positions. Matching by index relies on the lists Awake
			// filled.
			tankRef.transform.LookAt(tankRef.transform.position- transform.forward, transform.up);
			for(int i=0;i<wheelsBack.Count;i++)
			{
				wheelsBack[i].transform.position = tankRef.TransformPoint(wheelsBackTankRelativePos[i]);
				wheelsBack[i].localRotation = tankRef.localRotation;
			}
		}
		// Clears death, health and lane-change state and re-arms the skipped first frame, so a
		// recycled car starts fresh.
		died = false;
		
		diedTimer = -1.0f;
		tankRefAngle = 0.0f;

		healthRef.SendMessage("Resurrect");
		
		changeRoadLineEnabled = true;
		changeLaneStartTime = -1.0f;
		stopEndTime = 0.0f;
		
		
		firstFrame=true;
	}
	
	/// <summary>
	/// Marks the car dead so Update holds its speed at zero. It then attaches an explosion with a
	/// random clip that fades linearly out to 200, destroys it after four seconds, disables
	/// VehicleRestore and notifies a FollowVehicle camera. It relies on Spawn having set
	/// soundsManager.
	/// </summary>
	void Die()
	{
		Debug.Log("Traffic Die");
		
		var crashTime = TimeManager.Instance.MasterSource.TotalTime;
		died = true;
		diedTimer = crashTime;
		aiBase.targetSpeed = 0; 
		
		//instantiate explosion
		explGo = Instantiate(explSource,transform.position,Quaternion.identity) as GameObject;
		explGo.transform.parent = transform;
		
		var source = explGo.AddComponent<AudioSource>();
		
		source.clip = soundsManager.GetRandomExplosion();
		source.minDistance = 0.0f;
		source.maxDistance = 200f;
		source.rolloffMode = AudioRolloffMode.Linear;
		SoundsManager.Instance.PlaySource(source);
		
		Destroy(explGo, 4.0f);
		gameObject.GetComponent<VehicleRestore>().enabled = false;
		
		//restore camera folowing
		FollowVehicle cam = Camera.mainCamera.GetComponent<FollowVehicle>();
		if (cam != null)
		{
			cam.OnCrash(gameObject, crashTime);
		}
	}
	
	/// <summary>
	/// Damage falls off linearly: at half of damageRadius the car takes half of info.damage, and at
	/// or beyond the radius it takes none.
	/// </summary>
	public void OnMissileExplosion(Missile.MissileExplosionData info)
	{
		Vector3 missileCarDistanceVec = transform.position - info.explPos;
		float dist = missileCarDistanceVec.magnitude;
		
		if (dist < info.damageRadius)
		{
			healthRef.ApplyDamage(info.damage * (1.0f - dist / info.damageRadius));
		}
	}
	
	/// <summary>
	/// False blocks both overtaking and moving to the slow lane. Spawn sets it back to true.
	/// </summary>
	public void ChangeRoadLineEnabled(bool value)
	{	
		changeRoadLineEnabled = value;
	}
	
	/// <summary>
	/// Uses a fixed horizontal radius of 50 and a peak of 1000. At 25 away the damage is 500. The
	/// force vector points from the car toward pos, scaled by damage.
	/// </summary>
	public void TrafficTruckExplosion(Vector3 pos)
	{
		Vector3 vec = pos-gameObject.transform.position;
		vec.y = 0.0f;
		var distance = vec.magnitude;
		var explRadius = 50f;
		if (distance < explRadius)
		{
			var damageMult= 1000.0f;
			float damage = (1.0f - distance / explRadius) * damageMult;
			healthRef.ApplyDamage(damage, vec*damage);
		}
	}

    void IsPlayerAiEnabled(bool flag)
    {
        _aiEnabled = flag;
    }
}
