/*
 * Tracks which of the scene's SoundItems are playing and holds the player's sound and music
 * switches. init gathers the child SoundItems and must run before play_sound or stop_sound can
 * find anything. play_sound records when each sound ends, Update drops ended ones each frame, and
 * stop_sound or turning sound off drops them at once. The switches persist through PlayerPrefs.
 */
using UnityEngine;
using System.Collections.Generic;

// Plays the scene's SoundItems (its children) and keeps the sound and music settings.
public class SoundManager : MonoBehaviour
{
	private static SoundManager s_instance = null;
	
	private SoundItem[] m_sound_items = new SoundItem[0];
	private Dictionary<SoundItem, float> m_playing_sounds = new Dictionary<SoundItem, float>();	// sound -> time it ends (infinity when looping)
	private bool m_sound_on = true;
	private bool m_music_on = true;
	
	public void Awake()
	{
		//
		// singleton enforcement
		//
		if (!s_instance)
		{
			s_instance = this;
		}
		else
		{
			Debug.LogError("More than one SoundManager in scene");
		}
	}
	
	//
	// singleton accessors
	//
	public static SoundManager get_instance() { return s_instance; }
	
	public void init()
	{
		m_sound_items = GetComponentsInChildren<SoundItem>();
		m_playing_sounds.Clear();
	}
	
	public void play_sound(SoundItem.SoundEnum sound, bool loop = false)
	{
		SoundItem item = find_sound_item(sound);
		if (!m_sound_on || !item)
		{
			return;
		}
		// Replaying a sound moves its end time rather than adding an entry: played at Time.time 10
		// with length 1.5, it ends at 11.5; a loop stays until stopped.
		m_playing_sounds[item] = loop ? float.PositiveInfinity : Time.time + item.get_length();
	}
	
	public void stop_sound(SoundItem.SoundEnum sound)
	{
		SoundItem item = find_sound_item(sound);
		if (item)
		{
			m_playing_sounds.Remove(item);
		}
	}
	
	public bool is_sound_on() { return m_sound_on; }
	public bool is_music_on() { return m_music_on; }
	
	public void toggle_sound()
	{
		m_sound_on = !m_sound_on;
		if (!m_sound_on)
		{
			m_playing_sounds.Clear();
		}
	}
	
	public void toggle_music()
	{
		m_music_on = !m_music_on;
	}
	
	public void save_instance_data()
	{
		PlayerPrefs.SetInt("SoundManager::sound_on", m_sound_on ? 1 : 0);
		PlayerPrefs.SetInt("SoundManager::music_on", m_music_on ? 1 : 0);
	}
	
	public void load_instance_data()
	{
		// A missing key reads as 1, so both switches default to on.
		m_sound_on = PlayerPrefs.GetInt("SoundManager::sound_on", 1) == 1;
		m_music_on = PlayerPrefs.GetInt("SoundManager::music_on", 1) == 1;
		if (!m_sound_on)
		{
			m_playing_sounds.Clear();
		}
	}
	
	private void Update()
	{
		// forget the sounds played once that have ended
		List<SoundItem> ended = new List<SoundItem>();
		foreach (KeyValuePair<SoundItem, float> playing in m_playing_sounds)
		{
			// A destroyed SoundItem compares false and is dropped too.
			if (!playing.Key || Time.time >= playing.Value)
			{
				ended.Add(playing.Key);
			}
		}
		foreach (SoundItem item in ended)
		{
			m_playing_sounds.Remove(item);
		}
	}
	
	private SoundItem find_sound_item(SoundItem.SoundEnum sound)
	{
		// The first child with that sound wins; before init the array is empty, so nothing is
		// found.
		foreach (SoundItem item in m_sound_items)
		{
			if (item && item.get_sound() == sound)
			{
				return item;
			}
		}
		return null;
	}
}
