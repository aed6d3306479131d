// Stand-in for MvvmCross's Messenger plugin (not served here): a hub that delivers each published
// message to the subscribers of its type, holding them strongly until their token is disposed.
using System;
using System.Collections.Generic;
using System.Linq;

namespace MvvmCross.Plugins.Messenger
{
    public abstract class MvxMessage
    {
        protected MvxMessage(object sender)
        {
            Sender = sender;
        }

        public object Sender { get; private set; }
    }

    public sealed class MvxSubscriptionToken : IDisposable
    {
        private readonly Action _dispose;

        public MvxSubscriptionToken(Action dispose)
        {
            _dispose = dispose;
        }

        public void Dispose() => _dispose();
    }

    public interface IMvxMessenger
    {
        MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction) where TMessage : MvxMessage;

        void Publish<TMessage>(TMessage message) where TMessage : MvxMessage;
    }

    public class MvxMessengerHub : IMvxMessenger
    {
        private readonly List<KeyValuePair<Type, Action<object>>> _subscriptions = new List<KeyValuePair<Type, Action<object>>>();

        /// <summary>
        /// MvvmCross's Subscribe holds the delivery action weakly by default, so a subscription
        /// also lapses once its token is collected; this stub keeps the action until the token is
        /// disposed.
        /// </summary>
        public MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction) where TMessage : MvxMessage
        {
            var subscription = new KeyValuePair<Type, Action<object>>(typeof(TMessage), message => deliveryAction((TMessage)message));
            lock (_subscriptions)
                _subscriptions.Add(subscription);
            return new MvxSubscriptionToken(() => { lock (_subscriptions) _subscriptions.Remove(subscription); });
        }

        public void Publish<TMessage>(TMessage message) where TMessage : MvxMessage
        {
            KeyValuePair<Type, Action<object>>[] subscriptions;
            lock (_subscriptions)
                subscriptions = _subscriptions.Where(x => x.Key.IsInstanceOfType(message)).ToArray();
            foreach (var subscription in subscriptions)
                subscription.Value(message);
        }
    }
}
