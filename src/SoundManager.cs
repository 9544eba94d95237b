/*
 * Plays game audio through one shared manager, reached via a lazily created static instance, which
 * destroys duplicates on Awake. One-shot effects are picked by enum or by matching a clip's asset
 * name in audioCLips, and each plays on a temporary GameObject destroyed when its clip ends.
 * Looping sounds are stored per name and source object in playingSounds, so a later call with play
 * false can find and destroy that loop. A stored value of -1 turns effects (SoundFx) or music
 * (Music) off.
 */
using UnityEngine;
using System.Collections.Generic;

public class SoundManager : MonoBehaviour {
    public enum SoundType
    {
        Background,
        SuppressionFire,
        Entrench,
        Cammouflage,
        Molotov,
        AtGrenade,
        Sniper,
        Smoke,
        Reload,
        ConquerCity,
        Deflect,
        Die,
    }


    /// <summary>
    /// Holds the single live manager; Awake sets it, OnDestroy clears it, and the Instance getter
    /// fills it on demand.
    /// </summary>
    static SoundManager instance;
    public AudioClip suppressionFire, entrench, cammouflage, molotov, atGrenade, sniper, smoke, reload, conquerCity, deflect;
    public AudioClip backgroundMusic;


    /// <summary>
    /// Clips looked up by asset name in both string overloads; the first clip whose name matches
    /// wins.
    /// </summary>
    public AudioClip[] audioCLips; 

    public static SoundManager Instance {
		get {
            //In case nothing exists yet, add some objects
            if (instance == null) {		
                // Loads the SoundManager prefab from Resources and instantiates it at the origin,
                // taking its SoundManager component as the instance.
                instance = ((GameObject)Instantiate (Resources.Load ("SoundManager"), Vector3.zero, Quaternion.identity)).GetComponent<SoundManager> ();						
            }

            return instance;
        }
    }
	public void Awake() {
		//in case we manually placed one in the scene, or in case
		//another manager was created before this instance
		if (instance == null) {
			instance = this;
			}
		else if (instance != null) {
			Destroy (this.gameObject);
			}
		
        //HACK - There is a bug that awake is called twice on this object
        //destroying all shared properties. Work around by set it again
        playingSounds = new Dictionary<string, GameObject>();

        // PlayerPrefs.GetInt returns 0 for a missing key, so only an explicit -1 turns music off;
        // any other value, including no saved setting, starts the scene's background_music source.
        if (PlayerPrefs.GetInt("Music") == -1) 
        {
            Destroy(GameObject.Find("background_music"));
        } else 
        {
            GameObject.Find("background_music").GetComponent<AudioSource>().Play();
        }
    }
    void OnDestroy() {
		// Clears the static reference only when the shared manager itself goes, so destroying a
		// duplicate leaves it intact.
		if (instance == this)   {
				instance = null;
			}
				
	}



    public void PlayEffect(SoundType eff) {
        if (PlayerPrefs.GetInt("SoundFx") == -1)
        {
            return;
        }

            // Each effect gets its own GameObject and AudioSource, so overlapping effects play
            // together instead of cutting each other off.
            GameObject go = new GameObject(); 
            AudioSource newSource = go.AddComponent<AudioSource>(); 
               
             if (eff == SoundType.AtGrenade)
            {
                newSource.clip = atGrenade;
            } else if (eff == SoundType.Cammouflage)
            {
                newSource.clip = cammouflage;
            } else if (eff == SoundType.ConquerCity)
            {
                newSource.clip = conquerCity;
            } else if (eff == SoundType.Entrench)
            {
                newSource.clip = entrench;
            } else if (eff == SoundType.Molotov)
            {
                newSource.clip = molotov;
            } else if (eff == SoundType.Reload)
            {
                newSource.clip = reload;
            } else if (eff == SoundType.Smoke)
            {
                newSource.clip = smoke;
            } else if (eff == SoundType.Sniper)
            {
                newSource.clip = sniper;
            } else if (eff == SoundType.SuppressionFire)
            {
                newSource.clip = suppressionFire;
            } else if (eff == SoundType.Deflect) {
                newSource.clip = deflect;
            }
            
            newSource.Play();
            // destroying the object; Die and Background have no effect clip, so theirs goes at once
            
            Destroy(newSource.gameObject, newSource.clip != null ? newSource.clip.length : 0);
      
    }

    public void PlaySound(SoundType soundToPlay) {
        if (soundToPlay == SoundType.Background) {
            // Uses this manager's own AudioSource and does not check SoundFx; every other enum
            // value does nothing in this overload.
            GetComponent<AudioSource>().PlayOneShot(backgroundMusic);
        }
    }
    public void PlaySound(string soundName) {
        if (PlayerPrefs.GetInt("SoundFx") == -1)
        {
            return;
        }
        for (int i = 0; i < audioCLips.Length; ++i)
        {
            if (soundName == audioCLips[i].name)
            {
                GameObject go = new GameObject(); 
                AudioSource newSource = go.AddComponent<AudioSource>(); 
           
                newSource.clip = audioCLips[i];
                
                newSource.Play();
                // destroying the object 
                
                Destroy(newSource.gameObject, audioCLips[i].length);
                break;
            }
        }
    }

    /// <summary>
    /// Maps soundName followed by the source's instance ID to the looping GameObject, e.g. "engine"
    /// with ID 4120 gives the key "engine4120".
    /// </summary>
    Dictionary<string, GameObject> playingSounds;

    public void PlaySoundContinously(string soundName, GameObject source, bool play = true)
    {
        if (PlayerPrefs.GetInt("SoundFx") == -1)
        {
            return;
        }
        for (int i = 0; i < audioCLips.Length; ++i)
        {
            if (soundName == audioCLips[i].name)
            {
                if (play)
                {
                    GameObject go = new GameObject();
                    AudioSource newSource = go.AddComponent<AudioSource>();

                    newSource.clip = audioCLips[i];

                    newSource.Play();
                    newSource.loop = true;
                    newSource.name = "sounds_" + soundName;
                    // Starting the same name for the same source again before stopping it makes
                    // Dictionary.Add throw, because that key already exists.
                    playingSounds.Add(soundName + source.GetInstanceID(), go);
                    break;
                } else
                {
                    // Stopping also needs soundName to match a clip in audioCLips; a key never
                    // added leaves destroyMe null, so nothing happens.
                    GameObject destroyMe;
                    playingSounds.TryGetValue(soundName + source.GetInstanceID(), out destroyMe);
                    if (destroyMe != null) 
                    {
                        playingSounds.Remove(soundName + source.GetInstanceID());
                        Destroy(destroyMe);
                    }

                }
            }
        }
    }


}
