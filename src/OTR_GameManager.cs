/*
 * Runs the flow of one race level. On the level-start message it builds the track and records the
 * player's start position and the finish position, which are used to measure progress. Update does
 * nothing until canProcede is set and NewSession moves the state out of WaitStart. It then plays a
 * timed intro, starts gameplay, counts down the time limit and watches for the finish line. The
 * first game-over cause to be set decides the good or bad end. A 5-second end timer then fades the
 * screen and broadcasts the next scene. Other objects drive it mostly through SendMessage and
 * BroadcastMessage by method name.
 */
using UnityEngine;

public class OTR_GameManager : MonoBehaviour
{
	public enum GameStates
	{
		WaitStart = 0,
		Show = 1,
		Race = 2,
		EndGood = 3,
		EndBad = 4,
	}

	public enum GameOverTypes
	{
		None = 0,
		Timeout = 1,
		Damaged = 2,
		Finished = 3,
		Quit = 4,
	}

	/// <summary>
	/// Seconds from game over to the final broadcast. The fade starts fadeOutTime seconds earlier.
	/// </summary>
	protected const float ENDING_TIME = 5f;

	protected const float GOOD_END_FADE_OUT_TIME = 0.5f;

	protected const float BAD_END_FADE_OUT_TIME = 0.1f;

	protected GameCamera gameCamera;

	protected OTR_Interface interfaces;

	protected GameObject playerRef;

	protected Vector3 shootDirection;

	protected GameStates gameState;

	protected bool firstFrame = true;

	/// <summary>
	/// Stays -1 until StartGameplay. Update's countdown runs only while this is above zero.
	/// </summary>
	protected float startGameplayTime = -1f;

	/// <summary>
	/// Remaining seconds of the time limit, set per level by InitializeSession and reduced each
	/// frame during gameplay.
	/// </summary>
	protected float gameplayTime;

	/// <summary>
	/// Only PlayerDied and Update set this, and only while it is None, so the first cause wins.
	/// OnQuit overwrites it in any state.
	/// </summary>
	protected GameOverTypes gameOverType;

	protected int score;

	protected int levelId;

	/// <summary>
	/// -1 means no end sequence is running; 0 and above counts seconds since game over.
	/// </summary>
	protected float levelEndTimer = -1f;

	protected bool hurryUpPlayed;

	protected float levelStartTime = -1f;

	protected OTR_SoundsManager soundsManager;

	protected float startTrackPos;

	protected float endTrackPos;

	protected float trackLenght;

	public GameStates GameState
	{
		get
		{
			return gameState;
		}
	}

	public float GameplayTime
	{
		get
		{
			return gameplayTime;
		}
	}

	public GameOverTypes GameOverType
	{
		get
		{
			return gameOverType;
		}
	}

	public int LevelId
	{
		get
		{
			return levelId;
		}
		set
		{
			levelId = value;
		}
	}

	public int Score
	{
		get
		{
			return score;
		}
		set
		{
			score = value;
		}
	}

	public float StartGameplayTime
	{
		get
		{
			return startGameplayTime;
		}
	}

	protected float fadeOutTime = 0.1f;

	/// <summary>
	/// Shows "+N" at the screen center and sends the new total to the interface.
	/// </summary>
	public void AddScore(int scoreToAdd)
	{
		score += scoreToAdd;
		interfaces.SendMessage("CreateFlyier", new OTR_Interface.FlyiersOptions(OTR_Interface.FlyiersOptions.FlyierType.Points, "+" + scoreToAdd, (int)(UnityEngine.Screen.width * 0.5f), (int)(UnityEngine.Screen.height * 0.5f)));
		interfaces.SendMessage("UpdateScore", score);
	}

	/// <summary>
	/// Update turns the Damaged type into the bad end on its next run while gameState is not
	/// WaitStart.
	/// </summary>
	public void PlayerDied()
	{
		if (gameOverType == GameOverTypes.None)
		{
			gameOverType = GameOverTypes.Damaged;
		}
		interfaces.SendMessage("CreateFlyier", new OTR_Interface.FlyiersOptions(OTR_Interface.FlyiersOptions.FlyierType.BadEnd, "{car_destroyed}", 341, 115));
	}

	/// <summary>
	/// Quit is not handled by the end-state checks in Update, but it stops the countdown and the
	/// intro, because both run only while the type is None.
	/// </summary>
	private void OnQuit()
	{
		gameOverType = GameOverTypes.Quit;
	}

