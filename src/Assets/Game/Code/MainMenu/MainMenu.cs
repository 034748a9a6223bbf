/*
 * Runs the title screen. On start it locks or unlocks the second machine from a saved flag. On a
 * fresh visit it also updates the login streak, passes it to the daily bonus and welcome screen,
 * and fills the level labels and prize bars from PlayerPrefs. It then pulses both machine buttons
 * and creates any service manager objects that are not already present. Button handlers lead to
 * scene loads, purchases and the quit dialog: a scene load always goes through set_scene_to_load,
 * then load_loading_screen, and m_scene_two_unlocked gates the second machine.
 */
using UnityEngine;
using System.Collections;

using Debug = UnityEngine.Debug;

public class MainMenu:MonoBehaviour
{
	/// <summary>
	/// Scene loaded first for either machine; the chosen machine's scene name is saved to
	/// PlayerPrefs before it loads.
	/// </summary>
	[SerializeField] private string m_loading_scene;
	[SerializeField] private string m_scene_one;
	[SerializeField] private string m_scene_two;
	
	
	[SerializeField] private UIProgressBar m_progress_bar_one;
	[SerializeField] private UnityEngine.TextMesh m_level_text_mesh_one;
	
	/// <summary>
	/// Denominator for the first bar's fraction and label; a value of 0 skips that bar rather than
	/// dividing by zero.
	/// </summary>
	[SerializeField] int m_total_prizes_for_scene_one = 19;
	
	[SerializeField] private UIProgressBar m_progress_bar_two;
	[SerializeField] private UnityEngine.TextMesh m_level_text_mesh_two;
	
	[SerializeField] int m_total_prizes_for_scene_two = 18;
	
	/// <summary>
	/// Starts true and becomes false only in Start, when the second button exists and the saved
	/// unlock flag is 0; load_scene_two reads it.
	/// </summary>
	bool m_scene_two_unlocked = true;

	[SerializeField] private GameObject m_machine_one_button;
	
	[SerializeField] private UIButton m_machine_two_button;
	[SerializeField] private UIPanelManager m_panel_manager;
	[SerializeField] private UnityEngine.TextMesh m_buy_coin_amount_text_mesh;
	[SerializeField] private UnityEngine.TextMesh m_spend_coin_amount_text_mesh;
	
	[SerializeField] private WelcomeScreen m_welcome_screen;
	[SerializeField] private DailyBonusManager m_daily_bonus_manager;
	
	[SerializeField] private GameObject m_admob_prefab;
	[SerializeField] private GameObject m_tapjoy_prefab;
	[SerializeField] private GameObject m_flurry_prefab;
	[SerializeField] private GameObject m_iab_prefab;
	[SerializeField] private string m_space_machine_app_id;
	/// <summary>
	/// Assigned in Start only when ads are not disabled, so set_scene_to_load checks it before
	/// sending a message.
	/// </summary>
	private GameObject m_admob;
	
	const int m_number_of_scenes = 2;	
	const int m_buffer_hours = 12;
	
	/// <summary>
	/// Seconds for each half of a button pulse, whether growing or shrinking.
	/// </summary>
	float m_time_to_pulse = 2.0f;
	
	public void Start()
	{
		Screen.autorotateToPortrait = false;
		Screen.autorotateToPortraitUpsideDown = false;
		Screen.autorotateToLandscapeRight = false;
		Screen.autorotateToLandscapeLeft = false;
		// 0 means locked: the child sprite and its children are shown and the button's own
		// renderer is hidden, the reverse of unlock_machine.
		int machine_two_unlocked = PlayerPrefs.GetInt("machine_two_unlocked", 0);
		if(m_machine_two_button && machine_two_unlocked == 0)
		{
			PackedSprite sprite = m_machine_two_button.gameObject.GetComponentInChildren<PackedSprite>();
			if(sprite)
			{
				sprite.renderer.enabled = true;
				foreach(Transform child in sprite.transform)
				{
					child.renderer.enabled = true;			
				}
			}
			m_machine_two_button.renderer.enabled = false;
			m_scene_two_unlocked = false;
		}
		
		// Any value but 0 skips the streak update and the welcome flow; the key is cleared right
		// after, so only a value saved before this Start counts.
		int came_from_machine = PlayerPrefs.GetInt("Main::coming_from_machine", 0);
		if(came_from_machine == 0)
		{
			int days_logon = 0;
			// Runs before the bonus manager's init, which receives the streak count written to
			// days_logon.
			bool show_logout_popup = process_logon_update(out days_logon);
			if(m_daily_bonus_manager)
			{
				m_daily_bonus_manager.init(days_logon);
				m_daily_bonus_manager.give_daily_bonus(machine_two_unlocked != 0);
			}
			if(m_welcome_screen)
			{
				m_welcome_screen.init(!(machine_two_unlocked==0));
			}
			if(m_panel_manager)
			{
				m_panel_manager.BringIn("Welcome Screen");	
			}
		}
		PlayerPrefs.SetInt("Main::coming_from_machine", 0);
		set_up_progress_bars();
		
		if(m_machine_one_button)
		{
			StartCoroutine(pulse_play_button(m_machine_one_button));
		}
		if(m_machine_two_button)
		{
			StartCoroutine(pulse_play_button(m_machine_two_button.gameObject));
		}
		
		int ads_disabled = PlayerPrefs.GetInt("ADS_DISABLED_PURCHASED", 0);
		if(ads_disabled == 0)
		{
			//create admob banner
			m_admob = GameObject.Find("AdMobAndroidManager");
			// Reuses an existing manager with that name instead of creating a second one.
			if(!m_admob)
			{
				m_admob = Instantiate(m_admob_prefab) as GameObject;
			}
			
			// Sends the create_banner message half a second later; m_admob is already assigned by
			// then because this is only scheduled in the branch that sets it.
			Invoke ("create_banner_sendmessage", 0.5f);
		}
		
		//create tapjoy manager
		GameObject tapjoy_manager = GameObject.Find("TapjoyAndroidManager");
		if(!tapjoy_manager)
		{
			tapjoy_manager = Instantiate(m_tapjoy_prefab) as GameObject;
		}
		
		//create flurry_portrait manager
		GameObject flurry_manager = GameObject.Find("Flurry(Clone)");
		// The searched name carries the suffix Unity gives instantiated copies, so this finds a
		// copy made by an earlier Instantiate of a prefab with that base name.
		if(!flurry_manager)
		{
			flurry_manager = Instantiate(m_flurry_prefab) as GameObject;
		}
		
		//create IAB manager
		GameObject iab_manager = GameObject.Find("IABAndroidManager");
		if(!iab_manager)
		{
			iab_manager = Instantiate(m_iab_prefab) as GameObject;
		}
	}
	
