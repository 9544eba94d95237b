/*
 * Checks the signed-angle helper and the two rect scalers that map a 960x640 layout onto the
 * current screen.
 */
using UnityEngine;
using Xunit;

public class LayoutTests : World
{
	[Fact]
	public void AngleSignedGivesTheQuarterTurnEachWay()
	{
		Assert.Equal(90, Utils.AngleSigned(Vector3.right, Vector3.up, Vector3.forward), 3);
		Assert.Equal(270, Utils.AngleSigned(Vector3.up, Vector3.right, Vector3.forward), 3);
		Assert.Equal(0, Utils.AngleSigned(Vector3.up, Vector3.up, Vector3.forward), 3);
	}

	[Fact]
	public void BothScaledRectsMapThe960x640LayoutOntoTheScreen()
	{
		Screen.SetResolution(1920, 1280, false);
		// At 1920x1280 every value doubles; at 480x640, x and width halve while y and height keep
		// their 640 scale.
		Assert.Equal(new Rect(960, 200, 200, 100), Utils.scaledRect(480, 100, 100, 50));
		Assert.Equal(new Rect(960, 200, 200, 100), ScaledRect.scaledRect(480, 100, 100, 50));

		Screen.SetResolution(480, 640, false);
		Assert.Equal(new Rect(240, 100, 50, 50), Utils.scaledRect(480, 100, 100, 50));
	}
}
