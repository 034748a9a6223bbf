using UnityEngine;

// Tells which category of device the game runs on, as the scene sets it; the managers scale their work by it.
public class ScalabilityManager : MonoBehaviour
{
	private static ScalabilityManager s_instance = null;
	
	public enum DeviceCategories
	{
		DEVICE_LOW,
		DEVICE_MEDIUM,
		DEVICE_HIGH
	}
	
	[SerializeField] private DeviceCategories m_device_category = DeviceCategories.DEVICE_HIGH;
	
	public void Awake()
	{
		//
		// singleton enforcement
		//
		if (!s_instance)
		{
			s_instance = this;
		}
		else
		{
			Debug.LogError("More than one ScalabilityManager in scene");
		}
	}
	
	//
	// singleton accessors
	//
	public static ScalabilityManager get_instance() { return s_instance; }
	
	public DeviceCategories get_current_device_category() { return m_device_category; }
}
