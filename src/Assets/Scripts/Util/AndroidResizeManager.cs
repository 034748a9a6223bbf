/*
 * Sorts the screen into one AspectRatio by its width-to-height ratio, once in Awake. It then walks
 * every AndroidResize of that type and starts one coroutine per Change on each item's object. Each
 * coroutine waits the change's delay if there is one, then sets the local position or local scale.
 * A null entry at any level is logged as a warning and skipped, so one empty inspector slot does
 * not stop the others.
 */
using UnityEngine;
using System.Collections;

public class AndroidResizeManager : MonoBehaviour
{
    [SerializeField] AndroidResize[] m_resize_list;

    void Awake()
    {
        float screen_width = Screen.width;
        float screen_height = Screen.height;

        // The ratio is width divided by height, so portrait screens give values below 1. Every
        // constant below is under 1, so a landscape ratio such as 800/480 matches no branch and
        // takes the default.
        float aspect_ratio = screen_width / screen_height;

        // This value is kept when nothing matches; only the log in the final else shows that it
        // happened.
        AndroidResize.AspectRatio aspect_ratio_type = AndroidResize.AspectRatio.NexusOne_480x800;

        // Mathf.Approximately allows only a tiny float tolerance, so each supported ratio is
        // listed on its own rather than as a range. The branches are tested in order and the first
        // match wins.
        if (Mathf.Approximately(aspect_ratio, (320f / 480f)))
        {
            aspect_ratio_type = AndroidResize.AspectRatio.HTCLegend_320x480;
        }
        else if (Mathf.Approximately(aspect_ratio, (480f / 800f)))
        {
            aspect_ratio_type = AndroidResize.AspectRatio.NexusOne_480x800;
        }
        else if (Mathf.Approximately(aspect_ratio, (540f / 960f)) || Mathf.Approximately(aspect_ratio, (480f / 854f)) || Mathf.Approximately(aspect_ratio, (768f / 1366f)))
        {
            aspect_ratio_type = AndroidResize.AspectRatio.Droid_480x854;
        }
        else if (Mathf.Approximately(aspect_ratio, 0.6f) || Mathf.Approximately(aspect_ratio, (600f / 1024f))) 
        {
            aspect_ratio_type = AndroidResize.AspectRatio.TegraTablet_600x1024;
        }
        else if (Mathf.Approximately(aspect_ratio, (640f / 1024f)))
        {
            aspect_ratio_type = AndroidResize.AspectRatio.Xoom_800x1280;
        }
        else
        {
            Debug.Log("No matching aspect ratio found, Resolution: " + screen_width + "x" + screen_height + ", Aspect Ratio: " + aspect_ratio + ", Defaulting to 400x800");
        }

        if (m_resize_list != null)
        {
            foreach (AndroidResize resize in m_resize_list)
            {
                if (resize != null)
                {
                    // Every AndroidResize of the matching type is applied, not only the first, so
                    // several lists can target one aspect.
                    if (aspect_ratio_type == resize.get_aspect_ratio())
                    {
                        if (resize.get_resize_item_list() != null)
                        {
                            foreach (AndroidResizeItem item in resize.get_resize_item_list())
                            {
                                if (item != null)
                                {
                                    if (item.get_change_list() != null)
                                    {
                                        if (item.get_game_object() != null)
                                        {
                                            foreach (Change change in item.get_change_list())
                                            {
                                                if (change != null)
                                                {
                                                    // A coroutine runs its body right away up to its
                                                    // first yield. So an undelayed change is applied
                                                    // during this call, and undelayed changes of the
                                                    // same type on one object land in list order, with
                                                    // the last one winning.
                                                    StartCoroutine(change_coroutine(item.get_game_object().transform, change.get_change_type(), change.get_change_values(),
                                                        change.get_start_later()));
                                                }
                                                else
                                                {
                                                    Debug.LogWarning("change is null");
                                                }
                                            }
                                        }
                                        else
                                        {
                                            Debug.LogWarning("m_game_object is null");
                                        }
                                    }
                                    else
                                    {
                                        Debug.LogWarning("m_change_list is null");
                                    }
                                }
                                else
                                {
                                    Debug.LogWarning("item is null");
                                }
                            }
                        }
                        else
                        {
                            Debug.LogWarning("m_resize_item_list is null");
                        }
                    }
                }
                else
                {
                    Debug.LogWarning("resize is null");
                }
            }
        }
        else
        {
            Debug.LogWarning("m_resize_list is null");
        }
    }

    IEnumerator change_coroutine(Transform target_transform, Change.ChangeType type, Vector3 new_value, float delay)
    {
        // A zero or negative delay skips waiting entirely rather than yielding for a frame.
        if (delay > 0)
        {
            yield return new WaitForSeconds(delay);
        }

        // Any other change type matches no case and leaves the transform untouched.
        switch (type)
        {
            case Change.ChangeType.LocalPosition:
                target_transform.localPosition = new_value;
                break;
            case Change.ChangeType.LocalScale:
                target_transform.localScale = new_value;
                break;
        }
    }
}
