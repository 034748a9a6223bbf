/*
 * Runs the in-game shop screen. init gathers the ShopItem buttons, help buttons and UI panels
 * under this object, wires their input, and restores each item's unlocked state from
 * m_saved_unlocks. A tap on a coin-priced item goes through try_to_purchase_item to a confirm or
 * cannot-afford popup; confirm_purchase_item then spends coins, unlocks or invokes the item, and
 * starts a timed success popup that also saves unlocks to PlayerPrefs. A tap on a store item
 * starts an IABAndroid purchase and blocks further shop taps until purchase_complete or
 * purchase_failed clears m_processing_shop_request. m_currently_selected_item and the icon clone
 * m_currently_selected_icon are shared by all the popup steps.
 */
using System;
using System.Collections;
using UnityEngine;

public class ShopScreen : MonoBehaviour
{
    public ShopScreen()
    {
    }

    /// <summary>
    /// Unlock-once items take their state from m_saved_unlocks as it stands at this call, so data
    /// that load_instance_data loads later is not pushed to them.
    /// </summary>
    public void init(GameUIManager gui_manager, LevelManager level_manager)
    {
        // The whole hierarchy is switched on first because GetComponentsInChildren without its
        // includeInactive argument skips inactive objects. The two lines at the end hide every
        // child again but leave this root object itself active.
        base.gameObject.SetActiveRecursively(true);
        this.m_shop_buttons = base.gameObject.GetComponentsInChildren<ShopItem>();
        this.m_child_ui_panels = base.gameObject.GetComponentsInChildren<UIPanelBase>();
        this.m_shop_help_buttons = base.gameObject.GetComponentsInChildren<ShopHelp>();
        // shop_open_set_up runs each time the UI manager switches to the shop panel, refreshing
        // item states and counters.
        gui_manager.register_panel_change_delegate(new GameUIManager.PanelChangeDelegate(this.shop_open_set_up), GameUIManager.PanelChange.PANEL_SHOP);
        if (this.m_shop_buttons.Length <= 0)
        {
            Debug.LogError("ShopScreen: no ShopItems in children");
        }
        // Every panel, every button inside those panels and every scroll list also reports to
        // on_any_input, so a rightward swipe anywhere on the shop can leave it.
        foreach (UIPanelBase panel in this.m_child_ui_panels)
        {
            panel.AddInputDelegate(new EZInputDelegate(this.on_any_input));
            foreach (UIButton button in panel.gameObject.GetComponentsInChildren<UIButton>())
            {
                button.AddInputDelegate(new EZInputDelegate(this.on_any_input));
            }
        }
        foreach (UIScrollList list in base.gameObject.GetComponentsInChildren<UIScrollList>())
        {
            list.AddInputDelegate(new EZInputDelegate(this.on_any_input));
        }
        foreach (ShopItem item in this.m_shop_buttons)
        {
            // An unlock-once item looks up its owned flag in the uint128 for its unlock type,
            // using its identifier as the bit index; other items start as not owned.
            if (item.does_unlock_once())
            {
                if (!item.uses_storekit())
                {
                    int index = (int) item.get_unlock_type();
                    if (!MathHelper.within(index, 0, this.m_saved_unlocks.Length))
                    {
                        Debug.LogError("ShopScreen: index out of bounds on unlock type, item: " + item);
                    }
                    item.init(this.m_saved_unlocks[index].get_index(item.get_unlocked_identifier()), level_manager);
                }
                else
                {
                    Debug.LogError("StoreKitItem (" + item + ") should never have \"unlock_once\" set.");
                }
            }
            else
            {
                item.init(false, level_manager);
            }
            // All shop buttons share ButtonDelegate, which tells them apart by comparing
            // ptr.targetObj.
            item.get_shop_button().AddInputDelegate(new EZInputDelegate(this.ButtonDelegate));
        }
        foreach (ShopHelp help in this.m_shop_help_buttons)
        {
            help.init();
            help.get_shop_help_button().AddInputDelegate(new EZInputDelegate(this.ButtonHelpDelegate));
        }
        base.gameObject.SetActiveRecursively(false);
        base.gameObject.active = true;
        // on_any_input uses this manager to bring in the main panel.
        this.m_game_ui_manager = gui_manager;
    }

