/*
 * Checks the game's core rules through the World harness: it starts a race, teleports or damages
 * the player, runs simulated time, then reads the results from the game manager, PlayerPrefs, the
 * log, the current page and the printed screen. World.Start is called again inside a test to begin
 * a fresh game, and one test writes a prefs.txt into a temporary folder to start at a later level.
 * The FSM, clock and string-format tests drive their classes directly without a race.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>The rules of the game manager, the saved progress, the clock, the FSM, the texts.</summary>
public class CoreRulesTests
{
	[Fact]
	public void OutcomeMappingAndEndTimer()
	{
		World.Start();
		World.NewGameToRace();
		OTR_GameManager game = World.Game;
		// Finish is at track position 2900 (asserted in TrackProgressAndFinish), so 2895 puts the
		// car just short of it, and the finish is expected within the next 0.2 s of running.
		World.Teleport(2895f);
		World.Run(0.2f);
		Assert.Equal(OTR_GameManager.GameOverTypes.Finished, game.GameOverType);
		Assert.Equal(OTR_GameManager.GameStates.EndGood, game.GameState);
		// Time of the finish, so the ending delay below can be measured as about 5 s.
		float end = Time.time;
		// A later death keeps the finish (the flyer is shown anyway), and the ending hands the car to the AI.
		World.Player<Health>().ApplyDamage(1000f);
		World.Run(0.1f);
		Assert.Equal(OTR_GameManager.GameOverTypes.Finished, game.GameOverType);
		Assert.Equal(OTR_GameManager.GameStates.EndGood, game.GameState);
		Assert.Contains("Car destroyed!", World.Screen);
		Assert.False(World.Player<PlayerKeyboardInputs>().enabled);
		// The gameplay clock must be frozen once the game is over: a further second leaves
		// GameplayTime unchanged.
		float timeLeft = game.GameplayTime;
		World.Run(1f);
		Assert.Equal(timeLeft, game.GameplayTime);
		Assert.True(World.RunUntil(() => World.Log.Contains("ReturnToOffgame empty_scene"), 5f));
		Assert.InRange(Time.time - end, 4.9f, 5.1f);
		Assert.True(World.RunUntil(() => World.Page == "RewardPage", 1f));

		// A loss ends the same way, after its 5 s.
		World.Start();
		World.NewGameToRace();
		World.Player<Health>().ApplyDamage(1000f);
		// One short run lets the death register before its end time is stamped.
		World.Run(0.02f);
		end = Time.time;
		Assert.Equal(OTR_GameManager.GameStates.EndBad, World.Game.GameState);
		Assert.True(World.RunUntil(() => World.Log.Contains("ReturnToOffgame empty_scene"), 6f));
		Assert.InRange(Time.time - end, 4.9f, 5.1f);
		Assert.True(World.RunUntil(() => World.Page == "NegRewardPage", 1f));
		World.NoErrors();
	}

	[Fact]
	public void TimeLimitsHurryUpOnceThenTimeOut()
	{
		// Levels 1-3 give 3 minutes, the later ones 2.
		string prefs = System.IO.Directory.CreateTempSubdirectory("gametest").FullName;
		// cl holds the count of finished levels (after level n, AllTenLevelsInARow expects cl ==
		// n), so cl=3 starts at level_4, which has the 2-minute limit.
		System.IO.File.WriteAllText(System.IO.Path.Combine(prefs, "prefs.txt"), "cl=3\ntutorialShown=1\n");
		World.Start(prefs: prefs);
		World.NewGameToRace("btContinueSP");
		Assert.Equal("level_4", Application.loadedLevelName);
		// Range rather than 120 exactly because the clock may already have ticked before the
		// check.
		Assert.InRange(World.Game.GameplayTime, 119f, 120f);
		World.Start();
		World.NewGameToRace();
		OTR_GameManager game = World.Game;
		Assert.InRange(game.GameplayTime, 179f, 180f);
		// Sets the private remaining time to 17 s. After 0.5 s, 16.5 s are left and no warning is
		// due; after 1.1 s, 15.9 s are left and the warning fires once, shown as "00:15" because
		// the display truncates.
		World.Set(game, "gameplayTime", 17f);
		World.Run(0.5f);
		Assert.DoesNotContain("HURRY UP!", World.Log);
		Assert.DoesNotContain("Hurry up!", World.Screen);
		World.Run(0.6f);
		Assert.Single(World.Log.FindAll(l => l == "HURRY UP!"));
		Assert.Contains("Hurry up!", World.Screen);
		Assert.NotEmpty(World.Playing("hurry_up"));
		Assert.Contains("tfTime: \"00:15\"", World.Screen);
		// Three more seconds must not repeat the warning.
		World.Run(3f);
		Assert.Single(World.Log.FindAll(l => l == "HURRY UP!"));
		Assert.Equal(OTR_GameManager.GameOverTypes.None, game.GameOverType);
		// 0.5 s left, run 0.52 s: the clock reaches zero and ends the game as Timeout.
		World.Set(game, "gameplayTime", 0.5f);
		World.Run(0.52f);
		Assert.Equal(OTR_GameManager.GameOverTypes.Timeout, game.GameOverType);
		Assert.Equal(OTR_GameManager.GameStates.EndBad, game.GameState);
		Assert.Contains("Time's up!", World.Screen);
		// A finish after the time is up changes nothing.
		World.Teleport(2895f);
		World.Run(0.2f);
		Assert.Equal(OTR_GameManager.GameOverTypes.Timeout, game.GameOverType);
		World.NoErrors();
	}

	[Fact]
	public void TrackProgressAndFinish()
	{
		World.Start();
		World.NewGameToRace();
		OTR_GameManager game = World.Game;
		// startTrackPos is private, so it is read by reflection.
		float start = (float)typeof(OTR_GameManager).GetField("startTrackPos", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(game);
		float finish = GameObject.Find("Finish").GetComponent<VehicleTrackData>().TrackPosition;
		Assert.Equal(20f, start, 0);
		Assert.Equal(2900f, finish, 0);
		// Midpoint 20 + (2900 - 20) * 0.5 = 1460 should read as about 50%, and the progress bar
		// clip should sit at frame 49 or 50 of 100.
		World.Teleport(start + (finish - start) * 0.5f, 0.75f, 0f);
		World.Run(0.1f);
		Assert.InRange(game.GetPlayerTrackPerc(), 0.49f, 0.51f);
		Assert.Matches("mcProgressBar (49|50)/100", World.Screen);
		// 2897 is still short of the finish; only 2901 counts, even on the other lateral side
		// (-0.75).
		World.Teleport(finish - 3f, 0.75f, 0f);
		World.Run(0.1f);
		Assert.Equal(OTR_GameManager.GameOverTypes.None, game.GameOverType);
		World.Teleport(finish + 1f, -0.75f, 0f);
		World.Run(0.1f);
		Assert.Equal(OTR_GameManager.GameOverTypes.Finished, game.GameOverType);
		Assert.Contains("You made it!", World.Screen);
		World.NoErrors();
	}

	[Fact]
	public void SavedProgressAndRewardScores()
	{
		World.Start();
		// cl, ts and bs are the saved level, total score and best score. The asserts below show bs
		// only rises: saving a total of 800 keeps 900, while 1200 replaces it.
		PlayerPrefs.SetInt("cl", 3);
		PlayerPrefs.SetInt("ts", 700);
		PlayerPrefs.SetInt("bs", 900);
		OTR_Interface.PlayerPersistentData data = new OTR_Interface.PlayerPersistentData();
		Assert.Equal(3, data.GetCurrentLevel());
		Assert.Equal(700, data.GetTotalScore());
		Assert.False(data.TutorialHasBeenShown);
		data.SetTotalScore(800);
		data.Save();
		Assert.Equal(900, PlayerPrefs.GetInt("bs", 0));
		data.SetTotalScore(1200);
		data.TutorialHasBeenShown = true;
		data.Save();
		Assert.Equal(1200, PlayerPrefs.GetInt("bs", 0));
		// From cl 3, six NextLevel calls return false and the seventh returns true.
		for (int level = 4; level < 10; level++)
			Assert.False(data.NextLevel());
		Assert.True(data.NextLevel());
		// Reset clears the level and total but keeps the best score and the tutorial flag, as the
		// fresh read below shows.
		data.Reset();
		data.Save();
		data = new OTR_Interface.PlayerPersistentData();
		Assert.Equal(0, data.GetCurrentLevel());
		Assert.Equal(0, data.GetTotalScore());
		Assert.Equal(1200, PlayerPrefs.GetInt("bs", 0));
		Assert.True(data.TutorialHasBeenShown);

		// The reward page adds 10 a second left and 10 a point of energy; a negative reward keeps the saved total.
		World.Start();
		World.NewGameToRace();
		World.Game.AddScore(300);
		World.Player<Health>().ApplyDamage(40f);
		World.Set(World.Game, "gameplayTime", 100.7f);
		World.Teleport(2895f);
		World.Run(0.04f);
		float timeLeft = World.Game.GameplayTime;
		Assert.True(World.RunUntil(() => World.Page == "RewardPage", 6f));
		World.Run(0.1f);
		Assert.Contains("tfTimeSavedTime: \"" + StringUtils.MillisecondsToTime(timeLeft, false) + "\"", World.Screen);
		int energy = int.Parse(System.Text.RegularExpressions.Regex.Match(World.Screen, "tfEnergy: \"(\\d+)%\"").Groups[1].Value);
		Assert.InRange(energy, 1, 60);
		// Whole seconds times 10 plus energy times 10. For example, 100.66 s left and 60% energy
		// give 300 + 1000 + 600 = 1900.
		int expected = 300 + (int)timeLeft * 10 + energy * 10;
		Assert.Equal(expected, PlayerPrefs.GetInt("ts", 0));
		Assert.Equal(1, PlayerPrefs.GetInt("cl", 0));
		World.Click("btContinue");
		Assert.True(World.RunUntil(() => World.Game.GameState == OTR_GameManager.GameStates.Race, 30f));
		Assert.Equal("level_2", Application.loadedLevelName);
		// In a lost level the screen still shows the 500 gained, but Score, ts and cl stay as they
		// were before the level.
		World.Game.AddScore(500);
		World.Player<Health>().ApplyDamage(1000f);
		Assert.True(World.RunUntil(() => World.Page == "NegRewardPage", 6f));
		World.Run(0.1f);
		Assert.Contains("tfTotalScore: \"" + StringUtils.FormatGroupSeparator(expected + 500, ",") + "\"", World.Screen);
		Assert.Equal(expected, World.Game.Score);
		Assert.Equal(expected, PlayerPrefs.GetInt("ts", 0));
		Assert.Equal(1, PlayerPrefs.GetInt("cl", 0));
		World.NoErrors();
	}

	[Fact]
	public void FrontEndOutlivesLevelLoadsWithoutLeaks()
	{
		World.Start();
		World.Run(1f);
		// Transform count after each round; the counts must all match so repeated play does not
		// pile up objects.
		int[] counts = new int[3];
		for (int round = 0; round < 3; round++)
		{
			World.Click("btPlaySP");
			World.Run(1f);
			World.Key("Space");
			Assert.True(World.RunUntil(() => World.Page == "IngamePage" && World.Game.GameState == OTR_GameManager.GameStates.Race, 30f));
			World.Run(1f);
			World.Click("btQuit");
			World.Click("btYes");
			Assert.True(World.RunUntil(() => World.Page == "StartPage", 3f));
			World.Run(1f);
			counts[round] = Object.FindObjectsOfType(typeof(Transform)).Length;
			Assert.Single(Object.FindObjectsOfType(typeof(OTR_Interface)));
			Assert.Single(Object.FindObjectsOfType(typeof(OTR_GameManager)));
			Assert.Single(Object.FindObjectsOfType(typeof(TimeManager)));
			Assert.Null(LevelRoot.Instance);
			Assert.Null(GameObject.FindGameObjectWithTag("Player"));
		}
		Assert.Equal(counts[0], counts[2]);
		Assert.Equal(counts[1], counts[2]);
		World.NoErrors();
	}

	[Fact]
	public void AllTenLevelsInARowThenPlayAgain()
	{
		World.Start();
		World.NewGameToRace();
		for (int level = 1; level <= 10; level++)
		{
			Assert.Equal("level_" + level, Application.loadedLevelName);
			Assert.InRange(World.Game.GameplayTime, level <= 3 ? 179f : 119f, level <= 3 ? 180f : 120f);
			World.Teleport(2895f);
			Assert.True(World.RunUntil(() => World.Game.GameState == OTR_GameManager.GameStates.EndGood, 1f), "level " + level + ": " + GameHost.State());
			// The last level plays the final scene first; Space skips on to the reward page.
			if (level == 10)
			{
				Assert.True(World.RunUntil(() => World.Log.Contains("StartFinalScene - OTR_GameManager"), 6f));
				World.Run(1.5f);
				World.Key("Space");
			}
			Assert.True(World.RunUntil(() => World.Page == "RewardPage", 7f), "level " + level);
			Assert.Equal(level, PlayerPrefs.GetInt("cl", -1));
			World.Run(0.5f);
			World.Key("Space");
			if (level < 10)
				Assert.True(World.RunUntil(() => World.Page == "IngamePage" && World.Game.GameState == OTR_GameManager.GameStates.Race, 30f), "level " + (level + 1));
		}
		Assert.Equal("FinalRewardPage", World.Page);
		// Finishing level 10 wraps the saved level back to 0.
		Assert.Equal(0, PlayerPrefs.GetInt("cl", -1));
		World.Run(0.1f);
		World.Click("btPlayAgain");
		Assert.Equal("StartPage", World.Page);
		World.NoErrors();
	}

	/// <summary>
	/// Exposes the protected fsmObject so the test can add states.
	/// </summary>
	class Machine : FiniteStateMachine
	{
		public FSMObject Fsm { get { return fsmObject; } }
	}

	[Fact]
	public void FsmTransitions()
	{
		EngineHost.Reset();
		List<string> calls = new List<string>();
		Machine machine = new GameObject("machine").AddComponent<Machine>();
		// Each iteration captures its own key, so the callbacks log "1" and "2".
		foreach (int key in new int[] { 1, 2 })
			machine.Fsm.AddState(key, (s, t) => calls.Add("enter" + key), (s, t) => calls.Add("exec" + key), (s, t) => calls.Add("exit" + key));
		Assert.Equal(FiniteStateMachine.NoState, machine.State);
		EngineHost.Step();
		Assert.Empty(calls);
		machine.State = 1;
		EngineHost.Step();
		// A state change runs exit of the old state and enter of the new one at once; exec runs
		// only on a Step.
		machine.State = 2;
		Assert.Equal(new string[] { "enter1", "exec1", "exit1", "enter2" }, calls);
		calls.Clear();
		// An unknown state is refused: the state stays 2 and one error is logged.
		machine.State = 3;
		Assert.Equal(2, machine.State);
		Assert.Equal(1, EngineHost.ErrorCount);
		machine.manualUpdate = true;
		EngineHost.Step();
		Assert.Equal(new string[] { "exec2" }, calls);
		// Setting the current state again still runs exit then enter.
		machine.State = 2;
		Assert.Equal(new string[] { "exec2", "exit2", "enter2" }, calls);
	}

	[Fact]
	public void ClockPausesCountedAndScaled()
	{
		TimeSource clock = new TimeSource();
		clock.Advance(0.02f);
		// Pauses are counted: two Pause calls need two Resume calls, and the spare third Resume
		// does not leave a debt, since one Pause after it pauses again.
		clock.Pause();
		clock.Pause();
		clock.Advance(0.02f);
		Assert.Equal(0f, clock.DeltaTime);
		clock.Resume();
		Assert.True(clock.IsPaused);
		clock.Resume();
		clock.Resume();
		Assert.False(clock.IsPaused);
		clock.Pause();
		Assert.True(clock.IsPaused);
		clock.Resume();
		clock.TimeMultiplier = 0.5f;
		clock.Advance(0.02f);
		Assert.Equal(0.01f, clock.DeltaTime, 5);
		// 0.02 + 0 while paused + 0.02 * 0.5 = 0.03.
		Assert.Equal(0.03f, clock.TotalTime, 5);
	}

	[Fact]
	public void LocalizationFallbackAndLanguageChange()
	{
		World.Start("it");
		World.Run(1f);
		Localizations texts = Localizations.Instance;
		Assert.Equal("it", texts.currentLanguage);
		// An unknown language falls back to "en", and the check ignores case.
		Assert.Equal("en", texts.CheckValidLanguage("xx"));
		Assert.Equal("it", texts.CheckValidLanguage("IT"));
		// A missing key comes back as the key itself, and Translate only replaces a complete
		// "{key}".
		Assert.Equal("no_such_key", texts.Get("no_such_key"));
		Assert.Equal("Gioca", LocalizationUtils.Translate("{sp_play}"));
		Assert.Equal("{x", LocalizationUtils.Translate("{x"));
		Assert.Equal("plain", LocalizationUtils.Translate("plain"));
		// With an unknown current language, Get falls back to the English text.
		texts.currentLanguage = "xx";
		Assert.Equal("Play", texts.Get("sp_play"));
		texts.changeLanguage("en");
		Assert.Contains("tfLabel: \"Play\"", World.Screen);
		texts.changeLanguage("it");
		Assert.Contains("tfLabel: \"Gioca\"", World.Screen);
		// The game's pages follow: the briefing, the HUD and the flyers speak Italian.
		World.Click("btPlaySP");
		World.Run(1f);
		Assert.Contains("I soldi sono nel bagagliaio", World.Screen);
		World.Key("Space");
		Assert.True(World.RunUntil(() => World.Game.GameState == OTR_GameManager.GameStates.Race, 30f));
		Assert.Contains("tfTimeLabel: \"Tempo\"", World.Screen);
		Assert.Contains("tfScoreLabel: \"Punti\"", World.Screen);
		Assert.Contains("tfLabel: \"Via!\"", World.Screen);
		// The next game starts anew in the player's language, and an unknown one falls back to English.
		World.Start("fr");
		World.Run(1f);
		Assert.Equal("en", Localizations.Instance.currentLanguage);
		Assert.DoesNotContain("mcLanguageSelectorModule", World.Screen);
		World.NoErrors();
	}

	[Fact]
	public void StringFormats()
	{
		Assert.Equal("0", StringUtils.FormatGroupSeparator(0, ","));
		Assert.Equal("999", StringUtils.FormatGroupSeparator(999, ","));
		Assert.Equal("1,000", StringUtils.FormatGroupSeparator(1000, ","));
		Assert.Equal("12.345.678", StringUtils.FormatGroupSeparator(12345678, "."));
		Assert.Equal("-1,234", StringUtils.FormatGroupSeparator(-1234, ","));
		// int.MinValue cannot be negated in an int, yet it must still format in full.
		Assert.Equal("-2,147,483,648", StringUtils.FormatGroupSeparator(int.MinValue, ","));
		// Seconds are truncated (179.99 shows 02:59), negatives show 00:00, and minutes go past 59
		// with hundredths when asked.
		Assert.Equal("02:59", StringUtils.MillisecondsToTime(179.99f, false));
		Assert.Equal("03:00", StringUtils.MillisecondsToTime(180f, false));
		Assert.Equal("00:00", StringUtils.MillisecondsToTime(-3f, false));
		Assert.Equal("61:01.50", StringUtils.MillisecondsToTime(3661.5f, true));
	}
}
