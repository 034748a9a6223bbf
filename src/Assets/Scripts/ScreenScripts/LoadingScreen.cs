/*
 * Drives the loading scene: it picks the scene to load, starts an async load, shows a random
 * word-wrapped hint and cycles a dots text. The target scene comes from a one-shot PlayerPrefs key
 * that is cleared on read. If the key is empty, the initial scene is used when number_of_runs is 0
 * and the default scene otherwise. Setting m_turn_off_loading leaves the screen showing without
 * loading anything.
 */
using System;
using UnityEngine;

public class LoadingScreen: MonoBehaviour
{
	private const int MAX_LINE_LENGTH = 25;
	
	[SerializeField]
	private string m_initial_scene_to_load;
	
	[SerializeField]
	private string m_default_scene_to_load;
	
    [SerializeField]
    private PackedSprite m_hint_text_box = null;
    
    [SerializeField]
    private TextMesh m_hint_text_mesh = null;
	
	[SerializeField]
	private string[] m_hint_strings;
	
	[SerializeField]
	private bool m_turn_off_loading;

    // hack to vary the text as it loads
	[SerializeField]
	private TextMesh m_dotdotdot;
	
	[SerializeField]
	private string[] dot_text;
	
	[SerializeField]
	private GameObject m_persistant_object_prefab; // multiple cut scenes means multiple copies of this being spawned. Should only have one.
	
	float time_between_ticks = 0.5f;
	float time_count;
	int animation_index;
	
	public void Start()
	{

		// Looks for an existing instance by its instantiated clone name, so reaching this screen
		// again does not make a second copy.
		GameObject persistant_object = GameObject.Find("PersistantAndroidHelper(Clone)");
		if (!persistant_object)
		{
			persistant_object = GameObject.Instantiate(m_persistant_object_prefab) as GameObject;
		}
		
		Screen.autorotateToPortrait = false;
		Screen.autorotateToPortraitUpsideDown = false;
		Screen.autorotateToLandscapeRight = false;
		Screen.autorotateToLandscapeLeft = false;
		
		m_hint_text_mesh.renderer.material.color = Color.black;
		if (m_hint_strings.Length > 0)
		{
			m_hint_text_mesh.text = FormatString(m_hint_strings[UnityEngine.Random.Range(0, m_hint_strings.Length)]);
		}
		else
		{
			m_hint_text_mesh.text = string.Empty;
		}
		string scene_to_load = PlayerPrefs.GetString("LoadingScreen::SceneToLoad", string.Empty);
		// Cleared so that later loads use the fallback unless the key is set again.
		PlayerPrefs.SetString("LoadingScreen::SceneToLoad", string.Empty);
		
		if (scene_to_load == string.Empty)
		{
			int number_of_runs = PlayerPrefs.GetInt("GameBase::number_of_runs", 0);
			if (number_of_runs == 0)
			{
				scene_to_load = m_initial_scene_to_load;
			}
			else
			{
				scene_to_load = m_default_scene_to_load;
			}
		}
		
		// Initiate async level load
		if (!m_turn_off_loading)
		{
			Application.LoadLevelAsync(scene_to_load);
		}
	}
	
	/// <summary>
	/// Wraps at spaces: when a word ends and the line count is over MAX_LINE_LENGTH, that word
	/// starts a new line without its leading space. Example: 20 letters, a space and 9 letters (30
	/// characters) keep the first word; at the end the count is 30, which is over 25, so the
	/// 9-letter word moves to line two. A single word longer than the limit is not split.
	/// </summary>
	private string FormatString(string str)
	{
		int latest_new_line_check_point = 0;
        int current_line_length = 0;
		string output = string.Empty;
		
		for (int i = 0; i < str.Length; i++)
		{
			if (str[i] == ' ')
			{
				if (current_line_length > MAX_LINE_LENGTH)
				{
					output += '\n';
					// The new line's count restarts at the length of the word just moved down.
					current_line_length = i - ++latest_new_line_check_point;
				}
				
				output += str.Substring(latest_new_line_check_point, i - latest_new_line_check_point);
				latest_new_line_check_point = i;
			}
			current_line_length++;
		}
		if (current_line_length > MAX_LINE_LENGTH)
		{
			output += '\n';
			latest_new_line_check_point++;
		}
		output += str.Substring(latest_new_line_check_point);
		return output;
	}
	
	public void Update()
	{
		time_count += Time.deltaTime;
		if (time_count > time_between_ticks)
		{
			time_count = 0;
			m_dotdotdot.text = dot_text[animation_index];
			
			// Wraps back to index 0 after the last entry; each entry shows for about
			// time_between_ticks seconds.
			if (animation_index + 1 >= dot_text.Length)
			{
				animation_index = 0;
			}
			else
			{
				animation_index++;
			}
		}
	}
}
