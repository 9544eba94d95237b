/*
 * Static helpers that give a signed angle in degrees and scale a rectangle from a 960 by 640
 * layout to the current screen.
 */
using UnityEngine;

public class Utils {
	public static float customWidth=960,customHeight=640;

	public static float AngleSigned(Vector3 v1, Vector3 v2, Vector3 n)
	{
		// Going from right to forward about up gives -90, which is returned as 270.
		var angle = Mathf.Atan2(Vector3.Dot(n, Vector3.Cross(v1, v2)), Vector3.Dot(v1, v2)) * Mathf.Rad2Deg;
		if(angle<0)
			angle += 360;
		
		return angle;
	}
	public static Rect scaledRect(float x,float y,float width,float height){
		x = (x*Screen.width)/customWidth;
		y = (y*Screen.height)/customHeight;
		width = (width*Screen.width)/customWidth;
		height = (height*Screen.height)/customHeight;
		Rect rect = new Rect(x,y,width,height);
		return rect;
	}

}
