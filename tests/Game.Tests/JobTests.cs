/*
 * Plays the game end to end, one job per test: front end, briefing and intro, driving, finish and
 * failure, popups, language, highscores, bonuses, weapons, traffic, police, helicopter, trap,
 * damage, cameras, sound, the last level and effects. The tests steer through World and GameHost
 * and judge by World.Screen's text, World.Log, the sounds playing and component state. Many tests
 * hand World.TrySeeds a lambda whose bool result says whether the run met the goal named in the
 * text beside it. World.Drive is given a condition and a time limit, and the asserts after
 * TrySeeds read values the lambdas captured.
 */
using UnityEngine;
using Xunit;

/// <summary>One test a job of the game, through the program as the host joins it.</summary>
public class JobTests
{
	[Fact]
	public void StartPageAndFrontEnd()
	{
		World.Start();
		World.Run(1f);
		Assert.Equal("StartPage", World.Page);
		Assert.Equal("empty_scene", Application.loadedLevelName);
		string screen = World.Screen;
		Assert.Contains("btPlaySP", screen);
		Assert.Contains("tfLabel: \"Play\"", screen);
		Assert.DoesNotContain("btContinueSP", screen);
		Assert.NotNull(GameObject.Find("FrontEnd"));
		// The help page opens over the start page and closes with Back.
		Assert.DoesNotContain("Arrow keys", screen);
		World.Click("btHelp");
		Assert.Contains("tfHelp1: \"Arrow keys", World.Screen);
		World.Click("btBack");
		Assert.DoesNotContain("Arrow keys", World.Screen);
		Assert.Contains("btPlaySP", World.Screen);
		World.NoErrors();
	}

	[Fact]
	public void NewGameBriefingLoadingIntro()
	{
		World.Start();
		World.Run(0.5f);
		World.Click("btPlaySP");
		World.Run(1f);
		Assert.Contains("mcBriefPageClass", World.Screen);
		Assert.Contains("The money is in the trunk", World.Screen);
		World.Key("Space");
		// World.Logged is the assert's failure message, so a timeout prints the log.
		Assert.True(World.RunUntil(() => World.Page == "IngamePage", 5f), World.Logged);
		Assert.Equal("level_1", Application.loadedLevelName);
		World.Run(0.5f);
		Assert.Contains("Reach the finish", World.Screen);
		Assert.Contains("Level 1: Leave the city", World.Screen);
		// The first level opens paused on the tutorial text in the Show state; after 5 s the pause
		// lifts and the text is gone.
		Assert.True(TimeManager.Instance.MasterSource.IsPaused);
		Assert.Equal(OTR_GameManager.GameStates.Show, World.Game.GameState);
		World.Run(5f);
		Assert.False(TimeManager.Instance.MasterSource.IsPaused);
		Assert.DoesNotContain("Reach the finish", World.Screen);
		// The countdown reaches Ready and then, within 3 s, Race with Go shown, by which time the
		// tutorial is marked as shown.
		Assert.True(World.RunUntil(() => World.Screen.Contains("\"Ready...\""), 20f), World.Screen);
		Assert.True(World.RunUntil(() => World.Game.GameState == OTR_GameManager.GameStates.Race, 3f));
		Assert.Contains("\"Go!\"", World.Screen);
		Assert.True(GameHost.Interface.PlayerData.TutorialHasBeenShown);
		World.NoErrors();
	}

	[Fact]
	public void DrivingAiHandOverAndHud()
	{
		World.Start();
		World.Run(0.5f);
		World.Click("btPlaySP");
		World.Run(1f);
		World.Key("Space");
		// Waits for the Show state, then runs 6 s into the intro.
		World.RunUntil(() => World.Game != null && World.Game.GameState == OTR_GameManager.GameStates.Show, 5f);
		World.Run(6f);
		PlayerKeyboardInputs keys = World.Player<PlayerKeyboardInputs>();
		VehiclePhysics car = World.Player<VehiclePhysics>();
		// During the intro the keyboard inputs are off yet the car is already above 20, so it is
		// driven without them; Race turns the keys back on.
		Assert.False(keys.enabled);
		Assert.True(car.Speed > 20f, "the AI drives the intro: " + GameHost.State());
		Assert.True(World.RunUntil(() => World.Game.GameState == OTR_GameManager.GameStates.Race, 15f));
		Assert.True(keys.enabled);
		// Full throttle for 4 s must pass 60, with the timer reading 02:5x and the progress bar
		// past 1/100.
		GameHost.SetAxis("Vertical", 1f);
		World.Run(4f);
		float speed = car.Speed;
		Assert.True(speed > 60f, GameHost.State());
		string screen = World.Screen;
		Assert.Contains("tfTime: \"02:5", screen);
		Assert.DoesNotContain("mcProgressBar 1/100", screen);
		VehicleTrackData track = World.Player<VehicleTrackData>();
		// Trasversal is sampled before steering, and holding right for 0.5 s must raise it.
		float across = track.Trasversal;
		GameHost.SetAxis("Horizontal", 1f);
		World.Run(0.5f);
		Assert.True(track.Trasversal > across, "steering right moves the car right");
		GameHost.SetAxis("Vertical", -1f);
		GameHost.SetAxis("Horizontal", 0f);
		World.Run(3f);
		// A reverse axis held for 3 s must shed more than 30 from the speed reached under
		// throttle.
		Assert.True(car.Speed < speed - 30f, "braking: " + GameHost.State());
		// Light throttle with full left steer must bring up the wrong-way flyer within 10 s.
		GameHost.SetAxis("Vertical", 0.4f);
		GameHost.SetAxis("Horizontal", -1f);
		Assert.True(World.RunUntil(() => World.Screen.Contains("Wrong way!"), 10f), GameHost.State());
		World.NoErrors();
	}

