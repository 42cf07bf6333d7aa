using UnityEngine;

/// <summary>
/// Screen shape and the screen's width in UI units, for layouts that differ between devices.
/// </summary>
public static class ScreenSize
{
	public enum AspectRatio
	{
		ASPECT133,
		ASPECT150,
		ASPECT160,
		ASPECT166,
		ASPECT171,
		ASPECT177
	}

	// Height of the UI in its own units; the width follows the screen's shape.
	const float uiHeight = 640f;

	// The nearest of the known shapes: 4:3, 3:2, 16:10, 5:3, 1024x600 and 16:9.
	public static AspectRatio CalculateAspectRatio()
	{
		float ratio = (float)Screen.width / Screen.height;

		if (ratio < 1.415f)
			return AspectRatio.ASPECT133;
		if (ratio < 1.55f)
			return AspectRatio.ASPECT150;
		if (ratio < 1.635f)
			return AspectRatio.ASPECT160;
		if (ratio < 1.69f)
			return AspectRatio.ASPECT166;
		if (ratio < 1.74f)
			return AspectRatio.ASPECT171;
		return AspectRatio.ASPECT177;
	}

	public static float CalculateScreenSize()
	{
		return uiHeight * Screen.width / Screen.height;
	}
}
