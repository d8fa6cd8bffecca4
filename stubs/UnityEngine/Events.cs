// Stand-in for UnityEngine.Events: UnityEvent with persistent listeners (bound in views: a target
// component, a method name and an optional argument) and runtime listeners (AddListener).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;
        public string argument;
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        List<PersistentCall> calls = new List<PersistentCall>();
        [NonSerialized] internal List<UnityAction> listeners = new List<UnityAction>();

        internal void AddPersistentListener(Object target, string methodName, string argument)
        {
            PersistentCall call = new PersistentCall();
            call.target = target;
            call.methodName = methodName;
            call.argument = argument;
            calls.Add(call);
        }

        // Removes the runtime listeners only; those bound in a view stay, as in Unity.
        public void RemoveAllListeners()
        {
            listeners.Clear();
        }

        protected void InvokeAll()
        {
            foreach (PersistentCall call in calls.ToArray())
            {
                if (!call.target)
                {
                    continue;
                }
                MethodInfo method = null;
                int count = call.argument == null ? 0 : 1;
                for (Type t = call.target.GetType(); t != null && method == null; t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
                    {
                        if (m.Name == call.methodName && m.GetParameters().Length == count)
                        {
                            method = m;
                        }
                    }
                }
                if (method == null)
                {
                    Debug.LogError("No method " + call.methodName + " on " + call.target);
                    continue;
                }
                object[] args = count == 0 ? null : new object[] { Convert.ChangeType(call.argument, method.GetParameters()[0].ParameterType, System.Globalization.CultureInfo.InvariantCulture) };
                try
                {
                    method.Invoke(call.target, args);
                }
                catch (TargetInvocationException e)
                {
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
            }
            foreach (UnityAction action in listeners.ToArray())
            {
                action();
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call)
        {
            listeners.Add(call);
        }

        public void Invoke()
        {
            InvokeAll();
        }
    }
}

namespace UnityEditor.Events
{
    // The editor's binding of an event to a method of a scene object, as the inspector saves it;
    // the start uses it for the buttons that call the scene's objects.
    public static class UnityEventTools
    {
        public static void AddPersistentListener(UnityEngine.Events.UnityEvent unityEvent, UnityEngine.Events.UnityAction call)
        {
            unityEvent.AddPersistentListener((UnityEngine.Object)call.Target, call.Method.Name, null);
        }
    }
}
