/*
 * Owns every CollectionSet under this object, assigns their ids, and routes prize creation,
 * collection and persistence to them. init must run before post_init. init sorts the sets by
 * GameObject name and numbers them by sorted position; post_init then subscribes to every set's
 * tier changes. When a set's tier rises, on_prize_line_collected may show a one-time help tip and
 * starts a coroutine that queues the collection-bonus message and then opens the prizes panel.
 * Rarity is rolled by the static compute_rarity_type, and spawning goes through the Spawner given
 * to init.
 */
using System;
using System.Collections;
using UnityEngine;

////////////////////////////////////////////////////////////////////////
// CollectionSetManager.cs
// This manager contains all of the CollectionSets that are in the
// current level.  It is also responsible for determining prize rarity
////////////////////////////////////////////////////////////////////////

public class CollectionSetManager : MonoBehaviour {

	/// <summary>
	/// Ordered by GameObject name after init; a set's index in this array is its id.
	/// </summary>
	CollectionSet[] m_collection_sets;
	Spawner m_spawner_ref;
	/// <summary>
	/// Cumulative percent thresholds read by compute_rarity_type.
	/// </summary>
	private static int[] s_prize_percent_chance = new int[]{20, 40, 60, 80, 100};
	private bool m_has_displayed_prize_line_collected_help = false;
	private bool m_has_displayed_prize_menu_help = false;
	/// <summary>
	/// Id of the set most recently credited by increment_prize.
	/// </summary>
	private int m_last_collection_set_id;
	
	//This enum sets the rarity types of the prizes.
	//CAREFUL WHEN YOU EDIT THIS.
	public enum RarityTypes{
		VERY_COMMON,
		COMMON,
		UNCOMMON,
		RARE,
		VERY_RARE,
	};
	
	private static CollectionSetManager s_instance = null;
	/// <summary>
	/// Keeps the first instance as the singleton; a later instance logs an error and does not
	/// replace it.
	/// </summary>
	public void Awake() {
		if( !s_instance ) {
			s_instance = this;
		} else {
			Debug.LogError( "More than one CollectionSetManager in scene" );
		}
	}
	
	public static CollectionSetManager get_instance() {
		return s_instance;
	}
	
	/// <summary>
	/// Sorting by GameObject name before numbering makes ids independent of hierarchy order, so
	/// they hold as long as the names stay the same. Null entries get no id.
	/// </summary>
	public void init( Spawner spawner ) {
		m_spawner_ref = spawner;
		m_collection_sets = gameObject.GetComponentsInChildren<CollectionSet>();
		
		// sort the m_collection_sets by their name
		Array.Sort( m_collection_sets, delegate( CollectionSet cset1, CollectionSet cset2 ) { return cset1.name.CompareTo( cset2.name ); } );
		
		
		for( int i = 0; i < m_collection_sets.Length; ++i ) {
			if( m_collection_sets[i] ) {
				m_collection_sets[i].init( i );
			}
		}
	}
	
	/// <summary>
	/// Call after init; any later tier change in a set reaches on_prize_line_collected, including
	/// the refresh at the end of a set's load_instance_data if that runs after this.
	/// </summary>
	public void post_init() {
		foreach( CollectionSet collection_set in m_collection_sets ) {
			if( collection_set ) {
				collection_set.register_tier_changed_handler( on_prize_line_collected );
			}
		}
	}
	
	/// <summary>
	/// Reacts only to gains. The help tip is shown the first time a set reaches a positive tier. It
	/// is marked as shown only when GameUIManager exists, so otherwise it is tried again on the
	/// next gain. Every gain starts another message coroutine.
	/// </summary>
	void on_prize_line_collected( int set_idx, int new_tier, int tier_delta ) {
		if( tier_delta > 0 ) {
			//Display a help message that the player doesn't have to spend immediately
			if( !m_has_displayed_prize_line_collected_help && new_tier > 0) {
				GameUIManager gui_mgr = GameUIManager.get_instance();
				if(gui_mgr){
					gui_mgr.display_help_message(HelpTipItem.HelpItemTypes.NOT_SPEND_FIRST_PRIZELINE);
					PrizesScreen prizes_screen = gui_mgr.get_prizes_screen();
					if(prizes_screen){
						prizes_screen.set_show_collection_set(set_idx);
					}
					m_has_displayed_prize_line_collected_help = true;
				}else{
					Debug.LogWarning("tried to display help for spending a prize line but could not get GameUIManager reference");
				}
			}

			// Show the "new prize line" message
			StartCoroutine(display_message_after_wait(MessageManager.MessageTypes.MSG_COLLECTION_BONUS));
		}
	}

	public CollectionSet[] get_collection_sets() {
		return m_collection_sets;
	}
	
