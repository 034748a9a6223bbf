/*
 * Adds a time limit to item collection. The first acquisition that leaves progress above zero
 * starts a coroutine that counts down m_time_limit seconds of in-game time. When that time runs
 * out, every collected count is zeroed and progress is recomputed. start and pause add and remove
 * the post-acquire handler. The short description shows the configured limit before collecting
 * begins and the remaining seconds, rounded up, while it runs.
 */
using UnityEngine;
using System.Collections;

public class ItemCollectionWithTimelimitMission : ItemCollectionMission
{
    [SerializeField]
    private float m_time_limit = 20.0f;

    private bool m_has_started_collecting = false;

    private float m_collection_time_left;

    #region mono_behaviors
    public override void init(int mission_id)
    {
        base.init(mission_id);
    }

    public override void start(bool restart)
    {
        base.start(restart);
        ItemBase.register_item_acquired_handler(post_item_acquired_handler);
    }

    public override void pause()
    {
        base.pause();
        ItemBase.unregister_item_acquired_handler(post_item_acquired_handler);
    }
    #endregion

    public override string get_short_description()
    {
        if (m_has_started_collecting)
        {
            // CeilToInt shows 3.2 seconds left as 4.
            return base.get_short_description() + " in " + Mathf.CeilToInt(m_collection_time_left) + "s";
        }
        else
        {
            return base.get_short_description() + " in " + m_time_limit + "s";
        }
    }
	
	//private method
    private IEnumerator start_collecting_coroutine()
    {
        // The flag is set before the timer starts so that later acquisitions do not start a second
        // coroutine.
        m_has_started_collecting = true;
        GameClawz clawz = GameBase.get_instance() as GameClawz;
        if (clawz)
        {
            float collection_end_timestamp = clawz.get_in_game_time() + m_time_limit;
            
            // If the game is not a GameClawz, this loop is skipped and the counts are reset at
            // once.
            while (clawz.get_in_game_time() < collection_end_timestamp)
            {
                m_collection_time_left = collection_end_timestamp 
                                         - clawz.get_in_game_time();
                // This is called every frame so that listeners can refresh the countdown text.
                call_state_change_handler();
                yield return new WaitForEndOfFrame();
            }
        }

        reset_instance_data();
        call_state_change_handler();
    }
	
	//private method
    private void reset_instance_data()
    {
        for (int i = 0; i < m_num_collected.Length; ++i)
        {
            m_num_collected[i] = 0;
        }
        refresh_progress();
        m_has_started_collecting = false;
    }

    private void post_item_acquired_handler(ItemBase dummy)
    {
        // The countdown starts only when it is not already running and some progress exists.
        if (m_has_started_collecting == false && get_progress() > 0.0f)
        {
            StartCoroutine(start_collecting_coroutine());
        }
    }

    #region persistance
    public override void load_instance_data(int scene)
    {
        // Resetting first clears the countdown flag and the old counts before the base class loads
        // the saved values.
        reset_instance_data();
        base.load_instance_data(scene);
    }
    #endregion
}
