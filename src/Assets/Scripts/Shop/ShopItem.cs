/*
 * Drives one shop entry: it fills the cost, description and lock text, checks player level and
 * trade-in level when the shop opens, and pulses a locked icon while the item is locked. Items
 * marked unlocks_once hand over to a ShopItemUnlocked button after they are bought;
 * set_unlock_state hides the purchase object and shows that button. init must run before the shop
 * is used, because it finds the UIButton and sets up the render depth. Purchases can run a method
 * by name on a configured script.
 */
using UnityEngine;
using System.Collections;

public class ShopItem: MonoBehaviour
{
	[SerializeField] private string m_product_name = "default item name";
	[SerializeField] private string[] m_item_description = 
		new string[]{"Description of the item", "each line is represented by", "a new element in the array"};
	[SerializeField] private int m_level_item_unlocks = 0;
	[SerializeField] private ForceDeactivate m_level_locked_icon = null;
	[SerializeField] private bool m_storekit_button = false;
	[SerializeField] private string m_product_id_string = null;
	public enum IAP_purchase_type
	{
		IAP_NONE,
		IAP_COINS,
		IAP_GRABS,
		IAP_REMOVE_ADS,
		IAP_SECOND_MACHINE
	}
	[SerializeField] private IAP_purchase_type m_iap_purchase_type = IAP_purchase_type.IAP_NONE;
	[SerializeField] private bool m_unlocks_once = false;
	[SerializeField] private ShopItemUnlocked m_unlocked_button = null;
	[SerializeField] private DepthManager.DepthValues m_render_depth_value = DepthManager.DepthValues.DEPTH_UI2;
	[SerializeField] private PackedSprite[] m_icons = null;
	[SerializeField] private int m_number_of_consumables_gained = 0;
	[SerializeField] private string m_method_to_invoke = null;
	[SerializeField] private float m_currency_cost = 0;

	[SerializeField] private TextMesh m_cost_text_mesh = null;
	[SerializeField] private TextMesh m_description_text_mesh = null;
	private TextMesh m_level_locked_text_mesh = null;

	[SerializeField] private MonoBehaviour m_script_with_method_to_invoke = null;

	private UIButton m_shop_button = null;
	private bool m_unlocked_state = false;
	private bool m_level_locked = false;
	private bool m_trade_in_level_locked = false;
	private bool m_locked_icon_fade_coroutine_running = false;

	[SerializeField] private CollectionSet m_collection_set_to_check_trade_in_level_of = null;
	[SerializeField] private int m_trade_in_level_item_unlocks = 0;

	[SerializeField] private bool m_has_shared_time_limit = false;
	
	/// <summary>
	/// Length of one fade direction in seconds: 1/0.4 gives 2.5 s.
	/// </summary>
	const float c_locked_icon_fade_half_pulse_time = 1f/0.4f;

	/// <summary>
	/// Entry point for the shop. The unlocked flag from the caller is forced to true for default
	/// items before set_unlock_state applies it.
	/// </summary>
	public void init(bool unlocked, LevelManager level_manager)
	{
		m_shop_button = gameObject.GetComponent<UIButton>();
		if(!m_shop_button){
			Debug.LogError("ShopItem " + m_product_id_string + ": No UIButton Script on object.");
		}

		if(m_cost_text_mesh)
		{
			m_cost_text_mesh.text = "" + m_currency_cost;
		}

		if(m_description_text_mesh)
		{
			m_description_text_mesh.text = "" + get_description_consolidated();
		}

		if(m_level_locked_icon)
		{
			m_level_locked_text_mesh = m_level_locked_icon.gameObject.GetComponentInChildren<TextMesh>();
			if(m_level_locked_text_mesh)
			{
				// The level number is shown only for level-gated items; items gated by trade-in
				// level get empty text.
				if(m_level_item_unlocks > 0)
					m_level_locked_text_mesh.text = "" + m_level_item_unlocks;
				else if(m_trade_in_level_item_unlocks > 0)
					m_level_locked_text_mesh.text = "" + "";
			}
		}


		DepthManager.setup_render_queue(gameObject, m_render_depth_value);
		

		if(m_unlocks_once && m_unlocked_button)
		{
			// Tells the level manager which unlock type this item's level grants, before the
			// unlock state is applied.
			if(level_manager)
				level_manager.register_level_item_unlocks(m_level_item_unlocks, m_unlocked_button.get_unlock_item_type());
			if(m_unlocked_button.is_default()) unlocked = true;
			
			// Ticks the unlocked button only if that item is currently equipped in its manager, as
			// checked in check_checkbox.
			if(unlocked)
				m_unlocked_button.check_checkbox();
		}
			
		set_unlock_state(unlocked);
	}
	public void set_unlock_state(bool unlocked)
	{
		m_unlocked_state = unlocked;
		// Only one-time unlock items swap objects: the purchase object is shown only while locked,
		// and the unlocked button only once unlocked.
		if(m_unlocks_once && m_unlocked_button){
			gameObject.SetActiveRecursively(!unlocked);
			m_unlocked_button.set_active(unlocked);
			m_unlocked_button.gameObject.SetActiveRecursively(unlocked);
			if(unlocked)
				m_unlocked_button.init(m_icons, m_render_depth_value);
		}
	}

