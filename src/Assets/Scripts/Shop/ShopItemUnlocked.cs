/*
 * A toggle button for a bought item, registered in the ShopItemGroup whose id is its unlock type.
 * A tap switches this item on and the rest of its group off, or switches it off and brings back
 * the group default. Either way, it then asks the matching machine manager to toggle the item's
 * index. The equipped look comes from the toggle state, the icon animations and the equip
 * checkbox. init must be called before taps work, because it sets the input delegate and the
 * group.
 */
using UnityEngine;

public class ShopItemUnlocked : UIStateToggleBtn {

	/// <summary>
	/// UNLOCK_NONE is -1 so that real types start at 0; UNLOCK_SIZE counts the types before it.
	/// </summary>
	public enum UnlockTypes
	{
		UNLOCK_NONE = -1,
		UNLOCK_BACKGROUND = 0,
		UNLOCK_CLAW,
		UNLOCK_JOYSTICK,
		UNLOCK_MACHINE_FRAMES,
		UNLOCK_SECOND_MACHINE,
		UNLOCK_GRABS,
		UNLOCK_MANA,
		UNLOCK_SIZE
	}

	[SerializeField] private int m_shop_item_id;
	[SerializeField] private UnlockTypes m_unlock_type = UnlockTypes.UNLOCK_NONE;
	[SerializeField] private int m_unlock_index; // to be used in effect for certain unlock items. eg Prize Claw
	[SerializeField] private PackedSprite m_equip_checkbox = null;
	[SerializeField] private bool m_default_item_in_set = false;

	private ShopItemGroup m_group;
	/// <summary>
	/// When false, OnEnable hides this button again.
	/// </summary>
	private bool m_can_be_active = true;
	private PackedSprite[] m_icons;
	private bool m_is_active = false;

	public void init(PackedSprite[] icons, DepthManager.DepthValues render_depth)
	{
		SetInputDelegate(turn_on_off_item_delegate);
		foreach(Transform child in gameObject.transform)
		{
			DepthManager.setup_render_queue(child.gameObject, DepthManager.DepthValues.DEPTH_UI3);
		}
		DepthManager.setup_render_queue(gameObject.renderer, render_depth);

		// The unlock type's integer value is used as the group id, so all items of one type share
		// a group.
		m_group = ShopItemGroup.add_to_group(this, (int)m_unlock_type);
		// State 1 is the off look; set_icons_active uses 0 for on.
		SetToggleState(1);
		m_icons = icons;
		if(m_default_item_in_set)
		{
			m_group.set_default(this);
		}
	}
	public void set_active(bool active)
	{
		m_can_be_active = active;
	}
	public int get_unlocked_item_index()
	{
		return m_unlock_index;
	}
	public int get_unlocked_item_identifier()
	{
		return m_shop_item_id;
	}

	public UnlockTypes get_unlock_item_type()
	{
		//should never return NONE
		return m_unlock_type;
	}
	
	public bool is_default()
	{
		return m_default_item_in_set;
	}

