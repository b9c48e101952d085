/*
 * Keeps a pool of police cars and spawns and retires them around the player as it moves along the
 * track. OnLevelStarted finds the game manager, sets started and calls OnStart, which fills the
 * pool with inactive instances of each prefab. After that, each LateUpdate may spawn one car per
 * spawnDeltaTime, using per-type limits taken from spawnSetupData stages as the player passes
 * track fractions. It also retires cars that have lived long enough and are far enough behind.
 * SpawnPolice and DeactivatePolice keep the per-type active counters that those limits are checked
 * against.
 */
using UnityEngine;
using System.Collections.Generic;
using DALTETEC.Core;

public class PoliceManager : MonoBehaviour
{
    public VehiclePhysics playerRef;
    public VehicleTrackData playerTrackData;
    public PoliceAI[] carPrefabs;
    public PoliceManager.SpawnSetup[] spawnSetupData;
    private OTR_GameManager gameManager;
    /// <summary>
    /// LateUpdate does nothing until OnLevelStarted sets this, and StartFinalScene clears it.
    /// </summary>
    protected bool started ;
    /// <summary>
    /// Starts at zero, so the first spawn can happen as soon as the master clock reaches
    /// spawnDeltaTime.
    /// </summary>
    protected float lastSpawnTime;
	/// <summary>
	/// Lowered by 15 on each spawn attempted during WaitStart, so its value changes as the session
	/// runs.
	/// </summary>
	public float spawnTrackPosOnInit = 50f;
    /// <summary>
    /// Minimum gap between spawn attempts, in the units of the TimeManager master clock.
    /// </summary>
    public float spawnDeltaTime = .75f;
    public float carMinLifeTime = 4f;

    private List<PoliceAI> carsPool = new List<PoliceAI>();

    /// <summary>
    /// Set in Awake and cleared in OnDestroy, whose asserts expect at most one live manager.
    /// </summary>
    protected static PoliceManager instance = null;
    public static PoliceManager Instance
    {
        get { return instance; }        
    }

    private void OnInitSession() {
    }

    private void OnLevelStarted() {
        gameManager = GameObject.FindGameObjectWithTag("GameManagers").GetComponent<OTR_GameManager>();	
        started = true;
        OnStart();
    }

    protected bool _aiEnabled;
    
    private void IsPlayerAiEnabled(bool flag)
    {
        _aiEnabled = flag;
    }
    
    public void StartFinalScene()
    {
        // Only active cars are deactivated, so each per-type counter is decremented once per live
        // car.
        foreach (PoliceAI police in carsPool)
        {
            if (!police.gameObject.active)
                continue;

            DeactivatePolice(police);
        }
        started = false;
    }

    /// <summary>
    /// Returns the first active car in pool order, or null when none is active.
    /// </summary>
    public PoliceAI GetActiveCar()
    {
        foreach (PoliceAI police in carsPool)
        {
            if (police.gameObject.active)
            {
                return police;
            }
        }

        return null;
    }

    protected int laneCounter;
    protected float trackLength;
    
    protected void SpawnPolice( PoliceType policeType )
    {
        // Speed pulls the spawn point forward: at speed 200 alpha is 0.8, so trackPos is the
        // player's position minus 24; at speed 0 it is minus 25.
        float alpha = 1f - playerRef.Speed * .001f;
        float trackPos = playerTrackData.TrackPosition-20f - alpha * 5f;

        // While in WaitStart, cars are placed at fixed positions that step back by 15 each time, e.g.
        // 50, 35, 20, 5; once this goes negative the spawn is skipped.
        if (gameManager.GameState == OTR_GameManager.GameStates.WaitStart)
        {
            trackPos = spawnTrackPosOnInit;
			spawnTrackPosOnInit = spawnTrackPosOnInit - 15;
        }

        // A negative position, from near the track start or from the WaitStart steps, means no car
        // is spawned.
        if (trackPos < 0f)
        {
            return;
        }

        Debug.Log("trying to spawn " + policeType);
        foreach (PoliceAI police in carsPool)
        {
            if(police.gameObject.active)
                continue;
            
            if(police.policeType != policeType)
                continue;

            //a free police of correct type found, spawn it

            int roadLane = UnityEngine.Random.Range(0, 4);

            PoliceAI.SpawnData spawnData = new PoliceAI.SpawnData();
            spawnData.roadLane = roadLane;
            spawnData.trackPos = trackPos;
            // LateUpdate compares this spawn time with carMinLifeTime to decide when the car may
            // be retired.
            police.spawnTime = TimeManager.Instance.MasterSource.TotalTime; 
            police.gameObject.SetActiveRecursively(true);
            
            police.Spawn(spawnData);

            // Distance behind the player at spawn, such as 24 in the speed 200 case; LateUpdate
            // retires only cars whose value exceeds 40.
            police.distFromPlayer = playerTrackData.TrackPosition - trackPos;

            //count how many active cars
            if (policeType == PoliceManager.PoliceType.BASE1)
                base1Count++;

            if (policeType == PoliceManager.PoliceType.BASE2)
                base2Count++;

            if (policeType == PoliceManager.PoliceType.SHOOTER)
                shooterCount++;

            if (policeType == PoliceManager.PoliceType.KAMIKAZE)
                kamikazeCount++;

            Debug.Log("SPAWN " + police.policeType);
            return;
        }
        // Reached when every pooled car of the requested type is active or none of that type was
        // pooled.
        Asserts.Assert(false);
    }