	[Fact]
	public void FinishRewardNextLevelAndContinue()
	{
		World.PlayUntil(OTR_GameManager.GameOverTypes.Finished);
		string prefs = World.Prefs;
		OTR_GameManager game = World.Game;
		Assert.Contains("You made it!", World.Screen);
		// GameplayTime and Score are read at the finish, before the reward page replaces the
		// level.
		float timeLeft = game.GameplayTime;
		int score = game.Score;
		Assert.True(World.RunUntil(() => World.Page == "RewardPage", 7f), World.Logged);
		Assert.Equal("empty_scene", Application.loadedLevelName);
		World.Run(0.1f);
		// The energy left as the reward page shows it (the AI drives on for 5 s after the finish).
		int energy = int.Parse(System.Text.RegularExpressions.Regex.Match(World.Screen, "tfEnergy: \"(\\d+)%\"").Groups[1].Value);
		// The expected total adds the race score, whole seconds left times 10 and energy percent
		// times 10; the cast applies before the multiply. For a score of 500 with 42.7 s left and
		// 60% energy: 500 + 42*10 + 60*10 = 1520.
		int total = score + (int)timeLeft * 10 + energy * 10;
		// The total can take up to 15 s to reach its final formatted figure on the page.
		Assert.True(World.RunUntil(() => World.Screen.Contains("tfTotalScore: \"" + StringUtils.FormatGroupSeparator(total, ",") + "\""), 15f), World.Screen);
		Assert.NotEmpty(World.Playing("reward_total_end"));
		Assert.NotEmpty(World.Playing("interface_music"));
		Assert.Contains("Level 1 completed", World.Screen);
		Assert.Contains("tfTimeSavedScore: \"" + StringUtils.FormatGroupSeparator((int)timeLeft * 10, ",") + "\"", World.Screen);
		// After level 1, cl is 1 and ts holds the total just shown.
		Assert.Equal(1, PlayerPrefs.GetInt("cl", 0));
		Assert.Equal(total, PlayerPrefs.GetInt("ts", 0));
		World.Key("Space");
		Assert.True(World.RunUntil(() => World.Page == "IngamePage", 5f));
		Assert.Equal("level_2", Application.loadedLevelName);
		// LevelId counts from zero, so level_2 has 1. The score carries over, and unlike level 1
		// this level starts unpaused and without the tutorial text.
		Assert.Equal(1, World.Game.LevelId);
		Assert.Equal(total, World.Game.Score);
		World.Run(1f);
		Assert.Contains("Level 2: The highway", World.Screen);
		Assert.DoesNotContain("Reach the finish", World.Screen);
		Assert.False(TimeManager.Instance.MasterSource.IsPaused);

		// Starting again with the same prefs folder brings back Continue, which resumes level_2
		// with the saved score.
		World.Start(prefs: prefs);
		World.Run(1f);
		Assert.Contains("btContinueSP", World.Screen);
		World.Click("btContinueSP");
		Assert.True(World.RunUntil(() => World.Page == "IngamePage", 5f));
		Assert.Equal("level_2", Application.loadedLevelName);
		Assert.Equal(total, World.Game.Score);
		World.NoErrors();
	}

	[Fact]
	public void TimeOutNegativeRewardTryAgain()
	{
		World.PlayUntil(OTR_GameManager.GameOverTypes.Timeout, 0f, 0f);
		Assert.Contains("Time's up!", World.Screen);
		Assert.Contains("HURRY UP!", World.Logged);
		// A timeout leads to the negative reward page within 7 s, and help opens and closes over
		// it.
		Assert.True(World.RunUntil(() => World.Page == "NegRewardPage", 7f), World.Logged);
		World.Run(0.1f);
		string screen = World.Screen;
		Assert.Contains("tfLevelLabel: \"Time's up!\"", screen);
		Assert.Contains("btTryAgain", screen);
		World.Click("btHelp");
		Assert.Contains("tfHelp1: \"Arrow keys", World.Screen);
		World.Click("btBack");
		Assert.DoesNotContain("Arrow keys", World.Screen);
		// Try again reloads level_1 with a score of 0, back in the Show state.
		World.Click("btTryAgain");
		Assert.True(World.RunUntil(() => World.Page == "IngamePage", 5f));
		Assert.Equal("level_1", Application.loadedLevelName);
		Assert.Equal(0, World.Game.Score);
		Assert.Equal(OTR_GameManager.GameStates.Show, World.Game.GameState);
		World.NoErrors();
	}

	[Fact]
	public void CarDestroyedNegativeRewardMenu()
	{
		World.PlayUntil(OTR_GameManager.GameOverTypes.Damaged, 0.5f);
		Assert.Equal(0f, World.Player<Health>().Energy);
		Assert.Contains("Car destroyed!", World.Screen);
		Assert.Equal(OTR_GameManager.GameStates.EndBad, World.Game.GameState);
		// Destruction sets EndBad and takes the keys from the player at once.
		Assert.False(World.Player<PlayerKeyboardInputs>().enabled);
		Assert.True(World.RunUntil(() => World.Page == "NegRewardPage", 7f), World.Logged);
		World.Run(0.1f);
		Assert.Contains("tfLevelLabel: \"Car destroyed!\"", World.Screen);
		// Menu returns to the start page at once, and since no level is completed there is no
		// Continue.
		World.Click("btMenu");
		Assert.Equal("StartPage", World.Page);
		Assert.Contains("btPlaySP", World.Screen);
		Assert.DoesNotContain("btContinueSP", World.Screen);
		World.NoErrors();
	}