	void turn_on_off_item_delegate(ref POINTER_INFO ptr)
	{
		if(ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
			turn_on_off_item();
	}
	
	public void turn_on_off_item()
	{
		// An inactive item takes over its group. An active item other than the default gives way
		// to the default, and a tap on the active default leaves the icons as they are.
		if(!m_is_active){
			m_group.deactivate_all_but(this);
			set_icons_active(true);
		}
		else if(!is_default())
		{
			m_group.activate_default();
			set_icons_active(false);
		}
		// The manager call runs on every tap, whichever branch above was taken. For backgrounds,
		// set_frame switches the frame off when it is already showing.
		switch(m_unlock_type)
		{
		case UnlockTypes.UNLOCK_BACKGROUND:
			PuzzleFrameManager pfm = PuzzleFrameManager.get_instance();
			if(pfm != null)
			{
				pfm.set_frame(m_unlock_index);
			}
			break;
		case UnlockTypes.UNLOCK_CLAW:
			PrizeClawManager pcm = PrizeClawManager.get_instance();
			if(pcm != null)
			{
				pcm.toggle_claw(m_unlock_index);
			}
			break;
		case UnlockTypes.UNLOCK_JOYSTICK:
			JoystickManager jsm = JoystickManager.get_instance();
			if( jsm != null)
			{
				jsm.toggle_joystick(m_unlock_index);
			}
			break;
		case UnlockTypes.UNLOCK_MACHINE_FRAMES:
			MachineFrameManager mfm = MachineFrameManager.get_instance();
			if(mfm != null)
			{
				mfm.toggle_machine_frame(m_unlock_index);
			}
			break;
		}
	}
	/// <summary>
	/// Returns true when the matching manager currently shows this item's index. It returns false
	/// for other types or when no manager exists.
	/// </summary>
	private bool is_on()
	{
		switch(m_unlock_type)
		{
		case UnlockTypes.UNLOCK_BACKGROUND:
			PuzzleFrameManager pfm = PuzzleFrameManager.get_instance();
			if(pfm != null)
			{
				return m_unlock_index == pfm.get_current_puzzle_frame_idx();
			}
			break;
		case UnlockTypes.UNLOCK_CLAW:
			PrizeClawManager pcm = PrizeClawManager.get_instance();
			if(pcm != null)
			{
				return m_unlock_index == pcm.get_current_claw_idx();
			}
			break;
		case UnlockTypes.UNLOCK_JOYSTICK:
			JoystickManager jm = JoystickManager.get_instance();
			if(jm != null)
			{
				return m_unlock_index == jm.get_current_joystick_idx();
			}
			break;
		case UnlockTypes.UNLOCK_MACHINE_FRAMES:
			MachineFrameManager mfm = MachineFrameManager.get_instance();
			if(mfm != null)
			{
				return m_unlock_index == mfm.get_current_machine_frame_idx();
			}
			break;
		}
		return false;
	}

	public void set_icons_active(bool active)
	{
		// Forces the object on, so that hidden group members still update their state.
		gameObject.active = true;
		m_is_active = active;

		if(active)
		{
			SetToggleState(0);
			if(m_icons != null)
			{
				for(int i = 0; i < m_icons.Length; i++)
				{
					if(m_icons[i] && m_icons[i].animations.Length >= 2)
					{
						m_icons[i].PlayAnim(1);
					}
				}
			}
			if(m_equip_checkbox)
			{
				// The checkbox stays visible in both states: its animation plays when equipped and
				// stops otherwise.
				m_equip_checkbox.gameObject.active = true;
				m_equip_checkbox.PlayAnim(1);
			}
		}
		else
		{
			SetToggleState(1);
			if(m_icons != null)
			{
				for(int i = 0; i < m_icons.Length; i++)
				{
					if(m_icons[i] && m_icons[i].animations.Length >= 2)
					{
						m_icons[i].PlayAnim(0);
					}
				}
			}
			if(m_equip_checkbox)
			{
				m_equip_checkbox.gameObject.active = true;
				m_equip_checkbox.StopAnim();
			}
		}
	}
	protected override void OnEnable()
	{
		// Buttons marked inactive by ShopItem.set_unlock_state hide themselves rather than running
		// the base enable.
		if(!m_can_be_active)
		{
			gameObject.SetActiveRecursively(false);
		}
		else
		{
			base.OnEnable();
		}
	}
	
	/// <summary>
	/// Marks the item as equipped only if its manager already shows it.
	/// </summary>
	public void check_checkbox()
	{
		if(is_on())
		{
			set_icons_active(true);
		}
	}

	public override void OnDestroy()
	{
		base.OnDestroy();
		// Destroying any button clears every group, and init builds them again.
		ShopItemGroup.empty_static_variables();
	}
}
