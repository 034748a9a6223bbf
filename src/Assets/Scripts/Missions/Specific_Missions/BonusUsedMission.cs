/*
 * Counts uses of one configured bonus type and reports progress as the fraction of a required
 * count. start subscribes the handler to BonusManager for either bonus use or bonus finish, chosen
 * by a flag, and pause unsubscribes from the same event, so the flag must stay unchanged between
 * them. The count is saved and restored per scene through PlayerPrefs.
 */
using UnityEngine;

public class BonusUsedMission : Mission {

    [SerializeField] private BonusManager.BonusTypes m_bonus_type;
    [SerializeField] private int m_num_times;
    [SerializeField] private bool m_increment_count_on_finish;

    private int m_use_count = 0;

    public override void init(int mission_id)
    {
        base.init(mission_id);

        if (m_num_times < 1)
        {
            Debug.LogError("Invalid number of times (" + m_num_times + ") set on bonus mission " + this.gameObject.name);
        }
    }

    public override void start(bool restart)
    {
        base.start(restart);
        // On a restart the count is kept, so progress carries on instead of starting from zero.
        if (!restart)
        {
            m_use_count = 0;
        }

        BonusManager bonusManager = BonusManager.get_instance();
        if (bonusManager)
        {
            if (m_increment_count_on_finish)
            {
                bonusManager.register_bonus_finished_using_handler(bonus_used_handler);
            }
            else
            {
                bonusManager.register_bonus_used_handler(bonus_used_handler);
            }
        }
    }

    public override void pause()
    {
        base.pause();

        BonusManager bonusManager = BonusManager.get_instance();
        if (bonusManager)
        {
            if (m_increment_count_on_finish)
            {
                bonusManager.unregister_bonus_finished_using_handler(bonus_used_handler);
            }
            else
            {
                bonusManager.unregister_bonus_used_handler(bonus_used_handler);
            }
        }
    }

    public void bonus_used_handler(BonusManager.BonusTypes type)
    {
        if (m_bonus_type == type)
        {
            ++m_use_count;
            // Example: 2 matching uses with 4 required gives progress 0.5.
            set_progress((float)m_use_count / (float)m_num_times);
        }
    }

    public override void save_instance_data(int scene)
    {
        base.save_instance_data(scene);
        PlayerPrefs.SetInt(make_player_prefs_prefix(scene) + "use_count", m_use_count);
    }

    public override void load_instance_data(int scene)
    {
        base.load_instance_data(scene);
        // If no value is stored, the current count is used, and the result is clamped to
        // 0..m_num_times; a saved 7 with 5 required loads as 5.
        m_use_count = Mathf.Clamp(PlayerPrefs.GetInt(make_player_prefs_prefix(scene) + "use_count", m_use_count), 0, m_num_times);
    }
}
