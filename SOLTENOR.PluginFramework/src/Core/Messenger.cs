/*
 * Routes each published SOLTENORMessage, which carries its sender, to the delivery actions
 * registered for its type. Subscribe and SubscribeOnMainThread both go through Add, which files a
 * Subscription under typeof(TMessage) in one dictionary and returns a token whose Dispose calls
 * Unsubscribe with the same TMessage. Publish drops subscriptions whose weakly held action is
 * gone, copies the list and invokes the copy, either directly or through
 * Device.BeginInvokeOnMainThread. Every read or change of the dictionary and its lists happens
 * under a lock on it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SOLTENOR.Plugin.Messenger
{
    public abstract class SOLTENORMessage
    {
        protected SOLTENORMessage(object sender)
        {
            Sender = sender;
        }

        public object Sender { get; }
    }

    public enum SOLTENORReference
    {
        Weak,
        Strong
    }

    /// <summary>Keeps its subscription's delivery action alive while the subscriber keeps the token;
    /// disposing it unsubscribes.</summary>
    public sealed class SOLTENORSubscriptionToken : IDisposable
    {
        private readonly Action<SOLTENORSubscriptionToken> _dispose;
        /// <summary>
        /// Never read; it exists only as a strong reference to the delegate, because a Weak
        /// subscription reaches it through a WeakReference alone. Once the token is unreachable,
        /// the collector may reclaim the delegate and the next Publish removes the entry.
        /// </summary>
        private readonly object _keepAlive;

        internal SOLTENORSubscriptionToken(Guid id, Action<SOLTENORSubscriptionToken> dispose, object keepAlive)
        {
            Id = id;
            _dispose = dispose;
            _keepAlive = keepAlive;
        }

        public Guid Id { get; }

        /// <summary>
        /// Disposing twice is harmless: the second Unsubscribe finds no entry with this Id.
        /// </summary>
        public void Dispose() => _dispose(this);
    }

    public interface INDXMessenger
    {
        SOLTENORSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, SOLTENORReference reference = SOLTENORReference.Weak, string tag = null) where TMessage : SOLTENORMessage;
        SOLTENORSubscriptionToken SubscribeOnMainThread<TMessage>(Action<TMessage> deliveryAction, SOLTENORReference reference = SOLTENORReference.Weak, string tag = null) where TMessage : SOLTENORMessage;
        void Unsubscribe<TMessage>(SOLTENORSubscriptionToken token) where TMessage : SOLTENORMessage;
        void Publish<TMessage>(TMessage message) where TMessage : SOLTENORMessage;
    }

    /// <summary>
    /// Delivers each published message to the subscribers of its type. A weak subscription lasts as
    /// long as its token is kept; a main-thread one is delivered through Xamarin.Forms' main thread.
    /// </summary>
    public class SOLTENORMessengerHub : INDXMessenger
    {
        private class Subscription
        {
            public Guid Id;
            public WeakReference<Delegate> Weak;
            public Delegate Strong;
            public bool OnMainThread;
            public string Tag;

            /// <summary>
            /// Null only after a weakly held delegate has been collected; a Strong subscription
            /// always has Strong set, since Add rejects a null action.
            /// </summary>
            public Delegate Action => Strong ?? (Weak.TryGetTarget(out var target) ? target : null);
        }

        private readonly Dictionary<Type, List<Subscription>> _subscriptions = new Dictionary<Type, List<Subscription>>();

        public SOLTENORSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, SOLTENORReference reference = SOLTENORReference.Weak, string tag = null) where TMessage : SOLTENORMessage
            => Add(deliveryAction, reference, tag, false);

        public SOLTENORSubscriptionToken SubscribeOnMainThread<TMessage>(Action<TMessage> deliveryAction, SOLTENORReference reference = SOLTENORReference.Weak, string tag = null) where TMessage : SOLTENORMessage
            => Add(deliveryAction, reference, tag, true);

        /// <summary>
        /// Entries are filed by the subscribed TMessage, so this must be called with that same
        /// type, as the token's Dispose does. A null token or an unknown Id changes nothing, and an
        /// emptied list stays in the dictionary.
        /// </summary>
        public void Unsubscribe<TMessage>(SOLTENORSubscriptionToken token) where TMessage : SOLTENORMessage
        {
            if (token == null)
                return;
            lock (_subscriptions)
            {
                if (_subscriptions.TryGetValue(typeof(TMessage), out var list))
                    list.RemoveAll(s => s.Id == token.Id);
            }
        }

        public void Publish<TMessage>(TMessage message) where TMessage : SOLTENORMessage
        {
            if (message == null)
                throw new ArgumentNullException(nameof(message));
            List<Subscription> targets;
            lock (_subscriptions)
            {
                // The key is the message's runtime type, while Add files by typeof(TMessage). For
                // example, a subscriber to a base message type is not found when a DerivedMessage
                // is published, so it receives nothing.
                if (!_subscriptions.TryGetValue(message.GetType(), out var list))
                    return;
                list.RemoveAll(s => s.Action == null);
                // The copy lets actions run without the lock held, and lets them subscribe or
                // unsubscribe without changing the list being iterated.
                targets = list.ToList();
            }
            foreach (var subscription in targets)
            {
                var action = subscription.Action;
                // A weak target can still be collected between taking the copy and this read.
                if (action == null)
                    continue;
                // The closure holds the delegate, so it stays reachable until the main thread runs
                // it. DynamicInvoke wraps a handler's exception in TargetInvocationException; on
                // the direct path that exception leaves Publish, and later subscribers in the copy
                // get nothing.
                if (subscription.OnMainThread)
                    Xamarin.Forms.Device.BeginInvokeOnMainThread(() => action.DynamicInvoke(message));
                else
                    action.DynamicInvoke(message);
            }
        }

        private SOLTENORSubscriptionToken Add<TMessage>(Action<TMessage> deliveryAction, SOLTENORReference reference, string tag, bool onMainThread) where TMessage : SOLTENORMessage
        {
            if (deliveryAction == null)
                throw new ArgumentNullException(nameof(deliveryAction));
            var subscription = new Subscription
            {
                Id = Guid.NewGuid(),
                Strong = reference == SOLTENORReference.Strong ? deliveryAction : null,
                Weak = reference == SOLTENORReference.Weak ? new WeakReference<Delegate>(deliveryAction) : null,
                OnMainThread = onMainThread,
                Tag = tag
            };
            lock (_subscriptions)
            {
                if (!_subscriptions.TryGetValue(typeof(TMessage), out var list))
                    _subscriptions[typeof(TMessage)] = list = new List<Subscription>();
                list.Add(subscription);
            }
            return new SOLTENORSubscriptionToken(subscription.Id, t => Unsubscribe<TMessage>(t), deliveryAction);
        }
    }
}
