using System;
using UnityEngine;

[System.Serializable]
public class DailyBonusItem{
	[SerializeField]
	private int m_amount;
	[SerializeField]
	private DailyBonusManager.DailyBonusType m_bonus_type;
	
	public int get_amount(){
		return m_amount;
	}
	
	public DailyBonusManager.DailyBonusType get_bonus_type(){
		return m_bonus_type;
	}
}

public class DailyBonusManager: MonoBehaviour {

	
	//this enum defines the different types of bonuses possible when
	//a user enteres the casino on a day they have not already visited
	public enum DailyBonusType{
		Coins,
		Grabs,
		Experience
	}
	
	[SerializeField]
	private GameObject m_daily_bonus_screen;
	[SerializeField]
	TextMesh m_daily_bonus_text_mesh;
	[SerializeField]
	private PackedSprite m_icon_coins;
	[SerializeField]
	private PackedSprite m_icon_grabs;
	[SerializeField]
	private PackedSprite m_icon_xp;
	[SerializeField]
	private DailyBonusItem[] m_daily_bonus_items;
	private DailyBonusItem m_rewarded_item;
	
	/// <summary>
	/// day_in_a_row is 1-based: day 1 picks item 0. Out of range, m_rewarded_item keeps its
	/// previous value, which is null on a fresh instance, and give_daily_bonus then does nothing.
	/// </summary>
	public void init(int day_in_a_row){
	
		if(m_daily_bonus_items != null
		   &&
		   MathHelper.within((day_in_a_row - 1), 0, m_daily_bonus_items.Length)
		 ){
			m_rewarded_item = m_daily_bonus_items[day_in_a_row - 1];
		}
		
		hide_daily_bonus_manager();
		
		//turn off the icons on the daily bonus spash
		if(m_icon_coins){
			m_icon_coins.renderer.enabled = false;
		}
		
		if(m_icon_grabs){
			m_icon_grabs.renderer.enabled = false;
		}
		
		if(m_icon_xp){
			m_icon_xp.renderer.enabled = false;
		}
		
	}
	
	public DailyBonusItem get_daily_bonus_item(){
		return m_rewarded_item;
	}

	public void give_daily_bonus(bool machine_two_unlocked){
	
		if(m_rewarded_item != null){
			//this plays the daily bonus message and tells the user what
			//bonous they have recieved.
			if(m_daily_bonus_screen && m_daily_bonus_text_mesh){
				// For an amount of 50 this shows "x 50".
				m_daily_bonus_text_mesh.text = "x " + m_rewarded_item.get_amount();
				switch(m_rewarded_item.get_bonus_type()){
				case DailyBonusType.Coins:
					if(m_icon_coins){
						m_icon_coins.renderer.enabled = true;
					}
					break;
				case DailyBonusType.Grabs:
					if(m_icon_grabs){
						m_icon_grabs.renderer.enabled = true;
					}
					break;
				case DailyBonusType.Experience:
					if(m_icon_xp){
						m_icon_xp.renderer.enabled = true;
					}
					break;
				}
				m_daily_bonus_screen.SetActiveRecursively(true);
			}
			
			//this section actually gives out the bonus
			switch(m_rewarded_item.get_bonus_type()){
				case DailyBonusType.Coins:
					// Coins go to a single scene-independent key, the same one Player loads.
					int current_coins = PlayerPrefs.GetInt("Player::bonus_currency", 0);
					PlayerPrefs.SetInt("Player::bonus_currency", (current_coins + m_rewarded_item.get_amount()));
					break;
				case DailyBonusType.Grabs:
					// With machine two unlocked, scenes 0 and 1 each receive the full amount.
					// Otherwise only scene 0 does.
					for(int i = 0; i < (machine_two_unlocked ? 2 : 1); ++i){
						// The -1 default separates a missing key from a stored count of zero.
						int grabs = PlayerPrefs.GetInt("scene" + i + "::m_current_consumable_count", -1);
						
						// make sure tutorial is complete otherwise we want to leave the
						// prefs as is.
						if(grabs >= 0)
						{
							PlayerPrefs.SetInt("scene" + i + "::m_current_consumable_count", 
												(grabs + m_rewarded_item.get_amount()));			
						}
					}
					break;
				case DailyBonusType.Experience:
					for(int i = 0; i < (machine_two_unlocked ? 2 : 1); ++i){
						// XP is not applied here. It is queued in bonus_xp, and Player.update
						// feeds it through gain_xp for the current scene.
						int current_level = PlayerPrefs.GetInt("scene" + i + "::m_current_level", 0);
						
						// make sure tutorial is complete otherwise we want to leave the
						// prefs as is.
						if(current_level > 0){
							PlayerPrefs.SetInt("scene" + i + "::bonus_xp", 
											(PlayerPrefs.GetInt("scene" + i + "::bonus_xp", 0) + m_rewarded_item.get_amount()));
						}
					}
					break;
			}
		}
	}
	
	public void hide_daily_bonus_manager(){
		if(m_daily_bonus_screen){
			m_daily_bonus_screen.SetActiveRecursively(false);
		}
	}	
}
