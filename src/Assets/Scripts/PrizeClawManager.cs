/*
 * Drives a claw-machine claw through a state machine held in m_moving, advanced by an externally
 * called per-frame update(move_direction) that uses Time.deltaTime. init must run first: it
 * allocates the event table, builds the item container and hooks UI pause and unpause callbacks.
 * drop_claw starts a descent over the play area; at the bottom the claw closes, attaches an item
 * (spawning a coin if nothing is held) and rises. The rise, and the return to the basket, each run
 * a do_fall_check coroutine that may drop the item. Phase changes are reported through delegates
 * indexed by ClawEventEnum, and toggle_claw swaps claw models, with the choice and counters
 * persisted in PlayerPrefs.
 */
using UnityEngine;
using System.Collections;

public class PrizeClawManager : MonoBehaviour
{
    /// <summary>
    /// World Y at which the detached UFO mesh is pinned each frame while it follows the claw's x
    /// and z.
    /// </summary>
    private const float UFO_MESH_FILTER_POSITION_Y = 1.47318f;
    /// <summary>
    /// Compared against sqrMagnitude, so it is a squared distance: 0.001 means arrival within about
    /// 0.0316 units horizontally.
    /// </summary>
    private const float BASKET_MOVE_TOLERANCE = 0.001f;
    // called when the claw is close to the basket - not actually over the basket, so that you have an easier time grabbing the item
    private const float LERP_FACTOR_FROM_OVER_TO_NEAR = 0.9f;
    /// <summary>
    /// Caps the joystick factor for vertical moves and rise-phase fall-check timing: a joystick
    /// factor of 2.5 yields 1.75, while 1.2 passes through unchanged.
    /// </summary>
    private const float c_rise_drop_speed_modifier_cap = 1.75f;
    // instability affects this
    private const float c_number_of_seconds_per_shake = 0.25f;
    // instability affects this
    private const float c_max_angle_of_rotation = 30.0f;

    /// <summary>
    /// Set by the first Awake only; get_instance returns it.
    /// </summary>
    private static PrizeClawManager s_instance = null;

    public delegate void ClawCallback();
    /// <summary>
    /// Each value except CLAW_SIZE indexes m_claw_dropped_events. CLAW_SIZE is the array length and
    /// is rejected by register and unregister, so it must stay last.
    /// </summary>
    public enum ClawEventEnum
    {
        CLAW_LOWERING = 0,
        CLAW_GRABBED,
        CLAW_DROPPED_ITEM,
        CLAW_ITEM_SHAKE,
        CLAW_RETURNED,
        CLAW_SIZE
    }

    /// <summary>
    /// Current phase of the claw in m_moving. MOVE_PAUSED keeps the interrupted phase in
    /// m_paused_movement. MOVE_CANNOT_GRAB, MOVE_WAITING and MOVE_STOPPED do nothing in update and
    /// are left only by coroutines, Invoke or outside calls.
    /// </summary>
    private enum MovementEnum
    {
        MOVE_NONE = 0,
        MOVE_MOVING,
        MOVE_RAISE,
        MOVE_DOWN,
        MOVE_CANNOT_GRAB,
        MOVE_WAITING,
        MOVE_WAITING_FOR_GRAB,
        MOVE_WAITING_FOR_DROP,
        MOVE_MOVING_TO_BASKET,
        MOVE_MOVING_TO_SPOT,
        MOVE_STOPPED,
        MOVE_PAUSED
    }

    /// <summary>
    /// Scene claw used when m_current_claw_idx is -1; it is deactivated, not destroyed, when an
    /// unlockable claw replaces it.
    /// </summary>
    [SerializeField] private PrizeClaw                          m_machine_default_claw  = null;
    /// <summary>
    /// Prefabs cloned by toggle_claw; an index into this array is what gets saved per scene.
    /// </summary>
    [SerializeField] private PrizeClaw[]                        m_unlockable_prize_claws = null;
    [SerializeField] private RopeDraw                           m_rope = null;
    private PrizeClaw                                           m_current_claw = null;
    /// <summary>
    /// -1 means the default claw is active; otherwise it is the index of the unlockable claw
    /// currently instantiated.
    /// </summary>
    private int                                                 m_current_claw_idx = -1;
    [SerializeField] private UIActionBtn                        m_grab_button = null;
    [SerializeField] private ShopItem                           m_cheapest_grabs_item_in_shop = null;
    /// <summary>
    /// Passed to Mathf.Clamp as the maximum for x and z during joystick and basket moves;
    /// m_near_left is the minimum.
    /// </summary>
    [SerializeField] private Transform                          m_far_right                   = null;
    [SerializeField] private Transform                          m_near_left                   = null;
    /// <summary>
    /// The claw counts as over the play area, rather than the basket, when its x or its z exceeds
    /// this point's; only there can it drop or the grab button be enabled.
    /// </summary>
    [SerializeField] private Transform                          m_over_basket                 = null;
    /// <summary>
    /// A drop made with x or z below this point marks the grab so the return trip runs one fewer
    /// fall check.
    /// </summary>
    [SerializeField] private Transform                          m_check_minus_one_zone        = null;
    /// <summary>
    /// Falls back to this object's transform in init; new claws and the item container are parented
    /// here.
    /// </summary>
    [SerializeField] private Transform                          m_claw_parent = null;

