using UnityEngine;
using Vectrosity;

public class VectorLines: MonoBehaviour  {
	void Start () {
	}

	void Update () {
	
	}
}
