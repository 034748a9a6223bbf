/*
 * Drives a fixed set of particle effects, one per FXTypes value, through a scene-wide instance.
 * init caches each effect's ParticleEmitter and its starting emission range in arrays indexed by
 * the enum, and it must run before update, the activate calls or the emission getters. activate_fx
 * moves the shared effect object, turns on emission and starts a countdown, and update lowers that
 * countdown by frame time and stops emission at zero. The clone variants copy the effect object
 * instead and leave the copy untracked.
 */
using UnityEngine;

public class FXManager : MonoBehaviour {

	public enum FXTypes {
		FX_NONE = -1,
		FX_PUZZLE,
		FX_LEVEL_UP,
		FX_COIN_COLLECTED,
		FX_ITEM_COLLECTED,
		FX_SPECIAL_ITEM,
		FX_EXPLOSION,
		FX_HEAVY_PICKUP,
		FX_VERY_HEAVY_PICKUP,
		NUM_FX_TYPES,
	}
	
	[SerializeField]	private GameObject m_puzzle_fx;
	[SerializeField]	private GameObject m_level_fx;
	[SerializeField]	private GameObject m_item_collected_fx;
	[SerializeField]	private GameObject m_coin_collected_fx;
	[SerializeField]	private GameObject m_special_item_fx;
	[SerializeField]	private GameObject m_explosion_fx;
	[SerializeField]	private GameObject m_heavy_pickup_fx;
	[SerializeField]	private GameObject m_very_heavy_pickup_fx;

	[SerializeField]	private Transform m_center_position;
	[SerializeField]	private Transform m_item_collected_position;

	/// <summary>
	/// The five parallel arrays below are indexed by (int)FXTypes and sized by init to
	/// NUM_FX_TYPES, which is 8.
	/// </summary>
	private ParticleEmitter[] m_fx_array;
	private float[] m_default_min_emission;
	private float[] m_default_max_emission;
	private float[] m_time_to_live;
	private bool[] m_uses_time_to_live;
	
	
	/// <summary>
	/// Registers the first instance for get_instance; any later instance is not registered and logs
	/// an error.
	/// </summary>
	public	void	Awake()
	{
		if(s_instance == null)
		{
			s_instance = this;
		}
		else
		{
			Debug.LogError("More than one SoundManager in scene");
		}
	}

	/// <summary>
	/// Each of the eight serialized effect objects needs a ParticleEmitter, because its slot reads
	/// minEmission and maxEmission from it right away.
	/// </summary>
	public void init(ScalabilityManager scalabity_manager)
	{
		int num_fx = (int)FXManager.FXTypes.NUM_FX_TYPES;
		
		m_fx_array = new ParticleEmitter[num_fx];	
		m_time_to_live = new float[num_fx];
		m_uses_time_to_live = new bool[num_fx];
		m_default_min_emission = new float[num_fx];
		m_default_max_emission = new float[num_fx];
		
		if(m_fx_array.Length > 0)
		{
			// FX_PUZZLE
			int index = (int)FXManager.FXTypes.FX_PUZZLE;
			m_fx_array[index] = m_puzzle_fx.GetComponent<ParticleEmitter>();
			m_time_to_live[index] = 0;
			// Puzzle and special-item effects are untimed, so update never turns their emission
			// off.
			m_uses_time_to_live[index] = false;
			m_default_min_emission[index] = m_fx_array[index].minEmission;
			m_default_max_emission[index] = m_fx_array[index].maxEmission;
			
			index = (int)FXManager.FXTypes.FX_SPECIAL_ITEM;
			m_fx_array[index] = m_special_item_fx.GetComponent<ParticleEmitter>();
			m_time_to_live[index] = 0;
			m_uses_time_to_live[index] = false;
			m_default_min_emission[index] = m_fx_array[index].minEmission;
			m_default_max_emission[index] = m_fx_array[index].maxEmission;		
			
			// FX_LEVEL_UP
			index = (int)FXManager.FXTypes.FX_LEVEL_UP;
			m_fx_array[index] = m_level_fx.GetComponent<ParticleEmitter>();
			m_time_to_live[index] = 0;
			// The remaining six types are timed; their countdown starts at 0 and gets a value only
			// from enable_fx.
			m_uses_time_to_live[index] = true;
			m_default_min_emission[index] = m_fx_array[index].minEmission;
			m_default_max_emission[index] = m_fx_array[index].maxEmission;			
			
			// FX_COIN_COLLECTED
			index = (int)FXManager.FXTypes.FX_COIN_COLLECTED;
			m_fx_array[index] = m_coin_collected_fx.GetComponent<ParticleEmitter>();
			m_time_to_live[index] = 0;
			m_uses_time_to_live[index] = true;
			m_default_min_emission[index] = m_fx_array[index].minEmission;
			m_default_max_emission[index] = m_fx_array[index].maxEmission;
			
			// FX_ITEM_COLLECTED
			index = (int)FXManager.FXTypes.FX_ITEM_COLLECTED;
			m_fx_array[index] = m_item_collected_fx.GetComponent<ParticleEmitter>();
			m_time_to_live[index] = 0;
			m_uses_time_to_live[index] = true;
			m_default_min_emission[index] = m_fx_array[index].minEmission;
			m_default_max_emission[index] = m_fx_array[index].maxEmission;
			
			index = (int)FXManager.FXTypes.FX_EXPLOSION;
			m_fx_array[index] = m_explosion_fx.GetComponent<ParticleEmitter>();
			m_time_to_live[index] = 0;
			m_uses_time_to_live[index] = true;
			m_default_min_emission[index] = m_fx_array[index].minEmission;
			m_default_max_emission[index] = m_fx_array[index].maxEmission;			
			
			index = (int)FXManager.FXTypes.FX_HEAVY_PICKUP;
			m_fx_array[index] = m_heavy_pickup_fx.GetComponent<ParticleEmitter>();
			m_time_to_live[index] = 0;
			m_uses_time_to_live[index] = true;
			m_default_min_emission[index] = m_fx_array[index].minEmission;
			m_default_max_emission[index] = m_fx_array[index].maxEmission;
			
			index = (int)FXManager.FXTypes.FX_VERY_HEAVY_PICKUP;
			m_fx_array[index] = m_very_heavy_pickup_fx.GetComponent<ParticleEmitter>();
			m_time_to_live[index] = 0;
			m_uses_time_to_live[index] = true;
			m_default_min_emission[index] = m_fx_array[index].minEmission;
			m_default_max_emission[index] = m_fx_array[index].maxEmission;
			
		}
		else
		{
			Debug.LogError("Unable to cache Particle Emitters");
		}
	}	

