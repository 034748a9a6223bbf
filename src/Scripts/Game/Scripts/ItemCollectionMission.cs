/*
 * Counts items the player acquires toward a mission, in one of several layouts chosen by the
 * serialized flags and mode. init merges the prizes of any configured collection sets into the
 * item list and sizes m_num_collected. start resets counts unless restarting and subscribes
 * item_acquired_handler to ItemBase's acquisition event; pause unsubscribes it. Each acquisition
 * updates the counters, then refresh_progress turns them into a fraction and get_progress_text
 * shows the same numbers as text. Counters persist per scene through PlayerPrefs.
 */
using UnityEngine;
using System;

public class ItemCollectionMission : Mission
{
    [SerializeField]
    private ItemCollectionMissionType m_mission_type;

	[SerializeField]
	private CollectionSet[] m_collection_sets;

    [SerializeField]
    private ItemBase[] m_items;

    [SerializeField]
    private int m_num_to_collect;
	
	[SerializeField]
	private bool m_allow_anything;
	
	[SerializeField]
	private bool m_compare_item_type;
	
	[SerializeField]
	private ItemBase.ItemType m_item_type;

    /// <summary>
    /// Layout depends on mode: one running count when comparing item type, allowing anything or for
    /// COLLECT_ANY; one capped count per item for COLLECT_ALL; and for COLLECT_SEQUENCE, [0] is the
    /// position in the sequence and [1] the number of completed passes.
    /// </summary>
    protected int[] m_num_collected;
	
	#region mono_behaviors
	public enum ItemCollectionMissionType 
    { 
        COLLECT_ALL, 
        COLLECT_ANY, 
        COLLECT_SEQUENCE 
    };
	
    public override void init(int mission_id)
    {
        base.init(mission_id);
		
		int num_collection_items = 0;
		foreach(CollectionSet set in m_collection_sets)
		{
			num_collection_items += set.get_prizes().Length;
		}
		
		// Prize items go after the configured items; e.g. 2 configured items and sets with 3 and 4
		// prizes give a 9-entry array with prizes at indices 2 to 8.
		if(num_collection_items > 0)
		{
			ItemBase[] temp_m_items = m_items;
			
			int start_i = temp_m_items.Length;
			m_items = new ItemBase[temp_m_items.Length + num_collection_items];
			temp_m_items.CopyTo(m_items, 0);
			
			foreach(CollectionSet set in m_collection_sets)
			{
				foreach(Prize prize in set)
				{
					m_items[start_i++] = prize.get_item();
				}
			}
		}

        // At least 1, so progress never divides by a zero target.
        if (m_num_to_collect <= 0)
        {
            m_num_to_collect = 1;
        }
		
		if(m_compare_item_type == false && m_allow_anything == false && (m_items == null || m_items.Length < 1))
		{
			Debug.LogError("ItemCollectionMission " + gameObject.name + " has no items designated for collection");
		}

		// Type comparison and allow-anything take precedence over m_mission_type and use a single
		// counter.
		m_num_collected = m_compare_item_type || m_allow_anything ? new int[1] :
		(m_mission_type == ItemCollectionMissionType.COLLECT_ALL ? new int[m_items.Length] :
		(m_mission_type == ItemCollectionMissionType.COLLECT_SEQUENCE ? new int[2] :
		new int[1]));
		
    }

    public override void start(bool restart)
    {
        base.start(restart);

		// On restart the counts loaded from PlayerPrefs are kept instead of being zeroed.
		if(restart == false)
		{
	        for (int i = 0; i < m_num_collected.Length; ++i)
	        {
	            m_num_collected[i] = 0;
	        }
		}

        ItemBase.register_item_acquired_handler(item_acquired_handler);
    }

    public override void pause()
    {
        base.pause();
        ItemBase.unregister_item_acquired_handler(item_acquired_handler);
    }
    #endregion
	
	public override string get_progress_text()
    {
		if(m_compare_item_type || m_allow_anything)
		{
			return "" + m_num_collected[0] + "/" + m_num_to_collect;
		}
		
        switch (m_mission_type)
        {
            case ItemCollectionMissionType.COLLECT_ALL:
                int num_collected = 0;
                foreach (int item_count in m_num_collected)
                {
                    num_collected += item_count;
                }
                return "" + num_collected + "/" + (m_num_collected.Length * m_num_to_collect);

            case ItemCollectionMissionType.COLLECT_ANY:
                return "" + m_num_collected[0] + "/" + m_num_to_collect;

            case ItemCollectionMissionType.COLLECT_SEQUENCE:
                return "" + (m_num_collected[0] + (m_items.Length * m_num_collected[1])) + "/" + (m_items.Length * m_num_to_collect);
        }

        return base.get_progress_text();
    }
	
