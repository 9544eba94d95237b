/*
 * Drops paratroopers with the same 1.5 s fall and sway as SupplyPara. After 2.5 s it has the
 * supply bar charge for and spawn the unit at destX, destY, then destroys itself.
 */
using UnityEngine;
using System.Collections;

public class SupplyParatrooper : MonoBehaviour {

    public Vector3 destination;
    /// <summary>
    /// Hex coordinates passed on to the spawn; destination is only the world point the drop falls
    /// to.
    /// </summary>
    public int destX, destY;
    // Use this for initialization
    void Start()
    {
        StartCoroutine(FallingAnimation());
    }

    // Update is called once per frame
    void Update()
    {

    }

    IEnumerator FallingAnimation()
    {
        Hashtable param = new Hashtable();
        param.Add("position", destination);
        param.Add("easetype", iTween.EaseType.linear);
        param.Add("time", 1.5f);
        iTween.MoveTo(gameObject, param);

        Hashtable param2 = new Hashtable();
        param2.Add("rotation", new Vector3(0, 0, 50));
        param2.Add("time", 0.3f);
        param2.Add("easetype", iTween.EaseType.easeOutCirc);
        iTween.RotateTo(gameObject, param2);

        Hashtable param3 = new Hashtable();
        param3.Add("rotation", new Vector3(0, 0, -40));
        param3.Add("delay", 0.3f);
        param3.Add("time", 0.5f);
        param3.Add("easetype", iTween.EaseType.easeOutCirc);
        iTween.RotateTo(gameObject, param3);

        Hashtable param4 = new Hashtable();
        param4.Add("rotation", new Vector3(0, 0, 20));
        param4.Add("delay", 0.8f);
        param4.Add("time", 0.6f);
        param4.Add("easetype", iTween.EaseType.easeOutCirc);
        iTween.RotateTo(gameObject, param4);

        Hashtable param5 = new Hashtable();
        param5.Add("rotation", new Vector3(0, 0, 0));
        param5.Add("delay", 1.4f);
        param5.Add("time", 0.2f);
        param5.Add("easetype", iTween.EaseType.easeOutCirc);
        iTween.RotateTo(gameObject, param5);

        yield return new WaitForSeconds(2.5f);

        // The third argument is ignored; the unit type comes from the bar's old_selected, which
        // must still hold the paratrooper slot when the drop lands.
        SupplyDepotBar.Instance.SpawnUnitFromParachute(destX, destY, 0);

        Destroy(gameObject);
    }
}
