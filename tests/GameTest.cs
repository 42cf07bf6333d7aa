using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine stand-in is one static world: tests run one at a time.
[assembly: CollectionBehavior (DisableTestParallelization = true)]

/// <summary>
/// Each test gets a fresh world and its own save folder, and plays through the scenes that
/// examples/Play builds, with its typed commands.
/// </summary>
public abstract class GameTest : IDisposable
{
	readonly string dataPath = Directory.CreateTempSubdirectory ("memorycards").FullName;

	protected GameTest ()
	{
		Engine.Reset ();
		Application.persistentDataPath = dataPath;
	}

	public void Dispose ()
	{
		Engine.Reset ();
		Billing.AnswerPaid (false);
		Directory.Delete (dataPath, true);
	}

	protected static GameManager Manager { get { return GameManager.instance; } }

	protected static LoadLevels.Level Level (int number)
	{
		return GameManager.instance.loadedLevels.listLevels [number - 1];
	}

	/// <summary>Boots, unlocks the level as earlier play would have, and opens it as the menu would.</summary>
	protected static void Open (int number)
	{
		Scenes.Boot ();
		Level (number).isLocked = false;
		Assert.True (Scenes.StartLevel (number));
	}

	/// <summary>Waits out the tutorial and the preview: the cards are then down and the bar runs.</summary>
	protected static void WaitForDeal ()
	{
		Engine.Run ((Manager.levelNumber == 0 ? 10f : 0f) + Level (Manager.levelNumber + 1).secondsToShowCards + 0.1f);
	}

	protected static float Bar { get { return Scenes.ui.progressTimerBar.transform.localScale.z; } }

	protected static List<GameObject> Cards ()
	{
		return Commands.Cards ();
	}

	protected static void Pick (GameObject card)
	{
		Commands.Run ("card " + card.transform.parent.name.Substring (5));
	}

	protected static void PickPair ()
	{
		IGrouping<string, GameObject> pair = Cards ().Where (c => !Commands.FaceUp (c)).GroupBy (c => c.name).First (g => g.Count () == 2);
		Pick (pair.First ());
		Pick (pair.Last ());
	}

	protected static void Match ()
	{
		PickPair ();
		Engine.Run (1.2f);
	}

	protected static void Miss ()
	{
		GameObject first = Cards () [0];
		Pick (first);
		Pick (Cards ().First (c => c.name != first.name));
		Engine.Run (1.2f);
	}

	/// <summary>Matches every pair, then waits until the win screen is in.</summary>
	protected static void WinLevel ()
	{
		while (Cards ().Count > 0)
			Match ();
		Engine.Run (8f);
	}

	/// <summary>What a menu button sends, then time for its slide.</summary>
	protected static void Press (string method)
	{
		Commands.Run ("press " + method);
		Engine.Run (1.5f);
	}

	protected static bool OnScreen (Component panel)
	{
		return Commands.OnScreen (panel);
	}
}