	[Fact]
	public void PauseHelpQuitPopupsAndSound()
	{
		World.Start();
		World.NewGameToRace();
		TimeSource clock = TimeManager.Instance.MasterSource;
		World.Key("P");
		Assert.True(clock.IsPaused);
		Assert.Contains("tfPopup: \"Paused\"", World.Screen);
		// A short run lets the pause settle before the timer and the car position are sampled; 2 s
		// later neither may have changed, allowing 0.1 for position.
		World.Run(0.04f);
		float timeLeft = World.Game.GameplayTime;
		Vector3 carAt = World.Car.transform.position;
		World.Run(2f);
		Assert.Equal(timeLeft, World.Game.GameplayTime);
		Assert.True(Vector3.Distance(carAt, World.Car.transform.position) < 0.1f, "the car stops while paused");
		// The trailing space keeps btPlay from also matching btPlayPopup.
		Assert.Contains("btPlay ", World.Screen);
		World.Key("P");
		World.Run(0.1f);
		Assert.False(clock.IsPaused);
		Assert.DoesNotContain("Paused", World.Screen);
		// After 0.1 s unpaused, the car must be more than 1 away from where it stood while paused.
		Assert.True(Vector3.Distance(carAt, World.Car.transform.position) > 1f, "the car drives on");
		World.Click("btPause");
		Assert.True(clock.IsPaused);
		World.Click("btPlayPopup");
		World.Run(0.1f);
		Assert.False(clock.IsPaused);
		World.Click("btHelp");
		Assert.True(clock.IsPaused);
		Assert.Contains("Fill the energy bar", World.Screen);
		// btNo closes only the quit popup: help stays open and the clock stays paused.
		World.Click("btQuit");
		Assert.Contains("tfPopup: \"Quit the game?\"", World.Screen);
		World.Click("btNo");
		Assert.Contains("Fill the energy bar", World.Screen);
		Assert.True(clock.IsPaused);
		World.Click("btPlay");
		World.Run(0.1f);
		Assert.False(clock.IsPaused);
		// Clicking btSoundOn turns both sounds and music off, and btSoundOff turns sounds back on.
		World.Click("btSoundOn");
		Assert.False(SoundsManager.Instance.SoundsActive);
		Assert.False(SoundsManager.Instance.MusicActive);
		World.Click("btSoundOff");
		Assert.True(SoundsManager.Instance.SoundsActive);
		World.Click("btQuit");
		World.Click("btYes");
		// Confirming quit unpauses the clock and records GameOverTypes.Quit before the start page
		// loads.
		Assert.False(clock.IsPaused);
		Assert.Equal(OTR_GameManager.GameOverTypes.Quit, World.Game.GameOverType);
		Assert.True(World.RunUntil(() => World.Page == "StartPage", 3f), World.Logged);
		Assert.Equal("empty_scene", Application.loadedLevelName);
		World.NoErrors();
	}

	[Fact]
	public void LanguageFlags()
	{
		World.Start("it");
		World.Run(1f);
		string screen = World.Screen;
		Assert.Contains("mcLanguageSelectorModule", screen);
		Assert.Contains("tfLabel: \"Gioca\"", screen);
		// With Italian as the start language the flag shows frame 1, English. A click swaps both
		// the language and the flag, and the log shows which way the swap went.
		Assert.Contains("mcLangFlags 1/13 [en]", screen);
		Assert.Contains("ontherungetaway_non_en", World.Logged);
		World.Click("mcLangFlags");
		Assert.Equal("en", Localizations.Instance.currentLanguage);
		Assert.Contains("tfLabel: \"Play\"", World.Screen);
		Assert.Contains("mcLangFlags 2/13 [it]", World.Screen);
		Assert.Contains("ontherungetaway_click_en_flag", World.Logged);
		World.Click("mcLangFlags");
		Assert.Equal("it", Localizations.Instance.currentLanguage);
		Assert.Contains("tfLabel: \"Gioca\"", World.Screen);
		Assert.Contains("ontherungetaway_return_to_original_language", World.Logged);

		World.Start("en");
		World.Run(1f);
		// An English start hides the selector altogether.
		Assert.DoesNotContain("mcLanguageSelectorModule", World.Screen);
		Assert.Contains("ontherungetaway_en_version_only", World.Logged);
		World.NoErrors();
	}

	[Fact]
	public void HighscoresAndPortalLinks()
	{
		World.Start();
		World.Run(1f);
		World.Click("btHighScore");
		Assert.Contains("Highscores (0):", World.Logged);
		// The two portal clicks on the start page must log two window.open calls between them.
		World.Click("mcNorronor");
		World.Click("btMoreGames");
		Assert.Equal(2, World.Log.FindAll(l => l.StartsWith("ExternalEval: window.open('http://www.publisher.example'")).Count);
		World.Click("btPlaySP");
		World.Run(1f);
		World.Key("Space");
		Assert.True(World.RunUntil(() => World.Game.GameState == OTR_GameManager.GameStates.Race, 30f));
		World.Click("mcNorronorLogo");
		// During a race the logo click opens nothing, so the count stays at 2; on the negative
		// reward page it adds a third.
		Assert.Equal(2, World.Log.FindAll(l => l.StartsWith("ExternalEval: window.open")).Count);
		// 1234 points followed by 500 damage end the race by destruction. The score is saved as a
		// highscore and is listed first after Menu.
		World.Game.AddScore(1234);
		World.Player<Health>().ApplyDamage(500f);
		Assert.True(World.RunUntil(() => World.Page == "NegRewardPage", 7f), World.Logged);
		World.Run(0.1f);
		Assert.Contains("Highscore saved: 1234", World.Logged);
		Assert.Contains("tfTotalScore: \"1,234\"", World.Screen);
		World.Click("mcNorronorLogo");
		Assert.Equal(3, World.Log.FindAll(l => l.StartsWith("ExternalEval: window.open")).Count);
		World.Click("btMenu");
		World.Click("btHighScore");
		Assert.Contains("Highscores (1):", World.Logged);
		Assert.Contains("  1. 1234", World.Log);
		World.NoErrors();
	}

