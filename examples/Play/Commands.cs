/*
 * Turns each typed line into game input and reports what the screen shows. Run handles wait and
 * quit in any scene, and otherwise drives the game scene with Engine clicks on the buttons and
 * cards that Scenes wired up, a held Escape key, or a message sent to the GameUI object. Describe
 * reads those same labels, tweens and cards, using Cards to walk the dealt places and FaceUp and
 * OnScreen to judge their state.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>
/// The typed commands, fed to the game as Unity's input would be, and the screen printed after each.
/// </summary>
public static class Commands
{
	public const string Help = "commands: card N, reveal, freeze, burn, back, escape, press METHOD, wait SECONDS, quit";

	/// <summary>Runs one command; false once the user quits.</summary>
	public static bool Run (string line)
	{
		// Empty entries are dropped, so "card  3" still gives card and 3; any word past the second
		// is ignored.
		string[] words = line.Split (new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0)
			return true;
		// With no argument, "card" looks for a holder named "Place", and no dealt holder has that
		// name.
		string argument = words.Length > 1 ? words [1] : "";
		if (words [0] == "quit")
			return false;
		if (words [0] == "wait") {
			float seconds;
			// The invariant culture makes "0.5" parse the same in any locale; Engine.Run rounds it
			// to 30 frames of 1/60 s.
			if (float.TryParse (argument, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
				Engine.Run (seconds);
			else
				Console.WriteLine ("wait takes a number of seconds");
			return true;
		}
		// Every command below reads Scenes.ui, selection or generator, which are only set once the
		// Game scene is built.
		if (!Scenes.InGame) {
			Console.WriteLine ("The game is not running: only wait and quit work here.");
			return true;
		}
		switch (words [0]) {
		case "card":
			// The match is on the holder's name, so "card 3" clicks the third dealt place,
			// whatever pair it holds; a matched pair's holders are destroyed, so their numbers
			// report no card.
			GameObject card = Cards ().FirstOrDefault (c => c.transform.parent.name == "Place" + argument);
			if (card == null)
				Console.WriteLine ("No card " + argument + " on the table.");
			else
				Engine.Click (card.transform.position);
			break;
		case "reveal":
			Engine.Click (Scenes.selection.revealPowerButton.transform.position);
			break;
		case "freeze":
			Engine.Click (Scenes.selection.freezeTimePowerButton.transform.position);
			break;
		case "burn":
			Engine.Click (Scenes.selection.equalCardsPowerButton.transform.position);
			break;
		case "back":
			Engine.Click (Scenes.ui.backButton3D.transform.position);
			break;
		case "escape":
			// Escape goes down in the one frame it is held for.
			Engine.Hold (KeyCode.Escape);
			break;
		case "press":
			// The argument is taken as a GameUI method name and called directly, with no click.
			Scenes.ui.gameObject.SendMessage (argument);
			break;
		default:
			Console.WriteLine (Help);
			break;
		}
		return true;
	}

	/// <summary>The cards on the table, in deal order.</summary>
	public static List<GameObject> Cards ()
	{
		List<GameObject> cards = new List<GameObject> ();
		// Holders are walked in deal order; only children with CardID are kept, which skips the
		// shadow planes.
		for (int i = 0; i < Scenes.generator.transform.childCount; i++) {
			Transform place = Scenes.generator.transform.GetChild (i);
			for (int j = 0; j < place.childCount; j++)
				if (place.GetChild (j).GetComponent<CardID> () != null)
					cards.Add (place.GetChild (j).gameObject);
		}
		return cards;
	}

	public static bool FaceUp (GameObject card)
	{
		// A card counts as face up when reveal was the last clip started on it.
		return card.animation.lastPlayed == "reveal";
	}

	public static bool OnScreen (Component panel)
	{
		// A panel is in view while its x lies within half the screen width in UI units: 640 high
		// at 16:9 gives about 1137.8 wide, so |x| must be below 568.9, and the parked menus at
		// 712.09 are out of view.
		return Mathf.Abs (panel.transform.localPosition.x) < ScreenSize.CalculateScreenSize () / 2;
	}

	/// <summary>What the screen shows: labels, the timer bar and stars, the panels in view, the lit powers and the cards.</summary>
	public static string Describe ()
	{
		if (!Scenes.InGame)
			return "[" + Application.loadedLevelName + "]";
		GameUI ui = Scenes.ui;
		List<string> lines = new List<string> ();
		string bonus = ui.scoreBonusLbl.enabled ? "   " + ui.scoreBonusLbl.text : "";
		lines.Add ("Level " + ui.levelLbl.text + "   Score " + ui.scoreLbl.text + bonus);
		int stars = new[] { ui.starGame1, ui.starGame2, ui.starGame3 }.Count (s => s.activeSelf);
		// The bar's z scale stands for the time left, printed with two decimals.
		lines.Add (string.Format (CultureInfo.InvariantCulture, "Timer {0:F2}   Stars {1}", ui.progressTimerBar.transform.localScale.z, new string ('*', stars)));
		List<string> panels = new List<string> ();
		if (ui.Tutorial.enabled)
			panels.Add ("tutorial");
		if (OnScreen (ui.pausePanelTween))
			panels.Add ("pause menu");
		if (OnScreen (ui.gameoverSprTween))
			panels.Add ("game over");
		if (OnScreen (ui.youwinSprTween)) {
			int won = new[] { ui.star1Filled, ui.star2Filled, ui.star3Filled }.Count (s => s.enabled);
			panels.Add ("you win, " + won + " stars, total " + ui.scoreEndLevelLbl.text + (ui.restartButtonEndLevel.activeSelf ? ", restart button" : ""));
		}
		if (OnScreen (ui.IAPPanelTween))
			panels.Add ("purchase");
		if (ui.loadingPanel.enabled)
			panels.Add ("loading");
		if (panels.Count > 0)
			lines.Add ("On screen: " + string.Join (", ", panels));
		List<string> powers = new List<string> ();
		if (ui.revealSmoke.activeSelf)
			powers.Add ("reveal");
		if (ui.freezeSmoke.activeSelf)
			powers.Add ("freeze");
		if (ui.burnSmoke.activeSelf)
			powers.Add ("burn");
		if (powers.Count > 0)
			lines.Add ("Powers lit: " + string.Join (", ", powers));
		// Substring(5) drops "Place", so a holder named Place3 that holds a Card2 turned down
		// prints as "3 Card2 down".
		List<string> cards = Cards ().Select (c => c.transform.parent.name.Substring (5) + " " + c.name + (FaceUp (c) ? " up" : " down")).ToList ();
		if (cards.Count > 0)
			lines.Add ("Cards: " + string.Join (" | ", cards));
		return string.Join (Environment.NewLine, lines);
	}
}
