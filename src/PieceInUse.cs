using UnityEngine;

/// <summary>
/// Set while a card is face up for a pick, so it cannot be picked again.
/// </summary>
public class PieceInUse : MonoBehaviour {

	public bool isInUse;
}
