// Stand-in for DisplayMetricsAndroid (Android display metrics query): the screen's pixels, density 1.
using UnityEngine;

public static class DisplayMetricsAndroid
{
	public static int WidthPixels { get { return Screen.width; } }
	public static int HeightPixels { get { return Screen.height; } }
	public static float Density { get { return 1f; } }
}
