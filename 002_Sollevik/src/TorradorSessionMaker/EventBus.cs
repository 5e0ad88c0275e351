using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace TorradorSessionMaker {
    /// <summary>
    /// Synchronous publish/subscribe hub. PostEvent calls, on each registered listener, the public
    /// OnEvent method whose parameter is the event's type; listeners without one are skipped. A
    /// handler may post, register or unregister: a post reaches the listeners registered when it
    /// started that are still registered.
    /// </summary>
    public class EventBus {
        private static EventBus _instance;
        public static EventBus Instance {
            get {
                if (_instance == null)
                    _instance = new EventBus();

                return _instance;
            }
        }

        private readonly List<object> listeners = new List<object>();

        public void Register(object listener) {
            if (!listeners.Contains(listener))
                listeners.Add(listener);
        }

        public void Unregister(object listener) {
            listeners.Remove(listener);
        }

        public void PostEvent(object e) {
            foreach (object listener in listeners.ToArray()) {
                if (!listeners.Contains(listener))
                    continue;

                MethodInfo onEvent = listener.GetType().GetMethod("OnEvent", BindingFlags.Public | BindingFlags.Instance, null, new[] { e.GetType() }, null);
                if (onEvent == null)
                    continue;

                try {
                    onEvent.Invoke(listener, new[] { e });
                } catch (TargetInvocationException invocation) {
                    // The handler's own exception goes on to the poster.
                    ExceptionDispatchInfo.Capture(invocation.InnerException).Throw();
                }
            }
        }
    }
}
