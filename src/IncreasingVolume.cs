/*
 * Fades music in: the AudioSource starts silent, plays unless the Music preference is -1, and then
 * gains 0.0002 volume each physics step until it reaches maxVolume.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class IncreasingVolume : MonoBehaviour
{
    private AudioSource asource;
    public float maxVolume = 0.3f;

    void Awake()
    {
        asource = gameObject.GetComponent<AudioSource>();
        asource.volume = 0f;
    }

    void Start()
    {
     if (PlayerPrefs.GetInt("Music") == -1){
        return;
    }
        else{
            asource.Play();
        }
    }

    void FixedUpdate()
    {
    if (PlayerPrefs.GetInt("Music") == -1){
        return;
    }
        if (asource.volume < maxVolume)
            asource.volume += 0.0002f;
    }

}
