/*
 * An item in the claw game that tracks how it is grabbed, moved and finally collected. init
 * records the item's prize-list node and finds its grab points. It then measures offsets from
 * those points in a fixed held pose and arms claw collision after a delay. Trigger callbacks send
 * each contact to magnet registration, claw attachment, resolution, stuck detection or
 * repositioning. resolve_object pays out XP and type-specific rewards, fires a static event and
 * hands the item to Spawner for destruction. Coroutines animate scale, the move to the claw,
 * lowering and magnet pull, and shared flags keep overlapping calls from running the same
 * animation twice.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ItemBase : MonoBehaviour
{
    /// <summary>
    /// Signature of the handlers stored in s_item_acquired; each handler receives the item that is
    /// being resolved.
    /// </summary>
    public delegate void ItemCallback(ItemBase item);

    public enum ItemType
    {
        ITEM_NONE,
        ITEM_COIN,
        ITEM_PRIZE,
        ITEM_PUZZLE,
        ITEM_SPECIAL_ITEM
    }

    public enum ItemWeight
    {
        VERY_LIGHT,
        LIGHT,
        MEDIUM,
        HEAVY,
        VERY_HEAVY
    }


    /// <summary>
    /// Rotation the item takes while held. init switches it to (90, 20, 0) when the weak point lies
    /// behind the strong point along local forward. Both grab displacements are measured in this
    /// pose.
    /// </summary>
    private Quaternion m_initial_rotation = Quaternion.Euler(-90.0f, 200.0f, 0.0f);

    // Do these items spawn normally
    [SerializeField]
    private bool m_does_not_spawn_normally = false;

    /// <summary>
    /// Seconds that OnTriggerStay must accumulate inside a PrizeStuckDetector before the item is
    /// moved into the prize box.
    /// </summary>
    private const float c_time_before_getting_rid_of_collision = 5.0f;

    /// <summary>
    /// Duration, in seconds, that OnTriggerStay passes to unstick_and_resolve_prize for the move
    /// into the prize box.
    /// </summary>
    private const float c_unstick_interpolate_time = 1.0f;

    /// <summary>
    /// Grab points chosen by child name in init. When no "weak" child exists, both fall back to the
    /// item's own transform.
    /// </summary>
    private Transform m_weak_grab_transform;
    private Transform m_strong_grab_transform;

    /// <summary>
    /// World-space offsets from each grab point to the item's origin, taken at m_initial_rotation.
    /// The grab-position getters return them, and lower_held_item interpolates between them.
    /// </summary>
    private Vector3 m_weak_grab_displacement;
    private Vector3 m_strong_grab_displacement;

    // When this item is collected, should this be placed
    // at the top of the list?
    [SerializeField]
    private bool m_collected_at_top = false;

    /// <summary>
    /// Compared by the full is_correct_item overloads and passed as the collection to
    /// increment_prize when a prize is resolved.
    /// </summary>
    [SerializeField]
    private int m_collection_identifier = -1;

    /// <summary>
    /// Meaning depends on m_item_type: a coin passes it to change_current_bonus_currency, a prize
    /// casts it to a rarity, and a puzzle passes it to prize_collected.
    /// </summary>
    [SerializeField]
    private int m_item_identifier = -1;

    [SerializeField]
    private int m_xp_value = 1;

    [SerializeField]
    private int m_percent_chance = 100;

    [SerializeField]
    private ItemType m_item_type;

    [SerializeField]
    private ItemWeight m_item_weight = ItemWeight.LIGHT;

    /// <summary>
    /// Node of the prize list that holds this item, set by init or set_reference.
    /// </summary>
    private LinkedListNode<ItemBase> m_node_ref;

    /// <summary>
    /// While false, resolve_object returns at once, so the item gives no reward and is not
    /// destroyed.
    /// </summary>
    private bool m_can_be_redeemed = true;

    /// <summary>
    /// Length of one lower_held_item move. Progress advances by fixedDeltaTime / 0.25, so the move
    /// takes a quarter second.
    /// </summary>
    private const float c_drop_time_during_checks = 0.25f;

    /// <summary>
    /// Gate for OnTriggerEnter. It stays false until turn_on_collision_after finishes, and
    /// turn_off_collision_with_claw clears it again.
    /// </summary>
    private bool m_colliding_with_claw = false;

    /// <summary>
    /// Loop condition of push_towards_this_point. Calling set_magnet_pull(false) ends the pull at
    /// the next fixed step.
    /// </summary>
    private bool m_is_being_magnet_pulled = false;

    /// <summary>
    /// Scale captured in init; reset_scale and reset_collision_coroutine animate back to it.
    /// </summary>
    private Vector3 m_original_scale;

    /// <summary>
    /// Reset to zero when the item enters a PrizeStuckDetector and increased by frame time while it
    /// stays inside.
    /// </summary>
    private float m_time_spent_in_prize_stuck_detector = 0.0f;

    /// <summary>
    /// Keeps halve_collision from shrinking the item more than once before
    /// reset_collision_coroutine clears it.
    /// </summary>
    private bool m_collision_halved = false;

    /// <summary>
    /// Shared by every scale_over_time call. Only one loop runs at a time; later calls write a new
    /// target and duration here and raise the reset flag, and cancel_resize raises the canceled
    /// flag.
    /// </summary>
    private float m_scale_over_time_duration = 1.0f;
    private Vector3 m_scale_over_time_end = Vector3.one;
    private bool m_scale_over_time_running = false;
    private bool m_scale_over_time_reset = false;
    private bool m_scaling_canceled = false;

    /// <summary>
    /// Checked by start_grabbed_coroutines before it shrinks the item to 0.9.
    /// </summary>
    private bool m_does_scale_when_grabbed = true;

    /// <summary>
    /// Set while the item is being moved into the prize box, so repeated stuck triggers don't start
    /// a second move.
    /// </summary>
    private bool m_in_unstick_coroutine = false;

    /// <summary>
    /// 0 means the strong-grab displacement and 1 means the weak one, and
    /// increase_amount_to_lower_object builds this value up. m_lowering_item makes lower_held_item
    /// runs wait for each other.
    /// </summary>
    private float m_lower_amount_normalized = 0.0f;
    private bool m_lowering_item = false;

    //------------------------------------ EVENTS ------------------------------------//

    // Delegates
    private static event ItemCallback s_item_acquired;

    //------------------------------------ STATIC METHODS ------------------------------------//
    public static void register_item_acquired_handler(ItemCallback cb)
    {
        // The event is static, so one registration receives every item's resolution until it is
        // unregistered.
        s_item_acquired += cb;
    }

    public static void unregister_item_acquired_handler(ItemCallback cb)
    {
        s_item_acquired -= cb;
    }

    //------------------------------------ METHODS ------------------------------------//
    public void init(LinkedListNode<ItemBase> nref, float time_to_turn_on_collision)
    {
        // Set the reference to our prize list node
        m_node_ref = nref;

        // First find our grab points
        bool found_weak = false;
        // Only direct children are scanned, using lowercase names. A "weak" match is checked
        // first, and if several children match, the last one found wins.
        foreach (Transform child_trans in transform)
        {
            string child_name = child_trans.name.ToLower();
            if (child_name.Contains("weak"))
            {
                m_weak_grab_transform = child_trans;
                found_weak = true;
            }
            else if (child_name.Contains("strong"))
            {
                m_strong_grab_transform = child_trans;
            }
        }

        // With no weak child, both points become the item itself, so both displacements come out
        // as zero.
        if (!found_weak)
        {
            m_weak_grab_transform = transform;
            m_strong_grab_transform = transform;
        }

        // Do some checks here to see if the weak and strong are the same object
        if (Vector3.Dot(Vector3.forward, m_weak_grab_transform.localPosition - m_strong_grab_transform.localPosition) < 0.0f)
            m_initial_rotation = Quaternion.Euler(90.0f, 20.0f, 0.0f);

        // Grab the local rotation, then set it to our initial one so we can calculate the local
        // displacements
        Quaternion current_rotation = transform.localRotation;
        // Pose the item at m_initial_rotation for a moment, so the offsets don't depend on its
        // spawn rotation. The rotation is restored right after.
        transform.localRotation = m_initial_rotation;
        // For example, an item at the origin with its weak point at (0, 0.2, 0) gives a weak
        // displacement of (0, -0.2, 0).
        m_weak_grab_displacement = transform.position - m_weak_grab_transform.position;
        m_strong_grab_displacement = transform.position - m_strong_grab_transform.position;

        transform.localRotation = current_rotation;

        m_original_scale = transform.localScale;

        // Claw and trigger handling in OnTriggerEnter stays off until this in-game delay has
        // passed.
        StartCoroutine(turn_on_collision_after(time_to_turn_on_collision));
    }

    public bool is_correct_item(ItemBase other_item)
    {
        // Type, collection and item id must all match. The two-argument overload below ignores the
        // collection.
        return (m_item_type == other_item.get_item_type() && 
            m_collection_identifier == other_item.get_collection_identifier() &&
            m_item_identifier == other_item.get_item_identifier());
    }

    public bool is_correct_item(ItemType item_type, int item_id)
    {
        return (m_item_type == item_type && m_item_identifier == item_id);
    }

    public bool is_correct_item(ItemType item_type, int collection_id, int item_id)
    {
        return (m_item_type == item_type && m_collection_identifier == collection_id && m_item_identifier == item_id);
    }

    public LinkedListNode<ItemBase> get_node_reference()
    {
        return m_node_ref;
    }

    public ItemType get_item_type()
    {
        return m_item_type;
    }

    public int get_collection_identifier()
    {
        return m_collection_identifier;
    }

    public int get_item_identifier()
    {
        return m_item_identifier;
    }

    public int get_xp_value()
    {
        return m_xp_value;
    }

    public int get_percent_chance()
    {
        return m_percent_chance;
    }

    public ItemWeight get_item_weight()
    {
        return m_item_weight;
    }

    public bool does_not_spawn_normally()
    {
        return m_does_not_spawn_normally;
    }

    public void set_item_weight(ItemWeight new_weight)
    {
        m_item_weight = new_weight;
    }

    public Vector3 get_weak_grab_position()
    {
        return m_weak_grab_displacement;
    }

    public Vector3 get_strong_grab_position()
    {
        return m_strong_grab_displacement;
    }

    public void set_reference(LinkedListNode<ItemBase> nref)
    {
        m_node_ref = nref;
    }

    public void OnTriggerEnter(Collider other)
    {
        // Until collision is armed, every trigger entry is ignored, including the prize box.
        if (!m_colliding_with_claw)
            return;

        // A magnet hit is registered only when the parent is tagged Spawner or isn't named
        // "object_container", and only while the magnet claw bonus is on.
        if (other.tag == "MagnetHitBox")
        {
            // We should never be in the container
            if (transform.parent.CompareTag("Spawner") || transform.parent.name != "object_container")
            {
                BonusManager bonus_manager = BonusManager.get_instance();
                if (bonus_manager && bonus_manager.is_magnet_claw_enabled())
                    bonus_manager.register_magnet_claw_hit(this);
            }
        }
        else if (other.tag == "Claw")
        {
            // The claw takes the item only when it is empty and the current UI panel's name
            // contains "main".
            PrizeClaw ref_claw = other.GetComponent<PrizeClaw>();

            GameUIManager ui_manager = GameUIManager.get_instance();
            if (!ref_claw.is_holding_something() && ui_manager && 
                ui_manager.CurrentPanel && ui_manager.CurrentPanel.name.ToLower().Contains("main"))
            {
                // Attach an object to this claw so that we don't keep checking for this
                // claw until he resolves
                ref_claw.attach_object(this);
                // Moves the item to the claw and shrinks it over one second.
                start_grabbed_coroutines(ref_claw.get_grab_position(), 1.0f);
            }
        }
        else if (other.tag == "PrizeBox")
        {
            // Entering the prize box collects the item straight away.
            resolve_object();
        }
        else if (other.tag == "PrizeStuckDetector")
        {
            // Each new entry into the stuck detector restarts the stuck timer.
            m_time_spent_in_prize_stuck_detector = 0.0f;
        }
        else
        {
            // Lets first reset the position of this object
            Spawner spawner = Spawner.get_instance();
            // Any other tag sends the item back through Spawner's reposition and starts another
            // wait on claw collision.
            spawner.reset_object_position(this.gameObject);

            // We probably hit something in the world, to prevent from collecting
            // this item we want to hold off on collision for a little while until the
            // game figures out what to do
            StartCoroutine(turn_on_collision_after(1.0f));
        }
    }

    //------------------------------------ REDEEMING ------------------------------------//

    public void reset_scale()
    {
        // Animates back to the scale captured in init over 0.75 seconds.
        StartCoroutine(scale_over_time(m_original_scale, 0.75f));
    }

    public void halve_collision()
    {
        // Shrinks to an absolute uniform 0.75, not a fraction of the original scale, over 0.1
        // seconds and only once per halving.
        if (!m_collision_halved)
        {
            m_collision_halved = true;
            StartCoroutine(scale_over_time(Vector3.one * 0.75f, 0.1f));
        }
    }

    public void reset_collision(float time_before_collision_reset)
    {
        // Does nothing unless the item is halved. After the delay, the original scale comes back
        // over 0.75 seconds and the flag is cleared.
        if (m_collision_halved == true)
        {
            StartCoroutine(reset_collision_coroutine(time_before_collision_reset));
        }
    }

    public void cancel_resize()
    {
        // Only a running scale can be canceled. The loop then stops at its next fixed step and
        // leaves the scale where it is.
        if (m_scale_over_time_running)
            m_scaling_canceled = true;
    }

    IEnumerator reset_collision_coroutine(float time_before_collision_reset)
    {
        yield return new WaitForSeconds(time_before_collision_reset);

        // Object will not be null
        if (this.gameObject)
        {
            StartCoroutine(scale_over_time(m_original_scale, 0.75f));
            m_collision_halved = false;
        }
    }

    public void magneto_to_this(GameObject source_object)
    {
        // The pull keeps going until set_magnet_pull(false) is called or the source object is
        // gone.
        StartCoroutine(push_towards_this_point(source_object));
    }

    IEnumerator scale_over_time(Vector3 end, float duration)
    {
        // When a scale is already running, this call hands its target and duration to that loop
        // and ends. The loop then restarts from the current scale with t at zero.
        if (m_scale_over_time_running)
        {
            m_scale_over_time_reset = true;
            m_scale_over_time_duration = duration;
            m_scale_over_time_end = end;
            yield break;
        }

        m_scale_over_time_running = true;
        m_scale_over_time_duration = duration;
        m_scale_over_time_end = end;

        // Starts from the current scale, so a shrink that was cut short continues from where it
        // stopped.
        Vector3 start = transform.localScale;

        float t = 0.0f;

        while (t < 1.0f)
        {
            // Wait for fixed update
            yield return new WaitForFixedUpdate();

            if (m_scaling_canceled)
                break;

            if (m_scale_over_time_reset)
            {
                m_scale_over_time_reset = false;
                start = transform.localScale;
                t = 0.0f;
            }

            // The lerp uses t from before the step. For example, a duration of 0.75 with
            // fixedDeltaTime of 0.02 adds about 0.027 per step, which is roughly 38 steps.
            transform.localScale = Vector3.Lerp(start, m_scale_over_time_end, t);

            t += Time.fixedDeltaTime / m_scale_over_time_duration;
        }

        // Snaps to the target unless canceled, then clears both flags so the next call starts a
        // fresh loop.
        if (!m_scaling_canceled)
            transform.localScale = m_scale_over_time_end;
        m_scaling_canceled = false;
        m_scale_over_time_running = false;
    }

    public void OnTriggerStay(Collider other)
    {
        // Handle other potential errors
        if (other.tag == "PrizeBox")
        {
            // Unlike OnTriggerEnter, this isn't gated by m_colliding_with_claw, so staying in the
            // prize box resolves the item at any time.
            resolve_object();
        }
        else if (other.tag == "PrizeStuckDetector")
        {
            // Once past 5 seconds, every stay callback starts the unstick coroutine, and its own
            // guard drops the repeats while a move is running.
            m_time_spent_in_prize_stuck_detector += Time.deltaTime;
            if (m_time_spent_in_prize_stuck_detector > c_time_before_getting_rid_of_collision)
            {
                StartCoroutine(unstick_and_resolve_prize(c_unstick_interpolate_time));
            }
        }
        else if(other.tag != "MagnetHitBox" && other.tag != "Claw")
        {
            // Lets first reset the position of this object
            Spawner spawner = Spawner.get_instance();
            // Any tag other than the magnet box or the claw repositions the item on every frame it
            // stays inside.
            spawner.reset_object_position(this.gameObject);

            // We probably hit something in the world, to prevent from collecting
            // this item we want to hold off on collision for a little while until the
            // game figures out what to do
            StartCoroutine(turn_on_collision_after(1.0f));
        }
    }

    IEnumerator unstick_and_resolve_prize(float time_before_resolve)
    {
        // If we are already in this coroutine, just get out of here, don't wanna do
        // the same things twice
        if (m_in_unstick_coroutine)
            yield break;

        // If something weird happens, just resolve the prize
        GameClawz game_clawz = (GameClawz)GameBase.get_instance();
        // If there is no game manager or prize box to move toward, the item is collected on the
        // spot.
        if (!game_clawz || !game_clawz.get_prize_box_transform())
        {
            resolve_object();
            yield break;
        }
        
        m_in_unstick_coroutine = true;

        // Kinematic, so physics doesn't fight the scripted move.
        rigidbody.isKinematic = true;

        Vector3 start_pos = transform.position;
        Vector3 end_pos = game_clawz.get_prize_box_transform().position;
        // For example, a duration of 1.0 gives a multiplier of 1, so t grows by one frame's time
        // each frame.
        float time_inverse_multiplier = 1.0f / time_before_resolve;

        float t = 0.0f;
        // The item is carried toward the prize box. This coroutine never calls resolve_object; the
        // PrizeBox trigger branches do that on contact.
        while (t < 1.0f)
        {
            if (this.gameObject)
                this.gameObject.transform.position = Vector3.Lerp(start_pos, end_pos, t);

            yield return new WaitForEndOfFrame();
            t += Time.deltaTime * time_inverse_multiplier;
        }

        m_in_unstick_coroutine = false;
    }

    public void resolve_object()
    {
        // Order of steps: XP, the static event, type-specific rewards, the game's collected count,
        // then destruction. Handlers therefore see the item while it still exists.
        if (!m_can_be_redeemed)
            return;

        // Get the player reference
        Player player = Player.get_instance();
        if (player)
            player.gain_xp(m_xp_value, true);

        if (s_item_acquired != null)
            s_item_acquired(this);

        SoundManager sound_manager = SoundManager.get_instance();
        FXManager fx_manager = FXManager.get_instance();
        switch (m_item_type)
        {
            case ItemType.ITEM_COIN:
                if (player)
                {
                    // For coins, the item identifier is passed as the currency argument.
                    player.change_current_bonus_currency(m_item_identifier, true, true);
                }

                if (sound_manager)
                    sound_manager.play_sound(SoundItem.SoundEnum.SOUND_COIN_COLLECTED, false);

                // If the particle effect doesn't exist, that's alright, we don't need it to run
                if (fx_manager)
                {
                    // Coin particles are 1.5 times size, with zero for both emission values.
                    float particle_multiplier = 1.5f;
                    fx_manager.activate_fx(FXManager.FXTypes.FX_COIN_COLLECTED, particle_multiplier, 0.0f, 0.0f);
                }

                break;

            case ItemType.ITEM_PRIZE:

                MessageManager.display_message_static(MessageManager.MessageTypes.MSG_PRIZE_COLLECTED);

                if (sound_manager)
                    sound_manager.play_sound(SoundItem.SoundEnum.SOUND_PRIZE_COLLECTED, false);

                if (fx_manager)
                    fx_manager.activate_fx(FXManager.FXTypes.FX_ITEM_COLLECTED, 0.0f, 0.0f, 0.0f);

                // Increment prize count
                CollectionSetManager collection_set_manager = CollectionSetManager.get_instance();
                if (collection_set_manager)
                    collection_set_manager.increment_prize(m_collection_identifier, (CollectionSetManager.RarityTypes)m_item_identifier, 1);

                break;

            case ItemType.ITEM_PUZZLE:

                PuzzleManager puzzle_manager = PuzzleManager.get_instance();
                if (puzzle_manager)
                    puzzle_manager.prize_collected(m_item_identifier);

                if (sound_manager)
                    sound_manager.play_sound(SoundItem.SoundEnum.SOUND_PUZZLE_COLLECTED, false);

                if (fx_manager)
                {
                    // Puzzle pieces use ten times the default emission range and double size.
                    float min_emission = fx_manager.get_default_min_emission(FXManager.FXTypes.FX_ITEM_COLLECTED);
                    float max_emission = fx_manager.get_default_max_emission(FXManager.FXTypes.FX_ITEM_COLLECTED);

                    min_emission *= 10.0f;
                    max_emission *= 10.0f;

                    float size_multiplier = 2.0f;

                    fx_manager.activate_fx(FXManager.FXTypes.FX_ITEM_COLLECTED, size_multiplier, min_emission, max_emission);
                }

                break;

            case ItemType.ITEM_SPECIAL_ITEM:

                BonusManager bonus_manager = BonusManager.get_instance();
                // The bonus manager receives the whole game object of the special item.
                if (bonus_manager)
                    bonus_manager.activate_bonus(this.gameObject);

                if (sound_manager)
                    sound_manager.play_sound(SoundItem.SoundEnum.SOUND_SPECIAL_ITEM_COLLECTED, false);

                if (fx_manager)
                    fx_manager.activate_fx(FXManager.FXTypes.FX_ITEM_COLLECTED, 0.0f, 0.0f, 0.0f);

                break;
        }

        // Register to our game manager
        GameClawz game_mgr = (GameClawz)GameBase.get_instance();
        if (game_mgr)
            game_mgr.register_item_collected();

        Spawner spawner = Spawner.get_instance();
        // Destruction goes through Spawner, and that is the step that ends the item.
        spawner.destroy_object(this);
    }
    
    //------------------------------------ INTERNALS ------------------------------------//

    public void start_grabbed_coroutines(Transform grab_position_transform, float time_duration_of_scale)
    {
        // This class will handle the interpolation to the grabbed position, not the claw!
        StartCoroutine(lerp_to_claw(grab_position_transform));
        // Shrinks to a uniform 0.9 over the given time, running alongside the move to the claw.
        if (m_does_scale_when_grabbed)
            StartCoroutine(scale_over_time(Vector3.one * 0.9f, time_duration_of_scale));
    }

    IEnumerator lerp_to_claw(Transform grab_position_transform)
    {
        // Lets give the claw some time to get to it's starting position
        PrizeClawManager prize_claw_mgr = PrizeClawManager.get_instance();

        // Waits out the manager's attach delay before moving, so the claw can reach its position
        // first.
        if (prize_claw_mgr)
            yield return new WaitForSeconds(prize_claw_mgr.get_how_long_to_wait_for_attach());

        Vector3 start = transform.localPosition;
        Quaternion start_rotation = transform.localRotation;

        float t = 0.0f;

        // t grows by fixedDeltaTime per step, so the move to the strong grab point and the held
        // rotation takes about one second. It stops early if the item is put back under the
        // Spawner.
        while (t <= 1.0f)
        {
            // Break out if our parent is the spawner again
            if (transform.parent.CompareTag("Spawner"))
                break;

            // Lerp position
            transform.localPosition = Vector3.Lerp(start, m_strong_grab_transform.localPosition, Mathf.Clamp(t, 0.0f, 1.0f));

            // Lerp rotation
            transform.localRotation = Quaternion.Slerp(start_rotation, m_initial_rotation, Mathf.Clamp(t, 0.0f, 1.0f));

            yield return new WaitForFixedUpdate();
            t += Time.fixedDeltaTime;

        }
    }

    IEnumerator push_towards_this_point(GameObject source_object)
    {
        m_is_being_magnet_pulled = true;
        while (m_is_being_magnet_pulled)
        {
            // Stops when the source object has been destroyed.
            if (!source_object || !transform)
                break;

            // Calculate the direction of which to push
            Vector3 push_direction = source_object.transform.position - transform.position;

            // Push along this point
            rigidbody.AddForce(push_direction * 7.5f);

            // Wait for next fixed update
            yield return new WaitForFixedUpdate();
        }
    }

    public void set_magnet_pull(bool pull_on)
    {
        m_is_being_magnet_pulled = pull_on;
    }

    public bool is_collected_at_top()
    {
        return m_collected_at_top;
    }

    public void set_collected_at_top(bool collected)
    {
        m_collected_at_top = collected;
    }

    public void set_can_be_redeemed(bool can_be_redeemed)
    {
        m_can_be_redeemed = can_be_redeemed;
    }

    /// <summary>
    /// Turns off claw contact for 2.5 in-game seconds.
    /// </summary>
    public void turn_off_collision_with_claw()
    {
        m_colliding_with_claw = false;
        StartCoroutine(turn_on_collision_after(2.5f));
    }

    IEnumerator turn_on_collision_after(float time)
    {
        GameClawz game_clawz = (GameClawz)GameBase.get_instance();
        // Without a GameClawz, the flag is set without any wait.
        if (game_clawz)
            yield return StartCoroutine(game_clawz.wait_for_in_game_seconds(time));

        m_colliding_with_claw = true;
    }

    /// <summary>
    /// When reset is true the amount replaces the stored value; otherwise it is added, so 0.25
    /// twice gives 0.5.
    /// </summary>
    public void increase_amount_to_lower_object(float amount, bool reset)
    {
        if (reset)
            m_lower_amount_normalized = amount;
        else
            m_lower_amount_normalized += amount;
    }

    /// <summary>
    /// Updates the lowering amount, then queues a lowering move.
    /// </summary>
    public void lower_object(Vector3 offset, float amount, bool reset)
    {
        increase_amount_to_lower_object(amount, reset);
        StartCoroutine(lower_held_item());
    }

    IEnumerator lower_held_item()
    {
        // Wait for current coroutine to wrap up
        while (m_lowering_item)
            yield return new WaitForFixedUpdate();

        m_lowering_item = true;

        // Do the linear interpolation
        Vector3 start_position = transform.localPosition;
        Vector3 strong_position = get_strong_grab_position();

        // The target lies between the strong displacement (amount 0) and the weak one (amount 1).
        // Vector3.Lerp clamps amounts outside that range.
        Vector3 end_position = Vector3.Lerp(strong_position, get_weak_grab_position(), m_lower_amount_normalized);

        float time = 0.0f;
        while (time <= 1.0f)
        {
             // Break out if our parent is the spawner again
            if (transform.parent.CompareTag("Spawner"))
                break;

            // Lerp position
            transform.localPosition = Vector3.Lerp(start_position, end_position, time);

            yield return new WaitForFixedUpdate();
            time += Time.fixedDeltaTime / c_drop_time_during_checks;
        }

        m_lowering_item = false;
    }
}
