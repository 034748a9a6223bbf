/*
 * Drives one bonus button in the game UI. init points the button at activate_bonus, finds its
 * level label and activation sprite, and stores the BonusManager that decides whether an
 * activation goes ahead. set_button_enabled switches between a locked label and a live button
 * based on the player's level, and shows an unlock tip the first time the level is met. That
 * first-time flag is kept in PlayerPrefs through save_instance_data and load_instance_data, so it
 * should be loaded before set_button_enabled runs. Subclasses override the tier and trade-in
 * methods.
 */
using UnityEngine;
using System;
using System.Collections;

public class BonusItem : MonoBehaviour {

	/// <summary>
	/// These values are cast to int and passed to SetState, so their order matters: Active is 2 and
	/// Disabled is 3.
	/// </summary>
	public enum ButtonStates
	{
		Normal,
		Over,
		Active,
		Disabled
	}

	public void		init(int id, BonusManager bonus_mgr)
	{
		m_associated_collection_id = id;
		if(m_button_script)
		{
			m_button_script.scriptWithMethodToInvoke = this;
			// The button invokes this method by name, so renaming activate_bonus silently breaks
			// the link.
			m_button_script.methodToInvoke = "activate_bonus";
			m_button_script.gameObject.SetActiveRecursively(true);
			// The first TextMesh under the button becomes the locked-level label.
			m_level_locked_button_text = m_button_script.gameObject.GetComponentInChildren<TextMesh>();	
			
			PackedSprite[] animated_sprites = m_button_script.gameObject.GetComponentsInChildren<PackedSprite>();
			foreach(PackedSprite sprite in animated_sprites)
			{
				// Takes the first child sprite whose name contains "ctivate", which matches both
				// "Activate" and "activate", and hides it until an activation plays.
				if(sprite.name.Contains("ctivate"))
				{
					m_activated_animation_sprite = sprite;
					m_activated_animation_sprite.gameObject.active = false;
					break;
				}
			}
		}
		m_bonus_manager = bonus_mgr;
		if(m_level_locked_button_text)
		{
			// The label shows the unlock level, for example 5 becomes "5", and stays hidden until
			// set_button_enabled finds the player below that level.
			m_level_locked_button_text.text = string.Empty + m_level_unlocked;
			m_level_locked_button_text.gameObject.SetActiveRecursively(false);
		}
	}
	
	/// <summary>
	/// The base class has no trade-in text and returns null, so callers must handle null.
	/// </summary>
	public virtual string get_trade_in_text(int trade_in_tier)
	{
		return null;
	}
	
	public virtual void		activate_bonus()
	{
		if(m_bonus_manager)
		{
			// The animation starts only when the manager accepts the activation, and only if the
			// sprite is not already showing, so repeated taps don't start overlapping coroutines.
			if(m_bonus_manager.activate_bonus(m_bonus_type, true))
			{
				if(m_activated_animation_sprite)
				{
					if(!m_activated_animation_sprite.gameObject.active)
					{
						StartCoroutine(play_animation());
					}
				}
			}
		}
	}
	
	public virtual int get_num_trade_in_tiers()
	{
		return 1;
	}
	
	/// <summary>
	/// The base class ignores the tier and performs the plain activation.
	/// </summary>
	public virtual void activate_bonus(int trade_in_level)
	{
		activate_bonus();
	}
	
	private IEnumerator play_animation()
	{
		if(m_activated_animation_sprite)
		{
			m_activated_animation_sprite.gameObject.active = true;
			// The button's renderer is hidden while the activation sprite plays, and the loop
			// checks at each end of frame until the animation stops, then restores the button.
			m_button_script.gameObject.renderer.enabled = false;
			m_activated_animation_sprite.PlayAnim(0);
			while(m_activated_animation_sprite.IsAnimating())
			{
				yield return new WaitForEndOfFrame();	
			}
			
			m_activated_animation_sprite.gameObject.active = false;
			m_button_script.gameObject.renderer.enabled = true;
		}
		
	}
	
	public	string get_name()
	{
		return m_name;
	}
	
	public	string get_bonus_description()
	{
		return m_bonus_description;
	}
	
	public	string[] get_custom_description()
	{
		return m_custom_description;
	}
	
	public	virtual string get_custom_description(int tier)
	{
		// Any tier that MathHelper.within rejects gives an empty string instead of an index error.
		if(MathHelper.within(tier, 0, m_custom_description.Length))
		{
			return m_custom_description[tier];
		}
		return (string.Empty);
	}
	
	public	BonusManager.BonusTypes	get_bonus_type()
	{
		return m_bonus_type;
	}
	
	public	int	get_associated_collection_id()
	{
		return m_associated_collection_id;
	}
	
