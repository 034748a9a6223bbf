// Stand-in for Unity's engine (UnityEngine): Input, Touch, TouchPhase, KeyCode, Screen; fed by the host one frame at a time.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Home = 278,
        Menu = 319, Mouse0 = 323, Mouse1 = 324, Mouse2 = 325,
    }

    public struct Touch
    {
        public int fingerId { get; internal set; }
        public Vector2 position { get; internal set; }
        public Vector2 deltaPosition { get; internal set; }
        public float deltaTime { get; internal set; }
        public int tapCount { get; internal set; }
        public TouchPhase phase { get; internal set; }
    }

    public static class Input
    {
        static Touch? s_current;                 // the finger this frame
        static Touch? s_fed;                     // fed for the next frame
        static bool s_release;                   // finger lifted from the next frame on
        static HashSet<KeyCode> s_keys = new HashSet<KeyCode>(), s_fed_keys = new HashSet<KeyCode>();
        static Vector3 s_mouse;

        public static int touchCount => s_current.HasValue ? 1 : 0;
        public static Touch[] touches => s_current.HasValue ? new[] { s_current.Value } : new Touch[0];
        public static Touch GetTouch(int index)
        {
            if (index != 0 || !s_current.HasValue) throw new System.ArgumentException("Index out of bounds.");
            return s_current.Value;
        }
        /// <summary>
        /// This is stored but changes nothing, since the host feeds at most one finger.
        /// </summary>
        public static bool multiTouchEnabled { get; set; } = true;

        public static Vector3 mousePosition => s_mouse;
        public static bool GetMouseButton(int button) => button == 0 && s_current.HasValue && s_current.Value.phase != TouchPhase.Ended;
        public static bool GetMouseButtonDown(int button) => button == 0 && s_current.HasValue && s_current.Value.phase == TouchPhase.Began;
        public static bool GetMouseButtonUp(int button) => button == 0 && s_current.HasValue && s_current.Value.phase == TouchPhase.Ended;

        /// <summary>
        /// A key counts only on the frame after it is fed, so GetKeyDown and GetKey give the same
        /// answer. In Unity, GetKey stays true every frame while the key is held.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) => s_keys.Contains(key);
        public static bool GetKey(KeyCode key) => s_keys.Contains(key);
        public static bool anyKeyDown => s_keys.Count > 0;

        // ---- host side ----
        // The single finger for the next frame. A finger not fed again stays down as Stationary;
        // after an Ended frame it is gone.
        public static void host_touch(Vector2 screen_pos, TouchPhase phase)
        {
            s_fed = new Touch { position = screen_pos, phase = phase };
        }
        // No finger from the next frame on (a finger still down shows one Ended frame first).
        public static void host_release() { s_release = true; }
        public static void host_key(KeyCode key) { s_fed_keys.Add(key); }

        public static void host_begin_frame()
        {
            (s_keys, s_fed_keys) = (s_fed_keys, s_keys);
            s_fed_keys.Clear();

            Touch? prev = s_current;
            bool prev_down = prev.HasValue && prev.Value.phase != TouchPhase.Ended && prev.Value.phase != TouchPhase.Canceled;
            float dt = Host.FrameTime;
            if (s_fed.HasValue)
            {
                Touch t = s_fed.Value;
                s_fed = null;
                if (!prev_down) t.phase = t.phase == TouchPhase.Ended ? TouchPhase.Ended : TouchPhase.Began;
                else if (t.phase == TouchPhase.Began) t.phase = TouchPhase.Moved;
                t.deltaPosition = prev_down ? t.position - prev.Value.position : Vector2.zero;
                if (t.phase == TouchPhase.Moved && t.deltaPosition == Vector2.zero) t.phase = TouchPhase.Stationary;
                t.deltaTime = prev_down ? dt : 0f;
                // Every touch reports a tapCount of 1. Unity counts quick successive taps at one
                // place.
                t.tapCount = 1;
                s_current = t;
            }
            else if (prev_down)
            {
                Touch t = prev.Value;
                t.phase = s_release ? TouchPhase.Ended : TouchPhase.Stationary;
                t.deltaPosition = Vector2.zero;
                t.deltaTime = dt;
                s_current = t;
            }
            else
            {
                s_current = null;
                s_release = false;
            }
            if (s_current.HasValue)
            {
                Vector2 p = s_current.Value.position;
                s_mouse = new Vector3(p.x, p.y, 0f);
                if (s_current.Value.phase == TouchPhase.Ended) s_release = false;
            }
        }

        // Forgets all input, and the other engine globals of this part: screen size, physics contacts, random seed.
        public static void host_reset()
        {
            s_current = null; s_fed = null; s_release = false;
            s_keys.Clear(); s_fed_keys.Clear();
            s_mouse = Vector3.zero;
            Screen.host_set_size(480, 800);
            Physics.host_reset();
            Random.host_reset();
        }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 480;
        public static int height { get; private set; } = 800;
        /// <summary>
        /// This is a fixed value. Unity reports the screen's actual dpi, or 0 when it is unknown.
        /// </summary>
        public static float dpi => 240f;
        public static bool autorotateToPortrait { get; set; } = true;
        public static bool autorotateToPortraitUpsideDown { get; set; } = true;
        public static bool autorotateToLandscapeLeft { get; set; } = true;
        public static bool autorotateToLandscapeRight { get; set; } = true;
        public static void host_set_size(int w, int h) { width = w; height = h; }
    }
}
