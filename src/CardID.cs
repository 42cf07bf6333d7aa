using UnityEngine;

/// <summary>
/// Both cards of a pair carry the same id.
/// </summary>
public class CardID : MonoBehaviour {

	public int thisCardID;
}
