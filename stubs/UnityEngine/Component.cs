// Stand-in for Unity's engine (UnityEngine): Component, Behaviour and MonoBehaviour (coroutines, Invoke).
using System;
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_game_object;

        public GameObject gameObject => m_game_object;
        public Transform transform => m_game_object.transform;
        public override string name { get => m_game_object.name; set => m_game_object.name = value; }
        public string tag { get => m_game_object.tag; set => m_game_object.tag = value; }
        public bool CompareTag(string t) => m_game_object.tag == t;

        public Renderer renderer => m_game_object.renderer;
        public Rigidbody rigidbody => m_game_object.rigidbody;
        public Collider collider => m_game_object.collider;
        public Animation animation => m_game_object.animation;
        public Camera camera => m_game_object.camera;
        public ParticleEmitter particleEmitter => m_game_object.particleEmitter;

        public Component GetComponent(Type type) => m_game_object.GetComponent(type);
        public T GetComponent<T>() => m_game_object.GetComponent<T>();
        public Component[] GetComponents(Type type) => m_game_object.GetComponents(type);
        public T[] GetComponents<T>() => m_game_object.GetComponents<T>();
        public Component GetComponentInChildren(Type type) => m_game_object.GetComponentInChildren(type);
        public T GetComponentInChildren<T>() => m_game_object.GetComponentInChildren<T>();
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) => m_game_object.GetComponentsInChildren(type, includeInactive);
        public T[] GetComponentsInChildren<T>() => m_game_object.GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => m_game_object.GetComponentsInChildren<T>(includeInactive);

        public void SendMessage(string methodName) => m_game_object.SendMessage(methodName);
        public void SendMessage(string methodName, object value) => m_game_object.SendMessage(methodName, value);
        public void SendMessage(string methodName, SendMessageOptions options) => m_game_object.SendMessage(methodName, options);
        public void SendMessage(string methodName, object value, SendMessageOptions options) => m_game_object.SendMessage(methodName, value, options);
    }

    public class Behaviour : Component
    {
        internal bool m_enabled = true;
        public bool enabled
        {
            get => m_enabled;
            set
            {
                if (m_enabled == value) return;
                m_enabled = value;
                if (this is MonoBehaviour mb) Runtime.EnabledChanged(mb);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_awoken, m_enable_sent, m_started;

        // ---- coroutines ----
        public Coroutine StartCoroutine(IEnumerator routine) => Coroutines.Start(this, routine, null);
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var routine = Runtime.Call(this, methodName, value, out bool found) as IEnumerator;
            if (!found) Debug.LogError($"Coroutine '{methodName}' couldn't be started!");
            return routine == null ? null : Coroutines.Start(this, routine, methodName);
        }
        public void StopCoroutine(string methodName) => Coroutines.Stop(this, methodName);
        public void StopAllCoroutines() => Coroutines.Stop(this, null);

        // ---- Invoke ----
        public void Invoke(string methodName, float time) => Invokes.Add(this, methodName, time, -1f);
        public void InvokeRepeating(string methodName, float time, float repeatRate) => Invokes.Add(this, methodName, time, repeatRate);
        public void CancelInvoke() => Invokes.Cancel(this, null);
        public void CancelInvoke(string methodName) => Invokes.Cancel(this, methodName);
    }
}
