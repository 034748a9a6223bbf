/*
 * Draws a rope as a line through a chain of physics bodies. init follows CharacterJoint links from
 * a starting transform and caches each node's transform; update then copies their world positions
 * into the LineRenderer. Until init runs, update draws nothing and set_rope_enabled has no
 * renderer to toggle.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(LineRenderer))]
public class RopeDraw: MonoBehaviour {

	[SerializeField]
	private Transform m_first_joint;

	private Transform[] m_rope_node_transforms;
	private LineRenderer m_line_renderer;

	public void init() {
		m_line_renderer = GetComponent<LineRenderer>();

		if(m_first_joint) {
			LinkedList<Transform> linked_list = new LinkedList<Transform>();
			linked_list.AddLast(m_first_joint.transform);

			CharacterJoint current_joint = m_first_joint.GetComponent<CharacterJoint>();
			// The walk stops at the first node with no CharacterJoint, or whose joint has no
			// connected body.
			while(current_joint) {
				Rigidbody rb = current_joint.connectedBody;
				if(rb) {
					linked_list.AddLast(rb.transform);
					current_joint = rb.GetComponent<CharacterJoint>();
				}
				else {
					current_joint = null;
				}
			}

			m_rope_node_transforms = new Transform[linked_list.Count];
			linked_list.CopyTo(m_rope_node_transforms, 0);

			// One vertex per node, so every index update passes to SetPosition is in range.
			m_line_renderer.SetVertexCount(m_rope_node_transforms.Length);
		}
	}

	public void update() {
		if(m_rope_node_transforms != null) {
			for(int i = 0; i < m_rope_node_transforms.Length; ++i) {
				m_line_renderer.SetPosition(i, m_rope_node_transforms[i].position);
			}
		}
	}

	public void set_rope_enabled(bool enabled) {
		m_line_renderer.enabled = enabled;
	}
}