	public void create_banner_sendmessage()
	{
		m_admob.SendMessage("create_banner");
	}
	
	public void set_up_progress_bars()
	{
		if(m_level_text_mesh_one)
		{
			// When nothing has been saved, the first machine's level defaults to 1 and the
			// second's to 0.
			int current_level = PlayerPrefs.GetInt("scene0::m_current_level",1);
			m_level_text_mesh_one.text = string.Empty + current_level;
		}
		if(m_level_text_mesh_two)
		{
			int current_level = PlayerPrefs.GetInt("scene1::m_current_level",0);
			m_level_text_mesh_two.text = string.Empty + current_level;
		}
		if(m_progress_bar_one && m_total_prizes_for_scene_one != 0)
		{
			int collected_pieces_one = PlayerPrefs.GetInt("scene_0::puzzle_pieces_collected", 0);
			// The count is cast before dividing to avoid integer division: 10 pieces of 19 gives
			// about 0.526, and the label reads 10/19.
			m_progress_bar_one.Value = (float)collected_pieces_one/m_total_prizes_for_scene_one;
			
			TextMesh tmesh_one = m_progress_bar_one.GetComponentInChildren<TextMesh>();
			if(tmesh_one)
			{
				tmesh_one.text = collected_pieces_one+"/" + m_total_prizes_for_scene_one;
			}
		}
		
		if(m_progress_bar_two && m_total_prizes_for_scene_two != 0)
		{
			int collected_pieces_two = PlayerPrefs.GetInt("scene_1::puzzle_pieces_collected", 0);
			m_progress_bar_two.Value = (float)collected_pieces_two/m_total_prizes_for_scene_two;
			
			TextMesh tmesh_two = m_progress_bar_two.GetComponentInChildren<TextMesh>();
			if(tmesh_two)
			{
				tmesh_two.text = collected_pieces_two+"/" + m_total_prizes_for_scene_two;
			}
		}
	}
	
	public void load_scene_one()
	{
		set_scene_to_load(m_scene_one);
		load_loading_screen();
	}
	
	public void load_scene_two()
	{
		// While locked, the locked message panel is shown instead of loading.
		if(m_scene_two_unlocked)
		{
			set_scene_to_load(m_scene_two);
			load_loading_screen();
		}
		else
		{
			if(m_panel_manager)
			{
				m_panel_manager.BringIn("LockedMessage");
			}
		}
	}
	
    public void buy_coins()
	{
	}	
	
	public void try_purchase_second_machine()
	{
		IABAndroid.purchaseProduct(m_space_machine_app_id);
	}
	
	/// <summary>
	/// Only the product id equal to m_space_machine_app_id unlocks; any other id is ignored.
	/// </summary>
	public void purchase_complete(string item_id)
	{
		if(item_id.Equals(m_space_machine_app_id))
		{
			unlock_machine();	
		}
	}
	
	public void purchase_failed()
	{
		if(m_panel_manager)
		{
			m_panel_manager.Dismiss();
		}
	}
	
