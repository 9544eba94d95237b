/*
 * Flies a plane along hex-map waypoints, turning smoothly between legs and choosing a directional
 * sprite from its heading. At each waypoint except the last it spawns a paratrooper or supply drop
 * aimed at that hex, and the last waypoint destroys it. FixedUpdate moves it and rolls against the
 * AI player's anti-aircraft guns. A hit sets isDying, which freezes Update and starts the crash
 * coroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SupplyPlane : MonoBehaviour
{
	public float speed=1f;
	public List<Vector2> destination;
	/// <summary>
	/// World positions are filled lazily: an entry is computed only when the plane starts heading
	/// toward that waypoint.
	/// </summary>
	private Vector3[] destinationPos;
	private Vector3 movementDirection;
	private Vector3 movementDirection2;
	private Vector3 movementDirectionLerp;
	private float lerpingIndex;
	private tk2dSprite sprite;
	private int index=0;
	private List<WarUnit> locsAA;
	public bool isCarryingParatroopers;
	private bool hasDeployed;
	public WarUnit target;

	private bool isDying;

	void Start ()
	{
		// At least one destination is required; only the first waypoint is converted here, raised
		// 0.2 in y and kept on the plane's own z.
		destinationPos = new Vector3[destination.Count];
		sprite = gameObject.GetComponent<tk2dSprite>();
		destinationPos[index]=HexMap.Instance.GetMapPos((int)destination[index].x,(int)destination[index].y);
		destinationPos[index].z=transform.position.z;
		destinationPos[index].y+=0.2f;
		movementDirection = destinationPos[index]-transform.position;
		movementDirection.Normalize();
		movementDirectionLerp = movementDirection;
		movementDirection2 = movementDirection;
		locsAA = new List<WarUnit>();
		locsAA = AIPlayer.Instance.GetAAGunsLocations();
	}

	void SetFocus()
	{
		CameraScript.Instance.FocusOn(transform.position, false);
	}

	void Update ()
	{
		if (isDying)
			return;
		// Being within 0.1 units counts as arrival; the drop goes to the hex just reached,
		// destination[index-1], offset to z -3.
		if(Vector3.Distance(destinationPos[index],transform.position)<0.1f)
		{
			index++;
			// Arriving at the last waypoint removes the plane without a drop, so a two-waypoint
			// route drops once, at the first.
			if(index==destination.Count)
			{
				Destroy(gameObject);
				return;
			}
			GameObject para;
			if(isCarryingParatroopers)
			{
				para = (GameObject)Instantiate(Resources.Load("ParatroopersAir"),transform.position,Quaternion.identity);
				para.GetComponent<SupplyParatrooper>().destination = HexMap.Instance.GetMapPos((int)destination[index-1].x,(int)destination[index-1].y)+new Vector3(0,0,-3);
				para.GetComponent<SupplyParatrooper>().destX = (int)destination[index-1].x;
				para.GetComponent<SupplyParatrooper>().destY = (int)destination[index-1].y;
			}
			else
			{
				para = (GameObject)Instantiate(Resources.Load("SupplyPara"),transform.position,Quaternion.identity);
				para.GetComponent<SupplyPara>().destination = HexMap.Instance.GetMapPos((int)destination[index-1].x,(int)destination[index-1].y)+new Vector3(0,0,-3);
				para.GetComponent<SupplyPara>().target=target;
			}
			hasDeployed=true;
			destinationPos[index]=HexMap.Instance.GetMapPos((int)destination[index].x,(int)destination[index].y);
			destinationPos[index].z=transform.position.z;
			destinationPos[index].y+=0.2f;
			movementDirection=movementDirection2;
			lerpingIndex=0;
		}
		movementDirection2 = destinationPos[index]-transform.position;
		movementDirection2.Normalize();
		// The y sign picks the upper or lower half, and x compared with the cosines of 15° to 165°
		// picks one of seven 30° sectors; the blended vector is not renormalized, so mid-turn its
		// shorter length changes which sector matches.
		if(movementDirectionLerp.y>0)
		{
			if(movementDirectionLerp.x>Mathf.Cos(15f*Mathf.Deg2Rad))
			{
				sprite.spriteId = sprite.GetSpriteIdByName("10");
			}
			else if(movementDirectionLerp.x>Mathf.Cos(45f*Mathf.Deg2Rad))
			{
				sprite.spriteId = sprite.GetSpriteIdByName("9");
			}
			else if(movementDirectionLerp.x>Mathf.Cos(75f*Mathf.Deg2Rad))
			{
				sprite.spriteId = sprite.GetSpriteIdByName("8");
			}
			else if(movementDirectionLerp.x>Mathf.Cos(105f*Mathf.Deg2Rad))
			{
				sprite.spriteId = sprite.GetSpriteIdByName("7");
			}
			else if(movementDirectionLerp.x>Mathf.Cos(135f*Mathf.Deg2Rad))
			{
				sprite.spriteId = sprite.GetSpriteIdByName("6");
			}
			else if(movementDirectionLerp.x>Mathf.Cos(165f*Mathf.Deg2Rad))
			{
				sprite.spriteId = sprite.GetSpriteIdByName("5");
			}
			else
			{
				sprite.spriteId = sprite.GetSpriteIdByName("4");
			}
		}
		else
		{
			if(movementDirectionLerp.x>Mathf.Cos(15f*Mathf.Deg2Rad))
			{
				sprite.spriteId = sprite.GetSpriteIdByName("10");
			}
			else if(movementDirectionLerp.x>Mathf.Cos(45f*Mathf.Deg2Rad))
			{
				sprite.spriteId = sprite.GetSpriteIdByName("11");
			}
			else if(movementDirectionLerp.x>Mathf.Cos(75f*Mathf.Deg2Rad))
			{
				sprite.spriteId = sprite.GetSpriteIdByName("0");
			}
			else if(movementDirectionLerp.x>Mathf.Cos(105f*Mathf.Deg2Rad))
			{
				sprite.spriteId = sprite.GetSpriteIdByName("1");
			}
			else if(movementDirectionLerp.x>Mathf.Cos(135f*Mathf.Deg2Rad))
			{
				sprite.spriteId = sprite.GetSpriteIdByName("2");
			}
			else if(movementDirectionLerp.x>Mathf.Cos(165f*Mathf.Deg2Rad))
			{
				sprite.spriteId = sprite.GetSpriteIdByName("3");
			}
			else
			{
				sprite.spriteId = sprite.GetSpriteIdByName("4");
			}
		}
	}
	void FixedUpdate()
	{
		if(hasDeployed)
		{
			// After the first drop the engine sound fades by 0.01 each physics step.
			gameObject.GetComponent<AudioSource>().volume -=0.01f;
		}
		movementDirectionLerp = Vector3.Lerp(movementDirection,movementDirection2,lerpingIndex);
		transform.position+=movementDirectionLerp*speed/100f;
		// At speed 1 the turn completes after 75 physics steps, while the plane advances 0.01
		// units per step.
		lerpingIndex+=speed/75f;
		if(lerpingIndex>1)
			lerpingIndex=1;

		for(int i=0;i<locsAA.Count;i++)
		{
			if(Vector3.Distance(transform.position, locsAA[i].transform.position)<1 && !isDying)
			{
				// Integer Random.Range excludes the upper bound, so rolls run 1 to 9: 7 to 9
				// (three in nine) miss and remove that gun from the list so it cannot fire again,
				// and 1 to 6 shoot the plane down.
				int roll = Random.Range(1,10);
				if(roll>6)
				{
					ScrollTextManager.Instance.ShowText(locsAA[i].transform.position, "Miss");
					locsAA.RemoveAt(i);
				}
				else
				{
					locsAA[i].ShowEffect("fire");
					isDying=true;
					StartCoroutine(GetShotDown());
				}
			}
		}
	}

	private IEnumerator GetShotDown()
	{
		// Plays the crash sound, shows three flak effects 0.4 seconds apart, then destroys the
		// plane; movement in FixedUpdate continues meanwhile.
		GameObject.Find("plane_crash").GetComponent<AudioSource>().Play();
		yield return new WaitForSeconds(0.4f);
		ScrollTextManager.Instance.ShowFlakShoot(transform.position);
		yield return new WaitForSeconds(0.4f);
		ScrollTextManager.Instance.ShowFlakShoot(transform.position);
		yield return new WaitForSeconds(0.4f);
		ScrollTextManager.Instance.ShowFlakShoot(transform.position);
		Destroy(gameObject);
	}
}
