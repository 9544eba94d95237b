/*
 * Fades the attached Light linearly from its starting intensity toward zero over 1.2 seconds.
 */
#pragma warning disable 219
using UnityEngine;
[global::System.Serializable]
public class FadeOutLight : MonoBehaviour
{
	public float startIntensity;

	public float count;

	public float duration;

	public virtual void Start()
	{
		duration = 1.2f;
		count = 0;
		startIntensity = GetComponent<Light>().intensity;
	}

	public virtual void Update()
	{
		if (!(count / duration >= 1))
		{
			// At count 0.6 the intensity is half the start; updates stop at 1.2, leaving the last
			// value just above zero.
			GetComponent<Light>().intensity = Mathf.Lerp(startIntensity, 0, count / duration);
			count += Time.deltaTime;
		}
	}
}
