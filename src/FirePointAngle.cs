/*
 * While the object is selected in the editor, draws a cyan line from it to its first child
 * transform.
 */
using UnityEngine;

[ExecuteInEditMode]
public class FirePointAngle : MonoBehaviour 
{
	Transform theChild;

	// Update is called once per frame
	void Update () {
	
	}

	void OnDrawGizmosSelected()
	{
		if(theChild == null)
		{
			// Index 0 is this object's own transform, so index 1 is the first descendant.
			theChild = transform.GetComponentsInChildren<Transform>()[1];
		}

		Gizmos.color = Color.cyan;
		Gizmos.DrawLine(this.transform.position, theChild.position);
	}
}
