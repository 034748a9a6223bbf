/*
 * Creates and tracks the physical items that drop into the machine (coins, prizes, puzzle pieces
 * and special items), each cloned from a prefab array that init picks by device category. The
 * spawn methods check the optional limits, place the clone near the spawn point with a small
 * random offset and pass it to create_object, which parents it, raises the per-type counters and
 * records it in a linked list. destroy_object and destroy_all undo those counters. The same list
 * is written to and read back from a per-scene binary file so that a scene's items can be
 * restored. init must run before any spawn or load call, since the active prefab arrays and limits
 * are only set there.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO; 

public class Spawner : MonoBehaviour 
{
#region SERIALIZED
    private const int FILE_VERSION_NUMBER = 4; // increase this number after we updated how we save the data so we can account for the differences

	/// <summary>
	/// Half-width of the square around the spawn point where items appear; each spawn adds
	/// Random.Range(-m_deviation, m_deviation) to x and to z, so 0.25 gives up to 0.5 units of
	/// spread per axis.
	/// </summary>
	[SerializeField] float m_deviation = 0.25f;
	[SerializeField] Transform m_spawn_location;
    [SerializeField] ItemBase[] m_prizes_normal;
    [SerializeField] ItemBase[] m_coins_normal;
    [SerializeField] ItemBase[] m_puzzle_pieces_normal;

    [SerializeField] ItemBase[] m_prizes_low;
    [SerializeField] ItemBase[] m_coins_low;
    [SerializeField] ItemBase[] m_puzzle_pieces_low;

    [SerializeField] ItemBase[] m_special_items;
    [SerializeField] ItemBase[] m_special_items_low;

    /// <summary>
    /// Per-device caps on items that exist at the same time; init copies one of these into
    /// m_max_num_of_spawns and then subtracts the puzzle piece allowance.
    /// </summary>
    [SerializeField] int m_max_num_of_spawns_low = 20;
    [SerializeField] int m_max_num_of_spawns_medium = 50;
    [SerializeField] int m_max_num_of_spawns_high = 55;

    [SerializeField] int m_max_num_of_puzzle_pieces = 2;
    [SerializeField] int m_max_num_of_prizes = 5;
    [SerializeField] int m_max_num_of_special_items = 5;

    /// <summary>
    /// On low devices init divides the prize and special item caps by this and rounds up, so 5 / 2
    /// = 2.5 becomes 3; zero or a negative value leaves the caps unchanged.
    /// </summary>
    [SerializeField] float m_low_spec_max_divider = 2;
    #endregion

    #region PRIVATE
    /// <summary>
    /// Active prefab arrays chosen by init from the normal or low sets; every spawn and load path
    /// reads from these.
    /// </summary>
    ItemBase[] m_prizes;
    ItemBase[] m_coins;
    ItemBase[] m_puzzle_pieces;
    ItemBase[] m_specials;
	/// <summary>
	/// Every live item made by create_object; each item keeps its own node, so destroy_object can
	/// remove it without a search.
	/// </summary>
	LinkedList<ItemBase> m_instantiated_objects = new LinkedList<ItemBase>();
    
    /// <summary>
    /// Counts all tracked items, puzzle pieces included; get_number_of_spawns subtracts the puzzles
    /// before comparing with the cap.
    /// </summary>
    int m_current_spawns = 0;
    int m_max_num_of_spawns = 0;

    int m_current_prizes = 0;
    int m_current_puzzles = 0;
    int m_current_coins = 0;
    int m_current_special_items = 0;

    /// <summary>
    /// Coin cap, set by init to whatever remains of the spawn cap after the prize cap.
    /// </summary>
    int m_max_num_of_coins = 0;

    /// <summary>
    /// Fixed rotation used only by spawn_prize and spawn_puzzle_piece; other paths use a random
    /// rotation.
    /// </summary>
    Quaternion m_initial_prize_rotation = Quaternion.Euler(-90.0f, 180.0f, 0.0f);
    #endregion

	static Spawner s_instance = null;
    /// <summary>
    /// The first Spawner to wake becomes the shared instance; any later one only logs an error,
    /// stays in the scene and does not replace it.
    /// </summary>
    public void Awake()
    {
        if (!s_instance)
        {
            s_instance = this;
        }
        else
        {
            Debug.LogError("More than one Spawner in scene");
        }
    }
	public static Spawner get_instance()
    {
		return s_instance;
	}
    
    /// <summary>
    /// Chooses prefab sets and caps from the device category and overwrites the serialized cap
    /// fields in place. With the defaults, low gives 20 - 2 = 18 spawns, ceil(5 / 2) = 3 prizes and
    /// 18 - 3 = 15 coins; high gives 55 - 2 = 53 spawns and 53 - 5 = 48 coins.
    /// </summary>
    public void init(ScalabilityManager scal_mgr)
    {
        ScalabilityManager.DeviceCategories current_device = scal_mgr.get_current_device_category();
        if (current_device == ScalabilityManager.DeviceCategories.DEVICE_LOW)
        {
            m_max_num_of_spawns = m_max_num_of_spawns_low;
            m_puzzle_pieces = m_puzzle_pieces_low;
            m_prizes = m_prizes_low;
            m_coins = m_coins_low;
            m_specials = m_special_items_low;

            if (m_low_spec_max_divider > 0)
            {
                m_max_num_of_prizes = Mathf.CeilToInt(m_max_num_of_prizes / m_low_spec_max_divider);
                m_max_num_of_special_items = Mathf.CeilToInt(m_max_num_of_special_items / m_low_spec_max_divider);
            }
        }
        else
        {
            m_puzzle_pieces = m_puzzle_pieces_normal;
            m_prizes = m_prizes_normal;
            m_coins = m_coins_normal;
            m_specials = m_special_items;

            // For a category other than medium or high, m_max_num_of_spawns keeps its previous
            // value before the subtraction below.
            if (current_device == ScalabilityManager.DeviceCategories.DEVICE_MEDIUM)
            {
                m_max_num_of_spawns = m_max_num_of_spawns_medium;
            }
            else if (current_device == ScalabilityManager.DeviceCategories.DEVICE_HIGH)
            {
                m_max_num_of_spawns = m_max_num_of_spawns_high;
            }
        }

        // Puzzle pieces are left out of the shared budget here and subtracted again in
        // get_number_of_spawns, so only their own cap limits them.
        m_max_num_of_spawns -= m_max_num_of_puzzle_pieces; // treating puzzle pieces differently from other items

        m_max_num_of_coins = m_max_num_of_spawns - m_max_num_of_prizes;
    }

    /// <summary>
    /// The count compared with the spawn cap: all tracked items minus puzzle pieces, which matches
    /// the puzzle allowance that init removed from the cap.
    /// </summary>
    public int get_number_of_spawns()
    {
        return m_current_spawns - m_current_puzzles;
    }

    public int get_max_number_of_spawns()
    {
        return m_max_num_of_spawns;
    }

	public GameObject spawn_random_item_of_type(ItemBase.ItemType type)
	{
		return spawn_random_item_of_type(type, true);
    }
    /// <summary>
    /// Recreates an item with the same kind and identifiers as the given prefab, never applying
    /// limits. Prizes reuse the item identifier as the rarity value. A null item or an unknown type
    /// returns null.
    /// </summary>
    public GameObject spawn_from_prefab(ItemBase item)
    {
        if (!item)
        {
            return null;
        }
        switch (item.get_item_type())
        {
            case ItemBase.ItemType.ITEM_COIN:
                return (GameBase.get_instance() as GameClawz).create_coin(false);
            case ItemBase.ItemType.ITEM_PRIZE:
                return spawn_prize(item.get_collection_identifier(), (CollectionSetManager.RarityTypes)item.get_item_identifier(), false);
            case ItemBase.ItemType.ITEM_PUZZLE:
                return PuzzleManager.get_instance().spawn_specific_puzzle_piece(item.get_item_identifier());
            case ItemBase.ItemType.ITEM_SPECIAL_ITEM:
                return spawn_special_item(item.get_item_identifier(), false);
            default:
                return null;
        }
    }
	/// <summary>
	/// For prizes and puzzle pieces the choice is left to CollectionSetManager and PuzzleManager,
	/// and coins come from the game object. Special items pass -1, so spawn_special_item draws a
	/// random index.
	/// </summary>
	public GameObject spawn_random_item_of_type(ItemBase.ItemType type, bool use_limit)
	{
		switch (type)
		{
			case ItemBase.ItemType.ITEM_NONE: return null;
            case ItemBase.ItemType.ITEM_COIN:
                return (GameBase.get_instance() as GameClawz).create_coin(use_limit);
			case ItemBase.ItemType.ITEM_PRIZE:
                return CollectionSetManager.get_instance().create_random_prize(use_limit, false);
            case ItemBase.ItemType.ITEM_PUZZLE:
                return PuzzleManager.get_instance().spawn_puzzle_piece(use_limit);
            case ItemBase.ItemType.ITEM_SPECIAL_ITEM:
                return spawn_special_item(-1, use_limit);
		}
		return null;
	}
	/// <summary>
	/// Moves an existing object back above the spawn point with a new random x/z offset and zeroes
	/// its velocity.
	/// </summary>
	public void reset_object_position(GameObject game_object)
    {
        Vector3 position;
        position.x = m_spawn_location.position.x + UnityEngine.Random.Range(-m_deviation, m_deviation);
        position.y = m_spawn_location.position.y;
        position.z = m_spawn_location.position.z +  UnityEngine.Random.Range(-m_deviation, m_deviation);
        game_object.rigidbody.velocity = Vector3.zero;
        game_object.transform.position = position;
    }

    public GameObject spawn_prize(Prize prize_script, bool uses_limit)
    {
        return spawn_prize(prize_script.get_collection_id(), prize_script.get_rarity_type(), uses_limit);
    }

	/// <summary>
	/// With uses_limit set, both the shared cap and the prize cap must have room. Returns a clone
	/// of the first prize prefab that matches the collection and rarity, or null with no sound when
	/// none matches.
	/// </summary>
	public GameObject spawn_prize(int collection_id, CollectionSetManager.RarityTypes rarity_type, bool uses_limit)
	{
        if (uses_limit)
        {
            if (get_number_of_spawns() >= m_max_num_of_spawns || !can_spawn_prize())
            {
                return null;
            }
        }
        SoundManager sound_manager = SoundManager.get_instance();     
        Vector3 position;        
		foreach (ItemBase ib in m_prizes)
		{
		    if (ib.is_correct_item(ItemBase.ItemType.ITEM_PRIZE, collection_id, (int)rarity_type))
		    {
		        position.x = m_spawn_location.position.x + UnityEngine.Random.Range(-m_deviation, m_deviation);
                position.y = m_spawn_location.position.y;
                position.z = m_spawn_location.position.z + UnityEngine.Random.Range(-m_deviation, m_deviation);
    			if (sound_manager)
                {
                    sound_manager.play_sound(SoundItem.SoundEnum.SOUND_PRIZE_FALL, false);
                }
    			return create_object(ib, position, m_initial_prize_rotation);
            }
		}
		return null;
	}	

	/// <summary>
	/// Spawns the special item at index item_id, or a random one when the index is out of range.
	/// The prefab at that index must also report itself as that special item; otherwise an error is
	/// logged and null is returned.
	/// </summary>
	public GameObject spawn_special_item(int item_id, bool uses_limit)
    {
        if (uses_limit)
        {
            if (get_number_of_spawns() >= m_max_num_of_spawns || !can_spawn_special_item())
            {
                return null;
            }
        }
        SoundManager sound_manager = SoundManager.get_instance();

        // An empty array is only logged, and execution carries on to the index step below.
        if (m_specials.Length <= 0)
        {
            Debug.LogError("m_specials.Length = " + m_specials.Length);
        }
        
        if (!MathHelper.within(item_id, 0, m_specials.Length)) // if item_id is not within range, randomize one
        {
            // Range(0, n << 2) draws 0 to 4n - 1 and >> 2 maps that back to 0 to n - 1; with 3
            // items, draws 0-3 give 0, 4-7 give 1 and 8-11 give 2.
            item_id = UnityEngine.Random.Range(0, m_specials.Length << 2) >> 2; // make sure we drop an item that can be instantiated
        }

        Vector3 position;
        ItemBase ib = m_specials[item_id];
        if (ib && ib.is_correct_item(ItemBase.ItemType.ITEM_SPECIAL_ITEM, item_id))
        {
            position.x = m_spawn_location.position.x + UnityEngine.Random.Range(-m_deviation, m_deviation);
            position.y = m_spawn_location.position.y;
            position.z = m_spawn_location.position.z + UnityEngine.Random.Range(-m_deviation, m_deviation);
            if (sound_manager)
            {
                sound_manager.play_sound(SoundItem.SoundEnum.SOUND_SPECIAL_ITEM_FALL, false);
            }
            return create_object(ib, position);
        }
        Debug.LogError("Trying to spawn a special item. but item is not special");
        return null;
    }

    /// <summary>
    /// Same checks as spawn_prize but against the coin cap; the coin prefab is matched by
    /// identifier alone.
    /// </summary>
    public GameObject spawn_coin(int identifier, bool uses_limit)
    {
        if (uses_limit)
        {
            if (get_number_of_spawns() >= m_max_num_of_spawns || !can_spawn_coin())
            {
                return null;
            }
        }
        
        SoundManager sound_manager = SoundManager.get_instance();     
        Vector3 position;

        foreach (ItemBase ib in m_coins)
        {
            if (ib.is_correct_item(ItemBase.ItemType.ITEM_COIN, identifier))
            {
                position.x = m_spawn_location.position.x + UnityEngine.Random.Range(-m_deviation, m_deviation);
                position.y = m_spawn_location.position.y;
                position.z = m_spawn_location.position.z + UnityEngine.Random.Range(-m_deviation, m_deviation);
                if (sound_manager)
                {
                    sound_manager.play_sound(SoundItem.SoundEnum.SOUND_COIN_FALL, false);
                }
                return create_object(ib, position);
            }
        }
        return null;
    }

    /// <summary>
    /// Only the puzzle cap is checked, because puzzle pieces sit outside the shared budget; the
    /// match compares against the piece's own ItemBase.
    /// </summary>
    public GameObject spawn_puzzle_piece(PuzzlePiece puzzle_piece, bool uses_limit)
    {
        if (uses_limit)
        {
            if (!can_spawn_puzzle_piece())
            {
                return null;
            }
        }

        SoundManager sound_manager = SoundManager.get_instance();     
        Vector3 position;
        ItemBase external_item_base = puzzle_piece.get_item_base();

        foreach (ItemBase ib in m_puzzle_pieces)
        {
            if (ib.is_correct_item(external_item_base))
            {
                position.x = m_spawn_location.position.x + UnityEngine.Random.Range(-m_deviation, m_deviation);
                position.y = m_spawn_location.position.y;
                position.z = m_spawn_location.position.z + UnityEngine.Random.Range(-m_deviation, m_deviation);
                if (sound_manager)
                {
                    sound_manager.play_sound(SoundItem.SoundEnum.SOUND_PUZZLE_FALL, false);
                }

                return create_object(ib, position, m_initial_prize_rotation);
            }
        }
        return null;
    }


    /// <summary>
    /// Every spawn and load path ends here. It clones the prefab under this object, raises the
    /// total and per-type counters, starts the puzzle or special effect and hands the clone its
    /// list node and a lifetime of 5 for puzzle pieces or 2 otherwise. The counts raised here must
    /// be lowered by destroy_object or rebuilt by destroy_all.
    /// </summary>
    private GameObject create_object(ItemBase item, Vector3 location, Quaternion rotation)
    {
        GameObject go_instance = (GameObject)GameObject.Instantiate(item.gameObject);
        ItemBase item_in_scene = go_instance.GetComponent<ItemBase>();

        // Parenting comes first; the position and rotation set next are in world space, so the
        // parent does not shift them.
        item_in_scene.transform.parent = gameObject.transform;
		item_in_scene.transform.position = location;
        item_in_scene.transform.rotation = rotation;
	
		m_current_spawns++;
        FXManager fx_manager = FXManager.get_instance();

        float lifetime = 2f;

        switch (item.get_item_type())
        {
            case ItemBase.ItemType.ITEM_COIN:
                m_current_coins++;
                break;
            case ItemBase.ItemType.ITEM_PRIZE:
                m_current_prizes++;
                break;
            case ItemBase.ItemType.ITEM_PUZZLE:
                if (fx_manager)
                {
                    fx_manager.activate_fx(FXManager.FXTypes.FX_PUZZLE, item_in_scene.transform);
                }
                lifetime = 5f;
                m_current_puzzles++;
                break;
            case ItemBase.ItemType.ITEM_SPECIAL_ITEM:
                if (fx_manager)
                {
                    fx_manager.activate_fx(FXManager.FXTypes.FX_SPECIAL_ITEM, item_in_scene.transform);
                }
                m_current_special_items++;
                break;
        }

        // AddLast returns the new node, which the item keeps; destroy_object later passes it back
        // to Remove.
        item_in_scene.init(m_instantiated_objects.AddLast(item_in_scene), lifetime);
	
        return go_instance;
    }

	/// <summary>
	/// Path for coins, special items and every loaded item: a random rotation, then a 180 degree
	/// turn about Y when the object's up vector and the camera's forward vector have a positive dot
	/// product.
	/// </summary>
	GameObject create_object(ItemBase item, Vector3 location)
	{        
        GameObject go_instance = create_object(item, location, UnityEngine.Random.rotation);

        if (Vector3.Dot(go_instance.transform.up, Camera.main.transform.forward) > 0) // if the prize is facing the player
        {
            go_instance.transform.rotation *= Quaternion.Euler(0, 180, 0); // make it face the other way
        }

        return go_instance;
	}
    /// <summary>
    /// Each per-type check compares a live count with its cap from init; the spawn methods add the
    /// shared cap check when uses_limit is set.
    /// </summary>
    public bool can_spawn_coin()
    {
        return m_current_coins < m_max_num_of_coins;
    }
    public bool can_spawn_puzzle_piece()
    {
        return m_current_puzzles < m_max_num_of_puzzle_pieces;
    }
    public bool can_spawn_prize()
    {
        return m_current_prizes < m_max_num_of_prizes;
    }
    public bool can_spawn_special_item()
    {
        return m_current_special_items < m_max_num_of_special_items;
    }
	/// <summary>
	/// Reverses create_object: removes the item's node, lowers the per-type and total counters and
	/// destroys its object.
	/// </summary>
	public void destroy_object(ItemBase item)
	{   
		m_instantiated_objects.Remove(item.get_node_reference());
        switch (item.get_item_type())
        {
            case ItemBase.ItemType.ITEM_COIN:
                m_current_coins--;
                break;
            case ItemBase.ItemType.ITEM_PRIZE:
                m_current_prizes--;
                break;
            case ItemBase.ItemType.ITEM_PUZZLE:
                m_current_puzzles--;
                // The puzzle piece has already been removed from the list, so the save written
                // here leaves it out of the scene file.
                GameBase game = GameBase.get_instance();
                if (game)
                {
                    save_instance_data(game.get_scene_number());
                }
                break;
            case ItemBase.ItemType.ITEM_SPECIAL_ITEM:
                m_current_special_items--;
                break;
        }
        m_current_spawns--;
		GameObject.Destroy(item.gameObject);
    }

    static string GetiPhoneDocumentsPath()
    {
        return Application.persistentDataPath;
    }
    public void save_instance_data(int scene_number)
    {
        // File layout, which the two readers below follow in the same order: version, item count,
        // then for each item its type, a collection id for prizes and puzzles only, the item id
        // and three position floats.
        string file_path = GetiPhoneDocumentsPath() + "/save" + scene_number + ".dat";
        if (File.Exists(file_path))
        {
            File.Delete(file_path);
        }
        BinaryWriter writer = new BinaryWriter(File.Create(file_path));
        writer.Write(FILE_VERSION_NUMBER);      // version number
        // Counts only entries whose object still exists, through Unity's object-to-bool
        // conversion, so the count matches the items that the loop below writes.
        int size = System.Linq.Enumerable.Count(m_instantiated_objects, item => item);
        writer.Write(size);	                    // number of items in file
        foreach (ItemBase item in m_instantiated_objects)
        {
            if (item)
            {
                writer.Write((int)item.get_item_type());         // ItemType
                if (item.get_item_type() == ItemBase.ItemType.ITEM_PRIZE || item.get_item_type() == ItemBase.ItemType.ITEM_PUZZLE)
                {
                    writer.Write(item.get_collection_identifier()); // collection id for prize or puzzle piece
                }
                writer.Write(item.get_item_identifier()); // item_id     
                writer.Write(item.transform.position.x);
                writer.Write(item.transform.position.y);
                writer.Write(item.transform.position.z);
            }
        }
        writer.Close();
    }
    /// <summary>
    /// Restores items from the scene file through create_object, which also counts them. A missing
    /// file or a different version loads nothing. Rotation is not stored, so loaded items get
    /// random rotations, and entries with no matching prefab in the active arrays are read and
    /// skipped.
    /// </summary>
    public void load_instance_data(int scene_number)
    {
        string file_path = GetiPhoneDocumentsPath() + "/save" + scene_number + ".dat";
        if (!File.Exists(file_path))
        {
            return;
        }
        using BinaryReader reader = new BinaryReader(File.Open(file_path, FileMode.Open));
        int version_number = reader.ReadInt32();
        if (version_number != FILE_VERSION_NUMBER)
        {
            reader.Close();
            return;
        }
        int size = reader.ReadInt32();

        Vector3 position;

        ItemBase.ItemType itemtype;
        // Keeps its last value from one entry to the next; only prize and puzzle entries overwrite
        // it.
        int collection_identifier = -1;
        int item_id;

        for (int count = 0; count < size; ++count)
        {
            itemtype = (ItemBase.ItemType)reader.ReadInt32();
            if (itemtype == ItemBase.ItemType.ITEM_PRIZE || itemtype == ItemBase.ItemType.ITEM_PUZZLE)
            {
                collection_identifier = reader.ReadInt32();
            }
            item_id = reader.ReadInt32();

            position.x = reader.ReadSingle();
            position.y = reader.ReadSingle();
            position.z = reader.ReadSingle();

            switch (itemtype)
            {
                case ItemBase.ItemType.ITEM_COIN:
                    foreach (ItemBase ib in m_coins)
                    {
                        if (ib.is_correct_item(itemtype, item_id))
                        {
                            create_object(ib, position);
                            break;
                        }
                    }
                    break;
                case ItemBase.ItemType.ITEM_PRIZE:
                    foreach (ItemBase ib in m_prizes)
                    {
                        if (ib.is_correct_item(itemtype, collection_identifier, item_id))
                        {
                            create_object(ib, position);
                            break;
                        }
                    }
                    break;
                case ItemBase.ItemType.ITEM_PUZZLE:
                    foreach (ItemBase ib in m_puzzle_pieces)
                    {
                        if (ib.is_correct_item(itemtype, collection_identifier, item_id))
                        {
                            create_object(ib, position);
                            break;
                        }
                    }
                    break;
                case ItemBase.ItemType.ITEM_SPECIAL_ITEM:
                    foreach (ItemBase ib in m_specials)
                    {
                        if (ib.is_correct_item(itemtype, item_id))
                        {
                            create_object(ib, position);
                            break;
                        }
                    }
                    break;
                default:
                    Debug.LogError("Error Loading from file");
                    // After an unknown type the remaining bytes can't be parsed, so the loop ends
                    // here.
                    count = size;
                    break;
            }
        }
        reader.Close();
    }

    /// <summary>
    /// Scans the scene file for a puzzle entry without creating anything, reading past each other
    /// entry's fields. Returns false when there is no file or the version differs.
    /// </summary>
    public bool is_puzzle_piece_in_scene(int scene_number)
    {
        string file_path = GetiPhoneDocumentsPath() + "/save" + scene_number + ".dat";
        if (!File.Exists(file_path))
        {
            return false;
        }
        using BinaryReader reader = new BinaryReader(File.Open(file_path, FileMode.Open));
        int version_number = reader.ReadInt32();
        if (version_number != FILE_VERSION_NUMBER)
        {
            reader.Close();
            return false;
        }
        int size = reader.ReadInt32();
        for (int i = 0; i < size; ++i)
        {
            ItemBase.ItemType item_type = (ItemBase.ItemType)reader.ReadInt32();
            if (item_type == ItemBase.ItemType.ITEM_PUZZLE)
            {
                reader.Close();
                return true;
            }
            if (item_type == ItemBase.ItemType.ITEM_PRIZE)
            {
                reader.ReadInt32();
            }
            reader.ReadInt32();
            reader.ReadSingle();
            reader.ReadSingle();
            reader.ReadSingle();
        }
        reader.Close();
        return false;
    }
    public ItemBase[] get_coin_array()
    {
        return m_coins;
    }
    /// <summary>
    /// These overloads default upwardsModifier to 0 and the mode to ForceMode.Force.
    /// </summary>
    public void cause_explosion_to_spawned_objects(float explosionForce, Vector3 explosionPosition, float explosionRadius)
    {
        cause_explosion_to_spawned_objects(explosionForce, explosionPosition, explosionRadius, 0, ForceMode.Force);
    }
    public void cause_explosion_to_spawned_objects(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier)
    {
        cause_explosion_to_spawned_objects(explosionForce, explosionPosition, explosionRadius, upwardsModifier, ForceMode.Force);
    }
    /// <summary>
    /// Pushes every live tracked item that has a rigidbody away from the point and turns off its
    /// collision with the claw; destroyed entries are skipped.
    /// </summary>
    public void cause_explosion_to_spawned_objects(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier, ForceMode mode)
    {
        foreach(ItemBase item in m_instantiated_objects)
        {
            if(item && item.rigidbody)
            {
                item.rigidbody.AddExplosionForce(explosionForce, explosionPosition, explosionRadius, upwardsModifier, mode);
                item.turn_off_collision_with_claw();
            }
        }
    }
    /// <summary>
    /// Non-interactive makes each body kinematic with gravity off, so physics stops moving it, and
    /// blocks redeeming it.
    /// </summary>
    public void set_all_objects_interactive(bool interactive)
    {
        foreach (ItemBase item in m_instantiated_objects)
        {
            item.rigidbody.isKinematic = !interactive;
            item.rigidbody.useGravity = interactive;
            item.set_can_be_redeemed(interactive);
        }
    }
    /// <summary>
    /// Each flag decides whether that type is destroyed. The counters are rebuilt from the items
    /// kept, and each kept item's node moves to a new list that replaces the old one. Destroyed
    /// items don't go through destroy_object, so no save is written.
    /// </summary>
    public void destroy_all(bool destroy_coins, bool destroy_special_gems, bool destroy_prizes, bool destroy_puzzle_pieces)
    {
        LinkedList<ItemBase> kept_items = new LinkedList<ItemBase>();
        m_current_spawns = 0;
        m_current_prizes = 0;
        m_current_puzzles = 0;
        m_current_coins = 0;
        m_current_special_items = 0;
        
        foreach (ItemBase item in m_instantiated_objects)
        {
            ItemBase.ItemType type = item.get_item_type();
            if (type == ItemBase.ItemType.ITEM_COIN && !destroy_coins || type == ItemBase.ItemType.ITEM_SPECIAL_ITEM && !destroy_special_gems
                    || type == ItemBase.ItemType.ITEM_PRIZE && !destroy_prizes || type == ItemBase.ItemType.ITEM_PUZZLE && !destroy_puzzle_pieces)
            {
                item.set_reference(kept_items.AddLast(item));
                m_current_spawns++;
                if (type == ItemBase.ItemType.ITEM_PRIZE)
                {
                    m_current_prizes++;
                }
                else if (type == ItemBase.ItemType.ITEM_PUZZLE)
                {
                    m_current_puzzles++;
                }
                else if (type == ItemBase.ItemType.ITEM_COIN)
                {
                    m_current_coins++;
                }
                else
                {
                    // Any kept type other than prize, puzzle or coin is counted as special.
                    m_current_special_items++;
                }
            }
            else
            {
                GameObject.Destroy(item.gameObject);
            }
        }
        m_instantiated_objects = kept_items;
    }
    /// <summary>
    /// Spawns at the exact spawn point, with no offset and no limit checks.
    /// </summary>
    public void DEBUG_create_object(ItemBase item)
    {
        create_object(item, m_spawn_location.position);
    }
}
