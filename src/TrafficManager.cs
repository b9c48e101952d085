/*
 * Keeps a fixed pool of traffic cars around the player and recycles them. OnLevelStarted builds
 * the pool, inactive, and sets started. After that, Update spawns carsOnStart cars once, and
 * LateUpdate spawns one more every spawnDeltaTime seconds. When AI is disabled or the final scene
 * is active, LateUpdate also returns cars to the pool once they are older than carMinLifeTime and
 * outside the player's track window. SpawnCar cycles lanes, sets a track position from the
 * player's, and finds its branch with FindBranch, which needs the sorted list built by
 * InitTrafficBranches.
 */
using UnityEngine;
using System.Collections.Generic;
using DALTETEC.Core;
using DALTETEC.Racing;

public class TrafficManager : MonoBehaviour 
{
	protected static TrafficManager instance;
	/// <summary>
	/// Branches whose mask shares a bit with this value join the traffic list.
	/// </summary>
	public static int TrafficBranchMask	= 1;
	public  int     carsCount			= 10;
	public	int		carsOnStart			= 4;
	public  float   spawnDeltaTime		= 3.0f;
	public  float   carMinLifeTime		= 3.0f;
	/// <summary>
	/// Window around the player's track position. Cars outside it are recycled, and spawn offsets
	/// are fractions of these bounds.
	/// </summary>
	public  float   trackPosRangeMin	= -10.0f;
	public  float   trackPosRangeMax	= 40.0f;
	
	public VehicleTrackData playerTrackData;
	public TrafficCar[] carPrefabs;
	private List<TrafficCar> carsPool	= new List<TrafficCar>();
	
	protected List<TrackBranch> 		trafficBranches 	= new List<TrackBranch>();

	protected OTR_GameManager 			gameManager;
	
	protected bool 						started 			= false;
	protected int 						activeCarsCount		= 0;
	protected float 					lastSpawnTime		= 0.0f;
    protected int laneCounter							= 0;
	
	public static TrafficManager Instance
	{
		get { return instance;  }
	}
	
	/// <summary>
	/// Removes the start offset and wraps one lap: with length 1000 and offset 0, 1030 becomes 30
	/// and -20 becomes 980. Returns null when the chosen branch does not cover the position.
	/// </summary>
	protected TrackBranch FindBranch(float trackPos)
	{
		Track track = RacingManager.Instance.track;
		
		trackPos -= track.GetStartOffset();
		trackPos = (trackPos < 0.0f ? 
            trackPos + track.Length : 
            ( trackPos > track.Length ? trackPos - track.Length : trackPos));
		TrackBranch branch = new TrackBranch();
	 	branch.startLength = trackPos;
		
		// BinarySearch returns the complement of the insertion index when there is no exact match,
		// and an exact match is counted one past itself. The step back by one then picks the branch
		// that starts at or before trackPos, which relies on the list being sorted in
		// InitTrafficBranches.
		int index = trafficBranches.BinarySearch(branch);
		index = index < 0 ? ~index : index + 1;
		// A position before the first branch clamps to index 0, which the range check below then
		// rejects.
		index = Mathf.Clamp(index - 1, 0, trafficBranches.Count - 1);
		
		TrackBranch trafficBranch = trafficBranches[index];
		if (trackPos >= trafficBranch.startLength && 
			trafficBranch.Length > trackPos - trafficBranch.startLength)
		{
			return trafficBranch;
		}
		
		return null;
	}
	
	protected void SpawnCar()
	{
		if (carsCount == activeCarsCount)
		{
			return;
		}
		
        // Hands out lanes in turn: 0, 1, 2, 3, 0 and so on.
        int roadLane = laneCounter = laneCounter % 4;
        laneCounter++;
		
		TrafficCar.SpawnData data = new TrafficCar.SpawnData();
		data.roadLane = roadLane;
		
		var direction = TrafficCar.GetDirectionFromLane(roadLane);
		// Forward lanes spawn behind the player at 95% of trackPosRangeMin if the player's speed
		// along the track is under 10. Otherwise they spawn ahead, between 70% and 95% of
		// trackPosRangeMax. Backward lanes spawn at trackPosRangeMax. With the defaults this gives
		// -9.5, 28 to 38, or 40.
		if (direction >= 0.0f)
		{
			if (
				Vector3.Dot( playerTrackData.gameObject.rigidbody.velocity, 
				            playerTrackData.TokenTangent) < 10.0f
			   )
			{
				data.trackPos = playerTrackData.TrackPosition + trackPosRangeMin * 0.95f;
			}
			else
			{
				data.trackPos = playerTrackData.TrackPosition + trackPosRangeMax * 0.7f + 
					Random.Range(0.0f, 0.25f) *trackPosRangeMax;
			}
		}
		else
		{
			data.trackPos = playerTrackData.TrackPosition + trackPosRangeMax;
		}
		
		//find the branch
		data.trackBranch = FindBranch(data.trackPos);
		// No traffic branch there, so this spawn is skipped. The lane counter has already
		// advanced.
		if (data.trackBranch == null)
		{
			return;
		}
		
		//find an unused car
		foreach (TrafficCar carScript in carsPool)
		{
			if (!carScript.used)
			{
				carScript.used = true;
                carScript.spawnTime = TimeManager.Instance.MasterSource.TotalTime;
                 // Lowered by 10 before activation. Spawn then sets the real position from the
                 // track.
                 carScript.gameObject.transform.position = carScript.gameObject.transform.position
                            - Vector3.up * 10.0f; 
                
                carScript.gameObject.SetActiveRecursively(true);
				carScript.gameObject.BroadcastMessage("Spawn", data);
				activeCarsCount++;
				return;
			}
		}
		
		// Reached only when activeCarsCount is below carsCount but no pool car is free.
		Asserts.Assert(false);
	}
	
