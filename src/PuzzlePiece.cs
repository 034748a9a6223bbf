using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A piece that stays hidden at the spawn point until collected. It then tweens from the spawn
/// point to its board slot over ANIMATION_DURATION seconds.
/// </summary>
public class PuzzlePiece : MonoBehaviour {

	#region Classes/Enums

	// Enum defining the state a puzzle piece is for animation purposes (collecting -> collected)
	private enum PuzzlePieceState {

		UNCOLLECTED,	// 0
		COLLECTING,		// 1
		COLLECTED,		// 2

	}

	// Class implementing IComparer to compare based on item_base identifier.
	public class IndexComparer: IComparer<PuzzlePiece> {
		public int Compare(PuzzlePiece a, PuzzlePiece b) {
			// Difference-based compare. It assumes identifiers are small enough that the
			// subtraction cannot overflow, and it needs m_item_base set on both pieces.
			return a.m_item_base.get_item_identifier() - b.m_item_base.get_item_identifier();
		}
	}

	#endregion

	#region Static/Readonly Variables

	// Animation Start Rot Offset
	private readonly static Vector3 COLLECTION_ANIMATION_BEGIN_LOCAL_ROT_OFFSET = new Vector3(0.0f, 1440.0f, 0.0f);// 4 full 360 rotations in Y axis, makes animation look cooler

	// Time in seconds the animation lasts
	private const float ANIMATION_DURATION = 5.0f;

	#endregion

	#region Variables

	// Item corresponding to puzzle piece
	[SerializeField]
	private ItemBase m_item_base;

	// Transform of marker
	private Transform m_transform_copy;

	// Local rotation to apply to self
	private Vector3 m_animation_start_local_rotation;

	// Save off prefab transform data
	private Vector3 m_cached_local_rotation;

	// Current state
	private PuzzlePieceState m_state;

	// Timestamp puzzle piece collected
	private float m_collected_timestamp;

	// Light associated with puzzle piece
	private GameObject m_light_obj;

	// Backside of prefab
	private GameObject m_backside;

	[SerializeField]
	private Renderer m_renderer;

	// GameClawz with which we can shake the camera!
	private GameClawz m_game;

	#endregion

	public void init(int index, GameClawz game) {
		// Create copy-of-self
		GameObject go = new GameObject(gameObject.name + "-Marker");
		// The marker keeps the piece's board pose, because the piece itself is moved to the spawn
		// point below.
		m_transform_copy = go.transform;
		
		m_transform_copy.parent = transform.parent;
		m_transform_copy.localPosition = transform.localPosition;
		m_transform_copy.localRotation = transform.localRotation;
		m_transform_copy.localScale = transform.localScale;
		
		// The clone loses its PuzzlePiece so it is not treated as another piece. It is mirrored in
		// X and turned 180 degrees about Y (quaternion 0,1,0,0) to form the back face.
		m_backside = Instantiate(gameObject) as GameObject;
		Destroy(m_backside.GetComponent<PuzzlePiece>());
		m_backside.transform.parent = transform;
		m_backside.transform.localScale = new Vector3(-1, 1, 1);
		m_backside.transform.localRotation = new Quaternion(0, 1f, 0, 0);
		m_backside.transform.localPosition = Vector3.zero;
		
		// Cached before the start rotation overwrites it below.
		m_cached_local_rotation = transform.localRotation.eulerAngles;
		m_animation_start_local_rotation = m_cached_local_rotation + COLLECTION_ANIMATION_BEGIN_LOCAL_ROT_OFFSET;

		if(!m_item_base) {
			Debug.LogError("Puzzle piece " + gameObject.name + " has no item base connected to it.");
		}

		// Depends on PuzzleManager sorting pieces by identifier before calling init.
		if(m_item_base && index != m_item_base.get_item_identifier()) {
			Debug.LogError("Puzzle piece " + gameObject.name + " has mismatched index (" + index + " - " + m_item_base.get_item_identifier() + ").");
		}

		if(game == null) {
			Debug.LogError("Puzzle piece " + gameObject.name + " was passed null GameClawz object in init.");
		}
		m_game = game;

		//set our position at the cached spawn point
		transform.position = PuzzleManager.get_instance().get_puzzle_spawn_point().position;

		//start rotated
		transform.localRotation = Quaternion.Euler(m_animation_start_local_rotation);

		DepthManager.setup_render_queue(gameObject, DepthManager.DepthValues.DEPTH_UI2);

		// set the renderer
		if(m_renderer) {
			// Hidden until collect or set_collected enables it.
			m_renderer.enabled = false;
		}
		else if(renderer) {
			m_renderer = renderer;
			renderer.enabled = false;
		}
	}

