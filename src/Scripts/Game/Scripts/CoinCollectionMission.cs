/*
 * Counts bonus currency gained while the mission runs and reports progress as the fraction of the
 * target collected. start subscribes coin_collected_handler to the Player and pause removes it.
 * The running count is saved to and loaded from PlayerPrefs under a key built from the scene
 * prefix.
 */
using UnityEngine;

public class CoinCollectionMission : Mission
{
    private int m_num_coins_collected = 0;

    [SerializeField]
    private int m_amount_of_coin = 10;

    #region mono_behaviors
    public override void init(int mission_id)
    {
        base.init(mission_id);
    }
    
    public override void start(bool restart)
    {
        base.start(restart);

        // The count is zeroed only on a fresh start; on a restart, a count loaded earlier carries
        // on.
        if (restart == false)
        {
            m_num_coins_collected = 0;
        }

        Player player = Player.get_instance();
        if (player)
        {
            player.register_bonus_currency_gained_callback(coin_collected_handler);
        }
    }

    public override void pause()
    {
        base.pause();
        Player player = Player.get_instance();
        if (player)
        {
            player.unregister_bonus_currency_gained_callback(coin_collected_handler);
        }
    }
    #endregion

    public override string get_progress_text()
    {
        return m_num_coins_collected + "/" + m_amount_of_coin;
    }

    // This is called any time that coins are gained.
    public void coin_collected_handler(int amount_gained)
    {
        m_num_coins_collected += amount_gained;
        // The division is done in float, and the count is not capped here. With a target of 10 and
        // 13 coins collected, 1.3 is passed to set_progress.
        set_progress((float)m_num_coins_collected / m_amount_of_coin);
    }

    #region persistance
    public override void save_instance_data(int scene)
    {
        base.save_instance_data(scene);
        PlayerPrefs.SetInt(make_player_prefs_prefix(scene) + "num_coins_collected", m_num_coins_collected);
    }

    public override void load_instance_data(int scene)
    {
        base.load_instance_data(scene);
        // The stored value is clamped to 0..m_amount_of_coin, so a saved 13 with a target of 10
        // loads as 10. The current count is the default when no key is stored.
        m_num_coins_collected = Mathf.Clamp(
                          PlayerPrefs.GetInt(make_player_prefs_prefix(scene) + "num_coins_collected", m_num_coins_collected),
                          0,
                          m_amount_of_coin
                      );
    }
    #endregion
}
