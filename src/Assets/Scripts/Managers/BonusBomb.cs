/*
 * Moves a bonus bomb from where it stood when init was called to a target point over a set travel
 * time. Once its own countdown runs out, it asks the spawner to push nearby spawned objects away
 * and the FX manager to show an explosion at its position. Callers must call init first, call
 * update every frame after that, and can poll did_explode.
 */
using UnityEngine;


public class BonusBomb : MonoBehaviour {

	[SerializeField]	private float	m_time_until_explosion = 2f;
	[SerializeField]	private float	m_time_bomb_travels = 1f;

	[SerializeField]	private float m_explosion_force = 2f;
	[SerializeField]	private float m_explosion_radius = 1.5f;
	[SerializeField]	private float m_explosion_lift = 1f;

	private			Vector3			m_start_location = new Vector3();
	private			Vector3			m_target_location = new Vector3();

	private			float			m_lerp_factor = 0f;
	private			float			m_lerp_delta_modifier = 1f;
	private			float			m_delta_y = 0;



	public void		init (Vector3 target_location) {

		m_start_location = transform.position;
		m_target_location = target_location;
		// Converts travel time into progress per second, so with the default 1 second the factor
		// rises by deltaTime each frame and reaches 1 after about one second of updates.
		m_lerp_delta_modifier = 1.0f / m_time_bomb_travels;
		m_delta_y = m_target_location.y - m_start_location.y;
	}
	
	public void	update () {
		
		// Mathf.Lerp clamps its factor to 0..1, so on the frame that pushes the factor past 1, x
		// and z still land exactly on the target.
		if(m_lerp_factor <= 1f)
		{
			m_lerp_factor += Time.deltaTime * m_lerp_delta_modifier;
			// x and z move linearly, while y is passed the factor, the start y, the total change
			// in y and a duration of 1.0 that matches the factor's range.
			transform.position = new Vector3(Mathf.Lerp(m_start_location.x, m_target_location.x, m_lerp_factor),
											EZAnimation.quadraticIn(m_lerp_factor, m_start_location.y, m_delta_y, 1.0f),
											Mathf.Lerp(m_start_location.z, m_target_location.z, m_lerp_factor)
											);
		}
		
		// The fuse runs separately from travel, so with the defaults (2 s fuse, 1 s travel) the
		// bomb rests at the target for about a second before exploding.
		m_time_until_explosion -= Time.deltaTime;
		if(m_time_until_explosion < 0)
		{		
			explode();
		}
		
		
	}
	
	public void	explode()
	{
		Spawner spawner = Spawner.get_instance();
		// Each singleton is checked first, so if one is absent its part of the explosion is simply
		// skipped.
		if(spawner)
		{
			spawner.cause_explosion_to_spawned_objects(m_explosion_force, transform.position, m_explosion_radius, m_explosion_lift);
		}
		FXManager fx_mgr = FXManager.get_instance();
		if(fx_mgr)
		{
			fx_mgr.clone_and_activate_fx(FXManager.FXTypes.FX_EXPLOSION, transform.position);
		}
	}

	public	bool did_explode()
	{
		return (m_time_until_explosion < 0);
	}
}