	/// <summary>
	/// The wave effect is placed at weaponPos and follows the player chassis.
	/// </summary>
	private void SpecialWeaponFired(Vector3 weaponPos)
	{
		GameObject weapon = InstantiateSpecialWeapon("energyWave", weaponPos);
		OTR_SpecialWeaponWave wave = weapon.AddComponent<OTR_SpecialWeaponWave>();
		wave.ObjToFollow = playerRef;
	}

	/// <summary>
	/// Without an OTR_WeaponsGraphicsSelection component on the GameManagers object, a placeholder
	/// is returned instead. Either way the caller receives an object it can add components to.
	/// </summary>
	private GameObject InstantiateSpecialWeapon(string weaponkey, Vector3 weaponPos)
	{
		OTR_WeaponsGraphicsSelection graphicsSelection = GameObject.FindGameObjectWithTag("GameManagers").GetComponent<OTR_WeaponsGraphicsSelection>();
		if (null == graphicsSelection)
		{
			UnityEngine.Debug.Log("*************** null == weaponSelection");
			return InstantiateSpecialWeaponPlaceHolder(weaponPos);
		}
		GameObject sweapobj = Object.Instantiate(graphicsSelection.GetGameObjectById(weaponkey)) as GameObject;
		sweapobj.transform.position = weaponPos;
		Vector3 localScale = new Vector3(OTR_SpecialWeaponWave.START_SCALE, OTR_SpecialWeaponWave.START_SCALE, OTR_SpecialWeaponWave.START_SCALE);
		sweapobj.transform.localScale = localScale;
		return sweapobj;
	}

	/// <summary>
	/// A cyan cylinder at half opacity, flattened to 0.05 in height.
	/// </summary>
	private GameObject InstantiateSpecialWeaponPlaceHolder(Vector3 weaponPos)
	{
		GameObject placeHolder = GameObject.CreatePrimitive(PrimitiveType.Cylinder);
		placeHolder.transform.position = weaponPos;
		Vector3 localScale = placeHolder.transform.localScale;
		localScale.y = 0.05f;
		placeHolder.transform.localScale = localScale;
		Shader shader = Shader.Find("Transparent/Diffuse");
		placeHolder.renderer.material.shader = shader;
		Color color = Color.cyan;
		color.a = 0.5f;
		placeHolder.renderer.material.color = color;
		return placeHolder;
	}

	/// <summary>
	/// Setting startGameplayTime starts the countdown in Update. The engine torque factor goes from
	/// the 0.35 set at level start up to 0.65.
	/// </summary>
	private void StartGameplay()
	{
		startGameplayTime = TimeManager.Instance.MasterSource.TotalTime;
		interfaces.SendMessage("HideShowIngame", true);
		LevelRoot.Instance.BroadcastMessage("OnStartGameplay", SendMessageOptions.DontRequireReceiver);
		playerRef.GetComponent<VehiclePhysics>().EngineTorqueCoeff = 0.65f;
	}

	/// <summary>
	/// A level name not listed leaves gameplayTime unchanged. If it is 0 or less, the first
	/// countdown frame triggers a timeout.
	/// </summary>
	private void InitializeSession()
	{
		switch (Application.loadedLevelName)
		{
		case "level_test":
			gameplayTime = 1200f;
			break;
		case "level_1":
			gameplayTime = 180f;
			break;
		case "level_2":
			gameplayTime = 180f;
			break;
		case "level_3":
			gameplayTime = 180f;
			break;
		case "level_4":
			gameplayTime = 120f;
			break;
		case "level_5":
			gameplayTime = 120f;
			break;
		case "level_6":
			gameplayTime = 120f;
			break;
		case "level_7":
			gameplayTime = 120f;
			break;
		case "level_8":
			gameplayTime = 120f;
			break;
		case "level_9":
			gameplayTime = 120f;
			break;
		case "level_10":
			gameplayTime = 120f;
			break;
		}
		hurryUpPlayed = false;
		LevelRoot.Instance.BroadcastMessage("OnInitSession");
	}

	/// <summary>
	/// Moving to Show lets Update continue past the WaitStart check. gameCamera is taken only here,
	/// and OnReset and the intro code use it.
	/// </summary>
	private void NewSession()
	{
		InitializeSession();
		gameCamera = GameCamera.Instance;
		UnityEngine.Debug.Log("OTR_GameManager NewSession " + gameCamera);
		gameCamera.State = (int)GameCamera.States.FollowVehicle;
		gameState = GameStates.Show;
	}

	/// <summary>
	/// Returning to WaitStart stops all of Update's work after the first-frame step.
	/// </summary>
	private void OnReset()
	{
		gameState = GameStates.WaitStart;
		hurryUpPlayed = false;
		SoundsManager.Instance.SendMessage("StopMusicSource");
		gameCamera.State = (int)GameCamera.States.FollowVehicle;
		startGameplayTime = -1f;
	}

