using UnityEngine;

/// <summary>
/// The hint pop-up. It lives only in scenes that hold the hint object, so Instance is null
/// elsewhere and callers check it. A hint shows beside its world position until the player closes
/// it.
/// </summary>
public class BubbleInfo : MonoBehaviour
{
	public static BubbleInfo Instance { get; private set; }

	public string title = string.Empty;
	public string text = string.Empty;
	public bool isShowing;
	Vector3 screenPos;

	void Awake() {
		Instance = this;
	}

	void OnDestroy() {
		if (Instance == this) {
			Instance = null;
		}
	}

	public void ShowText(string text, Vector3 pos, string title) {
		this.text = text;
		this.title = title;
		screenPos = Camera.main.WorldToScreenPoint(pos);
		isShowing = true;
	}

	void OnGUI() {
		if (!isShowing) {
			return;
		}
		// GUI rects count y from the top, screen points from the bottom.
		Rect area = new Rect(Mathf.Clamp(screenPos.x, 0, Screen.width - 300), Mathf.Clamp(Screen.height - screenPos.y, 0, Screen.height - 160), 300, 160);
		GUI.Box(area, title);
		GUI.Label(new Rect(area.x + 10, area.y + 25, area.width - 20, area.height - 75), text);
		if (GUI.Button(new Rect(area.x + area.width - 90, area.y + area.height - 45, 80, 35), "OK")) {
			isShowing = false;
		}
	}
}
