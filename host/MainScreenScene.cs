// The "MainScreen" scene: MainMenu on "Menu" with its panel manager and the panels "Welcome Screen",
// "LockedMessage" and "QuitGameMessage"; WelcomeScreen; DailyBonusManager with its screen; the machine,
// buy-machine and quit buttons; the level texts and progress bars; the ad, offer-wall, analytics and billing prefabs.
using UnityEngine;

/// <summary>
/// Builds the MainScreen scene in code: build makes every object, and each helper makes one object,
/// adds its components and hands back the piece that build later wires into MainMenu, WelcomeScreen
/// or DailyBonusManager.
/// </summary>
public static class MainScreenScene
{
	/// <summary>
	/// MainMenu is added early but its fields are set only at the end, once every progress bar,
	/// text, screen and prefab it refers to has been made; moving that Build.set earlier would
	/// leave it nothing to point at.
	/// </summary>
	public static void build()
	{
		GameObject camera = Build.obj("Main Camera", null, 0, 0, -10);
		// Unity's Camera.main finds the camera by this tag.
		camera.tag = "MainCamera";
		Build.add<Camera>(camera);

		// the plug-ins' prefabs: MainMenu instantiates each unless its object is already there
		GameObject admob = plugin<AdMobAndroidAdapter>("AdMobAndroidManager");
		GameObject tapjoy = plugin<TapjoyAndroidManager>("TapjoyAndroidManager");
		GameObject flurry = plugin<Flurry>("Flurry");
		GameObject iab = plugin<IABAndroidManager>("IABAndroidManager");

		GameObject menu = Build.obj("Menu");
		UIPanelManager panels = Build.add<UIPanelManager>(menu);
		MainMenu main_menu = Build.add<MainMenu>(menu);

		// the two machines, each with its level and its prizes progress bar
		GameObject machine_one = Build.obj("PlayMachineOneButton", menu, -1, 1);
		// This button's return is not kept because MainMenu takes machine one as a GameObject.
		// Machine two is handed over as its UIButton.
		button(machine_one, main_menu, "load_scene_one");
		TextMesh level_one = Build.text("MachineOneLevelText", menu, "1");
		UIProgressBar progress_one = progress_bar("MachineOneProgressBar", menu, "MachineOnePrizesText");

		GameObject machine_two = Build.obj("PlayMachineTwoButton", menu, 1, 1);
		UIButton machine_two_button = button(machine_two, main_menu, "load_scene_two");
		GameObject machine_two_lock = Build.obj("MachineTwoLockedSprite", machine_two);
		// The lock sprite and its text both start with their renderers disabled, so the lock is
		// hidden until something turns it on.
		Build.add<MeshRenderer>(machine_two_lock).enabled = false;
		Build.add<PackedSprite>(machine_two_lock);
		Build.text("MachineTwoLockedText", machine_two_lock, "Locked").renderer.enabled = false;
		TextMesh level_two = Build.text("MachineTwoLevelText", menu, "0");
		UIProgressBar progress_two = progress_bar("MachineTwoProgressBar", menu, "MachineTwoPrizesText");

		// This button and QuitNoButton on the quit panel both call ask_to_quit.
		button(Build.obj("QuitButton", menu, 0, -3), main_menu, "ask_to_quit");

		// the panels, one shown at a time
		GameObject welcome = panel("Welcome Screen", menu);
		// Each field name is followed by its value. The grabs bar gets a null text name, so it has
		// no text child.
		WelcomeScreen welcome_screen = Build.add<WelcomeScreen>(welcome,
			"m_consumable_name", "grab",
			"m_max_consumables", 20,
			"m_consumable_progress_bar", progress_bar("WelcomeGrabsProgressBar", welcome, null),
			"m_text_consumable_max_display", Build.text("WelcomeMaxGrabsText", welcome),
			"m_text_consumable_regen_display", Build.text("WelcomeGrabsText", welcome),
			"m_text_consumable_regen_rate_offline_display", Build.text("WelcomeOfflineRateText", welcome),
			"m_text_consumable_regen_rate_online_display", Build.text("WelcomeOnlineRateText", welcome));
		// Dismiss has the panel manager close the welcome panel rather than move to another one.
		change_panel(Build.obj("WelcomeOkButton", welcome), panels, UIBtnChangePanel.ChangeType.Dismiss);

		GameObject locked = panel("LockedMessage", menu);
		Build.text("LockedMessageText", locked, "The Space machine is locked. Buy it?");
		// Buying goes through MainMenu, not the panel's own manager.
		button(Build.obj("BuyMachineButton", locked), main_menu, "try_purchase_second_machine");
		change_panel(Build.obj("LockedCancelButton", locked), panels, UIBtnChangePanel.ChangeType.Dismiss);

		GameObject quit = panel("QuitGameMessage", menu);
		Build.text("QuitGameMessageText", quit, "Quit the game?");
		button(Build.obj("QuitYesButton", quit), main_menu, "quit_game");
		button(Build.obj("QuitNoButton", quit), main_menu, "ask_to_quit");

		// the daily bonus: its screen is shown by give_daily_bonus on a day in a row
		GameObject daily = Build.obj("DailyBonusManager");
		GameObject daily_screen = Build.obj("DailyBonusScreen", daily);
		// The five items are kept in this order: 10 coins, 5 grabs, 20 coins, 10 grabs, then 50
		// experience.
		DailyBonusManager daily_bonus = Build.add<DailyBonusManager>(daily,
			"m_daily_bonus_screen", daily_screen,
			"m_daily_bonus_text_mesh", Build.text("DailyBonusText", daily_screen),
			"m_icon_coins", icon("DailyBonusCoinsIcon", daily_screen),
			"m_icon_grabs", icon("DailyBonusGrabsIcon", daily_screen),
			"m_icon_xp", icon("DailyBonusXPIcon", daily_screen),
			"m_daily_bonus_items", new DailyBonusItem[]
			{
				daily_item(DailyBonusManager.DailyBonusType.Coins, 10),
				daily_item(DailyBonusManager.DailyBonusType.Grabs, 5),
				daily_item(DailyBonusManager.DailyBonusType.Coins, 20),
				daily_item(DailyBonusManager.DailyBonusType.Grabs, 10),
				daily_item(DailyBonusManager.DailyBonusType.Experience, 50),
			});
		// Unlike the menu buttons, this one calls into DailyBonusManager.
		button(Build.obj("HideDailyBonusButton", daily_screen), daily_bonus, "hide_daily_bonus_manager");
		// This comes after the hide button is added, so the recursive call deactivates the screen
		// together with its text, icons and button.
		daily_screen.SetActiveRecursively(false);

		// Scene one is "Bedroom" with 19 prizes and scene two is "Space" with 18. These are the
		// totals behind the "collected/total" texts.
		Build.set(main_menu,
			"m_loading_scene", "Loading",
			"m_scene_one", "Bedroom",
			"m_scene_two", "Space",
			"m_progress_bar_one", progress_one,
			"m_level_text_mesh_one", level_one,
			"m_total_prizes_for_scene_one", 19,
			"m_progress_bar_two", progress_two,
			"m_level_text_mesh_two", level_two,
			"m_total_prizes_for_scene_two", 18,
			"m_machine_one_button", machine_one,
			"m_machine_two_button", machine_two_button,
			"m_panel_manager", panels,
			"m_welcome_screen", welcome_screen,
			"m_daily_bonus_manager", daily_bonus,
			"m_admob_prefab", admob,
			"m_tapjoy_prefab", tapjoy,
			"m_flurry_prefab", flurry,
			"m_iab_prefab", iab,
			"m_space_machine_app_id", "space_machine");
	}

