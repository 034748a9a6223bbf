// Stand-in for Unity's engine (UnityEngine): coroutines (yield null, WaitForSeconds, WaitForFixedUpdate,
// WaitForEndOfFrame, nested StartCoroutine, AsyncOperation) and Invoke/InvokeRepeating.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction { internal readonly float m_Seconds; public WaitForSeconds(float seconds) { m_Seconds = seconds; } }
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public int priority { get; set; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_owner;
        internal IEnumerator m_routine;
        internal string m_method;
        internal bool m_done;
        internal Coroutines.Wait m_wait;
        internal double m_until;            // WaitForSeconds: game time to resume at
        internal int m_frame;               // not before this frame
        internal object m_on;               // the Coroutine or AsyncOperation waited on
    }

    internal static class Coroutines
    {
        internal enum Wait { Frame, Seconds, Fixed, EndOfFrame, Nested, Operation }
        static readonly List<Coroutine> s_running = new();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string method)
        {
            if (routine == null || !owner) return null;
            if (!owner.m_game_object.m_active || owner.m_game_object.m_prefab)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{owner.name}' is inactive!");
                return null;
            }
            var c = new Coroutine { m_owner = owner, m_routine = routine, m_method = method };
            s_running.Add(c);
            Advance(c);
            return c;
        }

        static void Advance(Coroutine c)
        {
            if (c.m_done) return;
            bool more;
            try { more = c.m_routine.MoveNext(); }
            catch (Exception e) { Runtime.LogException(e); more = false; }
            if (c.m_done) return;                       // stopped from inside itself
            if (!more) { Finish(c); return; }
            c.m_frame = Time.frameCount + 1;
            c.m_on = null;
            switch (c.m_routine.Current)
            {
                case WaitForSeconds w: c.m_wait = Wait.Seconds; c.m_until = Time.s_now + w.m_Seconds; break;
                case WaitForFixedUpdate: c.m_wait = Wait.Fixed; c.m_frame = 0; break;
                case WaitForEndOfFrame: c.m_wait = Wait.EndOfFrame; c.m_frame = 0; break;
                case Coroutine inner when inner.m_done: Advance(c); return;   // finished already: goes on at once, as in Unity
                case Coroutine inner: c.m_wait = Wait.Nested; c.m_on = inner; break;
                case AsyncOperation op: c.m_wait = Wait.Operation; c.m_on = op; break;
                default: c.m_wait = Wait.Frame; break;
            }
        }

        static void Finish(Coroutine c)
        {
            c.m_done = true;
            s_running.Remove(c);
            foreach (Coroutine w in s_running.ToArray())
                if (w.m_wait == Wait.Nested && w.m_on == c && Alive(w)) Advance(w);
        }

        static bool Alive(Coroutine c) => !c.m_done && c.m_owner && c.m_owner.m_game_object.m_active;

        // resumes the coroutines waiting on this point of the frame
        internal static void Resume(Wait point)
        {
            foreach (Coroutine c in s_running.ToArray())
            {
                if (c.m_done) continue;
                if (!Alive(c)) { c.m_done = true; s_running.Remove(c); continue; }
                bool due = point switch
                {
                    Wait.Fixed => c.m_wait == Wait.Fixed,
                    Wait.EndOfFrame => c.m_wait == Wait.EndOfFrame,
                    _ => Time.frameCount >= c.m_frame && c.m_wait switch
                    {
                        Wait.Frame => true,
                        Wait.Seconds => Time.s_now >= c.m_until - 1e-6,
                        Wait.Nested => ((Coroutine)c.m_on).m_done,
                        Wait.Operation => ((AsyncOperation)c.m_on).isDone,
                        _ => false,
                    },
                };
                if (due) Advance(c);
            }
        }

        internal static void Stop(MonoBehaviour owner, string method)
        {
            foreach (Coroutine c in s_running.ToArray())
                if (ReferenceEquals(c.m_owner, owner) && (method == null || c.m_method == method)) { c.m_done = true; s_running.Remove(c); }
        }

        internal static void Clear() => s_running.Clear();
    }

    internal static class Invokes
    {
        sealed class Item { public MonoBehaviour mb; public string name; public double at; public float repeat; }
        static readonly List<Item> s_items = new();

        internal static void Add(MonoBehaviour mb, string name, float time, float repeat) =>
            s_items.Add(new Item { mb = mb, name = name, at = Time.s_now + time, repeat = repeat });

        internal static void Run()
        {
            foreach (Item i in s_items.ToArray())
            {
                if (!s_items.Contains(i)) continue;
                if (!i.mb) { s_items.Remove(i); continue; }
                if (i.at > Time.s_now + 1e-6) continue;
                if (i.repeat > 0f) i.at += i.repeat; else s_items.Remove(i);
                if (Runtime.FindMethod(i.mb.GetType(), i.name) == null)
                    Debug.LogError($"Trying to Invoke method: {i.mb.GetType().Name}.{i.name} couldn't be called.");
                else Runtime.Send(i.mb, i.name, null);
            }
        }

        internal static void Cancel(MonoBehaviour mb, string name) =>
            s_items.RemoveAll(i => ReferenceEquals(i.mb, mb) && (name == null || i.name == name));
        internal static void Clear() => s_items.Clear();
    }
}
