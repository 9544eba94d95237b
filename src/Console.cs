using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The combat log (not the developer console): each exchange of fire adds a line. The newest
/// lines are drawn at the bottom of the screen while isOn, which HexMap sets every frame.
/// </summary>
public class Console : MonoBehaviour
{
	private static Console instance;

	public static Console Instance {
		get {
			if (instance == null) {
				instance = new GameObject("Console").AddComponent<Console>();
			}
			return instance;
		}
	}

	public bool isOn;
	public int linesShown = 5;
	public List<string> events = new List<string>();

	void Awake() {
		instance = this;
	}

	void OnDestroy() {
		if (instance == this) {
			instance = null;
		}
	}

	public void AddEvent(string text) {
		events.Add(text);
	}

	void OnGUI() {
		if (!isOn) {
			return;
		}
		int first = Mathf.Max(0, events.Count - linesShown);
		for (int i = first; i < events.Count; i++) {
			GUI.Label(Utils.scaledRect(10, 640 - 24 * (events.Count - i) - 10, 600, 24), events[i]);
		}
	}
}