	/// <summary>
	/// Creates an object with a T component and returns what Build.prefab makes from it. These
	/// returned objects are what MainMenu gets as its plug-in prefabs.
	/// </summary>
	private static GameObject plugin<T>(string name) where T : Component
	{
		GameObject go = Build.obj(name);
		Build.add<T>(go);
		return Build.prefab(go);
	}

	// a button that calls method on target when tapped
	private static UIButton button(GameObject go, MonoBehaviour target, string method)
	{
		// The renderer goes on before the UIButton component, just as in change_panel,
		// progress_bar and icon.
		Build.add<MeshRenderer>(go);
		return Build.add<UIButton>(go, "scriptWithMethodToInvoke", target, "methodToInvoke", method);
	}

	// a button that has the panel manager change its panel
	private static UIBtnChangePanel change_panel(GameObject go, UIPanelManager manager, UIBtnChangePanel.ChangeType change)
	{
		Build.add<MeshRenderer>(go);
		// panelManager and changeType are given by name, in the same name and value pairs as
		// Build.set.
		return Build.add<UIBtnChangePanel>(go, "panelManager", manager, "changeType", change);
	}

	/// <summary>
	/// Every panel is a child of the object passed in, here always "Menu", which holds the
	/// UIPanelManager.
	/// </summary>
	private static GameObject panel(string name, GameObject manager)
	{
		GameObject go = Build.obj(name, manager);
		Build.add<UIPanel>(go);
		return go;
	}

	// a progress bar, with the text child that MainMenu writes "collected/total" into
	private static UIProgressBar progress_bar(string name, GameObject parent, string text_name)
	{
		GameObject go = Build.obj(name, parent);
		Build.add<MeshRenderer>(go);
		UIProgressBar bar = Build.add<UIProgressBar>(go);
		// Only the two machine bars pass a name here. The welcome bar passes null and gets no
		// text.
		if (text_name != null)
		{
			Build.text(text_name, go);
		}
		return bar;
	}

	private static PackedSprite icon(string name, GameObject parent)
	{
		GameObject go = Build.obj(name, parent);
		Build.add<MeshRenderer>(go);
		return Build.add<PackedSprite>(go);
	}

	private static DailyBonusItem daily_item(DailyBonusManager.DailyBonusType type, int amount)
	{
		DailyBonusItem item = new DailyBonusItem();
		// The type and amount are set by field name through Build.set, the same way as the
		// components' fields.
		Build.set(item, "m_bonus_type", type, "m_amount", amount);
		return item;
	}
}
