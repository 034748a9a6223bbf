using UnityEngine;

public class InputHelper : MonoBehaviour
{
    #region private

    const float DOUBLE_TAP_TIME_LIMIT = 0.5f;
    const float LOCAL_TOUCH_SKIN_FACTOR = 1.3f;

    /// <summary>
    /// Start far in the past so a first tap can never pair up as a double tap.
    /// </summary>
    static float s_last_touch_began_time = -9000;
    static float s_touch_began_time = -9000;

    static event TouchCallback s_double_tap_event;

    #endregion

    public delegate void TouchCallback(int touch);


    #region PUBLIC

    public static void pre_update()
    {
        int input_count = get_touch_count();
        for (int i = 0; i < input_count; ++i)
        {
            TouchPhase phase = get_touch_phase(i);
            if (phase == TouchPhase.Began)
            {
                // Shifting the previous Began time keeps the last two tap starts. At Ended, the
                // current touch is measured against the tap before it.
                s_last_touch_began_time = s_touch_began_time;
                s_touch_began_time = Time.time;
            }
            else if (phase == TouchPhase.Ended)
            {
                // All touch indices share these two timestamps, so two fingers landing together
                // also qualify. Example: began 1.0, began 1.3, ended 1.4 gives 0.4, under 0.5.
                if (Time.time - s_last_touch_began_time < DOUBLE_TAP_TIME_LIMIT)
                {
                    if (s_double_tap_event != null)
                    {
                        s_double_tap_event(i);
                    }
                }
            }
        }
    }
    public static void post_update()
    {

    }

    public static int get_touch_count()
    {
        return Input.touchCount;
    }
    public static Vector2 get_touch_delta_position(int index)
    {
        return Input.GetTouch(index).deltaPosition;
    }
    public static TouchPhase get_touch_phase(int index)
    {
        return Input.GetTouch(index).phase;
    }
    public static Vector2 get_touch_position(int index)
    {
        return Input.GetTouch(index).position;
    }
    public static Ray get_screen_point_to_ray()
    {
        return Camera.main.ScreenPointToRay(Input.mousePosition);
    }
    public static void register_double_tap_callback(TouchCallback cb)
    {
        s_double_tap_event += cb;
    }
    public static void reset_double_tap()
    {
        // Restores the far-past sentinels so the next tap cannot pair with earlier ones.
        s_last_touch_began_time = -9000;
        s_touch_began_time = -9000;
    }

    /// <summary>
    /// Get touch position in viewport position
    /// </summary>
    /// <param name="index">touch index in GET_TOUCH_COUNT</param>
    /// <returns>viewport position</returns>
    public static Vector2 get_touch_viewport_position(int index)
    {
        // This only logs. The lookup below still runs with the same index.
        if (index >= get_touch_count())
        {
            Debug.LogError("InputHelper.get_touch_viewport_position passed out of bounds index (" + index + "/" + get_touch_count() + ")");
        }
        return Camera.main.ScreenToViewportPoint(get_touch_position(index));
    }

    /// <summary>
    /// Returns touch position relative to center
    /// orientation for using return_position.x and return_position.y is that are both in local space 1,1 being top right corner. -1,-1 is bottom left etc.
    /// max is LOCAL_TOUCH_SKIN_FACTOR. it means that the touch is return_position=(1,1) and outside
    /// of viewport, but within the skin factor().
    /// </summary>
    /// <param name="index"></param>
    /// <param name="center">center of local space in viewport position(0-1,0-1)</param>
    /// <param name="halfwidth">max width of square local space</param>
    /// <param name="halfheight"></param>
    /// <param name="touched"></param>
    public static Vector2 get_touch_viewport_local_square_position(int index, Vector2 center, float halfwidth, float halfheight, ref bool touched)
    {
        if (index >= get_touch_count())
        {
            Debug.LogError("InputHelper.get_touch_viewport_local_square_position passed out of bounds index (" + index + "/" + get_touch_count() + ")");
        }

        Vector2 return_position = get_touch_viewport_position(index) - center;
        // Example: center 0.5, halfwidth 0.25, touch at 0.8 gives 1.2. That counts as touched
        // within the 1.3 skin and is returned as 1.
        return_position.x /= halfwidth;
        return_position.y /= halfheight;
        // Ended touches never count as touched, even inside the square.
        touched = (get_touch_phase(index) != TouchPhase.Ended && return_position.x >= -LOCAL_TOUCH_SKIN_FACTOR && return_position.x <= LOCAL_TOUCH_SKIN_FACTOR 
            && return_position.y >= -LOCAL_TOUCH_SKIN_FACTOR && return_position.y <= LOCAL_TOUCH_SKIN_FACTOR);

        return new Vector2(Mathf.Clamp(return_position.x, -1, 1), Mathf.Clamp(return_position.y, -1, 1));
    }

    #endregion
}
