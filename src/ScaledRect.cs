#pragma warning disable 219
using UnityEngine;
[global::System.Serializable]

// scale GUI rect
public class ScaledRect : MonoBehaviour
{
	// custom resolution, but higher or lower resolution can be used
	[global::System.NonSerialized]
	public static float customWidth = 960;

	[global::System.NonSerialized]
	public static float customHeight = 640;

	// Function to calculate scaled rect from real coordinates
	public static Rect scaledRect(float x, float y, float width, float height)
	{
		// Scaling to screen resolution
		x = x * Screen.width / customWidth;
		y = y * Screen.height / customHeight;
		width = width * Screen.width / customWidth;
		height = height * Screen.height / customHeight;
		return new Rect(x, y, width, height);
	}
}
