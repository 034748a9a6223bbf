/*
 * Keeps one HelpTipItem per HelpItemTypes value and shows it through a PopUpPanelManager. init
 * must run first. It turns the hierarchy on so GetComponentsInChildren can find the children,
 * fills an array indexed by type, then turns everything off again. Showing a tip attaches a
 * one-shot tap handler to its dismiss button; the handler hides the tip and removes itself.
 */
using UnityEngine;

public class HelpTipManager: MonoBehaviour
{
    private HelpTipItem[] m_help_items = null;
    
    public void init()
    {
        gameObject.SetActiveRecursively(true);

        // setup the dictionary of help tips
		HelpTipItem[] items = gameObject.GetComponentsInChildren<HelpTipItem>();

		// HELP_SIZE is the number of types and is never stored; if two items share a type, the
		// last one found wins.
		m_help_items = new HelpTipItem[(int)HelpTipItem.HelpItemTypes.HELP_SIZE];
		
		foreach(HelpTipItem item in items)
		{
			if(item.get_help_item_type() != HelpTipItem.HelpItemTypes.HELP_SIZE)
			{
				m_help_items[(int)item.get_help_item_type()] = item;
				item.init();
			}
		}
		
		gameObject.SetActiveRecursively(false);
	}
	
	public void bring_in_help_tip( HelpTipItem.HelpItemTypes help_item_type, PopUpPanelManager pop_up_panel_manager )
	{
		if(m_help_items != null &&
			m_help_items[(int)help_item_type] )
		{
			pop_up_panel_manager.BringIn(m_help_items[(int)help_item_type].get_panel());
			
			GameObject parent_object = m_help_items[(int)help_item_type].gameObject;
			UIBtnChangePanel dismiss_button = m_help_items[(int)help_item_type].gameObject.GetComponentInChildren<UIBtnChangePanel>();
			if(parent_object && dismiss_button)
			{
				// Declared before it is assigned so the lambda can remove itself.
				EZInputDelegate dismissal_handler = null;
				dismissal_handler = delegate(ref POINTER_INFO p_info) {
					if(p_info.evt == POINTER_INFO.INPUT_EVENT.TAP)
					{
						parent_object.SetActiveRecursively(false);
						dismiss_button.RemoveInputDelegate(dismissal_handler);
					}
				};
				
				// A new handler is added on every call, and each one removes only itself.
				dismiss_button.AddInputDelegate(dismissal_handler);
			} 
		}
		else
		{
			Debug.LogWarning("Invalid HelpTip " + m_help_items + " " + help_item_type);
		}
	}
    
}
