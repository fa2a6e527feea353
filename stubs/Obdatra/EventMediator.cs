// Stand-in for the product's Torrimex.Obdatra.EventMediator: the in-process event mediator that
// calls every registered [EventHandler] method of an event's type with the event's values.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using Torrimex.Obdatra.EventMediatorInterface;

namespace Torrimex.Obdatra.EventMediator
{
    public static class EventMediatorFacade
    {
        class Subscription
        {
            public object Target;
            public MethodInfo Method;
            public Type EventType;
        }

        private static readonly List<Subscription> _Subscriptions = new List<Subscription>();

        /// <summary>Subscribes each method of the object that is marked [EventHandler(typeof(T))].</summary>
        public static void Register(object target)
        {
            foreach (MethodInfo m in target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                foreach (EventHandlerAttribute a in m.GetCustomAttributes(typeof(EventHandlerAttribute), true))
                {
                    lock (_Subscriptions)
                        _Subscriptions.Add(new Subscription { Target = target, Method = m, EventType = a.EventType });
                }
            }
        }

        public static void Unregister(object target)
        {
            lock (_Subscriptions)
                _Subscriptions.RemoveAll(s => s.Target == target);
        }

        /// <summary>Calls every handler subscribed to the event's type, in the order they registered.</summary>
        public static void Publish(MediatorEventArgs e)
        {
            Subscription[] subscriptions;
            lock (_Subscriptions)
                subscriptions = _Subscriptions.FindAll(s => s.EventType == e.GetType()).ToArray();
            foreach (Subscription s in subscriptions)
            {
                try
                {
                    s.Method.Invoke(s.Target, e.Values);
                }
                catch (TargetInvocationException x)
                {
                    ExceptionDispatchInfo.Capture(x.InnerException).Throw();
                }
            }
        }
    }
}