    /// <summary>
    /// All input is ignored while a store purchase is pending, including the pressed-state update.
    /// The loop finds the item whose button sent the event and passes ptr.active to that item's
    /// SetActive.
    /// </summary>
    private void ButtonDelegate(ref POINTER_INFO ptr)
    {
        if (!this.m_processing_shop_request)
        {
            int index = 0;
            while (index < this.m_shop_buttons.Length)
            {
                if (ptr.targetObj == this.m_shop_buttons[index].get_shop_button())
                {
                    this.m_shop_buttons[index].SetActive(ptr.active);
                    break;
                }
                index++;
            }
            // On a tap, a store item is sent to the Android billing call with its product id and
            // remembered so purchase_complete can disable its button. Loading animation 0 plays
            // until purchase_complete stops it or purchase_failed switches to animation 1.
            // Coin-priced items go through try_to_purchase_item instead.
            if ((ptr.evt == POINTER_INFO.INPUT_EVENT.TAP) && (ptr.targetObj == this.m_shop_buttons[index].get_shop_button()))
            {
                if (this.m_shop_buttons[index].uses_storekit())
                {
                    this.m_currently_selected_item = this.m_shop_buttons[index];
                    IABAndroid.purchaseProduct(this.m_shop_buttons[index].get_product_id());
                    this.m_processing_shop_request = true;
                    if (this.m_loading_sprite)
                    {
                        this.m_loading_sprite.PlayAnim(0);
                    }
                }
                else
                {
                    this.try_to_purchase_item(this.m_shop_buttons[index]);
                }
            }
        }
    }

