/*
 * Shows target for duration seconds per EnableObject call, starting hidden.
 */
using UnityEngine;

public class EnableObjects : MonoBehaviour
{
	public GameObject target;
	bool isPressed;
	public float duration = 0.2f;

	void Start ()
	{
		if( target != null)
			NGUITools.SetActive(target, false);
	}
	
	
	public void EnableObject ()
	{
		// Ignores calls until TurnOffObject clears the flag, keeping one pending hide at a time.
		if(!isPressed)
		{
			isPressed = true;
			NGUITools.SetActive(target, true);
			Invoke("TurnOffObject",duration);
		}
	}
	
	
	void TurnOffObject()
	{
		NGUITools.SetActive(target, false);
		isPressed = false;
	}
}