	public	int	get_bonus_cost()
	{
		return m_cost;
	}
	
	public	int get_level_unlocked()
	{
		return m_level_unlocked;
	}

	public	bool	set_button_enabled(bool enabled, int player_level)
	{
		if(m_button_script) 
		{
			if(player_level < m_level_unlocked)
			{
				if(m_level_locked_button_text)
				{
					// The swap runs only if the label is hidden or the button is active, so
					// repeated calls while locked do nothing.
					if(m_level_locked_button_text.gameObject.active == false || m_button_script.gameObject.active == true)
					{
						if(m_activated_animation_sprite)
						{
							m_activated_animation_sprite.gameObject.active = false;
						}
						m_level_locked_button_text.gameObject.SetActiveRecursively(true);
						m_button_script.gameObject.active = false;
					}			
				}
			}
			else 
			{
				// An unlocked state of 0 means the unlock tip hasn't been shown yet. The increment
				// below means it shows once, and bonus types without a case still get marked.
				if(m_unlocked_state == 0)
				{
					GameUIManager ui_mgr = GameUIManager.get_instance();
					if(ui_mgr)
					{
						switch(m_bonus_type)
						{
							case (BonusManager.BonusTypes.BONUS_TOSS_A_PRIZE):
								ui_mgr.display_help_message(HelpTipItem.HelpItemTypes.UNLOCKED_TOSS_A_PRIZE);
								break;
							case (BonusManager.BonusTypes.BONUS_MAGNET_CLAW):
								ui_mgr.display_help_message(HelpTipItem.HelpItemTypes.UNLOCKED_MAGNET_CLAW);
								break;
							case (BonusManager.BonusTypes.BONUS_STRONG_CLAW):
								ui_mgr.display_help_message(HelpTipItem.HelpItemTypes.UNLOCKED_STRONG_ARM);
								break;
							case (BonusManager.BonusTypes.BONUS_PHASE_OUT):
								ui_mgr.display_help_message(HelpTipItem.HelpItemTypes.UNLOCKED_PHASE_OUT);
								break;
							case (BonusManager.BonusTypes.BONUS_TRACTOR_BEAM):
								ui_mgr.display_help_message(HelpTipItem.HelpItemTypes.UNLOCKED_TRACTOR_BEAM);
								break;
							case (BonusManager.BonusTypes.BONUS_BLACK_HOLE):
								ui_mgr.display_help_message(HelpTipItem.HelpItemTypes.UNLOCKED_BLACK_HOLE);
								break;
						}
					}						
					++m_unlocked_state;
				}				
				if(m_level_locked_button_text)
				{
					if(m_level_locked_button_text.gameObject.active == true || m_button_script.gameObject.active == false)
					{
						// The activation sprite is hidden only when the button renderer is on,
						// which means no activation animation is currently running.
						if(m_activated_animation_sprite && m_button_script.gameObject.renderer.enabled)
						{
							m_activated_animation_sprite.gameObject.active = false;
						}
						m_level_locked_button_text.gameObject.SetActiveRecursively(false);
						m_button_script.gameObject.active = true;
					}
				}
				m_button_script.controlIsEnabled = true;
				if(enabled)
				{
					m_button_script.SetState((int) ButtonStates.Active);	
				}
				else
				{
					m_button_script.SetState((int) ButtonStates.Disabled);
				}				 
			}
		}
		
	
		
		// The result depends only on the level, even when there is no button; for example, level 3
		// against an unlock level of 5 returns false.
		return (player_level >= m_level_unlocked);
	}
	
	public	void save_instance_data(int scene)
	{
		// The object name is joined directly to "unlocked_state" with no separator, and the key is
		// per scene.
		PlayerPrefs.SetInt("Bonus_item::scene_" + scene + "::" + this.name + "unlocked_state", m_unlocked_state);
	}

	public	void load_instance_data(int scene)
	{
		// If the key is missing, the current value is kept.
		m_unlocked_state = PlayerPrefs.GetInt("Bonus_item::scene_" + scene + "::" + this.name + "unlocked_state", m_unlocked_state);
	}
	
	[SerializeField]	private	UIActionBtn				m_button_script;
	[SerializeField]	protected	BonusManager.BonusTypes m_bonus_type;
	[SerializeField]	private	string					m_name;
	[SerializeField]	private string					m_bonus_description;
						protected	BonusManager			m_bonus_manager;
	[SerializeField]	protected string[]					m_custom_description;
	[SerializeField]	private int 					m_cost;
	[SerializeField]	private int						m_level_unlocked;

						private	PackedSprite			m_activated_animation_sprite;
						private	TextMesh				m_level_locked_button_text;
						private	int						m_associated_collection_id = 0;
	
						private	int						m_unlocked_state = 0;

}
