// NGUI replacement (own code, written from the game's calls): widgets that keep their state, and
// tweens that run from `from` to `to` over `duration` in game time.
using UnityEngine;

public static class NGUITools
{
	public static void SetActive (GameObject go, bool state)
	{
		if (go != null)
			go.SetActive (state);
	}
}

public class UIWidget : MonoBehaviour
{
	public Color color = Color.white;
}

public class UILabel : UIWidget
{
	public string text = "";
}

public class UISprite : UIWidget
{
}

public class UIPanel : MonoBehaviour
{
}

/// <summary>
/// An enabled tween samples its factor each frame. Once ends on `to`, disables itself and sends
/// callWhenFinished, where set, to eventReceiver; PingPong goes back and forth until disabled.
/// Reset starts it over.
/// </summary>
public abstract class UITweener : MonoBehaviour
{
	public enum Style
	{
		Once,
		PingPong
	}

	public Style style = Style.Once;
	public float duration = 1f;
	public string callWhenFinished;
	public GameObject eventReceiver;
	float elapsed;

	public void Reset ()
	{
		elapsed = 0f;
	}

	void Update ()
	{
		elapsed += Time.deltaTime;
		float factor = duration > 0f ? elapsed / duration : 1f;
		if (style == Style.PingPong) {
			factor %= 2f;
			Sample (factor > 1f ? 2f - factor : factor);
		} else if (factor < 1f) {
			Sample (factor);
		} else {
			Sample (1f);
			enabled = false;
			if (eventReceiver != null && !string.IsNullOrEmpty (callWhenFinished))
				eventReceiver.SendMessage (callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
		}
	}

	protected abstract void Sample (float factor);
}

public class TweenPosition : UITweener
{
	public Vector3 from, to;

	protected override void Sample (float factor)
	{
		transform.localPosition = from * (1f - factor) + to * factor;
	}
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one, to = Vector3.one;

	protected override void Sample (float factor)
	{
		transform.localScale = from * (1f - factor) + to * factor;
	}
}

/// <summary>Colours its object's label, or else its renderer's material.</summary>
public class TweenColor : UITweener
{
	public Color from = Color.white, to = Color.white;

	protected override void Sample (float factor)
	{
		Color c = Color.Lerp (from, to, factor);
		UIWidget widget = GetComponent<UIWidget> ();
		if (widget != null)
			widget.color = c;
		else if (renderer != null)
			renderer.material.color = c;
	}
}
