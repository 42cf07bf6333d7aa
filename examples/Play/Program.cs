using System;
using UnityEngine;

/// <summary>
/// Starts the game: boots it, opens the level given on the command line (level 1 by default) and
/// reads typed commands, printing the screen after each.
/// </summary>
public static class Program
{
	public static void Main (string[] args)
	{
		Scenes.Boot ();
		int level = 1;
		if (args.Length > 0)
			int.TryParse (args [0], out level);
		if (!Scenes.StartLevel (level)) {
			Console.WriteLine ("Level " + level + " is not unlocked.");
			return;
		}
		Console.WriteLine (Commands.Help);
		Console.WriteLine (Commands.Describe ());
		Console.Write ("> ");
		string line;
		while ((line = Console.ReadLine ()) != null && Commands.Run (line)) {
			Console.WriteLine (Commands.Describe ());
			Console.Write ("> ");
		}
	}
}
