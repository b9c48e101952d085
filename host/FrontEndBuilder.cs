using System.Collections.Generic;
using pumpkin.swf;
using UnityEngine;

/// <summary>
/// The start scene: the persistent front end "FrontEnd" (TimeManager first, so its clock advances
/// before the other scripts, SoundsManager and the OnLoadNewLevel receiver FrontEnd) holding the
/// Interface and GameManagers, and the scene's UICamera. The Interface wakes before GameManagers, whose
/// OTR_GameManager.Awake looks it up by tag.
/// </summary>
public static class FrontEndBuilder
{
	public const string SceneName = "start";

	public static void Build()
	{
		Placeholders.pending = new List<GameObject>();
		GameObject root = Placeholders.Obj("FrontEnd", null, Vector3.zero);
		root.AddComponent<TimeManager>();
		root.AddComponent<SoundsManager>();
		root.AddComponent<FrontEnd>();

		GameObject ui = Placeholders.Obj("Interface", root.transform, Vector3.zero);
		ui.tag = "Interface";
		ui.AddComponent<OTR_Interface>();

		GameObject managers = Placeholders.Obj("GameManagers", root.transform, Vector3.zero);
		managers.tag = "GameManagers";
		managers.AddComponent<OTR_GameManager>();
		OTR_OffgameSoundsManager sounds = managers.AddComponent<OTR_OffgameSoundsManager>();
		sounds.click = Placeholders.Clip("click", 0.2f);
		sounds.music = Placeholders.Clip("music", 90f);
		sounds.interfaceMusic = Placeholders.Clip("interface_music", 60f);
		sounds.creditMusic = Placeholders.Clip("credit_music", 60f);
		sounds.endGame = Placeholders.Clip("end_game", 4f);
		sounds.impact = Placeholders.Clip("impact", 1f);
		sounds.cutSceneTraffic = Placeholders.Clip("cutscene_traffic", 12f);
		sounds.rewardAnim = Placeholders.Clip("reward_anim", 0.5f);
		sounds.rewardCounter = Placeholders.Clip("reward_counter", 0.05f);
		sounds.rewardCounterEnd = Placeholders.Clip("reward_counter_end", 0.3f);
		sounds.rewardCounterTotalScoreEnd = Placeholders.Clip("reward_total_end", 0.6f);
		managers.AddComponent<LocalizationUtils>();
		CarMaterialsManager carMaterials = managers.AddComponent<CarMaterialsManager>();
		carMaterials.vegasCubemap = new Cubemap();
		carMaterials.vegasCubemap.name = "vegas_cubemap";
		carMaterials.defaultCubemap = new Cubemap();
		carMaterials.defaultCubemap.name = "default_cubemap";
		OTR_WeaponsGraphicsSelection weapons = managers.AddComponent<OTR_WeaponsGraphicsSelection>();
		weapons.weaponsKeys = new List<string> { "energyWave", "bullseye" };
		weapons.weaponsPrefabs = new List<GameObject> { Prefabs.EnergyWave, Prefabs.Bullseye };
		managers.AddComponent<NorronorAPIManager>();

		BuildUICamera();
		Placeholders.Wake();
	}

	/// <summary>
	/// The scene's UI camera: the Flash stand-in's stage lives on it and goes with its scene, so what a
	/// page leaves on the stage is gone after a load (the Interface takes the new stage on each page).
	/// </summary>
	public static void BuildUICamera()
	{
		GameObject uiCamera = Placeholders.Obj("UICamera", null, Vector3.zero);
		uiCamera.AddComponent<Camera>();
		uiCamera.AddComponent<MovieClipOverlayCameraBehaviour>();
	}
}