	private void Freeze()
	{
		gameState = GameStates.WaitStart;
	}

	/// <summary>
	/// Resets the game-over state and then, only when LevelRoot exists, builds the level in order:
	/// root, track, traffic, then the player and finish lookups.
	/// </summary>
	private void OnLevelStarted_Managers(OTR_Interface.StartLevelMessage message)
	{
		gameState = GameStates.WaitStart;
		gameOverType = GameOverTypes.None;
		isInInitialSequence = false;
		startGameplayTime = -1f;
		if (LevelRoot.Instance != null)
		{
			UnityEngine.Debug.Log("GAME MAnAGER ONLEVEL STARTED" + message.goToStartPage + "interfaces");
			LevelRoot.Instance.Initialize();
			RacingManager.Instance.track.Build();
			TrafficManager.Instance.InitTrafficBranches();
			playerRef = GameObject.FindGameObjectWithTag("Player").transform.Find("veh_chassis_rb").gameObject;
			startTrackPos = playerRef.GetComponent<VehicleTrackData>().TrackPosition;
			// The finish marker receives OnPostInit before its TrackPosition is read. trackLenght
			// is the distance that GetPlayerTrackPerc divides by.
			VehicleTrackData finish = GameObject.Find("Finish").GetComponent<VehicleTrackData>();
			finish.SendMessage("OnPostInit");
			endTrackPos = finish.TrackPosition;
			trackLenght = endTrackPos - startTrackPos;
			UnityEngine.Debug.Log("************** startTrackPos " + startTrackPos + " endTrackPos " + endTrackPos + " trackLenght " + trackLenght);
			LevelRoot.Instance.gameObject.BroadcastMessage("OnLevelStarted");
			GameObject.FindGameObjectWithTag("SpecificGameManagers").gameObject.SendMessage("OnLevelSetupped");
			soundsManager = GameObject.Find("OTR_SoundsManager").GetComponent<OTR_SoundsManager>();
			playerRef.GetComponent<VehiclePhysics>().DynamicStart = 25f;
			playerRef.GetComponent<VehiclePhysics>().EngineTorqueCoeff = 0.35f;
		}
	}

	private void OnLevelStarted()
	{
		// The intro timings in InitialSequenceUpdate count from this time.
		levelStartTime = TimeManager.Instance.MasterSource.TotalTime;
	}

	private bool PlayerPassedFinishLine()
	{
		return GetPlayerTrackPerc() >= 1f;
	}

	/// <summary>
	/// Fraction of the track covered. With start 100, finish 1100 and position 600, the result is
	/// 0.5; 1 or more counts as finished.
	/// </summary>
	public float GetPlayerTrackPerc()
	{
		float trackPosition = playerRef.GetComponent<VehicleTrackData>().TrackPosition;
		return (trackPosition - startTrackPos) / trackLenght;
	}

	private void Awake()
	{
		interfaces = GameObject.FindGameObjectWithTag("Interface").GetComponent<OTR_Interface>();
	}

	protected bool isInInitialSequence;

	protected bool initialSequenceIsShowingTutorial;

	/// <summary>
	/// Public flag; while false, Update returns at once.
	/// </summary>
	public bool canProcede;

	private void Start()
	{
		if (NorronorAPIManager.IsOnNorronor())
		{
			canProcede = false;
		}
		else
		{
			canProcede = true;
		}
	}

