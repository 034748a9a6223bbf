/*
 * Shows a mission reward as up to three labels: currency, consumables and experience. Each label
 * reads "x" followed by its amount. Only amounts above zero are shown, and the visible labels are
 * centered on the group's origin, spaced by m_rewards_spacing. init logs any missing label and
 * then hides all three through clear.
 */
using UnityEngine; 

public class MissionRewardsGroup : MonoBehaviour
{
	[SerializeField]
	private TextMesh m_reward_currency_amount_text_mesh;
	
	[SerializeField]
	private TextMesh m_reward_consumable_amount_text_mesh;
	
	[SerializeField]
	private TextMesh m_reward_experience_amount_text_mesh;

	[SerializeField]
	private Vector2 m_rewards_spacing;

	public void init()
	{
		// try to find all references
		if (m_reward_currency_amount_text_mesh == null)
		{
			Debug.LogError( "reward currency text mesh not hooked up to MissionInfoScreen!" );
		}

		if (m_reward_consumable_amount_text_mesh == null)
		{
			Debug.LogError( "reward consumable text mesh not hooked up to MissionInfoScreen!" );
		}

		if (m_reward_experience_amount_text_mesh == null)
		{
			Debug.LogError( "reward experience text mesh not hooked up to MissionInfoScreen!" );
		}

		// clear our element
		clear();
	}

	public void clear()
	{
		// Deactivates each label together with its children.
		m_reward_currency_amount_text_mesh.gameObject.SetActiveRecursively( false );
		m_reward_consumable_amount_text_mesh.gameObject.SetActiveRecursively( false );
		m_reward_experience_amount_text_mesh.gameObject.SetActiveRecursively( false );
	}

	public void represent_reward( Mission.MissionReward reward ) 
	{
		// A null reward returns at once and leaves the labels as they were.
		if ( null == reward )
		{
			return;
		}

		// Counts the labels that will show, so the row can be centered before any is placed.
		int num_rewards_present = 0;
		if (reward.m_amount_of_currency > 0)
		{
			m_reward_currency_amount_text_mesh.text = "x" + reward.m_amount_of_currency;
			num_rewards_present++;
		}

		if (reward.m_amount_of_consumables > 0)
		{
			m_reward_consumable_amount_text_mesh.text = "x" + reward.m_amount_of_consumables;
			num_rewards_present++;
		}

		if (reward.m_amount_of_experience > 0.0f)
		{
			m_reward_experience_amount_text_mesh.text = "x" + reward.m_amount_of_experience;
			num_rewards_present++;
		}

		// position them 
		Vector3 start_pos = -0.5f * (num_rewards_present - 1) * m_rewards_spacing;

		// start_pos is -0.5 × (count − 1) × spacing. With spacing (2,0): one label sits at 0; two
		// at (-1,0) and (1,0); three at (-2,0), (0,0) and (2,0). The Vector2-to-Vector3 conversion
		// sets z to 0.
		if (reward.m_amount_of_currency > 0)
		{
			m_reward_currency_amount_text_mesh.transform.localPosition = start_pos;
			m_reward_currency_amount_text_mesh.gameObject.SetActiveRecursively( true );
			start_pos += (Vector3)m_rewards_spacing;
		}
		else
		{
			// A zero or negative amount hides its label and takes no slot, so the next label moves
			// into its place.
			m_reward_currency_amount_text_mesh.gameObject.SetActiveRecursively( false );
		}

		if (reward.m_amount_of_consumables > 0)
		{
			m_reward_consumable_amount_text_mesh.transform.localPosition = start_pos;
			m_reward_consumable_amount_text_mesh.gameObject.SetActiveRecursively( true );
			start_pos += (Vector3)m_rewards_spacing;
		}
		else
		{
			m_reward_consumable_amount_text_mesh.gameObject.SetActiveRecursively( false );
		}

		// Experience is a float, so any fraction above zero shows a label.
		if (reward.m_amount_of_experience > 0.0f)
		{
			m_reward_experience_amount_text_mesh.transform.localPosition = start_pos;
			m_reward_experience_amount_text_mesh.gameObject.SetActiveRecursively( true );
			start_pos += (Vector3)m_rewards_spacing;
		}
		else
		{
			m_reward_experience_amount_text_mesh.gameObject.SetActiveRecursively( false );
		}
	}
}
