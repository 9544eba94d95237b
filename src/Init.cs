using UnityEngine;

public class Init : MonoBehaviour 
{
	// Use this for initialization
	void Start () 
	{
		// The scene switch takes effect next frame, so the tutorial flag below is still set on
		// every launch.
		UnityEngine.SceneManagement.SceneManager.LoadScene("main_menu");
        PlayerPrefs.SetInt("tutorial",1);
	}
}