    /// <summary>
    /// Top of travel, captured once in init; drop targets and the rise end are measured from it.
    /// </summary>
    private float                                               m_start_y_value              = 0.0f;
    /// <summary>
    /// Descent stops once y falls below this, and the rise stops once y exceeds it.
    /// </summary>
    private float                                               m_target_y_value             = 0.0f;
    /// <summary>
    /// Starting instability for a rise, computed by set_grab_accuracy or set_force_grab. It is
    /// zeroed when a coin is spawned into an empty claw.
    /// </summary>
    private float                                               m_grab_accuracy              = 0.0f;
    private float                                               m_premium_drop_modifier      = 1.0f;
    private float                                               m_bonus_drop_modifier        = 1.0f;
    /// <summary>
    /// Scales horizontal, basket and spot speeds directly. Vertical speed and rise fall-check
    /// timing use it only through the 1.75 cap.
    /// </summary>
    private float                                               m_joystick_speed_facter      = 1.0f;
    private float                                               m_fast_claw_facter           = 1.0f;
    private int                                                 m_times_moved_claw           = 0;
    /// <summary>
    /// Counter values at load time, so has_*_this_game can tell whether the counter changed since
    /// load.
    /// </summary>
    private int                                                 m_start_times_moved          = 0;
    private int                                                 m_times_grabbed              = 0;
    private int                                                 m_start_times_grabbed        = 0;
    private bool                                                m_can_grab                   = true;
    private MovementEnum                                        m_moving                     = MovementEnum.MOVE_NONE;
    private MovementEnum                                        m_paused_movement            = MovementEnum.MOVE_NONE;
    private Player                                              m_player_ref                 = null;
    /// <summary>
    /// One multicast delegate per ClawEventEnum value; it stays null until init, and while null all
    /// register and activate calls are ignored.
    /// </summary>
    private ClawCallback                                        []m_claw_dropped_events      = null;
    private float                                               m_sqrt_2                     = Mathf.Sqrt(2.0f);
    /// <summary>
    /// Set from do_fall_checks in return_to_basket, and only when something is held. When true,
    /// handle_move_to_basket ends at once if the claw is empty.
    /// </summary>
    private bool                                                m_can_stop_before_reaching_basket = true;
    /// <summary>
    /// Parent for held items, kept at the claw's grab position; dangle_object_coroutine tilts it to
    /// swing the item.
    /// </summary>
    private GameObject                                          m_object_container           = null;
    private float                                               m_how_long_to_wait_for_attach = 0.25f;
    /// <summary>
    /// Indexed by the held item's ItemWeight cast to int, so it needs an entry for every weight and
    /// must be set before a fall check meets a held item.
    /// </summary>
    private float                                               []m_item_weights             = null;
    /// <summary>
    /// While m_times_grabbed is at or below this, a roll that pushes instability over 1 never drops
    /// the item.
    /// </summary>
    private int                                                 m_number_of_undroppable_grabs = 0;

    /// <summary>
    /// The default claw's local position, added to each new claw's own local position when it is
    /// parented.
    /// </summary>
    private Vector3                                             m_claw_local_position_offset;

    private Vector3                                             m_go_to_position = new Vector3();
    /// <summary>
    /// Invoked each frame the spot is reached; if it does not change m_moving, the claw stays in
    /// MOVE_MOVING_TO_SPOT and it fires again the next frame.
    /// </summary>
    private ClawCallback                                        m_go_to_position_callback = null;

    private bool                                                m_is_using_ufo               = false;
    private MeshFilter                                          m_ufo_mesh_filter            = null;
    private ParticleEmitter                                     m_ufo_tractor_beam_effect    = null;

    /// <summary>
    /// Set when a grab spawns a coin with its own effect, so collection at the top skips the coin
    /// effect.
    /// </summary>
    private bool                                                m_played_fx_already          = false;

    /// <summary>
    /// Gates register_held_item. drop_claw and set_force_grab set it; the CLAW_DROPPED_ITEM and
    /// CLAW_RETURNED events clear it.
    /// </summary>
    private bool                                                m_can_pickup                 = false;
    private bool                                                m_is_in_check_minus_one_zone = false;
    private bool                                                m_displayed_grabbed_message  = false;
    /// <summary>
    /// Counts drop presses near the basket since the last real drop; the third shows the help tip
    /// once.
    /// </summary>
    private int                                                 m_number_of_grabs_over_basket = 0;
    /// <summary>
    /// Held while a do_fall_check coroutine runs, so a second check started meanwhile exits without
    /// doing anything.
    /// </summary>
    private bool                                                m_do_fall_check_lock         = false;
    /// <summary>
    /// Running sum of grab accuracy and rolls; the item drops when it passes 1.0, and it also
    /// speeds up the dangling.
    /// </summary>
    private float                                               m_total_instability          = 0.0f;

    public void Awake()
    {
        // Only the first instance is kept in s_instance; later ones just log an error.
        if(!s_instance)
        {
            s_instance = this;
        }
        else
        {
            Debug.LogError("More than one PrizeClawManager in scene");
        }
    }


    public static PrizeClawManager get_instance()
    {
        return s_instance;
    }


    /// <summary>
    /// Must run before update, drop_claw or any event registration, because those rely on the event
    /// array and container created here.
    /// </summary>
    public void init(Player player, GameUIManager game_ui_manager)
    {
        // create space to register events
        m_claw_dropped_events = new ClawCallback[(int)ClawEventEnum.CLAW_SIZE];

        // An early return here still leaves the event array allocated, but no container or
        // handlers are set up.
        m_current_claw = m_machine_default_claw;
        if(!m_current_claw)
        {
            Debug.LogError("No Claw hooked up to manager!");
            return;
        }

        if(!m_claw_parent)
        {
            m_claw_parent = transform;
        }

        // Recorded from the default claw before any swap, so every swapped-in claw is offset from
        // the same base.
        m_claw_local_position_offset = m_current_claw.transform.localPosition;

        if(m_rope)
        {
            m_rope.init();
        }

        // need to make a parent container for items to attach to so that unexpected transform bugs don't occur
        m_object_container = new GameObject();
        m_object_container.name = "object_container";
        m_object_container.transform.parent = m_claw_parent;
        // The container is placed at the current claw's grab point; toggle_claw re-aligns it after
        // each swap.
        m_object_container.transform.position = m_current_claw.get_grab_position().position;
        m_object_container.transform.localRotation = Quaternion.identity;
        m_object_container.transform.localScale = Vector3.one;

        // initialize member variables
        m_player_ref = player;
        if(!m_player_ref)
        {
            Debug.LogError("Player null in Prize Claw");
        }

        if(!m_far_right)
        {
            Debug.LogError("Far Right Boundary corner in PrizeClaw not set up");
        }

        if(!m_near_left)
        {
            Debug.LogError("Near Left Boundary corner in PrizeClaw not set up");
        }

        if(!m_over_basket)
        {
            Debug.LogError("Over Basket location in PrizeClaw not set up");
        }

        // Captured here, so the manager must be at its top height when init runs.
        m_start_y_value = transform.position.y;

        // register UI callbacks for pausing movement
        game_ui_manager.register_panel_change_delegate
                                    ( new GameUIManager.PanelChangeDelegate(pause_movement)
                                      , GameUIManager.PanelChange.PANEL_ALL);
        game_ui_manager.register_panel_change_delegate
                                    ( new GameUIManager.PanelChangeDelegate(unpause_movement)
                                      , GameUIManager.PanelChange.PANEL_MAIN);
        game_ui_manager.register_panel_change_delegate
                                    ( new GameUIManager.PanelChangeDelegate(unpause_movement)
                                      , GameUIManager.PanelChange.PANEL_SUB_MENU);

        // Each event's handlers run in registration order, so the pickup flags are cleared before
        // held items are released.
        register_claw_event_handler(new ClawCallback(reset_can_pickup), ClawEventEnum.CLAW_DROPPED_ITEM);
        register_claw_event_handler(new ClawCallback(reset_can_pickup), ClawEventEnum.CLAW_RETURNED);

        register_claw_event_handler(new ClawCallback(drop_possibly_held_items), ClawEventEnum.CLAW_DROPPED_ITEM);
        register_claw_event_handler(new ClawCallback(drop_possibly_held_items), ClawEventEnum.CLAW_RETURNED);
    }


