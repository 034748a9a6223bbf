/*
 * Holds an inspector-set list of typed float multipliers for a bonus item and reads them by
 * position or by type, falling back to 1, a neutral multiplier, when nothing matches.
 */
using UnityEngine;
using System;

public class BonusItemWithFloatModifier : BonusItem {

	public enum BonusFloatModifierTypes
	{
		BFM_STRONG_ARM_MULTIPLIER = 0,
		BFM_BONUS_DURATION,
		BFM_TRACTOR_STARTING_ACCURACY,
		BFM_SIZE
	}
	
	[Serializable]
	private	class	FloatModifier
	{
		public	BonusFloatModifierTypes	m_type;
		public	float				m_modifier = 1f;
	}

	/// <summary>
	/// Defaults to one entry typed BFM_STRONG_ARM_MULTIPLIER with value 1.
	/// </summary>
	[SerializeField]	private	FloatModifier[]			m_float_modifiers = new FloatModifier[1];

	public	float get_first_float()
	{
		if(m_float_modifiers.Length > 0)
		{
			return m_float_modifiers[0].m_modifier;
		}
		return (1f);
	}

	public	float get_float_by_index(int index)
	{
		if(m_float_modifiers.Length > index)
		{
			return m_float_modifiers[index].m_modifier;
		}
		return (1);
	}


	public	float get_float_by_type(BonusFloatModifierTypes float_modifier_type)
	{
		// If two entries share a type, the first one wins.
		foreach(FloatModifier temp_fm in m_float_modifiers)
		{
			if(temp_fm.m_type == float_modifier_type)
			{
				return temp_fm.m_modifier;
			}
		}
		return (1f);
	}	
	
}
