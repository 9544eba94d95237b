/*
 * Plays a staged death for a train unit: NotifyDeath starts a coroutine that shows three explosion
 * effects at fixed offsets from the unit, then leaves it as a disabled wreck.
 */
using UnityEngine;
using System.Collections;

public class SpecialTrain : MonoBehaviour {

    public void NotifyDeath() 
    {
        StartCoroutine(DieScript());
    }

    IEnumerator DieScript()
    {
        // Delays of 0.5, 0.5 and 0.3 seconds put the last explosion 1.3 seconds after NotifyDeath.
        yield return new WaitForSeconds(0.5f);
        ScrollTextManager.Instance.ShowDieEffect(transform.position + new Vector3(0.3650564f, 0.209147f, -0.1000f), Vector3.zero, true);
        yield return new WaitForSeconds(0.5f);
        ScrollTextManager.Instance.ShowDieEffect(transform.position + new Vector3(0.01330924f, 0.0836587f, -0.1000f), Vector3.zero, true);
        yield return new WaitForSeconds(0.3f);
        ScrollTextManager.Instance.ShowDieEffect(transform.position + new Vector3(-0.3175231f, -0.0931654f, -0.1000f), Vector3.zero, true);

        GetComponent<WarUnit>().enabled = false;
        GetComponent<tk2dSprite>().spriteId = 1;
        transform.Find("UnitParamsUI").gameObject.SetActive(false);
    }

    /// <summary>
    /// Explosion1 and Explosion2 each show a single explosion at the offsets of DieScript's second
    /// and third steps.
    /// </summary>
    void Explosion1()
    {
        ScrollTextManager.Instance.ShowDieEffect(transform.position + new Vector3(0.01330924f, 0.0836587f, -0.1000f), Vector3.zero, true);
    }
    void Explosion2()
    {
        ScrollTextManager.Instance.ShowDieEffect(transform.position + new Vector3(-0.3175231f, -0.0931654f, -0.1000f), Vector3.zero, true);
    }
}