	public float 	get_default_min_emission(FXTypes fx_type)
	{
		int fx_index = (int)fx_type;
		// Returns the emission cached at init, not the emitter's current value, which an override
		// in enable_fx may have changed.
		if(MathHelper.within(fx_index , 0, m_default_min_emission.Length))
		{
			return m_default_min_emission[fx_index];
		}
		else
		{
			Debug.LogError("Default min Emission out of bounds");
			return 0f;
		}
	}
		
	public float	get_default_max_emission(FXTypes fx_type)
	{
		int fx_index = (int)fx_type;
		if(MathHelper.within(fx_index , 0, m_default_max_emission.Length))
		{
			return m_default_max_emission[fx_index];
		}
		else
		{
			Debug.LogError("Default max Emission out of bounds");
			return 0f;
		}
	}
		
	public void update() {
		float dTime = Time.deltaTime;
		// A mismatch is only logged; the loop still runs over m_time_to_live.
		if(m_time_to_live.Length != m_uses_time_to_live.Length)
		{
			Debug.LogError("Time to live arrays are out of sync");
		}
		
		for(int i = 0 ; i < m_time_to_live.Length ; i++)
		{
			if(m_uses_time_to_live[i])
			{
				// Example: a 2-second countdown at 0.5 s per frame reaches 0 on the fourth update.
				// Only emit is cleared, and enabled stays true.
				m_time_to_live[i] -= dTime;
				if(m_time_to_live[i] <= 0)
				{
					m_time_to_live[i] = 0;
					m_fx_array[i].emit = false;
				}
			}
		}		
	}
	
	public void activate_fx(FXTypes fx_type, float time_to_live = 0, float override_min_emission = 0f, float override_max_emission = 0f)
	{	
		// find_position knows only the level-up, item and coin effects; for any other type it logs
		// an error and the object moves to the origin.
		Vector3 pos = find_position(fx_type);
		GameObject obj_ref = get_fx_with_type(fx_type);
		if(obj_ref)
		{
			obj_ref.transform.position = pos;
		}
		enable_fx(fx_type, true, time_to_live, override_min_emission, override_max_emission);	
	}
	
	/// <summary>
	/// Same as the overload above, but at a world position the caller gives.
	/// </summary>
	public void activate_fx(FXTypes fx_type, Vector3 position, float time_to_live = 0, float override_min_emission = 0f, float override_max_emission = 0f)
	{		
		GameObject obj_ref = get_fx_with_type(fx_type);
		if(obj_ref)
		{
			obj_ref.transform.position = position;
		}
		enable_fx(fx_type, true, time_to_live, override_min_emission, override_max_emission);	
	}
	