	/// <summary>
	/// Rolls 0 to 99 and walks the thresholds 20, 40, 60 and 80: 55 stops at i = 2 (UNCOMMON),
	/// while 80 to 99 leave the loop with i = 4 (VERY_RARE). Each rarity therefore has a 20%
	/// chance, and the table's final 100 is never read.
	/// </summary>
	public static CollectionSetManager.RarityTypes compute_rarity_type() {
		int value = UnityEngine.Random.Range( 0, 100 );
		int i = 0;
		for( ; i < 4; ++i ) {
			if( value < s_prize_percent_chance[i] ) {
				break;
			}
		}
		return (RarityTypes) i;
	}
	
	
	
	
	
	/// <summary>
	/// choose_light_items limits the pick to light sets when at least one exists. The set's
	/// find_random_prize returns null when no prize has the rolled rarity, and that null is passed
	/// on to spawn_prize.
	/// </summary>
	public GameObject create_random_prize(bool use_limit, bool choose_light_items) {
		if( !m_spawner_ref ) {
			Debug.LogError( "No spawner reference in CollectionSetManager!" );
			return null;
		}

		CollectionSet chosen_set = find_random_collection_set(choose_light_items);
		if( !chosen_set ) {
			return null;
		}
		
		return m_spawner_ref.spawn_prize( chosen_set.find_random_prize(), use_limit );
	}
	
	/// <summary>
	/// Picks any set at random, then spawns that set's first prize of the requested rarity.
	/// </summary>
	public GameObject create_random_prize_of_rarity( CollectionSetManager.RarityTypes rarity) {
		if( !m_spawner_ref ) {
			Debug.LogError( "No spawner reference in CollectionSetManager!" );
			return null;
		}

		CollectionSet chosen_set = find_random_collection_set(false);
		if( !chosen_set ) {
			return null;
		}
		
        return m_spawner_ref.spawn_prize(chosen_set.find_prize_with_rarity(rarity), true);
	}
	
	/// <summary>
	/// Searches the sets in id order and spawns the first prize whose m_name matches; returns null
	/// when none does.
	/// </summary>
	public GameObject create_prize_with_name(string prize_name){
	
		if( !m_spawner_ref ) {
			Debug.LogError( "No spawner reference in CollectionSetManager!" );
			return null;
		}

		foreach( CollectionSet col_set in m_collection_sets ) {
			
			if(!col_set){
				continue;
			}
			
			foreach( Prize prize in col_set.get_prizes() ) {
				
				if(!prize){
					continue;
				}
				
				if(prize.get_name() == prize_name)
					return m_spawner_ref.spawn_prize( prize, true );
			}
		}
		
		return null;
	}
	
	public GameObject create_prize_with_collection_id_and_prize_rarity(int collection_id, CollectionSetManager.RarityTypes rarity){
	
		Prize chosen_prize = null;
		
		if( !m_spawner_ref ) {
			Debug.LogError( "No spawner reference in CollectionSetManager!" );
			return null;
		}

		if(MathHelper.within(collection_id, 0, m_collection_sets.Length))
		{
			chosen_prize = m_collection_sets[collection_id].find_prize_with_rarity(rarity);
			if(chosen_prize)
			{
				return m_spawner_ref.spawn_prize( chosen_prize, true );
			}
		}
		
		return null;
	}
	
	
	/// <summary>
	/// Rerolls until it lands on a light set, but only when one exists. Otherwise the Array.Exists
	/// check clears light_only, which keeps the loop from spinning forever and falls back to any
	/// set.
	/// </summary>
	private CollectionSet find_random_collection_set(bool light_only) {
		int col_set_index = UnityEngine.Random.Range( 0, m_collection_sets.Length );
		light_only = light_only && System.Array.Exists(m_collection_sets, set => set.is_light());
		
		while(light_only && !m_collection_sets[col_set_index].is_light()){
			col_set_index = UnityEngine.Random.Range( 0, m_collection_sets.Length );
		}
		
		if(m_collection_sets[col_set_index] != null) {
			return m_collection_sets[col_set_index];
		}
		
		Debug.LogWarning( "Unable to find a random collection" );
		return null;
	}
	
	/// <summary>
	/// Ids equal array positions because init numbers the sets by sorted index, so both the bounds
	/// check and the lookup treat the id as an index.
	/// </summary>
	public CollectionSet find_collection_set(int collection_set_id){
		
		if(!MathHelper.within(collection_set_id, 0, m_collection_sets.Length)){
			return null;
		}
		
		return find_collection_script_with_id(collection_set_id);
	}
	
	
	/// <summary>
	/// Returns 0 both for an unknown id and for a set with no complete line.
	/// </summary>
	public int find_collection_set_tier(int collection_set_id){
		
		CollectionSet col_set = find_collection_set(collection_set_id);
		
		// get prize line total
		if(col_set)
		{
			return col_set.current_tier();
		}
		
		return 0;	
	}

