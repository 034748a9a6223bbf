// Stand-in for Unity's engine (UnityEngine): the player's inside — live objects, script messages found by
// name (private and inherited too), Awake/OnEnable/OnDisable/OnDestroy, destruction and scene loading.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Runtime
    {
        internal static int s_hold;                       // > 0 while a scene build or an Instantiate runs: Awake/OnEnable held back
        static readonly List<GameObject> s_objects = new();
        static readonly List<Object> s_destroy_queue = new();
        internal static readonly Dictionary<string, Action> s_scenes = new();
        internal static readonly List<string> s_scene_order = new();
        internal static string s_pending_load;
        internal static AsyncOperation s_pending_op;
        internal static int s_pending_frames; // an async load takes one more frame, as it takes several in Unity
        internal static bool s_quit_requested;

        // ---- objects ----
        internal static void Register(GameObject go) => s_objects.Add(go);
        internal static IEnumerable<GameObject> Live()
        {
            for (int i = 0; i < s_objects.Count; i++)
                if (!s_objects[i].m_destroyed && !s_objects[i].m_prefab) yield return s_objects[i];
        }
        internal static void Compact() => s_objects.RemoveAll(g => g.m_destroyed);

        internal static void SetPrefab(GameObject go, bool prefab)
        {
            var tree = go.Tree(true).ToList();
            foreach (GameObject g in tree) g.m_prefab = prefab;
            if (!prefab) Wake(tree);
        }

        // every MonoBehaviour on the live, active objects, at this moment
        internal static List<MonoBehaviour> ActiveScripts()
        {
            var list = new List<MonoBehaviour>();
            foreach (GameObject g in Live())
                if (g.m_active)
                    foreach (Component c in g.m_components)
                        if (c is MonoBehaviour mb && !mb.m_destroyed) list.Add(mb);
            return list;
        }
        static MonoBehaviour[] Scripts(GameObject go) => go.m_components.OfType<MonoBehaviour>().Where(m => !m.m_destroyed).ToArray();
        static bool Running(GameObject go) => s_hold == 0 && !go.m_destroyed && !go.m_prefab;

        // ---- lifecycle ----
        internal static void Wake(IEnumerable<GameObject> objects)
        {
            if (s_hold > 0) return;
            var list = objects.ToList();
            foreach (GameObject g in list)
                foreach (MonoBehaviour mb in Scripts(g))
                    if (g.m_active && Running(g) && !mb.m_awoken && !mb.m_destroyed) { mb.m_awoken = true; Send(mb, "Awake", null); }
            // Here every Awake in the list runs before any OnEnable, whereas Unity calls each
            // script's OnEnable right after that script's own Awake, so in Unity one script's
            // OnEnable can run before a later script's Awake.
            foreach (GameObject g in list)
                foreach (MonoBehaviour mb in Scripts(g))
                    if (g.m_active && Running(g) && mb.m_awoken && mb.m_enabled && !mb.m_enable_sent && !mb.m_destroyed)
                    { mb.m_enable_sent = true; Send(mb, "OnEnable", null); }
        }
        internal static void Activated(GameObject go)
        {
            if (!Running(go)) return;
            foreach (MonoBehaviour mb in Scripts(go))
            {
                if (!go.m_active || mb.m_destroyed) continue;
                if (!mb.m_awoken) { mb.m_awoken = true; Send(mb, "Awake", null); }
                if (go.m_active && mb.m_enabled && !mb.m_enable_sent && !mb.m_destroyed) { mb.m_enable_sent = true; Send(mb, "OnEnable", null); }
            }
        }
        internal static void Deactivated(GameObject go)
        {
            if (!Running(go)) return;
            foreach (MonoBehaviour mb in Scripts(go))
            {
                Coroutines.Stop(mb, null);
                if (mb.m_enable_sent && !go.m_active) { mb.m_enable_sent = false; Send(mb, "OnDisable", null); }
            }
        }
        internal static void Added(Component c)
        {
            if (c is MonoBehaviour && c.gameObject.m_active) Activated(c.gameObject);
        }
        internal static void EnabledChanged(MonoBehaviour mb)
        {
            GameObject go = mb.m_game_object;
            if (!Running(go) || !go.m_active || !mb.m_awoken || mb.m_destroyed) return;
            if (mb.m_enabled && !mb.m_enable_sent) { mb.m_enable_sent = true; Send(mb, "OnEnable", null); }
            else if (!mb.m_enabled && mb.m_enable_sent) { mb.m_enable_sent = false; Send(mb, "OnDisable", null); }
        }

        // ---- destruction ----
        internal static void QueueDestroy(Object obj) => s_destroy_queue.Add(obj);
        internal static bool Doomed(GameObject go) => s_destroy_queue.Contains(go); // leaves the physics scene at once
        internal static void FlushDestroyQueue()
        {
            var due = s_destroy_queue.ToList();
            s_destroy_queue.Clear();
            foreach (Object o in due) if (o) DestroyNow(o);
        }
        internal static void DestroyNow(Object obj)
        {
            if (obj is GameObject go) DestroyTree(go);
            else if (obj is Transform) Debug.LogError("Destroying the transform component is not allowed; destroy the game object instead.");
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb) Retire(mb, true);
                c.m_game_object.m_components.Remove(c);
                c.m_destroyed = true;
            }
        }
        static void DestroyTree(GameObject go)
        {
            var tree = go.Tree(true).ToList();
            go.transform.SetParentRaw(null);
            foreach (GameObject g in tree) foreach (MonoBehaviour mb in Scripts(g)) Retire(mb, false);
            foreach (GameObject g in tree) foreach (MonoBehaviour mb in Scripts(g)) if (mb.m_awoken) { mb.m_awoken = false; Send(mb, "OnDestroy", null); }
            foreach (GameObject g in tree)
            {
                foreach (Component c in g.m_components) c.m_destroyed = true;
                g.m_destroyed = true;
            }
        }
        static void Retire(MonoBehaviour mb, bool and_destroy)
        {
            Coroutines.Stop(mb, null);
            Invokes.Cancel(mb, null);
            if (mb.m_enable_sent) { mb.m_enable_sent = false; Send(mb, "OnDisable", null); }
            if (and_destroy && mb.m_awoken) { mb.m_awoken = false; Send(mb, "OnDestroy", null); }
        }

        // at Reset: every object goes, with its messages
        internal static void DestroyAll()
        {
            s_hold = 0;
            foreach (GameObject g in s_objects.ToList()) if (g && g.transform.parent == null) DestroyTree(g);
            foreach (GameObject g in s_objects.ToList()) if (g) DestroyTree(g);
            s_objects.Clear();
            s_destroy_queue.Clear();
            s_scenes.Clear();
            s_scene_order.Clear();
            s_pending_load = null;
            s_pending_op = null;
            s_quit_requested = false;
        }

        // ---- scenes ----
        internal static void RequestLoad(string name, AsyncOperation op)
        {
            if (!s_scenes.ContainsKey(name ?? ""))
            {
                Debug.LogError($"Level '{name}' (-1) couldn't be loaded because it has not been added to the build settings.");
                if (op != null) op.isDone = true;
                return;
            }
            s_pending_load = name;
            s_pending_op = op;
            s_pending_frames = op != null ? 1 : 0;
        }
        internal static void LoadPending()
        {
            if (s_pending_load == null || s_pending_frames-- > 0) return;
            string name = s_pending_load;
            AsyncOperation op = s_pending_op;
            s_pending_load = null;
            s_pending_op = null;
            LoadNow(name);
            if (op != null) { op.progress = 1f; op.isDone = true; }
        }
        internal static void LoadNow(string name)
        {
            if (!s_scenes.TryGetValue(name ?? "", out Action build))
            {
                Debug.LogError($"Level '{name}' (-1) couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            foreach (GameObject g in Live().ToList())
                if (g && g.transform.parent == null && !g.m_keep_on_load) DestroyTree(g);
            Application.s_loaded_level_name = name;
            Built(build);
        }
        // runs code that makes objects (a scene build), then wakes every new active object
        internal static void Built(Action build)
        {
            s_hold++;
            try { build(); }
            catch (Exception e) { Debug.LogError("Scene build failed: " + e); }
            finally { s_hold--; }
            Wake(Live().ToList());
        }

        // ---- messages found by name ----
        static readonly Dictionary<(Type, string), MethodInfo> s_methods = new();
        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (s_methods.TryGetValue((type, name), out var found)) return found;
            MethodInfo best = null;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && best == null; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length <= 1 && !m.ContainsGenericParameters
                        && (best == null || m.GetParameters().Length > best.GetParameters().Length)) best = m;
            return s_methods[(type, name)] = best;
        }

        // calls the method; its result back (an IEnumerator is not started)
        internal static object Call(MonoBehaviour mb, string name, object arg, out bool found)
        {
            MethodInfo m = FindMethod(mb.GetType(), name);
            found = m != null;
            if (m == null) return null;
            var ps = m.GetParameters();
            object[] args = ps.Length == 0 ? null
                : new[] { arg ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
            try { return m.Invoke(mb, args); }
            catch (TargetInvocationException e) { LogException(e.InnerException ?? e); }
            catch (ArgumentException e) { LogException(e); }
            return null;
        }

        // a message: a method returning IEnumerator runs as a coroutine, as in Unity
        internal static bool Send(MonoBehaviour mb, string name, object arg)
        {
            object r = Call(mb, name, arg, out bool found);
            if (r is IEnumerator e && mb && mb.m_game_object.m_active) Coroutines.Start(mb, e, null);
            return found;
        }

        internal static bool Dispatch(GameObject go, string name, object arg)
        {
            bool any = false;
            foreach (MonoBehaviour mb in Scripts(go)) any |= Send(mb, name, arg);
            return any;
        }

        // the script's stack, without the reflection frames that called it
        internal static void LogException(Exception e) => Debug.LogError($"{e.GetType().Name}: {e.Message}\n" + string.Join("\n",
            (e.StackTrace ?? "").Split('\n').Select(l => l.TrimEnd()).Where(l => !l.Contains(" System.Reflection.") && !l.Contains(" InvokeStub_"))));
    }
}
