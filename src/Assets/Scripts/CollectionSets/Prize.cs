/*
 * Tracks how many of one prize the player holds and what rarity it has, within a parent
 * CollectionSet. init must run first, because changing the count, saving, loading and
 * get_collection_id all go through the parent. Every count change notifies this prize's listeners
 * and then asks the parent to recompute its tier, which can in turn fire the set's tier event.
 */
using UnityEngine;

////////////////////////////////////////////////////////////////////////
// Prize.cs
// Attached to a PrefabPrize, this script keeps track of if the
// the prize has been collected and how many times it has been
// collected this session as well as at what rarity this prize
// exists.
////////////////////////////////////////////////////////////////////////

public class Prize : MonoBehaviour {
	
	public delegate void IntValueChangedHandler( int new_value );
	/// <summary>
	/// Raised with the new count after each increment or decrement.
	/// </summary>
	private event IntValueChangedHandler m_num_collected_changed = null;

	[SerializeField]
	private ItemBase m_item_base;
	[SerializeField]
	private CollectionSetManager.RarityTypes m_rarity = CollectionSetManager.RarityTypes.COMMON;
	CollectionSet m_parent_collection;
	
	[SerializeField]
	string m_name = "Default Prize Name";
		
	[SerializeField]
	string m_description = "Default Prize Description";

    int m_prize_index; //index of this prize in the containing list of prizes
	int m_num_collected;

	public void init( CollectionSet parent_collection_set, int index ) {
		m_prize_index = index;
		
		m_parent_collection = parent_collection_set;
	}

	public int get_num_collected() {
		return m_num_collected;
	}
	
	public void register_num_collected_changed_handler( IntValueChangedHandler handler ) {
		m_num_collected_changed += handler;
	}
	
	/// <summary>
	/// A negative increment_number lowers the count. A count below zero is logged but kept, not
	/// clamped. Listeners see the new count before the parent set's tier is refreshed.
	/// </summary>
	public void increment_num_collected( int increment_number ) {
		m_num_collected += increment_number;
		if( m_num_collected < 0 ) {
			Debug.LogError( "increment_num_collected made num_collected go negative." );
		}
		if(m_num_collected_changed != null){
			m_num_collected_changed(m_num_collected);
		}
		m_parent_collection.refresh_tier();
	}

	public void decrement_num_collected( int decrement_number ) {
		m_num_collected -= decrement_number;
		if( m_num_collected < 0 ) {
			Debug.LogError( "decrement_num_collected made num_collected go negative." );
		}
		if(m_num_collected_changed != null){
			m_num_collected_changed(m_num_collected);
		}
		m_parent_collection.refresh_tier();
	}

	public CollectionSetManager.RarityTypes get_rarity_type() {
		return m_rarity;
	}
	
	public string get_name() {
		return m_name;
	}
	
	public ItemBase get_item() {
		return m_item_base;
	}
	
	public string get_prize_description() {
		return m_description;
	}
	
	public int get_collection_id() {
		return m_parent_collection.get_identifier();
	}
	
	public CollectionSet get_collection_set() {
		return m_parent_collection;
	}
	
	public int get_index_in_collection_set() {
		return m_prize_index;
	}

	/// <summary>
	/// The key combines the scene number, the parent set's name and this prize's name, and defaults
	/// to 0. No event or tier refresh fires here, which is why the parent's load_instance_data
	/// calls refresh_tier afterwards.
	/// </summary>
	public void load_instance_data( int scene_number ) {
		m_num_collected = PlayerPrefs.GetInt( "scene" + scene_number + "::" + m_parent_collection.get_name() + "::" + m_name + "::m_num_collected", 0 );
	}
	
	public void save_instance_data( int scene_number ) {
		PlayerPrefs.SetInt( "scene" + scene_number + "::" + m_parent_collection.get_name() + "::" + m_name + "::m_num_collected", m_num_collected );
	}
}
