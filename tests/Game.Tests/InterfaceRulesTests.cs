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
		Assert.Equal("paused", ui.RemovePopup());
		Assert.True(clock.IsPaused);
		Assert.Contains("tfPopup: \"Quit the game?\"", World.Screen);
		Assert.Equal("quit", ui.RemovePopup());
		Assert.False(clock.IsPaused);
		Assert.Null(ui.RemovePopup());
		Assert.False(clock.IsPaused);
		// A tutorial popup disables the help button; P closes every popup but a tutorial.
		ui.ShowPopup("popup_tutorial");
		World.Click("btHelp");
		Assert.Equal("popup_tutorial", ui.RemovePopup());
		Assert.False(clock.IsPaused);
		ui.ShowPopup("help");
		ui.ShowPopup("popup_tutorial");
		World.Key("P");
		Assert.True(clock.IsPaused);
		Assert.Equal("popup_tutorial", ui.RemovePopup());
		Assert.False(clock.IsPaused);
		Assert.Null(ui.RemovePopup());
		World.Click("btHelp");
		Assert.True(clock.IsPaused);
	}

	[Fact]
	public void FlyersPlayOutAndPauseWithTheGame()
	{
		World.Start();
		World.NewGameToRace();
		World.Run(3f);
		OTR_Interface ui = GameHost.Interface;
		ui.CreateFlyier(new OTR_Interface.FlyiersOptions(OTR_Interface.FlyiersOptions.FlyierType.Bonus, "{weapon_ready}", 400, 528));
		ui.CreateFlyier(new OTR_Interface.FlyiersOptions(OTR_Interface.FlyiersOptions.FlyierType.TextRight, "plain text", 795, 520));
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
		Assert.Equal(paused, World.Screen);
		World.Key("P");
		World.Run(5f);
		screen = World.Screen;
		Assert.DoesNotContain("Special weapon ready!", screen);
		Assert.DoesNotContain("plain text", screen);
		Assert.DoesNotContain("+250", screen);
	}

	[Fact]
	public void EnergyLowWarningAndWrongWay()
	{
		World.Start();
		World.NewGameToRace();
		Health health = World.Player<Health>();
		health.ApplyDamage(75f);
		World.Run(0.1f);
		Assert.Contains("mcDamageBar 25/100", World.Screen);
		Assert.Contains("tfLabel: \"Energy low!\"", World.Screen);
		World.Run(0.5f);
		string fill1 = World.Screen.Contains("mcDamageFill 2/2") ? "2" : "1";
		World.Run(0.3f);
		Assert.NotEqual(fill1, World.Screen.Contains("mcDamageFill 2/2") ? "2" : "1");
		health.Energy = 100f;
		World.Run(0.1f);
		Assert.Contains("tfLabel: \"Energy restored!\"", World.Screen);
		Assert.Contains("mcDamageFill 1/2", World.Screen);

		// Facing back down the road shows the wrong-way flyer until the car faces the road's way again.
		Transform car = World.Car.transform;
		World.Car.rigidbody.rotation = car.rotation = Quaternion.LookRotation(-car.forward);
		World.Car.rigidbody.velocity = Vector3.zero;
		World.Run(0.1f);
		Assert.Contains("tfLabel: \"Wrong way!\"", World.Screen);
		World.Car.rigidbody.rotation = car.rotation = Quaternion.LookRotation(-car.forward);
		World.Run(0.1f);
		Assert.DoesNotContain("Wrong way!", World.Screen);
	}
}
