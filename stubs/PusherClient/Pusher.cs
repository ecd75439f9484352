// Stand-in for the PusherClient package (not served here): channels are authorized through the HttpAuthorizer for real; there is no push server, so no event ever arrives.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace PusherClient
{
    public delegate void ConnectedEventHandler(object sender);

    public delegate void DisconnectedEventHandler(object sender);

    public delegate void SubscribedEventHandler(object sender, Channel channel);

    public delegate void ConnectionStateChangedEventHandler(object sender, ConnectionState state);

    public delegate void ErrorEventHandler(object sender, PusherException error);

    public enum ConnectionState
    {
        Uninitialized,
        Connecting,
        Connected,
        Disconnecting,
        Disconnected,
    }

    public class PusherOptions
    {
        public HttpAuthorizer Authorizer { get; set; }

        public bool Encrypted { get; set; }
    }

    public class Channel
    {
        internal Channel(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public bool IsSubscribed { get; internal set; }
    }

    public class PusherEvent
    {
        public PusherEvent(string eventName, string channelName, string data)
        {
            EventName = eventName;
            ChannelName = channelName;
            Data = data;
        }

        public string EventName { get; }

        public string ChannelName { get; }

        public string Data { get; }

        public override string ToString() => $"{EventName} on {ChannelName}: {Data}";
    }

    public class Pusher
    {
        private readonly object _lock = new object();
        private readonly Dictionary<string, Channel> _channels = new Dictionary<string, Channel>();
        private readonly Dictionary<string, List<Action<PusherEvent>>> _bindings = new Dictionary<string, List<Action<PusherEvent>>>();

        public Pusher(string applicationKey, PusherOptions options = null)
        {
            ApplicationKey = applicationKey;
            Options = options ?? new PusherOptions();
        }

        public event ConnectedEventHandler Connected;
        public event DisconnectedEventHandler Disconnected;
        public event SubscribedEventHandler Subscribed;
        public event ConnectionStateChangedEventHandler ConnectionStateChanged;
        public event ErrorEventHandler Error;

        public string ApplicationKey { get; }

        public PusherOptions Options { get; }

        /// <summary>Set on connect; null while disconnected.</summary>
        public string SocketID { get; private set; }

        public ConnectionState State { get; private set; } = ConnectionState.Uninitialized;

        /// <summary>
        /// No push server is reached: the connection is local, gets a socket id and then authorizes
        /// every channel subscribed so far.
        /// </summary>
        public async Task<ConnectionState> ConnectAsync()
        {
            if (State == ConnectionState.Connected)
            {
                return State;
            }

            SetState(ConnectionState.Connecting);
            var random = new Random();
            SocketID = $"{random.Next(1, int.MaxValue)}.{random.Next(1, int.MaxValue)}";
            SetState(ConnectionState.Connected);
            Connected?.Invoke(this);

            Channel[] pending;
            lock (_lock)
            {
                pending = _channels.Values.Where(c => !c.IsSubscribed).ToArray();
            }

            foreach (var channel in pending)
            {
                await AuthorizeAsync(channel).ConfigureAwait(false);
            }

            return State;
        }

        public Task DisconnectAsync()
        {
            if (State == ConnectionState.Connected)
            {
                SetState(ConnectionState.Disconnecting);
                SocketID = null;
                lock (_lock)
                {
                    foreach (var channel in _channels.Values)
                    {
                        channel.IsSubscribed = false;
                    }
                }

                SetState(ConnectionState.Disconnected);
                Disconnected?.Invoke(this);
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Adds the channel; once connected it is authorized (private and presence channels) and
        /// Subscribed is raised.
        /// </summary>
        public async Task<Channel> SubscribeAsync(string channelName)
        {
            Channel channel;
            lock (_lock)
            {
                if (!_channels.TryGetValue(channelName, out channel))
                {
                    channel = new Channel(channelName);
                    _channels.Add(channelName, channel);
                }
            }

            if (State == ConnectionState.Connected && !channel.IsSubscribed)
            {
                await AuthorizeAsync(channel).ConfigureAwait(false);
            }

            return channel;
        }

        public Task UnsubscribeAllAsync()
        {
            lock (_lock)
            {
                _channels.Clear();
            }

            return Task.CompletedTask;
        }

        public void Bind(string eventName, Action<PusherEvent> listener)
        {
            lock (_lock)
            {
                if (!_bindings.TryGetValue(eventName, out var listeners))
                {
                    listeners = new List<Action<PusherEvent>>();
                    _bindings.Add(eventName, listeners);
                }

                listeners.Add(listener);
            }
        }

        public void UnbindAll()
        {
            lock (_lock)
            {
                _bindings.Clear();
            }
        }

        private async Task AuthorizeAsync(Channel channel)
        {
            var needsAuthorization = channel.Name.StartsWith("private-", StringComparison.Ordinal)
                || channel.Name.StartsWith("presence-", StringComparison.Ordinal);
            try
            {
                if (needsAuthorization)
                {
                    if (Options.Authorizer == null)
                    {
                        throw new ChannelUnauthorizedException(channel.Name, SocketID, "No authorizer is set.");
                    }

                    await Options.Authorizer.AuthorizeAsync(channel.Name, SocketID).ConfigureAwait(false);
                }

                channel.IsSubscribed = true;
                Subscribed?.Invoke(this, channel);
            }
            catch (PusherException e)
            {
                Error?.Invoke(this, e);
            }
        }

        private void SetState(ConnectionState state)
        {
            State = state;
            ConnectionStateChanged?.Invoke(this, state);
        }
    }
}