    /// <summary>
    /// Builds one pooled car from a prefab: it wires the player, initializes the AI and movable
    /// object, adds collision and weapon responders, then stores the car inactive.
    /// </summary>
    protected void InstanziatePolice(GameObject source)
    {
		Debug.Log("POLICE MANAGER InstanziatePolice " + source);
        GameObject go = MonoBehaviour.Instantiate(source) as GameObject;
        PoliceAI ai = go.GetComponent<PoliceAI>();
        ai.playerRef = playerRef;
        ai.Initialize();
        go.GetComponent<MovableLevelObject>().Initialize();
        
        //Registering the physics collision by adding a new monobehaviour component to the car
        go.AddComponent<VehicleCollisionHandler>();
        go.AddComponent<OTR_SpecialWeaponResponder>();
        
        carsPool.Add(go.GetComponent<PoliceAI>());
        
        go.SetActiveRecursively(false);
    }

    private void DeactivatePolice(PoliceAI police)
    {
        Debug.Log("DeactivatePolice " + police.policeType);
        // These decrements mirror the increments in SpawnPolice, so each type's count tracks its
        // active cars.
        police.gameObject.SetActiveRecursively(false);

        //count how many active cars
        if (police.policeType == PoliceManager.PoliceType.BASE1)
            base1Count--;

        if (police.policeType == PoliceManager.PoliceType.BASE2)
            base2Count--;

        if (police.policeType == PoliceManager.PoliceType.SHOOTER)
            shooterCount--;

        if (police.policeType == PoliceManager.PoliceType.KAMIKAZE)
            kamikazeCount--;
    }

    void Awake()
    {
        Asserts.Assert(null == instance);
        instance = this;
    }

    protected int base1Count;
    protected int base2Count;
    protected int shooterCount;
    protected int kamikazeCount;

    protected int spawnSetupDataIdx;
    /// <summary>
    /// The limits stay zero until the first stage is reached, so nothing spawns before then.
    /// </summary>
    protected int maxBase1;
    protected int maxBase2;
    protected int maxShooter;
    protected int maxKamikaze;

    void OnStart()
    {
		Debug.Log("POLICE MANAGER OnStart");
        int policeDistributionSize = carPrefabs.Length;
        Asserts.Assert(policeDistributionSize > 0);

        base1Count = 0;
        base2Count = 0;
        shooterCount = 0;
        kamikazeCount = 0;
        
        int totBase1 = 0;
        int totBase2 = 0;
        int totShooter = 0;
        int totKamikaze = 0;
        // Pool size per type is the largest count any single stage asks for, not the sum: stages
        // asking for 2 and then 3 BASE1 give 3 BASE1 cars per BASE1 prefab.
        foreach (SpawnSetup ss in spawnSetupData)
        {
            if (ss.base1 > totBase1)
                totBase1 = ss.base1;
            if (ss.base2 > totBase2)
                totBase2 = ss.base2;
            if (ss.shooter > totShooter)
                totShooter = ss.shooter;
            if (ss.kamikaze > totKamikaze)
                totKamikaze = ss.kamikaze;
        }

        // Each prefab gets the full total for its type, so two prefabs of one type double that
        // type's pool.
        for (int i = 0; i < carPrefabs.Length; i++)
        {
            GameObject go = carPrefabs[i].gameObject;
            PoliceAI policeAI = go.GetComponent<PoliceAI>();

            if(policeAI.policeType == PoliceType.BASE1)
            {
                for (int n = 0; n < totBase1; n++)
                {
                    InstanziatePolice(go);
                }

            }
            else if (policeAI.policeType == PoliceType.BASE2)
            {
                for (int n = 0; n < totBase2; n++)
                {
                    InstanziatePolice(go);
                }

            }
            else if (policeAI.policeType == PoliceType.SHOOTER)
            {
                for (int n = 0; n < totShooter; n++)
                {
                    InstanziatePolice(go);
                }

            }
            else if (policeAI.policeType == PoliceType.KAMIKAZE)
            {
                for (int n = 0; n < totKamikaze; n++)
                {
                    InstanziatePolice(go);
                }

            }
        }
        
        // Cached for the progress fraction computed in LateUpdate.
        trackLength = RacingManager.Instance.track.Length;
    }