	[Fact]
	public void Bonuses()
	{
		int scoreGain = 0;
		float energyGain = 0f, weaponBefore = 0f;
		bool flyer = false, ready = false;
		World.TrySeeds(delegate
		{
			Health health = World.Player<Health>();
			OTR_SpecialWeaponTrigger weapon = World.Player<OTR_SpecialWeaponTrigger>();
			Transform bonuses = GameObject.FindGameObjectWithTag("BonusContainer").transform;
			GameObject money = bonuses.Find("Bonus_MONEY").gameObject, energy = bonuses.Find("Bonus_ENERGY").gameObject, special = bonuses.Find("Bonus_SPECIALWEAPON").gameObject;
			// 70 damage first leaves 30 energy, which gives the energy bonus's 50 room without
			// reaching 100.
			health.ApplyDamage(70f);
			int score = World.Game.Score;
			float lastEnergy = health.Energy;
			bool moneyWas = true, energyWas = true;
			World.Drive(delegate
			{
				// A bonus counts as collected on the step its object goes from active to inactive.
				// Score and energy are compared with the previous step, so the gain belongs to
				// that step alone.
				if (moneyWas && !money.active)
				{
					scoreGain = World.Game.Score - score;
					flyer = World.Screen.Contains("\"+100\"") && World.Playing("bonus_money").Length > 0;
				}
				if (energyWas && !energy.active)
					energyGain = World.Playing("bonus_energy").Length > 0 ? health.Energy - lastEnergy : -1f;
				moneyWas = money.active;
				energyWas = energy.active;
				score = World.Game.Score;
				lastEnergy = health.Energy;
				// weaponBefore keeps the charge up to the pickup; ready needs a full charge and
				// the flyer afterwards.
				if (special.active)
					weaponBefore = weapon.GetRechargePercentage();
				else
					ready |= weapon.GetRechargePercentage() == 1f && World.Screen.Contains("Special weapon ready!");
				// Stops when the race ends, or once the special bonus is taken and the car is past
				// 1100 on the track.
				return World.Game.GameState != OTR_GameManager.GameStates.Race || !special.active && World.TrackPos > 1100f;
			}, 30f);
			// A charge under 0.9 just before the pickup shows that the bonus, not the recharge,
			// filled the weapon.
			return !money.active && !energy.active && !special.active && weaponBefore < 0.9f;
		}, "collected the bonuses");
		Assert.Equal(100, scoreGain);
		Assert.True(flyer);
		Assert.Equal(50f, energyGain, 1);
		Assert.True(ready);
		World.NoErrors();
	}

	[Fact]
	public void SpecialWeapon()
	{
		bool readyFlyer = false;
		int score = 0, deaths = 0;
		World.TrySeeds(delegate
		{
			OTR_SpecialWeaponTrigger weapon = World.Player<OTR_SpecialWeaponTrigger>();
			// X is pressed while the charge is under half, and the charge must still go on to
			// reach 1.
			Assert.True(weapon.GetRechargePercentage() < 0.5f);
			World.Key("X");
			if (!World.Drive(() => weapon.GetRechargePercentage() >= 1f, 25f))
				return false;
			World.Run(0.1f);
			readyFlyer = World.Screen.Contains("Special weapon ready!") && World.Screen.Contains("\"Press X!\"");
			float d = 0f;
			// Then drives until a police car is within 25; deaths and score are sampled just
			// before the second X.
			if (!World.Drive(() => World.Nearest<PoliceAI>(out d) != null && d < 25f, 15f))
				return false;
			score = World.Game.Score;
			deaths = World.Log.FindAll(l => l == "Die").Count;
			World.Key("X");
			return true;
		}, "met a police car with the weapon charged");
		Assert.True(readyFlyer);
		// Firing empties the charge and leaves the wave, which is gone 1.6 s later. At least one
		// more Die line and at least 200 more points must follow.
		Assert.Equal(0f, World.Player<OTR_SpecialWeaponTrigger>().GetRechargePercentage(), 2);
		Assert.NotNull(GameObject.Find("energyWave(Clone)"));
		World.Run(1.6f);
		Assert.Null(GameObject.Find("energyWave(Clone)"));
		Assert.True(World.Log.FindAll(l => l == "Die").Count > deaths, World.Logged);
		Assert.True(World.Game.Score >= score + 200, GameHost.State());
		World.NoErrors();
	}

	[Fact]
	public void TrafficSpawnLanesRecyclingTrucksAtRamps()
	{
		int spawns = 0, recycled = 0;
		float truckBlown = -1f;
		World.TrySeeds(delegate
		{
			System.Collections.Generic.Dictionary<TrafficCar, float> spawnTimes = new System.Collections.Generic.Dictionary<TrafficCar, float>();
			spawns = recycled = 0;
			World.Drive(delegate
			{
				foreach (TrafficCar car in World.Active<TrafficCar>())
				{
					if (car.GetComponent<TrafficTruck>() != null && car.GetComponent<Health>().Energy <= 0f && truckBlown < 0f)
						truckBlown = car.TrackPosition;
					float at;
					// A car seen again with the same spawnTime is skipped. A known car with a new
					// spawnTime is a pooled car spawned again.
					if (spawnTimes.TryGetValue(car, out at) && at == car.spawnTime)
						continue;
					if (spawnTimes.ContainsKey(car))
						recycled++;
					spawnTimes[car] = car.spawnTime;
					spawns++;
					VehicleTrackData track = car.GetComponent<VehicleTrackData>();
					// Snaps Trasversal to the nearest point on a grid of step 0.5 offset by 0.25.
					// Example: 0.78 gives (0.53*2) = 1.06, rounded to 1, so 0.75; -0.3 gives -1.1,
					// rounded to -1, so -0.25. The check then allows only -0.75, -0.25, 0.25 or
					// 0.75, each within 0.1.
					float lane = (float)System.Math.Round((track.Trasversal - 0.25f) * 2f) * 0.5f + 0.25f;
					Assert.True(Mathf.Abs(track.Trasversal - lane) < 0.1f && Mathf.Abs(lane) < 1f, car.name + " off its lane: " + track.Trasversal);
					// The lane's sign must match the car's heading along TokenTangent, so positive
					// lanes drive with the tangent and negative lanes against it.
					Assert.Equal(Mathf.Sign(lane), Mathf.Sign(Vector3.Dot(car.transform.forward, track.TokenTangent)));
				}
				return World.Game.GameState != OTR_GameManager.GameStates.Race || World.TrackPos > 1300f;
			}, 40f);
			return truckBlown > 0f;
		}, "saw a truck blow up");
		Assert.True(spawns > 6, "spawns " + spawns);
		Assert.True(recycled > 0, "a pooled car comes again");
		// The first truck found at zero energy must be between 985 and 1015 on the track.
		Assert.InRange(truckBlown, 985f, 1015f);
		Assert.Contains("Traffic Die", World.Log);
		World.NoErrors();
	}

