/*
 * Plays levels of the card game through the helpers of GameTest and checks what the scenes show:
 * cards, score labels, the timer bar, stars, power smokes, sounds and the sliding panels. Each
 * test opens a level, waits for the deal, then drives the game with picks, typed commands and menu
 * presses, while Engine.Run and Engine.Frame move game time on. PlayUpTo chains real wins from
 * level 1, so state that later levels need, such as lit powers, comes from play rather than
 * set-up. Results are read back through Scenes.ui, the GameManager instance and the files SaveData
 * writes.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class GameplayTests : GameTest
{
	static GameUI UI { get { return Scenes.ui; } }

	/// <summary>Wins levels from level 1 on, going to the next from each win screen, and waits for the deal.</summary>
	static void PlayUpTo (int level)
	{
		Open (1);
		// For PlayUpTo (4) the loop wins levels 1, 2 and 3, each followed by LoadNextLevel, and
		// the last WaitForDeal leaves level 4 with its cards down and the bar running.
		for (int i = 1; i < level; i++) {
			WaitForDeal ();
			WinLevel ();
			Press ("LoadNextLevel");
		}
		WaitForDeal ();
	}

	static void WaitForBar (float fill)
	{
		// Steps a frame at a time, so the bar stops on the first frame at or past the fill; the
		// bar must still be running, or the loop never ends.
		while (Bar < fill)
			Engine.Frame ();
	}

	[Fact]
	public void FirstLevelShowsTheTutorialThenPreviewsTheCardsBeforeTheTimer ()
	{
		Open (1);
		Assert.True (UI.Tutorial.enabled);
		Assert.Empty (Cards ());
		// Level 1 is levelNumber 0, for which WaitForDeal adds 10 s of tutorial; this run covers
		// just that span.
		Engine.Run (10f);
		Assert.False (UI.Tutorial.enabled);
		Assert.Equal (8, Cards ().Count);
		// Two distinct heights for eight cards: the deal lies in two rows.
		Assert.Equal (2, Cards ().Select (c => c.transform.position.y).Distinct ().Count ());
		Assert.All (Cards (), c => Assert.True (Commands.FaceUp (c)));

		// A card clicked during the preview is not picked.
		Pick (Cards () [0]);
		Assert.False (Cards () [0].GetComponent<PieceInUse> ().isInUse);
		Engine.Run (3f);
		Assert.All (Cards (), c => Assert.False (Commands.FaceUp (c)));
		// Three seconds on, the preview is over and the cards are down while the bar is still
		// empty; it only starts filling within the next second.
		Assert.Equal (0f, Bar);
		Engine.Run (1f);
		Assert.True (Bar > 0f);
	}

	[Fact]
	public void MatchScoresThePairAndTakesItOffTheTable ()
	{
		Open (2);
		WaitForDeal ();
		Match ();
		// One pair gone leaves six of level 2's eight cards; the 20 points count at once, while
		// the score label shows them a second later.
		Assert.Equal (6, Cards ().Count);
		Assert.Equal (20, Manager.loadedScore);
		Assert.Equal ("GOOD 20", UI.scoreBonusLbl.text);
		Engine.Run (1f);
		Assert.Equal ("20", UI.scoreLbl.text);
	}

	[Fact]
	public void MissesTurnCardsBackThenCostPointsAndTime ()
	{
		Open (2);
		WaitForDeal ();
		Match ();
		Miss ();
		// After the first miss no card stays picked or face up and the score is unchanged; the
		// second miss costs 5, shown as BAD 5.
		Assert.All (Cards (), c => Assert.False (Commands.FaceUp (c) || c.GetComponent<PieceInUse> ().isInUse));
		Assert.Equal (20, Manager.loadedScore);
		Miss ();
		Assert.Equal (15, Manager.loadedScore);
		Assert.Equal ("BAD 5", UI.scoreBonusLbl.text);
		float before = Bar;
		// The level's third miss in a row adds 0.05 to the bar besides the time spent.
		Miss ();
		Assert.True (Bar - before > 0.05f);
	}

	[Fact]
	public void MissLimitEndsTheGameWhereTheLevelSaysSo ()
	{
		// Level 4 ends the game on its second miss: the game over panel is off screen after one
		// and on after two.
		Open (4);
		WaitForDeal ();
		Miss ();
		Engine.Run (1.5f);
		Assert.False (OnScreen (UI.gameoverSprTween));
		Miss ();
		Engine.Run (1.5f);
		Assert.True (OnScreen (UI.gameoverSprTween));
	}

	[Fact]
	public void TimerBarTakesStarsAwayThenEndsTheGame ()
	{
		Open (2);
		WaitForDeal ();
		WaitForBar (0.52f);
		// Past 0.52 of the bar the third star is gone, past 0.72 the second; near 0.97 the game
		// ends and the bar stays where it stopped.
		Assert.False (UI.starGame3.activeSelf);
		Assert.True (UI.starGame2.activeSelf);
		WaitForBar (0.72f);
		Assert.False (UI.starGame2.activeSelf);
		Assert.True (UI.starGame1.activeSelf);
		WaitForBar (0.97f);
		float end = Bar;
		Engine.Run (1.5f);
		Assert.True (OnScreen (UI.gameoverSprTween));
		Assert.Equal (end, Bar);
	}

	[Fact]
	public void RevealPowerShowsAllCardsWhileTheTimerIsHeld ()
	{
		Open (1);
		WaitForDeal ();
		Match ();
		Match ();
		// The reveal power lights on the third match of level 1, not the second.
		Assert.False (UI.revealSmoke.activeSelf);
		Match ();
		Assert.True (UI.revealSmoke.activeSelf);

		// While revealed all cards face up and the bar is held for about 3 s (0.5 plus 2.5); half
		// a second later the cards are down, then the bar moves again, and the last pair still
		// clears the table.
		Commands.Run ("reveal");
		Engine.Run (0.5f);
		Assert.All (Cards (), c => Assert.True (Commands.FaceUp (c)));
		float held = Bar;
		Engine.Run (2.5f);
		Assert.Equal (held, Bar);
		Engine.Run (0.5f);
		Assert.All (Cards (), c => Assert.False (Commands.FaceUp (c)));
		Engine.Run (1f);
		Assert.True (Bar > held);
		Match ();
		Assert.Empty (Cards ());
	}

	[Fact]
	public void FreezePowerLightsAtTenStarsAndStopsTheBarForTenSeconds ()
	{
		// The four wins before level 5 light the freeze power; at 9.5 s the bar is still frozen
		// while the smoke is already out, and by 11 s it moves again.
		PlayUpTo (5);
		Assert.True (UI.freezeSmoke.activeSelf);
		Commands.Run ("freeze");
		float frozen = Bar;
		Engine.Run (9.5f);
		Assert.Equal (frozen, Bar);
		Assert.False (UI.freezeSmoke.activeSelf);
		Engine.Run (1.5f);
		Assert.True (Bar > frozen);
	}

	[Fact]
	public void BurnPowerLightsAfterThreeLevelsAndScoresOneRandomPair ()
	{
		PlayUpTo (4);
		Assert.True (UI.burnSmoke.activeSelf);
		Assert.False (UI.freezeSmoke.activeSelf);
		long score = Manager.loadedScore;
		Commands.Run ("burn");
		// Level 4 deals ten cards (as GameOverScreenRestartsAndExits shows), so eight left means
		// burn took exactly one pair, worth 25 points, and every name left still pairs.
		Assert.Equal (8, Cards ().Count);
		Assert.All (Cards ().GroupBy (c => c.name), g => Assert.Equal (2, g.Count ()));
		Assert.Equal (score + 25, Manager.loadedScore);
	}

	[Fact]
	public void BurnPowerTakesTheLastPairWhileOneOfItsCardsIsPicked ()
	{
		PlayUpTo (4);
		// Matches down to the last pair, then picks one of its cards, so burn has to take a pair
		// that is half picked and still finish the level.
		while (Cards ().Count > 2)
			Match ();
		Pick (Cards () [0]);
		Commands.Run ("burn");
		Assert.Empty (Cards ());
		Engine.Run (8f);
		Assert.True (OnScreen (UI.youwinSprTween));
	}

	[Fact]
	public void LevelEndScoresStarsUnlocksTheNextLevelAndSaves ()
	{
		Open (2);
		WaitForDeal ();
		WinLevel ();
		Assert.True (OnScreen (UI.youwinSprTween));
		Assert.True (UI.star3Filled.enabled);
		// Four matches, the time bonus and the reveal power kept unused.
		Assert.Equal (80 + 100 + 300, Manager.loadedScore);
		// The level's best equals the total because level 2 is the only level won in this fresh
		// world.
		Assert.Equal (480, Level (2).scoreLevel);
		// Reads the saved file back, so stars and unlock are checked on disk; listLevels is zero
		// based, so index 1 is level 2 and index 2 is level 3.
		LoadLevels saved = (LoadLevels)SaveData.Load (GameManager.LevelsDataName, typeof(LoadLevels));
		Assert.Equal (3, saved.listLevels [1].starsCompleted);
		Assert.False (saved.listLevels [2].isLocked);
	}

	/// <summary>
	/// A fill of 0.504 must still give two stars and 0.702 one.
	/// </summary>
	[Theory]
	[InlineData (0.504f, 2)]
	[InlineData (0.702f, 1)]
	public void LevelFinishedBetweenTheFormerStarBandsStillGetsStars (float fill, int stars)
	{
		Open (2);
		WaitForDeal ();
		Match ();
		Match ();
		Match ();
		GameObject[] last = Cards ().ToArray ();
		Pick (last [0]);
		// The bar steps 0.006 every 0.4 s: one more step comes before the last match ends the level.
		WaitForBar (fill - 0.0065f);
		Pick (last [1]);
		Engine.Run (8f);
		Assert.Equal (fill, Bar, 3);
		Assert.Equal (stars, new[] { UI.star1Filled, UI.star2Filled, UI.star3Filled }.Count (s => s.enabled));
		Assert.Equal (stars, Level (2).starsCompleted);
		// No time bonus past 0.2; the reveal power kept unused pays.
		Assert.Equal (80 + 300, Manager.loadedScore);
	}

	[Fact]
	public void MatchSoundPlaysButNotOnTheLastPair ()
	{
		Open (2);
		WaitForDeal ();
		Match ();
		Match ();
		PickPair ();
		// 0.7 s after the third pair the match sound plays; on the fourth, the level's last, the
		// level end sound plays instead of it.
		Engine.Run (0.7f);
		Assert.True (Scenes.selection.matchSound.isPlaying);
		Engine.Run (1.5f);
		PickPair ();
		Engine.Run (0.7f);
		Assert.True (Scenes.selection.levelEnd.isPlaying);
		Assert.False (Scenes.selection.matchSound.isPlaying);
	}

	[Fact]
	public void ReplayedLevelKeepsItsBestScore ()
	{
		// Another level's best in the total, so the clamp at 0 hides no wrong rewind.
		Open (1);
		WaitForDeal ();
		WinLevel ();
		Press ("LoadNextLevel");
		WaitForDeal ();
		// Too slow for the time bonus.
		WaitForBar (0.25f);
		WinLevel ();
		// 380 is 80 for four matches plus 300 for the unused reveal, with no time bonus at a 0.25
		// bar; level 1's 480 is already in the total.
		Assert.Equal (380, Level (2).scoreLevel);
		Assert.Equal (480 + 380, Manager.loadedScore);
		// A better score takes the old best's place in the total.
		Press ("RestartGameEndLevel");
		WaitForDeal ();
		WinLevel ();
		Assert.Equal (480, Level (2).scoreLevel);
		Assert.Equal (480 + 480, Manager.loadedScore);
		// A restart after a new best rewinds to the total without that best, and a lower score keeps it.
		Press ("RestartGameEndLevel");
		// The label shows 480: the total of 960 less level 2's new best of 480, leaving level 1's
		// 480.
		Assert.Equal ("480", UI.scoreLbl.text);
		WaitForDeal ();
		WaitForBar (0.25f);
		WinLevel ();
		Assert.Equal (480, Level (2).scoreLevel);
		DataPreferencesStorage saved = (DataPreferencesStorage)SaveData.Load ("OptionsPreferences.data", typeof(DataPreferencesStorage));
		// The saved total still holds level 2's better 480, read from the preferences file rather
		// than memory.
		Assert.Equal (480 + 480, saved.totalScore);
	}

	[Fact]
	public void NextLevelIsDealtFromTheWinScreen ()
	{
		Open (1);
		WaitForDeal ();
		WinLevel ();
		Press ("LoadNextLevel");
		// levelNumber is zero based: level 2 is 1 while the label reads 2.
		Assert.Equal (1, Manager.levelNumber);
		Assert.Equal ("2", UI.levelLbl.text);
		Assert.False (OnScreen (UI.youwinSprTween));
		Assert.Equal (8, Cards ().Count);
	}

	[Fact]
	public void NextLevelWrapsToTheFirstAfterTheLast ()
	{
		Open (20);
		WaitForDeal ();
		WinLevel ();
		Press ("LoadNextLevel");
		// From level 20, the last, the next level wraps to levelNumber 0, shown as 1.
		Assert.Equal (0, Manager.levelNumber);
		Assert.Equal ("1", UI.levelLbl.text);
	}

	[Fact]
	public void PurchaseGateStaysLockedWhileUnpaid ()
	{
		Open (18);
		WaitForDeal ();
		WinLevel ();
		// Winning level 18 leaves level 19 locked; the next level opens the purchase panel
		// instead, and an unpaid purchase leaves the panel up, the level locked and levelNumber at
		// 17, level 18.
		Assert.True (Level (19).isLocked);
		Press ("LoadNextLevel");
		Assert.True (OnScreen (UI.IAPPanelTween));
		Press ("PurchaseIAP");
		Assert.True (OnScreen (UI.IAPPanelTween));
		Assert.True (Level (19).isLocked);
		Assert.Equal (17, Manager.levelNumber);
		Commands.Run ("back");
		Engine.Run (1.5f);
		Assert.False (OnScreen (UI.IAPPanelTween));
		Assert.True (OnScreen (UI.youwinSprTween));
	}

	[Fact]
	public void PaidPurchaseUnlocksAndDealsTheNextLevel ()
	{
		Open (18);
		WaitForDeal ();
		WinLevel ();
		Press ("LoadNextLevel");
		// Billing answers paid from here on; Dispose sets it back to unpaid for the next test.
		Billing.AnswerPaid (true);
		Press ("PurchaseIAP");
		Assert.False (Level (19).isLocked);
		Assert.True (Manager.isPurchased);
		Assert.Equal (18, Manager.levelNumber);
		Assert.False (OnScreen (UI.IAPPanelTween));
		Assert.Equal (Level (19).numberOfCards, Cards ().Count);
	}

	[Fact]
	public void PauseMenuContinuesRestartsAndExits ()
	{
		Open (2);
		WaitForDeal ();
		Match ();
		// Pausing waits until the score popup has gone.
		Engine.Run (1f);
		// Held for a second: it pauses once and stays in the game.
		Engine.Hold (KeyCode.Escape, 60);
		Engine.Run (1.5f);
		Assert.True (OnScreen (UI.pausePanelTween));
		Assert.Equal ("Game", Application.loadedLevelName);
		float held = Bar;
		Press ("ContinueGame");
		Assert.False (OnScreen (UI.pausePanelTween));
		// Continuing lets the bar run again within the 1.5 s of the slide.
		Assert.True (Bar > held);

		Commands.Run ("escape");
		Engine.Run (1f);
		Press ("RestartGame");
		Assert.Equal (8, Cards ().Count);
		// Restart from the pause menu deals level 2 afresh, with the score at 0 and the bar empty.
		Assert.Equal (0, Manager.loadedScore);
		Assert.Equal (0f, Bar);

		WaitForDeal ();
		Commands.Run ("escape");
		Engine.Run (1f);
		Press ("ExitGame");
		Assert.Equal ("MainMenu", Application.loadedLevelName);
	}

	[Fact]
	public void GameOverScreenRestartsAndExits ()
	{
		Open (4);
		WaitForDeal ();
		Miss ();
		Miss ();
		Engine.Run (1.5f);
		Press ("RestartGameGameOver");
		Assert.False (OnScreen (UI.gameoverSprTween));
		// Restarting level 4 deals its ten cards again.
		Assert.Equal (10, Cards ().Count);
		WaitForDeal ();
		Miss ();
		Miss ();
		Engine.Run (1.5f);
		Press ("ExitGameGameOver");
		Assert.Equal ("MainMenu", Application.loadedLevelName);
	}

	[Fact]
	public void WinScreenRestartsAndExits ()
	{
		Open (2);
		WaitForDeal ();
		WinLevel ();
		Assert.True (UI.restartButtonEndLevel.activeSelf);
		Press ("RestartGameEndLevel");
		Assert.False (OnScreen (UI.youwinSprTween));
		// Restart from the win screen stays on levelNumber 1, level 2, rather than going on.
		Assert.Equal (1, Manager.levelNumber);
		Assert.Equal (8, Cards ().Count);
		WaitForDeal ();
		WinLevel ();
		Press ("ExitGameEndLevel");
		Assert.Equal ("MainMenu", Application.loadedLevelName);
	}

	[Fact]
	public void InGameRestartDealsAgainWithoutAMenu ()
	{
		Open (2);
		WaitForDeal ();
		Match ();
		Engine.Run (1f);
		// PauseForRestartInGame holds the bar without bringing up the pause panel;
		// CallRestartInGame then deals again with the score at 0, and the bar runs once the deal
		// is done.
		Press ("PauseForRestartInGame");
		float held = Bar;
		Engine.Run (1f);
		Assert.Equal (held, Bar);
		Assert.False (OnScreen (UI.pausePanelTween));
		Press ("CallRestartInGame");
		Assert.Equal (8, Cards ().Count);
		Assert.Equal (0, Manager.loadedScore);
		WaitForDeal ();
		Engine.Run (1f);
		Assert.True (Bar > 0f);
	}
}