    private void OnLevelSetupped()
    {
        for (int i = 0; i < carsPool.Count; i++)
        {
            // Only cars already in the pool at the time of this call are moved under the level
            // root.
            carsPool[i].gameObject.transform.parent = LevelRoot.Instance.Root;   
        }       
    }

    void LateUpdate()
    {
        if (!started)
            return;
        
        float time = TimeManager.Instance.MasterSource.TotalTime;

        bool spawnNow = false;
        // Spawning is allowed only between track position 80 and a point 50 short of the track's
        // end.
        if (playerTrackData.TrackPosition > 80 && playerTrackData.TrackPosition < RacingManager.Instance.track.Length - 50)
        {
            spawnNow = true;
        }

		// With player AI enabled, spawning continues only in the Show state.
		if (_aiEnabled && gameManager.GameState != OTR_GameManager.GameStates.Show)
		{
			spawnNow = false;
		}
        
        if (gameManager.GameState == OTR_GameManager.GameStates.WaitStart)
        {
            spawnNow = false;
        }

        if (spawnNow)
        {
            if (time >= lastSpawnTime + spawnDeltaTime)
            {
                lastSpawnTime = time;
                
                float currTrackPos = playerTrackData.TrackPosition;
                // Progress as a fraction of the track, e.g. position 300 on a 1200 track gives
                // 0.25.
                float perc = currTrackPos / trackLength;
                
                // At most one stage advances per spawn tick.
                if (spawnSetupDataIdx < spawnSetupData.Length)
                {
                    // Stages are visited in array order, so they must be sorted by
                    // trackPositionPerc; a stage applies once the fraction exceeds its threshold.
                    if (spawnSetupData[spawnSetupDataIdx].trackPositionPerc < perc)
                    {
                        maxBase1 = spawnSetupData[spawnSetupDataIdx].base1;
                        maxBase2 = spawnSetupData[spawnSetupDataIdx].base2;
                        maxShooter = spawnSetupData[spawnSetupDataIdx].shooter;
                        maxKamikaze = spawnSetupData[spawnSetupDataIdx].kamikaze;
                        
                        spawnSetupDataIdx++;
                        
                        Debug.Log("*-*-*-**-**-* " + spawnSetupDataIdx + " maxBase1 " + maxBase1 + " maxBase2 " + maxBase2 +
                                  " maxShooter " + maxShooter + " maxKamikaze " + maxKamikaze);
                    }
                }
                
                // Types are tried in a fixed priority of shooter, base1, base2 and then kamikaze,
                // with one spawn attempt per tick.
                if (shooterCount < maxShooter)
                {
                    SpawnPolice(PoliceType.SHOOTER);
                }
                else if (base1Count < maxBase1)
                {
                    SpawnPolice(PoliceType.BASE1);
                }
                else if (base2Count < maxBase2)
                {
                    SpawnPolice(PoliceType.BASE2);
                }
                else if (kamikazeCount < maxKamikaze)
                {
                    SpawnPolice(PoliceType.KAMIKAZE);
                }
            }
        }
        
        // With player AI enabled, no car is retired.
        if(!_aiEnabled)
        foreach (PoliceAI police in carsPool)
        {
            if (!police.gameObject.active)
                continue;
            
			// A car is retired once it has outlived carMinLifeTime, its recorded distance exceeds
			// 40 and the game is not in WaitStart.
			if (time > police.spawnTime + carMinLifeTime && 
			    police.distFromPlayer > 40 && //max distance from player to disappear
			    gameManager.GameState != OTR_GameManager.GameStates.WaitStart )
            {
                DeactivatePolice(police);
            }
        }
    }

    void OnDestroy()
    {
        Asserts.Assert(this == instance);
        instance = null;
    }

    /// <summary>
    /// One spawn stage: from the given track fraction on, the maximum number of active cars of each
    /// type.
    /// </summary>
    [System.Serializable]
    public class SpawnSetup
    {
        public float trackPositionPerc;
        public int base1;
        public int base2;
        public int shooter;
        public int kamikaze;
    }


    public enum PoliceType
    {
        BASE1 = 0,
        BASE2 = 1,
        SHOOTER = 2,
        KAMIKAZE = 3,
    }
}