	[Fact]
	public void PoliceStagesChaseAndShooter()
	{
		bool shooting = false, chased = false, overLimit = false;
		PoliceManager.SpawnSetup[] stages = null;
		World.TrySeeds(delegate
		{
			stages = PoliceManager.Instance.spawnSetupData;
			// end lies 150 past the second-to-last stage's share of the track: a share of 0.8 on a
			// track 3000 long gives 2550.
			float end = stages[stages.Length - 2].trackPositionPerc * RacingManager.Instance.track.Length + 150f;
			World.Drive(delegate
			{
				// Counts active police per type each step, indexed by policeType's value, so that
				// value must fall in 0 to 3. More than one of a type at once sets overLimit.
				int[] counts = new int[4];
				foreach (PoliceAI police in World.Active<PoliceAI>())
				{
					counts[(int)police.policeType]++;
					ShooterFake gun = police.GetComponentInChildren<ShooterFake>();
					// A shot counts only when an enabled gun targets the player's car and its
					// muzzle tint alpha is above 0.5 on that step.
					shooting |= gun != null && gun.ShootEnabled && gun.TargetRef == World.Car && gun.GetComponentInChildren<Muzzle>().renderer.material.GetColor("_TintColor").a > 0.5f;
					// A chase counts when a police car is within 8 while the player goes faster
					// than 100.
					chased |= Vector3.Distance(police.transform.position, World.Car.transform.position) < 8f && World.Player<VehiclePhysics>().Speed > 100f;
				}
				overLimit |= System.Array.Exists(counts, n => n > 1);
				return World.Game.GameState != OTR_GameManager.GameStates.Race || World.TrackPos > end;
			}, 60f);
			return World.TrackPos > end && shooting;
		}, "reached the last police stage, a shooter having fired");
		string log = World.Logged;
		int at = -1, shooterStage = -1, kamikazeStage = -1;
		// Every stage but the last must log its limits after the stage before it. at starts at -1,
		// so a missing line, for which IndexOf gives -1, fails the check.
		for (int i = 0; i < stages.Length - 1; i++)
		{
			PoliceManager.SpawnSetup stage = stages[i];
			int next = log.IndexOf("*-*-*-**-**-* " + (i + 1) + " maxBase1 " + stage.base1 + " maxBase2 " + stage.base2 + " maxShooter " + stage.shooter + " maxKamikaze " + stage.kamikaze);
			Assert.True(next > at, "stage " + (i + 1) + " in order:\n" + log);
			at = next;
			if (stage.shooter > 0 && shooterStage < 0)
				shooterStage = at;
			if (stage.kamikaze > 0 && kamikazeStage < 0)
				kamikazeStage = at;
		}
		// The first shooter spawn and the first kamikaze spawn must each come after the first
		// stage that allows that type.
		Assert.True(log.IndexOf("SPAWN SHOOTER") > shooterStage && log.IndexOf("SPAWN KAMIKAZE") > kamikazeStage);
		Assert.False(overLimit);
		Assert.True(chased, "a police car kept up with the player");
		Assert.True(shooting, "the shooter fired at the player, its muzzle flashing");
		World.NoErrors();
	}

	[Fact]
	public void HelicopterMissilesBombTargetsExplosions()
	{
		System.Collections.Generic.HashSet<Missile> missiles = new System.Collections.Generic.HashSet<Missile>();
		System.Collections.Generic.HashSet<OTR_BombTarget> seenMarks = new System.Collections.Generic.HashSet<OTR_BombTarget>();
		int explosions = 0, misplaced = 0;
		bool rotor = false, launch = false;
		float nearest = float.MaxValue;
		World.TrySeeds(delegate
		{
			Helicopter helicopter = GameObject.Find("Helicopter").GetComponent<Helicopter>();
			World.Drive(delegate
			{
				foreach (Missile missile in World.Active<Missile>())
					missiles.Add(missile);
				foreach (OTR_BombTarget mark in World.Active<OTR_BombTarget>())
				{
					// HashSet.Add returns false only for a mark seen on an earlier step, so a mark
					// is not checked on the step it first appears. After that, its x must stay
					// within 0.5 of its missile's.
					if (!seenMarks.Add(mark) && mark.Missile != null && Mathf.Abs(mark.transform.position.x - mark.Missile.transform.position.x) > 0.5f)
						misplaced++;
				}
				// Keeps the largest number of explosion clones seen alive on any one step.
				explosions = Mathf.Max(explosions, System.Array.FindAll(Object.FindObjectsOfType(typeof(Transform)), t => t.name == "explosion(Clone)").Length);
				rotor |= World.Playing("helicopter").Length > 0;
				launch |= World.Playing("missile_launch").Length > 0;
				// Distance to the helicopter is tracked only after its spawn has been logged.
				if (World.Logged.Contains("HELICOPTER SPAWNED"))
					nearest = Mathf.Min(nearest, Vector3.Distance(helicopter.transform.position, World.Car.transform.position));
				return World.Game.GameState != OTR_GameManager.GameStates.Race || World.TrackPos > 1400f;
			}, 40f, 0.75f);
			return World.TrackPos > 1400f;
		}, "reached 1.4 km");
		Assert.Contains("HELICOPTER SPAWNED", World.Logged);
		Assert.True(nearest < 60f, "the helicopter follows the player: " + nearest);
		Assert.True(missiles.Count >= 2, "missiles " + missiles.Count);
		Assert.True(seenMarks.Count >= missiles.Count);
		Assert.Equal(0, misplaced);
		Assert.True(explosions > 0);
		Assert.True(rotor && launch, "the rotor and the launches are heard");
		World.Run(5f);
		// Five seconds later, any mark still active must have an active missile.
		foreach (OTR_BombTarget mark in World.Active<OTR_BombTarget>())
			Assert.True(mark.Missile != null && mark.Missile.active, "a mark outlives its missile");
		World.NoErrors();
	}

