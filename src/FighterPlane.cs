using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The air strike. Like SupplyPlane it flies through its waypoints, from the first hex (the
/// target's) to the last, where it leaves the map; over the target it strafes it, and the strike
/// counts for the objectives. Each anti-aircraft gun it passes within a unit of rolls once to shoot
/// it down.
/// </summary>
public class FighterPlane : MonoBehaviour
{
	public float speed = 1f;
	/// <summary>
	/// Hit points the strafing run takes off the target. A strike can't be dodged or deflected.
	/// </summary>
	public float damage = 300f;
	public List<Vector2> destination = new List<Vector2>();
	public WarUnit target;

	private int index = 0;
	private Vector3 waypoint;
	private List<WarUnit> locsAA;
	private bool isDying;

	void Start()
	{
		locsAA = AIPlayer.Instance.GetAAGunsLocations();
		waypoint = Waypoint(index);
	}

	Vector3 Waypoint(int i)
	{
		Vector3 pos = HexMap.Instance.GetMapPos((int)destination[i].x, (int)destination[i].y);
		pos.z = transform.position.z;
		return pos;
	}

	void Update()
	{
		if (isDying)
			return;
		if (Vector3.Distance(waypoint, transform.position) < 0.1f)
		{
			if (index == 0)
				Strike();
			index++;
			if (index == destination.Count)
			{
				Destroy(gameObject);
				return;
			}
			waypoint = Waypoint(index);
		}
	}

	void Strike()
	{
		if (target != null && !target.isDying)
		{
			ScrollTextManager.Instance.ShowMachineGunEffect(transform.position, target.transform.position, (target.transform.position - transform.position).normalized);
			target.RecieveDamage(damage, false);
			target.ApplyDamageResult();
		}
		ObjectivesManager.Instance.CallAirStrike();
	}

	void FixedUpdate()
	{
		transform.position = Vector3.MoveTowards(transform.position, waypoint, speed / 100f);

		for (int i = 0; i < locsAA.Count; i++)
		{
			if (Vector3.Distance(transform.position, locsAA[i].transform.position) < 1 && !isDying)
			{
				// As for SupplyPlane: a roll of 7 to 9 out of 1 to 9 misses.
				if (Random.Range(1, 10) > 6)
				{
					ScrollTextManager.Instance.ShowText(locsAA[i].transform.position, "Miss");
					locsAA.RemoveAt(i);
				}
				else
				{
					locsAA[i].ShowEffect("fire");
					isDying = true;
					StartCoroutine(GetShotDown());
				}
			}
		}
	}

	private IEnumerator GetShotDown()
	{
		GameObject.Find("plane_crash").GetComponent<AudioSource>().Play();
		for (int i = 0; i < 3; i++)
		{
			yield return new WaitForSeconds(0.4f);
			ScrollTextManager.Instance.ShowFlakShoot(transform.position);
		}
		Destroy(gameObject);
	}
}