    public void init_item_weights(float []item_weights)
    {
        m_item_weights = item_weights;
    }

    public void set_number_of_undroppable_grabs(int num_undroppable_grabs)
    {
        m_number_of_undroppable_grabs = num_undroppable_grabs;
    }


    /// <summary>
    /// In-range index: picks that claw, or goes back to the default if it is already current.
    /// Out-of-range index (including -1): goes to the default. A held item carries over, and the
    /// new claw's init runs last.
    /// </summary>
    public void toggle_claw (int index)
    {
        // Only a non-null empty array causes an early return.
        if(m_unlockable_prize_claws != null && m_unlockable_prize_claws.Length == 0)
        {
            return;
        }

        // backup the held item so it carries over between claw switch
        ItemBase held_item = m_current_claw.get_held_item();
        
        // A UFO claw has its mesh detached to the scene root, so both objects must be destroyed
        // explicitly and the rope turned back on.
        if(m_is_using_ufo)
        {
            Destroy(m_current_claw.gameObject);
            Destroy(m_ufo_mesh_filter.gameObject);

            m_ufo_mesh_filter = null;
            m_ufo_tractor_beam_effect = null;

            m_rope.set_rope_enabled(true);
            m_is_using_ufo = false;
        }

        if(MathHelper.within(index, 0, m_unlockable_prize_claws.Length))
        {
            if(m_unlockable_prize_claws[index])
            {
                if(m_current_claw_idx == index)
                {
                    // we are already using this claw, thus reset to base claw
                    Destroy(m_current_claw.gameObject);

                    m_current_claw = m_machine_default_claw;
                    // The default claw was only deactivated when replaced, so switching back just
                    // reactivates it.
                    m_current_claw.gameObject.SetActiveRecursively(true);
                    m_current_claw_idx = -1;
                }
                else
                {
                    // we are using a different type of claw, thus destroy any collected claw
                    if(m_current_claw_idx == -1)
                    {
                        // The default claw is kept for later reuse, while an instantiated
                        // unlockable is destroyed.
                        m_current_claw.gameObject.SetActiveRecursively(false);
                    }
                    else
                    {
                        Destroy(m_current_claw.gameObject);
                    }

                    PrizeClaw prize_claw = (PrizeClaw)Instantiate(m_unlockable_prize_claws[index]);
                    
                    // for some reason, the UFO model gets very small/big when re-parented to the PrizeClaw instance
                    // we are going to detect the UFO this way for now using a missing component, since we don't have
                    // the ufo object serialized
                    if(prize_claw.animation == null)
                    {
                        // we have the UFO, reparent it
                        Vector3 new_position = prize_claw.transform.localPosition + m_claw_local_position_offset;
                        // Local scale is read before reparenting and written back after it, so the
                        // prefab's scale survives the parent change.
                        Vector3 scale = prize_claw.transform.localScale;
                        new_position.y = m_claw_local_position_offset.y;
                        prize_claw.transform.parent = m_claw_parent;
                        prize_claw.transform.localPosition = new_position;
                        prize_claw.transform.localScale = scale;

                        m_ufo_mesh_filter = prize_claw.GetComponentInChildren<MeshFilter>();
                        if(m_ufo_mesh_filter)
                        {
                            m_ufo_tractor_beam_effect = m_ufo_mesh_filter.GetComponentInChildren<ParticleEmitter>();

                            // detach the UFO mesh from the claw so it can be positioned on its own
                            m_ufo_mesh_filter.transform.parent = null;
                        }
                        else
                        {
                            Debug.LogWarning("could not find UFO claw mesh filter");
                        }

                        // don't draw the rope
                        m_rope.set_rope_enabled(false);
                        m_is_using_ufo = true;
                    }
                    else
                    {
                        // basic de-parent - reparent. keep with position, rotation, and scale
                        
                        Quaternion rotation = prize_claw.transform.localRotation;
                        // Rotation, position and scale are reapplied as local values after
                        // reparenting, so the prefab's own local transform is kept under the claw
                        // parent.
                        Vector3 new_position = prize_claw.transform.localPosition + m_claw_local_position_offset;
                        Vector3 scale = prize_claw.transform.localScale;
                        prize_claw.transform.parent = m_claw_parent;
                        prize_claw.transform.localRotation = rotation;
                        prize_claw.transform.localPosition = new_position;
                        prize_claw.transform.localScale = scale;
                    }

                    m_current_claw = prize_claw;
                    m_current_claw_idx = index;
                }
            }
        }
        else
        {
            // Any non-default claw is destroyed; the default is reactivated in every case.
            if(m_current_claw && m_current_claw != m_machine_default_claw)
            {
                Destroy(m_current_claw.gameObject);
            }

            m_current_claw = m_machine_default_claw;
            m_current_claw.gameObject.SetActiveRecursively(true);

            m_current_claw_idx = -1;
        }

        // Keeps the container at the new claw's grab point, so carried or later items hang from
        // the right place.
        m_object_container.transform.position = m_current_claw.get_grab_position().position;

        // if we're holding something, make sure
        // the new claw is open and holding that object
        if(held_item)
        {
            m_current_claw.set_held_item(held_item);
            m_current_claw.play_animation("close");
        }

        // Runs after any held item is handed over, so the new claw initializes with it in place.
        m_current_claw.init();
    }


    public int get_current_claw_idx()
    {
        return m_current_claw_idx;
    }