	/// <summary>
	/// Returns true when the player's level is still below the required level, as computed in
	/// shop_open_set_up.
	/// </summary>
	public bool is_item_level_unlocked()
	{
		return m_level_locked;
	}

	/// <summary>
	/// Returns true while the collection's trade-in level is still too low.
	/// </summary>
	public bool is_item_trade_unlocked()
	{
		return m_trade_in_level_locked;
	}

	public void shop_open_set_up(int player_level)
	{
		m_level_locked = player_level < m_level_item_unlocks;

		if(m_collection_set_to_check_trade_in_level_of)
		{
			// The current trade-in level is counted from zero, so 1 is added. Example: current 2
			// and required 4 gives 3 < 4, so the item stays locked.
			m_trade_in_level_locked = m_collection_set_to_check_trade_in_level_of.current_trade_in_level() + 1 < m_trade_in_level_item_unlocks;
		}
		// Lets the lock icon show when either gate holds, and keeps it disabled otherwise.
		// OnEnable reads this flag before starting the fade.
		if(m_level_locked || m_trade_in_level_locked)
		{
			if(m_level_locked_icon)
				m_level_locked_icon.stay_disabled = false;
		}
		else
		{
			if(m_level_locked_icon)
				m_level_locked_icon.stay_disabled = true;
		}
	}

	IEnumerator locked_icon_fade_coroutine()
	{
		// Stops a second pulse from starting while one is already running.
		if(m_locked_icon_fade_coroutine_running)
			yield break;


		m_locked_icon_fade_coroutine_running = true;

		// With a fixed step of 0.02 s, t grows by 0.02 × 0.4 = 0.008 per step. That is 125 steps,
		// or 2.5 s, for each fade.
		float inverse_multiplier = 1.0f/c_locked_icon_fade_half_pulse_time;
		float start = 1.0f;
		float end = 0.2f;
		while(m_locked_icon_fade_coroutine_running)
		{

			for(float t = 0.0f; t < 1.0f; t += Time.fixedDeltaTime * inverse_multiplier)
			{
				float alpha = Mathf.Lerp(start, end, t);
				// Keeps the icon's RGB and changes only its alpha; the level text fades in black
				// with the same alpha.
				Color temp_color = m_level_locked_icon.renderer.material.color;
				Color new_color = new Color(temp_color.r, temp_color.g, temp_color.b, alpha);
				m_level_locked_icon.renderer.material.color = new_color;

				new_color = new Color(0, 0, 0, alpha);
				if(m_level_locked_text_mesh)
					m_level_locked_text_mesh.renderer.material.color = new_color;
				yield return new WaitForFixedUpdate();
			}
			// Swapping the ends makes the alpha go back and forth between 1 and 0.2 until
			// OnDisable clears the flag.
			float temp = start;
			start = end;
			end = temp;
		}
	}

	public int get_level_item_unlocks()
	{
		return m_level_item_unlocks;
	}

