/*
 * Round-trips a battle's map and unit data through GameStateXML. SerializeObject turns the object
 * into XML by type name, and CreateXML writes that XML to a file in the test folder. LoadXML reads
 * it back and DeserializeObject rebuilds the object. The second test pins the errors for a missing
 * file, an unknown type name and a type name that does not match the stored root.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class SaveFileTests : World
{
	static ManagerData Battle()
	{
		ManagerData data = new ManagerData();
		data.mapInfo.levelName = "mission_02_Alitus";
		data.mapInfo.money = 350.5f;
		data.mapInfo.Obj1 = true;
		data.unitsInfo.germanUnits = new[] { new ManagerData.Units { name = "Panzer", x = 3, y = 4, unitSize = 7.5f, ammo = 6, fuel = 2, movementLeft = 1, isDoneAttackingThisTurn = true } };
		data.unitsInfo.russianUnits = new[] { new ManagerData.Units { name = "T34", x = 9, y = 1, unitSize = 10, ammo = 8, fuel = 5 } };
		return data;
	}

	[Fact]
	public void ABattleIsWrittenReplacingTheOldFileAndReadBack()
	{
		// An old file of 20000 characters is longer than the new XML, so the read-back only parses
		// if writing replaces the whole file.
		File.WriteAllText(Path.Combine(Folder, "save.xml"), new string('x', 20000));

		GameStateXML.CreateXML("save.xml", GameStateXML.SerializeObject(Battle(), "ManagerData"));
		ManagerData back = (ManagerData)GameStateXML.DeserializeObject(GameStateXML.LoadXML("save.xml"), "ManagerData");

		Assert.Equal("mission_02_Alitus", back.mapInfo.levelName);
		Assert.Equal(350.5f, back.mapInfo.money);
		// Obj0 was never set, so it must come back at its default false.
		Assert.False(back.mapInfo.Obj0);
		Assert.True(back.mapInfo.Obj1);
		ManagerData.Units panzer = back.unitsInfo.germanUnits[0];
		Assert.Equal(("Panzer", 3, 4, 7.5f, 6, 2, 1, true), (panzer.name, panzer.x, panzer.y, panzer.unitSize, panzer.ammo, panzer.fuel, panzer.movementLeft, panzer.isDoneAttackingThisTurn));
		Assert.Equal(("T34", 9, 1, 10f), (back.unitsInfo.russianUnits[0].name, back.unitsInfo.russianUnits[0].x, back.unitsInfo.russianUnits[0].y, back.unitsInfo.russianUnits[0].unitSize));
	}

	[Fact]
	public void AMissingFileOrAnUnknownTypeThrowsAsDocumented()
	{
		Assert.Throws<FileNotFoundException>(() => GameStateXML.LoadXML("none.xml"));
		Assert.ThrowsAny<Exception>(() => GameStateXML.SerializeObject(Battle(), "NoSuchType"));
		string xml = GameStateXML.SerializeObject(Battle(), "ManagerData");
		Assert.ThrowsAny<InvalidOperationException>(() => GameStateXML.DeserializeObject(xml, "ManagerData+Units"));
	}
}
