/*
 * Drives a promotion popup built from an existing scene object. The constructor looks up its child
 * panels and sprites by name and hides the popup. Activate shows it with one of two panels, and
 * the Deactivate coroutine hides it again after a short delay. Activate turns InputManager input
 * off and Deactivate turns it back on, so every Activate needs a matching Deactivate started as a
 * coroutine, or input stays off. Type 1 fills up to two stat slots with percent bonuses, and any
 * other type shows one special ability's icon and four text fields.
 */
using UnityEngine;
using System.Collections;

public class UnitPromotionMessage {
	public GameObject type1; //increase 2 bonuses
	public GameObject type2; //increase 1 bonuses that is 1 special ability
	public GameObject mainObj;
	//Icon
	public tk2dSprite icon;
	public tk2dSprite abil_icon;
	public tk2dSprite stat1;
	public tk2dSprite stat2;

	/// <summary>
	/// Text for the four ability labels, kept from one call to the next.
	/// </summary>
	string abil_name,abil_desc,abil_duration,abil_effect;

	private int increasedAccuracy=0,increasedDefense=0,increasedAttack=0;
	/// <summary>
	/// The object passed in must have children named bkg2_1, bkg2_2 and icon, with abil_icon under
	/// bkg2_2 and 1 and 2 under bkg2_1. Transform.Find returns null for a missing child, so the
	/// chained gameObject or GetComponent call then throws.
	/// </summary>
	public UnitPromotionMessage(GameObject ma){
		mainObj =ma;
		type1 = mainObj.transform.Find("bkg2_1").gameObject;
		type2 = mainObj.transform.Find("bkg2_2").gameObject;
		icon= mainObj.transform.Find("icon").GetComponent<tk2dSprite>();
		abil_icon = type2.transform.Find("abil_icon").GetComponent<tk2dSprite>();
		stat1 = type1.transform.Find("1").GetComponent<tk2dSprite>();
		stat2 = type1.transform.Find("2").GetComponent<tk2dSprite>();
		mainObj.SetActive (false);
		abil_name = string.Empty;
		abil_desc = string.Empty;
		abil_duration = string.Empty;
		abil_effect = string.Empty;

	}
	
	public void Activate(int type,tk2dSpriteCollectionData spriteCol,
		WarUnit.SpecialAbilities ability,int increasedAccurac=0,int increasedDefens=0,int increasedAttac=0){
		// Resets the popup to the same local position every time it is shown.
		mainObj.transform.localPosition = new Vector3(-0.2f,0f,50f);
		mainObj.SetActive(true);
		icon.SetSprite(spriteCol,"icon");
		InputManager.Instance.EnabledInput = false;
		if(type==1){ //it there just incremented bonuses
			type1.SetActive(true);
			type2.SetActive(false);
			// A slot is only rewritten for a positive bonus; otherwise it keeps the sprite and
			// text from an earlier call. Attack takes the second slot when defense holds the first.
			if(increasedAccurac>0){
				stat2.spriteId = stat2.GetSpriteIdByName("accuracy");
				stat2.transform.Find("detail").GetComponent<TextMesh>().text = increasedAccurac.ToString()+"%";
			}

			if(increasedDefens>0){
				stat1.spriteId = stat1.GetSpriteIdByName("defence");
				stat1.transform.Find("detail").GetComponent<TextMesh>().text = increasedDefens.ToString() + "%";
			}
				
			if(increasedAttac>0){
				// With defense 5 and attack 3, stat1 shows defence 5% and stat2 shows ico_cannon
				// 3%. With accuracy 4 and attack 3 but no defense, stat2 shows accuracy and attack
				// goes to stat1. With all three positive, attack overwrites the accuracy already
				// written to stat2.
				tk2dSprite stat = increasedDefens>0 ? stat2 : stat1;
				stat.spriteId = stat.GetSpriteIdByName("ico_cannon");
				stat.transform.Find("detail").GetComponent<TextMesh>().text = increasedAttac.ToString() + "%";
			}
		}
		else {
			type1.SetActive(false);
			type2.SetActive(true);
			// An ability value with no case here leaves abil_icon and the four strings as an
			// earlier call set them, and that earlier text is written out below.
			switch(ability){
				case WarUnit.SpecialAbilities.None:
					abil_icon.spriteId = 14;
					abil_name = ability.ToString();
					abil_desc = "Description";
					abil_duration = "Duration";
					abil_effect = "Effect";
					break;
				case WarUnit.SpecialAbilities.APCR:
					abil_icon.spriteId = 2;
					abil_name = ability.ToString();
					abil_desc = "Description";
					abil_duration = "Duration";
					abil_effect = "Effect";
					break;
				case WarUnit.SpecialAbilities.ATGrenade:
					abil_icon.spriteId = 9;
					abil_name = ability.ToString();
					abil_desc = "Description";
					abil_duration = "Duration";
					abil_effect = "Effect";
					break;
				case WarUnit.SpecialAbilities.Barrage:
					abil_icon.spriteId = 1;
					abil_name = ability.ToString();
					abil_desc = "Description";
					abil_duration = "Duration";
					abil_effect = "Effect";
					break;
				case WarUnit.SpecialAbilities.Charge:
					abil_icon.spriteId = 7;
					abil_name = ability.ToString();
					abil_desc = "Description";
					abil_duration = "Duration";
					abil_effect = "Effect";
					break;
				case WarUnit.SpecialAbilities.Incendiary:
					abil_icon.spriteId = 13;
					abil_name = ability.ToString();
					abil_desc = "Description";
					abil_duration = "Duration";
					abil_effect = "Effect";
					break;
				case WarUnit.SpecialAbilities.Smoke:
					abil_icon.spriteId = 8;
					abil_name = ability.ToString();
					abil_desc = "Description";
					abil_duration = "Duration";
					abil_effect = "Effect";
					break;
				case WarUnit.SpecialAbilities.Snipe:
					abil_icon.spriteId = 12;
					abil_name = ability.ToString();
					abil_desc = "Description";
					abil_duration = "Duration";
					abil_effect = "Effect";
					break;
				case WarUnit.SpecialAbilities.Suppressive:
					abil_icon.spriteId = 3;
					abil_name = ability.ToString();
					abil_desc = "Description";
					abil_duration = "Duration";
					abil_effect = "Effect";
					break;
				case WarUnit.SpecialAbilities.Transport:
					abil_icon.spriteId = 6;
					abil_name = ability.ToString();
					abil_desc = "Description";
					abil_duration = "Duration";
					abil_effect = "Effect";
					break;
			}
			type2.transform.Find("abil_name").GetComponent<TextMesh>().text = abil_name;
			type2.transform.Find("abil_desc").GetComponent<TextMesh>().text = abil_desc;
			type2.transform.Find("abil_duration").GetComponent<TextMesh>().text = abil_duration;
			type2.transform.Find("abil_effect").GetComponent<TextMesh>().text = abil_effect;
		}
	}
	
	/// <summary>
	/// Must be run through StartCoroutine, because calling it without iterating the result does
	/// nothing. It waits 0.2 seconds of scaled time, then hides the popup and only after that
	/// re-enables input.
	/// </summary>
	public IEnumerator Deactivate(){
		yield return new WaitForSeconds(0.2f);
		mainObj.SetActive(false);
		InputManager.Instance.EnabledInput = true;

		
	}

}