	public UIButton get_shop_button()
	{
		return m_shop_button;
	}
	public string get_product_id()
	{
		return m_product_id_string;
	}
	public bool get_unlock_state()
	{
		return m_unlocked_state;
	}
	public int get_number_of_consumables_gained()
	{
		return m_number_of_consumables_gained;
	}
	public bool uses_storekit()
	{
		return m_storekit_button;
	}
	public int get_currency_cost()
	{
		// The float cost is truncated, so 2.9 becomes 2.
		return (int)m_currency_cost;
	}
	public string get_product_name()
	{
		return m_product_name;
	}
	public IAP_purchase_type get_IAP_purchase_type()
	{
		return m_iap_purchase_type;
	}
	public int get_unlocked_index()
	{
		if(m_unlocked_button)
			return m_unlocked_button.get_unlocked_item_index();
		return -1;
	}

	public bool has_shared_time_limit()
	{
		return m_has_shared_time_limit;
	}

	public int get_unlocked_identifier()
	{
		if(m_unlocked_button)
			return m_unlocked_button.get_unlocked_item_identifier();
		return -1;
	}
	public bool does_unlock_once()
	{
		return m_unlocks_once;
	}
	public ShopItemUnlocked.UnlockTypes get_unlock_type()
	{
		// Items without an unlocked button fall back to matching "grabs" or "mana" in the name of
		// the method they invoke.
		if(m_unlocked_button)
			return m_unlocked_button.get_unlock_item_type();
		if(m_method_to_invoke.Contains("grabs"))
			return ShopItemUnlocked.UnlockTypes.UNLOCK_GRABS;
		if(m_method_to_invoke.Contains("mana"))
			return ShopItemUnlocked.UnlockTypes.UNLOCK_MANA;
		return ShopItemUnlocked.UnlockTypes.UNLOCK_NONE;
	}
	public string[] get_description()
	{
		return m_item_description;
	}
	/// <summary>
	/// Joins the lines with newlines, for example {"a","b"} becomes "a\nb". An empty array gives
	/// null.
	/// </summary>
	public string get_description_consolidated()
	{
		if(m_item_description.Length > 0)
		{
			string temp = m_item_description[0];
			for(int i = 1; i < m_item_description.Length; i++)
			{
				temp += "\n" + m_item_description[i];
			}
			return temp;
		}
		return null;
	}

	public void invoke_method()
	{
		if(m_script_with_method_to_invoke != null && m_method_to_invoke != string.Empty)
		{
			// Runs the method by name through Unity's Invoke with zero delay.
			m_script_with_method_to_invoke.Invoke(m_method_to_invoke, 0);
		}
	}

	public void turn_on()
	{
		if(m_unlocked_button)
			m_unlocked_button.turn_on_off_item();
	}
	
	public void OnEnable()
	{

		// Unlocked items switch off their purchase object again whenever it is re-enabled.
		if(m_unlocked_state)
		{
			gameObject.SetActiveRecursively(false);
		}
		else
		{
			// The pulse runs only while shop_open_set_up has left the lock icon enabled.
			if(m_level_locked_icon && !m_level_locked_icon.stay_disabled)
				StartCoroutine(locked_icon_fade_coroutine());
		}
	}
	
	public void OnDisable()
	{
		// Clearing the flag ends the pulse loop and lets a later OnEnable start a new one.
		m_locked_icon_fade_coroutine_running = false;
	}
	
	public void SetActive(bool active)
	{
		if(m_icons != null)
		{
			for(int i = 0; i < m_icons.Length; i++)
			{
				// Animation 1 marks active and 0 inactive; icons with fewer than two animations
				// are skipped.
				if(m_icons[i] && m_icons[i].animations.Length >= 2)
				{
					if(active)
					{
						m_icons[i].PlayAnim(1);
					}
					else
					{
						m_icons[i].PlayAnim(0);
					}
				}
			}
		}
	}

	/// <summary>
	/// The first icon counts as the main one. This returns null when there are no icons or the
	/// first slot is empty.
	/// </summary>
	public GameObject get_main_icon()
	{
		if(m_icons != null && m_icons.Length > 0 && m_icons[0] != null)
		{
			return m_icons[0].gameObject;
		}

		return null;
	}
}