	public void unlock_machine()
	{
		// The unlock is saved first, so it persists even without a button; the renderers and flag
		// only change when the button exists.
		PlayerPrefs.SetInt("machine_two_unlocked", 1);
		if(m_machine_two_button)
		{
			PackedSprite sprite = m_machine_two_button.gameObject.GetComponentInChildren<PackedSprite>();
			if(sprite)
			{
				sprite.renderer.enabled = false;
				foreach(Transform child in sprite.transform)
				{
					child.renderer.enabled = false;			
				}
			}
			m_machine_two_button.renderer.enabled = true;
			m_scene_two_unlocked = true;
		}
		if(m_panel_manager)
		{
			m_panel_manager.Dismiss();
		}
	}

	/// <summary>
	/// Hides the banner, then stores the target scene name; both load methods call this before
	/// load_loading_screen, so the key is written before the loading scene starts.
	/// </summary>
	private void set_scene_to_load(string scene)
	{
		if(m_admob)
		{
			m_admob.SendMessage("hide_banner", true);
		}
		PlayerPrefs.SetString("LoadingScreen::SceneToLoad", scene);
	}
	
	private void load_loading_screen()
	{
		Application.LoadLevelAsync(m_loading_scene);
	}
	
	/// <summary>
	/// Compares the saved tomorrow-midnight against the helper's time difference and returns true
	/// only when the streak advances. Two zero halves mean first play: the coming midnight is
	/// stored and the streak is set to 0. A difference from 0 to 129600 seconds (36 hours) adds
	/// one, e.g. 3 becomes 4, and stores the new midnight. Anything above 36 hours resets the
	/// streak to 0. A negative difference changes nothing. days_in_a_row stays 0 except when the
	/// streak advances.
	/// </summary>
	public bool process_logon_update(out int days_in_a_row)
	{
		TimeHelper.TimeStruct saved_midnight = new TimeHelper.TimeStruct();
		TimeHelper.TimeStruct current_midnight = TimeHelper.get_midnight_tomorrow();
		
		days_in_a_row = 0;
		saved_midnight.top_half = PlayerPrefs.GetInt("midnight_top", 0);
		saved_midnight.bottom_half = PlayerPrefs.GetInt("midnight_bot", 0);
		
		//play for the first time
		if(saved_midnight.bottom_half == 0 && saved_midnight.top_half == 0)
		{
			PlayerPrefs.SetInt("midnight_top", current_midnight.top_half);
			PlayerPrefs.SetInt("midnight_bot", current_midnight.bottom_half);	
			PlayerPrefs.SetInt("days_in_a_row", 0);
			return false;
		}
		//calculate the time difference in seconds
		int time_difference = TimeHelper.get_time_difference_in_seconds(saved_midnight);
		
		//player is within 36 hours of midnight - count as starting a day
		if(time_difference >= 0 && time_difference <= MathHelper.hours_to_seconds(36.0f))
		{
			days_in_a_row = PlayerPrefs.GetInt("days_in_a_row", 0) + 1;
			PlayerPrefs.SetInt("midnight_top", current_midnight.top_half);
			PlayerPrefs.SetInt("midnight_bot", current_midnight.bottom_half);	
			PlayerPrefs.SetInt("days_in_a_row", days_in_a_row);
			return true;
		}
		//if the player has been gone for longer than 12 hours, reset, dont show the popup
		else if(time_difference > MathHelper.hours_to_seconds(12.0f))
		{
			PlayerPrefs.SetInt("midnight_top", current_midnight.top_half);
			PlayerPrefs.SetInt("midnight_bot", current_midnight.bottom_half);	
			PlayerPrefs.SetInt("days_in_a_row", 0);
		}
		
		return false;
	}
	
	private IEnumerator pulse_play_button(GameObject button)
	{
		// With m_time_to_pulse at 2, each fixed step adds half of fixedDeltaTime to t, so each
		// half of the pulse lasts about two seconds: 100 steps at a 0.02 step.
		float inverse_multiplier = 1.0f/m_time_to_pulse;
		Vector3 start_scale = button.transform.localScale;
		// The peak is 25 percent larger than the scale read when the coroutine starts.
		Vector3 end_scale = start_scale * 1.25f;	

		// Keeps cycling for as long as this menu's object exists.
		while(gameObject)
		{
			for(float t = 0.0f; t < 1.0f;)
			{
				button.transform.localScale = Vector3.Lerp(start_scale, end_scale, t);
				yield return new WaitForFixedUpdate();
				t += Time.fixedDeltaTime * inverse_multiplier;	
			}
			
			for(float t = 0.0f; t < 1.0f;)
			{
				button.transform.localScale = Vector3.Lerp(end_scale, start_scale, t);
				yield return new WaitForFixedUpdate();
				t += Time.fixedDeltaTime * inverse_multiplier;	
			}
		}
	}
	
	public void quit_game()
	{
		Application.Quit();
	}
	
	public void ask_to_quit()
	{
		if(m_panel_manager)
		{
			// Toggles the quit dialog: if it is the current panel, matched by its ToString text,
			// it is dismissed; otherwise it is brought in.
			if(m_panel_manager.CurrentPanel && m_panel_manager.CurrentPanel.ToString().Contains("QuitGameMessage"))
			{
				m_panel_manager.Dismiss();
			}
			else
			{
				m_panel_manager.BringIn("QuitGameMessage");
			}
		}
	}
}