	public void InitTrafficBranches()
	{
		BranchNode[] nodes = RacingManager.Instance.track.gameObject.GetComponentsInChildren<BranchNode>();

		foreach (BranchNode node in nodes)
		{
			if ((node.Branch.mask & TrafficBranchMask) != 0)
			{
				trafficBranches.Add(node.Branch);
			}
		}
		
		trafficBranches.Sort();
	}
	
	void Awake()
	{
		Asserts.Assert(null == instance);
		
		instance = this;
	}
	
	void OnStart()
	{
		// create car pool
		int count = carPrefabs.Length;
        Asserts.Assert(count > 0);
		// The pool holds carsCount cars, taking the prefabs in turn.
		for (int i = 0; i < carsCount; i++)
		{
			GameObject prefab = carPrefabs[i % count].gameObject;
			
			GameObject newGameObj = Instantiate(prefab) as GameObject;
			carsPool.Add(newGameObj.GetComponent<TrafficCar>());
			
			// Each instance gets its collision and weapon responder components and stays inactive
			// until SpawnCar uses it.
			newGameObj.GetComponent<MovableLevelObject>().Initialize();
			newGameObj.AddComponent<VehicleCollisionHandler>();
			newGameObj.AddComponent<OTR_SpecialWeaponResponder>();
			newGameObj.SetActiveRecursively(false);
		}
    }

    void StartFinalScene()
    {
        finalSceneActive = true;
    }

    void OnLevelSetupped()
    {
        // Moves every pool car under the level root and sets finalSceneActive, which lets
        // LateUpdate recycle cars even with AI enabled.
        for (int i = 0; i < carsPool.Count; ++i)
        {
            carsPool[i].transform.parent = LevelRoot.Instance.Root;
        }

        finalSceneActive = true;
    }

	protected bool _aiEnabled = false;
    protected bool finalSceneActive = false;
	void Update()
	{
		if (!started) return;
		
		//if traffic should start
		if ( carsOnStart > 0)
		{
			// The initial batch runs once, on the first started frame, because carsOnStart is then
			// zeroed.
			for (int i = 0; i < carsOnStart; i++)
			{
				SpawnCar();
			}
			carsOnStart = 0;
		}
	}
	
	void LateUpdate()
	{
		if (!started) 
		{
			return;
		}
		
		#region respawn code
		var respawnTime = lastSpawnTime + spawnDeltaTime;
		var currentTime = TimeManager.Instance.MasterSource.TotalTime;
		// The timer restarts even when SpawnCar does nothing because the pool is full or no branch
		// was found.
		if (currentTime >= respawnTime)
		{
			lastSpawnTime = currentTime;
			SpawnCar();
		}
		
		if (!_aiEnabled || finalSceneActive)
		{
	        var minTrackPos = playerTrackData.TrackPosition + trackPosRangeMin;
	        var maxTrackPos = playerTrackData.TrackPosition + trackPosRangeMax;
	        
	        //respawn dead traffic cars
	        foreach (TrafficCar car in carsPool)
	        {
	            if (!car.used) 
				{
					continue;
				}
	            
	            var trackPos = car.TrackPosition;
	
	            // Cars younger than carMinLifeTime stay, even outside the window.
	            if (currentTime > car.spawnTime + carMinLifeTime)
	            {
	                if (trackPos > maxTrackPos || trackPos < minTrackPos)
		            {
		                car.used = false;
		                car.gameObject.SetActiveRecursively(false);
		                activeCarsCount--;
		                continue;
		            }
	            }
	        }
		}
		#endregion
	}

	void OnDestroy()
	{
		Asserts.Assert(this == instance);
		instance = null;
	}
	
	/// <summary>
	/// Clears finalSceneActive, finds the game manager and builds the pool. Setting started enables
	/// Update and LateUpdate.
	/// </summary>
	void OnLevelStarted()
	{
        finalSceneActive = false;
        
		gameManager = GameObject.FindGameObjectWithTag("GameManagers").GetComponent<OTR_GameManager>();
		started = true;
		OnStart();
	}

    void IsPlayerAiEnabled(bool flag)
    {
        _aiEnabled = flag;
    }
}
