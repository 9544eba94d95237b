/// <summary>
/// A capturable railway station. Like a city it marks the free hexes around it for a
/// reinforcement; Deploy places the chosen one on such a hex.
/// </summary>
public class RailStation : City
{
	/// <summary>
	/// False when no reinforcement is chosen or the hex is not a marked hex next to the station.
	/// </summary>
	public bool Deploy(int x, int y)
	{
		if (selectedSupply < 0 || HexMap.Instance.ManhattanDistance(owningHexX, owningHexY, x, y) != 1 || !HexMap.Instance.IsHighlightedSupplyHex(x, y))
			return false;
		SupplyDepotBar.Instance.Deploy(x, y);
		DeClick();
		return true;
	}
}