	public void clone_and_activate_fx(FXTypes fx_type, Vector3 position)
	{
		GameObject temp_obj_ref = get_fx_with_type(fx_type);
		// The copy is not stored in m_fx_array, so no countdown or emission override applies to
		// it, and nothing in this class stops or destroys it.
		GameObject temp_obj_ref_clone = (GameObject) Instantiate(temp_obj_ref);
		if(temp_obj_ref_clone)
		{
			temp_obj_ref_clone.transform.position = position;
		}
		enable_fx_clone(temp_obj_ref_clone, true);
	}
	
	public void activate_fx(FXTypes fx_type, Transform attach_to_object)
	{
		GameObject temp_obj_ref = get_fx_with_type(fx_type);
		GameObject temp_obj_ref_clone = (GameObject) Instantiate(temp_obj_ref);
		if(temp_obj_ref_clone)
		{
			// Parents the copy to attach_to_object and then snaps it to that object's world
			// position, so it sits on the object and moves with it.
			temp_obj_ref_clone.transform.parent = attach_to_object;
			temp_obj_ref_clone.transform.localPosition = new Vector3(0,0,0);
			temp_obj_ref_clone.transform.position = new Vector3(0,0,0);
			temp_obj_ref_clone.transform.position = attach_to_object.transform.position;
		}
		enable_fx_clone(temp_obj_ref_clone, true);
	}
	
	private void enable_fx(FXTypes fx_type, bool on_off = true, float override_time_to_live = 0, float override_min_emission = 0f, float override_max_emission = 0f)
	{
		int fx_index = (int)fx_type;
		if(MathHelper.within(fx_index , 0, m_fx_array.Length))
		{
			m_fx_array[fx_index].enabled = on_off;
			m_fx_array[fx_index].emit = on_off;
			if(on_off)
			{
				// A time to live of 0 or less falls back to the emitter's maxEnergy, the longest
				// particle lifetime.
				if(override_time_to_live > 0)
				{
					m_time_to_live[fx_index] = override_time_to_live;
				}
				else
				{
					m_time_to_live[fx_index] = m_fx_array[fx_index].maxEnergy;
				}
				
				// An override of 0 or less restores the range cached in init, so an override lasts
				// only until the next activation that has none.
				if(override_min_emission > 0)
				{
					m_fx_array[fx_index].minEmission = override_min_emission;
				}
				else
				{
					m_fx_array[fx_index].minEmission = m_default_min_emission[fx_index];
				}
				
				if(override_max_emission > 0)
				{
					m_fx_array[fx_index].maxEmission = override_max_emission;
				}
				else
				{
					m_fx_array[fx_index].maxEmission = m_default_max_emission[fx_index];
				}
				
				
			}
			else
			{
				m_time_to_live[fx_index] = 0;
			}				
		}
	}

	
	private void enable_fx_clone(GameObject fx_obj_clone, bool on_off = true)
	{
		ParticleEmitter temp_fx_ref = fx_obj_clone.GetComponent<ParticleEmitter>();
		if(temp_fx_ref)
		{
			temp_fx_ref.enabled = on_off;
			temp_fx_ref.emit = on_off;
		}		
	}
	
	private Vector3 find_position(FXTypes fx_type)
	{
		switch(fx_type)
		{
			case FXTypes.FX_LEVEL_UP:				return m_center_position.position;
			case FXTypes.FX_ITEM_COLLECTED:			return m_item_collected_position.position;
			case FXTypes.FX_COIN_COLLECTED:			return m_item_collected_position.position;
		}
		Debug.LogError("Unhandle find position");
		return new Vector3(0.0f,0.0f,0.0f);
	}
		
	/// <summary>
	/// Maps each real effect type to its serialized object; FX_NONE and NUM_FX_TYPES give null, and
	/// activate_fx then skips the move.
	/// </summary>
	private GameObject get_fx_with_type(FXTypes fx_type)
	{
		switch(fx_type)
		{	
			case FXTypes.FX_PUZZLE: 			return m_puzzle_fx;
			case FXTypes.FX_LEVEL_UP:			return m_level_fx;
			case FXTypes.FX_COIN_COLLECTED:		return m_coin_collected_fx;
			case FXTypes.FX_ITEM_COLLECTED:		return m_item_collected_fx;
			case FXTypes.FX_SPECIAL_ITEM:		return m_special_item_fx;
			case FXTypes.FX_EXPLOSION:			return m_explosion_fx;
			case FXTypes.FX_HEAVY_PICKUP:		return m_heavy_pickup_fx;
			case FXTypes.FX_VERY_HEAVY_PICKUP:	return m_very_heavy_pickup_fx;
		}
		return null;
	}
	
	private static FXManager s_instance = null;
	/// <summary>
	/// Null until some FXManager's Awake has run.
	/// </summary>
	public	static	FXManager	get_instance() { return s_instance; }
}
