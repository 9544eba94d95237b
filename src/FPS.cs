#pragma warning disable 219
using UnityEngine;

// Attach this script as a parent to the fps display item

[global::System.Serializable]
public class FPS : MonoBehaviour
{
	// Update this often (seconds)
	public float updateInterval;

	private float accum;

	private int frames;

	private float timeleft;

	public FPS()
	{
		updateInterval = 0.5f;
	}

	public virtual void Start()
	{
		if (!GetComponent<GUIText>())
		{
			print("FramesPerSecond needs a GUIText component!");
			enabled = false;
		}
		else
		{
			timeleft = updateInterval;
		}
	}

	public virtual void Update()
	{
		timeleft -= Time.deltaTime;
		// Each frame adds its own rate scaled by timeScale, so the shown value is a mean of
		// per-frame rates, not frames over elapsed time.
		accum += Time.timeScale / Time.deltaTime;
		frames++;
		// Runs once per interval; all three counters reset together so each reading covers only
		// its own window.
		if (!(timeleft > 0))
		{
			GetComponent<GUIText>().text = (accum / frames).ToString("f2");
			timeleft = updateInterval;
			accum = 0;
			frames = 0;
		}
	}
}