	[Fact]
	public void TrapTriggerCameraShakeAndWreck()
	{
		// Drives until the camera takes the trap state, then checks the trap sounds, full nitro,
		// keys off, and a field of view of 35 near camSourceStart.
		World.TrySeeds(() => World.Drive(() => GameCamera.Instance.State == (int)GameCamera.States.TrapCam, 30f, 0.75f), "set off the trap");
		Assert.Contains("******** Activate TRAP ", World.Log);
		Assert.NotEmpty(World.Playing("trap_activation"));
		Assert.NotEmpty(World.Playing("trap_go"));
		Assert.Equal(1f, World.Player<VehiclePhysics>().EngineNitroPower);
		Assert.False(World.Player<PlayerKeyboardInputs>().enabled);
		Camera camera = Camera.mainCamera;
		Assert.True(Vector3.Distance(camera.transform.position, GameObject.Find("camSourceStart").transform.position) < 2f);
		Assert.Equal(35f, camera.fieldOfView);
		GameObject trap = GameObject.Find("trap_go");
		Assert.NotNull(trap);
		// Something on the road under the trap when it comes down is wrecked.
		GameObject wreck = GameObject.CreatePrimitive(PrimitiveType.Cube);
		wreck.AddComponent<Rigidbody>();
		wreck.AddComponent<Health>();
		wreck.transform.position = trap.transform.position;
		World.Run(1.7f);
		Assert.Equal(0f, wreck.GetComponent<Health>().Energy);
		// Once the camera follows again the trap is hidden, the keys return and nitro falls to 0.
		Assert.True(World.RunUntil(() => GameCamera.Instance.State == (int)GameCamera.States.FollowVehicle, 3f));
		World.Run(0.1f);
		Assert.False(trap.active);
		Assert.True(World.Player<PlayerKeyboardInputs>().enabled);
		Assert.Equal(0f, World.Player<VehiclePhysics>().EngineNitroPower);
		World.NoErrors();
	}

	[Fact]
	public void CollisionsDamageSmokeDebrisDeath()
	{
		bool debris = false, smokeAbove = false, smokeBelow = false;
		float energyBeforeHit = 0f, hitEnergy = 0f, hit = 0f;
		World.TrySeeds(delegate
		{
			Health health = World.Player<Health>();
			ParticleSystem smoke = World.Car.transform.Find("damaged_smoke(Clone)").GetComponent<ParticleSystem>();
			float last = health.Energy;
			int hits = World.Log.FindAll(l => l.StartsWith("Subisco ")).Count;
			World.Drive(delegate
			{
				int n = World.Log.FindAll(l => l.StartsWith("Subisco ")).Count;
				// Records only the first hit that leaves the car alive: a new log line beyond the
				// previous count, with hit still 0 and energy above 0.
				if (n > hits && hit == 0f && health.Energy > 0f)
				{
					// The number follows the 8-character prefix and is parsed with the invariant
					// culture, so a decimal point reads the same on any machine. The energy lost
					// on that step must equal it to two places.
					hit = float.Parse(World.Log.FindLast(l => l.StartsWith("Subisco ")).Substring(8), System.Globalization.CultureInfo.InvariantCulture);
					energyBeforeHit = last;
					hitEnergy = health.Energy;
				}
				hits = n;
				last = health.Energy;
				debris |= World.Car.transform.Find("debris(Clone)") != null;
				// Smoke must never play above 45 energy and must play at some point between 0 and
				// 35; the band from 35 to 45 is not checked.
				if (health.Energy > 45f)
					smokeAbove |= smoke.isPlaying;
				else if (health.Energy > 0f && health.Energy < 35f)
					smokeBelow |= smoke.isPlaying;
				return World.Game.GameState != OTR_GameManager.GameStates.Race;
			}, 80f, 0.5f);
			return World.Game.GameOverType == OTR_GameManager.GameOverTypes.Damaged && smokeBelow;
		}, "wrecked the car");
		Assert.True(hit > 0f);
		Assert.Equal(energyBeforeHit - hit, hitEnergy, 2);
		Assert.True(debris);
		Assert.False(smokeAbove);
		Assert.Contains("Die", World.Log);
		Assert.NotNull(World.Car.transform.Find("explosion(Clone)"));
		World.Run(0.5f);
		// Half a second after death, the body's material name must contain burned.
		Assert.Contains("burned", World.Car.transform.Find("body").renderer.material.name);
		World.NoErrors();
	}

