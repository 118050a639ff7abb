// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace WelmeLio.Core.Architecture.ZoneManager
{
    /// <summary>
    /// Passes messages to the handlers registered for their type (or a base type). A handler answers whether it took
    /// the message. Owners are held weakly: a handler whose owner is gone is dropped, and Unregister drops them at once.
    /// </summary>
    public class Mediator
    {
        private readonly List<Registration> _registrations = new List<Registration>();

        public void Register<TMsg>(object owner, Func<object, TMsg, bool> handler)
        {
            ArgumentNullException.ThrowIfNull(owner);
            ArgumentNullException.ThrowIfNull(handler);
            Registration registration = new Registration(typeof(TMsg), owner,
                ReferenceEquals(handler.Target, owner) ? CallOwnerMethod<TMsg>(handler.Method) : CallHandler(handler));
            lock (_registrations)
            {
                _registrations.Add(registration);
            }
        }

        /// <summary>Drops every handler the owner registered.</summary>
        public void Unregister(object owner)
        {
            lock (_registrations)
            {
                _registrations.RemoveAll(r => !r.Owner.TryGetTarget(out object target) || ReferenceEquals(target, owner));
            }
        }

        /// <summary>Offers the message to the handlers, the latest registered first, until one takes it; true when one did.</summary>
        public bool SendOne<TMsg>(object sender, TMsg message)
        {
            return Offer(Handlers(message.GetType()), sender, message);
        }

        /// <summary>As SendOne, the message made only when there is a handler for its type.</summary>
        public bool SendOne<TMsg>(object sender, Func<TMsg> createMessage)
        {
            List<Func<object, object, bool>> handlers = Handlers(typeof(TMsg));
            return handlers.Count > 0 && Offer(handlers, sender, createMessage());
        }

        /// <summary>Gives the message to every handler of its type.</summary>
        public void SendAll<TMsg>(object sender, TMsg message)
        {
            foreach (Func<object, object, bool> handler in Handlers(message.GetType()))
            {
                handler(sender, message);
            }
        }

        private static bool Offer(List<Func<object, object, bool>> handlers, object sender, object message)
        {
            foreach (Func<object, object, bool> handler in handlers)
            {
                if (handler(sender, message))
                {
                    return true;
                }
            }

            return false;
        }

        private List<Func<object, object, bool>> Handlers(Type messageType)
        {
            List<Func<object, object, bool>> handlers = new List<Func<object, object, bool>>();
            lock (_registrations)
            {
                _registrations.RemoveAll(r => !r.Owner.TryGetTarget(out _));
                for (int i = _registrations.Count - 1; i >= 0; i--)
                {
                    Registration registration = _registrations[i];
                    if (registration.MessageType.IsAssignableFrom(messageType) && registration.Owner.TryGetTarget(out object owner))
                    {
                        handlers.Add((sender, message) => registration.Call(owner, sender, message));
                    }
                }
            }

            return handlers;
        }

        // A method of the owner is kept without the owner, so that the owner can be collected; it is bound on each call.
        private static Func<object, object, object, bool> CallOwnerMethod<TMsg>(MethodInfo method)
        {
            return (owner, sender, message) =>
                ((Func<object, TMsg, bool>)Delegate.CreateDelegate(typeof(Func<object, TMsg, bool>), owner, method))(sender, (TMsg)message);
        }

        private static Func<object, object, object, bool> CallHandler<TMsg>(Func<object, TMsg, bool> handler)
        {
            return (owner, sender, message) => handler(sender, (TMsg)message);
        }

        private sealed class Registration
        {
            public Registration(Type messageType, object owner, Func<object, object, object, bool> call)
            {
                MessageType = messageType;
                Owner = new WeakReference<object>(owner);
                Call = call;
            }

            public Type MessageType { get; }

            public WeakReference<object> Owner { get; }

            /// <summary>Calls the handler: (owner, sender, message).</summary>
            public Func<object, object, object, bool> Call { get; }
        }
    }
}
