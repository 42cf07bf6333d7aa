/*
 * Persistent singleton that holds game-wide state: options, scores, power-up availability and the
 * current level. Awake publishes the instance, subscribes to the save event and loads the options
 * file, writing defaults if none exists. Start picks a language on first launch, loads or creates
 * the level list, subscribes to its new-data event, and opens the menu one second later. The level
 * methods change entries in loadedLevels, and UnlockStarSystem writes the list back to
 * LevelsDataName.
 */
using UnityEngine;
using System;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.Impl;

public class GameManager : MonoBehaviour
{

	/// <summary>
	/// Assigned in Awake; the static preference methods reach every field through it, so they need
	/// Awake to have run.
	/// </summary>
	public static GameManager instance;

	public static string LevelsDataName = "GlobalPreferences.data";

	/// <summary>
	/// Index into listLevels that UnlockIAP unlocks; with the default of 18 the list must hold at
	/// least 19 levels.
	/// </summary>
	public int levelIAP = 18;

	[HideInInspector]
	public int mainScore;

	[HideInInspector]
	public int highScore;

	[HideInInspector]
	public bool musicEnabled;

	[HideInInspector]
	public bool soundEnabled;

	public bool isPurchased = true;

	[HideInInspector]
	public LanguageType globalLanguage;

	[HideInInspector]
	public bool dataFound;

	[HideInInspector]
	public bool power2EqualCardsEnabled = true; //delete cards

	[HideInInspector]
	public bool powerFreezeTimeEnabled = true; //freez time

	[HideInInspector]
	public DataPreferencesStorage _dataSaved;

	[HideInInspector]
	public GameType gameType;

	[HideInInspector]
	public int levelNumber;

	public int numberOfStarsForFreezeTime = 10;

	public int numberOfStarsForDeleteCards = 3;

	public LoadLevels loadedLevels = null;

	/// <summary>
	/// Grows by the full star total of each level finished while the freeze-time power is enabled.
	/// </summary>
	private int starsCollectedFreezeTime = 0;

	/// <summary>
	/// Grows by one per level finished while the delete-cards power is enabled, whatever the stars
	/// earned.
	/// </summary>
	private int starsCollectedInThreeLevels = 0;

	[HideInInspector]
	public long previousScoreLevel;

	[HideInInspector]
	public long loadedScore;

	public int GetStarsCollectedFreeze ()
	{
		return starsCollectedFreezeTime;
	}

	public int GetStarsCollectedInThreeLevels ()
	{
		return starsCollectedInThreeLevels;
	}

	void Awake ()
	{
		Application.targetFrameRate = 60;

		SaveData.E_EventDataSaved += SaveThisData;

		this._dataSaved = new DataPreferencesStorage ();
	
		// Set before LoadPreferences, which reads and writes through instance.
		instance = this; 
		DontDestroyOnLoad (this);

		LoadPreferences ();
	}

	void OnDisable ()
	{
		SaveData.E_EventDataSaved -= SaveThisData;

		loadedLevels.E_EventNewDataLoaded -= SaveThisData;
	}

	void Start ()
	{
		// GetInt returns 0 when the key is absent, so this branch runs only until the flag is set
		// to 1 below.
		if (PlayerPrefs.GetInt ("firstTime") == 0) {
			Debug.Log ("First Time");
			if (Application.systemLanguage.ToString () == "English") { 
				Debug.Log ("Enligh True");
				globalLanguage = LanguageType._ENGLISH;
			} else if (Application.systemLanguage.ToString () == "Arabic") {
				Debug.Log ("Arabic True");
				globalLanguage = LanguageType._ARABIC;
			} else {
				Debug.Log ("English Generic True");
				globalLanguage = LanguageType._ENGLISH; 
			}
		
			PlayerPrefs.SetInt ("firstTime", 1);
		}

	
		// Both branches subscribe and call LoadLevelList; a null result only adds the creation of
		// an empty LoadLevels.
		this.loadedLevels = (LoadLevels)SaveData.Load (LevelsDataName, typeof(LoadLevels));

		if (this.loadedLevels == null) { 
			loadedLevels = new LoadLevels ();
			this.loadedLevels.E_EventNewDataLoaded += SaveThisData;
			this.loadedLevels.LoadLevelList ("LevelsList");
		} else { 
			this.loadedLevels.E_EventNewDataLoaded += SaveThisData;
			this.loadedLevels.LoadLevelList ("LevelsList");
		}


		// LoadMainMenu runs one second after Start.
		Invoke ("LoadMainMenu", 1f);

	}

	void SaveThisData ()
	{

		// The flag is cleared before saving, so a repeated event writes the list only when new
		// content arrived.
		if (this.loadedLevels != null && this.loadedLevels.isNewContent) {
			this.loadedLevels.isNewContent = false;
			SaveData.Save (this.loadedLevels, LevelsDataName);
		}

	}

