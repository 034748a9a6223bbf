/*
 * Shows a help text box beside the button it sits on for a limited time. init must run first: it
 * finds the UIButton and the text box's TextMesh and ForceDeactivate, hides the box, and allows
 * showHelp only when all of them are present. showHelp fills in the text, places the box at this
 * object's position plus m_offset, shows it and restarts the waitToDie timer, which hides it after
 * m_time_to_live seconds. hideHelp hides the box early, but only while that timer has marked it as
 * showing.
 */
using UnityEngine;
using System.Collections;

public class ShopHelp : MonoBehaviour {
	[SerializeField] private GameObject m_text_box = null;
	[SerializeField] private string m_help_text = string.Empty;
	[SerializeField] private float m_time_to_live = 2f;
	[SerializeField] private Vector3 m_offset = new Vector3(0, .075f, 0);
	private UIButton m_associatedButton;
	private TextMesh m_textMesh;
	private ForceDeactivate m_forceDeactivate;
	private bool m_canShow = false;
	private bool m_showing = false;

	public void init()
	{
		m_associatedButton = gameObject.GetComponent<UIButton>();
		if(m_associatedButton == null || m_text_box == null)
		{
			Debug.Log("Incomplete declaration of ShopHelp");
			return;
		}
		m_textMesh = m_text_box.GetComponent<TextMesh>();
		m_forceDeactivate = m_text_box.GetComponent<ForceDeactivate>();
		if(m_textMesh == null || m_forceDeactivate == null)
		{
			Debug.Log("Incomplete declaration of Help Textbox");
			return;
		}
		m_forceDeactivate.stay_disabled = true;
		m_forceDeactivate.gameObject.active = false;
		m_canShow = true;
	}
	
	public void showHelp()
	{
		if(m_canShow)
		{
			//Set Text
			m_textMesh.text = m_help_text;
			//Set Position
			m_text_box.transform.localPosition = gameObject.transform.localPosition;
			m_text_box.transform.position = gameObject.transform.position;
			m_text_box.transform.localPosition += m_offset;
			//Set Visible
			m_forceDeactivate.stay_disabled = false;
			m_forceDeactivate.gameObject.active = true;
			// Stopping the running timer first means a repeated call restarts the countdown, so an
			// older timer cannot hide the box early.
			StopAllCoroutines();
			StartCoroutine(waitToDie());
		}
	}

	public void hideHelp()
	{
		if(m_showing)
		{
			StopAllCoroutines();
			m_showing = false;
			m_forceDeactivate.stay_disabled = true;
			m_forceDeactivate.gameObject.active = false;
		}
	}

	private IEnumerator waitToDie()
	{
		m_showing = true;
		yield return new WaitForSeconds(m_time_to_live);
		m_showing = false;
		m_forceDeactivate.stay_disabled = true;
		m_forceDeactivate.gameObject.active = false;
	}

	public UIButton get_shop_help_button()
	{
		return m_associatedButton;
	}
}