    /// <summary>
    /// Advances the current phase once per call; then, whatever the phase (paused included), it
    /// moves the UFO mesh and updates the rope.
    /// </summary>
    public void update(Vector2 move_direction)
    {
        switch(m_moving)
        {
            case MovementEnum.MOVE_NONE:
            {
                handle_movement(move_direction);
            }
            break;
            case MovementEnum.MOVE_MOVING:
            {
                handle_movement(move_direction);
            }
            break;
            case MovementEnum.MOVE_MOVING_TO_BASKET:
            {
                handle_move_to_basket();
            }
            break;
            case MovementEnum.MOVE_MOVING_TO_SPOT:
            {
                handle_move_to_spot();
            }
            break;
            case MovementEnum.MOVE_DOWN:
            {
                // Keeps descending while at or above the target. Speed is drop rate times the
                // capped joystick factor: a rate of 2 with factor 1 moves 2 units per second
                // downward.
                if(transform.position.y >= m_target_y_value)
                {
                    // move down
                    float move_speed = -m_current_claw.get_drop_rate() * get_rise_drop_speed_multiplier();
                    transform.Translate(0.0f, move_speed * Time.deltaTime, 0.0f);
                }
                else
                {
                    // stop
                    m_moving = MovementEnum.MOVE_WAITING_FOR_GRAB;
                    m_current_claw.play_animation("close");
                }
            }
            break;

            case MovementEnum.MOVE_RAISE:
            {
                // The rise uses the same capped multiplier as the descent.
                if(transform.position.y <= m_target_y_value)
                {
                    float raise_rate = m_current_claw.get_raise_rate() * get_rise_drop_speed_multiplier();
                    transform.Translate(0.0f, raise_rate * Time.deltaTime, 0.0f);
                }
                else
                {
                    // turn off the tractor beam
                    if(m_ufo_tractor_beam_effect)
                    {
                        m_ufo_tractor_beam_effect.emit = false;
                    }

                    // careful not to allow the player to grab on the
                    // rise if we're going to drop the item during the return phase
                    ItemBase item = m_current_claw.get_held_item();
                    // Items not collected at the top keep the claw still for half a second, then
                    // the claw carries them to the basket with fall checks.
                    if(item && !item.is_collected_at_top())
                    {
                        m_moving = MovementEnum.MOVE_STOPPED;
                        StartCoroutine(wait_for_return(0.5f));
                    }
                    else
                    {
                        // ok collect
                        if(item && !m_current_claw.get_did_dropped_prize())
                        {
                            item.set_can_be_redeemed(true);

                            item.resolve_object();

                            FXManager fx_manager = FXManager.get_instance();
                            if(fx_manager && !m_played_fx_already)
                            {
                                // choose an FX scale based on the item that was collected
                                float effect_scale = .3f;

                                // The identifier picks the effect scale, 1 giving .3 and 5 giving
                                // .5; any other value keeps the .3 default.
                                switch(item.get_item_identifier())
                                {
                                    // +1 coins
                                    case 1:
                                    {
                                        effect_scale = .3f;
                                    }
                                    break;

                                    // +5 coins
                                    case 5:
                                    {
                                        effect_scale = .5f;
                                    }
                                    break;

                                    default:
                                    break;
                                }

                                fx_manager.activate_fx
                                (
                                    FXManager.FXTypes.FX_COIN_COLLECTED
                                    , item.transform.position
                                    , effect_scale
                                    ,0.0f
                                    ,0.0f
                                );
                            }
                        }

                        // stop
                        m_current_claw.play_animation("open");
                        m_moving = MovementEnum.MOVE_NONE;
                        // Firing CLAW_RETURNED clears the pickup flags and releases anything left
                        // in the container.
                        activate_event(ClawEventEnum.CLAW_RETURNED);
                    }
                }
            }
            break;

            // wait for the hand to grasp item
            case MovementEnum.MOVE_WAITING_FOR_GRAB:
            {
                // Until the close animation ends, nothing happens and the state stays the same.
                if(m_current_claw.done_waiting_for_animation("close"))
                {
                    m_played_fx_already = false;
                    FXManager fx_manager = FXManager.get_instance();

                    //-------------------
                    // attach item to claw
                    if(m_current_claw && !m_current_claw.is_holding_something())
                    {
                        Spawner spawner = Spawner.get_instance();
                        GameClawz game = (GameClawz)GameBase.get_instance();

                        if(spawner && game)
                        {
                            GameObject new_coin = spawner.spawn_coin(game.get_coin_value_from_index(0), false);
                            ItemBase new_item = new_coin.GetComponent<ItemBase>();
                            if(new_item)
                            {
                                new_item.transform.position = m_current_claw.get_grab_position().position;
                                new_item.transform.parent = m_object_container.transform;

                                m_current_claw.attach_object(new_item);

                                // The spawned coin starts with no accuracy-based instability, so
                                // only the rolls during the rise can drop it.
                                m_grab_accuracy = 0.0f;

                                if(fx_manager)
                                {
                                    fx_manager.activate_fx
                                    (
                                        FXManager.FXTypes.FX_COIN_COLLECTED
                                        , new_item.transform.position + (Vector3.up * 0.02f)
                                        , 0.75f
                                        ,0.0f
                                        ,0.0f
                                    );
                                    m_played_fx_already = true;
                                }

                            }
                            else
                            {
                                // A coin without an ItemBase is discarded and the claw rises
                                // empty.
                                Destroy(new_coin);
                            }
                        }
                    }

                    //------------------
                    // dust effect
                    if(fx_manager && m_current_claw)
                    {
                        ItemBase held_item = m_current_claw.get_held_item();
                        if(held_item)
                        {
                            if(held_item.get_item_weight() == ItemBase.ItemWeight.HEAVY)
                            {
                                fx_manager.activate_fx
                                (
                                    FXManager.FXTypes.FX_HEAVY_PICKUP
                                    , m_current_claw.get_grab_position().position
                                    ,1.0f
                                    ,0.0f
                                    ,0.0f
                                );
                            }
                            else if(held_item.get_item_weight() == ItemBase.ItemWeight.VERY_HEAVY)
                            {
                                fx_manager.activate_fx
                                (
                                    FXManager.FXTypes.FX_VERY_HEAVY_PICKUP
                                    , m_current_claw.get_grab_position().position
                                    ,1.0f
                                    ,0.0f
                                    ,0.0f
                                );
                            }
                        }
                    }

                    // move the claw upward again
                    raise_claw();

                    // send events
                    activate_event(ClawEventEnum.CLAW_GRABBED);
                }
            }
            break;

            case MovementEnum.MOVE_WAITING_FOR_DROP:
            {
                // The claw may end on either open animation; whichever one finishes returns
                // control to the joystick.
                if(m_current_claw.done_waiting_for_animation("open")
                    || m_current_claw.done_waiting_for_animation("open_full"))
                {
                    m_moving = MovementEnum.MOVE_NONE;
                }
            }
            break;

            case MovementEnum.MOVE_CANNOT_GRAB:
            case MovementEnum.MOVE_WAITING:
            default:
            break;
        } // end switch

        if(m_ufo_mesh_filter)
        {
            m_ufo_mesh_filter.transform.position 
                = new Vector3(m_current_claw.transform.position.x, UFO_MESH_FILTER_POSITION_Y, m_current_claw.transform.position.z);
        }


        if(m_rope)
        {
            m_rope.update();
        }
    }

    /// <summary>
    /// No lower bound: a joystick factor of 0.5 halves vertical speed, while anything above 1.75 is
    /// capped.
    /// </summary>
    private float get_rise_drop_speed_multiplier()
    {
        return Mathf.Min(m_joystick_speed_facter, c_rise_drop_speed_modifier_cap);
    }

