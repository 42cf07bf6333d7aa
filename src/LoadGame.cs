/*
 * Asks Unity to replace the current scene with MainMenu.
 */
using UnityEngine;

public static class LoadGame
{
	public static void LoadMenu()
	{
		Application.LoadLevel("MainMenu");
	}
}
