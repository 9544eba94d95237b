/*
 * Drops a supply crate onto a unit: a linear 1.5 s fall to destination while swaying through four
 * timed rotations. It then waits 2.5 s, refills the target's fuel, ammo and strength, ends its
 * turn, shows feedback and destroys itself.
 */
using UnityEngine;
using System.Collections;

public class SupplyPara : MonoBehaviour 
{
	/// <summary>
	/// Both fields must be set right after instantiation, before Start runs, since the coroutine
	/// reads them.
	/// </summary>
	public Vector3 destination;
	public WarUnit target;
	// Use this for initialization
	void Start () 
	{
		StartCoroutine(FallingAnimation());
	}
	
	// Update is called once per frame
	void Update () 
	{
		
	}

	IEnumerator FallingAnimation ()
	{
		Hashtable param = new Hashtable ();
		param.Add("position", destination);
		param.Add("easetype", iTween.EaseType.linear);
		param.Add("time", 1.5f);
		iTween.MoveTo(gameObject, param);

		// The rotations chain through their delays: 50 degrees by 0.3 s, -40 by 0.8 s, 20 by 1.4
		// s, then 0 by 1.6 s, all done before the 2.5 s wait ends.
		Hashtable param2 = new Hashtable ();
		param2.Add("rotation", new Vector3(0,0,50));
		param2.Add("time", 0.3f);
		param2.Add("easetype", iTween.EaseType.easeOutCirc);
		iTween.RotateTo(gameObject, param2);

		Hashtable param3 = new Hashtable ();
		param3.Add("rotation", new Vector3(0,0,-40));
		param3.Add("delay", 0.3f);
		param3.Add("time", 0.5f);
		param3.Add("easetype", iTween.EaseType.easeOutCirc);
		iTween.RotateTo(gameObject, param3);

		Hashtable param4 = new Hashtable ();
		param4.Add("rotation", new Vector3(0,0,20));
		param4.Add("delay", 0.8f);
		param4.Add("time", 0.6f);
		param4.Add("easetype", iTween.EaseType.easeOutCirc);
		iTween.RotateTo(gameObject, param4);

		Hashtable param5 = new Hashtable ();
		param5.Add("rotation", new Vector3(0,0,0));
		param5.Add("delay", 1.4f);
		param5.Add("time", 0.2f);
		param5.Add("easetype", iTween.EaseType.easeOutCirc);
		iTween.RotateTo(gameObject, param5);

		yield return new WaitForSeconds(2.5f);

		// Unlike the resupply in SupplyDepotBar.Deploy, this refill charges no cash and leaves
		// unitSizeAux as it was.
		target.fuel = target.maxFuel;
		target.ammo = target.maxAmmo;
		target.unitSize = target.maxUnitSize;
        target.isDoneAttackingThisTurn = true;
        target.movementLeft = -3;

		ScrollTextManager.Instance.ShowText(transform.position, "Supplies added!");		
		Instantiate(Resources.Load("Effects/Parachute_diamond"), transform.position, Quaternion.identity);

		Destroy(gameObject);
	}
	
}
