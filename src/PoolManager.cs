using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Reuses the battle's short-lived effect objects instead of loading new ones: flying debris, the
/// attack arrow and the smoke over a damaged unit.
/// </summary>
public class PoolManager : MonoBehaviour
{
	private static PoolManager instance;

	public static PoolManager Instance {
		get {
			if (instance == null) {
				instance = new GameObject("PoolManager").AddComponent<PoolManager>();
			}
			return instance;
		}
	}

	public float debrisSpeed = 1.5f;
	public float debrisTime = 0.6f;

	List<GameObject> tankDebris = new List<GameObject>(), infantryDebris = new List<GameObject>();
	GameObject arrow, brokenArrow;

	void Awake() {
		instance = this;
	}

	void OnDestroy() {
		if (instance == this) {
			instance = null;
		}
	}

	GameObject Take(List<GameObject> pool, string prefab) {
		pool.RemoveAll(g => g == null);
		foreach (GameObject g in pool) {
			if (!g.activeSelf) {
				g.SetActive(true);
				return g;
			}
		}
		GameObject made = (GameObject)Instantiate(Resources.Load(prefab));
		pool.Add(made);
		return made;
	}

	/// <summary>
	/// Debris flies off along dir from pos and is put back after debrisTime.
	/// </summary>
	public void InstantiateFlyingDebris(Vector3 pos, Vector3 dir, bool isTank) {
		GameObject piece = isTank ? Take(tankDebris, "Effects/DebrisTank") : Take(infantryDebris, "Effects/DebrisInfantry");
		piece.transform.position = pos;
		Hashtable fly = new Hashtable();
		fly.Add("position", pos + dir.normalized * debrisSpeed * debrisTime);
		fly.Add("time", debrisTime);
		fly.Add("easetype", iTween.EaseType.easeOutCirc);
		iTween.MoveTo(piece, fly);
		StartCoroutine(PutBack(piece));
	}

	IEnumerator PutBack(GameObject piece) {
		yield return new WaitForSeconds(debrisTime);
		if (piece != null) {
			piece.SetActive(false);
		}
	}

	/// <summary>
	/// One arrow of each kind, from origin to target while shown.
	/// </summary>
	public void InstantiateArrow(bool show, Vector3 target, Vector3 origin, bool broken) {
		GameObject shown = broken ? brokenArrow : arrow;
		if (!show) {
			if (shown != null) {
				shown.SetActive(false);
			}
			return;
		}
		if (shown == null) {
			shown = (GameObject)Instantiate(Resources.Load(broken ? "AttackArrowBroken" : "AttackArrow"), target, Quaternion.identity);
			if (broken) {
				brokenArrow = shown;
			} else {
				arrow = shown;
			}
		}
		shown.SetActive(true);
		shown.GetComponent<ScrollingArrow>().SetTarget(target, origin);
	}

	/// <summary>
	/// The smoke is a child named "SmokeHurt", which WarUnit and the resupply look for.
	/// </summary>
	public void SmokeDamage(bool show, Transform unit) {
		Transform smoke = unit.Find("SmokeHurt");
		if (!show) {
			if (smoke != null) {
				Destroy(smoke.gameObject);
			}
			return;
		}
		if (smoke == null) {
			GameObject made = (GameObject)Instantiate(Resources.Load("Effects/SmokeHurt"), unit.position + new Vector3(0, 0, -0.5f), Quaternion.identity);
			made.name = "SmokeHurt";
			made.transform.parent = unit;
		}
	}
}