	/// <summary>
	/// Each frame runs in this order: the countdown or intro, the finish check, conversion of the
	/// game-over type into an end state, then the end timer.
	/// </summary>
	private void Update()
	{
		if (!canProcede)
		{
			return;
		}
		float totalTime = TimeManager.Instance.MasterSource.TotalTime;
		if (firstFrame)
		{
			GameObject.FindGameObjectWithTag("Interface").SendMessage("StartInterface");
			firstFrame = false;
		}
		if (gameState == GameStates.WaitStart)
		{
			return;
		}
		if (gameOverType == GameOverTypes.None)
		{
			// Before gameplay starts, the first frame starts the intro and later frames advance
			// it.
			if (startGameplayTime > 0f)
			{
				gameplayTime -= TimeManager.Instance.MasterSource.DeltaTime;
				if (gameplayTime <= 0f)
				{
					UnityEngine.Debug.Log("TIME OUT!!");
					interfaces.CreateFlyier(new OTR_Interface.FlyiersOptions(OTR_Interface.FlyiersOptions.FlyierType.BadEnd, "{time_s_up}", 341, 115));
					gameOverType = GameOverTypes.Timeout;
				}
				// The warning plays once, at 16 s remaining; hurryUpPlayed is cleared by
				// InitializeSession and OnReset.
				if (gameplayTime <= 16f && !hurryUpPlayed)
				{
					UnityEngine.Debug.Log("HURRY UP!");
					soundsManager.SendMessage("PlayGeneralGameSound", OTR_SoundsManager.GeneralGameSounds.HurryUp);
					interfaces.CreateFlyier(new OTR_Interface.FlyiersOptions(OTR_Interface.FlyiersOptions.FlyierType.HurryUp, "{ingame_hurryup}", 341, 115));
					hurryUpPlayed = true;
				}
			}
			else if (!isInInitialSequence)
			{
				InitialSequenceStart();
			}
			else
			{
				InitialSequenceUpdate(totalTime);
			}
		}
		// The finish check runs in every non-waiting state while no cause is set, including during
		// the intro.
		if (gameOverType == GameOverTypes.None && PlayerPassedFinishLine())
		{
			gameOverType = GameOverTypes.Finished;
			fadeOutTime = GOOD_END_FADE_OUT_TIME;
			if (levelId == 9)
			{
				interfaces.SendMessage("CreateFlyier", new OTR_Interface.FlyiersOptions(OTR_Interface.FlyiersOptions.FlyierType.GoodEnd, "{you_win_final}", 341, 115));
			}
			else
			{
				interfaces.SendMessage("CreateFlyier", new OTR_Interface.FlyiersOptions(OTR_Interface.FlyiersOptions.FlyierType.GoodEnd, "{you_win}", 341, 115));
			}
		}
		// Runs once per game over: after gameState becomes EndGood or EndBad, this block is
		// skipped.
		if (gameState != GameStates.EndBad && gameState != GameStates.EndGood)
		{
			if (gameOverType == GameOverTypes.Timeout)
			{
				gameState = GameStates.EndBad;
				soundsManager.SendMessage("PlayNegJingle");
				fadeOutTime = BAD_END_FADE_OUT_TIME;
			}
			else if (gameOverType == GameOverTypes.Damaged)
			{
				gameState = GameStates.EndBad;
				soundsManager.SendMessage("PlayNegJingle");
				fadeOutTime = BAD_END_FADE_OUT_TIME;
			}
			else if (gameOverType == GameOverTypes.Finished)
			{
				gameState = GameStates.EndGood;
				soundsManager.SendMessage("PlayPosJingle");
				fadeOutTime = GOOD_END_FADE_OUT_TIME;
			}
			// Starting levelEndTimer at 0 starts the end sequence. The player is switched to AI
			// control with its weapon off.
			if (gameState == GameStates.EndBad || gameState == GameStates.EndGood)
			{
				levelEndTimer = 0f;
				LevelRoot.Instance.gameObject.BroadcastMessage("OnLevelEnd");
				playerRef.SendMessage("SetAIEnabled", true);
				playerRef.SendMessage("DisableWeapon");
				playerRef.SendMessage("LockWeaponReload");
				soundsManager.SendMessage("StopAllSources");
				soundsManager.SendMessage("StopAmbientSounds");
				// An explosion sound is played from the player chassis, with linear falloff up to
				// 500 units.
				if (gameOverType == GameOverTypes.Damaged)
				{
					AudioSource audioSource = playerRef.AddComponent<AudioSource>();
					audioSource.clip = soundsManager.GetRandomExplosion();
					audioSource.minDistance = 0f;
					audioSource.maxDistance = 500f;
					audioSource.rolloffMode = AudioRolloffMode.Linear;
					SoundsManager.Instance.PlaySource(audioSource);
				}
			}
		}
		if (levelEndTimer != -1f)
		{
			float prevLevelEndTimer = levelEndTimer;
			levelEndTimer += TimeManager.Instance.MasterSource.DeltaTime;
			// Each test fires once, in the frame where the timer crosses the threshold. For a good
			// end the fade starts at 4.5 s and the broadcast happens at 5 s; for a bad end the
			// fade starts at 4.9 s.
			if (prevLevelEndTimer <= ENDING_TIME - fadeOutTime && levelEndTimer >= ENDING_TIME - fadeOutTime)
			{
				interfaces.StartFadeOut(fadeOutTime);
			}
			else if (prevLevelEndTimer <= ENDING_TIME && levelEndTimer >= ENDING_TIME)
			{
				levelEndTimer = -1f;
				if (levelId == 9 && gameState == GameStates.EndGood)
				{
					LevelRoot.Instance.BroadcastMessage("StartFinalScene");
				}
				else
				{
					LevelRoot.Instance.BroadcastMessage("GoToOffgame");
				}
			}
		}
	}

