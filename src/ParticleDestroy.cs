/*
 * Destroys its GameObject after lifeTime seconds since Start, first notifying the optional
 * AnimatorSequence that it has finished.
 */
using UnityEngine;

public class ParticleDestroy : MonoBehaviour {

	public float lifeTime = 2;
	private float startTime;
	public AnimatorSequence seq;
	
	void Start() {
		startTime = Time.time;
	}

	void Update() {
		
		if (Time.time - startTime > lifeTime)
		{
			if(seq !=null)
				seq.FinishedSequence();
			Destroy(this.gameObject);
		}
		
	}

    
}