    private void handle_move_to_basket()
    {
        // safeguard
        if(m_can_stop_before_reaching_basket && !m_current_claw.get_held_item())
        {
            m_moving = MovementEnum.MOVE_NONE;
            activate_event(ClawEventEnum.CLAW_RETURNED);
            return;
        }

        Vector3 new_pos;
        Vector3 target_vector = get_return_target_vector();
        // On arrival, the state changes to MOVE_WAITING before the coroutine starts, so later
        // frames do nothing while it waits.
        if(target_vector.sqrMagnitude <= BASKET_MOVE_TOLERANCE)
        {
            // unattach the object
            m_moving = MovementEnum.MOVE_WAITING;
            StartCoroutine(wait_to_drop_prize(0.4f));
        }
        else
        {
            target_vector.Normalize();
            // Speed is return speed times both speed factors times frame time; the direction is
            // normalized, so each frame covers exactly that distance before clamping.
            float speed = m_current_claw.get_return_speed() * m_fast_claw_facter * m_joystick_speed_facter * Time.deltaTime;

            new_pos.y = transform.position.y;

            // Clamped to the same box as joystick movement, so the return can never leave the play
            // bounds.
            new_pos.x = Mathf.Clamp(transform.position.x + (target_vector.x) * speed
                        , m_near_left.position.x
                        , m_far_right.position.x);
            new_pos.z = Mathf.Clamp(transform.position.z + (target_vector.z) * speed
                        , m_near_left.position.z
                        , m_far_right.position.z);

            transform.position = new_pos;
        }
    }


    /// <summary>
    /// Releases the prize after the delay, fires CLAW_RETURNED, stops the crane sound and waits in
    /// MOVE_WAITING_FOR_DROP for the open animation.
    /// </summary>
    private IEnumerator wait_to_drop_prize(float time)
    {
        yield return new WaitForSeconds(time);

        m_current_claw.play_drop_prize(true);
        activate_event(ClawEventEnum.CLAW_RETURNED);

        SoundManager sound_mgr = SoundManager.get_instance();
        if(sound_mgr)
        {
            sound_mgr.stop_sound(SoundItem.SoundEnum.SOUND_MOVE_CRANE);
        }

        m_moving = MovementEnum.MOVE_WAITING_FOR_DROP;
    }


    /// <summary>
    /// Works like the basket move toward m_go_to_position, but without bounds clamping or the
    /// empty-claw early exit.
    /// </summary>
    private void handle_move_to_spot()
    {
        Vector3 new_pos;
        // The height difference is dropped, so arrival is judged only in the horizontal plane.
        Vector3 target_vector = m_go_to_position - transform.position;
        target_vector.y = 0.0f;

        if(target_vector.sqrMagnitude <= BASKET_MOVE_TOLERANCE)
        {
             // The callback takes over choosing the next state; without one, the claw returns to
             // idle.
             if(m_go_to_position_callback != null)
             {
                m_go_to_position_callback();
             }
             else
             {
                m_moving = MovementEnum.MOVE_NONE;
             }

            SoundManager sound_mgr = SoundManager.get_instance();
            if(sound_mgr)
            {
                sound_mgr.stop_sound(SoundItem.SoundEnum.SOUND_MOVE_CRANE);
            }
        }
        else
        {
            target_vector.Normalize();
            float speed = m_current_claw.get_return_speed() * m_fast_claw_facter * m_joystick_speed_facter * Time.deltaTime;

            new_pos.y = transform.position.y;
            new_pos.x = transform.position.x + (target_vector.x) * speed;
            new_pos.z = transform.position.z + (target_vector.z) * speed;

            transform.position = new_pos;
        }
    }


    /// <summary>
    /// Handles idle and moving states: enables the grab button only over the play area, moves with
    /// the stick and starts or stops the crane sound.
    /// </summary>
    private void handle_movement(Vector2 move_direction)
    {
        set_grab_enabled
        (
            (transform.position.x > m_over_basket.position.x || transform.position.z > m_over_basket.position.z)
        );

        // Dead zone on squared length: (0.6, 0.4) gives 0.52 and moves the claw, while (0.5, 0.4)
        // gives 0.41 and is treated as released.
        if(move_direction.sqrMagnitude > 0.5f)
        {
            Vector3 new_pos;

            // Check if we need to start the move crane sound
            if(m_moving == MovementEnum.MOVE_NONE)
            {
                m_moving = MovementEnum.MOVE_MOVING;

                // Counts each start of movement from idle, not each frame of movement.
                m_times_moved_claw++;
                // Play the claw started to move sound
                SoundManager sound_mgr = SoundManager.get_instance();
                if(sound_mgr)
                {
                    sound_mgr.play_sound(SoundItem.SoundEnum.SOUND_MOVE_CRANE, true);
                }
            }

            float speed = m_current_claw.get_move_speed() * m_fast_claw_facter * m_joystick_speed_facter * Time.deltaTime;

            new_pos.y = transform.position.y;
            new_pos.x = Mathf.Clamp(transform.position.x + move_direction.x * speed
                        , m_near_left.position.x
                        , m_far_right.position.x);
            // The stick's y axis drives world z.
            new_pos.z = Mathf.Clamp(transform.position.z + move_direction.y * speed
                        , m_near_left.position.z
                        , m_far_right.position.z);

            transform.position = new_pos;
            
        }
        else if( m_moving == MovementEnum.MOVE_MOVING)
        {
            // stop the movement
            m_moving = MovementEnum.MOVE_NONE;

            // Stop Playing the claw moving sound
            SoundManager sound_mgr = SoundManager.get_instance();
            if(sound_mgr)
            {
                sound_mgr.stop_sound(SoundItem.SoundEnum.SOUND_MOVE_CRANE);
            }
        }
    }


    /// <summary>
    /// Calls made before init, or with CLAW_SIZE, are ignored. Handlers are combined into one
    /// multicast delegate per event.
    /// </summary>
    public void register_claw_event_handler(ClawCallback cb, ClawEventEnum claw_event)
    {
        if(m_claw_dropped_events != null && claw_event != ClawEventEnum.CLAW_SIZE)
        {
            m_claw_dropped_events[(int)claw_event] += cb;
        }
    }


    public void unregister_claw_event_handler(ClawCallback cb, ClawEventEnum claw_event)
    {
        if(m_claw_dropped_events != null && claw_event != ClawEventEnum.CLAW_SIZE)
        {
            m_claw_dropped_events[(int)claw_event] -= cb;
        }
    }


    public void set_grab_allowed(bool can_grab)
    {
        m_can_grab = can_grab;
    }