	/// <summary>
	/// Puts the player at a fixed pose with zero spin under AI, and hides the in-game UI and any
	/// BonusContainer.
	/// </summary>
	private void StartFinalScene()
	{
		UnityEngine.Debug.Log("StartFinalScene - OTR_GameManager");
		gameCamera.State = (int)GameCamera.States.InitialSequenceCam;
		playerRef.SendMessage("SetAIEnabled", true);
		playerRef.SendMessage("DisableWeapon");
		interfaces.SendMessage("HideShowIngame", false);
		playerRef.rigidbody.transform.position = new Vector3(0f, 0f, 45f);
		playerRef.rigidbody.transform.rotation = Quaternion.identity;
		playerRef.rigidbody.angularVelocity = Vector3.zero;
		playerRef.GetComponent<VehiclePhysics>().DynamicStart = 100f;
		playerRef.GetComponent<VehiclePhysics>().EngineTorqueCoeff = 0.275f;
		GameObject bonusContainer = GameObject.FindGameObjectWithTag("BonusContainer");
		if (bonusContainer != null)
		{
			bonusContainer.SetActiveRecursively(false);
		}
	}

	/// <summary>
	/// Switches the camera to the intro view and hands the player to AI with the weapon off until
	/// InitialSequenceEnd.
	/// </summary>
	private void InitialSequenceStart()
	{
		UnityEngine.Debug.Log("InitialSequenceStart");
		gameCamera.State = (int)GameCamera.States.InitialSequenceCam;
		isInInitialSequence = true;
		playerRef.SendMessage("SetAIEnabled", true);
		playerRef.SendMessage("DisableWeapon");
		interfaces.SendMessage("HideShowIngame", false);
		ShowTutorialPopupIfNeverSeen();
	}

	/// <summary>
	/// Records that the tutorial popup is shown, so that HideTutorialPopupIfVisible can remove it
	/// and mark it as seen.
	/// </summary>
	private void ShowTutorialPopupIfNeverSeen()
	{
		if (!interfaces.PlayerData.TutorialHasBeenShown)
		{
			UnityEngine.Debug.Log("FACCIO VEDERE POPUP TUTORIAL");
			interfaces.ShowPopup("tutorial");
			interfaces.StopIntroMask();
			initialSequenceIsShowingTutorial = true;
		}
	}

	private void InitialSequenceUpdate(float now)
	{
		if (!isInInitialSequence)
		{
			return;
		}
		// At 14 s after the level starts, the camera goes to FollowVehicle and Ready is shown. The State
		// check makes this happen once.
		if (now - levelStartTime >= 14.0 && gameCamera.State != (int)GameCamera.States.FollowVehicle)
		{
			gameCamera.State = (int)GameCamera.States.FollowVehicle;
			interfaces.SendMessage("HideIntroMask");
			interfaces.SendMessage("CreateFlyier", new OTR_Interface.FlyiersOptions(OTR_Interface.FlyiersOptions.FlyierType.ReadyGo, "{ingame_ready}", 341, 115));
			soundsManager.SendMessage("PlayGeneralGameSound", OTR_SoundsManager.GeneralGameSounds.Ready);
		}
		// From 15 s the intro ends in the same frame: the sequence flag is cleared, and gameplay
		// starts so that startGameplayTime is above zero. After that Update counts down instead of
		// calling this method again.
		if (now - levelStartTime >= 15.0)
		{
			interfaces.SendMessage("CreateFlyier", new OTR_Interface.FlyiersOptions(OTR_Interface.FlyiersOptions.FlyierType.ReadyGo, "{ingame_go}", 341, 115));
			soundsManager.SendMessage("PlayGeneralGameSound", OTR_SoundsManager.GeneralGameSounds.Go);
			InitialSequenceEnd();
			StartGameplay();
			gameState = GameStates.Race;
		}
	}

	/// <summary>
	/// Gives control back to the player and removes the tutorial popup if this intro showed it.
	/// </summary>
	private void InitialSequenceEnd()
	{
		isInInitialSequence = false;
		playerRef.SendMessage("SetAIEnabled", false);
		playerRef.SendMessage("EnableWeapon");
		playerRef.SendMessage("UnlockWeaponReload");
		HideTutorialPopupIfVisible();
	}

	private void HideTutorialPopupIfVisible()
	{
		if (initialSequenceIsShowingTutorial)
		{
			interfaces.RemovePopup();
			interfaces.PlayerData.TutorialHasBeenShown = true;
		}
		initialSequenceIsShowingTutorial = false;
	}
}
