using UnityEngine;

// One sound of the game: the scene holds one SoundItem per sound, which the SoundManager plays.
public class SoundItem : MonoBehaviour
{
	public enum SoundEnum
	{
		SOUND_MOVE_CRANE,
		SOUND_CLAW_DROP,
		SOUND_OUT_OF_GRABS,
		SOUND_COIN_COLLECTED,
		SOUND_PRIZE_COLLECTED,
		SOUND_PUZZLE_COLLECTED,
		SOUND_SPECIAL_ITEM_COLLECTED,
		SOUND_COIN_FALL,
		SOUND_PRIZE_FALL,
		SOUND_PUZZLE_FALL,
		SOUND_SPECIAL_ITEM_FALL,
		SOUND_GRAB_REGENERATED,
		SOUND_LEVEL_UP,
		SOUND_NO_MANA,
		SOUND_BOMB_POWER,
		SOUND_IRON_GRIP_POWER,
		SOUND_LASER_POWER,
		SOUND_MAGNET_POWER,
		SOUND_COLLECTION_SET_COMPLETE,
		SOUND_TRADE_IN_COLLECTION,
		SOUND_MISSION_COMPLETE,
		SOUND_PURCHASE_SOUND,
		SOUND_OK,
		SOUND_CANCEL
	}
	
	[SerializeField] private SoundEnum m_sound = SoundEnum.SOUND_OK;
	[SerializeField] private float m_length = 1.0f;		// seconds a sound played once lasts
	
	public SoundEnum get_sound() { return m_sound; }
	public float get_length() { return m_length; }
}
