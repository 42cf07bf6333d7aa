/*
 * Tests the game's startup path: the first and later launches, how saved preferences and level
 * progress survive a relaunch, how the level list is loaded and merged, unlocking, leaderboard
 * reporting, and two small UI components. Most tests first call Scenes.Boot, change state and save
 * it, then call Launch so a second boot reads what the first one wrote. The engine clock is
 * advanced with Engine.Run to check behaviour that depends on time.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Xunit;

public class StartTests : GameTest
{
	/// <summary>
	/// Simulates a cold restart: the engine is reset before booting again, so files saved earlier
	/// are read back on the new boot.
	/// </summary>
	static void Launch ()
	{
		Engine.Reset ();
		Scenes.Boot ();
	}

	[Fact]
	public void FirstLaunchSavesDefaultsAndLevelsThenLoadsMenuAfterOneSecond ()
	{
		// The culture is set before the GameManager exists, so the first launch takes Arabic from
		// the system, as checked after the wait.
		CultureInfo.CurrentUICulture = new CultureInfo ("ar");
		new GameObject ("GameManager").AddComponent<GameManager> ();
		Assert.True (File.Exists (Path.Combine (Application.persistentDataPath, "OptionsPreferences.data")));
		Assert.False (Manager.dataFound);
		Assert.True (Manager.musicEnabled && Manager.soundEnabled && !Manager.isPurchased);

		// The two waits bracket the one-second delay: no scene has loaded at 0.9 s, and MainMenu
		// has loaded by 1.1 s.
		Engine.Run (0.9f);
		Assert.Equal (LanguageType._ARABIC, Manager.globalLanguage);
		Assert.True (File.Exists (Path.Combine (Application.persistentDataPath, GameManager.LevelsDataName)));
		Assert.Equal ("", Application.loadedLevelName);
		Engine.Run (0.2f);
		Assert.Equal ("MainMenu", Application.loadedLevelName);
	}

	[Fact]
	public void SecondLaunchReadsPreferencesAndProgressBack ()
	{
		CultureInfo.CurrentUICulture = new CultureInfo ("ar");
		Scenes.Boot ();
		Manager.musicEnabled = false;
		Manager.loadedScore = 120;
		GameManager.SavePreferencesValues ();
		Manager.UnlockLevel ();
		Manager.UnlockStarSystem (3);

		CultureInfo.CurrentUICulture = new CultureInfo ("en");
		Launch ();
		Assert.True (Manager.dataFound);
		Assert.False (Manager.musicEnabled);
		Assert.Equal (120, Manager.loadedScore);
		// The language is taken from the system only on the first launch.
		Assert.Equal (LanguageType._ARABIC, Manager.globalLanguage);
		Assert.False (Level (2).isLocked);
		Assert.Equal (3, Level (1).starsCompleted);
	}

	[Fact]
	public void LongerLevelsListAddsItsNewLevelsAndKeepsProgress ()
	{
		Scenes.Boot ();
		int all = Manager.loadedLevels.listLevels.Count;
		Level (1).scoreLevel = 70;
		// Keeps only the first five levels, so the saved file looks like one written from a
		// shorter list. This assumes there are at least five levels.
		Manager.loadedLevels.listLevels.RemoveRange (5, all - 5);
		SaveData.Save (Manager.loadedLevels, GameManager.LevelsDataName);

		Launch ();
		Assert.Equal (all, Manager.loadedLevels.listLevels.Count);
		Assert.Equal (70, Level (1).scoreLevel);
		// Reading the file back shows that the merged, longer list was also saved.
		LoadLevels saved = (LoadLevels)SaveData.Load (GameManager.LevelsDataName, typeof(LoadLevels));
		Assert.Equal (all, saved.listLevels.Count);
	}

	[Fact]
	public void LevelsAreSortedByNumberWithOnlyTheFirstUnlocked ()
	{
		LoadLevels levels = new LoadLevels ();
		levels.LoadLevelList ("LevelsList");
		// Comparing the numbers with 1..Count checks both the order and that no number is skipped
		// or repeated.
		Assert.Equal (Enumerable.Range (1, levels.listLevels.Count), levels.listLevels.Select (l => l.number));
		Assert.True (levels.listLevels.Count > 18);
		Assert.Equal (new[] { 1 }, levels.listLevels.Where (l => !l.isLocked).Select (l => l.number));
	}

	[Fact]
	public void MissingLevelsResourceLeavesTheListAlone ()
	{
		LoadLevels levels = new LoadLevels ();
		levels.LoadLevelList ("LevelsList");
		// The flag is cleared first, so the check below shows that the failed load did not set it
		// again.
		levels.isNewContent = false;
		levels.LoadLevelList ("NoSuchList");
		Assert.True (levels.listLevels.Count > 18);
		Assert.False (levels.isNewContent);
	}

	[Fact]
	public void ReloadLevelListResetsProgress ()
	{
		Scenes.Boot ();
		Manager.UnlockLevel ();
		Level (1).scoreLevel = 50;
		Manager.ReloadLevelList ();
		Assert.True (Level (2).isLocked);
		Assert.Equal (0, Level (1).scoreLevel);
		LoadLevels saved = (LoadLevels)SaveData.Load (GameManager.LevelsDataName, typeof(LoadLevels));
		// Index 1 holds level 2, because level numbers start at 1.
		Assert.True (saved.listLevels [1].isLocked);
	}

	[Fact]
	public void UnlockIAPUnlocksThePurchaseLevel ()
	{
		Scenes.Boot ();
		Assert.True (Level (Manager.levelIAP + 1).isLocked);
		Manager.UnlockIAP ();
		Assert.False (Level (Manager.levelIAP + 1).isLocked);
	}

	[Fact]
	public void ScoresReachTheLeaderboardOnlyAfterAuthentication ()
	{
		Scenes.Boot ();
		// The list is cleared so that only the reports made in this test are counted.
		Social.reportedScores.Clear ();
		Manager.ReportScore (10, "board");
		Assert.Empty (Social.reportedScores);
		Manager.ProcessAuthentication (true);
		Manager.ReportScore (20, "board");
		Assert.Equal (20, Social.reportedScores.Single ().value);
	}

	[Fact]
	public void CheckBoxButtonRecoloursItsLabels ()
	{
		CheckBoxButton box = new GameObject ("box").AddComponent<CheckBoxButton> ();
		box.objectOn = new GameObject ("on").AddComponent<UILabel> ();
		box.objectOff = new GameObject ("off").AddComponent<UILabel> ();
		box.isPressed = true;
		Assert.Equal (Color.black, box.objectOn.color);
		Assert.NotEqual (Color.black, box.objectOff.color);
		box.isPressed = false;
		Assert.Equal (Color.black, box.objectOff.color);
		Assert.NotEqual (Color.black, box.objectOn.color);
	}

	[Fact]
	public void EnableObjectShowsItsTargetForItsDuration ()
	{
		EnableObjects enabler = new GameObject ("enabler").AddComponent<EnableObjects> ();
		enabler.target = new GameObject ("target");
		Engine.Frame ();
		Assert.False (enabler.target.activeSelf);
		enabler.EnableObject ();
		Assert.True (enabler.target.activeSelf);
		// The target is still shown at 0.1 s and hidden by 0.25 s, so the enabler's duration falls
		// between the two.
		Engine.Run (0.1f);
		Assert.True (enabler.target.activeSelf);
		Engine.Run (0.15f);
		Assert.False (enabler.target.activeSelf);
	}
}