    private void ButtonHelpDelegate(ref POINTER_INFO ptr)
    {
        // index starts at Length as a "no match" value. The loop hides every help panel except the
        // tapped one, records its position, and then shows it. With three helps and the second one
        // tapped, helps 0 and 2 are hidden and help 1 is shown.
        int index = this.m_shop_help_buttons.Length;
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
            for (int i = 0; i < this.m_shop_help_buttons.Length; i++)
            {
                if (ptr.targetObj != this.m_shop_help_buttons[i].get_shop_help_button())
                {
                    this.m_shop_help_buttons[i].hideHelp();
                }
                else
                {
                    index = i;
                }
            }
            if (index < this.m_shop_help_buttons.Length)
            {
                this.m_shop_help_buttons[index].showHelp();
            }
        }
    }

    /// <summary>
    /// Closes the confirm popup and destroys the icon clone made by set_up_icon, so the next
    /// selection starts with no leftover icon.
    /// </summary>
    public void cancel_purchase_item()
    {
        SoundManager manager = SoundManager.get_instance();
        if (manager)
        {
            manager.play_sound(SoundItem.SoundEnum.SOUND_CANCEL, false);
        }
        if (this.m_confirm_purchase_item_screen && this.m_confirm_purchase_item_screen.active)
        {
            this.m_confirm_purchase_item_screen.SetActiveRecursively(false);
        }
        if (this.m_currently_selected_icon)
        {
            UnityEngine.Object.Destroy(this.m_currently_selected_icon);
            this.m_currently_selected_icon = null;
        }
    }

    public void confirm_purchase_item()
    {
        // Acts only while the confirm popup is showing, and checks affordability again with
        // can_spend_bonus_currency_amount before spending.
        if (this.m_confirm_purchase_item_screen && this.m_confirm_purchase_item_screen.active)
        {
            Player instance = Player.get_instance();
            SoundManager sound_manager = SoundManager.get_instance();
            if (instance && instance.can_spend_bonus_currency_amount(this.m_currently_selected_item.get_currency_cost()))
            {
                instance.actually_spend_amount(this.m_currently_selected_item.get_currency_cost());
                // Listeners are notified after the coins are spent and before the item takes
                // effect.
                this.activate_shop_item_purchased_delegate(this.m_currently_selected_item);
                if (sound_manager)
                {
                    sound_manager.play_sound(SoundItem.SoundEnum.SOUND_PURCHASE_SOUND, false);
                }
                // A repeatable item runs its invoke_method on each purchase. An unlock-once item
                // is marked owned, switched on and has its bit set in m_saved_unlocks, which
                // display_purchase_successful then writes to PlayerPrefs.
                if (!this.m_currently_selected_item.does_unlock_once())
                {
                    this.m_currently_selected_item.invoke_method();
                }
                else
                {
                    this.m_currently_selected_item.set_unlock_state(true);
                    this.m_currently_selected_item.turn_on();
                    this.m_saved_unlocks[(int) this.m_currently_selected_item.get_unlock_type()].set_index(this.m_currently_selected_item.get_unlocked_identifier(), true);
                }
                base.StartCoroutine(this.display_purchase_successful());
            }
            // The popup closes whether or not the purchase went through; if the coins could not be
            // spent, nothing else happens.
            this.m_confirm_purchase_item_screen.SetActiveRecursively(false);
        }
    }

    /// <summary>
    /// Dismisses the cannot-afford popup with the OK sound and destroys the icon clone if one was
    /// shown.
    /// </summary>
    public void deactivate_cannot_afford_screen()
    {
        SoundManager manager = SoundManager.get_instance();
        if (manager)
        {
            manager.play_sound(SoundItem.SoundEnum.SOUND_OK, false);
        }
        if (this.m_cannot_afford_item_screen)
        {
            this.m_cannot_afford_item_screen.SetActiveRecursively(false);
        }
        if (this.m_currently_selected_icon)
        {
            UnityEngine.Object.Destroy(this.m_currently_selected_icon);
            this.m_currently_selected_icon = null;
        }
    }

    /// <summary>
    /// Called at the end of display_purchase_successful; it also destroys the icon clone.
    /// </summary>
    public void deactivate_purchase_successful()
    {
        if (this.m_purchase_successful_screen.active)
        {
            this.m_purchase_successful_screen.SetActiveRecursively(false);
        }
        if (this.m_currently_selected_icon)
        {
            UnityEngine.Object.Destroy(this.m_currently_selected_icon);
            this.m_currently_selected_icon = null;
        }
    }

    /// <summary>
    /// Runs as a coroutine started from confirm_purchase_item. Counters are refreshed first so the
    /// spent coins show at once.
    /// </summary>
    private System.Collections.IEnumerator display_purchase_successful()
    {
        this.update_level_and_coin_amount();
        if (this.m_purchase_successful_screen)
        {
            if (this.m_purchase_successful_text_mesh)
            {
                // The text reads the success prefix, a line break, then the product name.
                this.m_purchase_successful_text_mesh.text = this.m_purchase_successful_prefix + "\n" + this.m_currently_selected_item.get_product_name();
            }
            this.m_purchase_successful_screen.SetActiveRecursively(true);
            // The icon clone moves from the confirm popup's slot to the success popup's slot,
            // keeping its scale and depth.
            if (this.m_currently_selected_icon)
            {
                this.m_currently_selected_icon.transform.parent = this.m_purchase_successful_icon_location;
                this.m_currently_selected_icon.transform.localPosition = Vector3.zero;
            }
            // Unlocks are saved under the current scene number, using the key scheme of
            // save_instance_data.
            GameBase game = GameBase.get_instance();
            if (game)
            {
                this.save_instance_data(game.get_scene_number());
            }
            // Waits m_display_success_time seconds (2 by default) before hiding the popup. With no
            // success screen assigned, the coroutine ends at once.
            yield return new WaitForSeconds(this.m_display_success_time);
            this.deactivate_purchase_successful();
        }
        yield break;
    }

    /// <summary>
    /// Searches by reference over the panels gathered by init; returns false before init has run.
    /// </summary>
    public bool is_shop_panel(UIPanelBase panel)
    {
        if (this.m_child_ui_panels != null)
        {
            int index = 0;
            while (index < this.m_child_ui_panels.Length)
            {
                if (panel == this.m_child_ui_panels[index])
                {
                    return true;
                }
                index++;
            }
        }
        return false;
    }

    /// <summary>
    /// A drag counts as a swipe when its horizontal movement in one frame, in viewport units,
    /// exceeds DRAG_SPEED_THRESHOLD_FOR_SWITCHING times the frame time. Subtracting the viewport
    /// point of the screen origin turns the converted delta into a pure distance. At 60 frames per
    /// second the limit is 3 × 0.0167 ≈ 0.05, so for a camera covering a 1024-pixel-wide screen a
    /// rightward move of more than about 51 pixels in one frame brings in MainPanel. Leftward drags
    /// never switch panels.
    /// </summary>
    private void on_any_input(ref POINTER_INFO ptr)
    {
        if ((ptr.evt == POINTER_INFO.INPUT_EVENT.DRAG) && this.m_gui_camera)
        {
            Vector3 viewport_delta = this.m_gui_camera.ScreenToViewportPoint(ptr.inputDelta);
            Vector3 viewport_origin = this.m_gui_camera.ScreenToViewportPoint(Vector3.zero);
            if ((viewport_delta - viewport_origin).x > (DRAG_SPEED_THRESHOLD_FOR_SWITCHING * Time.deltaTime))
            {
                if (this.m_game_ui_manager)
                {
                    this.m_game_ui_manager.BringIn("MainPanel", UIPanelManager.MENU_DIRECTION.Forwards);
                }
            }
        }
    }

    /// <summary>
    /// Called with the product id of a finished store purchase, and each id grants its own reward.
    /// Remove ads and second machine disable the selected item's button once their manager or game
    /// is found. The coins id adds 1500 (0x5dc) bonus currency, and each grabs id adds its count of
    /// premium consumables (0x19 is 25). An id that matches none grants nothing, but the loading
    /// animation still stops and the pending flag is cleared so the shop takes taps again.
    /// </summary>
    public void purchase_complete(string item_id)
    {
        Player instance = Player.get_instance();
        if (item_id.Equals(s_remove_ads))
        {
            GameUIManager manager = GameUIManager.get_instance();
            if (manager)
            {
                manager.set_ads_permanently_disabled();
                this.m_currently_selected_item.get_shop_button().controlIsEnabled = false;
            }
        }
        else if (item_id.Equals(s_second_machine))
        {
            GameClawz clawz = (GameClawz) GameBase.get_instance();
            if (clawz)
            {
                clawz.activate_second_machine();
                this.m_currently_selected_item.get_shop_button().controlIsEnabled = false;
            }
        }
        else if (item_id.Equals(s_coins_1500))
        {
            if (instance)
            {
                instance.change_current_bonus_currency(0x5dc, false, false);
                this.update_level_and_coin_amount();
            }
        }
        else if (item_id.Equals(s_grabs_25))
        {
            if (instance)
            {
                instance.increment_premium_consumables(0x19, true);
            }
        }
        else if (item_id.Equals(s_grabs_150))
        {
            if (instance)
            {
                instance.increment_premium_consumables(150, true);
            }
        }
        else if (item_id.Equals(s_grabs_350))
        {
            if (instance)
            {
                instance.increment_premium_consumables(350, true);
            }
        }
        else if (item_id.Equals(s_grabs_850) && instance)
        {
            instance.increment_premium_consumables(850, true);
        }
        if (this.m_loading_sprite)
        {
            this.m_loading_sprite.StopAnim();
        }
        this.m_processing_shop_request = false;
    }

    /// <summary>
    /// Adds ordinary consumables and refreshes the counters; logs an error when no player exists.
    /// </summary>
    public void apply_purchase(int number_of_consumables)
    {
        Player instance = Player.get_instance();
        if (!instance)
        {
            Debug.LogError("Can't find player");
        }
        else
        {
            instance.increment_current_consumable(number_of_consumables, false);
            this.update_level_and_coin_amount();
        }
    }

    /// <summary>
    /// Switches the loading sprite to animation 1 and clears the pending flag so shop taps are
    /// accepted again; no reward is given.
    /// </summary>
    public void purchase_failed()
    {
        Debug.Log("called purchase failed with: " + this.m_currently_selected_item);
        if (this.m_loading_sprite)
        {
            this.m_loading_sprite.PlayAnim(1);
        }
        this.m_processing_shop_request = false;
    }

    /// <summary>
    /// Listeners are combined into one multicast delegate, and
    /// activate_shop_item_purchased_delegate calls each of them with the purchased item.
    /// </summary>
    public void register_shop_item_purchased_delegate(ShopItemPurchasedDelegate shop_item_purchased_delegate)
    {
        this.m_shop_item_purchased_delegates = (ShopItemPurchasedDelegate) Delegate.Combine(this.m_shop_item_purchased_delegates, shop_item_purchased_delegate);
    }

    /// <summary>
    /// Writes four words per unlock type, walking the enum from UNLOCK_BACKGROUND up to but not
    /// including UNLOCK_SIZE. The key uses the enum name, so scene 3, UNLOCK_BACKGROUND, word 0
    /// gives "Store3::UNLOCK_BACKGROUND::0". load_instance_data reads the same keys.
    /// </summary>
    public void save_instance_data(int scene)
    {
        ShopItemUnlocked.UnlockTypes unlock = ShopItemUnlocked.UnlockTypes.UNLOCK_BACKGROUND;
        while (unlock != ShopItemUnlocked.UnlockTypes.UNLOCK_SIZE)
        {
            for (int i = 0; i < 4; i++)
            {
                PlayerPrefs.SetInt("Store" + scene + "::" + unlock + "::" + i, (int) this.m_saved_unlocks[(int) unlock].value_array[i]);
            }
            unlock++;
        }
    }

    /// <summary>
    /// Disables the second-machine button once that machine is owned.
    /// </summary>
    public void second_machine_unlocked()
    {
        if (this.m_unlock_second_machine_item)
        {
            this.m_unlock_second_machine_item.get_shop_button().controlIsEnabled = false;
        }
    }

    /// <summary>
    /// Non-store items refresh against the player's current level; store items are skipped. Does
    /// nothing before init has filled m_shop_buttons or when there is no player.
    /// </summary>
    public void shop_open_set_up()
    {
        Player instance = Player.get_instance();
        if ((this.m_shop_buttons != null) && instance)
        {
            for (int i = 0; i < this.m_shop_buttons.Length; i++)
            {
                if (this.m_shop_buttons[i] && !this.m_shop_buttons[i].uses_storekit())
                {
                    this.m_shop_buttons[i].shop_open_set_up(instance.get_current_level());
                }
            }
            this.update_level_and_coin_amount();
        }
    }

    /// <summary>
    /// Writes the player's level and bonus currency as plain decimal text into every assigned text
    /// mesh.
    /// </summary>
    public void update_level_and_coin_amount()
    {
        Player instance = Player.get_instance();
        if (instance)
        {
            if (this.m_store_level_count != null)
            {
                foreach (TextMesh mesh in this.m_store_level_count)
                {
                    mesh.text = string.Empty + instance.get_current_level();
                }
            }
            if (this.m_store_coin_count != null)
            {
                foreach (TextMesh mesh in this.m_store_coin_count)
                {
                    mesh.text = string.Empty + instance.get_current_bonus_currency();
                }
            }
        }
    }

    /// <summary>
    /// Shows the cannot-afford popup and moves any icon clone into its slot; the caller sets the
    /// message text afterwards.
    /// </summary>
    public void activate_cannot_afford_screen()
    {
        if (this.m_cannot_afford_item_screen)
        {
            this.m_cannot_afford_item_screen.SetActiveRecursively(true);
            if (this.m_currently_selected_icon)
            {
                this.m_currently_selected_icon.transform.parent = this.m_cannot_afford_icon_location;
                this.m_currently_selected_icon.transform.localPosition = Vector3.zero;
            }
        }
    }

    /// <summary>
    /// The null check covers the case of no listeners, because removing the last one leaves the
    /// field null.
    /// </summary>
    private void activate_shop_item_purchased_delegate(ShopItem shop_item)
    {
        if (this.m_shop_item_purchased_delegates != null)
        {
            this.m_shop_item_purchased_delegates(shop_item);
        }
    }

    /// <summary>
    /// Builds the question from the prefix, a line break, the product name and "?". The item is
    /// remembered only when the confirm screen exists, which confirm_purchase_item also requires.
    /// </summary>
    private void display_confirm_purchase_item(ShopItem shop_item)
    {
        if (this.m_confirm_purchase_item_screen)
        {
            if (this.m_item_description_text_mesh)
            {
                this.m_item_description_text_mesh.text = this.m_confirm_purchase_prefix + "\n" + shop_item.get_product_name() + "?";
            }
            this.set_up_icon(shop_item);
            this.m_confirm_purchase_item_screen.SetActiveRecursively(true);
            this.m_currently_selected_item = shop_item;
        }
    }

    /// <summary>
    /// Fresh uint128 values replace every entry before loading, and a missing key reads as 0, so
    /// unsaved unlocks start off. The remove-ads and second-machine items are set up as not owned,
    /// and their buttons stay enabled only while ads are still on or the second machine is still
    /// locked.
    /// </summary>
    public void load_instance_data(int scene, bool ads_disabled)
    {
        for (int i = 0; i < this.m_saved_unlocks.Length; i++)
        {
            this.m_saved_unlocks[i] = new uint128();
        }
        ShopItemUnlocked.UnlockTypes unlock = ShopItemUnlocked.UnlockTypes.UNLOCK_BACKGROUND;
        while (unlock != ShopItemUnlocked.UnlockTypes.UNLOCK_SIZE)
        {
            for (int j = 0; j < 4; j++)
            {
                this.m_saved_unlocks[(int) unlock].value_array[j] = (uint) PlayerPrefs.GetInt("Store" + scene + "::" + unlock + "::" + j, 0);
            }
            unlock++;
        }
        if (this.m_remove_ads_item && (this.m_remove_ads_item.get_IAP_purchase_type() == ShopItem.IAP_purchase_type.IAP_REMOVE_ADS))
        {
            this.m_remove_ads_item.init(false, null);
            this.m_remove_ads_item.get_shop_button().controlIsEnabled = !ads_disabled;
        }
        if (this.m_unlock_second_machine_item && (this.m_unlock_second_machine_item.get_IAP_purchase_type() == ShopItem.IAP_purchase_type.IAP_SECOND_MACHINE))
        {
            GameClawz clawz = (GameClawz) GameBase.get_instance();
            if (clawz)
            {
                this.m_unlock_second_machine_item.init(false, null);
                this.m_unlock_second_machine_item.get_shop_button().controlIsEnabled = !clawz.is_second_machine_unlocked();
            }
        }
    }

    /// <summary>
    /// Removes one registration; removing a delegate that was never added leaves the list
    /// unchanged.
    /// </summary>
    public void unregister_shop_item_purchased_delegate(ShopItemPurchasedDelegate shop_item_purchased_delegate)
    {
        this.m_shop_item_purchased_delegates = (ShopItemPurchasedDelegate) Delegate.Remove(this.m_shop_item_purchased_delegates, shop_item_purchased_delegate);
    }

    /// <summary>
    /// Clones the item's main icon into the confirm popup's icon slot, resets its position and
    /// rotation, and shrinks it to 65% of the prefab's scale. This screen owns the clone, and
    /// whichever popup is dismissed destroys it.
    /// </summary>
    private void set_up_icon(ShopItem shop_item)
    {
        if (this.m_confirm_purchase_icon_location)
        {
            GameObject main_icon = shop_item.get_main_icon();
            if (main_icon)
            {
                this.m_currently_selected_icon = (GameObject) UnityEngine.Object.Instantiate(main_icon);
                if (this.m_currently_selected_icon)
                {
                    this.m_currently_selected_icon.transform.parent = this.m_confirm_purchase_icon_location;
                    this.m_currently_selected_icon.transform.localPosition = Vector3.zero;
                    this.m_currently_selected_icon.transform.localRotation = Quaternion.Euler(Vector3.zero);
                    this.m_currently_selected_icon.transform.localScale *= 0.65f;
                    // UISettings is disabled before its Start runs, so it does not apply its own
                    // depth over the DEPTH_UI7 set just below.
                    UISettings ui_settings = this.m_currently_selected_icon.GetComponent<UISettings>();
                    if (ui_settings)
                    {
                        ui_settings.enabled = false;
                    }
                    DepthManager.setup_render_queue(this.m_currently_selected_icon, DepthManager.DepthValues.DEPTH_UI7);
                }
            }
        }
    }

    /// <summary>
    /// Chooses the popup. Message 1 shows when is_item_level_unlocked is true and message 2 when
    /// is_item_trade_unlocked is true. Otherwise the confirm popup shows if the player has enough
    /// bonus currency, or else message 0 shows with the item's icon. The indexes follow the
    /// cannot_afford_text order (Money_Locked 0, Level_Locked 1, Trade_Locked 2), so
    /// m_cannot_afford_messages needs at least three entries.
    /// </summary>
    private void try_to_purchase_item(ShopItem shop_item)
    {
        if (shop_item.is_item_level_unlocked())
        {
            this.activate_cannot_afford_screen();
            this.m_cannot_afford_textmesh.text = this.m_cannot_afford_messages[1];
        }
        else if (shop_item.is_item_trade_unlocked())
        {
            this.activate_cannot_afford_screen();
            this.m_cannot_afford_textmesh.text = this.m_cannot_afford_messages[2];
        }
        else
        {
            Player instance = Player.get_instance();
            if (instance && (shop_item.get_currency_cost() <= instance.get_current_bonus_currency()))
            {
                this.display_confirm_purchase_item(shop_item);
            }
            else
            {
                this.set_up_icon(shop_item);
                this.activate_cannot_afford_screen();
                this.m_cannot_afford_textmesh.text = this.m_cannot_afford_messages[0];
            }
        }
    }

    /// <summary>
    /// Threshold in viewport widths per second for the swipe test in on_any_input.
    /// </summary>
    private const float DRAG_SPEED_THRESHOLD_FOR_SWITCHING = 3f;
    /// <summary>
    /// Store product ids compared in purchase_complete.
    /// </summary>
    private static string s_coins_1500 = "s_coins_1500";
    private static string s_grabs_150 = "s_grabs_150";
    private static string s_grabs_25 = "s_grabs_25";
    private static string s_grabs_350 = "s_grabs_350";
    private static string s_grabs_850 = "s_grabs_850";
    private static string s_remove_ads = "s_remove_ads";
    private static string s_second_machine = "s_second_machine";
    [SerializeField]
    private float m_display_success_time = 2f;
    private GameUIManager m_game_ui_manager;
    [SerializeField]
    private Camera m_gui_camera;
    [SerializeField]
    private TextMesh[] m_store_coin_count;
    [SerializeField]
    private TextMesh[] m_store_level_count;
    [SerializeField]
    private PackedSprite m_loading_sprite;
    [SerializeField]
    private UnityEngine.GameObject m_confirm_purchase_item_screen;
    [SerializeField]
    private Transform m_confirm_purchase_icon_location;
    [SerializeField]
    private UnityEngine.GameObject m_cannot_afford_item_screen;
    [SerializeField]
    private Transform m_cannot_afford_icon_location;
    [SerializeField]
    private TextMesh m_cannot_afford_textmesh;
    [SerializeField]
    private string[] m_cannot_afford_messages;
    [SerializeField]
    private string m_confirm_purchase_prefix = "Are you sure you want\nto spend coins on ";
    [SerializeField]
    private TextMesh m_item_description_text_mesh;
    [SerializeField]
    private ShopItem m_remove_ads_item;
    private ShopItemPurchasedDelegate m_shop_item_purchased_delegates;
    private ShopItem[] m_shop_buttons;
    private UIButton m_return_button;
    private ShopHelp[] m_shop_help_buttons;
    /// <summary>
    /// True from a store purchase request until purchase_complete or purchase_failed.
    /// </summary>
    private bool m_processing_shop_request;
    private ShopItem m_currently_selected_item;
    /// <summary>
    /// Clone made by set_up_icon; the popup that is dismissed destroys it and clears this field.
    /// </summary>
    private GameObject m_currently_selected_icon;
    [SerializeField]
    private GameObject m_purchase_successful_screen;
    [SerializeField]
    private Transform m_purchase_successful_icon_location;
    [SerializeField]
    private TextMesh m_purchase_successful_text_mesh;
    [SerializeField]
    private string m_purchase_successful_prefix = "You have successfully\npurchased";
    /// <summary>
    /// One uint128 per unlock type, indexed by the enum value; each holds four words of owned
    /// flags, one bit per identifier.
    /// </summary>
    private uint128[] m_saved_unlocks = new uint128[7];
    [SerializeField]
    private ShopItem m_unlock_second_machine_item;
    private UIPanelBase[] m_child_ui_panels;

    /// <summary>
    /// The order matches the indexes into m_cannot_afford_messages used by try_to_purchase_item.
    /// </summary>
    public enum cannot_afford_text
    {
        Money_Locked,
        Level_Locked,
        Trade_Locked,
        Time_Locked
    }

    public delegate void ShopItemPurchasedDelegate(ShopItem shop_item);
}