	public ItemBase get_item_base() {
		return m_item_base;
	}

	public void update() {
		switch(m_state) {
			case PuzzlePieceState.UNCOLLECTED: {
				break;
			}

			case PuzzlePieceState.COLLECTING: {
				float time_ratio = (Time.time - m_collected_timestamp) / ANIMATION_DURATION;

				if(time_ratio > 1.0f) {
					// Move everything where it belongs
					set_collected();

					if(m_game) {
						m_game.shake_camera(1, PuzzleManager.get_instance().get_shake_magnitude());
					}

					PuzzleManager puzzle_manager = PuzzleManager.get_instance();
					if(puzzle_manager) {
						if(!puzzle_manager.has_collected_first_piece()) {
							// show the user the tool tips if this is their first
							GameUIManager gm = GameUIManager.get_instance();
							if(gm) {
								PrizesScreen ps = gm.get_prizes_screen();
								if(ps) {
									// A coroutine cannot start on an inactive object, so the
									// object is activated first.
									this.gameObject.active = true;
									StartCoroutine(ps.show_first_collection_and_show_tool_tips());
								}
							}

							// update PuzzleManager if needed
							puzzle_manager.set_has_collected_first_piece(true);

						} else if(puzzle_manager.get_num_pieces_collected() < puzzle_manager.get_total_num_pieces()) {
							MessageManager.display_message_static(MessageManager.MessageTypes.MSG_PUZZLE_PIECE_COLLECTED,
									puzzle_manager.get_num_pieces_collected().ToString());
						} else {
							MessageManager.display_message_static(MessageManager.MessageTypes.MSG_PUZZLE_SCREEN_COMPLETE);
						}
					}
				} else {
					// Tween position, then tween rotation
					transform.position = Vector3.Lerp(PuzzleManager.get_instance().get_puzzle_spawn_point().position, m_transform_copy.position, time_ratio);
					transform.localRotation = Quaternion.Euler(Vector3.Lerp(m_animation_start_local_rotation, m_cached_local_rotation, time_ratio));
				}
			
				break;
			}

			case PuzzlePieceState.COLLECTED: {
				break;
			}

			default: {
				Debug.LogError("State of puzzle piece " + gameObject.name + " is invalid!");
				break;
			}
		}
	}

	public void collect() {
		// The tween is advanced only through update, which PuzzleManager.update calls each frame.
		m_collected_timestamp = Time.time;
		m_state = PuzzlePieceState.COLLECTING;

		if(m_renderer) {
			m_renderer.enabled = true;
		}

		GameUIManager gm = GameUIManager.get_instance();
		if(gm) {
			PrizesScreen ps = gm.get_prizes_screen();
			if(ps) {
				ps.show_puzzle();
				ps.on_bring_in(true);
			}
		}
	}

	/// <summary>
	/// Jumps straight to the final pose. It is used at the end of the tween and when loading
	/// already-collected pieces.
	/// </summary>
	public void set_collected() {
		transform.position = m_transform_copy.position;
		transform.localRotation = Quaternion.Euler(m_cached_local_rotation);
		m_state = PuzzlePieceState.COLLECTED;

		if(m_renderer) {
			m_renderer.enabled = true;
		}
	}

	public static IComparer<PuzzlePiece> get_index_comparer() {
		return new IndexComparer();
	}
}
