/*
 * Turns a chosen trade-in tier into a reward: activate_bonus passes that tier's amounts to the
 * bonus manager, and the other overrides report the tier count, a description and a display number
 * from the same tier array. Puzzle tiers check the puzzle manager and fall back when it reports
 * that no piece can spawn.
 */
using UnityEngine;
using System;

public class BonusItemWithGenericReward : BonusItem {

	[Serializable]
	private	class	BonusRewardTier
	{
		[SerializeField]	public	int				m_currency_amount = 0;
		[SerializeField]	public	int				m_consumable_amount = 0;
		[SerializeField]	public	float			m_xp_amount = 0;
		[SerializeField]	public	int				m_mana_amount = 0;
		[SerializeField]	public	int				m_max_mana_amount = 0;		
		[SerializeField]	public	int				m_max_consumable_amount = 0;		
		[SerializeField]	public	ItemBase.ItemType	m_spawn_item_type;
		[SerializeField]	public	bool			m_affected_by_double_bonus = false;
	}


	[SerializeField]	private	BonusRewardTier[]			m_reward_tiers;

	public override void activate_bonus(int trade_in_tier)
	{
		if(!m_bonus_manager)
		{
			Debug.LogError("Bonus Manager not setup properly");
			return;
		}
		// Only an in-range tier on a BONUS_GENERIC_REWARDS bonus pays these amounts; any other
		// case does a plain activation of the bonus type.
		if(MathHelper.within(trade_in_tier, 0, m_reward_tiers.Length) && (get_bonus_type() == BonusManager.BonusTypes.BONUS_GENERIC_REWARDS))
		{
			int modified_currency_amount = m_reward_tiers[trade_in_tier].m_currency_amount;
			if(m_reward_tiers[trade_in_tier].m_spawn_item_type == ItemBase.ItemType.ITEM_PUZZLE)
			{
				PuzzleManager puzzle_manager = PuzzleManager.get_instance();
				// A puzzle tier pays either a piece or coins: with 50 currency, a spawnable piece
				// gives 0 coins plus the piece, and no spawnable piece gives 50 coins and no item.
				// The overwrite changes the tier itself, so later activations also pay ITEM_NONE.
				if(puzzle_manager && !puzzle_manager.can_spawn_puzzle_piece())
				{
					// we don't want to give out pieces if they don't exist
					m_reward_tiers[trade_in_tier].m_spawn_item_type = ItemBase.ItemType.ITEM_NONE;
				}
				else
				{
					// Also reached when there is no PuzzleManager instance.
					modified_currency_amount = 0;
				}
			}
		
			m_bonus_manager.activate_bonus_with_rewards(modified_currency_amount , 
			         									m_reward_tiers[trade_in_tier].m_consumable_amount, 
			        									m_reward_tiers[trade_in_tier].m_xp_amount, 
														m_reward_tiers[trade_in_tier].m_mana_amount, 
														m_reward_tiers[trade_in_tier].m_max_mana_amount,
														m_reward_tiers[trade_in_tier].m_max_consumable_amount,
			         									m_reward_tiers[trade_in_tier].m_spawn_item_type,
														m_reward_tiers[trade_in_tier].m_affected_by_double_bonus, false);
		}
		else
		{
			m_bonus_manager.activate_bonus(get_bonus_type(), true);
		}
	}	

	public override int get_num_trade_in_tiers()
	{
		if(m_reward_tiers == null)
		{
			return 0;
		}
		return m_reward_tiers.Length;
	}

	public	override string get_custom_description(int tier)
	{
		// With no spawnable piece, a single puzzle tier reads m_custom_description[1] for tier 0;
		// without that entry the result is an empty string.
		if(m_reward_tiers.Length == 1 && m_reward_tiers[0].m_spawn_item_type == ItemBase.ItemType.ITEM_PUZZLE)
		{
			PuzzleManager puzzle_manager = PuzzleManager.get_instance();
			if(puzzle_manager && !puzzle_manager.can_spawn_puzzle_piece())
			{
				// we don't want to give out pieces if they don't exist
				tier++;
			}
		}
	
		if(MathHelper.within(tier, 0, m_custom_description.Length))
		{
			return m_custom_description[tier];
		}
		return (string.Empty);
	}

	public override string get_trade_in_text(int trade_in_tier)
	{
		if(MathHelper.within(trade_in_tier, 0, m_reward_tiers.Length))
		{
			// Shows the largest of the six amounts, promoted to float, so currency 100 with xp
			// 25.5 gives "100".
			return Mathf.Max(m_reward_tiers[trade_in_tier].m_currency_amount, 
			                      					m_reward_tiers[trade_in_tier].m_consumable_amount,
			                       					m_reward_tiers[trade_in_tier].m_xp_amount,
			                       					m_reward_tiers[trade_in_tier].m_mana_amount,
			                      					m_reward_tiers[trade_in_tier].m_max_mana_amount,
			                      					m_reward_tiers[trade_in_tier].m_max_consumable_amount).ToString();
		}
		// Here an out-of-range tier yields null, not an empty string.
		return null;
	}	
}