	[Fact]
	public void Cameras()
	{
		World.Start();
		World.Run(0.5f);
		World.Click("btPlaySP");
		World.Run(1f);
		World.Key("Space");
		World.RunUntil(() => World.Game != null && World.Game.GameState == OTR_GameManager.GameStates.Show, 5f);
		World.Run(5f);
		Camera camera = Camera.mainCamera;
		Assert.Equal((int)GameCamera.States.InitialSequenceCam, GameCamera.Instance.State);
		float[] fovs = new float[3];
		// The field of view is sampled once in each of the three 5 s shots.
		for (int shot = 0; shot < 3; shot++)
		{
			fovs[shot] = camera.fieldOfView;
			World.Run(5f);
		}
		// Each of the three intro shots plays once, in a shuffled order.
		System.Array.Sort(fovs);
		Assert.Equal(new float[] { 40f, 45f, 50f }, fovs);
		Assert.True(World.RunUntil(() => World.Game.GameState == OTR_GameManager.GameStates.Race, 5f));
		World.Run(1f);
		Assert.Equal((int)GameCamera.States.FollowVehicle, GameCamera.Instance.State);
		Transform car = World.Car.transform;
		Vector3 local = car.InverseTransformPoint(camera.transform.position);
		// In the car's frame the follow camera sits 4 to 14 behind, more than 1 up, and within 1.5
		// to either side.
		Assert.True(local.z < -4f && local.z > -14f && local.y > 1f && Mathf.Abs(local.x) < 1.5f, "behind the car: " + local);
		Transform billboard = GameObject.Find("Billboard").transform;
		Vector3 toCamera = camera.transform.position - billboard.position;
		// Height is dropped so that only the billboard's turn about the vertical counts; a dot
		// above 0.99 means it is within about 8 degrees of facing the camera.
		toCamera.y = 0f;
		Assert.True(Vector3.Dot(billboard.forward, toCamera.normalized) > 0.99f);

		// A car wrecked near the player gets the crash close-up, then the camera follows again.
		PoliceAI police = null;
		float d = 0f;
		Assert.True(World.Drive(() => (police = World.Nearest<PoliceAI>(out d)) != null && d < 25f, 20f), GameHost.State());
		police.GetComponent<Health>().ApplyDamage(1000f);
		World.Run(0.1f);
		Assert.Equal((int)GameCamera.States.SpecialCrashCam, GameCamera.Instance.State);
		Assert.True(World.RunUntil(() => GameCamera.Instance.State == (int)GameCamera.States.FollowVehicle, 10f));
		// Just back in follow mode the camera is still closer than 3 behind, nearer than the
		// follow range's 4, so it sets off from the close-up rather than jumping.
		Assert.True(car.InverseTransformPoint(camera.transform.position).z > -3f, "the interpolator starts from the close-up");

		// The end of the level frames the car from its right side (no traffic left to crash near it and
		// take the camera to the close-up meanwhile).
		World.ClearTraffic();
		World.Player<Health>().ApplyDamage(1000f);
		World.Run(4.5f);
		Vector3 forward = car.forward;
		forward.y = 0f;
		// Cross(up, forward) is the car's flat right: for a forward of (0, 0, 1) it gives (1, 0,
		// 0). The camera must sit more than 2.5 to that side.
		Vector3 right = Vector3.Cross(Vector3.up, forward.normalized);
		Assert.True(Vector3.Dot(camera.transform.position - car.position, right) > 2.5f);
		World.NoErrors();
	}

	[Fact]
	public void MenuVehicleAndRaceSounds()
	{
		World.Start();
		World.Run(1f);
		Assert.NotEmpty(World.Playing("interface_music"));
		World.Click("btPlaySP");
		Assert.NotEmpty(World.Playing("click"));
		Assert.NotEmpty(World.Playing("cutscene_traffic"));
		Assert.Empty(World.Playing("interface_music"));
		World.Key("Space");
		Assert.True(World.RunUntil(() => World.Game.GameState == OTR_GameManager.GameStates.Race, 30f));
		Assert.NotEmpty(World.Playing("go"));
		Assert.NotEmpty(World.Playing("music"));
		Assert.Empty(World.Playing("interface_music"));
		// The car's own engine source is picked out of every playing engine source and must loop.
		AudioSource engine = System.Array.Find(World.Playing("engine"), a => a.gameObject == World.Car);
		Assert.True(engine.isPlaying && engine.loop);
		GameHost.SetAxis("Vertical", -1f);
		World.Run(4f);
		float slowPitch = engine.pitch;
		// A condition that is never true keeps the car driving the full 3 s, after which the pitch
		// must be more than 0.1 above the braked pitch.
		World.Drive(() => false, 3f);
		Assert.True(engine.pitch > slowPitch + 0.1f, slowPitch + " -> " + engine.pitch);
		World.Click("btSoundOn");
		World.Run(0.1f);
		// With sound off, no active source may play unmuted. With sound back on, exactly one
		// looping music clip plays unmuted, and so does the engine.
		Assert.Empty(System.Array.FindAll(World.Active<AudioSource>(), a => a.isPlaying && !a.mute));
		World.Click("btSoundOff");
		World.Run(0.1f);
		Assert.Single(System.Array.FindAll(World.Active<AudioSource>(), a => a.isPlaying && !a.mute && a.loop && a.clip.name.EndsWith("music")));
		Assert.True(engine.isPlaying && !engine.mute, "the engine is heard again");
		// Reset sounds leave the tyre slide loops running, silent until the tyres slide.
		World.Car.SendMessage("ResetSounds");
		World.Run(0.1f);
		// Four slide0 sources parented to the car must still be playing after ResetSounds.
		Assert.Equal(4, System.Array.FindAll(World.Playing("slide0"), a => a.transform.parent == World.Car.transform).Length);
		// A crash side-on into the wall, falling a little as it hits, is heard.
		World.Run(1f);
		World.Teleport(300f, 1.6f, 0f);
		// A push of 12 sideways plus 2 downward must start one of the three impact sounds within
		// 0.3 s.
		World.Car.rigidbody.velocity = World.Car.transform.right * 12f + Vector3.down * 2f;
		Assert.True(World.RunUntil(() => World.Playing("impact0").Length + World.Playing("impact1").Length + World.Playing("impact2").Length > 0, 0.3f));
		World.NoErrors();
	}

