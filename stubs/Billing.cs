// Billing stand-in (an app-store purchase service, not rebuilt): every purchase answers unpaid.
// Only a test's own call to AnswerPaid makes it answer paid; no start, setting or example does.
using UnityEngine;

public static class Billing
{
	static bool paid;

	public static void AnswerPaid (bool value)
	{
		paid = value;
	}

	public static bool Purchase ()
	{
		Debug.Log ("Billing: " + (paid ? "paid" : "unpaid"));
		return paid;
	}
}
