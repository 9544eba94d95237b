using UnityEngine;

/// <summary>
/// Plays its effect objects one after another. Each part's ParticleDestroy calls FinishedSequence
/// when it ends, which starts the next part; after the last one the sequence removes itself.
/// </summary>
public class AnimatorSequence : MonoBehaviour {

	public GameObject[] sequence;
	public int current = -1;

	void Start() {
		FinishedSequence();
	}

	public void FinishedSequence() {
		current++;
		if (current >= sequence.Length)
		{
			Destroy(gameObject);
			return;
		}
		GameObject part = Instantiate(sequence[current], transform.position, transform.rotation);
		ParticleDestroy ending = part.GetComponent<ParticleDestroy>();
		if (ending != null)
			ending.seq = this;
	}
}
