/*
 * Destroys its own GameObject once the ParticleSystem fetched from it in Awake reports stopped,
 * checked every frame.
 */
#pragma warning disable 219
using UnityEngine;
[global::System.Serializable]
public class AutoDestroy : MonoBehaviour
{
	public ParticleSystem tmpPtclObj;

	public virtual void Awake()
	{
		tmpPtclObj = (ParticleSystem)gameObject.GetComponent(typeof(ParticleSystem));
	}

	public virtual void Update()
	{
		if (tmpPtclObj.isStopped)
		{
			Destroy(gameObject);
		}
	}
}