	/// <summary>
	/// While the help flag is false, the help menu is shown before anything else, even when the id
	/// is invalid. m_last_collection_set_id changes only when the set is found.
	/// </summary>
	public void increment_prize( int collection_id, RarityTypes prize_rarity, int amount ) {
		
		if(!m_has_displayed_prize_menu_help)
		{
			GameUIManager gui_mgr = GameUIManager.get_instance();

			gui_mgr.get_main_sub_hud_manager().showMenuAndToolTips(MainSubHUDManager.Arrows.Help, HelpTipItem.HelpItemTypes.HELP_SCREEN);
			m_has_displayed_prize_menu_help = true;

		}

		if( m_collection_sets.Length <= 0 ) {
			Debug.LogError( "No collection sets set up" );
			return;
		}
		
		CollectionSet found = find_collection_script_with_id(collection_id);
		
		if( found ) {
			m_last_collection_set_id = collection_id;
			found.increment_prize_collected(prize_rarity, amount);
		}
		// there is a problem if this is not true
		else {
			Debug.LogWarning( "increment_prize() collection type not found " + collection_id);
		}
	}
	
	/// <summary>
	/// The prize-line help flag is saved per scene, but the menu help key has no scene number, so
	/// all scenes share it.
	/// </summary>
	public void save_instance_data( int scene_number ) {
		foreach( CollectionSet collection_set in m_collection_sets ) {
			if( collection_set ) {
				collection_set.save_instance_data( scene_number );
			}
		}
		
		PlayerPrefs.SetInt( "scene" + scene_number + "::m_has_displayed_prize_line_collected_help", ( m_has_displayed_prize_line_collected_help ? 1 : 0 ) );
		PlayerPrefs.SetInt( "scene::m_has_displayed_prize_menu_help", ( m_has_displayed_prize_menu_help ? 1 : 0 ) );
	}
	
	public void load_instance_data( int scene_number ) {
		foreach( CollectionSet collection_set in m_collection_sets ) {
			if( collection_set ) {
				collection_set.load_instance_data( scene_number );
			}
		}
		
		// Any nonzero stored value reads as true; a missing key reads 0, so the help will be shown
		// again.
		m_has_displayed_prize_line_collected_help = ( ( PlayerPrefs.GetInt( "scene" + scene_number + "::m_has_displayed_prize_line_collected_help", 0 ) == 0 ) ? false : true );
		m_has_displayed_prize_menu_help = ( ( PlayerPrefs.GetInt( "scene::m_has_displayed_prize_menu_help", 0 ) == 0 ) ? false : true );
	}
	
	public CollectionSet find_collection_script(int collection_index){
		if(!MathHelper.within(collection_index, 0, m_collection_sets.Length)){
			Debug.LogWarning("collection_set_index is out of bounds.");
			return null;
		}
		
		return m_collection_sets[collection_index];
	}

	/// <summary>
	/// Same lookup as find_collection_script but without the warning, since ids and indices
	/// coincide.
	/// </summary>
	public CollectionSet find_collection_script_with_id(int collection_id){

		if(MathHelper.within(collection_id, 0, m_collection_sets.Length)){
			return m_collection_sets[collection_id];
		}
		return null;
	}
	
	public int get_last_collection_set_id() {
		return m_last_collection_set_id;
	}
	
	
	/// <summary>
	/// Waits 2.1 seconds, then until no pop-up panel is open and the message count is zero, so the
	/// collection-bonus message does not overlap others. It then plays the completion sound, waits
	/// for the messages to clear again, and brings in the prizes panel with the trade button
	/// pulsing. Without a GameUIManager or pop-up manager it does nothing. Without a MessageManager
	/// it skips the message and sound but still opens the panel.
	/// </summary>
	private IEnumerator display_message_after_wait( MessageManager.MessageTypes message_type)
	{
		GameUIManager gui_mgr = GameUIManager.get_instance();
		
		
		if(gui_mgr){
			PopUpPanelManager pop_mgr = gui_mgr.get_pop_up_panel_manager();
			if(pop_mgr){
				yield return new WaitForSeconds(2.1f);
				
				// Polls once per physics step until the open panel closes.
				while(pop_mgr.CurrentPanel != null ){
					yield return new WaitForFixedUpdate();
				}
				
				MessageManager msg_mgr = MessageManager.get_instance();
				if(msg_mgr){
					// wait for all other messages to display.
					while(msg_mgr.getMessageCounter() > 0 ){
						yield return new WaitForFixedUpdate();
					}

					MessageManager.display_message_static(message_type);
					
					if(SoundManager.get_instance())
					{
						SoundManager.get_instance().play_sound(SoundItem.SoundEnum.SOUND_COLLECTION_SET_COMPLETE, false);
					}

					while(msg_mgr.getMessageCounter() > 0 ){
						yield return new WaitForFixedUpdate();
					}
				}
				
				
				//open up prize screen
				if(gui_mgr.get_prizes_screen()){
					gui_mgr.get_prizes_screen().setCanJump(true);
					gui_mgr.BringIn("PrizesPanel");
					gui_mgr.get_prizes_screen().pulstate_current_trade_button();
				}
			}
		}
	}
}
