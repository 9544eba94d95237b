/*
 * Lazily created singleton that spawns floating texts and particle effects from Resources prefabs
 * and returns a delay the caller can wait on. Floating texts are keyed by their offset spawn
 * position. texts holds the positions in use, and a second text at a busy position waits in
 * waitingQueue until Remove frees it. ScrollingCombatState calls Remove when its text expires. The
 * artillery and rocket volleys keep their aim in fields and fire delayed follow-ups through
 * Invoke, so those fields are shared by every pending shot. The static lists are only created
 * inside Instance, so Instance must be accessed before ShowText or Remove.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
[System.Serializable]
public class ScrollTextManager : MonoBehaviour {
    [System.Serializable]
    public struct QueuedText
    {
        public Vector3 pos;
        public string mess;
        public QueuedText(Vector3 p, string m)
        {
            pos = p;
            mess = m;
        }
    }

    /// <summary>
    /// Set only by the Instance getter and cleared when that object is destroyed or the application
    /// quits.
    /// </summary>
    private static ScrollTextManager instance;
    [SerializeField]
    public static List<Vector3> texts;
    [SerializeField]
    public static List<QueuedText> waitingQueue;

    public static ScrollTextManager Instance
    {
        get
        {
            if (instance == null)
            {
                // Both lists are created together with a new object, so any texts still queued for
                // an earlier destroyed instance are dropped.
                instance = new GameObject("ScrollTextManager").AddComponent<ScrollTextManager>();
                texts = new List<Vector3>();
                waitingQueue = new List<QueuedText>();
            }
            return instance;
        }
    }

    private void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    public void OnApplicationQuit()
    {
        instance = null;
    }

    public float ShowText(Vector3 pos, string message)
    {
        // ReturnFire shows nothing and takes no slot.
        if (message == "ReturnFire")
        {
            return 0;
        }
        // The stored key is this offset position, e.g. a unit at (2, 5, 0) uses slot (2, 5.1, -3).
        pos += new Vector3(0, 0.1f, -3);
        // List.Contains uses Vector3.Equals, which compares components exactly, so only texts for
        // the very same position are queued behind each other.
        if (texts.Contains(pos))
        {
            waitingQueue.Add(new QueuedText(pos, message));            
        }
        else
        {
            texts.Add(pos);
            // Only these fixed names get the sprite-based CombatStateMessage prefab, which
            // ScrollingCombatState maps to an image; any other string is shown as free text with
            // ScrollText.
            if (message == "CombatFatigue" || message == "Supressed" || message == "KnockedOut" || message == "Penetrated" || message == "Dodge" || message == "Deflected" || message == "Routed" || message == "Missed" || message == "Immobile" || message == "Initiative" || message == "Flanked" || message == "Supplies added!")
            {
                GameObject scrolling = (GameObject)Instantiate(Resources.Load("CombatStateMessage"));
                scrolling.transform.position = pos;
                scrolling.GetComponent<ScrollingCombatState>().message = message; 
            }
            else
            {
                GameObject scrolling = (GameObject)Instantiate(Resources.Load("ScrollText"));
                scrolling.transform.position = pos;
                scrolling.GetComponent<ScrollerTest>().message = message;
            }            
        }
        // Every path returns 0, so callers get no wait from a text.
        return 0;
    }

    public float ShowFireEffect(Vector3 pos, float rotation, float speed = 1, string effName = "FireEffect", int type = 0)
    {
        // Only an empty name falls back to the default; a null name is still concatenated into the
        // resource path.
        if(effName == string.Empty)
        {
            effName = "FireEffect";
        }
        GameObject FireEffect = (GameObject)Instantiate(Resources.Load("Effects/" + effName));
        FireEffect.transform.position = pos + new Vector3(0, 0, -1);
        // Translate works in local axes and runs before the rotation is set, so this nudge follows
        // the prefab's own orientation.
        FireEffect.transform.Translate(new Vector3(0, -0.04883096f, 0));
        FireEffect.transform.localRotation = Quaternion.Euler(new Vector3(rotation, 90, 270));
        // Type 1 adds two more shots at 0.3 s and 0.6 s. They read pos1 and rotation1 and always
        // use the FireEffect prefab with the 270 roll.
        if (type == 1)
        {
            this.pos1 = pos;
            this.rotation1 = rotation;
            Invoke("ShowArtileryAdditionalShots", 0.3f);
            Invoke("ShowArtileryAdditionalShots", 0.6f);
        }
        // The wait is three times the particle duration, e.g. a 1.5 s effect gives 4.5 s.
        return FireEffect.GetComponent<ParticleSystem>().duration * 3;
    }

    public float ShowFireEffectNonRotation(Vector3 pos, float rotation, float speed = 1, string effName = "FireEffect", int type = 0)
    {
        if(effName == string.Empty)
        {
            effName = "FireEffect";
        }
        GameObject FireEffect = (GameObject)Instantiate(Resources.Load("Effects/" + effName));
        FireEffect.transform.position = pos + new Vector3(0, 0, -1);
        FireEffect.transform.Translate(new Vector3(0, -0.04883096f, 0));
        // Apart from this zero roll instead of 270, the method does the same steps as
        // ShowFireEffect.
        FireEffect.transform.localRotation = Quaternion.Euler(new Vector3(rotation, 90, 0));
        if (type == 1)
        {
            this.pos1 = pos;
            this.rotation1 = rotation;
            Invoke("ShowArtileryAdditionalShots", 0.3f);
            Invoke("ShowArtileryAdditionalShots", 0.6f);
        }
        return FireEffect.GetComponent<ParticleSystem>().duration * 3;
    }

    /// <summary>
    /// Shared by the delayed artillery shots; another type 1 call within 0.6 s moves any shots
    /// still pending to the new position and angle.
    /// </summary>
    Vector3 pos1;
    float rotation1;

    void ShowArtileryAdditionalShots()
    {
        GameObject FireEffect = (GameObject)Instantiate(Resources.Load("Effects/FireEffect"));
        FireEffect.transform.position = pos1 + new Vector3(0, 0, -1);
        FireEffect.transform.Translate(new Vector3(0, -0.04883096f, 0));
        FireEffect.transform.localRotation = Quaternion.Euler(new Vector3(rotation1, 90, 270));
    }

    public float ShowRifleEffect(Vector3 pos, string effName = "Rifle")
    {
        if(effName == string.Empty)
        {
            effName = "Rifle";
        }
        GameObject FireEffect = (GameObject)Instantiate(Resources.Load("Effects/" + effName));
        FireEffect.transform.position = pos + new Vector3(0, 0, -1);
        return FireEffect.GetComponent<ParticleSystem>().duration;
    }

    public float ShowMachineGunEffect(Vector3 pos1, Vector3 pos, Vector3 movementDirection, string effName = "Rifle")
    {
        if(effName == string.Empty)
        {
            effName = "Rifle";
        }
        GameObject FireEffect = (GameObject)Instantiate(Resources.Load("Effects/" + effName));
        FireEffect.transform.position = pos1 + new Vector3(0, 0, -1);
        // The parameter pos1 hides the field pos1 here. The muzzle effect goes at pos1 while the
        // impacts land around pos. The fixed 0.5 s covers the coroutine's four 0.05 s steps.
        StartCoroutine(MachineGunAnimation(pos, movementDirection));
        return 0.5f;
    }

    IEnumerator MachineGunAnimation(Vector3 pos, Vector3 movementDirection)
    {
        yield return new WaitForSeconds(0.05f);
        // Four impacts are spread along movementDirection at -1/7, -1/14, +1/14 and +1/7 of it.
        // For example, a direction of (0.7, 0, 0) gives x offsets of -0.1, -0.05, +0.05 and +0.1.
        Instantiate(Resources.Load("Effects/PlaneShoot"), pos - movementDirection / 7 + new Vector3(0, 0, -0.8f), Quaternion.identity);
        yield return new WaitForSeconds(0.05f);
        Instantiate(Resources.Load("Effects/PlaneShoot"), pos - movementDirection / 14 + new Vector3(0, 0, -0.8f), Quaternion.identity);
        yield return new WaitForSeconds(0.05f);
        Instantiate(Resources.Load("Effects/PlaneShoot"), pos + movementDirection / 14 + new Vector3(0, 0, -0.8f), Quaternion.identity);
        yield return new WaitForSeconds(0.05f); 
        Instantiate(Resources.Load("Effects/PlaneShoot"), pos + movementDirection / 7 + new Vector3(0, 0, -0.8f), Quaternion.identity);
    }

    public float ShowSmokeWall(Transform pos)
    {
        GameObject smokeEffect = (GameObject)Instantiate(Resources.Load("Effects/SmokeGrenade"), pos.position + new Vector3(+0, -0.108f, -2), Quaternion.Euler(270, 0, 0));
        smokeEffect.name = "SmokeScreen";
        smokeEffect.transform.position = pos.position + new Vector3(+0, -0.108f, -2);
        // Assigning parent keeps the world position just set, and the smoke then follows the given
        // transform.
        smokeEffect.transform.parent = pos;
        return smokeEffect.GetComponent<ParticleSystem>().duration;
    }

    public float ShowBurningEffect(Vector3 pos)
    {
        GameObject FireEffect = (GameObject)Instantiate(Resources.Load("Effects/FireBurning"));
        FireEffect.transform.position = pos + new Vector3(0, -0.108f, -2);
        return FireEffect.GetComponent<ParticleSystem>().duration;
    }

    public float ShowShrapnel(Vector3 pos)
    {
        GameObject FireEffect = (GameObject)Instantiate(Resources.Load("Effects/Shrapnel"));
        FireEffect.transform.position = pos + new Vector3(0, -0.08f, -1);
        return FireEffect.GetComponent<ParticleSystem>().duration;
    }

    public float ShowFlamethrower(Vector3 pos, float rotation)
    {
        GameObject FireEffect = (GameObject)Instantiate(Resources.Load("Effects/FlamethrowerB"));
        FireEffect.transform.position = pos + new Vector3(0, 0, -1);
        FireEffect.transform.localRotation = Quaternion.Euler(new Vector3(rotation, 90, 270));
        return 0.8f;
    }

    public float ShowPromotionEffect(Vector3 pos)
    {
        GameObject FireEffect = (GameObject)Instantiate(Resources.Load("Effects/LevelUp"));
        pos.y -= 0.07883096f;
        FireEffect.transform.position = pos;
        return FireEffect.GetComponent<ParticleSystem>().duration;
    }

    public float ShowDieEffect(Vector3 pos, Vector3 dir, bool isTank = true)
    {
        GameObject FireEffect = (GameObject)Instantiate(Resources.Load("Effects/DieEffect"), pos, Quaternion.identity);
        // Besides the particle, a death shakes the camera and spawns pooled debris flying along
        // dir.
        CameraScript.Instance.CameraShake();
        PoolManager.Instance.InstantiateFlyingDebris(pos, dir, isTank);
        return FireEffect.GetComponent<ParticleSystem>().duration;
    }

    public float ShowFlakShoot(Vector3 pos)
    {
        GameObject FireEffect = (GameObject)Instantiate(Resources.Load("Effects/Flak"), pos, Quaternion.identity);
        return FireEffect.GetComponent<ParticleSystem>().duration;
    }

    /// <summary>
    /// Counts the rockets of the current volley; it is reset for each volley and handed to every
    /// rocket.
    /// </summary>
    int index;

    public float ShowKatushaFire(Vector3 pos1, Vector3 dest1)
    {
        index = 0;
        // kek keeps the unit direction from target back to shooter, and dir becomes its
        // perpendicular in the XY plane. For example, shooter (0,0,0) and target (1,0,0) give kek
        // (-1,0,0) and dir (0,1,0).
        dir = (pos1 - dest1).normalized;
        kek = dir;
        dir = Vector3.Cross(dir, Vector3.forward);
        pos = pos1;
        dest = dest1;

        // Six rockets go out 0.15 s apart, from 0 to 0.75 s, and the caller waits 2 s overall.
        Invoke("FireKatushaRocket", 0);
        Invoke("FireKatushaRocket", 0.15f);
        Invoke("FireKatushaRocket", 0.3f);
        Invoke("FireKatushaRocket", 0.45f);
        Invoke("FireKatushaRocket", 0.6f);
        Invoke("FireKatushaRocket", 0.75f);
        return 2;
    }

    Vector3 pos;
    Vector3 dest;
    Vector3 dir;
    Vector3 kek;

    void FireKatushaRocket()
    {
        index++;
        // Each launch point steps 1/20 along the perpendicular, so with dir (0,1,0) the six
        // rockets start at y 0.05, 0.10, up to 0.30.
        pos += dir / 20;
        // The target drifts cumulatively. Each rocket adds sideways jitter of 1/30 to 1/49 of dir
        // with a random sign, because Range(-1,1) yields -1 or 0 and Mathf.Sign(0) is 1.
        // Subtracting kek/25 to kek/34 pushes the target further away from the shooter.
        dest += (dir / UnityEngine.Random.Range(30, 50)) * Mathf.Sign(UnityEngine.Random.Range(-1, 1)) - kek / UnityEngine.Random.Range(25, 35);
        GameObject FireEffect = (GameObject)Instantiate(Resources.Load("Effects/KatushaRocket"), pos - new Vector3(0, 0, 1), Quaternion.identity);
        FireEffect.GetComponent<KatushaFire>().destination = dest - new Vector3(0, 0, 1);
        FireEffect.GetComponent<KatushaFire>().index = index;
    }

    public float ShowConquerCityEffect(Vector3 pos)
    {
        GameObject FireEffect = (GameObject)Instantiate(Resources.Load("Effects/ConquerCity"));
        pos.z -= 0.1f;
        pos.y -= 0.04883096f;
        FireEffect.transform.position = pos;
        return FireEffect.GetComponent<ParticleSystem>().duration;
    }

    public void ShowAttackArrow(bool show, Vector3 target, Vector3 origin, bool brokenArrow)
    {
        PoolManager.Instance.InstantiateArrow(show, target, origin, brokenArrow);
    }

    public void ShowHurtSmoke(bool show, Transform pos)
    {
        PoolManager.Instance.SmokeDamage(show, pos);
    }

    /// <summary>
    /// Frees a slot and shows at most one waiting text for it. The break is required because the
    /// list is changed inside the foreach. A waiting text holds the slot key, so ShowText gets it
    /// back without the offset it adds again.
    /// </summary>
    public void Remove(Vector3 st1)
    {
        texts.Remove(st1);
        foreach (QueuedText s in waitingQueue)
        {
            if (s.pos == st1)
            {
                // texts never holds duplicates and this slot was just removed, so this call always
                // takes the slot instead of queueing again.
                ShowText(s.pos - new Vector3(0, 0.1f, -3), s.mess);
                waitingQueue.Remove(s);
                break;
            }
        }
    }
}
