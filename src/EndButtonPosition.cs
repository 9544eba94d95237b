using UnityEngine;

/// <summary>
/// Keeps the end-turn button in the bottom-right corner of the GUI camera, as InGameMenu.Reposition
/// keeps the menu at the top.
/// </summary>
public class EndButtonPosition : MonoBehaviour
{
	public Vector2 margin = new Vector2(0.2f, 0.2f);

	public void Reposition() {
		Camera cameraGUI = GetComponentInParent<Camera>();
		float height = cameraGUI.orthographicSize;
		transform.localPosition = new Vector3(height * cameraGUI.aspect - margin.x, -height + margin.y, transform.localPosition.z);
	}
}
