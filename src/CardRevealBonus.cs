using UnityEngine;

/// <summary>
/// Added to a card by the reveal power: shows it for the level's preview time, turns it down, lets
/// play go on and removes itself.
/// </summary>
public class CardRevealBonus : MonoBehaviour {

	void Start()
	{
		animation.Play("reveal");
		Invoke("HideCard", GameManager.instance.loadedLevels.listLevels[GameManager.instance.levelNumber].secondsToShowCards);
	}

	void HideCard()
	{
		animation.Play("hide");
		GameObject.FindGameObjectWithTag("GameController").SendMessage("UnpauseGameAfterBonus", SendMessageOptions.DontRequireReceiver);
		Destroy(this);
	}
}
