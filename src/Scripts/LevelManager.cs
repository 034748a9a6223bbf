/*
 * Holds the per-level reward table: the entry for level n sits at index n - 1 of m_level_up_info
 * and gives the XP needed to reach the next level plus a reward that activate_level_effect
 * applies. The table's length is the level cap. Shop unlocks are registered per level into a
 * lazily built array. After a level's reward is applied, the unlock registered for the next level
 * number is announced through MessageManager. Reward icons are found by matching the level's
 * reward kind against the display hookups, and the single scene instance is reached through
 * get_instance once Awake has run.
 */
using UnityEngine;

public class LevelManager: MonoBehaviour
{
	/// <summary>
	/// Set by the first instance to run Awake and null until then, so get_instance called earlier
	/// returns null.
	/// </summary>
	private static LevelManager s_instance = null;
	
	/// <summary>
	/// SIZE is the count used to size the display hookup array; MAX_LEVEL has no case in
	/// activate_level_effect, so a level with it grants no effect.
	/// </summary>
	public enum LevelUpRewards: int
	{
		COINS,
		GRABS,
		MANA,
		MAX_MANA,
		SPAWN_A_PRIZE,
		SPAWN_A_PUZZLE_PIECE,
		UNLOCK_MACHINE_TWO,
		
		MAX_LEVEL,
		SIZE		
	}
	
	/// <summary>
	/// One level's row: the reward kind, the XP to go on to the next level, and the amount that the
	/// COINS, GRABS, MANA and MAX_MANA rewards add.
	/// </summary>
	[System.Serializable]
	private class LevelUpInfo
	{
		public LevelUpRewards level_reward_bonus;
		public float xp_to_next_level = 1.0f;
		public int amount_gained_if_applicable = 1;		
	}
	
	[System.Serializable]
	private class LevelUpItemInfo
	{
		public LevelUpRewards level_reward_bonus;
		public PackedSprite display_sprite;		
	}
	
	/// <summary>
	/// Indexed by level - 1 like m_level_up_info and allocated on the first registration, with
	/// every slot starting as UNLOCK_NONE.
	/// </summary>
	private ShopItemUnlocked.UnlockTypes[] m_level_items_unlock = null;
	[SerializeField] private LevelUpInfo[] m_level_up_info = new LevelUpInfo[1];
	/// <summary>
	/// Matched by reward kind rather than by position, so entries may be in any order and the first
	/// match wins.
	/// </summary>
	[SerializeField] private LevelUpItemInfo[] m_level_up_display_hookups = new LevelUpItemInfo[(int)LevelUpRewards.SIZE];
	
	public void Awake()
	{
		//
		// singleton enforcement
		//
		if (!s_instance)
		{
			s_instance = this;
		}
		else
		{
			// A duplicate only logs; it stays alive and the first instance is still the one
			// returned.
			Debug.LogError("More than one LevelManager in scene");
		}
	}
	
	//
	// singleton accessors
	//
	public static LevelManager get_instance() { return s_instance; }
	
	#region Init
	public void init()
	{
	}
	#endregion
	
	
	#region Level Info
	/*
		Level Info
	*/
	public void register_level_item_unlocks(int level, ShopItemUnlocked.UnlockTypes unlock_type)
	{
		// Sized to the level cap so every level has a slot, e.g. five table rows give five slots.
		if (m_level_items_unlock == null)
		{
			m_level_items_unlock = new ShopItemUnlocked.UnlockTypes[m_level_up_info.Length];
			
			for (int i = 0; i < m_level_items_unlock.Length; ++i)
			{
				m_level_items_unlock[i] = ShopItemUnlocked.UnlockTypes.UNLOCK_NONE;
			}
		}
		
		// Levels are 1-based; a level without a slot is ignored, and registering the same level
		// twice keeps the later type.
		if (MathHelper.within(level - 1, 0, m_level_items_unlock.Length) == true)
		{
			m_level_items_unlock[level - 1] = unlock_type;
		}
	}
	
	public ShopItemUnlocked.UnlockTypes type_unlocked_at_level(int level)
	{
		// The level must map to a slot, and register_level_item_unlocks must have run once, since
		// the array is only created there.
		return m_level_items_unlock[level - 1];
	}
	
	public int get_level_cap() { return m_level_up_info.Length; }
	
	public float get_xp_to_next(int current_level)
	{
		// The bounds 1 and cap + 1 match the 1-based level that is read from index current_level -
		// 1; a level outside them logs and yields 0.
		if (MathHelper.within(current_level, 1, (m_level_up_info.Length + 1)) == false)
		{
			Debug.LogError("current level, " + current_level + ", is out of bounds");
			return 0.0f;
		}
			
		return m_level_up_info[current_level - 1].xp_to_next_level;
	}
	
