using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One side of the match. HexMap holds both and hands the turn over by setting Active. The side
/// takes the scene's units of its nation on Start, and keeps the cities, stations and depots its
/// units have entered.
/// </summary>
public abstract class Player : MonoBehaviour
{
	public enum SupplyType
	{
		Unit,
		Fuel,
		Gas,
		SupplyUnit
	}

	public class Supplies
	{
		public string name;
		public SupplyType supplyType;
		public float supplyCost;

		public Supplies(string name, SupplyType supplyType, float supplyCost)
		{
			this.name = name;
			this.supplyType = supplyType;
			this.supplyCost = supplyCost;
		}
	}

	public WarUnit.Nation nation;
	public float cash;
	public List<WarUnit> unitsUnderControl = new List<WarUnit>();
	public List<City> citiesUnderControl = new List<City>();
	public List<RailStation> stationsUnderControl = new List<RailStation>();
	public List<SupplyDepot> depotsUnderControl = new List<SupplyDepot>();

	bool active;

	/// <summary>
	/// Setting it true starts this side's turn.
	/// </summary>
	public bool Active
	{
		get { return active; }
		set
		{
			active = value;
			if (active)
				IsNowActive();
		}
	}

	public abstract void IsNowActive();

	protected virtual void Start()
	{
		foreach (WarUnit unit in FindObjectsOfType<WarUnit>())
		{
			if (unit.nationType == nation)
				AssignWarUnitOwnership(unit);
		}
	}

	public void AssignWarUnitOwnership(WarUnit unit)
	{
		if (!unitsUnderControl.Contains(unit))
			unitsUnderControl.Add(unit);
		unit.SetOwnership(this);
	}

	/// <summary>
	/// Only the human side keeps a supply list; the AI side resupplies its units in place.
	/// </summary>
	public virtual void AddSupply(string suppName, SupplyType suppType, float suppCost)
	{
	}

	public void AddCity(City city)
	{
		city.occupyingNation = nation;
		Capture(city, p => p.citiesUnderControl);
	}

	public void AddStation(RailStation station)
	{
		station.occupyingNation = nation;
		Capture(station, p => p.stationsUnderControl);
	}

	public void AddDepot(SupplyDepot depot)
	{
		depot.occupyingNation = nation;
		depot.isOccupied = true;
		Capture(depot, p => p.depotsUnderControl);
		depot.Conquered(this);
	}

	// The site joins this side's list and leaves the other side's.
	void Capture<T>(T site, System.Func<Player, List<T>> list)
	{
		foreach (Player p in HexMap.Instance.players)
		{
			if (p != this)
				list(p).Remove(site);
		}
		if (!list(this).Contains(site))
			list(this).Add(site);
	}

	/// <summary>
	/// XP is kept per unit name, so a promotion reaches this side's other units of that name.
	/// </summary>
	public void PromoteAll(WarUnit promoted)
	{
		foreach (WarUnit unit in unitsUnderControl)
		{
			if (unit != null && unit != promoted && unit.name == promoted.name)
				unit.CheckPromotion(false);
		}
	}
}
