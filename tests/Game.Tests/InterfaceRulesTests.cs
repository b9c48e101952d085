/*
 * Checks interface rules by driving a started game through World and GameHost, then reading back
 * World.Screen's text and the master time source's pause flag. The popup test treats OTR_Interface
 * as a stack. ShowPopup pushes a name or lifts it to the top, RemovePopup pops and returns it, and
 * the clock stays paused until the last pausing popup is gone. The other tests check that flyers
 * freeze with the pause and then expire, that the energy and wrong-way warnings come and go, and
 * that briefing, credits and page changes play in order.
 */
using UnityEngine;
using Xunit;

/// <summary>The interface's rules: the popups' pause stack, the flyers, the HUD's warnings.</summary>
public class InterfaceRulesTests
{
	[Fact]
	public void PopupsStackAndPauseUntilTheLastCloses()
	{
		World.Start();
		World.NewGameToRace();
		OTR_Interface ui = GameHost.Interface;
		TimeSource clock = TimeManager.Instance.MasterSource;
		ui.ShowPopup("paused");
		ui.ShowPopup("quit");
		Assert.Contains("tfPopup: \"Quit the game?\"", World.Screen);
		// Showing one again brings it to the top without pausing twice.
		ui.ShowPopup("paused");
		Assert.Contains("tfPopup: \"Paused\"", World.Screen);
		// RemovePopup returns the name of the top popup; with one popup still open the clock stays
		// paused.
		Assert.Equal("paused", ui.RemovePopup());
		Assert.True(clock.IsPaused);
		Assert.Contains("tfPopup: \"Quit the game?\"", World.Screen);
		Assert.Equal("quit", ui.RemovePopup());
		Assert.False(clock.IsPaused);
		// Removing from an empty stack returns null and leaves the clock running.
		Assert.Null(ui.RemovePopup());
		Assert.False(clock.IsPaused);
		// A tutorial popup disables the help button; P closes every popup but a tutorial.
		ui.ShowPopup("popup_tutorial");
		// While a tutorial shows, the help click adds nothing: the next removal returns the
		// tutorial, and the clock never pauses, because a tutorial popup alone does not pause it.
		World.Click("btHelp");
		Assert.Equal("popup_tutorial", ui.RemovePopup());
		Assert.False(clock.IsPaused);
		ui.ShowPopup("help");
		ui.ShowPopup("popup_tutorial");
		World.Key("P");
		// P has closed help, but the clock stays paused while the tutorial sits on top; it runs
		// again only once the tutorial is removed.
		Assert.True(clock.IsPaused);
		Assert.Equal("popup_tutorial", ui.RemovePopup());
		Assert.False(clock.IsPaused);
		Assert.Null(ui.RemovePopup());
		World.Click("btHelp");
		Assert.True(clock.IsPaused);
		World.NoErrors();
	}

	[Fact]
	public void FlyersPlayOutAndPauseWithTheGame()
	{
		World.Start();
		World.NewGameToRace();
		World.Run(3f);
		OTR_Interface ui = GameHost.Interface;
		// The braced key is expected to show as its localized text, which the label check below
		// confirms.
		ui.CreateFlyier(new OTR_Interface.FlyiersOptions(OTR_Interface.FlyiersOptions.FlyierType.Bonus, "{weapon_ready}", 400, 528));
		ui.CreateFlyier(new OTR_Interface.FlyiersOptions(OTR_Interface.FlyiersOptions.FlyierType.TextRight, "plain text", 795, 520));
		// Adding score makes its own flyer with the gain as its text, and it also updates the
		// HUD's score field.
		World.Game.AddScore(250);
		World.Run(0.1f);
		string screen = World.Screen;
		Assert.Contains("mcSvolazBottomSmallAnimClass", screen);
		Assert.Contains("tfLabel: \"Special weapon ready!\"", screen);
		Assert.Contains("mcSvolazTextBottomRightClass", screen);
		Assert.Contains("tfLabel: \"plain text\"", screen);
		Assert.Contains("mcSvolazScoreLeftClass", screen);
		Assert.Contains("tfLabel: \"+250\"", screen);
		Assert.Contains("tfScore: \"250\"", screen);
		World.Key("P");
		World.Run(0.1f);
		string paused = World.Screen;
		World.Run(5f);
		// While paused the screen text must not change at all over 5 s, so flyers neither move nor
		// expire.
		Assert.Equal(paused, World.Screen);
		World.Key("P");
		World.Run(5f);
		screen = World.Screen;
		Assert.DoesNotContain("Special weapon ready!", screen);
		Assert.DoesNotContain("plain text", screen);
		Assert.DoesNotContain("+250", screen);
		World.NoErrors();
	}

