/*
 * Joins the serialized text lines into one newline-separated help string and keeps a scroll
 * position clamped between 0 and 1.
 */
using UnityEngine;

public class HelpScreenItem: MonoBehaviour
{
	[SerializeField]
	private string[] m_help_text = {"Help Item Description"};

	private string m_consolidated_help_text;
	private float m_scroll_position;
	
	public void init()
	{
		// Needs at least one entry; get_help_text returns null until init runs.
		m_consolidated_help_text = m_help_text[0];
		
		for(int i = 1; i < m_help_text.Length; i++)
		{
			m_consolidated_help_text += '\n' + m_help_text[i];
		}
	}
	
	public string get_help_text()
	{
		return m_consolidated_help_text;
	}
	
	public float scroll_position
	{
		get{ return m_scroll_position; }
		set{ m_scroll_position = Mathf.Clamp( value, 0f, 1f ); }
	}
}
