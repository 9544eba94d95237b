using UnityEngine;

/// <summary>
/// One rocket of a Katyusha salvo. It flies straight to its destination and bursts there; the
/// sixth and last rocket of the salvo also shakes the camera.
/// </summary>
public class KatushaFire : MonoBehaviour
{
	public Vector3 destination;
	public int index;
	public float speed = 3f;

	void Update() {
		transform.position = Vector3.MoveTowards(transform.position, destination, speed * Time.deltaTime);
		if (Vector3.Distance(transform.position, destination) < 0.01f) {
			ScrollTextManager.Instance.ShowShrapnel(destination);
			if (index == 6) {
				CameraScript.Instance.CameraShake();
			}
			Destroy(gameObject);
		}
	}
}