	[Fact]
	public void EnergyLowWarningAndWrongWay()
	{
		World.Start();
		World.NewGameToRace();
		Health health = World.Player<Health>();
		health.ApplyDamage(75f);
		World.Run(0.1f);
		// 75 damage leaves 25 of 100 on the bar, which is low enough to raise the warning label
		// and its sound.
		Assert.Contains("mcDamageBar 25/100", World.Screen);
		Assert.Contains("tfLabel: \"Energy low!\"", World.Screen);
		Assert.NotEmpty(World.Playing("energy_low"));
		World.Run(0.5f);
		// The fill frame is read twice, 0.3 s apart, and the two reads must differ, so the warning
		// makes the fill alternate between frames 1 and 2.
		string fill1 = World.Screen.Contains("mcDamageFill 2/2") ? "2" : "1";
		World.Run(0.3f);
		Assert.NotEqual(fill1, World.Screen.Contains("mcDamageFill 2/2") ? "2" : "1");
		health.Energy = 100f;
		World.Run(0.1f);
		Assert.Contains("tfLabel: \"Energy restored!\"", World.Screen);
		Assert.Contains("mcDamageFill 1/2", World.Screen);

		// Facing back down the road shows the wrong-way flyer until the car faces the road's way again.
		Transform car = World.Car.transform;
		// The rigidbody's rotation and the transform's are set together to face back down the
		// road, and velocity is zeroed so the car stays facing that way.
		World.Car.rigidbody.rotation = car.rotation = Quaternion.LookRotation(-car.forward);
		World.Car.rigidbody.velocity = Vector3.zero;
		World.Run(0.1f);
		Assert.Contains("tfLabel: \"Wrong way!\"", World.Screen);
		World.Car.rigidbody.rotation = car.rotation = Quaternion.LookRotation(-car.forward);
		World.Run(0.1f);
		Assert.DoesNotContain("Wrong way!", World.Screen);
		// Quitting while the warning shows takes it away with the level's page: the next level starts without it.
		World.Car.rigidbody.rotation = car.rotation = Quaternion.LookRotation(-car.forward);
		World.Run(0.1f);
		World.Click("btPause");
		World.Click("btQuit");
		World.Click("btYes");
		Assert.True(World.RunUntil(() => World.Page == "StartPage", 3f));
		// Reads the private wrongWayActive field by reflection; if the field is renamed, GetField
		// returns null and the test fails.
		Assert.False((bool)typeof(OTR_Interface).GetField("wrongWayActive", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(GameHost.Interface));
		World.NoErrors();
	}

	[Fact]
	public void BriefingAndCreditsPlayToTheirEnd()
	{
		World.Start();
		World.Run(0.5f);
		World.Click("btPlaySP");
		int impacts = 0;
		bool wasPlaying = false;
		Assert.True(World.RunUntil(delegate
		{
			bool playing = World.Playing("impact").Length > 0;
			// Counts each start of the impact sound rather than each frame in which it plays.
			impacts += playing && !wasPlaying ? 1 : 0;
			wasPlaying = playing;
			return Application.loadedLevelName == "level_1";
		}, 13f));
		// The briefing must play three impacts and hand over to level_1 between 12 and 13.5 s of
		// game time.
		Assert.Equal(3, impacts);
		Assert.InRange(Time.time, 12f, 13.5f);

		// The last level's final scene: credits to their end, then the reward page.
		string prefs = System.IO.Directory.CreateTempSubdirectory("gametest").FullName;
		// With cl=9, Continue starts the tenth level, as the reward page text below shows;
		// tutorialShown=1 is set as well.
		System.IO.File.WriteAllText(System.IO.Path.Combine(prefs, "prefs.txt"), "cl=9\ntutorialShown=1\n");
		World.Start(prefs: prefs);
		World.NewGameToRace("btContinueSP");
		World.Teleport(2895f);
		Assert.True(World.RunUntil(() => World.Log.Contains("StartFinalScene - OTR_GameManager"), 6f));
		Assert.DoesNotContain("mcTitleCrawlClass", World.Screen);
		World.Run(1.1f);
		Assert.Contains("mcTitleCrawlClass", World.Screen);
		// The credits hold the ingame page for 11 s more, and the reward page must then follow
		// within 2.5 s.
		World.Run(11f);
		Assert.Equal("IngamePage", World.Page);
		Assert.True(World.RunUntil(() => World.Page == "RewardPage", 2.5f));
		Assert.Contains("Level 10 completed", World.Screen);
		World.NoErrors();
	}

	[Fact]
	public void StageShowsOnlyTheCurrentPage()
	{
		World.Start();
		World.NewGameToRace();
		Assert.DoesNotContain("Loading...", World.Screen);
		World.Click("btQuit");
		World.Click("btYes");
		Assert.True(World.RunUntil(() => World.Page == "StartPage", 3f));
		World.Click("btPlaySP");
		World.Run(1f);
		World.Key("Space");
		Assert.True(World.RunUntil(() => World.Page == "IngamePage", 5f));
		World.Run(2f);
		World.Click("btQuit");
		World.Click("btYes");
		Assert.True(World.RunUntil(() => World.Page == "StartPage", 3f));
		World.Run(1f);
		// After a second round trip, neither the intro mask nor the loading text may remain on the
		// start page.
		Assert.DoesNotContain("mcIntroMaskClass", World.Screen);
		Assert.DoesNotContain("Loading...", World.Screen);
	}
}
