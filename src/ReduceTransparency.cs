using UnityEngine;

/// <summary>
/// Fades the attack-range outline: its line's material goes from opaque to clear over duration
/// seconds. Restart makes it opaque again for the next outline.
/// </summary>
public class ReduceTransparency : MonoBehaviour
{
	public float duration = 2f;
	public float alpha = 1f;

	public void Restart() {
		alpha = 1f;
		Apply();
	}

	void Update() {
		if (alpha <= 0) {
			return;
		}
		alpha = Mathf.Max(0, alpha - Time.deltaTime / duration);
		Apply();
	}

	void Apply() {
		Renderer line = GetComponent<Renderer>();
		if (line != null && line.sharedMaterial != null) {
			Color c = line.sharedMaterial.color;
			line.sharedMaterial.color = new Color(c.r, c.g, c.b, alpha);
		}
	}
}
