// Stand-in for UnityEngine.MonoBehaviour: the engine's messages (Awake, OnEnable, Start, Update, ...)
// found by reflection, coroutines and Invoke; the player loop in EngineLoop drives them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, onEnableCalled;
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        static readonly Dictionary<string, MethodInfo> messages = new Dictionary<string, MethodInfo>();

        // the private or public message method of that name and no parameters, on this type or a base
        internal static MethodInfo FindMessage(Type type, string message)
        {
            string key = type.FullName + ":" + message;
            lock (messages)
            {
                if (messages.TryGetValue(key, out MethodInfo cached)) return cached;
                MethodInfo found = null;
                for (Type t = type; found == null && t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
                {
                    found = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                messages[key] = found;
                return found;
            }
        }

        internal bool HasMessage(string message) { return FindMessage(GetType(), message) != null; }

        internal object SendMessageNow(string message, params object[] args)
        {
            MethodInfo m = args.Length == 0 ? FindMessage(GetType(), message) : GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (m == null) return null;
            try
            {
                object result = m.Invoke(this, args);
                if (result is IEnumerator routine && message == "Start") StartCoroutine(routine);
                return result;
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e, this);
                return null;
            }
        }

        internal void Awaken()
        {
            if (!awoken)
            {
                awoken = true;
                EngineLoop.Register(this);
                SendMessageNow("Awake");
            }
            if (enabled && !onEnableCalled && !destroyed && gameObject.activeInHierarchy)
            {
                onEnableCalled = true;
                SendMessageNow("OnEnable");
            }
        }

        internal void EnabledChanged()
        {
            if (!awoken || destroyed || !gameObject.activeInHierarchy) return;
            if (enabled && !onEnableCalled)
            {
                onEnableCalled = true;
                SendMessageNow("OnEnable");
            }
            else if (!enabled && onEnableCalled)
            {
                onEnableCalled = false;
                SendMessageNow("OnDisable");
            }
        }

        internal void HierarchyDeactivated()
        {
            if (onEnableCalled)
            {
                onEnableCalled = false;
                SendMessageNow("OnDisable");
            }
            StopAllCoroutines();
        }

        internal void Destroyed()
        {
            if (onEnableCalled)
            {
                onEnableCalled = false;
                SendMessageNow("OnDisable");
            }
            if (awoken) SendMessageNow("OnDestroy");
            StopAllCoroutines();
            EngineLoop.CancelInvokes(this);
        }

        /// <summary>
        /// Starts and runs the first step even when the GameObject is inactive or the component
        /// destroyed, unlike Unity, which logs an error and starts nothing on an inactive
        /// GameObject.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var c = new Coroutine(this, routine);
            coroutines.Add(c);
            EngineLoop.Step(c);
            return c;
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine((IEnumerator)FindMessage(GetType(), methodName).Invoke(this, null));
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine == null) return;
            routine.done = true;
            coroutines.Remove(routine);
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in coroutines.ToArray()) StopCoroutine(c);
        }

        public void Invoke(string methodName, float time) { EngineLoop.Invoke(this, methodName, time); }
    }
}
