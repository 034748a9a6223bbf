/*
 * Tags a component with one help tip kind and caches the UIPanel on the same object so callers can
 * fetch both.
 */
using UnityEngine;

public class HelpTipItem: MonoBehaviour
{
	public enum HelpItemTypes
	{
		NOT_MOVED = 0,
		NOT_GRABBED,
		NOT_SPEND_FIRST_PRIZELINE,
		NOT_OPEN_MENU,
		NOT_USE_POWERS,
		UNLOCKED_TOSS_A_PRIZE,
		SPEND_FIRST_PRIZE_LINE_TIP,
		NAVIGATE_PRIZE_SCREEN,
		HOW_TO_GET_TO_PRIZE_SCREEN,
    	UNLOCKED_STRONG_ARM,
		UNLOCKED_MAGNET_CLAW,
		CLOSE_TO_BASKET,
    	HELP_SCREEN,
		UNLOCKED_PHASE_OUT,
    	UNLOCKED_TRACTOR_BEAM,
		UNLOCKED_BLACK_HOLE,
		NO_INTERNET_CONNECTION,
		/// <summary>
		/// Equals the count of kinds above, since values run from 0 without gaps.
		/// </summary>
		HELP_SIZE
	};
	
    [SerializeField] private HelpItemTypes m_type;
	private UIPanel m_panel_ref;

	public void init()
	{
		// get_panel returns null until this runs.
		m_panel_ref = GetComponent<UIPanel>();
	}

	public HelpItemTypes get_help_item_type()
	{
		return m_type;
	}
	
	public UIPanel get_panel()
	{
		return m_panel_ref;
	}
}