	//private method
    protected void refresh_progress()
    {
		if(m_compare_item_type || m_allow_anything)
		{
			set_progress((float)m_num_collected[0] / m_num_to_collect);
			return;
		}
		
        switch (m_mission_type)
        {
            case ItemCollectionMissionType.COLLECT_ALL:
                int num_collected = 0;
                foreach (int item_count in m_num_collected)
                {
                    num_collected += item_count;
                }
                // e.g. 3 items, target 2 and counts [2,1,0] give 3 of 6, progress 0.5.
                set_progress((float)num_collected / (m_num_collected.Length * m_num_to_collect));
                break;

            case ItemCollectionMissionType.COLLECT_ANY:
                set_progress((float)m_num_collected[0] / m_num_to_collect);
                break;

            case ItemCollectionMissionType.COLLECT_SEQUENCE:
                // Each completed pass counts a full list length; e.g. 3 items, target 2, position
                // 1 and 1 pass give (1+3)/6.
                set_progress((float)(m_num_collected[0] + (m_items.Length * m_num_collected[1])) / (m_items.Length * m_num_to_collect));
                break;
        }
    }

    public void item_acquired_handler(ItemBase item)
    {
		if(m_compare_item_type)
		{
			if(item.get_item_type() == m_item_type)
			{
				++m_num_collected[0];
			}
			else if(m_mission_type == ItemCollectionMissionType.COLLECT_SEQUENCE)
            {
                // In type-compare sequence mode, any item of another type breaks the streak and
                // starts the count over.
                m_num_collected[0] = 0;
            }
		}
		else if(m_allow_anything)
		{
			++m_num_collected[0];
		}
        else
		{
        	switch (m_mission_type)
        	{
            	case ItemCollectionMissionType.COLLECT_ALL:
	                for (int i = 0; i < m_items.Length; ++i)
	                {
	                    if (m_items[i].is_correct_item(item))
	                    {
	                        m_num_collected[i]++;
	                        // Each item's count stops at the target, so extra copies of one item
	                        // can't stand in for others.
	                        if (m_num_collected[i] > m_num_to_collect)
	                        {
	                            m_num_collected[i] = m_num_to_collect;
	                        }
	                    }
	                }
	                break;

	            case ItemCollectionMissionType.COLLECT_ANY:
	                // Adds one per matching entry, so an item matching two entries counts twice.
	                foreach (ItemBase curr in m_items)
	                {
	                    if (curr.is_correct_item(item))
	                    {
	                        ++m_num_collected[0];
	                    }
	                }
	                break;

	            case ItemCollectionMissionType.COLLECT_SEQUENCE:
	                // Only the next expected item advances; a wrong item leaves the position
	                // unchanged.
	                if (m_items[m_num_collected[0]].is_correct_item(item))
	                {
	                    m_num_collected[0]++;
	                    // Reaching the end of the list wraps the position to 0 and records a
	                    // completed pass.
	                    if (m_num_collected[0] >= m_items.Length)
	                    {
	                        m_num_collected[0] = 0;
	                        m_num_collected[1]++;
	                    }
	                }
	                break;
        	}
		}
        refresh_progress();
    }

    #region persistance
    public override void save_instance_data(int scene)
    {
        base.save_instance_data(scene);
        string prefix = make_player_prefs_prefix(scene);
        for (int i = 0; i < m_num_collected.Length; ++i)
        {
            PlayerPrefs.SetInt(prefix + "num_collected[" + i + "]", m_num_collected[i]);
        }
    }

    public override void load_instance_data(int scene)
    {
        base.load_instance_data(scene);

        string prefix = make_player_prefs_prefix(scene);
        // Keys are indexed, so the array length from init must match the one at save time; missing
        // keys keep the current value.
        for (int i = 0; i < m_num_collected.Length; ++i)
        {
            m_num_collected[i] = PlayerPrefs.GetInt(prefix + "num_collected[" + i + "]", m_num_collected[i]);
        }
    }
    #endregion
}
