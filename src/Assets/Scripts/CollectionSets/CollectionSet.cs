/*
 * Groups the Prize components under one object into a set whose tier is the lowest collected count
 * among its prizes, which is the number of full sets the player holds. init gathers the prizes and
 * gives each its index. After that, each Prize count change calls back into refresh_tier, which
 * caches the tier and raises the tier-changed event with the set id and the change. trade_in_tier
 * spends one full set: it removes one of every prize, fires the associated bonus at the current
 * trade-in level, reports the tier left and advances that level. Prize counts and the trade-in
 * level persist per scene in PlayerPrefs through save_instance_data and load_instance_data.
 */
using System;
using System.Collections;
using UnityEngine;

/// ////////////////////////////////////////////////////////////////////
// CollectionSet.cs
// A CollectionSet is a collection of Prizes that are related in someway.
// the "set" is considered "complete" when all of the prizes in the set
// have been collected at least once.
////////////////////////////////////////////////////////////////////////


public class CollectionSet : MonoBehaviour,  IEnumerable {

	/// <summary>
	/// Stays null until init runs, and the methods that loop over it read it directly, so init must
	/// come first.
	/// </summary>
	Prize[] m_prizes = null;
	[SerializeField]
	string m_name = "Default Collection Set name";
	[SerializeField]
	BonusItem m_associated_bonus;
	[SerializeField]
	SpriteBase m_trade_in_icon_prefab;
	[SerializeField]
	SpriteBase m_title_sprite_prefab;
	[SerializeField]
	Transform m_prize_screen_arrangement_prefab;
	[SerializeField]
	bool m_is_light_set;
	public bool m_enable_rank_texture = true;
	/// <summary>
	/// Assigned by CollectionSetManager.init as this set's position after the sets are sorted by
	/// name, and used there as an array index.
	/// </summary>
	int m_identifier;
	/// <summary>
	/// Last tier computed by refresh_tier; current_tier returns this cached value, so it only
	/// changes when refresh_tier runs.
	/// </summary>
	int m_cached_tier;
	/// <summary>
	/// Strength index passed to activate_bonus; trade_in_tier advances it and it is saved per
	/// scene.
	/// </summary>
	int m_trade_in_bonus_level;

	/// <summary>
	/// Receives the set id, the new tier and the change, which is negative when a tier is traded
	/// in.
	/// </summary>
	public delegate void Int3ValueChangedHandler( int set_id, int new_tier, int tier_delta );
	public delegate void IntValueChangedHandler( int new_value );
	private event Int3ValueChangedHandler m_tier_value_changed = null;
	private event IntValueChangedHandler m_tier_spent = null;
	private event IntValueChangedHandler m_trade_in_level_changed = null;
	
	
	/// <summary>
	/// Collects Prize components from this object and its children, and tells each prize its array
	/// position, which is the index get_prize_script_by_index uses. Null entries are skipped.
	/// </summary>
	public void init( int id ) {
		m_identifier = id;
		m_prizes = gameObject.GetComponentsInChildren<Prize>();
		for( int i = 0; i < m_prizes.Length; ++i ) {
			if( m_prizes[i] ) {
				m_prizes[i].init( this, i );
			}
		}
	}
	
	/// <summary>
	/// Each call instantiates a new copy of the prefab, which the caller then owns. With no prefab
	/// assigned it logs a warning and returns null.
	/// </summary>
	public SpriteBase get_trade_in_icon_copy(){
		if(m_trade_in_icon_prefab == null){
			Debug.LogWarning("attempted to produce a copy of a null prefab reference");
			return null;
		}
		return Instantiate(m_trade_in_icon_prefab) as SpriteBase;
	}
	
	public SpriteBase get_title_sprite_copy(){
		if(m_title_sprite_prefab == null){
			Debug.LogWarning("attempted to produce a copy of a null prefab reference");
			return null;
		}
		return Instantiate(m_title_sprite_prefab) as SpriteBase;
	}
	
	public Transform get_prize_screen_arrangement_copy(){
		if(m_prize_screen_arrangement_prefab == null){
			Debug.LogWarning("attempted to produce a copy of a null prefab reference");
			return null;
		}
		return Instantiate(m_prize_screen_arrangement_prefab) as Transform;
	}
	
	public bool is_light(){
		return m_is_light_set;
	}

	public string get_name() {
		return m_name;
	}
	public int get_identifier() {
		return m_identifier;
	}
	
	public BonusItem get_associated_bonus(){
		return m_associated_bonus;
	}
	
	public BonusManager.BonusTypes get_associated_bonus_type(){
		if(m_associated_bonus == null){
			Debug.LogError("Bonus Type for Collection Type was not set properly.");
		}
		return m_associated_bonus.get_bonus_type();
	}
	
	public Prize[] get_prizes() {
		return m_prizes;
	}
	
