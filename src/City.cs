using UnityEngine;

/// <summary>
/// A capturable city on its hex. Hexagon1 fills in the owning hex. While a reinforcement is being
/// placed, Clicked marks the free hexes around the city and DeClick clears them.
/// </summary>
public class City : MonoBehaviour
{
	public WarUnit.Nation occupyingNation;
	public bool cannotSpawn;
	[HideInInspector]
	public Hexagon1 owningHex;
	[HideInInspector]
	public int owningHexX;
	[HideInInspector]
	public int owningHexY;

	protected int selectedSupply = -1;

	public void Clicked(int supply)
	{
		selectedSupply = supply;
		HexMap.Instance.HighLightSpawningHexes(true, owningHexX, owningHexY);
	}

	public void DeClick()
	{
		selectedSupply = -1;
		HexMap.Instance.HighLightSpawningHexes(false, owningHexX, owningHexY);
	}
}
