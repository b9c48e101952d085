/*
 * Drives the game's SWF-based user interface as a finite state machine. StartInterface registers
 * each page (loading, start page, in-game HUD, reward, negative reward, final reward, empty) with
 * enter, exec and exit callbacks, and setting State moves between them. A level start goes from
 * StartLevel to Loading, whose enter starts the LoadLevel coroutine; once the scene is in, it
 * moves on to StartPage or IngamePage as the stored StartLevelMessage says. Leaving play goes
 * through ReturnToOffgame, which loads an empty scene and lets the game manager's game-over type
 * pick a reward page. Progress is kept in PlayerPrefs through PlayerPersistentData, in-game popups
 * form a stack that pauses the master time source, and one full-screen fade clip is driven from
 * realtime timestamps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using pumpkin.display;
using pumpkin.events;
using pumpkin.swf;
using pumpkin.text;
using DALTETEC.Core;
using DALTETEC.Core.FSM;
using UnityEngine;

/// <summary>
/// Holds the display clips of whichever page is current; most clip fields are reassigned when their
/// page is entered, so until then they still point at the clip of the page visited last.
/// </summary>
public class OTR_Interface : FiniteStateMachine
{
	/// <summary>
	/// Passed through StartLevel, and SendMessage("StartLevel"), to say which level to load and
	/// where to land afterwards; LoadLevel also forwards it to the managers with
	/// OnLevelStarted_Managers.
	/// </summary>
	public class StartLevelMessage
	{
		/// <summary>
		/// Index into LevelNames; a negative value makes OnLoadingEnter load empty_scene with
		/// LevelId 0 instead.
		/// </summary>
		public int levelIndex;

		/// <summary>
		/// When true, LoadLevel ends on StartPage; when false, it goes straight to IngamePage.
		/// </summary>
		public bool goToStartPage = true;

		public StartLevelMessage(int _levelIndex, bool goToStartPage)
		{
			levelIndex = _levelIndex;
			this.goToStartPage = goToStartPage;
		}
	}

	/// <summary>
	/// Progress kept across sessions in PlayerPrefs: the level reached, the running total score,
	/// the best total ever set and whether the tutorial was shown. The constructor loads the stored
	/// values, and changes reach storage only when Save is called.
	/// </summary>
	public class PlayerPersistentData
	{
		private int currentLevel;

		private int totalScore;

		private int bestScore;

		private bool tutorialHasBeenShown;

		public bool TutorialHasBeenShown
		{
			get
			{
				return tutorialHasBeenShown;
			}
			set
			{
				tutorialHasBeenShown = value;
			}
		}

		/// <summary>
		/// Fields still hold their defaults here, so on a first run Load falls back to level 0 and
		/// scores of 0.
		/// </summary>
		public PlayerPersistentData()
		{
			Load();
		}

		public int GetTotalScore()
		{
			return totalScore;
		}

		/// <summary>
		/// Also raises bestScore when the new total beats it: with best 700, setting 900 makes best
		/// 900, while setting 300 leaves it at 700.
		/// </summary>
		public void SetTotalScore(int newTotalScore)
		{
			totalScore = newTotalScore;
			if (bestScore < totalScore)
			{
				bestScore = totalScore;
			}
		}

		public int GetCurrentLevel()
		{
			return currentLevel;
		}

		/// <summary>
		/// Increments first and then compares, so the counter keeps the new value either way; with
		/// LevelsCount 10, going from 9 to 10 returns true, meaning every level is done.
		/// </summary>
		public bool NextLevel()
		{
			if (OTR_Interface.LevelsCount == ++currentLevel)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Starts a new run; bestScore and the tutorial flag are kept.
		/// </summary>
		public void Reset()
		{
			currentLevel = 0;
			totalScore = 0;
		}

		/// <summary>
		/// Each read passes the field's current value as the default, so a key that was never saved
		/// leaves its field unchanged; the tutorial flag is stored as 1 or 0.
		/// </summary>
		public void Load()
		{
			currentLevel = PlayerPrefs.GetInt("cl", currentLevel);
			totalScore = PlayerPrefs.GetInt("ts", totalScore);
			Debug.Log("LOAD TOTAL SCORE" + totalScore);
			bestScore = PlayerPrefs.GetInt("bs", bestScore);
			tutorialHasBeenShown = ((PlayerPrefs.GetInt("tutorialShown", 0) == 1) ? true : false);
		}

		/// <summary>
		/// PlayerPrefs.Save writes the values out right away instead of leaving them pending until
		/// the application quits.
		/// </summary>
		public void Save()
		{
			PlayerPrefs.SetInt("cl", currentLevel);
			PlayerPrefs.SetInt("ts", totalScore);
			Debug.Log("SAVE TOTAL SCORE" + totalScore);
			PlayerPrefs.SetInt("bs", bestScore);
			PlayerPrefs.SetInt("tutorialShown", tutorialHasBeenShown ? 1 : 0);
			PlayerPrefs.Save();
		}
	}

	/// <summary>
	/// Parameters for CreateFlyier: the type picks which animated clip is built, the text is a
	/// translation key, and x and y place the clip inside the in-game HUD.
	/// </summary>
	public class FlyiersOptions
	{
		public enum FlyierType
		{
			GoodEnd,
			BadEnd,
			Bonus,
			Malus,
			MoreTime,
			HurryUp,
			Text,
			TextRight,
			ReadyGo,
			Points
		}

		public FlyierType type;

		public int x;

		public int y;

		public string flyierText;

		public FlyiersOptions(FlyierType _type, string _text, int _x, int _y)
		{
			type = _type;
			flyierText = _text;
			x = _x;
			y = _y;
		}
	}

	/// <summary>
	/// Language selector modes read by InitMultilinguageInterface and OnFlagsClick; the integer
	/// value of each member is also the frame the selector module is stopped on.
	/// </summary>
	public enum LangSelectorType
	{
		eng,
		mono,
		menu,
		popup
	}

	/// <summary>
	/// Request targets posted by LaunchLangEvent to record language events; which one is sent
	/// depends on the source language and on how many events have already gone out.
	/// </summary>
	private const string ontherungetaway_en_version_only = "http://ads.publisher.example/RealMedia/ads/adstream_sx.ads/publisher.example/ontherungetaway_en_version_only/184856@x01";

	private const string ontherungetaway_non_en = "http://ads.publisher.example/RealMedia/ads/adstream_sx.ads/publisher.example/ontherungetaway_non_en/184856@x01";

	private const string ontherungetaway_click_en_flag = "http://ads.publisher.example/RealMedia/ads/adstream_sx.ads/publisher.example/ontherungetaway_click_en_flag/184856@x01";

	private const string ontherungetaway_return_to_original_language = "http://ads.publisher.example/RealMedia/ads/adstream_sx.ads/publisher.example/ontherungetaway_return_to_original_language/184856@x01";

	private const string ontherungetaway_cs_version_only = "http://ads.publisher.example/RealMedia/ads/adstream_sx.ads/publisher.example/ontherungetaway_cs_version_only/184856@x01";

	private const string ontherungetaway_jp_version_only = "http://ads.publisher.example/RealMedia/ads/adstream_sx.ads/publisher.example/ontherungetaway_jp_version_only/184856@x01";

	private const string ontherungetaway_in_version_only = "http://ads.publisher.example/RealMedia/ads/adstream_sx.ads/publisher.example/ontherungetaway_in_version_only/184856@x01";

	/// <summary>
	/// Has to match the length of LevelNames; PlayerPersistentData.NextLevel compares the level
	/// counter against it.
	/// </summary>
	public static int LevelsCount = 10;

	/// <summary>
	/// Scene names indexed by level; CurrentLevel looks the loaded scene up here and gets -1 for
	/// any scene not listed, such as empty_scene.
	/// </summary>
	public static string[] LevelNames = new string[10] { "level_1", "level_2", "level_3", "level_4", "level_5", "level_6", "level_7", "level_8", "level_9", "level_10" };

	/// <summary>
	/// State ids passed to AddState and base.State. Void has do-nothing callbacks and holds the
	/// machine still while ReturnToOffgame loads a scene.
	/// </summary>
	public static int Void = -2;

	public static int Loading = -1;

	public static int StartPage = 0;

	public static int IngamePage = 1;

	public static int RewardPage = 2;

	public static int NegRewardPage = 3;

	public static int FinalRewardPage = 4;

	public static int EmptyPage = 5;

	protected Stage stage;

	protected PlayerPersistentData playerData;

	protected OTR_GameManager gameManager;

	protected OTR_SoundsManager soundsManager;

	protected OTR_OffgameSoundsManager offgameSoundsManager;

	protected VehicleTrackData humanTrackData;

	protected LocalizationUtils localizationUtils;

	/// <summary>
	/// Master-source time of the last press handled by OnBtnsClick; -1 until a button is pressed.
	/// </summary>
	protected float lastClickPressTime = -1f;

	/// <summary>
	/// Toggled by LockInput and UnlockInput; inside this class it gates only the language-flag
	/// handlers.
	/// </summary>
	protected bool inputEnabled = true;

	protected bool wrongWayActive;

	protected MovieClip wrongWayMc;

	/// <summary>
	/// Original colour of the time text, saved in OnIngameEnter so OnIngameExec can put it back
	/// after turning the text red.
	/// </summary>
	protected Color timeColor;

	protected bool energyLowShown;

	protected bool energyFinishedShown;

	/// <summary>
	/// Seconds between fill-bar frame swaps while energy is low; blinkFillBarTimer counts down from
	/// this and stays at -1 until the low-energy warning first fires.
	/// </summary>
	protected float fillBarBlinkFrequency = 0.3f;

	protected float blinkFillBarTimer = -1f;

	protected int blinkFillBarFrame = 1;

	protected MovieClip mcOffgame;

	protected MovieClip mcPopupOffgame;

	protected MovieClip mcPopup;

	protected int playButtonWidth = 80;

	protected int continueButtonWidth = 130;

	protected int playAgainButtonWidth = 160;

	protected int buttonsWidth = 160;

	protected int tryAgainButtonWidth = 140;

	protected TextField tfLevelLabel;

	protected TextField tfTotalScoreLabel;

	protected TextField tfTotalScore;

	protected TextField tfTimeSavedLabel;

	protected TextField tfTimeSavedScore;

	protected TextField tfTimeSavedTime;

	protected TextField tfCurrentScoreLabel;

	protected TextField tfCurrentScore;

	protected TextField tfEnergyLabel;

	protected TextField tfEnergy;

	protected TextField tfEnergyScore;

	protected MovieClip btMenu;

	protected MovieClip btBack;

	protected MovieClip btTryAgain;

	protected MovieClip btPlayAgain;

	protected MovieClip mcNorronorLogo;

	protected string currentStateLabel;

	/// <summary>
	/// Level score plus time and energy bonuses, computed in OnRewardEnter; the two fields below
	/// hold the bonus parts for the count-up animation.
	/// </summary>
	protected int totalGameScore;

	protected int timeSavedScore;

	protected int energySavedScore;

	/// <summary>
	/// Set by StartLevel, read by OnLoadingEnter and LoadLevel, and cleared when the Loading state
	/// is left.
	/// </summary>
	private OTR_Interface.StartLevelMessage startLevelMsg;

	private MovieClip mcLoadingBar;

	protected MovieClip mcStartpage;

	protected MovieClip mcBriefPage;

	protected MovieClip btPlaySP;

	protected MovieClip btContinueSP;

	protected MovieClip btMoreGames;

	protected MovieClip btHighscore;

	protected MovieClip mcBlackFade;

	protected MovieClip btPrev;

	protected MovieClip btNext;

	protected MovieClip mcLangFlags;

	protected MovieClip mcLanguageSelectorModule;

	/// <summary>
	/// Thirteen language flags for the menu and popup selectors; a clip's index here is how
	/// OnLangClick finds the language it stands for.
	/// </summary>
	protected MovieClip[] mcLang = new MovieClip[13];

	public LangSelectorType langSelType = LangSelectorType.mono;

	/// <summary>
	/// True until the first OnStartEnter finishes, so the popup selector opens by itself and the
	/// first language event is sent only on that first visit.
	/// </summary>
	public bool firstTimeInStartPage = true;

	protected MovieClip mcFlagMenuAnim;

	protected MovieClip mcFlagMenu;

	protected MovieClip mcFlagPopup;

	/// <summary>
	/// Set while the popup language selector is open; OnLangEnter then suppresses the hover overlay
	/// on the main flag.
	/// </summary>
	public bool disableInputForLang;

	/// <summary>
	/// Counts language events sent in mono mode, so each of the three is posted at most once and
	/// only in order.
	/// </summary>
	public int languageEventsCounter;

	protected MovieClip btContinue;

	/// <summary>
	/// Result of NextLevel in OnRewardEnter; true when the finished level was the last, which sends
	/// Continue to the final reward page instead of the next level.
	/// </summary>
	protected bool lastReward;

	protected float timeSavedScoreAnim;

	protected float energySavedScoreAnim;

	protected float totalGameScoreAnim;

	/// <summary>
	/// Count-up phase of the reward screen (1 time bonus, 2 energy bonus, 3 total, 4 done);
	/// rewardAnimTime is when the next tick may run, or -1 once finished.
	/// </summary>
	protected float rewardAnimStep;

	protected float rewardAnimTime;

	protected MovieClip mcRewardAnim;

	protected TextField tfTryAgainLabel;

	/// <summary>
	/// Score of the failed level, captured before gameManager.Score is set back to the saved total
	/// and sent as a highscore on the next frame.
	/// </summary>
	protected int submittedScore;

	protected MovieClip mcCredits;

	protected MovieClip mcIngame;

	protected MovieClip mcSpecialBar;

	protected MovieClip mcSpecialBarRight;

	protected MovieClip mcSpecialBarLeft;

	protected MovieClip mcSpecialBarIco;

	protected MovieClip mcSpecialBarIcoGlow;

	protected MovieClip mcPressXForSpecialWeapon;

	protected MovieClip mcDamageBar;

	protected MovieClip mcDamageBarFill;

	protected MovieClip mcDamageBarIco;

	protected MovieClip mcProgressBar;

	protected MovieClip btAudio;

	protected MovieClip btSoundOff;

	protected MovieClip btSoundOn;

	protected MovieClip btHelp;

	protected MovieClip btPlay;

	protected MovieClip btPause;

	protected MovieClip btQuit;

	protected TextField tfScoreLabel;

	protected TextField tfScore;

	protected TextField tfTimeLabel;

	protected TextField tfTime;

	protected MovieClip mcPopupIngame;

	protected MovieClip mcPopupTutorial;

	protected MovieClip btYes;

	protected MovieClip btNo;

	protected MovieClip btPlayPopup;

	protected MovieClip btPlayTutorial;

	protected MovieClip mcSvolaz;

	protected MovieClip mcSvolazCombo;

	protected bool dropActive;

	protected string comboString;

	protected float cheatTimer = -1f;

	/// <summary>
	/// Makes OnNegRewardExec run its one-off setup on its first frame after OnNegRewardEnter.
	/// </summary>
	protected bool firstTimeUpdate = true;

	protected OTR_SpecialWeaponTrigger specialWeaponRef;

	/// <summary>
	/// Recharge fraction scaled to the special bar's frame count on each update.
	/// </summary>
	protected float specialWeaponPercentage;

	protected Health healthRef;

	/// <summary>
	/// Last energy value shown on the damage bar; compared as an int, so fractional changes within
	/// the same whole number are ignored.
	/// </summary>
	protected float healthPerc;

	/// <summary>
	/// Track progress as a whole percentage, compared each frame so the progress bar moves only
	/// when the percentage changes.
	/// </summary>
	protected int trackPerc;

	/// <summary>
	/// Master-source time at which the special-weapon hint appeared, or -1 when no hint timer is
	/// running.
	/// </summary>
	protected float pressXForSpecialWeaponTime = -1f;

	/// <summary>
	/// Record whether the help and quit buttons currently have their listeners, so EnableBtnHelp
	/// and EnableBtnQuit add or remove them only on a real change.
	/// </summary>
	protected bool btHelpEnabled = true;

	protected bool btQuitEnabled = true;

	/// <summary>
	/// Realtime at which the tutorial popup opened; OnIngameExec closes it four seconds later. -1
	/// when none is open.
	/// </summary>
	protected float popupTutorialTime = -1f;

	protected MovieClip mcIntroMask;

	protected bool introMaskStopped;

	/// <summary>
	/// Every live flyer clip, so pausing and resuming can stop and replay them together and
	/// OnIngameExit can remove leftovers.
	/// </summary>
	protected List<MovieClip> flyiersList = new List<MovieClip>();

	/// <summary>
	/// Master-source time at which the final scene began; any value above zero makes OnIngameExec
	/// run UpdateFinalScene.
	/// </summary>
	protected float finalSceneStartTime;

	protected bool finalSceneFadeIn;

	protected bool finalSceneFadeOut;

	protected float finalSceneFadeOutTime;

	protected bool finalSceneCreditsDone;

	protected bool creditsSkipped;

	protected MovieClip mcOffgameHelp;

	protected MovieClip mcPopupOffgameHelp;

	protected MovieClip btHelpBack;

	protected MovieClip btHelpSoundOn;

	protected MovieClip btHelpSoundOff;

	protected MovieClip btHelpMenu;

	protected MovieClip btHelpHelp;

	/// <summary>
	/// Stack of open in-game popup names; the last node is the one on top and drawn.
	/// </summary>
	protected LinkedList<string> popups = new LinkedList<string>();

	protected MovieClip mcFade;

	/// <summary>
	/// Fade state shared by StartFadeOut, StartFadeIn and UpdateFade; _fadeEndTime at or below zero
	/// means no fade is running.
	/// </summary>
	protected float _fadeEndTime;

	protected float _fadeStartTime;

	protected float _fadeStartValue;

	protected float _fadeEndValue;

	public PlayerPersistentData PlayerData => playerData;

	/// <summary>
	/// Derived from the loaded scene name rather than from playerData, so it is -1 outside the
	/// level scenes.
	/// </summary>
	public int CurrentLevel => Array.IndexOf(LevelNames, Application.loadedLevelName);

	public bool InputEnabled => inputEnabled;

	public MovieClip Ingame => mcIngame;

	public float LastClickPressTime => lastClickPressTime;

	/// <summary>
	/// Binds the language selector inside the start page for the current langSelType. Every mode
	/// first puts the main flag on the current language's flag with its hover overlay hidden; the
	/// branch for the mode then decides which flag and which extra clips appear. Needs mcStartpage
	/// to exist already.
	/// </summary>
	private void InitMultilinguageInterface()
	{
		mcLanguageSelectorModule = mcStartpage.getChildByName<MovieClip>("mcLanguageSelectorModule");
		mcLangFlags = mcLanguageSelectorModule.getChildByName<MovieClip>("mcLangFlags");
		mcLanguageSelectorModule.gotoAndStop((int)langSelType);
		mcLangFlags.gotoAndStop(Localizations.Instance.currentLanguage.ToUpper());
		mcLangFlags.getChildByName<MovieClip>("mcFlagOver").visible = false;
		mcLangFlags.addEventListener(MouseEvent.CLICK, OnFlagsClick);
		mcLangFlags.addEventListener(MouseEvent.MOUSE_ENTER, OnLangEnter);
		mcLangFlags.addEventListener(MouseEvent.MOUSE_LEAVE, OnLangLeave);
		Debug.Log("@@@@ - Localizations.Instance.mcLanguage: " + Localizations.Instance.mcLanguage);
		// True when the source language, after CheckValidLanguage, is anything but English; the
		// mono selector is shown only in that case.
		bool notEnglish = !Localizations.Instance.CheckValidLanguage(Localizations.Instance.mcLanguage).Equals("en");
		switch (langSelType)
		{
		case LangSelectorType.mono:
			mcLanguageSelectorModule.visible = Localizations.Instance.mcLanguage != "en";
			mcLanguageSelectorModule.visible = notEnglish;
			// In mono mode the single flag shows the language a click would switch to: the source
			// language while another language is active, English while the source language is
			// active.
			if (Localizations.Instance.currentLanguage != Localizations.Instance.mcLanguage)
			{
				mcLangFlags.gotoAndStop(Localizations.Instance.mcLanguage.ToUpper());
			}
			else
			{
				mcLangFlags.gotoAndStop("EN");
			}
			mcLangFlags.getChildByName<MovieClip>("mcFlagOver").visible = false;
			// Events are posted only on the first start page visit; a non-English source sends the
			// non-English event and moves languageEventsCounter to 1, which lets OnFlagsClick send
			// the next one.
			if (firstTimeInStartPage)
			{
				if (Localizations.Instance.mcLanguage != "en" && notEnglish)
				{
					StartCoroutine(LaunchLangEvent(ontherungetaway_non_en));
					languageEventsCounter++;
				}
				else if (Localizations.Instance.mcLanguage == "jp")
				{
					StartCoroutine(LaunchLangEvent(ontherungetaway_jp_version_only));
				}
				else if (Localizations.Instance.mcLanguage == "cs")
				{
					StartCoroutine(LaunchLangEvent(ontherungetaway_cs_version_only));
				}
				else if (Localizations.Instance.mcLanguage == "in")
				{
					StartCoroutine(LaunchLangEvent(ontherungetaway_in_version_only));
				}
				else
				{
					StartCoroutine(LaunchLangEvent(ontherungetaway_en_version_only));
				}
			}
			break;
		// Menu mode: the flag list sits inside an animation that opens from frame 1 to its "stop"
		// label and closes to "end"; it starts closed and hidden.
		case LangSelectorType.menu:
			mcFlagMenuAnim = mcLanguageSelectorModule.getChildByName<MovieClip>("mcFlagMenuAnim");
			mcFlagMenuAnim.gotoAndStop(1);
			mcFlagMenu = mcFlagMenuAnim.getChildByName<MovieClip>("mcFlagMenu");
			for (int j = 0; j < mcLang.Length; j++)
			{
				// Child clips are named mcLang1 to mcLang13, and each is stopped on the frame
				// matching its position, whose label carries its language code.
				mcLang[j] = mcFlagMenu.getChildByName<MovieClip>("mcLang" + (j + 1));
				mcLang[j].gotoAndStop(j + 1);
				mcLang[j].addEventListener(MouseEvent.CLICK, OnLangClick);
				mcLang[j].addEventListener(MouseEvent.MOUSE_ENTER, OnLangEnter);
				mcLang[j].addEventListener(MouseEvent.MOUSE_LEAVE, OnLangLeave);
				mcLang[j].getChildByName<MovieClip>("mcFlagOver").visible = false;
			}
			mcFlagMenuAnim.visible = false;
			break;
		// Popup mode: the popup opens by itself on the first start page visit and blocks hover on
		// the main flag until closed by its close button or by a language choice.
		case LangSelectorType.popup:
			mcFlagPopup = mcLanguageSelectorModule.getChildByName<MovieClip>("mcFlagPopup");
			for (int i = 0; i < mcLang.Length; i++)
			{
				mcLang[i] = mcFlagPopup.getChildByName<MovieClip>("mcLang" + (i + 1));
				mcLang[i].gotoAndStop(i + 1);
				mcLang[i].addEventListener(MouseEvent.CLICK, OnLangClick);
				mcLang[i].addEventListener(MouseEvent.MOUSE_ENTER, OnLangEnter);
				mcLang[i].addEventListener(MouseEvent.MOUSE_LEAVE, OnLangLeave);
				mcLang[i].getChildByName<MovieClip>("mcFlagOver").visible = false;
			}
			mcFlagPopup.visible = firstTimeInStartPage;
			disableInputForLang = mcFlagPopup.visible;
			mcFlagPopup.getChildByName<MovieClip>("mcClosePopup").addEventListener(MouseEvent.CLICK, delegate
			{
				mcFlagPopup.visible = false;
				disableInputForLang = false;
			});
			break;
		// English-only mode forces the current language to English and hides the flag, removing
		// its listeners so it cannot be clicked.
		case LangSelectorType.eng:
			mcLangFlags.gotoAndStop("en");
			mcLangFlags.visible = false;
			Localizations.Instance.currentLanguage = "en";
			mcLangFlags.getChildByName<MovieClip>("mcFlagOver").visible = false;
			mcLangFlags.removeAllEventListeners(MouseEvent.CLICK);
			mcLangFlags.removeAllEventListeners(MouseEvent.MOUSE_ENTER);
			mcLangFlags.removeAllEventListeners(MouseEvent.MOUSE_LEAVE);
			break;
		}
	}

	/// <summary>
	/// Per-frame check for the menu selector: a left click that lands on no flag, neither in the
	/// list nor the main one, closes the menu at once without playing the closing animation.
	/// </summary>
	private void MultilanguageExec()
	{
		if (Input.GetMouseButtonDown(0) && langSelType == LangSelectorType.menu && !NotLangSelected() && !mcLangFlags.getChildByName<MovieClip>("mcFlagOver").visible)
		{
			mcFlagMenuAnim.gotoAndStop("end");
			mcFlagMenuAnim.visible = false;
		}
	}

	/// <summary>
	/// Returns true when any of the list flags shows its hover overlay, which is how the pointer
	/// being over one of them is detected. Needs mcLang filled, so only the menu and popup modes
	/// can use it.
	/// </summary>
	private bool NotLangSelected()
	{
		bool result = false;
		for (int i = 0; i < mcLang.Length; i++)
		{
			if (mcLang[i].getChildByName<MovieClip>("mcFlagOver").visible)
			{
				result = true;
			}
		}
		return result;
	}

	/// <summary>
	/// The clicked clip's current frame label is the language code: lowercased it becomes the
	/// language, uppercased it names the main flag's frame, so a label of De sets the language to
	/// de and the flag to DE.
	/// </summary>
	private void OnLangClick(CEvent evt)
	{
		if (!inputEnabled)
		{
			return;
		}
		MovieClip movieClip = evt.currentTarget as MovieClip;
		int langIndex = Array.IndexOf(mcLang, movieClip);
		Localizations.Instance.currentLanguage = mcLang[langIndex].currentLabel.ToLower();
		mcLangFlags.gotoAndStop(mcLang[langIndex].currentLabel.ToUpper());
		// The menu plays its closing animation and hides itself once it reaches "end".
		if (langSelType == LangSelectorType.menu)
		{
			mcFlagMenuAnim.gotoAndPlay("stop");
			mcFlagMenuAnim.addFrameScript("end", delegate
			{
				mcFlagMenuAnim.gotoAndStop("end");
				mcFlagMenuAnim.visible = false;
			});
		}
		if (langSelType == LangSelectorType.popup)
		{
			mcFlagPopup.visible = false;
			disableInputForLang = false;
		}
		Localizations.Instance.changeLanguage(mcLang[langIndex].currentLabel.ToLower());
		mcLangFlags.getChildByName<MovieClip>("mcFlagOver").visible = false;
	}

	/// <summary>
	/// Shows the hover overlay on the entered flag, except on the main flag while the popup
	/// selector is open.
	/// </summary>
	private void OnLangEnter(CEvent evt)
	{
		if (!inputEnabled)
		{
			return;
		}
		MovieClip movieClip = evt.currentTarget as MovieClip;
		if (!movieClip.name.Equals("mcLangFlags") || !disableInputForLang)
		{
			movieClip.getChildByName<MovieClip>("mcFlagOver").visible = true;
		}
	}

	private void OnLangLeave(CEvent evt)
	{
		if (inputEnabled)
		{
			MovieClip movieClip = evt.currentTarget as MovieClip;
			movieClip.getChildByName<MovieClip>("mcFlagOver").visible = false;
		}
	}

	/// <summary>
	/// Fire-and-forget request: a WWW built with a one-byte body is sent as a POST, and the
	/// coroutine waits for it only so the reply can be logged; its content and errors are ignored.
	/// </summary>
	private IEnumerator LaunchLangEvent(string langEvt)
	{
		WWW wwwLangEvent = new WWW(langEvt, new byte[1]);
		Debug.Log("LAUNCH EVENT: " + langEvt);
		yield return wwwLangEvent;
		Debug.Log("@@@ RESPONSE EVENT: " + langEvt);
	}

	/// <summary>
	/// A click on the main flag acts by mode: mono toggles between the source language and English,
	/// menu opens the list or, if it is already open at "stop", plays it closed, and popup opens
	/// the popup and blocks main-flag hover.
	/// </summary>
	private void OnFlagsClick(CEvent evt)
	{
		if (!inputEnabled)
		{
			return;
		}
		switch (langSelType)
		{
		case LangSelectorType.mono:
			mcLangFlags.getChildByName<MovieClip>("mcFlagOver").visible = false;
			// Worked sequence in mono mode with a non-English source: the first visit sends the
			// first event (counter 1); a click switches to English and sends the second (counter
			// 2); another click returns to the source and sends the third (counter 3). Later
			// toggles send nothing.
			if (Localizations.Instance.currentLanguage != Localizations.Instance.mcLanguage)
			{
				Localizations.Instance.changeLanguage(Localizations.Instance.mcLanguage);
				mcLangFlags.gotoAndStop("EN");
				if (languageEventsCounter == 2)
				{
					StartCoroutine(LaunchLangEvent(ontherungetaway_return_to_original_language));
					languageEventsCounter++;
				}
			}
			else if (Localizations.Instance.currentLanguage != "en")
			{
				Localizations.Instance.changeLanguage("en");
				mcLangFlags.gotoAndStop(Localizations.Instance.mcLanguage.ToUpper());
				if (languageEventsCounter == 1)
				{
					StartCoroutine(LaunchLangEvent(ontherungetaway_click_en_flag));
					languageEventsCounter++;
				}
			}
			break;
		case LangSelectorType.menu:
			if (mcFlagMenuAnim.currentLabel == "stop")
			{
				mcFlagMenuAnim.gotoAndPlay("stop");
				mcFlagMenuAnim.addFrameScript("end", delegate
				{
					mcFlagMenuAnim.gotoAndStop("end");
				});
			}
			else
			{
				mcFlagMenuAnim.visible = true;
				mcFlagMenuAnim.gotoAndPlay(1);
				mcFlagMenuAnim.addFrameScript("stop", delegate
				{
					mcFlagMenuAnim.gotoAndStop("stop");
				});
			}
			break;
		case LangSelectorType.popup:
			mcFlagPopup.visible = true;
			disableInputForLang = true;
			break;
		}
	}

	/// <summary>
	/// Waits until the end of the current frame and then closes the top popup only if it is a
	/// tutorial one, so a non-tutorial popup opened on top in the meantime is left alone.
	/// </summary>
	private IEnumerator DeferTutorialDone()
	{
		yield return new WaitForEndOfFrame();
		if (popups.Count > 0 && IsAPopupTutorial(popups.Last.Value))
		{
			RemovePopup();
		}
	}

	private void TutorialDone()
	{
		StartCoroutine(DeferTutorialDone());
	}

	/// <summary>
	/// Entry point for the interface: loads saved progress, finds the managers on the
	/// GameManagers-tagged object, adds this object and the localisation helper as language
	/// listeners and registers every page state. It ends by loading empty_scene and landing on the
	/// start page.
	/// </summary>
	private void StartInterface()
	{
		playerData = new PlayerPersistentData();
		gameManager = GameObject.FindGameObjectWithTag("GameManagers").GetComponent<OTR_GameManager>();
		offgameSoundsManager = GameObject.FindGameObjectWithTag("GameManagers").GetComponent<OTR_OffgameSoundsManager>();
		localizationUtils = GameObject.FindGameObjectWithTag("GameManagers").GetComponent<LocalizationUtils>();
		Localizations.Instance.initialize();
		Localizations.Instance.listeners.Add(base.gameObject);
		Localizations.Instance.listeners.Add(localizationUtils.gameObject);
		Debug.Log("START INTERFACE" + playerData.GetCurrentLevel() + "soundsma" + gameManager);
		MovieClipOverlayCameraBehaviour.overlayCameraName = "UICamera";
		stage = MovieClipOverlayCameraBehaviour.instance.stage;
		// Shared do-nothing callback for the Void state.
		Object<FiniteStateMachine.FSMObject, int>.Function function = delegate
		{
		};
		fsmObject.AddState(Void, function, function, function);
		fsmObject.AddState(EmptyPage, OnEmptyPageEnter, OnEmptyPageExec, OnEmptyPageExit);
		fsmObject.AddState(Loading, OnLoadingEnter, OnLoadingExec, OnLoadingExit);
		fsmObject.AddState(StartPage, OnStartEnter, OnStartExec, OnStartExit);
		fsmObject.AddState(IngamePage, OnIngameEnter, OnIngameExec, OnIngameExit);
		fsmObject.AddState(RewardPage, OnRewardEnter, OnRewardExec, OnRewardExit);
		fsmObject.AddState(NegRewardPage, OnNegRewardEnter, OnNegRewardExec, OnNegRewardExit);
		fsmObject.AddState(FinalRewardPage, OnFinalRewardEnter, OnFinalRewardExec, OnFinalRewardExit);
		StartLevel(new OTR_Interface.StartLevelMessage(-1, goToStartPage: true));
	}

	/// <summary>
	/// The message is stored before the state changes, because entering Loading reads it straight
	/// away.
	/// </summary>
	private void StartLevel(OTR_Interface.StartLevelMessage msg)
	{
		startLevelMsg = msg;
		base.State = Loading;
	}

	/// <summary>
	/// Picks the page after play: timeout or destruction goes to the negative reward page, a
	/// finished race to the reward page, and any other game-over type back to the start page.
	/// </summary>
	private void GoToReward()
	{
		Debug.Log("GoToReward...");
		if (gameManager.GameOverType == OTR_GameManager.GameOverTypes.Timeout || gameManager.GameOverType == OTR_GameManager.GameOverTypes.Damaged)
		{
			base.State = NegRewardPage;
		}
		else if (gameManager.GameOverType == OTR_GameManager.GameOverTypes.Finished)
		{
			base.State = RewardPage;
		}
		else
		{
			base.State = StartPage;
		}
	}

	private void GoToRewardCheat()
	{
		base.State = RewardPage;
	}

	/// <summary>
	/// Null checks let this run on pages where the in-game clips were never built. The paused popup
	/// is added only in game and only when no popup is open, so pausing under an existing popup
	/// does not stack another one.
	/// </summary>
	private void OnPause()
	{
		if (btPause != null)
		{
			btPause.visible = false;
			btPlay.visible = true;
		}
		PauseFlyiers();
		if (mcSpecialBarIcoGlow != null)
		{
			mcSpecialBarIcoGlow.stop();
		}
		if (mcCredits != null && mcCredits.visible)
		{
			mcCredits.stop();
		}
		if (mcDamageBarIco != null)
		{
			mcDamageBarIco.stop();
		}
		if (base.State == IngamePage && popups.Count == 0)
		{
			ShowPopup("paused");
		}
	}

	private void OnResume()
	{
		if (btPause != null)
		{
			btPause.visible = true;
			btPlay.visible = false;
		}
		if (mcSpecialBarIcoGlow != null)
		{
			mcSpecialBarIcoGlow.play();
		}
		// The credits resume only while they have not reached their "creditsEnd" label, so pausing
		// after the crawl ended does not start it again.
		if (mcCredits != null && mcCredits.visible && (mcCredits.currentLabel == null || (mcCredits.currentLabel != null && !mcCredits.currentLabel.Equals("creditsEnd"))))
		{
			mcCredits.play();
		}
		if (mcDamageBarIco != null && energyLowShown)
		{
			mcDamageBarIco.play();
		}
		UnpauseFlyiers();
	}

	private void UpdateScore(int score)
	{
		if (tfScore != null)
		{
			tfScore.text = StringUtils.FormatGroupSeparator(score, ",");
		}
	}

	/// <summary>
	/// Takes energy as a whole percentage, which is also the bar frame. In game, dropping to 30 or
	/// below fires the low-energy warning once (icon animation, fill blinking, flyer and sound);
	/// rising above 30 clears it, so the warning can fire again on the next drop.
	/// </summary>
	private void UpdateDamageBar(int healthPerc)
	{
		mcDamageBar.gotoAndStop(healthPerc);
		if (base.State == IngamePage)
		{
			if (healthPerc <= 30 && !energyLowShown)
			{
				energyLowShown = true;
				mcDamageBarIco.gotoAndPlay(1);
				blinkFillBarTimer = fillBarBlinkFrequency;
				CreateFlyier(new FlyiersOptions(FlyiersOptions.FlyierType.TextRight, "{energy_low}", Screen.width - 5, 520));
				soundsManager.SendMessage("PlayGeneralGameSound", OTR_SoundsManager.GeneralGameSounds.EnergyLow);
			}
			else if (energyLowShown && healthPerc > 30)
			{
				mcDamageBarIco.gotoAndStop(1);
				mcDamageBarFill.gotoAndStop(1);
				energyLowShown = false;
			}
			if (healthPerc <= 0 && !energyFinishedShown)
			{
				energyFinishedShown = true;
			}
			else
			{
				energyFinishedShown = false;
			}
		}
	}

	/// <summary>
	/// While energy is 30 or less, the fill alternates between frames 1 and 2 every
	/// fillBarBlinkFrequency seconds; the timer runs only once UpdateDamageBar has moved it off -1.
	/// Above 30, a fill left on frame 2 is put back to frame 1.
	/// </summary>
	private void UpdateBlinkFillBar()
	{
		if (healthPerc <= 30f)
		{
			if (blinkFillBarTimer >= 0f)
			{
				blinkFillBarTimer -= Time.deltaTime;
				if (blinkFillBarTimer < 0f)
				{
					blinkFillBarTimer = fillBarBlinkFrequency;
					if (mcDamageBarFill.currentFrame == 2)
					{
						blinkFillBarFrame = 1;
					}
					else
					{
						blinkFillBarFrame = 2;
					}
				}
			}
			mcDamageBarFill.gotoAndStop(blinkFillBarFrame);
		}
		else if (mcDamageBarFill.currentFrame == 2)
		{
			mcDamageBarFill.gotoAndStop(1);
		}
	}

	public void SetState(int state)
	{
		base.State = state;
	}

	/// <summary>
	/// Plays the briefing shown after Play on the start page: music stops, the two briefing texts
	/// are localised, a sound plays at three fixed frames and reaching "end" calls StopBlackScreen.
	/// The state stays StartPage meanwhile, which is why OnStartExec maps Space to OnSkipBrief.
	/// </summary>
	public void CreateBlackScreen()
	{
		mcBriefPage = new MovieClip("Flash/on_the_run.swf:mcBriefPageClass");
		offgameSoundsManager.SendMessage("StopMusic");
		stage.addChild(mcBriefPage);
		localizationUtils.AddTranslationText(mcBriefPage.getChildByName<MovieClip>("text1").getChildByName<TextField>("tfBrief1"), "{briefing_rob}");
		localizationUtils.AddTranslationText(mcBriefPage.getChildByName<MovieClip>("text2").getChildByName<TextField>("tfBrief1"), "{briefing_sheila}");
		mcBriefPage.gotoAndPlay(1);
		offgameSoundsManager.SendMessage("PlayAnimBg");
		mcBriefPage.addFrameScript(47, delegate
		{
			offgameSoundsManager.SendMessage("PlayAnimSound");
		});
		mcBriefPage.addFrameScript(221, delegate
		{
			offgameSoundsManager.SendMessage("PlayAnimSound");
		});
		mcBriefPage.addFrameScript(521, delegate
		{
			offgameSoundsManager.SendMessage("PlayAnimSound");
		});
		mcBriefPage.addFrameScript("end", StopBlackScreen);
		MovieClip movieClip = mcBriefPage.getChildByName<MovieClip>("btSkipBrief");
		localizationUtils.AddTranslationButton(movieClip, "{skip}", LocalizedButton.ButtonType.small, LocalizedButton.Alignment.left, true, true);
		SetupButton(movieClip);
	}

	/// <summary>
	/// Jumping to the "end" label skips the rest of the briefing; the null check covers Space
	/// pressed on the start page when no briefing is playing.
	/// </summary>
	private void OnSkipBrief()
	{
		if (mcBriefPage != null)
		{
			offgameSoundsManager.SendMessage("SkipBrief");
			mcBriefPage.gotoAndStop("end");
		}
	}

	/// <summary>
	/// Removes the finished briefing and starts the saved level directly in game; SendMessage
	/// reaches the private StartLevel on this object's components.
	/// </summary>
	public void StopBlackScreen(CEvent evt)
	{
		MovieClip movieClip = evt.currentTarget as MovieClip;
		movieClip.gotoAndStop("end");
		stage.removeChild(movieClip);
		base.gameObject.SendMessage("StartLevel", new StartLevelMessage(playerData.GetCurrentLevel(), goToStartPage: false));
		mcBriefPage = null;
	}

	/// <summary>
	/// Builds a fresh offgame overlay stopped on the given page label and rebinds the navigation,
	/// menu and logo buttons to it. Each call adds another overlay to the stage, so the exit
	/// handler of the calling page has to remove mcOffgame.
	/// </summary>
	public void InitOffgame(string offgameLabel)
	{
		mcOffgame = new MovieClip("Flash/on_the_run.swf:mcOffgameClass");
		stage.addChild(mcOffgame);
		mcPopupOffgame = mcOffgame.getChildByName<MovieClip>("mcPopupOffgame");
		mcPopupOffgame.gotoAndStop(offgameLabel);
		InitNavBarButtons(mcOffgame);
		btMenu = mcOffgame.getChildByName<MovieClip>("btMenu");
		SetupOffgameButton(btMenu);
		mcNorronorLogo = mcOffgame.getChildByName<MovieClip>("mcNorronorLogo");
		if (!mcNorronorLogo.hasEventListener(MouseEvent.CLICK))
		{
			mcNorronorLogo.addEventListener(MouseEvent.CLICK, OnOffgameBtnsClick);
		}
	}

	/// <summary>
	/// Unlike SetupButton, this checks for existing listeners first, so calling it again on the
	/// same clip does not register the handlers twice. The txt argument is not read.
	/// </summary>
	public void SetupOffgameButton(MovieClip mc, string txt = "")
	{
		mc.gotoAndStop("up");
		if (!mc.hasEventListener(MouseEvent.MOUSE_DOWN))
		{
			mc.addEventListener(MouseEvent.MOUSE_DOWN, OnOffgameBtnsClick);
		}
		if (!mc.hasEventListener(MouseEvent.MOUSE_ENTER))
		{
			mc.addEventListener(MouseEvent.MOUSE_ENTER, OnOffgameBtnsEnter);
		}
		if (!mc.hasEventListener(MouseEvent.MOUSE_LEAVE))
		{
			mc.addEventListener(MouseEvent.MOUSE_LEAVE, OnOffgameBtnsLeave);
		}
	}

	public void OnTranslationBtnsEnter(LocalizedButton bt)
	{
	}

	public void OnTranslationBtnsLeave(LocalizedButton bt)
	{
	}

	/// <summary>
	/// Dispatches clicks from localised buttons by their clip name. Continue, Continue from the
	/// start page and Try Again all restart at playerData's current level, which OnRewardEnter has
	/// already advanced after a win.
	/// </summary>
	public void OnTranslationBtnsClick(LocalizedButton bt)
	{
		offgameSoundsManager.SendMessage("PlayClick");
		switch (bt.mc.name)
		{
		case "btContinue":
			if (lastReward)
			{
				base.State = FinalRewardPage;
			}
			else
			{
				base.gameObject.SendMessage("StartLevel", new StartLevelMessage(playerData.GetCurrentLevel(), goToStartPage: false));
			}
			break;
		case "btContinueSP":
			base.gameObject.SendMessage("StartLevel", new StartLevelMessage(playerData.GetCurrentLevel(), goToStartPage: false));
			break;
		case "btPlayAgain":
			base.State = StartPage;
			break;
		case "btTryAgain":
			base.gameObject.SendMessage("StartLevel", new StartLevelMessage(playerData.GetCurrentLevel(), goToStartPage: false));
			break;
		// On the start page Back hides the help overlay and moves the navigation bindings back to
		// the start page clip; on the reward pages it hides the separate help overlay.
		case "btBack":
			if (base.State == StartPage)
			{
				mcOffgame.visible = false;
				btHelp.visible = true;
				InitNavBarButtons(mcStartpage);
			}
			else if (base.State == RewardPage || base.State == NegRewardPage || base.State == FinalRewardPage)
			{
				HideOffgameHelp();
			}
			break;
		// Play starts a new run: progress is reset and saved before the briefing, so a later
		// Continue from the start page begins at level 0.
		case "btPlaySP":
			playerData.Reset();
			playerData.Save();
			gameManager.Score = 0;
			CreateBlackScreen();
			break;
		case "btSkipCredits":
			OnSkipFinalScene();
			break;
		case "btSkipBrief":
			OnSkipBrief();
			break;
		case "btMoreGames":
			Application.ExternalEval("window.open('http://www.publisher.example','_blank')");
			break;
		}
	}

	/// <summary>
	/// Handles the offgame menu, logo and highscore buttons; the logo opens an external page in a
	/// new browser window through the page's JavaScript, except during play.
	/// </summary>
	public void OnOffgameBtnsClick(CEvent evt)
	{
		MovieClip movieClip = evt.currentTarget as MovieClip;
		movieClip.gotoAndStop("dn");
		offgameSoundsManager.SendMessage("PlayClick");
		switch (movieClip.name)
		{
		case "btMenu":
			base.State = StartPage;
			break;
		case "mcNorronorLogo":
		case "mcNorronor":
			if (base.State != IngamePage)
			{
				Application.ExternalEval("window.open('http://www.publisher.example','_blank')");
			}
			break;
		case "btHighScore":
			// Asks the managers for the highscore list with a HighscoreData built from 0 and an
			// empty string.
			GameObject.FindGameObjectWithTag("GameManagers").SendMessage("ShowHighscores", new NorronorAPIManager.HighscoreData(0u, string.Empty));
			break;
		}
	}

	public void OnOffgameBtnsEnter(CEvent evt)
	{
		MovieClip movieClip = evt.currentTarget as MovieClip;
		movieClip.gotoAndStop("ov");
	}

	public void OnOffgameBtnsLeave(CEvent evt)
	{
		MovieClip movieClip = evt.currentTarget as MovieClip;
		movieClip.gotoAndStop("up");
	}

	/// <summary>
	/// Puts a small button and its three named parts (right, left, fill) on the same frame label,
	/// such as up, ov or dn.
	/// </summary>
	public void SetSmallButtonChildrenState(MovieClip mc, string stateLabel)
	{
		mc.gotoAndStop(stateLabel);
		mc.getChildByName<MovieClip>("mcButtonSmallRightUp").gotoAndStop(stateLabel);
		mc.getChildByName<MovieClip>("mcButtonSmallLeftUp").gotoAndStop(stateLabel);
		mc.getChildByName<MovieClip>("mcButtonSmallFillUp").gotoAndStop(stateLabel);
	}

	/// <summary>
	/// The loading bar has two phases: frames 0 to 10 while the scene is still streaming, then 10
	/// to 100 while it loads. For example streaming at 0.47 shows frame 5, and load progress 0.5
	/// shows 10 + 45 = 55. The parent gets OnLoadNewLevel before the load starts.
	/// </summary>
	private IEnumerator LoadLevel(string name)
	{
		while (!Application.CanStreamedLevelBeLoaded(name))
		{
			float streamPerc = Application.GetStreamProgressForLevel(name);
			mcLoadingBar.gotoAndStop(Mathf.RoundToInt(streamPerc * 10f));
			yield return new WaitForEndOfFrame();
		}
		base.transform.parent.SendMessage("OnLoadNewLevel");
		AsyncOperation asyncOp = Application.LoadLevelAsync(name);
		while (!asyncOp.isDone)
		{
			mcLoadingBar.gotoAndStop(10 + Mathf.RoundToInt(asyncOp.progress * 90f));
			yield return new WaitForEndOfFrame();
		}
		// One more frame lets the new scene's objects start before the managers are told the level
		// has started.
		yield return new WaitForEndOfFrame();
		GameObject.FindGameObjectWithTag("GameManagers").SendMessage("OnLevelStarted_Managers", startLevelMsg);
		// startLevelMsg is read before State changes, because leaving Loading clears it.
		if (startLevelMsg.goToStartPage)
		{
			base.State = StartPage;
		}
		else
		{
			base.State = IngamePage;
		}
	}

	private void GoToOffgame()
	{
		StartCoroutine(ReturnToOffgame("empty_scene"));
	}

	/// <summary>
	/// Holds the machine in Void, loads empty_scene, then removes the fade and lets GoToReward pick
	/// the page. Before the load, the GameManagers object's parent is detached from its own parent,
	/// which makes that parent a root object.
	/// </summary>
	private IEnumerator ReturnToOffgame(string name)
	{
		base.State = Void;
		Debug.Log("ReturnToOffgame " + name);
		while (!Application.CanStreamedLevelBeLoaded(name))
		{
			yield return new WaitForEndOfFrame();
		}
		Debug.Log("LoadLevelAsync " + name);
		GameObject.FindGameObjectWithTag("GameManagers").transform.parent.parent = null;
		AsyncOperation asyncOp = Application.LoadLevelAsync(name);
		while (!asyncOp.isDone)
		{
			yield return new WaitForEndOfFrame();
		}
		Debug.Log("WaitForEndOfFrame1 ");
		yield return new WaitForEndOfFrame();
		Debug.Log("WaitForEndOfFrame done");
		ResetFade();
		GoToReward();
	}

	/// <summary>
	/// Covers the screen with the fade clip for the empty page; the clip is scaled and offset by
	/// half the screen size and removed again on exit.
	/// </summary>
	private void OnEmptyPageEnter(FiniteStateMachine.FSMObject self, float time)
	{
		MovieClipOverlayCameraBehaviour.overlayCameraName = "UICamera";
		stage = MovieClipOverlayCameraBehaviour.instance.stage;
		Debug.Log("################# OnEmptyPageEnter");
		mcFade = new MovieClip("Flash/Utils.swf:mcFadeClass");
		mcFade.scaleX = Screen.width / 2f;
		mcFade.scaleY = Screen.height / 2f;
		mcFade.x = -Screen.width / 2f;
		mcFade.y = -Screen.height / 2f;
		mcFade.alpha = 100f;
		stage.addChild(mcFade);
	}

	private void OnEmptyPageExec(FiniteStateMachine.FSMObject self, float time)
	{
	}

	private void OnEmptyPageExit(FiniteStateMachine.FSMObject self, float time)
	{
		stage.removeChild(mcFade);
		Debug.Log("################# OnEmptyPageExit");
	}

	/// <summary>
	/// Shows the loading overlay with navigation hidden and starts loading: a negative level index
	/// loads empty_scene with LevelId 0, any other the scene LevelNames gives for that index.
	/// </summary>
	private void OnLoadingEnter(FiniteStateMachine.FSMObject self, float time)
	{
		InitOffgame("loading");
		localizationUtils.AddTranslationText(mcPopupOffgame.getChildByName<TextField>("tfLoading"), "{loading}");
		localizationUtils.AddTranslationText(mcPopupOffgame.getChildByName<TextField>("tfHelp1"), "{help1}");
		localizationUtils.AddTranslationText(mcPopupOffgame.getChildByName<TextField>("tfHelp2"), "{help2}");
		HideNavBarButtons(mcOffgame);
		btMenu.visible = false;
		mcLoadingBar = mcPopupOffgame.getChildByName<MovieClip>("mcLoadingBar");
		mcLoadingBar.gotoAndStop(1);
		if (startLevelMsg.levelIndex < 0)
		{
			gameManager.LevelId = 0;
			StartCoroutine(LoadLevel("empty_scene"));
		}
		else
		{
			gameManager.LevelId = startLevelMsg.levelIndex;
			StartCoroutine(LoadLevel(LevelNames[startLevelMsg.levelIndex]));
		}
	}

	private void OnLoadingExec(FiniteStateMachine.FSMObject self, float time)
	{
	}

	private void OnLoadingExit(FiniteStateMachine.FSMObject self, float time)
	{
		startLevelMsg = null;
	}

	/// <summary>
	/// Builds the loading overlay with its bar on frame 100 and every navigation and back button
	/// hidden; does nothing when the overlay camera has no stage.
	/// </summary>
	private void InitFade()
	{
		MovieClipOverlayCameraBehaviour.overlayCameraName = "UICamera";
		stage = MovieClipOverlayCameraBehaviour.instance.stage;
		if (stage != null)
		{
			InitOffgame("loading");
			btBack = mcPopupOffgame.getChildByName<MovieClip>("btBack");
			HideNavBarButtons(mcOffgame);
			btMenu.visible = false;
			btBack.visible = false;
			mcLoadingBar = mcPopupOffgame.getChildByName<MovieClip>("mcLoading");
			mcLoadingBar.gotoAndStop(100);
		}
	}

	/// <summary>
	/// Plays mcBlackFade from one label and has it stop and remove itself from the stage when it
	/// reaches the other.
	/// </summary>
	private void PlayFade(string labelToPlay, string labelToStop)
	{
		mcBlackFade.gotoAndStop(labelToPlay);
		mcBlackFade.play();
		mcBlackFade.addFrameScript(labelToStop, StopFade);
	}

	private void StopFade(CEvent evt)
	{
		MovieClip movieClip = evt.currentTarget as MovieClip;
		movieClip.stop();
		stage.removeChild(movieClip);
	}

	/// <summary>
	/// Builds the start page: menu buttons are localised and a hidden help overlay is prepared for
	/// btHelp. Continue shows only for a saved level from 1 to LevelsCount - 1, so a new or
	/// finished run hides it, and the game score is set back to the saved total.
	/// </summary>
	private void OnStartEnter(FiniteStateMachine.FSMObject self, float time)
	{
		Debug.Log("STARTPAGE enter");
		offgameSoundsManager.SendMessage("PlayMusic");
		MovieClipOverlayCameraBehaviour.overlayCameraName = "UICamera";
		stage = MovieClipOverlayCameraBehaviour.instance.stage;
		// StartFadeOut(0) gives an end time equal to the start time, so UpdateFade jumps straight
		// to opaque; StartFadeIn(0.5) then fades from 1 to 0 over half a second.
		InitializeFade();
		StartFadeOut(0f);
		UpdateFade();
		StartFadeIn(0.5f);
		mcStartpage = new MovieClip("Flash/on_the_run.swf:mcStartpageClass");
		mcStartpage.gotoAndStop("start");
		stage.addChild(mcStartpage);
		MovieClip mc = mcStartpage.getChildByName<MovieClip>("mcMenuButtons");
		btHighscore = mcStartpage.getChildByName<MovieClip>("btHighScore");
		btPlaySP = mc.getChildByName<MovieClip>("btPlaySP");
		btContinueSP = mc.getChildByName<MovieClip>("btContinueSP");
		btMoreGames = mc.getChildByName<MovieClip>("btMoreGames");
		btMoreGames.mouseChildrenEnabled = true;
		localizationUtils.AddTranslationButton(btPlaySP, "{sp_play}", LocalizedButton.ButtonType.big, LocalizedButton.Alignment.center, true, false);
		localizationUtils.AddTranslationButton(btContinueSP, "{sp_continue}", LocalizedButton.ButtonType.small, LocalizedButton.Alignment.center, true, false);
		btContinueSP.visible = playerData.GetCurrentLevel() >= 1 && playerData.GetCurrentLevel() < LevelsCount;
		btHighscore.visible = true;
		mcNorronorLogo = mcStartpage.getChildByName<MovieClip>("mcNorronor");
		if (!mcNorronorLogo.hasEventListener(MouseEvent.CLICK))
		{
			mcNorronorLogo.addEventListener(MouseEvent.CLICK, OnOffgameBtnsClick);
		}
		SetupOffgameButton(btHighscore);
		localizationUtils.AddTranslationButton(btMoreGames, "{moregames}", LocalizedButton.ButtonType.small, LocalizedButton.Alignment.center, true, false);
		InitOffgame("help");
		localizationUtils.AddTranslationText(mcPopupOffgame.getChildByName<TextField>("tfHelp1"), "{help1}");
		localizationUtils.AddTranslationText(mcPopupOffgame.getChildByName<TextField>("tfHelp2"), "{help2}");
		mcOffgame.visible = false;
		btBack = mcPopupOffgame.getChildByName<MovieClip>("btBack");
		localizationUtils.AddTranslationButton(btBack, "{back}", LocalizedButton.ButtonType.small, LocalizedButton.Alignment.left, false, false);
		InitNavBarButtons(mcStartpage);
		gameManager.Score = playerData.GetTotalScore();
		// Runs before firstTimeInStartPage is cleared, so the automatic popup and first language
		// event happen only on the first visit.
		InitMultilinguageInterface();
		firstTimeInStartPage = false;
	}

	private void OnStartExec(FiniteStateMachine.FSMObject self, float time)
	{
		if (Input.GetKeyDown(KeyCode.Space))
		{
			OnSkipBrief();
		}
		UpdateFade();
		MultilanguageExec();
	}

	/// <summary>
	/// Removes the start page listeners and clips and the fade clip, and unblocks language hover in
	/// case the popup selector was left open.
	/// </summary>
	private void OnStartExit(FiniteStateMachine.FSMObject self, float time)
	{
		RemoveAllEventFromButton(btPlaySP);
		RemoveAllEventFromButton(btContinueSP);
		RemoveAllEventFromButton(btBack);
		RemoveAllEventFromButton(btMoreGames);
		stage.removeChild(mcStartpage);
		stage.removeChild(mcOffgame);
		ResetFade();
		disableInputForLang = false;
	}

	/// <summary>
	/// Builds the reward page and commits the result before the animation plays. Worked example:
	/// energy 80, time 42.7 and score 1,500 give an energy bonus of 800, a time bonus of (int)42.7
	/// * 10 = 420 and a total of 2,720. That total is stored with SetTotalScore, the level advanced
	/// and saved, and the game score set from the stored total.
	/// </summary>
	private void OnRewardEnter(FiniteStateMachine.FSMObject self, float time)
	{
		MovieClipOverlayCameraBehaviour.overlayCameraName = "UICamera";
		stage = MovieClipOverlayCameraBehaviour.instance.stage;
		Debug.Log("ON REWARD ENTER");
		offgameSoundsManager.SendMessage("PlayMusic");
		InitOffgame("reward");
		InitOffgameHelp();
		mcRewardAnim = mcPopupOffgame.getChildByName<MovieClip>("mcRewardAnim");
		tfLevelLabel = mcRewardAnim.getChildByName<MovieClip>("mcLevelLabel").getChildByName<TextField>("tfLevelLabel");
		tfCurrentScore = mcRewardAnim.getChildByName<MovieClip>("mcCurrentScore").getChildByName<TextField>("tfCurrentScore");
		tfCurrentScoreLabel = mcRewardAnim.getChildByName<MovieClip>("mcCurrentScore").getChildByName<TextField>("tfCurrentScoreLabel");
		tfTimeSavedLabel = mcRewardAnim.getChildByName<MovieClip>("mcTimeSaved").getChildByName<TextField>("tfTimeSavedLabel");
		tfTimeSavedTime = mcRewardAnim.getChildByName<MovieClip>("mcTimeSaved").getChildByName<TextField>("tfTimeSavedTime");
		tfTimeSavedScore = mcRewardAnim.getChildByName<MovieClip>("mcTimeSaved").getChildByName<TextField>("tfTimeSavedScore");
		tfEnergyLabel = mcRewardAnim.getChildByName<MovieClip>("mcEnergySaved").getChildByName<TextField>("tfEnergyLabel");
		tfEnergy = mcRewardAnim.getChildByName<MovieClip>("mcEnergySaved").getChildByName<TextField>("tfEnergy");
		tfEnergyScore = mcRewardAnim.getChildByName<MovieClip>("mcEnergySaved").getChildByName<TextField>("tfEnergyScore");
		tfTotalScoreLabel = mcRewardAnim.getChildByName<MovieClip>("mcTotalScore").getChildByName<TextField>("tfTotalScoreLabel");
		tfTotalScore = mcRewardAnim.getChildByName<MovieClip>("mcTotalScore").getChildByName<TextField>("tfTotalScore");
		// Uses the level before NextLevel advances it, plus one, so level index 2 shows the level
		// 3 completed text.
		localizationUtils.AddTranslationText(tfLevelLabel, "{reward_level" + (playerData.GetCurrentLevel() + 1) + "_completed}");
		localizationUtils.AddTranslationText(tfCurrentScoreLabel, "{reward_current_score}");
		localizationUtils.AddTranslationText(tfTimeSavedLabel, "{reward_time_saved}");
		localizationUtils.AddTranslationText(tfTotalScoreLabel, "{reward_totalscore}");
		localizationUtils.AddTranslationText(tfEnergyLabel, "{reward_energy_saved}");
		btContinue = mcPopupOffgame.getChildByName<MovieClip>("btContinue");
		localizationUtils.AddTranslationButton(btContinue, "{sp_continue}", LocalizedButton.ButtonType.small, LocalizedButton.Alignment.left, true, false);
		int energy = (int)healthRef.Energy;
		int score = gameManager.Score;
		float gameplayTime = gameManager.GameplayTime;
		energySavedScore = energy * 10;
		timeSavedScore = (int)gameplayTime * 10;
		totalGameScore = score + timeSavedScore + energySavedScore;
		tfCurrentScore.text = StringUtils.FormatGroupSeparator(score, ",");
		tfTimeSavedTime.text = StringUtils.MillisecondsToTime(gameplayTime, false);
		tfTimeSavedScore.text = "0";
		tfTotalScore.text = StringUtils.FormatGroupSeparator(score, ",");
		tfEnergy.text = energy + "%";
		tfEnergyScore.text = "0";
		playerData.SetTotalScore(totalGameScore);
		lastReward = playerData.NextLevel();
		playerData.Save();
		gameManager.Score = playerData.GetTotalScore();
		timeSavedScoreAnim = 0f;
		energySavedScoreAnim = 0f;
		totalGameScoreAnim = score;
		rewardAnimStep = 1f;
		rewardAnimTime = time + 1.5f;
		offgameSoundsManager.SendMessage("PlayRewardSound", OTR_OffgameSoundsManager.RewardSounds.RewardAnim);
	}

	/// <summary>
	/// Counts the three reward values up in order. A phase runs only while its frame label is
	/// showing, adds one master-source delta times 2750 per tick and ticks every 0.025 s; on
	/// reaching its target it clamps, plays the clip on to the next label and waits 0.7 s. Space
	/// skips ahead at any time, to the final page after the last level and otherwise to the next
	/// level.
	/// </summary>
	private void OnRewardExec(FiniteStateMachine.FSMObject self, float time)
	{
		if (rewardAnimTime > 0f)
		{
			float countStepTime = 0.025f;
			float stepPauseTime = 0.7f;
			float countSpeed = 2750f;
			if (time > rewardAnimTime)
			{
				if (rewardAnimStep == 1f && mcRewardAnim.currentLabel != null && mcRewardAnim.currentLabel.Equals("step1"))
				{
					timeSavedScoreAnim += TimeManager.Instance.MasterSource.DeltaTime * countSpeed;
					if (timeSavedScoreAnim >= timeSavedScore)
					{
						timeSavedScoreAnim = timeSavedScore;
						rewardAnimStep += 1f;
						rewardAnimTime = time + stepPauseTime;
						mcRewardAnim.play();
						offgameSoundsManager.SendMessage("PlayRewardSound", OTR_OffgameSoundsManager.RewardSounds.RewardAnim);
						offgameSoundsManager.SendMessage("PlayRewardSound", OTR_OffgameSoundsManager.RewardSounds.RewardCounterEnd);
					}
					else
					{
						rewardAnimTime = time + countStepTime;
						offgameSoundsManager.SendMessage("PlayRewardSound", OTR_OffgameSoundsManager.RewardSounds.RewardCounter);
					}
					tfTimeSavedScore.text = StringUtils.FormatGroupSeparator((int)timeSavedScoreAnim, ",");
				}
				else if (rewardAnimStep == 2f && mcRewardAnim.currentLabel != null && mcRewardAnim.currentLabel.Equals("step2"))
				{
					energySavedScoreAnim += TimeManager.Instance.MasterSource.DeltaTime * countSpeed;
					if (energySavedScoreAnim >= energySavedScore)
					{
						energySavedScoreAnim = energySavedScore;
						rewardAnimStep += 1f;
						rewardAnimTime = time + stepPauseTime;
						mcRewardAnim.play();
						offgameSoundsManager.SendMessage("PlayRewardSound", OTR_OffgameSoundsManager.RewardSounds.RewardAnim);
						offgameSoundsManager.SendMessage("PlayRewardSound", OTR_OffgameSoundsManager.RewardSounds.RewardCounterEnd);
					}
					else
					{
						rewardAnimTime = time + countStepTime;
						offgameSoundsManager.SendMessage("PlayRewardSound", OTR_OffgameSoundsManager.RewardSounds.RewardCounter);
					}
					tfEnergyScore.text = StringUtils.FormatGroupSeparator((int)energySavedScoreAnim, ",");
				}
				else if (rewardAnimStep == 3f && mcRewardAnim.currentLabel != null && mcRewardAnim.currentLabel.Equals("step3"))
				{
					totalGameScoreAnim += TimeManager.Instance.MasterSource.DeltaTime * countSpeed;
					if (totalGameScoreAnim >= totalGameScore)
					{
						totalGameScoreAnim = totalGameScore;
						rewardAnimStep += 1f;
						rewardAnimTime = -1f;
						offgameSoundsManager.SendMessage("PlayRewardSound", OTR_OffgameSoundsManager.RewardSounds.RewardCounterTotalScoreEnd);
					}
					else
					{
						rewardAnimTime = time + countStepTime;
						offgameSoundsManager.SendMessage("PlayRewardSound", OTR_OffgameSoundsManager.RewardSounds.RewardCounter);
					}
					tfTotalScore.text = StringUtils.FormatGroupSeparator((int)totalGameScoreAnim, ",");
				}
			}
		}
		if (!Input.GetKeyDown(KeyCode.Space))
		{
			return;
		}
		if (lastReward)
		{
			base.State = FinalRewardPage;
		}
		else
		{
			base.gameObject.SendMessage("StartLevel", new StartLevelMessage(playerData.GetCurrentLevel(), goToStartPage: false));
		}
	}

	/// <summary>
	/// Removes both overlays built on entry; mcOffgameHelp is cleared so a removed clip is not used
	/// again.
	/// </summary>
	private void OnRewardExit(FiniteStateMachine.FSMObject self, float time)
	{
		mcOffgame.visible = false;
		stage.removeChild(mcOffgame);
		stage.removeChild(mcOffgameHelp);
		mcOffgameHelp = null;
		Debug.Log("ON REWARD EXIT");
	}

	/// <summary>
	/// Builds the failure page with a destroyed-car or time-up title and the level's score. That
	/// score goes to submittedScore and the game score returns to the saved total, so the failed
	/// level's points do not carry over.
	/// </summary>
	private void OnNegRewardEnter(FiniteStateMachine.FSMObject self, float time)
	{
		MovieClipOverlayCameraBehaviour.overlayCameraName = "UICamera";
		stage = MovieClipOverlayCameraBehaviour.instance.stage;
		Debug.Log("ON NEGATIVE REWARD ENTER");
		offgameSoundsManager.SendMessage("PlayMusic");
		InitOffgame("negreward");
		InitOffgameHelp();
		MovieClip movieClip = mcPopupOffgame.getChildByName<MovieClip>("mcNegRewardAnim");
		tfLevelLabel = movieClip.getChildByName<MovieClip>("mcLevelLabel").getChildByName<TextField>("tfLevelLabel");
		tfTryAgainLabel = mcPopupOffgame.getChildByName<TextField>("tfTryAgainLabel");
		tfTotalScoreLabel = movieClip.getChildByName<MovieClip>("mcTotalScore").getChildByName<TextField>("tfTotalScoreLabel");
		tfTotalScore = movieClip.getChildByName<MovieClip>("mcTotalScore").getChildByName<TextField>("tfTotalScore");
		btTryAgain = mcPopupOffgame.getChildByName<MovieClip>("btTryAgain");
		localizationUtils.AddTranslationButton(btTryAgain, "{try_again}", LocalizedButton.ButtonType.small, LocalizedButton.Alignment.left, true, false);
		localizationUtils.AddTranslationText(tfTotalScoreLabel, "{reward_totalscore}");
		if (gameManager.GameOverType == OTR_GameManager.GameOverTypes.Damaged)
		{
			localizationUtils.AddTranslationText(tfLevelLabel, "{car_destroyed}");
		}
		else
		{
			localizationUtils.AddTranslationText(tfLevelLabel, "{time_s_up}");
		}
		tfTotalScore.text = StringUtils.FormatGroupSeparator(gameManager.Score, ",");
		submittedScore = gameManager.Score;
		gameManager.Score = playerData.GetTotalScore();
		cheatTimer = -1f;
		offgameSoundsManager.SendMessage("PlayRewardSound", OTR_OffgameSoundsManager.RewardSounds.RewardAnim);
		ResetFade();
		firstTimeUpdate = true;
	}

	/// <summary>
	/// The first frame hides Try Again, menu and help and sends the highscore; the buttons come
	/// back through ShowContinueButtons, and Space retries only once Try Again is visible.
	/// </summary>
	private void OnNegRewardExec(FiniteStateMachine.FSMObject self, float time)
	{
		if (Input.GetKeyDown(KeyCode.Space) && btTryAgain.visible)
		{
			base.gameObject.SendMessage("StartLevel", new StartLevelMessage(playerData.GetCurrentLevel(), goToStartPage: false));
		}
		if (firstTimeUpdate)
		{
			firstTimeUpdate = false;
			btTryAgain.visible = false;
			btMenu.visible = false;
			btHelp.visible = false;
			GameObject.FindGameObjectWithTag("GameManagers").SendMessage("SaveHighscore", submittedScore);
		}
	}

	private void OnNegRewardExit(FiniteStateMachine.FSMObject self, float time)
	{
		mcOffgame.visible = false;
		stage.removeChild(mcOffgame);
		stage.removeChild(mcOffgameHelp);
		mcOffgameHelp = null;
		Debug.Log("ON REWARD EXIT");
	}

	/// <summary>
	/// Closes the run after the last level: shows the total, resets and saves progress so the next
	/// run starts at level 0, sends the score as a highscore, and hides Play Again, menu and help
	/// until ShowContinueButtons.
	/// </summary>
	private void OnFinalRewardEnter(FiniteStateMachine.FSMObject self, float time)
	{
		MovieClipOverlayCameraBehaviour.overlayCameraName = "UICamera";
		stage = MovieClipOverlayCameraBehaviour.instance.stage;
		Debug.Log("ON FINAL REWARD ENTER");
		offgameSoundsManager.SendMessage("StopMusic");
		offgameSoundsManager.SendMessage("PlayEndGame");
		InitOffgame("finalreward");
		InitOffgameHelp();
		MovieClip movieClip = mcPopupOffgame.getChildByName<MovieClip>("mcFinalRewardAnim");
		tfLevelLabel = movieClip.getChildByName<MovieClip>("mcLevelLabel").getChildByName<TextField>("tfLevelLabel");
		tfTotalScoreLabel = movieClip.getChildByName<MovieClip>("mcTotalScore").getChildByName<TextField>("tfTotalScoreLabel");
		tfTotalScore = movieClip.getChildByName<MovieClip>("mcTotalScore").getChildByName<TextField>("tfTotalScore");
		localizationUtils.AddTranslationText(tfLevelLabel, "{all_levels_completed}");
		localizationUtils.AddTranslationText(tfTotalScoreLabel, "{reward_totalscore}");
		tfTotalScore.text = StringUtils.FormatGroupSeparator(gameManager.Score, ",");
		btPlayAgain = mcPopupOffgame.getChildByName<MovieClip>("btPlayAgain");
		localizationUtils.AddTranslationButton(btPlayAgain, "{play_again}", LocalizedButton.ButtonType.small, LocalizedButton.Alignment.left, true, false);
		playerData.Reset();
		playerData.Save();
		int score = gameManager.Score;
		btPlayAgain.visible = false;
		btMenu.visible = false;
		btHelp.visible = false;
		GameObject.FindGameObjectWithTag("GameManagers").SendMessage("SaveHighscore", score);
		cheatTimer = -1f;
		offgameSoundsManager.SendMessage("PlayRewardSound", OTR_OffgameSoundsManager.RewardSounds.RewardAnim);
	}

	private void OnFinalRewardExec(FiniteStateMachine.FSMObject self, float time)
	{
		if (Input.GetKeyDown(KeyCode.Space) && btPlayAgain.visible)
		{
			base.State = StartPage;
		}
	}

	private void OnFinalRewardExit(FiniteStateMachine.FSMObject self, float time)
	{
		mcOffgame.visible = false;
		stage.removeChild(mcOffgame);
		Debug.Log("ON FINAL REWARD EXIT");
		stage.removeChild(mcOffgameHelp);
		mcOffgameHelp = null;
	}

	/// <summary>
	/// Adds the level intro overlay, centred, at child index 1 of the stage, with the briefing text
	/// for the current level plus one.
	/// </summary>
	public void ShowIntroMask()
	{
		mcIntroMask = new MovieClip("Flash/on_the_run.swf:mcIntroMaskClass");
		string label = "{briefing_level" + (playerData.GetCurrentLevel() + 1) + "}";
		localizationUtils.AddTranslationText(mcIntroMask.getChildByName<MovieClip>("mcIntroText").getChildByName<TextField>("tfLabel"), label);
		introMaskStopped = false;
		mcIntroMask.x = Screen.width * 0.5f;
		mcIntroMask.y = Screen.height * 0.5f;
		stage.addChildAt(mcIntroMask, 1);
	}

	/// <summary>
	/// Holds the intro overlay on frame 1 and marks it stopped, so closing the tutorial popup can
	/// resume it.
	/// </summary>
	public void StopIntroMask()
	{
		if (mcIntroMask != null)
		{
			introMaskStopped = true;
			mcIntroMask.gotoAndStop(1);
		}
	}

	public void ResumeIntroMask()
	{
		if (mcIntroMask != null)
		{
			introMaskStopped = false;
			mcIntroMask.gotoAndPlay(1);
		}
	}

	public void HideIntroMask()
	{
		if (mcIntroMask != null)
		{
			mcIntroMask.visible = false;
			stage.removeChild(mcIntroMask);
			mcIntroMask = null;
		}
	}

	/// <summary>
	/// Rebinds the help and sound buttons to the ones inside the given clip and shows the sound
	/// button that matches the setting: On while sounds are active, Off otherwise.
	/// </summary>
	public void InitNavBarButtons(MovieClip mc)
	{
		btSoundOff = mc.getChildByName<MovieClip>("btSoundOff");
		btSoundOn = mc.getChildByName<MovieClip>("btSoundOn");
		btHelp = mc.getChildByName<MovieClip>("btHelp");
		SetupButton(btHelp);
		btHelpEnabled = true;
		SetupButton(btSoundOff);
		SetupButton(btSoundOn);
		btSoundOn.visible = SoundsManager.Instance.SoundsActive;
		btSoundOff.visible = !SoundsManager.Instance.SoundsActive;
	}

	public void HideNavBarButtons(MovieClip mc)
	{
		btHelp.visible = (btSoundOn.visible = (btSoundOff.visible = false));
	}

	/// <summary>
	/// The yes and no buttons are fetched with the popup on frame 1, and the popup's play button
	/// with it on frame 2; the popup then starts hidden.
	/// </summary>
	public void InitIngamePopup()
	{
		mcPopupIngame = mcIngame.getChildByName<MovieClip>("mcPopupIngame");
		mcPopupIngame.gotoAndStop(1);
		btYes = mcPopupIngame.getChildByName<MovieClip>("btYes");
		btNo = mcPopupIngame.getChildByName<MovieClip>("btNo");
		SetupButton(btYes);
		SetupButton(btNo);
		mcPopupIngame.gotoAndStop(2);
		btPlayPopup = mcPopupIngame.getChildByName<MovieClip>("btPlayPopup");
		SetupButton(btPlayPopup);
		mcPopupIngame.visible = false;
	}

	/// <summary>
	/// Shows a popup by name. firstTime pushes it and pauses the master time source; a redisplay
	/// only redraws. The opening animation plays only when no popup was open before. Tutorial-named
	/// popups use a separate clip or none and disable help while on top; "tutorial" also disables
	/// play, pause and quit and starts the four-second auto-close.
	/// </summary>
	protected void ShowPopup(string name, bool firstTime)
	{
		bool noPopupShown = 0 == popups.Count;
		if (firstTime)
		{
			popups.AddLast(name);
			TimeManager.Instance.MasterSource.Pause();
		}
		if (IsAPopupTutorial(name))
		{
			if ("tutorial" == name)
			{
				mcPopupIngame.gotoAndStop("help");
				mcPopupIngame.visible = false;
				mcPopupTutorial.visible = true;
				popupTutorialTime = Time.realtimeSinceStartup;
				DisableButton(btPlay);
				DisableButton(btPause);
				DisableButton(btQuit);
				Debug.Log("popupTutorialTime " + popupTutorialTime);
			}
			else
			{
				mcPopupIngame.gotoAndStop("help");
				mcPopupIngame.visible = false;
				mcPopupTutorial.visible = false;
			}
		}
		else
		{
			mcPopupIngame.visible = true;
			mcPopupTutorial.visible = false;
		}
		if (noPopupShown)
		{
			mcPopupIngame.gotoAndPlay(1);
			mcPopupIngame.addFrameScript("stop", delegate
			{
				mcPopupIngame.gotoAndStop("stop");
			});
		}
		else
		{
			mcPopupIngame.gotoAndStop("stop");
		}
		Debug.Log("ShowPopup " + name);
		switch (name)
		{
		case "paused":
			mcPopupIngame.gotoAndStop("paused");
			btPlayPopup.visible = true;
			localizationUtils.AddTranslationText(mcPopupIngame.getChildByName<TextField>("tfPopup"), "{ingame_paused}");
			break;
		case "quit":
			mcPopupIngame.gotoAndStop("quit");
			btPlayPopup.visible = false;
			localizationUtils.AddTranslationText(mcPopupIngame.getChildByName<TextField>("tfPopup"), "{ingame_quit}");
			break;
		case "help":
		case "first_tutorial":
			mcPopupIngame.gotoAndStop("help");
			localizationUtils.AddTranslationText(mcPopupIngame.getChildByName<TextField>("tfHelp1"), "{help1}");
			localizationUtils.AddTranslationText(mcPopupIngame.getChildByName<TextField>("tfHelp2"), "{help2}");
			break;
		case "tutorial":
			localizationUtils.AddTranslationText(mcPopupTutorial.getChildByName<TextField>("tfHelp1"), "{help1}");
			localizationUtils.AddTranslationText(mcPopupTutorial.getChildByName<TextField>("tfHelp2"), "{help2}");
			localizationUtils.AddTranslationText(mcPopupTutorial.getChildByName<TextField>("tfHelp3"), "{help3}");
			break;
		}
		if (IsAPopupTutorial(name))
		{
			EnableBtnHelp(_enable: false);
		}
	}

	/// <summary>
	/// A popup already in the stack moves to the top without pausing again; otherwise it is pushed
	/// and pauses time. Each name therefore appears at most once, and each push is matched by one
	/// Resume in RemovePopup.
	/// </summary>
	public void ShowPopup(string name)
	{
		LinkedListNode<string> linkedListNode = popups.Find(name);
		if (linkedListNode != null)
		{
			popups.Remove(linkedListNode);
			popups.AddLast(linkedListNode);
			ShowPopup(name, firstTime: false);
		}
		else
		{
			ShowPopup(name, firstTime: true);
		}
	}

	/// <summary>
	/// Pops the top popup, hides it, resumes the master time source once and redraws the next popup
	/// if any remain. Closing "tutorial" also resumes a stopped intro mask. Returns the removed
	/// name, or null when the stack was empty.
	/// </summary>
	public string RemovePopup()
	{
		if (popups.Count == 0)
		{
			return null;
		}
		string value = popups.Last.Value;
		popups.RemoveLast();
		mcPopupIngame.visible = false;
		switch (value)
		{
		case "paused":
			btPlayPopup.visible = false;
			break;
		case "tutorial":
			mcPopupTutorial.visible = false;
			if (introMaskStopped)
			{
				ResumeIntroMask();
			}
			break;
		case "popup_tutorial":
			mcPopupTutorial.visible = false;
			break;
		}
		TimeManager.Instance.MasterSource.Resume();
		if (IsAPopupTutorial(value))
		{
			EnableBtnHelp(_enable: true);
		}
		if (popups.Count > 0)
		{
			ShowPopup(popups.Last.Value, firstTime: false);
		}
		return value;
	}

	/// <summary>
	/// Substring test, so "tutorial", "first_tutorial" and "popup_tutorial" all count.
	/// </summary>
	protected bool IsAPopupTutorial(string name)
	{
		return name.IndexOf("tutorial") > -1;
	}

	protected bool IsAQuitPopup(string name)
	{
		return name.IndexOf("quit") > -1;
	}

	public void RemoveAllEventFromButton(MovieClip m)
	{
		m.removeAllEventListeners(MouseEvent.MOUSE_DOWN);
		m.removeAllEventListeners(MouseEvent.MOUSE_ENTER);
		m.removeAllEventListeners(MouseEvent.MOUSE_LEAVE);
	}

	/// <summary>
	/// Adds the listeners without checking for existing ones; EnableBtnHelp and EnableBtnQuit use
	/// their flags to call it only when the state changes.
	/// </summary>
	public void SetupButton(MovieClip mc)
	{
		mc.gotoAndStop("up");
		mc.addEventListener(MouseEvent.MOUSE_DOWN, OnBtnsClick);
		mc.addEventListener(MouseEvent.MOUSE_ENTER, OnBtnsEnter);
		mc.addEventListener(MouseEvent.MOUSE_LEAVE, OnBtnsLeave);
	}

	/// <summary>
	/// Removes this class's handlers and shows the "gh" frame; SetupButton reverses it.
	/// </summary>
	public void DisableButton(MovieClip mc)
	{
		mc.removeEventListener(MouseEvent.MOUSE_DOWN, OnBtnsClick);
		mc.removeEventListener(MouseEvent.MOUSE_ENTER, OnBtnsEnter);
		mc.removeEventListener(MouseEvent.MOUSE_LEAVE, OnBtnsLeave);
		mc.gotoAndStop("gh");
	}

	/// <summary>
	/// Builds the flyer clip for the option's type, localises its text (and the effect copy when
	/// the clip has one), inserts it at child index 8 of the HUD and plays it; at its "end" label
	/// StopFlyier removes it.
	/// </summary>
	public void CreateFlyier(FlyiersOptions flyierOptions)
	{
		MovieClip movieClip = new MovieClip();
		switch (flyierOptions.type)
		{
		case FlyiersOptions.FlyierType.GoodEnd:
			movieClip = new MovieClip("Flash/on_the_run.swf:mcSvolazTopMedAnimClass");
			break;
		case FlyiersOptions.FlyierType.BadEnd:
		case FlyiersOptions.FlyierType.HurryUp:
		case FlyiersOptions.FlyierType.ReadyGo:
			movieClip = new MovieClip("Flash/on_the_run.swf:mcSvolazTopBigAnimClass");
			break;
		case FlyiersOptions.FlyierType.Bonus:
		case FlyiersOptions.FlyierType.Malus:
		case FlyiersOptions.FlyierType.MoreTime:
		case FlyiersOptions.FlyierType.Text:
			movieClip = new MovieClip("Flash/on_the_run.swf:mcSvolazBottomSmallAnimClass");
			break;
		case FlyiersOptions.FlyierType.TextRight:
			movieClip = new MovieClip("Flash/on_the_run.swf:mcSvolazTextBottomRightClass");
			break;
		case FlyiersOptions.FlyierType.Points:
			movieClip = new MovieClip("Flash/on_the_run.swf:mcSvolazScoreLeftClass");
			break;
		}
		movieClip.x = flyierOptions.x;
		movieClip.y = flyierOptions.y;
		TextField textField = movieClip.getChildByName<MovieClip>("mcText").getChildByName<TextField>("tfLabel");
		localizationUtils.AddTranslationText(textField, flyierOptions.flyierText);
		if (movieClip.getChildByName<MovieClip>("mcTextFX") != null)
		{
			localizationUtils.AddTranslationText(movieClip.getChildByName<MovieClip>("mcTextFX").getChildByName<TextField>("tfLabel"), flyierOptions.flyierText);
		}
		mcIngame.addChildAt(movieClip, 8);
		movieClip.gotoAndPlay(1);
		flyiersList.Add(movieClip);
		movieClip.addFrameScript("end", StopFlyier);
	}

	/// <summary>
	/// Takes a finished flyer out of the list and out of whatever parent holds it.
	/// </summary>
	public void StopFlyier(CEvent evt)
	{
		MovieClip movieClip = evt.currentTarget as MovieClip;
		movieClip.gotoAndStop("end");
		movieClip.visible = false;
		flyiersList.Remove(movieClip);
		movieClip.parent.removeChild(movieClip);
	}

	/// <summary>
	/// The wrong-way flyer goes on the stage rather than the HUD and is named so that
	/// StopWrongWayFlyier can find it again by name.
	/// </summary>
	private void CreateWrongWayFlyier()
	{
		MovieClip movieClip = new MovieClip("Flash/on_the_run.swf:mcSvolazWrongWayClass");
		TextField textField = movieClip.getChildByName<MovieClip>("mcText").getChildByName<TextField>("tfLabel");
		textField.textFormat.color = Color.red;
		localizationUtils.AddTranslationText(textField, "{wrong_way}");
		movieClip.name = "wrongWayFlyier";
		movieClip.x = Screen.width * 0.5f;
		movieClip.y = Screen.height * 0.3f;
		flyiersList.Add(movieClip);
		stage.addChild(movieClip);
		wrongWayMc = movieClip;
	}

	private void StopWrongWayFlyier()
	{
		stage.getChildByName<MovieClip>("wrongWayFlyier").visible = false;
		flyiersList.Remove(stage.getChildByName<MovieClip>("wrongWayFlyier"));
		stage.removeChild(stage.getChildByName<MovieClip>("wrongWayFlyier"));
		wrongWayMc = null;
	}

	public void SetIngameInterfaceVisibility(bool visible = true)
	{
		tfScoreLabel.visible = visible;
		tfScore.visible = visible;
		tfTimeLabel.visible = visible;
		tfTime.visible = visible;
	}

	/// <summary>
	/// Stops every flyer; the wrong-way flyer is also hidden while paused and shown again by
	/// UnpauseFlyiers.
	/// </summary>
	private void PauseFlyiers()
	{
		if (flyiersList.Count > 0)
		{
			foreach (MovieClip flyiers in flyiersList)
			{
				flyiers.stop();
			}
		}
		if (wrongWayActive && wrongWayMc != null)
		{
			wrongWayMc.visible = false;
		}
	}

	private void UnpauseFlyiers()
	{
		if (flyiersList.Count > 0)
		{
			foreach (MovieClip flyiers in flyiersList)
			{
				flyiers.play();
			}
		}
		if (wrongWayActive && wrongWayMc != null)
		{
			wrongWayMc.visible = true;
		}
	}

	/// <summary>
	/// Binds or unbinds help only when the state changes, so repeated calls do not stack listeners.
	/// </summary>
	private void EnableBtnHelp(bool _enable)
	{
		if (btHelpEnabled != _enable)
		{
			if (_enable)
			{
				SetupButton(btHelp);
			}
			else
			{
				DisableButton(btHelp);
			}
			btHelpEnabled = _enable;
		}
	}

	private void EnableBtnQuit(bool _enable)
	{
		if (btQuitEnabled != _enable)
		{
			if (_enable)
			{
				SetupButton(btQuit);
			}
			else
			{
				DisableButton(btQuit);
			}
			btQuitEnabled = _enable;
		}
	}

	/// <summary>
	/// Builds the in-game HUD for a loaded level: finds the player's track data, special weapon and
	/// health, creates credits, intro mask, popups and fade (snapped to black, then faded in over 2
	/// s), and sets up the time, score, special, damage and progress displays before adding the HUD
	/// to the stage. It then starts a new session on the game manager.
	/// </summary>
	private void OnIngameEnter(FiniteStateMachine.FSMObject self, float time)
	{
		Debug.Log("INGAME PAGE");
		soundsManager = GameObject.Find("OTR_SoundsManager").GetComponent<OTR_SoundsManager>();
		offgameSoundsManager.SendMessage("PlayMusic");
		humanTrackData = GameObject.FindGameObjectWithTag("Player").GetComponentInChildren<VehicleTrackData>();
		specialWeaponRef = GameObject.FindGameObjectWithTag("Player").GetComponentInChildren<OTR_SpecialWeaponTrigger>();
		specialWeaponPercentage = specialWeaponRef.GetRechargePercentage();
		healthRef = GameObject.FindGameObjectWithTag("Player").GetComponentInChildren<Health>();
		healthPerc = healthRef.Energy;
		mcIngame = new MovieClip("Flash/on_the_run.swf:mcIngameClass");
		InitNavBarButtons(mcIngame);
		MovieClipOverlayCameraBehaviour.overlayCameraName = "UICamera";
		stage = MovieClipOverlayCameraBehaviour.instance.stage;
		InitCredits();
		ShowIntroMask();
		InitIngamePopup();
		InitializeFade();
		StartFadeOut(0f);
		UpdateFade();
		StartFadeIn(2f);
		flyiersList = new List<MovieClip>();
		mcNorronorLogo = mcIngame.getChildByName<MovieClip>("mcNorronorLogo");
		if (!mcNorronorLogo.hasEventListener(MouseEvent.CLICK))
		{
			mcNorronorLogo.addEventListener(MouseEvent.CLICK, OnOffgameBtnsClick);
		}
		mcPopupTutorial = mcIngame.getChildByName<MovieClip>("mcPopupTutorial");
		mcPopupTutorial.visible = false;
		popupTutorialTime = -1f;
		tfTimeLabel = mcIngame.getChildByName<MovieClip>("mcTime").getChildByName<TextField>("tfTimeLabel");
		localizationUtils.AddTranslationText(tfTimeLabel, "{hud_time}");
		tfTime = mcIngame.getChildByName<MovieClip>("mcTime").getChildByName<TextField>("tfTime");
		tfTime.text = StringUtils.MillisecondsToTime(gameManager.GameplayTime, false);
		timeColor = tfTime.textFormat.color;
		tfScoreLabel = mcIngame.getChildByName<MovieClip>("mcScore").getChildByName<TextField>("tfScoreLabel");
		localizationUtils.AddTranslationText(tfScoreLabel, "{hud_score}");
		tfScore = mcIngame.getChildByName<MovieClip>("mcScore").getChildByName<TextField>("tfScore");
		tfScore.text = gameManager.Score.ToString();
		mcSpecialBar = mcIngame.getChildByName<MovieClip>("mcSpecialBar");
		mcSpecialBarLeft = mcSpecialBar.getChildByName<MovieClip>("mcSpecialBarLeft");
		mcSpecialBarRight = mcSpecialBar.getChildByName<MovieClip>("mcSpecialBarRight");
		mcSpecialBarIco = mcSpecialBar.getChildByName<MovieClip>("mcSpecialBarIco");
		mcSpecialBarIco.gotoAndStop(2);
		mcSpecialBarIcoGlow = mcSpecialBarIco.getChildByName<MovieClip>("mcSpecialBarIcoGlow");
		// The recharge fraction times 100 picks the starting frame.
		mcSpecialBarLeft.gotoAndStop((int)(specialWeaponRef.GetRechargePercentage() * 100f));
		mcSpecialBarRight.gotoAndStop((int)(specialWeaponRef.GetRechargePercentage() * 100f));
		mcSpecialBarIco.gotoAndStop(1);
		mcPressXForSpecialWeapon = mcIngame.getChildByName<MovieClip>("mcSvolazPressSpecialWeapon");
		TextField textField = mcPressXForSpecialWeapon.getChildByName<MovieClip>("mcPressSpecialText").getChildByName<TextField>("tfHelp2");
		localizationUtils.AddTranslationText(textField, "{ingame_press_x}");
		mcPressXForSpecialWeapon.visible = false;
		pressXForSpecialWeaponTime = -1f;
		mcDamageBar = mcIngame.getChildByName<MovieClip>("mcDamageBar");
		mcDamageBarIco = mcDamageBar.getChildByName<MovieClip>("mcDamageBarIcoGlow");
		mcDamageBarFill = mcDamageBar.getChildByName<MovieClip>("mcDamageFill");
		mcDamageBarFill.gotoAndStop(1);
		mcDamageBar.gotoAndStop(100);
		mcDamageBarIco.gotoAndStop(1);
		mcProgressBar = mcIngame.getChildByName<MovieClip>("mcProgressBar");
		mcProgressBar.gotoAndStop(1);
		stage.addChild(mcIngame);
		InitIngamePopup();
		btPlay = mcIngame.getChildByName<MovieClip>("btPlay");
		btPause = mcIngame.getChildByName<MovieClip>("btPause");
		btQuit = mcIngame.getChildByName<MovieClip>("btQuit");
		SetupButton(btPlay);
		SetupButton(btPause);
		SetupButton(btQuit);
		btQuitEnabled = true;
		btPlay.visible = false;
		gameManager.SendMessage("NewSession");
		trackPerc = (int)(gameManager.GetPlayerTrackPerc() * 100f);
		finalSceneStartTime = -1f;
	}

	/// <summary>
	/// Shows or hides the time, score, special, damage and progress parts of the HUD together.
	/// </summary>
	private void HideShowIngame(bool _visible)
	{
		mcIngame.getChildByName<MovieClip>("mcTime").visible = _visible;
		mcIngame.getChildByName<MovieClip>("mcScore").visible = _visible;
		mcIngame.getChildByName<MovieClip>("mcIcoTime").visible = _visible;
		mcIngame.getChildByName<MovieClip>("mcIcoScore").visible = _visible;
		mcProgressBar.visible = _visible;
		mcSpecialBar.visible = _visible;
		mcDamageBar.visible = _visible;
	}

	/// <summary>
	/// Pops every popup and reopens the last tutorial-named one popped, the deepest in the stack.
	/// Example: with tutorial under paused, both are removed and tutorial is shown again, which
	/// pushes it and pauses time once more.
	/// </summary>
	private void RemoveAllPopupsExceptTutorial()
	{
		string tutorial = null;
		string popup = null;
		for (popup = RemovePopup(); popup != null; popup = RemovePopup())
		{
			if (IsAPopupTutorial(popup))
			{
				tutorial = popup;
			}
		}
		if (tutorial != null)
		{
			ShowPopup(tutorial);
		}
	}

	/// <summary>
	/// Arms the end-of-game sequence; the next OnIngameExec calls UpdateFinalScene because
	/// finalSceneStartTime is now positive.
	/// </summary>
	private void StartFinalScene()
	{
		offgameSoundsManager.SendMessage("PlayCreditMusic");
		finalSceneStartTime = TimeManager.Instance.MasterSource.TotalTime;
		finalSceneFadeIn = false;
		finalSceneFadeOut = false;
		finalSceneCreditsDone = false;
		creditsSkipped = false;
		if (mcNorronorLogo != null)
		{
			mcNorronorLogo.visible = false;
		}
	}

	/// <summary>
	/// Adds the credits crawl to the stage hidden on frame 1, with its two lines localised and its
	/// skip button localised and bound with SetupButton.
	/// </summary>
	private void InitCredits()
	{
		mcCredits = new MovieClip("Flash/on_the_run.swf:mcTitleCrawlClass");
		stage.addChild(mcCredits);
		mcCredits.visible = false;
		mcCredits.gotoAndStop(1);
		TextField textField = mcCredits.getChildByName<MovieClip>("mcCrawlDALTETEC").getChildByName<TextField>("tfLabel");
		TextField textField2 = mcCredits.getChildByName<MovieClip>("mcCrawlMC").getChildByName<TextField>("tfLabel2");
		localizationUtils.AddTranslationText(textField, "{credits_developed_by}");
		localizationUtils.AddTranslationText(textField2, "{credits_for}");
		MovieClip movieClip = mcCredits.getChildByName<MovieClip>("btSkipCredits");
		localizationUtils.AddTranslationButton(movieClip, "{skip}", LocalizedButton.ButtonType.small, LocalizedButton.Alignment.left, true, true);
		SetupButton(movieClip);
	}

	/// <summary>
	/// Stops the credits and sets creditsSkipped, which UpdateFinalScene turns into the fade out.
	/// </summary>
	private void OnSkipFinalScene()
	{
		creditsSkipped = true;
		mcCredits.stop();
	}

	/// <summary>
	/// Runs the final sequence on master-source time: during the first second the music volume
	/// rises from 0 to 1, then the screen fades in, the credits start and the top buttons move to y
	/// = -100. When the credits reach "creditsEnd" or are skipped, a one-second fade out lowers the
	/// volume back towards 0 and then GoToOffgame is broadcast.
	/// </summary>
	private void UpdateFinalScene(float time)
	{
		Debug.Log("UpdateFinalScene");
		if (!finalSceneFadeIn)
		{
			if (time - finalSceneStartTime > 1f)
			{
				StartFadeIn(1f);
				finalSceneFadeIn = true;
				LevelRoot.Instance.BroadcastMessage("FinalSceneStarted");
				mcCredits.visible = true;
				mcCredits.gotoAndPlay(1);
				btHelp.y = (btSoundOn.y = (btSoundOff.y = (btQuit.y = (btPause.y = (btPlay.y = -100f)))));
			}
			offgameSoundsManager.SetMusicVolume(Mathf.Clamp01(time - finalSceneStartTime));
		}
		if (!finalSceneCreditsDone && mcCredits.currentLabel != null && mcCredits.currentLabel.Equals("creditsEnd"))
		{
			finalSceneCreditsDone = true;
		}
		if (finalSceneCreditsDone || creditsSkipped)
		{
			if (!finalSceneFadeOut)
			{
				finalSceneFadeOut = true;
				finalSceneFadeOutTime = time;
				StartFadeOut(1f);
			}
			if (finalSceneFadeOut)
			{
				if (time - finalSceneFadeOutTime >= 1f)
				{
					// Reached on each update once a full second has passed since the fade out
					// began.
					LevelRoot.Instance.BroadcastMessage("GoToOffgame");
				}
				else
				{
					offgameSoundsManager.SetMusicVolume(1f - (time - finalSceneFadeOutTime));
				}
			}
		}
		if (!creditsSkipped && Input.GetKeyDown(KeyCode.Space))
		{
			OnSkipFinalScene();
		}
	}

	/// <summary>
	/// Per-frame HUD update: final scene and fade, tutorial auto-close, the P key, special bar,
	/// damage bar, progress bar, time text and wrong-way detection.
	/// </summary>
	private void OnIngameExec(FiniteStateMachine.FSMObject self, float time)
	{
		if (finalSceneStartTime > 0f)
		{
			UpdateFinalScene(time);
		}
		UpdateFade();
		// Realtime is used here because the master time source is paused while the tutorial popup
		// is open.
		if (popupTutorialTime > 0f && Time.realtimeSinceStartup - popupTutorialTime > 4f)
		{
			RemovePopup();
			popupTutorialTime = -1f;
			SetupButton(btPlay);
			SetupButton(btPause);
			SetupButton(btQuit);
		}
		// P toggles pause unless the tutorial popup or credits are showing: when paused it clears
		// every popup but a tutorial, otherwise it opens the paused popup.
		if (Input.GetKeyDown(KeyCode.P) && !mcPopupTutorial.visible && !mcCredits.visible)
		{
			if (TimeManager.Instance.MasterSource.IsPaused)
			{
				RemoveAllPopupsExceptTutorial();
			}
			else
			{
				ShowPopup("paused");
			}
		}
		// Scales the recharge fraction to the bar's frame count; with 20 frames, 0.55 gives frame
		// 11.
		specialWeaponPercentage = specialWeaponRef.GetRechargePercentage() * mcSpecialBarLeft.totalFrames;
		if (mcSpecialBarLeft.currentFrame != (int)specialWeaponPercentage)
		{
			mcSpecialBarLeft.gotoAndStop((int)specialWeaponPercentage);
			mcSpecialBarRight.gotoAndStop((int)specialWeaponPercentage);
			mcSpecialBarIco.gotoAndStop((mcSpecialBarLeft.currentFrame == 9) ? 2 : 1);
			// The ready flyer appears when the bar reaches its last frame during the race; this
			// block runs only on a frame change, so it fires once per fill.
			if (mcSpecialBarLeft.currentFrame == mcSpecialBarLeft.totalFrames && gameManager.GameState == OTR_GameManager.GameStates.Race)
			{
				CreateFlyier(new FlyiersOptions(FlyiersOptions.FlyierType.Text, "{weapon_ready}", (int)(Screen.width * 0.5f), 528));
			}
			if (!mcPressXForSpecialWeapon.visible && mcSpecialBarLeft.currentFrame == mcSpecialBarLeft.totalFrames)
			{
				mcPressXForSpecialWeapon.gotoAndStop(1);
				pressXForSpecialWeaponTime = TimeManager.Instance.MasterSource.TotalTime;
			}
		}
		mcPressXForSpecialWeapon.visible = mcSpecialBarLeft.currentFrame == mcSpecialBarLeft.totalFrames && gameManager.GameState == OTR_GameManager.GameStates.Race;
		// The hint animation plays after three seconds of master time with a full bar during the
		// race; if the bar drops or the race state ends first, the timer is dropped.
		if (pressXForSpecialWeaponTime > 0f)
		{
			if (mcSpecialBarLeft.currentFrame == mcSpecialBarLeft.totalFrames && gameManager.GameState == OTR_GameManager.GameStates.Race)
			{
				if (TimeManager.Instance.MasterSource.TotalTime - pressXForSpecialWeaponTime > 3f)
				{
					mcPressXForSpecialWeapon.play();
					pressXForSpecialWeaponTime = -1f;
				}
			}
			else
			{
				pressXForSpecialWeaponTime = -1f;
			}
		}
		// Whole-number comparison: going from 45.8 to 45.2 changes nothing, from 45.2 to 44.9
		// updates the bar. Reaching the bar's last frame counts as fully restored.
		if ((int)healthPerc != (int)healthRef.Energy)
		{
			healthPerc = healthRef.Energy;
			UpdateDamageBar((int)healthPerc);
			if (mcDamageBar.currentFrame == mcDamageBar.totalFrames)
			{
				CreateFlyier(new FlyiersOptions(FlyiersOptions.FlyierType.TextRight, "{energy_restored}", Screen.width - 15, 520));
			}
		}
		UpdateBlinkFillBar();
		if (trackPerc != (int)(gameManager.GetPlayerTrackPerc() * 100f))
		{
			trackPerc = (int)(gameManager.GetPlayerTrackPerc() * 100f);
			mcProgressBar.gotoAndStop(trackPerc);
		}
		// The time turns red when GameplayTime is 16 or less and returns to its saved colour above
		// that; each branch runs only when the colour has to change.
		if (gameManager.GameplayTime > 16f && tfTime.textFormat.color != timeColor)
		{
			tfTime.textFormat.color = timeColor;
		}
		if (gameManager.GameplayTime <= 16f && tfTime.textFormat.color == timeColor)
		{
			tfTime.textFormat.color = Color.red;
		}
		tfTime.text = StringUtils.MillisecondsToTime(gameManager.GameplayTime, false);
		// Dot product of the track tangent and the car's forward direction. Wrong way starts below
		// -0.2 and ends above 0, so values in between keep the current state and the warning does
		// not flicker. With no energy left the value is forced to 1, which clears any warning.
		float forwardDot = Vector3.Dot(humanTrackData.TokenTangent, humanTrackData.gameObject.transform.forward);
		if (healthRef.Energy <= 0f)
		{
			forwardDot = 1f;
		}
		if (!wrongWayActive && forwardDot < -0.2f)
		{
			wrongWayActive = true;
			CreateWrongWayFlyier();
		}
		if (forwardDot > 0f && wrongWayActive)
		{
			wrongWayActive = false;
			StopWrongWayFlyier();
		}
	}

	/// <summary>
	/// Removes flyers, the HUD and the credits; the list is cleared and wrongWayActive reset so the
	/// next level starts without leftovers.
	/// </summary>
	private void OnIngameExit(FiniteStateMachine.FSMObject self, float time)
	{
		if (flyiersList.Count > 0)
		{
			foreach (MovieClip flyiers in flyiersList)
			{
				flyiers.visible = false;
				stage.removeChild(flyiers);
			}
		}
		flyiersList.Clear();
		wrongWayActive = false;
		stage.removeChild(mcIngame);
		stage.removeChild(mcCredits);
	}

	/// <summary>
	/// Shared handler for buttons bound by SetupButton; it dispatches on the clip name and records
	/// the press time. The visible sound button shows the current setting, so clicking it flips
	/// both sounds and music and swaps the two buttons.
	/// </summary>
	private void OnBtnsClick(CEvent evt)
	{
		MovieClip movieClip = evt.currentTarget as MovieClip;
		movieClip.gotoAndStop("dn");
		offgameSoundsManager.SendMessage("PlayClick");
		lastClickPressTime = TimeManager.Instance.MasterSource.TotalTime;
		switch (movieClip.name)
		{
		case "btSoundOff":
			btSoundOff.visible = false;
			btSoundOn.visible = true;
			SoundsManager.Instance.SoundsActive = true;
			SoundsManager.Instance.MusicActive = true;
			break;
		case "btSoundOn":
			btSoundOff.visible = true;
			btSoundOn.visible = false;
			SoundsManager.Instance.SoundsActive = false;
			SoundsManager.Instance.MusicActive = false;
			break;
		// Help depends on the page: the start page shows its help overlay and moves the navigation
		// bindings onto it, in game it opens the help popup, and on reward pages it shows the
		// separate help overlay.
		case "btHelp":
			if (base.State == StartPage)
			{
				mcOffgame.visible = true;
				InitNavBarButtons(mcOffgame);
				btHelp.visible = false;
				EnableBtnHelp(_enable: false);
			}
			else if (base.State == IngamePage)
			{
				ShowPopup("help");
			}
			else
			{
				ShowOffgameHelp();
			}
			break;
		case "btYes":
			// Pops every popup, resuming time once per popup, before quitting to the offgame flow.
			while (RemovePopup() != null)
			{
			}
			gameManager.SendMessage("OnQuit");
			GoToOffgame();
			break;
		case "btNo":
			RemovePopup();
			break;
		case "btPlayPopup":
		case "btPlayTutorial":
			RemovePopup();
			break;
		case "btPlay":
			RemoveAllPopupsExceptTutorial();
			break;
		case "btPause":
			ShowPopup("paused");
			break;
		case "btQuit":
			ShowPopup("quit");
			break;
		}
	}

	private void OnBtnsEnter(CEvent evt)
	{
		MovieClip movieClip = evt.currentTarget as MovieClip;
		movieClip.gotoAndStop("ov");
	}

	private void OnBtnsLeave(CEvent evt)
	{
		MovieClip movieClip = evt.currentTarget as MovieClip;
		movieClip.gotoAndStop("up");
	}

	/// <summary>
	/// Builds a second offgame clip, stopped on its help page and hidden, for the help button of
	/// the reward pages. Its sound buttons mirror the current setting and its own help button stays
	/// hidden.
	/// </summary>
	private void InitOffgameHelp()
	{
		mcOffgameHelp = new MovieClip("Flash/on_the_run.swf:mcOffgameClass");
		mcPopupOffgameHelp = mcOffgameHelp.getChildByName<MovieClip>("mcPopupOffgame");
		mcPopupOffgameHelp.gotoAndStop("help");
		btHelpSoundOff = mcOffgameHelp.getChildByName<MovieClip>("btSoundOff");
		btHelpSoundOn = mcOffgameHelp.getChildByName<MovieClip>("btSoundOn");
		btHelpMenu = mcOffgameHelp.getChildByName<MovieClip>("btMenu");
		btHelpHelp = mcOffgameHelp.getChildByName<MovieClip>("btHelp");
		SetupButton(btHelpMenu);
		SetupButton(btHelpSoundOff);
		SetupButton(btHelpSoundOn);
		btHelpSoundOn.visible = SoundsManager.Instance.SoundsActive;
		btHelpSoundOff.visible = !SoundsManager.Instance.SoundsActive;
		localizationUtils.AddTranslationText(mcPopupOffgameHelp.getChildByName<TextField>("tfHelp1"), "{help1}");
		localizationUtils.AddTranslationText(mcPopupOffgameHelp.getChildByName<TextField>("tfHelp2"), "{help2}");
		btHelpBack = mcPopupOffgameHelp.getChildByName<MovieClip>("btBack");
		localizationUtils.AddTranslationButton(btHelpBack, "{back}", LocalizedButton.ButtonType.small, LocalizedButton.Alignment.center, false, false);
		btHelpHelp.visible = false;
		stage.addChild(mcOffgameHelp);
		mcOffgameHelp.visible = false;
	}

	private void ShowOffgameHelp()
	{
		mcOffgameHelp.visible = true;
	}

	private void HideOffgameHelp()
	{
		mcOffgameHelp.visible = false;
	}

	/// <summary>
	/// Linear blend between the start and end alpha: fading from 1 to 0, at 40% of the duration the
	/// alpha is 0.6. Past the end time the end value is set and _fadeEndTime drops to -1. A
	/// zero-length fade, where end equals start, sets the end value at once.
	/// </summary>
	private void UpdateFade()
	{
		if (!(_fadeEndTime > 0f))
		{
			return;
		}
		if (_fadeEndTime > _fadeStartTime)
		{
			float now = Time.realtimeSinceStartup;
			float t = Mathf.Clamp01((now - _fadeStartTime) / (_fadeEndTime - _fadeStartTime));
			float t2 = 1f - t;
			mcFade.alpha = _fadeStartValue * t2 + _fadeEndValue * t;
			if (now > _fadeEndTime)
			{
				mcFade.alpha = _fadeEndValue;
				_fadeEndTime = -1f;
			}
		}
		else
		{
			mcFade.alpha = _fadeEndValue;
			_fadeEndTime = -1f;
		}
	}

	/// <summary>
	/// Creates a transparent full-screen fade clip that ignores the mouse and adds it to the stage;
	/// every fade method works on this clip.
	/// </summary>
	public void InitializeFade()
	{
		_fadeEndTime = -1f;
		MovieClipOverlayCameraBehaviour.overlayCameraName = "UICamera";
		stage = MovieClipOverlayCameraBehaviour.instance.stage;
		mcFade = new MovieClip("Flash/Utils.swf:mcFadeClass");
		mcFade.scaleX = Screen.width / 2f;
		mcFade.scaleY = Screen.height / 2f;
		mcFade.x = -Screen.width / 2f;
		mcFade.y = -Screen.height / 2f;
		mcFade.alpha = 0f;
		mcFade.mouseEnabled = false;
		stage.addChild(mcFade);
	}

	/// <summary>
	/// Stops any running fade and takes the clip off the stage; mcFade keeps its reference.
	/// </summary>
	private void ResetFade()
	{
		_fadeEndTime = -1f;
		if (mcFade != null)
		{
			stage.removeChild(mcFade);
		}
	}

	/// <summary>
	/// The duration is scaled by the distance still to cover, so fading out from alpha 0.25 with
	/// duration 1 takes 0.75 s, and from alpha 1 takes 0 s, which UpdateFade applies at once.
	/// </summary>
	public void StartFadeOut(float duration)
	{
		if (mcFade != null)
		{
			_fadeStartTime = Time.realtimeSinceStartup;
			_fadeStartValue = mcFade.alpha;
			_fadeEndValue = 1f;
			_fadeEndTime = _fadeStartTime + duration * (_fadeEndValue - _fadeStartValue);
		}
	}

	public void StartFadeIn(float duration)
	{
		if (mcFade != null)
		{
			_fadeStartTime = Time.realtimeSinceStartup;
			_fadeStartValue = mcFade.alpha;
			_fadeEndValue = 0f;
			_fadeEndTime = _fadeStartTime + duration * (_fadeStartValue - _fadeEndValue);
		}
	}

	/// <summary>
	/// Brings back the buttons hidden on entering the negative and final reward pages; does nothing
	/// on the start page.
	/// </summary>
	public void ShowContinueButtons()
	{
		if (base.State != StartPage)
		{
			btMenu.visible = true;
			btHelp.visible = true;
			if (base.State == FinalRewardPage)
			{
				btPlayAgain.visible = true;
			}
			else if (base.State == NegRewardPage)
			{
				btTryAgain.visible = true;
			}
		}
	}

	/// <summary>
	/// inputEnabled gates the language handlers in this class; InputEnabled exposes it to other
	/// code.
	/// </summary>
	public void LockInput()
	{
		Debug.Log("####### - LOCKING INPUT");
		inputEnabled = false;
	}

	public void UnlockInput()
	{
		Debug.Log("####### - ENABLING INPUT");
		inputEnabled = true;
	}
}
