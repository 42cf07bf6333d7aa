using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Unity's part: the boot scene, and the game scene as the main menu would load it. The menu's own
/// scripts are not part of this code; StartLevel does what its level buttons would.
/// </summary>
public static class Scenes
{
	public const int CardLayer = 13;
	public const int PowerButtonLayer = 11;

	public static GameUI ui;
	public static CardSelection selection;
	public static CardGenerator generator;

	/// <summary>Builds the boot scene and runs frames until GameManager has loaded the main menu.</summary>
	public static void Boot ()
	{
		Engine.AddScene ("Game", BuildGame);
		new GameObject ("GameManager").AddComponent<GameManager> ();
		for (int frames = 0; Application.loadedLevelName != "MainMenu" && frames < 600; frames++)
			Engine.Frame ();
	}

	/// <summary>Loads the game scene at a level given by its number, only if it is unlocked, and runs its first frame.</summary>
	public static bool StartLevel (int number)
	{
		List<LoadLevels.Level> levels = GameManager.instance.loadedLevels.listLevels;
		if (number < 1 || number > levels.Count || levels [number - 1].isLocked)
			return false;
		GameManager.instance.levelNumber = number - 1;
		GameManager.instance.gameType = levels [number - 1].typeOfLevel == 2 ? GameType.DifferentImagesMatch : GameType.NormalMatch;
		Application.LoadLevel ("Game");
		Engine.Frame ();
		return true;
	}

	public static bool InGame { get { return Application.loadedLevelName == "Game"; } }

	/// <summary>Wired while inactive, then activated: the card table, the camera, then the controller, so that
	/// CardSelection subscribes to GameUI's events before GameUI deals.</summary>
	static void BuildGame ()
	{
		GameObject table = Inactive ("CardGenerator", "CardGenerator");
		generator = table.AddComponent<CardGenerator> ();
		generator.cardPrefab = CardPrefab ();
		generator.shadowPlaneCards = Prefab ("shadowPlaneCards");
		generator.shadowPlaneCards.AddComponent<Renderer> ();

		GameObject camera = Inactive ("Main Camera", "MainCamera");
		camera.transform.position = new Vector3 (0, 0, -10);
		camera.AddComponent<Camera> ();
		selection = camera.AddComponent<CardSelection> ();

		GameObject controller = Inactive ("GameController", "GameController");
		ui = controller.AddComponent<GameUI> ();

		Dictionary<string, GameObject> objects = new Dictionary<string, GameObject> ();
		Wire (selection, objects);
		Wire (ui, objects);

		table.SetActive (true);
		camera.SetActive (true);
		controller.SetActive (true);
	}

	static GameObject Inactive (string name, string tag)
	{
		GameObject go = new GameObject (name);
		go.tag = tag;
		go.SetActive (false);
		return go;
	}

	static GameObject Prefab (string name)
	{
		GameObject go = new GameObject (name);
		Engine.MakeAsset (go);
		return go;
	}

	static GameObject CardPrefab ()
	{
		GameObject card = Prefab ("Card");
		card.layer = CardLayer;
		card.AddComponent<BoxCollider> ().size = new Vector3 (1, 1, 0.1f);
		card.AddComponent<Renderer> ();
		Animation animation = card.AddComponent<Animation> ();
		animation.clip = new AnimationClip { name = "reveal", length = 0.5f };
		animation.AddClip (animation.clip, "reveal");
		animation.AddClip (new AnimationClip { name = "hide", length = 0.5f }, "hide");
		card.AddComponent<PieceInUse> ();
		card.AddComponent<CardID> ();
		return card;
	}

	/// <summary>Gives each public reference field of the script an object of its own, one object per field name
	/// shared between the scripts. Power buttons and the back button sit below the table, clear of the cards.</summary>
	static void Wire (MonoBehaviour owner, Dictionary<string, GameObject> objects)
	{
		foreach (FieldInfo field in owner.GetType ().GetFields (BindingFlags.Public | BindingFlags.Instance)) {
			bool isObject = field.FieldType == typeof(GameObject);
			if (!isObject && !typeof(Component).IsAssignableFrom (field.FieldType))
				continue;
			GameObject go;
			if (!objects.TryGetValue (field.Name, out go)) {
				go = new GameObject (field.Name);
				objects [field.Name] = go;
				Place (go);
			}
			if (isObject) {
				field.SetValue (owner, go);
				continue;
			}
			Component component = go.GetComponent (field.FieldType) ?? go.AddComponent (field.FieldType);
			field.SetValue (owner, component);
			UITweener tween = component as UITweener;
			if (tween != null) {
				tween.enabled = false;
				tween.eventReceiver = owner.gameObject;
			}
			AudioSource audio = component as AudioSource;
			if (audio != null)
				audio.clip = new AudioClip { name = field.Name, length = 1f };
			if (component is Camera)
				go.transform.position = new Vector3 (0, 0, -10);
		}
	}

	static void Place (GameObject go)
	{
		switch (go.name) {
		case "revealPowerButton":
			PowerButton (go, 0);
			break;
		case "freezeTimePowerButton":
			PowerButton (go, 2);
			break;
		case "equalCardsPowerButton":
			PowerButton (go, 4);
			break;
		case "backButton3D":
			go.AddComponent<BoxCollider> ();
			go.transform.position = new Vector3 (-4, -8, 0);
			break;
		// The menus wait off screen, where their tweens start from.
		case "pausePanelTween":
		case "gameoverSprTween":
		case "youwinSprTween":
			go.transform.localPosition = new Vector3 (712.09f, 0, 0);
			break;
		case "IAPPanelTween":
			go.transform.localPosition = new Vector3 (-(ScreenSize.CalculateScreenSize () + 400), 0, 0);
			break;
		}
	}

	static void PowerButton (GameObject go, float x)
	{
		go.layer = PowerButtonLayer;
		go.AddComponent<Renderer> ();
		go.AddComponent<BoxCollider> ();
		go.transform.position = new Vector3 (x, -8, 0);
	}
}