	public void register_tier_changed_handler( Int3ValueChangedHandler cb ) {
		m_tier_value_changed += cb;
	}
	public void unregister_tier_changed_handler( Int3ValueChangedHandler cb ) {
		m_tier_value_changed -= cb;
	}

	public void register_trade_in_level_changed_handler( IntValueChangedHandler cb ) {
		m_trade_in_level_changed += cb;
	}
	
	public void register_tier_spent_handler( IntValueChangedHandler cb ) {
		m_tier_spent += cb;
	}
	public void unregister_tier_spent_handler( IntValueChangedHandler cb ) {
		m_tier_spent -= cb;
	}

	public int current_tier() {
		return m_cached_tier;
	}
	
	public int current_trade_in_level() {
		return m_trade_in_bonus_level;
	}

	/// <summary>
	/// Fires the tier-changed event only when the recomputed tier differs. For example, cached 2
	/// and recomputed 1 give a delta of -1, and listeners receive (id, 1, -1).
	/// </summary>
	public void refresh_tier() {
		int new_tier = calc_current_tier();
		if( m_cached_tier != new_tier ) {
			int delta_tier = new_tier - m_cached_tier;
			m_cached_tier = new_tier;
			if( m_tier_value_changed != null ) {
				m_tier_value_changed( m_identifier, new_tier, delta_tier );
			}
		}
	}

	/// <summary>
	/// The tier is the minimum collected count over non-null prizes: counts 3, 1 and 2 give tier 1,
	/// because only one full set exists. With no prizes it logs an error and returns 0.
	/// </summary>
	private int calc_current_tier() {
		if( m_prizes.Length <= 0 ) {
			Debug.LogError( "No prizes in collection set" );
			return 0;
		}
	
		// Sentinel above any expected count; if it survives the loop, every entry was null.
		int tier_chosen = 999999;
		
		foreach( Prize prize in m_prizes ) {
			if( !prize ) {
				continue;
			}
			if( prize.get_num_collected() < tier_chosen ) {
				tier_chosen = prize.get_num_collected();
			}
		}
		
		// in case we didn't have any valid prizes.
		if(tier_chosen == 999999){
			return 0;
		}
		
		return tier_chosen;
	}

	/// <summary>
	/// Only the first prize with the given rarity is incremented, so a second prize of that rarity
	/// is never credited. The increment reaches refresh_tier through the prize.
	/// </summary>
	public void increment_prize_collected( CollectionSetManager.RarityTypes prize_rarity, int amount ) {
		bool found = false;
		foreach( Prize prize in m_prizes ) {
			
			if( !prize ) {
				continue;
			}
			
			if( prize.get_rarity_type() == prize_rarity ) {
				// increment it.
				prize.increment_num_collected( amount );
				found = true;
				break;
			}
		}
			
		// there is a problem if this is not true
		if( !found ) {
			Debug.LogWarning( "increment_prize_collected Prize not found: " + m_name + "::" + prize_rarity );
		}
	}

	//this is the function called to spawn a random prize
	public Prize find_random_prize() {
	
		// determine rarity
		CollectionSetManager.RarityTypes chosen_rarity = CollectionSetManager.compute_rarity_type();
		
		// Returns the first prize matching the rolled rarity, or null when the set has none of
		// that rarity, so callers can get null even from a non-empty set.
		foreach( Prize prize in m_prizes ) {
			
			if(prize == null){
				continue;
			}
			
			if(prize.get_rarity_type() == chosen_rarity)	{
				return prize;
			}
		}
		
		return null;

	}

	/// <summary>
	/// Order matters here: prizes are decremented first, then the bonus is activated at the level
	/// earned so far, then m_tier_spent reports the tier left after spending, and the level is
	/// advanced last.
	/// </summary>
	public void trade_in_tier() {
		
		
		// With no complete set there is nothing to spend, so neither the bonus nor any event
		// fires.
		if(current_tier() <= 0){
			return;
		}
		
		// decrement all the prizes in this set
		decrement_tier();
		
		// fire the function that is associated with this collection set
		if(m_associated_bonus){
			m_associated_bonus.activate_bonus(m_trade_in_bonus_level);
		}
		
		// decremented amount tell everyone
		if(m_tier_spent != null){
			m_tier_spent(current_tier());
		}
		
		// The level climbs by one per trade-in but stops at the bonus's last tier; with 3 tiers it
		// goes 0, 1, 2, 2.
		int next_trade_in_level = Mathf.Min( m_trade_in_bonus_level + 1, (get_max_trade_in_level() - 1) );
		
		// Fires only on an actual change, so this event stays silent once the level is capped.
		if( m_trade_in_bonus_level != next_trade_in_level && m_trade_in_level_changed != null ) {
			m_trade_in_level_changed( next_trade_in_level );
		}
		
		m_trade_in_bonus_level = next_trade_in_level;
	}

