/*
 * Passes when a collection set has reached a minimum tier, either any set from the
 * CollectionSetManager or one assigned set; fails with no manager.
 */
using UnityEngine;

public class PrizeLinePrerequisite : PrerequisiteBase
{
    [SerializeField]
    private CollectionSet m_specific_prize_line;

    [SerializeField]
    private bool m_any_prize_line;

    [SerializeField]
    private int m_collection_set_tier_minimum = 1;

    public override bool meets_requirement()
    {
        CollectionSetManager collection_set_manager = CollectionSetManager.get_instance();
        if (collection_set_manager)
        {
            // m_any_prize_line takes precedence and the specific set is then ignored; with the
            // default minimum of 1, a set at tier 0 does not count.
            if (m_any_prize_line)
            {
                CollectionSet[] collection_sets = collection_set_manager.get_collection_sets();
                foreach(CollectionSet set in collection_sets)
                {
                    if(set.current_tier() >= m_collection_set_tier_minimum)
                    {
                        return true;
                    }
                }
            }
            else if(m_specific_prize_line && m_specific_prize_line.current_tier() >= m_collection_set_tier_minimum)
            {
                return true;
            }
        }
        return false;
    }
}
