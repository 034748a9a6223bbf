/*
 * Keeps one helper alive across scenes to handle Android back and menu keys and to grant
 * consumables earned while the app was suspended. Update routes key presses to a quit prompt on
 * the main screen, ignores them while loading, and otherwise forwards them to the GameUIManager
 * object by SendMessage. On resume, calculate_and_display_comsumables_regen works out, per
 * unlocked machine scene, how many consumables accrued since the stored logoff time, adds them up
 * to the cap, and stamps the current time as the new logoff time.
 */
using UnityEngine;

public class PersistantAndroidHelper : MonoBehaviour
{
    /// <summary>
    /// Cap used when a scene has no saved max_consumables.
    /// </summary>
    private int m_max_consumables = 20;

    // Mono Functions
    private void Start()
    {
        DontDestroyOnLoad(this);
    }

    private void Update()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.Menu))
            {
                if (Application.loadedLevelName.Contains("MainScreen"))
                {
                    // In the main menu, so it is safe to run the Quit dialog
                    ask_to_quit();
                }
                else if(Application.loadedLevelName.Contains("Loading"))
                {
                    // Don't handle the back button while loading
                }
                else
                {
                    // In the game, so forward the request to the GameUIManager
                    // that will handle this case.
                    hardware_button_pressed_in_machine_scene();
                }
            }
        }
    }

    private void OnApplicationPause(bool paused)
    {
        if (paused)
        {
        }
        else
        {
            // Only resuming triggers the regen; pausing does nothing here.
            calculate_and_display_comsumables_regen();
        }
    }

    private void calculate_and_display_comsumables_regen()
    {
        bool machine_two_unlocked = PlayerPrefs.GetInt("machine_two_unlocked", 0) == 1;
        TimeHelper.TimeStruct last_logout_time = new TimeHelper.TimeStruct();
        TimeHelper.TimeStruct current_time = TimeHelper.get_current_time_struct();

        // Scene 1 is handled only when machine_two_unlocked is saved as 1.
        for (int scene_id = 0; scene_id < (machine_two_unlocked ? 2 : 1); ++scene_id )
        {
            last_logout_time.top_half = PlayerPrefs.GetInt("scene" + scene_id + "::last_logoff_top", 0);
            last_logout_time.bottom_half = PlayerPrefs.GetInt("scene" + scene_id + "::last_logoff_bot", 0);

            // A time with both halves zero means none was stored, so the current time is used and
            // nothing accrues.
            if (last_logout_time.top_half == 0 && last_logout_time.bottom_half == 0)
            {
                last_logout_time = current_time;
            }

            float time_elapsed = TimeHelper.get_time_difference_in_seconds(last_logout_time);

            float consumable_regen_rate = PlayerPrefs.GetFloat("scene_" + scene_id + "::consumable_offline_regen_rate", GameBase.get_default_offline_time_per_consumable());

            consumable_regen_rate = GameBase.calculate_consumable_rate_in_seconds(consumable_regen_rate, GameBase.get_offline_time_unit());
            // Whole intervals only, never negative; e.g. 950 seconds elapsed at 300 seconds per
            // consumable gives 3.
            int num_of_consumables_gained = Mathf.Max(0, (int)(time_elapsed / consumable_regen_rate));

            // -1 marks a count that was never saved, and such scenes are skipped.
            int current_consumables = PlayerPrefs.GetInt("scene" + scene_id + "::m_current_consumable_count", -1);
            int max_consumables = PlayerPrefs.GetInt("scene" + scene_id + "::max_consumables", this.m_max_consumables);

            // On these levels the count is written straight to PlayerPrefs; otherwise it goes
            // through the live Player.
            if (Application.loadedLevelName.Contains("MainScreen")
                || Application.loadedLevelName.Contains("Loading")
                || (Application.loadedLevelName.Contains("Bedroom") && scene_id == 1)
                || (Application.loadedLevelName.Contains("Space") && scene_id == 0))
            {
                if (current_consumables >= 0 && current_consumables < max_consumables)
                {
                    // Tops up without passing the cap; e.g. 18 of 20 with 3 gained becomes 20.
                    current_consumables = current_consumables + Mathf.Min(max_consumables - current_consumables, num_of_consumables_gained);
                    PlayerPrefs.SetInt("scene" + scene_id + "::m_current_consumable_count", current_consumables);
                }
            }
            else
            {
                if (current_consumables >= 0 && current_consumables < max_consumables)
                {
                    int num_consumables_to_add = Mathf.Min(max_consumables - current_consumables, num_of_consumables_gained);
                    Player player = Player.get_instance();
                    if (player)
                    {
                        player.increment_current_consumable(num_consumables_to_add, true);
                    }
                }
            }
            // Saved for every handled scene, so the next resume measures from now.
            PlayerPrefs.SetInt("scene" + scene_id + "::last_logoff_top", current_time.top_half);
            PlayerPrefs.SetInt("scene" + scene_id + "::last_logoff_bot", current_time.bottom_half);
        }
    }
    
    public void ask_to_quit()
    {
        // Does nothing if no object named Menu exists.
        GameObject menu = GameObject.Find("Menu");

        if (menu)
        {
            menu.SendMessage("ask_to_quit");
        }
    }

    public void hardware_button_pressed_in_machine_scene()
    {
        GameObject game_ui_manager = GameObject.Find("GameUIManager");

        if (game_ui_manager)
        {
            game_ui_manager.SendMessage("hardware_button_pressed");
        }
    }
}