    public void drop_claw()
    {
        // Drops are accepted only while idle or moving under joystick control.
        if(m_moving != MovementEnum.MOVE_MOVING && m_moving != MovementEnum.MOVE_NONE)
        {
            return;
        }

        SoundManager sound_mgr = SoundManager.get_instance();

        // This is set before any check, so a refused drop still leaves pickup enabled until the
        // next drop or return event clears it.
        m_can_pickup = true;

        if(m_can_grab && m_player_ref)
        {
            if(m_player_ref.has_consumables())
            {
                // check to see if we are over the basket
                // if so,
                if  (  transform.position.x > m_over_basket.position.x
                        || transform.position.z > m_over_basket.position.z
                    )
                {
                    if  (  transform.position.x < m_check_minus_one_zone.position.x
                            || transform.position.z < m_check_minus_one_zone.position.z
                        )
                    {
                        m_is_in_check_minus_one_zone = true;
                    }

                    // this grab counts as a real grab
                    m_player_ref.decrement_current_consumable(1);

                    // drop the claw!!
                    m_target_y_value = m_start_y_value - m_current_claw.get_drop_distance();
                    m_moving = MovementEnum.MOVE_DOWN;
                    // The button is disabled so the drop cannot be retriggered mid-descent.
                    set_grab_enabled(false);
                    activate_event(ClawEventEnum.CLAW_LOWERING);
                    m_number_of_grabs_over_basket = 0;

                    m_times_grabbed++;

                    // turn on the tractor beam
                    if(m_ufo_tractor_beam_effect)
                    {
                        m_ufo_tractor_beam_effect.emit = true;
                    }

                    // play drop sound
                    if(sound_mgr)
                    {
                        sound_mgr.play_sound(SoundItem.SoundEnum.SOUND_CLAW_DROP, false);
                    }

                }
                else
                {
                    if(!m_displayed_grabbed_message)
                    {
                        // The third press near the basket shows the help tip, and the flag (saved
                        // by save_instance_data) keeps it from showing again.
                        if( ++m_number_of_grabs_over_basket >= 3)
                        {
                            GameUIManager game_ui = GameUIManager.get_instance();
                            if(game_ui)
                            {
                                game_ui.display_help_message(HelpTipItem.HelpItemTypes.CLOSE_TO_BASKET);
                            }

                            m_displayed_grabbed_message = true;
                        }
                    }

                    // play cant drop sound
                    if(sound_mgr)
                    {
                        sound_mgr.play_sound(SoundItem.SoundEnum.SOUND_OUT_OF_GRABS, false);
                    }
                }
            }
            else
            {
                // play cant drop sound
                if(sound_mgr)
                {
                    sound_mgr.play_sound(SoundItem.SoundEnum.SOUND_OUT_OF_GRABS, false);
                }

                // blink the out of grabs icon
                GameUIManager game_ui = GameUIManager.get_instance();

                // if the user has enough bonus currency for the cheapest item,
                // display an out-of-grabs message and the shop, otherwise blink the counter
                if(    m_cheapest_grabs_item_in_shop
                    && m_player_ref.get_current_bonus_currency() >= m_cheapest_grabs_item_in_shop.get_currency_cost() )
                {
                    MessageManager.display_message_static(MessageManager.MessageTypes.MSG_OUT_OF_GRABS);

                    // open the shop to show them how they could buy more energy
                    if(game_ui)
                    {
                        game_ui.BringIn("ShopPanelGrabs");
                    }
                }
                else
                {
                    if(game_ui)
                    {
                        game_ui.blink_counter();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Registered for both the dropped and returned events in init.
    /// </summary>
    private void reset_can_pickup()
    {
        m_is_in_check_minus_one_zone = false;
        m_can_pickup = false;
    }

    /// <summary>
    /// Aims the rise at the start height and, if an item is held, starts a rise fall check with
    /// full-length waits, an instability reset and capped timing.
    /// </summary>
    private void raise_claw()
    {
        m_target_y_value = m_start_y_value;
        m_moving = MovementEnum.MOVE_RAISE;

        if(m_current_claw && m_current_claw.is_holding_something())
        {
            m_current_claw.recalculate_rising_fall_check_waits();
            StartCoroutine(do_fall_check(m_current_claw.get_rising_fall_check_waits(),0,true,true));
        }
    }

    /// <summary>
    /// Waits the given time, then keeps waiting across fixed steps while paused before heading to
    /// the basket. A time of 0 skips both waits.
    /// </summary>
    IEnumerator wait_for_return(float time)
    {
        if(time > 0.0f)
        {
            yield return new WaitForSeconds(time);

            while(m_moving == MovementEnum.MOVE_PAUSED)
            {
                yield return new WaitForFixedUpdate();
            }
        }

        return_to_basket(true);
    }


    public void return_to_basket(bool do_fall_checks)
    {
        // The state is switched first, so the basket move starts on the next update even when
        // nothing is held.
        m_moving = MovementEnum.MOVE_MOVING_TO_BASKET;

        if(m_current_claw && m_current_claw.is_holding_something())
        {
            if(do_fall_checks)
            {
                m_current_claw.recalculate_return_fall_check_waits();
                StartCoroutine(do_fall_check
                (
                    m_current_claw.get_returning_fall_check_waits()
                    , m_is_in_check_minus_one_zone ? 1 : 0
                    ,false
                    ,false
                ));
            }

            // Only assigned when something is held, so an empty claw keeps the previous value.
            m_can_stop_before_reaching_basket = do_fall_checks;

            SoundManager sound_mgr = SoundManager.get_instance();
            if(sound_mgr)
            {
                sound_mgr.play_sound(SoundItem.SoundEnum.SOUND_MOVE_CRANE, true);
            }
        }
    }

    /// <summary>
    /// Rolls at timed checkpoints whether the held item drops. check_waits holds the delays,
    /// length_modifier trims checkpoints from the end, reset_instability starts a fresh grab, and
    /// is_rise_or_drop selects capped timing.
    /// </summary>
    IEnumerator do_fall_check(float []check_waits, int length_modifier, bool reset_instability, bool is_rise_or_drop)
    {
        // Exits without taking the lock, so a check already running (such as the rise's) makes
        // this one a no-op.
        if(m_do_fall_check_lock || !m_current_claw || check_waits == null)
        {
            yield break;
        }

        m_do_fall_check_lock = true;

        if(reset_instability)
        {
            // A fresh grab starts its instability at the grab accuracy; a return check continues
            // from whatever the rise left.
            m_total_instability = m_grab_accuracy;

            if(m_current_claw.get_held_item())
            {
                StartCoroutine(dangle_object_coroutine());

                // use the leftover (mostly good grabs)
                m_current_claw.lower_object(m_total_instability, true);
            }
        }

        // Number of rolls is the wait count minus the modifier: 4 waits with modifier 1 gives 3
        // rolls.
        for(int i = 0; i < check_waits.Length - length_modifier; ++i)
        {
            // delay the instability check
            for(float t = 0.0f; t < check_waits[i];)
            {
                yield return new WaitForFixedUpdate();

                if(m_moving != MovementEnum.MOVE_PAUSED)
                {
                    // scale by the joystick speed factor so that the instability check is delayed accordingly
                    t += Time.fixedDeltaTime * (is_rise_or_drop ? get_rise_drop_speed_multiplier() : m_joystick_speed_facter) ;
                }
            }

            // from claw Instability * random range [0-1] per segment, with modifiers
            float random_roll = m_current_claw.get_instability_factor() * Random.Range(0.0f, 1.0f) * m_bonus_drop_modifier * m_premium_drop_modifier;

            if(m_current_claw.get_held_item())
            {
                random_roll *= m_item_weights[(int)m_current_claw.get_held_item().get_item_weight()];
            }

            m_total_instability += random_roll;

            if(m_total_instability <= 1.0f)
            {
                // successful, item is still attached
                m_current_claw.lower_object(random_roll, false);

                activate_event(ClawEventEnum.CLAW_ITEM_SHAKE);
            }
            else
            {
                // undroppable grabs, don't allow it to drop
                if(m_times_grabbed > m_number_of_undroppable_grabs)
                {
                    m_current_claw.play_drop_prize(false);
                
                    if(!reset_instability) // reset_instability = false only at return
                    {
                        // On the return trip this halts the basket move; allow_movement, scheduled
                        // by the dropped event, later restores idle.
                        m_moving = MovementEnum.MOVE_CANNOT_GRAB;
                    }
                    activate_event(ClawEventEnum.CLAW_DROPPED_ITEM);

                    SoundManager sound_mgr = SoundManager.get_instance();
                    if(sound_mgr)
                    {
                        sound_mgr.stop_sound(SoundItem.SoundEnum.SOUND_MOVE_CRANE);
                    }

                    // Exit from this function - the item has been dropped
                    break;
                }
            }

            // continue on to the next instability check if the roll was successful
        }

        // Reached after the loop or the break, so a finished or dropped check frees the lock for
        // the next one.
        m_do_fall_check_lock = false;
    }

    public void set_bonus_modifier(float multiplier)
    {
        m_bonus_drop_modifier = multiplier;
    }

    public void set_premium_modifier(float multiplier)
    {
        m_premium_drop_modifier = multiplier;
    }

    public float get_total_instability()
    {
        return m_total_instability;
    }

    private void set_grab_enabled(bool enabled)
    {
        m_grab_button.controlIsEnabled = enabled;
    }


    /// <summary>
    /// Sets m_grab_accuracy to squared offset divided by accuracy factor times (√2 × collider x
    /// extent + item radius)². Example: extent 0.1 and radius 0.05 give 0.1914, squared 0.0366;
    /// with factor 1 and offset² 0.01 the result is about 0.27. A claw without a collider leaves
    /// the value unchanged.
    /// </summary>
    public void set_grab_accuracy(float magnitude_squared, float item_radius)
    {
        if(m_current_claw.collider)
        {
            // uses claw collider
            float sum_of_claw_radius = (m_sqrt_2 * m_current_claw.collider.bounds.extents.x) + item_radius;
            sum_of_claw_radius *= sum_of_claw_radius;
            
            m_grab_accuracy = magnitude_squared / (m_current_claw.get_accuracy_factor() * sum_of_claw_radius);
        }
    }

    /// <summary>
    /// Enables pickup and sets the starting instability directly, playing the close animation
    /// without changing the movement state.
    /// </summary>
    public void set_force_grab(float val)
    {
        m_can_pickup = true;
        m_grab_accuracy = val;

        m_current_claw.play_animation("close");
    }

    public Vector3 get_grab_position()
    {
        // Falls back to the manager's own position when there is no claw or grab point.
        if(m_current_claw && m_current_claw.get_grab_position())
        {
            return m_current_claw.get_grab_position().position;
        }
        return transform.position;
    }


    public Transform get_claw_parent_transform()
    {
        return m_claw_parent;
    }

    public Vector3 get_return_target_vector()
    {
        // returns a vector that points from the coin claw position to the target return position

        // return position == a point in-between the return square and the prize basket
        Vector3 target_vector = Vector3.Lerp(m_over_basket.position, m_near_left.position, LERP_FACTOR_FROM_OVER_TO_NEAR) - transform.position;
        target_vector.y = 0;
        return target_vector;
    }

    public float get_rise_distance()
    {
        // Positive while the claw is below its start height.
        return m_start_y_value - transform.position.y;
    }

    public PrizeClaw get_current_prize_claw()
    {
        return m_current_claw;
    }


    public bool can_activate_power()
    {
        return (m_moving == MovementEnum.MOVE_MOVING || m_moving == MovementEnum.MOVE_NONE);
    }

    private void activate_event(ClawEventEnum event_type)
    {
        // Handlers run synchronously, so any state they set is already in place when this call
        // returns.
        if(m_claw_dropped_events != null && m_claw_dropped_events[(int)event_type] != null)
        {
            m_claw_dropped_events[(int)event_type]();
        }
    }


    // return value true means we are waiting for attachment, false means not
    public bool register_held_item(ItemBase item, bool reset_target_y)
    {
        // Accepted only while a drop has enabled pickup; the caller then gets true and the item is
        // parented after the attach delay.
        if(m_can_pickup)
        {
            // only reset the target y on the first attach to avoid picking up abnormal target ypos
            if(reset_target_y)
            {
                // Moves the descent target to 0.1 below the current height, so a claw still in
                // MOVE_DOWN goes that much further and then stops.
                m_target_y_value = transform.position.y - 0.1f;
            }

            StartCoroutine(wait_for_attach(item));
            return true;
        }

        return false;
    }

    IEnumerator wait_for_attach(ItemBase item)
    {
        yield return new WaitForSeconds(m_how_long_to_wait_for_attach);
        
        // The item may have been destroyed during the wait, so it is checked before parenting.
        if(item)
        {
            item.transform.parent = m_object_container.transform;
        }
    }


    public float get_how_long_to_wait_for_attach()
    {
        return m_how_long_to_wait_for_attach;
    }

    /// <summary>
    /// Swings the container while an item is held, choosing each new tilt on the opposite side from
    /// the last so the motion alternates.
    /// </summary>
    private IEnumerator dangle_object_coroutine()
    {
        // random vector2 in uniform circle, rotation slerp to rotation, prevent noticeable back-and-forth
        Vector2 last_forward = Vector2.right;

        while(m_current_claw.get_held_item())
        {
            Vector2 rand = Random.insideUnitCircle;
            // A positive dot product means the new direction falls on the same side as the last
            // one, so it is flipped.
            if(Vector2.Dot(rand, last_forward) > 0.0f)
            {
                rand = -rand;
            }
            last_forward = rand;

            // create target rotation
            Quaternion start_rotation = m_object_container.transform.localRotation;
            // Tilts up to 30 degrees about x and z, scaled by the random point's distance from the
            // center.
            Quaternion final_rotation = Quaternion.Euler(rand.y * c_max_angle_of_rotation, 0.0f, -rand.x * c_max_angle_of_rotation);

            for(float time = 0.0f; time <= 1.0f; )
            {
                m_object_container.transform.localRotation = Quaternion.Slerp(start_rotation, final_rotation, time);

                yield return new WaitForFixedUpdate();

                // the shake speeds up with the instability
                time += Time.fixedDeltaTime * (m_total_instability * .75f + c_number_of_seconds_per_shake) / c_number_of_seconds_per_shake;
            }
        }

        // The loop only checks the held item between swings, so the level reset happens after the
        // current swing finishes.
        m_object_container.transform.localRotation = Quaternion.identity;
    }

    public void pause_movement()
    {
        // Ignored when already paused or idle, so only an active phase is stored and later
        // restored.
        if(m_paused_movement == MovementEnum.MOVE_NONE && m_moving != MovementEnum.MOVE_NONE)
        {
            m_paused_movement = m_moving;
            m_moving = MovementEnum.MOVE_PAUSED;
            
            SoundManager sound_mgr = SoundManager.get_instance();
            if(sound_mgr)
            {
                sound_mgr.stop_sound(SoundItem.SoundEnum.SOUND_MOVE_CRANE);
            }
        }
    }

    private void drop_possibly_held_items()
    {
        // The name is passed to Invoke as a string, so renaming allow_movement silently breaks
        // this delayed call.
        Invoke("allow_movement", 1.0f);

        if(m_object_container && m_object_container.transform.GetChildCount() > 0)
        {
            // move drop item back to spawner
            for(int i = m_object_container.transform.GetChildCount() - 1; i >= 0; --i)
            {
                Transform child = m_object_container.transform.GetChild(i);

                Spawner spawner = Spawner.get_instance();
                if(spawner)
                {
                    child.gameObject.transform.parent = spawner.transform;
                }

                // Turning kinematic off lets physics take over the released item.
                child.gameObject.rigidbody.isKinematic = false;

                ItemBase child_item = child.GetComponent<ItemBase>();
                if(child_item)
                {
                    child_item.reset_scale();
                }
            }
        }
    }

    /// <summary>
    /// Clears MOVE_CANNOT_GRAB after a drop. If a pause came in between, it unpauses to correct the
    /// stored phase and then calls pause_movement again.
    /// </summary>
    private void allow_movement()
    {
        if(m_moving == MovementEnum.MOVE_CANNOT_GRAB)
        {
            m_moving = MovementEnum.MOVE_NONE;
        }
        else if(m_moving == MovementEnum.MOVE_PAUSED)
        {
            unpause_movement();
            if(m_moving == MovementEnum.MOVE_CANNOT_GRAB)
            {
                m_moving = MovementEnum.MOVE_NONE;
            }
            pause_movement();
        }
    }

    
    public void unpause_movement()
    {
        if(m_moving == MovementEnum.MOVE_PAUSED)
        {
            m_moving = m_paused_movement;
            m_paused_movement = MovementEnum.MOVE_NONE;
        }
    }


    public void set_fast_claw_factor(float factor)
    {
        m_fast_claw_facter = factor;
    }

    public void set_joystick_speed_factor(float factor)
    {
        m_joystick_speed_facter = factor;
    }

    public bool has_grabbed_this_game()
    {
        // Compares against the count loaded at start, so this reports grabs made since
        // load_instance_data.
        return !(m_times_grabbed == m_start_times_grabbed);
    }

    public bool has_grabbed_once()
    {
        return (m_times_grabbed > 0);
    }

    public bool has_moved_this_game()
    {
        return !(m_times_moved_claw == m_start_times_moved);
    }

    public bool has_moved_once()
    {
        return (m_times_moved_claw > 0);
    }

    public void set_grabbed_once()
    {
        m_times_grabbed++;
    }

    public void set_moved_once()
    {
        m_times_moved_claw++;
    }

    /// <summary>
    /// Stops the crane sound and does not start it; the callback replaces any earlier one.
    /// </summary>
    public void go_to_position(Vector3 position, ClawCallback callback)
    {
        SoundManager sound_mgr = SoundManager.get_instance();
        if(sound_mgr)
        {
            sound_mgr.stop_sound(SoundItem.SoundEnum.SOUND_MOVE_CRANE);
        }

        m_go_to_position_callback = callback;

        m_go_to_position = position;
        m_moving = MovementEnum.MOVE_MOVING_TO_SPOT;
    }

    public void save_instance_data(int scene)
    {
        // Only the claw index is saved per scene; the counters and the help-tip flag are shared
        // across scenes.
        PlayerPrefs.SetInt("PrizeClawManager::scene_" + scene + "::current_claw", m_current_claw_idx);
        PlayerPrefs.SetInt("PrizeClawManager::times_moved", m_times_moved_claw);
        PlayerPrefs.SetInt("PrizeClawManager::times_grabbed", m_times_grabbed);
        PlayerPrefs.SetInt("PrizeClawManager::displayed_grabbed_message", m_displayed_grabbed_message ? 1 : 0);
    }

    public void load_instance_data(int scene)
    {
        // Without a saved value the current index is kept; -1 selects the default claw in
        // toggle_claw.
        int claw_idx = PlayerPrefs.GetInt("PrizeClawManager::scene_" + scene + "::current_claw", m_current_claw_idx);
        m_times_moved_claw = PlayerPrefs.GetInt("PrizeClawManager::times_moved", 0);
        m_times_grabbed = PlayerPrefs.GetInt("PrizeClawManager::times_grabbed", 0);
        m_displayed_grabbed_message = (PlayerPrefs.GetInt("PrizeClawManager::displayed_grabbed_message", 0) != 0);

        // These snapshots let has_moved_this_game and has_grabbed_this_game ignore counts from
        // earlier sessions.
        m_start_times_moved = m_times_moved_claw;
        m_start_times_grabbed = m_times_grabbed;

        // must call this here, because it reinits the current claw. if this changes, crashes or errors could
        // occur due to different claws having different ranges of item probabilities
        toggle_claw(claw_idx);
    }
}
