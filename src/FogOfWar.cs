/*
 * Reveals the units under a fog area. Passing false to ActivateFog also uses iTween to fade
 * _BlendFactor on the children's materials from 1 to 0 over three seconds. When the fade ends, the
 * child colliders are disabled, the hex map refreshes its selection and the fog object is
 * deactivated.
 */
using UnityEngine;
using System.Collections;

public class FogOfWar : MonoBehaviour 
{
	public WarUnit[] unitsUnderFog;
	// Use this for initialization
	void Start () {
	
	}

	public void ActivateFog(bool sel)
	{
		for(int i=0; i < unitsUnderFog.Length; i++)
		{
			unitsUnderFog[i].gameObject.SetActive(true);
		}
		
		if(!sel)
		{
			Hashtable hash = new Hashtable();
			hash.Add("from", 1.0f);
			hash.Add("to", 0.0f);
			hash.Add("time", 3.0f);
			// iTween calls these methods by name on this object, so renaming them stops the fade
			// callbacks.
			hash.Add("onupdate", "UpdateTransparency");
			hash.Add("oncomplete", "DoneAnimating");
			
			iTween.ValueTo(this.gameObject, hash);
		}
	}
	// Update is called once per frame
	void Update () {
	
	}

	public void UpdateTransparency(float val)
	{
		Renderer[] rend = this.transform.GetComponentsInChildren<Renderer>();
		foreach(Renderer r in rend)
		{
			r.material.SetFloat("_BlendFactor", val);
		}
	}

	void DoneAnimating()
	{
		Collider[] cols = this.transform.GetComponentsInChildren<Collider>();
		foreach(Collider c in cols)
		{
			c.enabled = false;
		}
		HexMap.Instance.RefreshSelected();
		this.gameObject.SetActive(false);
	}
}