	public int get_max_trade_in_level(){
		if(m_associated_bonus){
			return m_associated_bonus.get_num_trade_in_tiers();
		}
		Debug.LogWarning("no associated bonus to get tier from for collection set " + m_name);
		return 0;
	}
	
	
	/// <summary>
	/// Each decrement calls refresh_tier, so the tier-changed event fires inside this loop. Counts
	/// 2, 2, 3 become 1, 2, 3 after the first prize, and the tier drops from 2 to 1 at that point
	/// with delta -1.
	/// </summary>
	private void decrement_tier() {
		if(current_tier() <= 0){
			return;
		}
		
		foreach( Prize prize in m_prizes ) {
			
			if(!prize){
				continue;
			}
			prize.decrement_num_collected( 1 );
		}
	}
	
	public Prize find_prize_with_rarity(CollectionSetManager.RarityTypes rarity_type){
		foreach( Prize prize in m_prizes ) {
			
			if(!prize){
				continue;
			}
			
			if(prize.get_rarity_type() == rarity_type ){
				return prize;
			}
		}
		return null;
	}
	
	/// <summary>
	/// The key is built from the scene number and m_name, so renaming the set orphans its saved
	/// trade-in level.
	/// </summary>
	public void save_instance_data( int scene_number ) {
		// let the prizes handle it.
		for( int i = 0; i < m_prizes.Length; ++i ) {
			if( m_prizes[i] ) {
				m_prizes[i].save_instance_data( scene_number );
			}
		}
		
		PlayerPrefs.SetInt( "scene" + scene_number + "::" + get_name() + "::m_trade_in_bonus_level", m_trade_in_bonus_level );
	}
	
	/// <summary>
	/// Prizes load their counts without recomputing the tier, so the final refresh_tier updates the
	/// cached tier and can fire the tier-changed event. A missing level key keeps the current
	/// value.
	/// </summary>
	public void load_instance_data( int scene_number ) {
		// let the prizes handle it.
		for( int i = 0; i < m_prizes.Length; ++i ) {
			if( m_prizes[i] ) {
				m_prizes[i].load_instance_data( scene_number );
			}
		}
		
		m_trade_in_bonus_level = PlayerPrefs.GetInt("scene" + scene_number + "::" + get_name() + "::m_trade_in_bonus_level", m_trade_in_bonus_level);
		
		refresh_tier();
	}

	public GameObject get_prize_game_object_by_index(int prize_index){

		Prize prize = get_prize_script_by_index(prize_index);
		
		if(!prize)
			return null;

		return prize.gameObject;
	}
	
	public Prize get_prize_script_by_index(int prize_index){
	
		// Indices that MathHelper.within rejects log an error and return null.
		if(!MathHelper.within(prize_index, 0, m_prizes.Length)){
			Debug.LogError("prize_index out of bounds.");
			return null;
		}
	
		return m_prizes[prize_index];
	}
	
	public GameObject get_prize_game_object_by_name(string name){

		Prize prize = get_prize_script_by_name(name);
		
		if(!prize)
			return null;
			
		return prize.gameObject;
	}
	
	/// <summary>
	/// Matches on each prize's m_name, not the GameObject name, and returns the first match.
	/// </summary>
	public Prize get_prize_script_by_name(string name){
	
		foreach(Prize prize in m_prizes){
			if(prize.get_name() == name)
				return prize;
		}
		
		
		
		return null;
	}
	
	public IEnumerator GetEnumerator(){
		return new RarityEnumerator(this);
	}
	
	/// <summary>
	/// Enumerating a set yields one entry per rarity, VERY_COMMON through VERY_RARE in enum order.
	/// Each entry is the first prize of that rarity, or null when the set lacks one. The position
	/// starts at -1, so the first MoveNext lands on the first enum value.
	/// </summary>
	private class RarityEnumerator : IEnumerator
	{
		private CollectionSetManager.RarityTypes m_current_rarity = (CollectionSetManager.RarityTypes)(-1);
		
		private CollectionSet m_set_instance = null;
		public RarityEnumerator(CollectionSet set_instance){
			m_set_instance = set_instance;
		}
		
		public bool MoveNext()
		{
			m_current_rarity = (CollectionSetManager.RarityTypes)((int)m_current_rarity + 1);
			// The bound is tied to VERY_RARE, so a rarity added after it would never be
			// enumerated.
			return m_current_rarity <= CollectionSetManager.RarityTypes.VERY_RARE; 
		}
		
		public void Reset()
		{
			m_current_rarity = (CollectionSetManager.RarityTypes)(-1);
		}

		public object Current{
			get { return m_set_instance.find_prize_with_rarity( m_current_rarity ); }
		}
	}
}
