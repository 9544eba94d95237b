using UnityEngine;
using System.Collections;

/// <summary>
/// The railway gun. ObjectivesManager turns input off, focuses the camera on the gun and sets
/// canStart: the gun then fires once at its target and hands input back. WarUnit sets canShoot
/// when the gun fires: the shell lands on the target with a shake of the camera.
/// </summary>
public class GustavScript : MonoBehaviour
{
	public bool canStart;
	public bool canShoot;
	public WarUnit target;

	WarUnit gun;

	void Start() {
		gun = GetComponent<WarUnit>();
	}

	void Update() {
		if (canStart) {
			canStart = false;
			StartCoroutine(CutScene());
		}
		if (canShoot) {
			canShoot = false;
			if (target != null) {
				ScrollTextManager.Instance.ShowShrapnel(target.transform.position);
			}
			CameraScript.Instance.CameraShake();
		}
	}

	IEnumerator CutScene() {
		if (target != null && !target.isDying) {
			target.distanceFromDoer = HexMap.Instance.ManhattanDistance(gun.row, gun.column, target.row, target.column);
			if (HexMap.Instance.Action(gun, target)) {
				while (!gun.IsIdle) {
					yield return null;
				}
			}
		}
		InputManager.Instance.EnabledInput = true;
	}
}
