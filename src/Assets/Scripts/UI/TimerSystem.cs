/*
 * Keeps a vertical stack of TimerItem rows under m_timer_position, placing each new row at
 * m_current_position and then stepping that position by m_delta_y. Timers are keyed by title.
 * update ticks each row, removes expired ones and slides the rows below them up to close the gaps.
 */
using System.Collections.Generic;
using UnityEngine;

public class TimerSystem : MonoBehaviour
{
    private float m_current_position;
    [SerializeField]
    private float m_delta_y = -0.035f;
    private List<TimerItem> m_timer_items = new List<TimerItem>();
    [SerializeField]
    private TimerItem m_timer_prefab;
    [SerializeField]
    private UnityEngine.Transform m_timer_position;

    /// <summary>
    /// A timer with the same title gets the extra time added instead of a new row; returns null
    /// when no prefab is set.
    /// </summary>
    public TimerItem add_timer(float timer_time, string title)
    {
        foreach (TimerItem item in this.m_timer_items)
        {
            if (item.name == title)
            {
                item.add_time(timer_time);
                return item;
            }
        }
        if (this.m_timer_prefab)
        {
            TimerItem new_timer = (TimerItem) UnityEngine.Object.Instantiate(this.m_timer_prefab);
            new_timer.transform.parent = this.m_timer_position;
            new_timer.transform.localPosition = Vector3.up * this.m_current_position;
            new_timer.transform.localRotation = Quaternion.identity;
            new_timer.transform.localScale = Vector3.one;
            new_timer.init_float(timer_time, title);
            this.m_timer_items.Add(new_timer);
            this.m_current_position += this.m_delta_y;
            return new_timer;
        }
        return null;
    }

    /// <summary>
    /// An existing timer with this title is returned unchanged and keeps its old delegate.
    /// </summary>
    public TimerItem add_timer(GetTimeDelegate time_delegate, string title)
    {
        foreach (TimerItem item in this.m_timer_items)
        {
            if (item.name == title)
            {
                return item;
            }
        }
        if (this.m_timer_prefab)
        {
            TimerItem new_timer = (TimerItem) UnityEngine.Object.Instantiate(this.m_timer_prefab);
            new_timer.transform.parent = this.m_timer_position;
            new_timer.transform.localPosition = Vector3.up * this.m_current_position;
            new_timer.transform.localRotation = Quaternion.identity;
            new_timer.transform.localScale = Vector3.one;
            new_timer.init_delegate(time_delegate, title);
            this.m_timer_items.Add(new_timer);
            this.m_current_position += this.m_delta_y;
            return new_timer;
        }
        return null;
    }

    public void init()
    {
        if (!this.m_timer_prefab)
        {
            Debug.LogWarning("Need to hook up timer prefab to TimerSystem");
        }
    }

    public void update()
    {
        List<TimerItem> expired_timers = new List<TimerItem>();
        // expired_count is the number of expired rows seen so far, so each surviving row moves up
        // by that many steps. With m_delta_y at -0.035 and one expired row above, the move is down
        // × 1 × -0.035, which is 0.035 upward into the freed slot.
        int expired_count = 0;
        foreach (TimerItem item in this.m_timer_items)
        {
            if (!item.update())
            {
                expired_timers.Add(item);
                expired_count++;
            }
            else if (expired_count > 0)
            {
                item.move_timer((Vector3.down * expired_count) * this.m_delta_y);
            }
        }
        // Removal happens after the loop because changing a List during foreach throws. Each
        // removal moves the next-row position back one step.
        foreach (TimerItem expired_timer in expired_timers)
        {
            this.m_timer_items.Remove(expired_timer);
            UnityEngine.Object.Destroy(expired_timer.gameObject);
            this.m_current_position -= this.m_delta_y;
        }
    }

    /// <summary>
    /// Returns the seconds left for a delegate-driven timer.
    /// </summary>
    public delegate float GetTimeDelegate();
}
