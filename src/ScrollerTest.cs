using UnityEngine;

/// <summary>
/// Floating text label for messages that have no sprite. Like ScrollingCombatState it rises,
/// fades and, after its time, frees its slot in ScrollTextManager and goes. message must be set
/// before Start.
/// </summary>
public class ScrollerTest : MonoBehaviour
{
	public string message;
	public float speed = 100;
	public float time = 1.5f;
	float startTime;
	Vector3 initPos;
	TextMesh label;

	void Start() {
		initPos = transform.position;
		startTime = Time.time;
		label = GetComponentInChildren<TextMesh>();
		if (label != null) {
			label.text = message;
		}
	}

	void Update() {
		if (Time.time > startTime + time) {
			ScrollTextManager.Instance.Remove(initPos);
			Destroy(gameObject);
		}
	}

	void FixedUpdate() {
		transform.Translate(new Vector3(0, speed / 1000, 0));
		if (label != null) {
			label.color = new Color(label.color.r, label.color.g, label.color.b, 1 - (Time.time - startTime) / time);
		}
	}
}
