/*
 * Shows a welcome-screen summary of consumables earned while the game was closed. init runs two
 * steps in order. First, for one or two machines, it reads each machine's saved logoff time, count
 * and cap from PlayerPrefs, adds the consumables earned over the elapsed time up to that cap,
 * saves the count and stamps the current time for the next run; then it shows the summed count,
 * cap and fill fraction. Second, it shows the offline and online rates read for machine 0. All
 * state between runs lives in PlayerPrefs keys built from the machine index.
 */
using UnityEngine;

public class WelcomeScreen : MonoBehaviour {
    #pragma warning disable 649 // Disabled warnings for serialized attributes -global ignore did not work

    [SerializeField]
    private string m_consumable_name;
    [SerializeField]
    private UIProgressBar m_consumable_progress_bar;
 
    [SerializeField]
    private TextMesh m_text_consumable_max_display;

    [SerializeField]
    private TextMesh m_text_consumable_regen_display;

    [SerializeField]
    private int m_max_consumables = 20;

    [SerializeField]
    private TextMesh m_text_consumable_regen_rate_offline_display;

    [SerializeField]
    private TextMesh m_text_consumable_regen_rate_online_display;

    #pragma warning restore 649

    /// <summary>
    /// The flag only decides whether machine 1 joins machine 0 in the totals; the rate text always
    /// comes from machine 0.
    /// </summary>
    public void init(bool second_machine_unlocked)
    {
        calculate_and_display_comsumables_regen(second_machine_unlocked);
        calculate_and_display_consumables_regen_rate();
    }

    private void calculate_and_display_comsumables_regen(bool second_machine_unlocked)
    {
        TimeHelper.TimeStruct last_logoff_time = new TimeHelper.TimeStruct();
        TimeHelper.TimeStruct current_logon_time = TimeHelper.get_current_time_struct();
        int total_consumables_over_all = 0;
        int total_current_regenerated_consumables_value = 0;

        int machine_count = (second_machine_unlocked) ? 2 : 1;
        for (int machine_index = 0; machine_index < machine_count; ++machine_index)
        {
            string persistent_previous_logoff_time_key_prefix = "scene" + machine_index + "::";

            last_logoff_time.top_half = PlayerPrefs.GetInt(persistent_previous_logoff_time_key_prefix + "last_logoff_top", 0);
            last_logoff_time.bottom_half = PlayerPrefs.GetInt(persistent_previous_logoff_time_key_prefix + "last_logoff_bot", 0);
            // Both halves zero means no time was saved for this machine, so the current time
            // stands in for it and regeneration starts counting from this run.
            if (last_logoff_time.top_half == 0 && last_logoff_time.bottom_half == 0)
            {
                last_logoff_time = current_logon_time;
            }

            float time_diff_in_seconds = TimeHelper.get_time_difference_in_seconds(last_logoff_time);
            float one_consumable_offline_time_in_unit = PlayerPrefs.GetFloat("scene_" + machine_index + "::consumable_offline_regen_rate", GameBase.get_default_offline_time_per_consumable());
            float one_consumable_offline_time_in_seconds = GameBase.calculate_consumable_rate_in_seconds(one_consumable_offline_time_in_unit, GameBase.get_offline_time_unit());
            // The cast floors the result to whole consumables, and a negative elapsed time gives
            // zero. Example: 95 seconds at 30 seconds per consumable gives 3.
            int consumables_regened = Mathf.Max(0, (int)(time_diff_in_seconds / one_consumable_offline_time_in_seconds));

            // -1 marks a machine with no saved count. Such a count is neither raised nor saved,
            // and it adds 0 to the running count, but its cap is still added to the total.
            int prefs_current_consumable_count = PlayerPrefs.GetInt(persistent_previous_logoff_time_key_prefix + "m_current_consumable_count", -1);
            int max_consumable_count = PlayerPrefs.GetInt(persistent_previous_logoff_time_key_prefix + "max_consumables", m_max_consumables);
            if (prefs_current_consumable_count >= 0 && prefs_current_consumable_count < max_consumable_count)
            {
                // Adds no more than the room left under the cap. Example: a count of 18 with a cap
                // of 20 and 3 earned gives 20. A count already at or above the cap skips this
                // branch unchanged, yet is still summed in full.
                prefs_current_consumable_count += Mathf.Min(max_consumable_count - prefs_current_consumable_count, consumables_regened);
                PlayerPrefs.SetInt(persistent_previous_logoff_time_key_prefix + "m_current_consumable_count", prefs_current_consumable_count);
            }

            total_current_regenerated_consumables_value += Mathf.Max(0, prefs_current_consumable_count);
            total_consumables_over_all += max_consumable_count;
        
            // update previous logoff time for the next time this is run with the same persistent key
            PlayerPrefs.SetInt(persistent_previous_logoff_time_key_prefix + "last_logoff_top", current_logon_time.top_half);
            PlayerPrefs.SetInt(persistent_previous_logoff_time_key_prefix + "last_logoff_bot", current_logon_time.bottom_half);
        }       

        // show the new total as text
        if (m_text_consumable_max_display)
        {
            m_text_consumable_max_display.text = string.Empty + total_consumables_over_all;
        }
        // show the new total as text
        if (m_text_consumable_regen_display)
        {
            m_text_consumable_regen_display.text = string.Empty + total_current_regenerated_consumables_value + "/" + total_consumables_over_all;
        }
        // show the new total as progressbar
        if (m_consumable_progress_bar)
        {
            if (total_consumables_over_all > 0)
            {
                // Clamping the count to the total keeps the bar within 0 to 1 even if a stored
                // count exceeds its cap. Example: 15 of 20 gives 0.75. With a zero total, the else
                // branch shows a full bar and avoids dividing by zero.
                m_consumable_progress_bar.Value = Mathf.Min(total_current_regenerated_consumables_value, total_consumables_over_all) / (float) total_consumables_over_all;
            }
            else
            {
                m_consumable_progress_bar.Value = 1f;
            }
        }
    }

    private void calculate_and_display_consumables_regen_rate()
    {
        int machine_index = 0;
        // These keys use the "scene_" prefix, as the offline-rate lookup in the loop does, not the
        // "scene" prefix used there for times, counts and caps.
        string persistent_previous_logoff_time_key_prefix = "scene_" + machine_index + "::";
        float consumable_regen_rate_offline = PlayerPrefs.GetFloat(persistent_previous_logoff_time_key_prefix + "consumable_offline_regen_rate", GameBase.get_default_offline_time_per_consumable());
        float consumable_regen_rate_online = PlayerPrefs.GetFloat(persistent_previous_logoff_time_key_prefix + "consumable_online_regen_rate", GameBase.get_default_online_time_per_consumable());

        m_text_consumable_regen_rate_offline_display.text = "Not: 1 grab every " + consumable_regen_rate_offline + " " + GameBase.get_offline_time_unit() + "s";
        m_text_consumable_regen_rate_online_display.text = "Playing: 1 grab every " + consumable_regen_rate_online + " " + GameBase.get_online_time_unit() + "s";
    }

    private string get_offline_time_unit()
    {
        return System.Enum.GetName(typeof(GameBase.TimeUnits), GameBase.get_offline_time_unit());
    }
}
