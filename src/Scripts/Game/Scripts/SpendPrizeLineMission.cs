/*
 * Completes the mission as soon as a tracked collection set reports a tier being spent: start
 * subscribes a handler on every set from the CollectionSetManager or on one assigned set, and
 * pause unsubscribes from the same sets.
 */
using UnityEngine;

public class SpendPrizeLineMission : Mission
{
    [SerializeField]
    private bool m_any_prize_line;

    [SerializeField]
    private CollectionSet m_prize_line;

    #region mono_behaviors
    public override void init(int mission_id)
    {
        base.init(mission_id);
    }

    public override void start(bool restart)
    {
        base.start(restart);

        if (m_any_prize_line)
        {
            foreach (CollectionSet set in CollectionSetManager.get_instance().get_collection_sets())
            {
                set.register_tier_spent_handler(tier_spent_handler);
            }
        }
        else if (m_prize_line)
        {
            m_prize_line.register_tier_spent_handler(tier_spent_handler);
        }
    }

    public override void pause()
    {
        base.pause();

        // Mirrors start so each handler added there is removed.
        if (m_any_prize_line)
        {
            foreach (CollectionSet set in CollectionSetManager.get_instance().get_collection_sets())
            {
                set.unregister_tier_spent_handler(tier_spent_handler);
            }
        }
        else if (m_prize_line)
        {
            m_prize_line.unregister_tier_spent_handler(tier_spent_handler);
        }
    }
    #endregion

    /// <summary>
    /// Any single spend finishes the mission by setting progress to 1; the new tier value is
    /// unused.
    /// </summary>
    private void tier_spent_handler(int new_tier)
    {
        set_progress(1.0f);
    }
}
