using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The table of cards: deals the current level's pairs in shuffled places, shows them face up for
/// the level's preview time, turns them down and then lets the level start.
/// </summary>
public class CardGenerator : MonoBehaviour {

	public GameObject cardPrefab;
	public GameObject shadowPlaneCards;
	public float spaceBetweenCards = 1.2f;

	List<GameObject> cards = new List<GameObject>();

	public void InitCards()
	{
		LoadLevels.Level level = GameManager.instance.loadedLevels.listLevels[GameManager.instance.levelNumber];

		// Each pair id goes in two places, then the places are shuffled.
		List<int> places = new List<int>();
		for (int i = 0; i < level.numberOfCards; i++)
		{
			places.Add(i / 2);
		}
		for (int i = places.Count - 1; i > 0; i--)
		{
			int j = Random.Range(0, i + 1);
			int id = places[i];
			places[i] = places[j];
			places[j] = id;
		}

		List<int> dealtIds = new List<int>();
		for (int i = 0; i < places.Count; i++)
		{
			int id = places[i];

			GameObject holder = new GameObject("Place" + (i + 1));
			holder.transform.parent = transform;
			holder.transform.localPosition = new Vector3((i % level.cardsPerLine) * spaceBetweenCards, -(i / level.cardsPerLine) * spaceBetweenCards, 0);

			GameObject shadow = (GameObject)Instantiate(shadowPlaneCards);
			shadow.transform.parent = holder.transform;
			shadow.transform.localPosition = new Vector3(0, 0, 0.01f);

			GameObject card = (GameObject)Instantiate(cardPrefab);
			card.transform.parent = holder.transform;
			card.transform.localPosition = Vector3.zero;
			// The name is the match key, so both cards of a pair share it.
			card.name = "Card" + (id + 1);
			card.GetComponent<CardID>().thisCardID = id;

			// In a DifferentImagesMatch level the second card of a pair shows the second image.
			string textureName = level.textureName1;
			if (GameManager.instance.gameType == GameType.DifferentImagesMatch && dealtIds.Contains(id))
			{
				textureName = level.textureName2;
			}
			dealtIds.Add(id);
			card.renderer.material.mainTexture = Resources.Load("Cards/" + textureName + "/" + (id + 1), typeof(Texture)) as Texture;

			card.animation.Play("reveal");
			cards.Add(card);
		}

		Invoke("HideCards", level.secondsToShowCards);
	}

	void HideCards()
	{
		foreach (GameObject card in cards)
		{
			card.animation.Play("hide");
		}
		GameObject.FindGameObjectWithTag("GameController").SendMessage("LevelCanStart", SendMessageOptions.DontRequireReceiver);
	}

	public void ClearCards()
	{
		CancelInvoke("HideCards");
		foreach (GameObject card in cards)
		{
			Destroy(card.transform.parent.gameObject);
		}
		cards.Clear();
	}

	// Removes both cards of the pair.
	public void DestroyCardsSelected(int id)
	{
		foreach (GameObject card in cards.FindAll(c => c.GetComponent<CardID>().thisCardID == id))
		{
			Destroy(card.transform.parent.gameObject);
			cards.Remove(card);
		}
	}

	// The cards still on the table and not picked.
	public List<GameObject> ReturnAvailableCards()
	{
		return cards.FindAll(c => !c.GetComponent<PieceInUse>().isInUse);
	}
}
