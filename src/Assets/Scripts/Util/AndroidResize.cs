/*
 * Holds one target aspect class and the resize items for it. AndroidResizeManager reads both
 * getters in Awake and applies the items when the screen matches.
 */
using UnityEngine;

public class AndroidResize : MonoBehaviour
{
    [SerializeField] AspectRatio m_aspect_ratio;
    [SerializeField] AndroidResizeItem[] m_resize_item_list;

    public enum AspectRatio
    {
        NexusOne_480x800,       // hdpi
        Droid_480x854,          // hdpi
        TegraTablet_600x1024,   // mdpi
        HTCLegend_320x480,      // mdpi
        Xoom_800x1280,          // xhdpi
    }

    public AndroidResizeItem[] get_resize_item_list()
    {
        return m_resize_item_list;
    }

    public AspectRatio get_aspect_ratio()
    {
        return m_aspect_ratio;
    }
}
