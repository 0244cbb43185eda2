/*
 * Keeps each skill's upgrade level in a dictionary loaded from and saved to ASS under the key
 * "skillz". Levels are turned into gameplay values using the base settings. An upgrade is saved
 * immediately and then fires onSkillUpgraded.
 */
using UnityEngine;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using dalreno;

public class Skillz : Singleton<Skillz> {
    public delegate void OnSkillUpgraded();

    public OnSkillUpgraded onSkillUpgraded;

	public enum SkillType {
		Speed, Combat, Health, Hustle, Capacity, Carjack
	}

	[Space(5)]
	[Header("Skill Dictionary")]
	public SkillItem[] skillInventory;
	public Dictionary<SkillType, int> skillzDic;

	[Header("Base Skill Settings")]
	public float baseSpeed = 1;
	public float baseCombat = 10;
	public float baseHealth = 100;
	public float baseHustle = 2;
	public float baseCapacity = 28;
	
	void OnEnable() {
		skillzDic = ASS.Instance.GetDictionary<SkillType, int>("skillz", new Dictionary<SkillType, int>());
	}

	/// <summary>
	/// A skill missing from the dictionary is inserted at level 0, and 0 is returned.
	/// </summary>
	public int GetSkillLevel(SkillType skill) {
		int skillLevel = 0;

		if( skillzDic.TryGetValue( skill, out skillLevel ) == false) {
			skillzDic.Add( skill, 0 );
		}
		return skillLevel;
	}

	/// <summary>
	/// Matches enum names such as "Hustle" against stored entries only, so an unknown or
	/// not-yet-stored name yields 0 and nothing is inserted.
	/// </summary>
	public int GetSkillLevel( string skillName ) {
		foreach( var s in skillzDic ) {
			if( s.Key.ToString() == skillName ) return s.Value;
		}
		return 0;
	}

	//Diff between the current level and this skill item's level
	//Skill is only unlocked when current level satisfies it
	public int GetUnlockedLevel( SkillItem skillItem ) {
		int currentLevel = WL.Instance.Level;

		int reqLevel = skillItem.level;

		// Player level 5 with item level 3 gives 3; item level 7 gives -1, which is clamped to 0.
		int diff = currentLevel - reqLevel + 1;
		if( diff < 0 ) diff = 0;

		return diff;
	}

	public void UpgradeSkillLevel( SkillType skill ) {
		skillzDic[skill] = GetSkillLevel( skill ) + 1;
		OnSave();

		if( onSkillUpgraded != null ) onSkillUpgraded();
	}

	/// <summary>
	/// With the default bases at level 3: Speed 1.21, Combat 16, Health 130, Hustle 6 (0 at level
	/// 0) and Capacity 58. Carjack falls through to the default of 0.
	/// </summary>
	public float GetSkillValue( SkillType skill ) {

		switch( skill ) {
		case SkillType.Speed:
			return baseSpeed + GetSkillLevel( skill ) * 0.07F;

		case SkillType.Combat:
			return baseCombat + GetSkillLevel( skill ) * 2;	//Damage against cops

		case SkillType.Health:
			return baseHealth + ( baseHealth * GetSkillLevel( skill ) / 10F );

		case SkillType.Hustle:
			return baseHustle * GetSkillLevel( skill );

		case SkillType.Capacity:
			return baseCapacity + ( GetSkillLevel( skill ) * 10F );

		default:
			return 0F;
		}
	}

	public void OnSave() {
		ASS.Instance.SetDictionary( "skillz", skillzDic );
	}
}
