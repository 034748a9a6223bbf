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
            TimerItem item2 = (TimerItem) UnityEngine.Object.Instantiate(this.m_timer_prefab);
            item2.transform.parent = this.m_timer_position;
            item2.transform.localPosition = Vector3.up * this.m_current_position;
            item2.transform.localRotation = Quaternion.identity;
            item2.transform.localScale = Vector3.one;
            item2.init_float(timer_time, title);
            this.m_timer_items.Add(item2);
            this.m_current_position += this.m_delta_y;
            return item2;
        }
        return null;
    }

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
            TimerItem item2 = (TimerItem) UnityEngine.Object.Instantiate(this.m_timer_prefab);
            item2.transform.parent = this.m_timer_position;
            item2.transform.localPosition = Vector3.up * this.m_current_position;
            item2.transform.localRotation = Quaternion.identity;
            item2.transform.localScale = Vector3.one;
            item2.init_delegate(time_delegate, title);
            this.m_timer_items.Add(item2);
            this.m_current_position += this.m_delta_y;
            return item2;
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
        List<TimerItem> list = new List<TimerItem>();
        int num = 0;
        foreach (TimerItem item in this.m_timer_items)
        {
            if (!item.update())
            {
                list.Add(item);
                num++;
            }
            else if (num > 0)
            {
                item.move_timer((Vector3.down * ((float) num)) * this.m_delta_y);
            }
        }
        foreach (TimerItem item2 in list)
        {
            this.m_timer_items.Remove(item2);
            UnityEngine.Object.Destroy(item2.gameObject);
            this.m_current_position -= this.m_delta_y;
        }
    }

    public delegate float GetTimeDelegate();
}
