/*
 * Shows one countdown row with a title and the remaining time as minutes and seconds. The time
 * either counts down by the game's frame time on each update or is read from a GetTimeDelegate.
 * update returns false once the time is no longer positive, which TimerSystem treats as expiry.
 * move_timer slides the row by an offset, merging offsets that arrive while a slide is running.
 */
using System.Collections;
using UnityEngine;

public class TimerItem : MonoBehaviour
{
    /// <summary>
    /// Remaining time in seconds.
    /// </summary>
    private float m_lifetime;
    [SerializeField]
    private UnityEngine.TextMesh m_name_text_mesh;
    private TimerSystem.GetTimeDelegate m_get_time_delegate;
    private Vector3 m_target;
    private float m_timer_lerp_time = 0.75f;
    [SerializeField]
    private UnityEngine.TextMesh m_timer_text_mesh;
    private bool m_move_timer_coroutine_running;

    public void add_time(float time)
    {
        this.m_lifetime += time;
    }

    public void init_delegate(TimerSystem.GetTimeDelegate time_delegate, string title)
    {
        if (this.m_name_text_mesh)
        {
            // The object is renamed to the title only when a name mesh exists, and TimerSystem
            // finds existing timers by that object name.
            base.name = title;
            this.m_name_text_mesh.text = title;
        }
        this.m_get_time_delegate = time_delegate;
        if (time_delegate != null)
        {
            this.m_lifetime = time_delegate();
        }
        else
        {
            Debug.LogError("Passed null GetTimeDelegate to timer");
        }
        if (this.m_timer_text_mesh)
        {
            // For example, 125.4 seconds rounds to 125 and shows as "02:05".
            int seconds = Mathf.RoundToInt(this.m_lifetime);
            int minutes = seconds / 60;
            seconds %= 60;
            this.m_timer_text_mesh.text = string.Empty + minutes.ToString("00") + ":" + seconds.ToString("00");
        }
    }

    public void init_float(float lifetime, string title)
    {
        if (this.m_name_text_mesh)
        {
            base.name = title;
            this.m_name_text_mesh.text = title;
        }
        this.m_lifetime = lifetime;
        if (this.m_timer_text_mesh)
        {
            int seconds = Mathf.RoundToInt(this.m_lifetime);
            int minutes = seconds / 60;
            seconds %= 60;
            this.m_timer_text_mesh.text = string.Empty + minutes.ToString("00") + ":" + seconds.ToString("00");
        }
    }

    private System.Collections.IEnumerator move_timer_coroutine(Vector3 diff)
    {
        Vector3 start;
        float t;
        // A call made while a slide is running only adds its offset to m_target, so the running
        // slide ends at the combined position. Each fixed step advances t by fixedDeltaTime /
        // 0.75, for example 0.02 / 0.75 ≈ 0.027, so a slide takes about 38 steps. The final
        // assignment snaps the row to the exact target.
        if (!this.m_move_timer_coroutine_running)
        {
            this.m_move_timer_coroutine_running = true;
            start = base.transform.localPosition;
            this.m_target = start + diff;
            t = 0f;
            while (t < 1f)
            {
                yield return new WaitForFixedUpdate();
                base.transform.localPosition = Vector3.Lerp(start, this.m_target, t);
                t += Time.fixedDeltaTime / this.m_timer_lerp_time;
            }
            base.transform.localPosition = this.m_target;
            this.m_move_timer_coroutine_running = false;
        }
        else
        {
            this.m_target += diff;
        }
        yield break;
    }

    public void move_timer(Vector3 diff)
    {
        base.StartCoroutine(this.move_timer_coroutine(diff));
    }

    public bool update()
    {
        // Without a delegate the time counts down, using the game's in-game delta time when a game
        // instance exists and Time.deltaTime otherwise. With a delegate, the time is replaced by
        // the delegate's value.
        if (this.m_get_time_delegate == null)
        {
            GameClawz clawz = (GameClawz) GameBase.get_instance();
            if (clawz)
            {
                this.m_lifetime -= clawz.get_in_game_delta_time();
            }
            else
            {
                this.m_lifetime -= Time.deltaTime;
            }
        }
        else
        {
            this.m_lifetime = this.m_get_time_delegate();
        }
        if (this.m_timer_text_mesh)
        {
            int seconds = Mathf.RoundToInt(this.m_lifetime);
            int minutes = seconds / 60;
            seconds %= 60;
            this.m_timer_text_mesh.text = string.Empty + minutes.ToString("00") + ":" + seconds.ToString("00");
        }
        return (this.m_lifetime > 0f);
    }
}
