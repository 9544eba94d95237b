/*
 * Samples the frame rate in an endless coroutine started from Start, writing the rounded
 * frames-per-second value to the attached GUIText every frequency seconds.
 */
using UnityEngine;

[RequireComponent(typeof(GUIText))]
public class HUDFPS : MonoBehaviour
{
	public float frequency = 0.5f;
	public int FramesPerSec { get; protected set; }
	
	void Start()
	{
		StartCoroutine(FPS());
	}
	
	private System.Collections.IEnumerator FPS()
	{
		for(;;){
			// Capture frame-per-second
			int lastFrameCount = Time.frameCount;
			float lastTime = Time.realtimeSinceStartup;
			yield return new WaitForSeconds(frequency);
			// Real elapsed time divides the frame delta, so 30 frames over 0.5 seconds gives 60
			// fps.
			float timeSpan = Time.realtimeSinceStartup - lastTime;
			int frameCount = Time.frameCount - lastFrameCount;
			
			// Display it
			FramesPerSec = Mathf.RoundToInt(frameCount / timeSpan);
			gameObject.GetComponent<GUIText>().text = FramesPerSec.ToString() + " fps";
		}
	}
}
