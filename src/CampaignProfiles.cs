/*
 * Stores campaign progress as a Unity asset: a current profile name, a profile count and an array
 * of profiles. Each profile tracks whether each mission in a fixed list is completed. Every new
 * CampaignProfile starts with the same 23 missions, all marked not completed.
 */
using UnityEngine;

public class CampaignProfiles : ScriptableObject
{
	[SerializeField]
	public string currentProfile;
	[SerializeField]
	public int noOfProfiles;
	[SerializeField]
	public CampaignProfile[] profiles;

	[System.Serializable]
	public class CampaignProfile
	{
		[SerializeField]
		public string profileName;

		[System.Serializable]
		public class Missions
		{
			[SerializeField]
			public string mission;
			[SerializeField]
			public bool isCompleted;
		}
		
		/// <summary>
		/// The constructor fills this with exactly 23 entries. An entry's index does not match the
		/// number in its name (index 2 holds mission_04_Brody), so look missions up by their name
		/// string.
		/// </summary>
		public Missions[] missions;

		public CampaignProfile()
		{
			missions = new Missions[23];
			// Every slot must hold a Missions object before the names below are assigned, or those
			// assignments would hit a null entry.
			for(int m=0; m < 23; m++)
			{
				missions[m] = new Missions();
				missions[m].isCompleted = false;
			}

			missions[0].mission = "mission_01_Brest";
			missions[1].mission = "mission_02_Alitus";
			missions[2].mission = "mission_04_Brody";
			missions[3].mission = "mission_04_Kursk";
			missions[4].mission = "mission_05_Mogilev";
			missions[5].mission = "mission_06_Smolensk_road";
			missions[6].mission = "mission_07_Smolensk_city";
			missions[7].mission = "mission_08_Tallinn";
			missions[8].mission = "mission_09_Leningrad";
			missions[9].mission = "mission_10_Viazma";
			missions[10].mission = "mission_11_Tula";
			missions[11].mission = "mission_12_Demyansk";
			missions[12].mission = "mission_14_Sevastopol";
			missions[13].mission = "mission_15_Rostov-on-don";
			missions[14].mission = "mission_16_Krasnodar";
			missions[15].mission = "mission_17_Stalingrad";
			missions[16].mission = "mission_18_Op_Mars";
			missions[17].mission = "mission_19_Milerov";
			missions[18].mission = "mission_20_Rhzev3";
			missions[19].mission = "mission_21_Kursk";
			missions[20].mission = "mission_22_mius";
			missions[21].mission = "mission_23_Belgorod";
			missions[22].mission = "mission_24_Kharcov";
		}
	}
}