	[Fact]
	public void LastLevelFinalSceneCreditsFinalReward()
	{
		string prefs = System.IO.Directory.CreateTempSubdirectory("gametest").FullName;
		// With cl=9, Continue starts level_10; tutorialShown=1 is set as well.
		System.IO.File.WriteAllText(System.IO.Path.Combine(prefs, "prefs.txt"), "cl=9\nts=5000\nbs=5000\ntutorialShown=1\n");
		World.TrySeeds(delegate
		{
			World.Drive(() => World.Game.GameState != OTR_GameManager.GameStates.Race, 120f, 0.75f);
			return World.Game.GameOverType == OTR_GameManager.GameOverTypes.Finished;
		}, "finished level 10", prefs, "btContinueSP");
		Assert.Equal("level_10", Application.loadedLevelName);
		Assert.Contains("You got away!", World.Screen);
		int sounds = World.Car.GetComponentsInChildren<AudioSource>().Length;
		Assert.True(World.RunUntil(() => World.Log.Contains("StartFinalScene - OTR_GameManager"), 6f));
		Vector3 carAt = World.Car.transform.position;
		Assert.True(Mathf.Abs(carAt.x) < 1f && Mathf.Abs(carAt.z - 45f) < 5f, "the car starts the final scene at (0, 0, 45): " + carAt);
		World.Run(1.5f);
		// The final scene must neither add nor remove audio sources on the car.
		Assert.Equal(sounds, World.Car.GetComponentsInChildren<AudioSource>().Length);
		Assert.Contains("mcTitleCrawlClass", World.Screen);
		Assert.NotEmpty(World.Playing("credit_music"));
		// Space skips the credits to the reward page. A second Space, one second later, opens the
		// final reward page.
		World.Key("Space");
		Assert.True(World.RunUntil(() => World.Page == "RewardPage", 4f), World.Logged);
		Assert.Contains("Level 10 completed", World.Screen);
		World.Run(1f);
		World.Key("Space");
		Assert.Equal("FinalRewardPage", World.Page);
		World.Run(0.1f);
		Assert.Contains("All levels completed!", World.Screen);
		// Finishing the last level resets cl to 0; the -1 default makes a missing key fail the
		// check.
		Assert.Equal(0, PlayerPrefs.GetInt("cl", -1));
		World.Click("btPlayAgain");
		Assert.Equal("StartPage", World.Page);
		Assert.DoesNotContain("btContinueSP", World.Screen);
		// Left at the last level's reward page (all ten levels saved as done), the next start has no level to continue.
		System.IO.File.WriteAllText(System.IO.Path.Combine(prefs, "prefs.txt"), "cl=10\ntutorialShown=1\n");
		World.Start(prefs: prefs);
		World.Run(1f);
		Assert.DoesNotContain("btContinueSP", World.Screen);
		World.NoErrors();
	}

	[Fact]
	public void Effects()
	{
		float muzzle = 0f;
		bool dust = false;
		World.TrySeeds(delegate
		{
			Muzzle[] muzzles = GameObject.Find("Helicopter").GetComponentsInChildren<Muzzle>();
			ParticleSystem[] dusts = GameObject.Find("trap_go").GetComponentsInChildren<ParticleSystem>();
			return World.Drive(delegate
			{
				foreach (Muzzle m in muzzles)
					muzzle = Mathf.Max(muzzle, m.renderer.material.GetColor("_TintColor").a);
				// dust is set only on a step where all of the trap's particle systems play
				// together.
				dust |= System.Array.TrueForAll(dusts, p => p.isPlaying);
				return World.Game.GameState != OTR_GameManager.GameStates.Race || World.TrackPos > 1500f && GameCamera.Instance.State == (int)GameCamera.States.FollowVehicle;
			}, 40f, 0.75f) && World.Game.GameState == OTR_GameManager.GameStates.Race && World.Player<OTR_SpecialWeaponTrigger>().GetRechargePercentage() == 1f && World.Player<VehiclePhysics>().Speed > 100f;
		}, "passed the trap with the weapon charged, driving on");
		Assert.True(muzzle > 0.5f, "the muzzle flashes: " + muzzle);
		Assert.True(dust, "the trap's animation event plays its dust");

		// The wave: its textures scroll and it fades.
		World.Key("X");
		GameObject wave = GameObject.Find("energyWave(Clone)");
		Material[] materials = wave.renderer.materials;
		World.Run(0.5f);
		// After 0.5 s the first two materials' main texture offsets have moved from zero, and the
		// third material's tint alpha must fall over the next 0.5 s.
		Assert.NotEqual(Vector2.zero, materials[0].GetTextureOffset("_MainTex"));
		Assert.NotEqual(Vector2.zero, materials[1].GetTextureOffset("_MainTex"));
		float alpha = materials[2].GetColor("_TintColor").a;
		World.Run(0.5f);
		Assert.True(materials[2].GetColor("_TintColor").a < alpha);

		// Skid marks when the car turns hard, and wheel smoke when a knock makes it slide.
		Mesh skid = GameObject.Find("wheel_0_pl").GetComponent<MeshFilter>().sharedMesh;
		// One second of full throttle and right steer must write a nonzero vertex into the skid
		// mesh with no wheel smoke yet; a sideways push of 6 must then start the smoke within 0.06
		// s.
		GameHost.SetAxis("Vertical", 1f);
		GameHost.SetAxis("Horizontal", 1f);
		World.Run(1f);
		Assert.True(System.Array.Exists(skid.vertices, v => v != Vector3.zero));
		Assert.False(System.Array.Exists(World.Car.GetComponentsInChildren<ParticleSystem>(), p => p.name == "wheel_smoke(Clone)" && p.isPlaying));
		World.Car.rigidbody.velocity += World.Car.transform.right * 6f;
		World.Run(0.06f);
		Assert.True(System.Array.Exists(World.Car.GetComponentsInChildren<ParticleSystem>(), p => p.name == "wheel_smoke(Clone)" && p.isPlaying));

		// An animation event switches a collider off, a later one on again.
		AnimEvents events = new GameObject("events").AddComponent<AnimEvents>();
		events.colliders = new Collider[] { new GameObject("door").AddComponent<BoxCollider>() };
		// DisableCollider followed by EnableCollider, both by the name door, must leave the
		// collider enabled.
		events.DisableCollider("door");
		events.EnableCollider("door");
		Assert.True(events.colliders[0].enabled);
		World.NoErrors();
	}

	[Fact]
	public void ExplosionGrowsFadesAndEnds()
	{
		World.Start();
		World.NewGameToRace();
		World.Player<Health>().ApplyDamage(1000f);
		Transform explosion = World.Car.transform.Find("explosion(Clone)");
		World.Run(0.2f);
		Vector3 scale = explosion.localScale;
		float fade = explosion.renderer.material.GetColor("_TintColor").a;
		World.Run(0.3f);
		// Between 0.2 and 0.5 s after death the explosion grows and its tint fades; 4.5 s later it
		// is inactive.
		Assert.True(explosion.localScale.x > scale.x && explosion.renderer.material.GetColor("_TintColor").a < fade);
		World.Run(4.5f);
		Assert.False(explosion.gameObject.active);
		World.NoErrors();
	}
}