	public PackedSprite get_bonus_icon(int level)
	{
		// Reads the level's reward kind, then scans the hookups for the first entry of that kind;
		// null when the level has no row or no hookup matches.
		if (MathHelper.within(level - 1, 0, m_level_up_info.Length) == true)
		{
			foreach(LevelUpItemInfo level_up_item in m_level_up_display_hookups)
			{
				if (m_level_up_info[level - 1].level_reward_bonus == level_up_item.level_reward_bonus)
				{
						return level_up_item.display_sprite;
				}
			}
		}
		
		return null;
	}
	
	public void activate_level_effect(Player player_ref, int level)
	{
		if (MathHelper.within(level - 1, 0, m_level_up_info.Length) == true)
		{
			// Each case fetches the system it needs and skips both the effect and its message when
			// that system or player_ref is missing.
			switch (m_level_up_info[level - 1].level_reward_bonus)
			{
				case LevelUpRewards.COINS: 
					if (player_ref)
					{
						player_ref.change_current_bonus_currency(m_level_up_info[level - 1].amount_gained_if_applicable, false, false);
						MessageManager.display_message_static(MessageManager.MessageTypes.MSG_EXTRA_COINS);
					}
					break;
					
				case LevelUpRewards.GRABS: 
					if (player_ref)
					{
						player_ref.increment_current_consumable(m_level_up_info[level - 1].amount_gained_if_applicable, false);
						MessageManager.display_message_static(MessageManager.MessageTypes.MSG_EXTRA_GRABS);
					}
					break;
					
				case LevelUpRewards.MANA: 
					BonusManager bonus_manager_inst = BonusManager.get_instance();
					
					if (bonus_manager_inst)	
					{
						bonus_manager_inst.increment_mana(m_level_up_info[level - 1].amount_gained_if_applicable);
						MessageManager.display_message_static(MessageManager.MessageTypes.MSG_BONUS_MANA);
					}
					break;
					
				case LevelUpRewards.MAX_MANA: 
					bonus_manager_inst = BonusManager.get_instance();
					
					if (bonus_manager_inst)	
					{
						bonus_manager_inst.increment_mana_maximum(m_level_up_info[level - 1].amount_gained_if_applicable);
						MessageManager.display_message_static(MessageManager.MessageTypes.MSG_MANA_MAX_INCREASE);						
					}
					break;
					
				case LevelUpRewards.SPAWN_A_PRIZE: 
					CollectionSetManager collection_set_manager_inst = CollectionSetManager.get_instance();
					
					if (collection_set_manager_inst)
					{
						collection_set_manager_inst.create_random_prize(false, false);
					}
					break;
					
				case LevelUpRewards.SPAWN_A_PUZZLE_PIECE: 
					PuzzleManager puzzle_manager_inst = PuzzleManager.get_instance();
					
					if (puzzle_manager_inst)
					{
						puzzle_manager_inst.spawn_puzzle_piece(false);
					}
					break;
				case LevelUpRewards.UNLOCK_MACHINE_TWO:
					GameClawz game_ref = (GameClawz)GameBase.get_instance();
					
					if (game_ref)
					{
						game_ref.activate_second_machine();
					}
					break;
			}						
			
			// Runs for every in-range level whatever the reward; passing level + 1 means reaching
			// level 3 announces the unlock registered for level 4.
			display_store_item_unlocked(level + 1);
		}
	}
	
	private void display_store_item_unlocked(int level)
	{
		// Does nothing before any unlock is registered or when the level has no slot; UNLOCK_NONE
		// falls to default and shows no message.
		if (m_level_items_unlock != null && MathHelper.within(level - 1, 0, m_level_items_unlock.Length))
		{
			switch (m_level_items_unlock[level - 1])
			{
				case ShopItemUnlocked.UnlockTypes.UNLOCK_CLAW: 
					MessageManager.display_message_static(MessageManager.MessageTypes.MSG_NEW_CLAW_AVAILABLE);
					break;
					
				case ShopItemUnlocked.UnlockTypes.UNLOCK_JOYSTICK: 
					MessageManager.display_message_static(MessageManager.MessageTypes.MSG_NEW_JOYSTICK_AVAILABLE);
					break;
					
				case ShopItemUnlocked.UnlockTypes.UNLOCK_MACHINE_FRAMES:
					MessageManager.display_message_static(MessageManager.MessageTypes.MSG_NEW_MACHINE_ITEM_AVAILABLE);
					break;
					
				case ShopItemUnlocked.UnlockTypes.UNLOCK_BACKGROUND:
					MessageManager.display_message_static(MessageManager.MessageTypes.MSG_NEW_FRAME_AVAILABLE);
					break;
					
				default: break;
			}
		}		
	}
	
	#endregion	
}
