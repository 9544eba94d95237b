using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

public class BattleScratch : World
{
	readonly ITestOutputHelper o;
	public BattleScratch(ITestOutputHelper o) { this.o = o; }
	[Fact]
	public void Run()
	{
		Application.logMessageReceived += (c, s, t) => { if (t != LogType.Log) o.WriteLine(t + ": " + c + (t == LogType.Exception ? "" : "")); };
		Battle b = new Battle(bt => {
			Battle.Unit("Pz2", WarUnit.Nation.German, WarUnit.UnitType.Tank, 1, 1);
			Battle.Unit("T34", WarUnit.Nation.Russian, WarUnit.UnitType.Tank, 2, 4);
		});
		o.WriteLine("built");
		b.Start();
		o.WriteLine("started; human active " + b.Human.Active + " units " + b.Human.unitsUnderControl.Count + "/" + b.AI.unitsUnderControl.Count);
		WarUnit pz = GameObject.Find("Pz2").GetComponent<WarUnit>();
		o.WriteLine("pz at " + pz.transform.position + " hex " + Battle.HexPos(1,1));
		o.WriteLine("input " + InputManager.Instance.IsInputEnabled + " ts " + Time.timeScale + " tutorial " + (Tutorial.Instance != null));
		Vector2 sp = b.Main.WorldToScreenPoint(pz.transform.position);
		RaycastHit hit; o.WriteLine("ray " + Physics.Raycast(b.Main.ScreenPointToRay(sp), out hit, 150, 1023) + " " + (hit.collider != null ? hit.collider.name : "-") + " sp " + sp);
		b.Tap(pz.transform.position);
		o.WriteLine("selected " + b.Map.selectedUnit + " sprites " + string.Join(",", b.Hexes.Select(h => h.GetComponent<tk2dSprite>().spriteId)));
		b.TapHex(1, 3);
		b.Settle();
		o.WriteLine("pz row/col " + pz.row + "," + pz.column + " pos " + pz.transform.position + " left " + pz.movementLeft + " fuel " + pz.fuel);
	}
}
