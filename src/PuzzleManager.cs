/*
 * Tracks one scene's puzzle pieces: init gathers the PuzzlePiece children of the root, sorts them
 * so array index equals item identifier, and keeps a BitArray of collected flags plus a list of
 * indices still eligible to spawn. Spawning picks a random eligible index, hands that piece to the
 * Spawner and animates it spiralling down onto the floor. Collecting sets the piece's bit and
 * saves both flag sets to PlayerPrefs, packed 32 to an int and keyed by scene number. init must
 * run before loading, updating or spawning, since those use the arrays it creates. A
 * version-upgrade callback repairs spawnable flags in older saves.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PuzzleManager : MonoBehaviour {

	#region Variables

	// Singleton
	private static PuzzleManager s_instance = null;

	private Spawner m_spawner;

	// Structure containing data about puzzle
	private PuzzlePiece[] m_puzzle_pieces;

	// Indices in the m_puzzle_pieces array of the pieces we CAN spawn (but which we haven't yet collected)
	// We use a list so that we can remove things as we collect pieces
	private List<int> m_spawnable_puzzle_piece_indices;

	/// <summary>
	/// One bit per piece, indexed like m_puzzle_pieces; set in prize_collected and replaced
	/// outright by load_instance_data.
	/// </summary>
	private BitArray m_has_puzzle_pieces;

	/// <summary>
	/// Saved under a key with no scene number, so this flag is shared by every scene.
	/// </summary>
	private bool m_has_collected_first_piece;
	
	[SerializeField]
	private GameObject m_puzzle_root;

	[SerializeField]
	private float m_shake_magnitude = 1f;

	[SerializeField]
	private Transform m_puzzle_spawn_point;

	[SerializeField]
	private Collider m_floor_collider;

	/// <summary>
	/// Spiral drop parameters: total seconds, horizontal radius at the start, and full turns made
	/// over the drop.
	/// </summary>
	private float m_piece_drop_duration = 5f;
	private float m_piece_drop_start_spiral_radius = 1f;
	private float m_piece_drop_winding_number = 5f;

	#endregion

	/// <summary>
	/// The first instance wins; later ones log an error and are never returned by get_instance.
	/// </summary>
	public void Awake() {
		if(!s_instance) {
			s_instance = this;
		}
		else {
			Debug.LogError("More than one PuzzleManager in scene");
		}
	}

	public static PuzzleManager get_instance() {
		return s_instance;
	}

	public void init(Spawner spawner, GameClawz game) {
		if(!spawner) {
			Debug.LogError("spawner is invalid");
		}
		if(!game) {
			Debug.LogError("game is invalid");
		}
		if(!m_puzzle_root) {
			Debug.LogError("Puzzle root not setup for scene");
		}

		m_spawner = spawner;

		// Passing true includes inactive children, so hidden pieces are tracked as well.
		m_puzzle_pieces = m_puzzle_root.GetComponentsInChildren<PuzzlePiece>(true);
		
		m_has_puzzle_pieces = new BitArray(m_puzzle_pieces.Length, false);
		// Starts empty; pieces become spawnable only through load_instance_data or allow_spawn.
		m_spawnable_puzzle_piece_indices = new List<int>();

		// Sorting by item identifier makes array index equal identifier, which PuzzlePiece.init
		// checks and prize_collected and allow_spawn rely on.
		System.Array.Sort(m_puzzle_pieces, PuzzlePiece.get_index_comparer());
		
		for(int i = 0; i < m_puzzle_pieces.Length; ++i) {
			m_puzzle_pieces[i].init(i, game);
		}

		game.register_update_version_delegate(update_version);
	}

	public bool has_collected_first_piece() {
		return m_has_collected_first_piece;
	}

	public void set_has_collected_first_piece(bool new_val) {
		m_has_collected_first_piece = new_val;
	}

	public void update() {
		foreach(PuzzlePiece piece in m_puzzle_pieces) {
			piece.update();
		}
	}

	public GameObject spawn_specific_puzzle_piece(int index) {
		// Leaves the spawnable list unchanged, so this can spawn a piece that is collected or not
		// eligible.
		if(m_spawner && MathHelper.within(index, 0, m_puzzle_pieces.Length)) {
			GameObject puzzle_obj = m_spawner.spawn_puzzle_piece(m_puzzle_pieces[index], false);
			
			if(puzzle_obj) {
				StartCoroutine(puzzle_piece_spawn_fx_coroutine(puzzle_obj));
			}

			return puzzle_obj;
		}

		return null;
	}

	public GameObject spawn_puzzle_piece(bool uses_limit) {
		if(m_spawner && m_spawnable_puzzle_piece_indices.Count > 0) {
			// The int overload excludes the upper bound, so index falls in [0, Count).
			int index = UnityEngine.Random.Range(0, m_spawnable_puzzle_piece_indices.Count);

			GameObject puzzle_obj = m_spawner.spawn_puzzle_piece(m_puzzle_pieces[m_spawnable_puzzle_piece_indices[index]], uses_limit);
			
			if(puzzle_obj) {
				// Removed only when the Spawner returns an object, so a failed spawn keeps the
				// piece eligible.
				m_spawnable_puzzle_piece_indices.RemoveAt(index);

				StartCoroutine(puzzle_piece_spawn_fx_coroutine(puzzle_obj));
			}
			
			return puzzle_obj;
		}
		return null;
	}

	private IEnumerator puzzle_piece_spawn_fx_coroutine(GameObject piece_obj) {
		if(piece_obj.GetComponent<Rigidbody>() == null) {
			piece_obj.AddComponent<Rigidbody>();
		}

		// Kinematic while the script drives position, then released at the end so physics takes
		// over.
		piece_obj.rigidbody.isKinematic = true;

		float start_timestamp = Time.time;
		// Gap between the piece's bottom and the floor's top, e.g. bottom at y=3 and floor top at
		// y=1 gives 2, so the piece ends resting on the floor.
		float drop_distance = piece_obj.collider.bounds.min.y - m_floor_collider.bounds.max.y;
		Vector3 start_center = piece_obj.transform.position;
		Vector3 destination = start_center;

		destination.y -= drop_distance;

		float t_param = (Time.time - start_timestamp) / m_piece_drop_duration;

		while(t_param < 1f) {
			// With the next line, radius = start radius × (t−1)²: full at t=0, a quarter at t=0.5,
			// zero at t=1, so the spiral tightens onto the destination.
			float radius = t_param - 1f; // polynomial value (t^2 - 2t + 1)
			radius *= m_piece_drop_start_spiral_radius * radius;
			// With 5 turns, t=0.1 already gives one full revolution.
			float theta = 2f * Mathf.PI * m_piece_drop_winding_number * t_param;
			Vector3 center = Vector3.Lerp(start_center, destination, t_param);
			piece_obj.transform.position = new Vector3((radius * Mathf.Sin(theta)) + center.x,
				center.y,
				(radius * Mathf.Cos(theta)) + center.z);

			yield return new WaitForEndOfFrame();

			// Recomputed from elapsed time, so the drop lasts m_piece_drop_duration whatever the
			// frame rate.
			t_param = (Time.time - start_timestamp) / m_piece_drop_duration;
		}

		// The last frame's t can stop short of 1, so the piece is snapped to the exact end point.
		piece_obj.transform.position = destination;
		piece_obj.rigidbody.isKinematic = false;
	}

	public int get_num_pieces_collected() {
		int count = 0;

		foreach(bool has_collected_piece in m_has_puzzle_pieces) {
			if(has_collected_piece) {
				++count;
			}
		}

		return count;
	}

	public int get_total_num_pieces() {
		return m_puzzle_pieces.Length;
	}

	public void save_instance_data(int scene_number) {
		// 32 flags per int, e.g. 18 pieces need 1 int and 40 need 2; zero pieces would give 0,
		// hence the clamp below.
		int arr_len = Mathf.CeilToInt(m_has_puzzle_pieces.Count / 32.0f);

		if(arr_len <= 0) {
			Debug.LogError("puzzle piece flags are borked! count calculation became " + arr_len);
			arr_len = 1;
		}

		// copy to integer array to save out to player prefs
		int[] collected_int_array = new int[arr_len];
		// BitArray.CopyTo packs bit 0 into the lowest bit of element 0.
		m_has_puzzle_pieces.CopyTo(collected_int_array, 0);

		// set up the spawnable array
		BitArray spawnable_array = new BitArray(m_has_puzzle_pieces.Count, false);
		foreach(int index in m_spawnable_puzzle_piece_indices) {
			spawnable_array[index] = true;
		}

		// copy that over!
		int[] spawnable_int_array = new int[arr_len];
		spawnable_array.CopyTo(spawnable_int_array, 0);

		// save out if we've collected THIS piece
		for(int i = 0; i < collected_int_array.Length; ++i) {
			PlayerPrefs.SetInt("has_puzzle_pieces_" + scene_number + "-p" + i, collected_int_array[i]);
			PlayerPrefs.SetInt("is_spawnable_" + scene_number + "-p" + i, spawnable_int_array[i]);
		}

		// These per-scene totals let update_version inspect a scene whose pieces are not loaded.
		PlayerPrefs.SetInt("scene_" + scene_number + "::puzzle_pieces_collected", get_num_pieces_collected());
		PlayerPrefs.SetInt("PuzzleManager::has_collected_puzzle_piece", m_has_collected_first_piece ? 1 : 0);
		PlayerPrefs.SetInt("scene_" + scene_number + "::puzzle_piece_count", m_puzzle_pieces.Length);
	}

	public void load_instance_data(int scene_number) {
		// Relies on the BitArray sized in init, so this must run after init.
		int arr_len = Mathf.CeilToInt((m_has_puzzle_pieces.Count / 32.0f));
		
		if(arr_len <= 0) {
			Debug.LogError("puzzle piece flags are borked! count calculation became " + arr_len);
			arr_len = 1;
		}

		int[] collected_int_array = new int[arr_len];
		int[] spawnable_int_array = new int[arr_len];

		// load in if we've collected THIS piece
		for(int i = 0; i < collected_int_array.Length; ++i) {
			collected_int_array[i] = PlayerPrefs.GetInt("has_puzzle_pieces_" + scene_number + "-p" + i, 0);
			// Default -1 has every bit set, so a scene with no saved data treats all its pieces as
			// spawnable.
			spawnable_int_array[i] = PlayerPrefs.GetInt("is_spawnable_" + scene_number + "-p" + i, -1);
		}

		// Its Count becomes a multiple of 32, e.g. 32 for 18 pieces.
		m_has_puzzle_pieces = new BitArray(collected_int_array);
		BitArray spawnable_array = new BitArray(spawnable_int_array);

		for(int i = 0; i < m_puzzle_pieces.Length; ++i) {
			// Pieces flagged does_not_spawn_normally stay out of the list even when saved as
			// spawnable.
			if(spawnable_array[i] && !m_puzzle_pieces[i].get_item_base().does_not_spawn_normally()) {
				m_spawnable_puzzle_piece_indices.Add(i);
			}

			if(m_has_puzzle_pieces[i]) {
				// Restores collected pieces straight to their final pose, with no animation.
				m_puzzle_pieces[i].set_collected();
			}
		}

		m_has_collected_first_piece = PlayerPrefs.GetInt("PuzzleManager::has_collected_puzzle_piece", 0) != 0;
	}

	private void update_version(float from_version, float to_version) {
		// Only saves from before 1.3 are repaired.
		if(from_version < 1.3f) {
			bool machine_two_unlocked = (PlayerPrefs.GetInt("machine_two_unlocked", 0) != 0);
			
			GameBase gb = GameBase.get_instance();
			Spawner spawner = Spawner.get_instance();
			
			// restores any piece removal / restoration that was erroneously done
			// this code basically says "if the player has no pieces, and they aren't in the
			// middle of a puzzle achievement mission, and they have no extra pieces spawnable,
			// these pieces should be reset to be permanently spawnable"
			for(int scene_number = 0; scene_number < (machine_two_unlocked ? 2 : 1); ++scene_number) {
				// Assumes 18 pieces when no count was ever saved.
				int piece_cnt = PlayerPrefs.GetInt("scene_" + scene_number + "::puzzle_piece_count", 18);
				int arr_len = Mathf.CeilToInt(piece_cnt / 32.0f);
				
				if(arr_len <= 0) {
					Debug.LogError("puzzle piece flags are borked in scene " + scene_number + "! count calculation became " + arr_len);
					arr_len = 1;
				}

				int[] spawnable_int_array = new int[arr_len];
				for(int i = 0; i < spawnable_int_array.Length; ++i) {
					spawnable_int_array[i] = PlayerPrefs.GetInt("is_spawnable_" + scene_number + "-p" + i, -1);
				}
				
				BitArray spawnable_array = new BitArray(spawnable_int_array);

				// booleans indicating various levels of nothingity-ness that can happen
				bool collected_no_pieces = (PlayerPrefs.GetInt("scene_" + scene_number + "::puzzle_pieces_collected", 0) == 0);
				bool no_pieces_available_to_spawn = true;
				// Stops at the first spawnable bit.
				for(int i = 0; i < piece_cnt && no_pieces_available_to_spawn; ++i) {
					no_pieces_available_to_spawn = !spawnable_array[i];
				}
				// A piece currently in the scene means the player is mid-mission, so that scene is
				// left alone.
				bool in_middle_of_achievement = (spawner != null) && spawner.is_puzzle_piece_in_scene(scene_number);

				// if that's the case, we need to reset the spawnable flags
				if(collected_no_pieces && no_pieces_available_to_spawn && !in_middle_of_achievement) {
					// write that data out!
					for(int i = 0; i < spawnable_int_array.Length; ++i) {
						// -1 marks every piece in the chunk spawnable.
						PlayerPrefs.SetInt("is_spawnable_" + scene_number + "-p" + i, -1);
					}

					// actually allow the pieces to spawn if we're in the scene we're talking about
					if(gb != null && gb.get_scene_number() == scene_number) {
						for(int id = 0; id < m_puzzle_pieces.Length; ++id) {
							// allow secret phantom pieces to spawn? why not...
							allow_spawn(id);
						}
					}
				}
			}
		}
	}

	public void allow_spawn(int identifier) {
		if(MathHelper.within(identifier, 0, m_puzzle_pieces.Length)) {
			// There is no duplicate check, so an index added twice is twice as likely to be picked
			// by spawn_puzzle_piece.
			m_spawnable_puzzle_piece_indices.Add(identifier);
		}
	}

	public bool can_spawn_puzzle_piece() {
		return m_spawnable_puzzle_piece_indices.Count > 0;
	}

	public void prize_collected(int identifier) {
		// identifier is used directly as the array index, valid because init sorted pieces by item
		// identifier.
		m_puzzle_pieces[identifier].collect();

		// actually register for score
		m_has_puzzle_pieces[identifier] = true;

		// save out PuzzleManager data (because piece count will update, etc)
		GameBase gb = GameBase.get_instance();
		if(gb) {
			// Persists to the current scene's keys right away, so the new count and flags survive
			// a quit.
			save_instance_data(gb.get_scene_number());
		}
	}

	public Transform get_puzzle_spawn_point() {
		return m_puzzle_spawn_point;
	}

	public float get_shake_magnitude() {
		return m_shake_magnitude;
	}
}
