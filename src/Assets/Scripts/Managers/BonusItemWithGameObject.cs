/*
 * Extends the bonus button with a serialized list of GameObjects, each tagged with a type, and
 * lets callers fetch them by position, by type or all at once. The lookups only read the list and
 * never change it.
 */
using UnityEngine;
using System;

public class BonusItemWithGameObject : BonusItem {

	public enum BonusGameObjectTypes
	{
		BP_MAGNET_HIT_BOX = 0,
		BP_LASER,
		BP_DESTINATION,
		BP_SIZE
	}

	[Serializable]
	private	class	BonusGameObjectContainer
	{
		public		GameObject					m_game_object;
		public	BonusGameObjectTypes		m_type = BonusGameObjectTypes.BP_LASER;
	}

	
	/// <summary>
	/// Several entries may share a type; the lookup by type returns the first one that matches.
	/// </summary>
	[SerializeField]	private	BonusGameObjectContainer[]			m_bonus_game_object = new BonusGameObjectContainer[1];
	
	public	GameObject get_first_game_object()
	{
		if(m_bonus_game_object.Length > 0)
		{
			return m_bonus_game_object[0].m_game_object;
		}
		return null;
	}

	public	GameObject get_game_object_by_index(int index)
	{
		// An index at or past the end returns null; for example, index 2 on a two-entry list gives
		// null.
		if(m_bonus_game_object.Length > index)
		{
			return m_bonus_game_object[index].m_game_object;
		}
		return null;
	}


	public	GameObject get_game_object_by_type(BonusGameObjectTypes bonus_game_object_type)
	{
		foreach(BonusGameObjectContainer b_go_container in m_bonus_game_object)
		{
			if(b_go_container.m_type == bonus_game_object_type)
			{
				return b_go_container.m_game_object;
			}
		}
		return null;
	}
	
	public	GameObject[] get_all_game_objects()
	{
		// An empty list returns null rather than an empty array, so callers must check for null.
		if(m_bonus_game_object.Length > 0)
		{
			GameObject[] objects = new GameObject[m_bonus_game_object.Length];
			for(int i = 0 ; i < objects.Length ; i++)
			{
				objects[i] = m_bonus_game_object[i].m_game_object;
			}
			return objects;
		}
		return null;
	}		
}
