using UnityEngine;

public class Cloud : MonoBehaviour 
{
	public Vector3 direction = new Vector3(1,1,0);
	public float speed = 1.0f;

	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Dividing by 100 keeps the drift slow. At speed 1, the cloud moves about 0.014 units per
		// second.
		transform.position += direction * speed * Time.deltaTime/100;
	}
}