	void LoadMainMenu ()
	{
		LoadGame.LoadMenu ();
	
		Resources.UnloadUnusedAssets ();
	}


	public void ReloadLevelList ()
	{
		loadedLevels.ReloadList ("LevelsList");
	}

	public void ProcessAuthentication (bool success)
	{
		if (success) {
			_dataSaved.gamecenterEnabled = true;

		} else {
			_dataSaved.gamecenterEnabled = false;
		}
	}

	/// <summary>
	/// Scores reach the social platform only after ProcessAuthentication has recorded a successful
	/// sign-in.
	/// </summary>
	public void ReportScore (long score, string leaderboardID)
	{
		if (_dataSaved.gamecenterEnabled) {
			Social.ReportScore (score, leaderboardID, (bool success) => {
					
			});
		}
	}

	public void ResetPowersAfterGameplay ()
	{
		this.powerFreezeTimeEnabled = true; 
		this.power2EqualCardsEnabled = true;
	}

	public void ResetAchievedStarsFreezeTime ()
	{
		starsCollectedFreezeTime = 0;
	}

	public void ResetAchievedStars3Levels ()
	{
		starsCollectedInThreeLevels = 0;
	}

	public void IncreaseLevelNumber ()
	{
		// Wraps to the first level: with 20 levels, levelNumber 19 becomes 0.
		if (levelNumber + 1 < loadedLevels.listLevels.Count) {
			levelNumber++;
		} else {
			levelNumber = 0;
		}

		// Type 1 gives NormalMatch and type 2 DifferentImagesMatch; any other value keeps the
		// previous gameType.
		switch (loadedLevels.listLevels [levelNumber].typeOfLevel) {

		case 1:

			gameType = GameType.NormalMatch;

			break;
		case 2:

			gameType = GameType.DifferentImagesMatch;

			break;
		default: 
			break;

		}

	}

	/// <summary>
	/// With both powers enabled and 3 stars, the freeze count rises by 3 and the level count by 1.
	/// The level's starsCompleted is overwritten, not added to.
	/// </summary>
	public void UnlockStarSystem (int totalStars)
	{
		if (powerFreezeTimeEnabled)
			starsCollectedFreezeTime += totalStars;

		if (power2EqualCardsEnabled)
			starsCollectedInThreeLevels++;

		loadedLevels.listLevels [levelNumber].starsCompleted = totalStars;

		SaveData.Save (loadedLevels, LevelsDataName);
	}

	public void UnlockLevel ()
	{

		// On the last level nothing is marked played or unlocked, since it has no successor.
		if (levelNumber + 1 < loadedLevels.listLevels.Count) {
			loadedLevels.listLevels [levelNumber].levelAlreadyPlayed = true;
	
			if (loadedLevels.listLevels [levelNumber + 1] != null && loadedLevels.listLevels [levelNumber + 1].isLocked)
				loadedLevels.listLevels [levelNumber + 1].isLocked = false;
		}
	}

	public void UnlockIAP ()
	{
		loadedLevels.listLevels [levelIAP].isLocked = false;
	}

	/// <summary>
	/// Copies the live fields into _dataSaved before writing; mainScore and highScore are not
	/// stored.
	/// </summary>
	public static void SavePreferencesValues ()
	{
		instance._dataSaved.soundEnabled = instance.soundEnabled;
		instance._dataSaved.musicEnabled = instance.musicEnabled;

		instance._dataSaved.globalLanguage = instance.globalLanguage;
		instance._dataSaved.totalScore = instance.loadedScore;
		instance._dataSaved.isPurchased = instance.isPurchased;

		SaveData.Save (instance._dataSaved, "OptionsPreferences.data");

	}

	public static void LoadPreferences ()
	{
		instance._dataSaved = (DataPreferencesStorage)SaveData.Load ("OptionsPreferences.data", typeof(DataPreferencesStorage));

		if (instance._dataSaved != null) {
			instance.dataFound = true;
			instance.isPurchased = instance._dataSaved.isPurchased;
			instance.globalLanguage = instance._dataSaved.globalLanguage;
			instance.soundEnabled = instance._dataSaved.soundEnabled;
			instance.musicEnabled = instance._dataSaved.musicEnabled;
			instance.loadedScore = instance._dataSaved.totalScore;

		} else {
			// With no options file, the defaults of a new storage object are copied into the
			// fields and saved at once, so the next launch finds a file.
			instance._dataSaved = new DataPreferencesStorage ();
			instance.isPurchased = instance._dataSaved.isPurchased;
			instance.globalLanguage = instance._dataSaved.globalLanguage;
			instance.soundEnabled = instance._dataSaved.soundEnabled;
			instance.musicEnabled = instance._dataSaved.musicEnabled;
			instance.loadedScore = instance._dataSaved.totalScore;
			GameManager.SavePreferencesValues ();
		}



	}

}
