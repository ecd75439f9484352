// Stand-in for the PusherClient package (not served here): speaks the push protocol (version 7) over a WebSocket to
// the server named by the PUSHER_HOST environment variable (a ws:// base URL); private and presence channels are
// authorized through the HttpAuthorizer, and each event on a channel goes to the listeners bound for its name. A connection
// that gets no pusher:connection_established within 5 s is opened again (three tries).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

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

        /// <summary>
        /// Ignored here, since the scheme comes from PUSHER_HOST as given; in the package,
        /// Encrypted picks a secure wss connection.
        /// </summary>
        public bool Encrypted { get; set; }
    }

    /// <summary>
    /// The package's Channel can also bind listeners itself. Here a channel holds only its name and
    /// the subscription flag, and every listener goes through Pusher.Bind, so a listener gets
    /// events of its name from every channel.
    /// </summary>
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
        private ClientWebSocket _socket;
        private static readonly TimeSpan EstablishedTimeout = TimeSpan.FromSeconds(5);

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

        /// <summary>Given by the server on connect; null while disconnected.</summary>
        public string SocketID { get; private set; }

        public ConnectionState State { get; private set; } = ConnectionState.Uninitialized;

        /// <summary>
        /// Opens the socket at PUSHER_HOST, takes the socket id from pusher:connection_established and then
        /// subscribes every channel added so far. Throws when the server can't be reached.
        /// </summary>
        public async Task<ConnectionState> ConnectAsync()
        {
            if (State == ConnectionState.Connected)
            {
                return State;
            }

            SetState(ConnectionState.Connecting);
            var host = Environment.GetEnvironmentVariable("PUSHER_HOST") ?? throw new PusherException("PUSHER_HOST is not set.", ErrorCodes.Unknown);
            var uri = new Uri($"{host.TrimEnd('/')}/app/{ApplicationKey}?protocol=7");
            ClientWebSocket socket;
            JObject established;
            for (var attempt = 1; ; attempt++)
            {
                // A connection that brings no connection_established in time is opened again, three tries at most.
                socket = new ClientWebSocket();
                var opening = OpenAsync(socket, uri);
                if (await Task.WhenAny(opening, Task.Delay(EstablishedTimeout)).ConfigureAwait(false) == opening)
                {
                    established = await opening.ConfigureAwait(false);
                    break;
                }

                socket.Abort();
                socket.Dispose();
                if (attempt == 3)
                {
                    throw new PusherException("The push server sent no connection_established.", ErrorCodes.Unknown);
                }
            }

            _socket = socket;
            SocketID = (string)JObject.Parse((string)established["data"])["socket_id"];
            SetState(ConnectionState.Connected);
            Connected?.Invoke(this);
            _ = ReceiveEventsAsync(socket);

            Channel[] pending;
            lock (_lock)
            {
                pending = _channels.Values.Where(c => !c.IsSubscribed).ToArray();
            }

            foreach (var channel in pending)
            {
                await SubscribeChannelAsync(channel).ConfigureAwait(false);
            }

            return State;
        }

        public async Task DisconnectAsync()
        {
            if (State == ConnectionState.Connected)
            {
                SetState(ConnectionState.Disconnecting);
                try
                {
                    await _socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None).ConfigureAwait(false);
                }
                catch (Exception e)
                {
                    RaiseError(e);
                }

                _socket.Dispose();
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
        }

        /// <summary>
        /// Adds the channel; once connected it is authorized (private and presence channels) and subscribed, and
        /// Subscribed is raised when the server confirms it.
        /// </summary>
        public async Task<Channel> SubscribeAsync(string channelName)
        {
            // Presence channels come back as a plain Channel with no member list, unlike the
            // package, which has a separate presence subscribe giving a channel that tracks
            // members.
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
                await SubscribeChannelAsync(channel).ConfigureAwait(false);
            }

            return channel;
        }

        public async Task UnsubscribeAllAsync()
        {
            Channel[] channels;
            lock (_lock)
            {
                channels = _channels.Values.ToArray();
                _channels.Clear();
            }

            if (State != ConnectionState.Connected)
            {
                return;
            }

            try
            {
                foreach (var channel in channels)
                {
                    await SendAsync("pusher:unsubscribe", new JObject { ["channel"] = channel.Name }).ConfigureAwait(false);
                }
            }
            catch (Exception e)
            {
                RaiseError(e);
            }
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

        private async Task SubscribeChannelAsync(Channel channel)
        {
            var needsAuthorization = channel.Name.StartsWith("private-", StringComparison.Ordinal)
                || channel.Name.StartsWith("presence-", StringComparison.Ordinal);
            try
            {
                var data = new JObject();
                if (needsAuthorization)
                {
                    if (Options.Authorizer == null)
                    {
                        throw new ChannelUnauthorizedException(channel.Name, SocketID, "No authorizer is set.");
                    }

                    // The authorizer's answer holds "auth" (and "channel_data" for presence channels).
                    data = JObject.Parse(await Options.Authorizer.AuthorizeAsync(channel.Name, SocketID).ConfigureAwait(false));
                }

                data["channel"] = channel.Name;
                await SendAsync("pusher:subscribe", data).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                RaiseError(e);
            }
        }

        /// <summary>Reads the socket until it closes or fails; a failure while connected raises Error.</summary>
        private async Task ReceiveEventsAsync(ClientWebSocket socket)
        {
            try
            {
                while (true)
                {
                    var message = await ReceiveAsync(socket).ConfigureAwait(false);
                    var eventName = (string)message["event"];
                    var channelName = (string)message["channel"];
                    if (eventName == "pusher:ping")
                    {
                        await SendAsync("pusher:pong", new JObject()).ConfigureAwait(false);
                    }
                    else if (eventName == "pusher:error")
                    {
                        RaiseError(new PusherException((string)message["data"]["message"], (ErrorCodes)((int?)message["data"]["code"] ?? 0)));
                    }
                    else if (eventName == "pusher_internal:subscription_succeeded")
                    {
                        Channel channel;
                        lock (_lock)
                        {
                            _channels.TryGetValue(channelName, out channel);
                        }

                        if (channel != null)
                        {
                            channel.IsSubscribed = true;
                            Subscribed?.Invoke(this, channel);
                        }
                    }
                    else if (channelName != null)
                    {
                        Action<PusherEvent>[] listeners;
                        lock (_lock)
                        {
                            listeners = _bindings.TryGetValue(eventName, out var bound) ? bound.ToArray() : new Action<PusherEvent>[0];
                        }

                        foreach (var listener in listeners)
                        {
                            listener(new PusherEvent(eventName, channelName, (string)message["data"]));
                        }
                    }
                }
            }
            catch (Exception e) when (State == ConnectionState.Connected && socket == _socket)
            {
                RaiseError(e);
            }
        }

        private static async Task<JObject> OpenAsync(ClientWebSocket socket, Uri uri)
        {
            await socket.ConnectAsync(uri, CancellationToken.None).ConfigureAwait(false);
            return await ReceiveAsync(socket).ConfigureAwait(false);
        }

        /// <summary>One whole text message as JSON; a close from the server throws.</summary>
        private static async Task<JObject> ReceiveAsync(ClientWebSocket socket)
        {
            var buffer = new ArraySegment<byte>(new byte[8192]);
            using var message = new MemoryStream();
            WebSocketReceiveResult result;
            do
            {
                result = await socket.ReceiveAsync(buffer, CancellationToken.None).ConfigureAwait(false);
                if (result.MessageType == WebSocketMessageType.Close)
                {
                    throw new WebSocketException("The push server closed the connection.");
                }

                message.Write(buffer.Array, 0, result.Count);
            }
            while (!result.EndOfMessage);

            return JObject.Parse(Encoding.UTF8.GetString(message.ToArray()));
        }

        private Task SendAsync(string eventName, JObject data)
        {
            var bytes = Encoding.UTF8.GetBytes(new JObject { ["event"] = eventName, ["data"] = data }.ToString(Formatting.None));
            return _socket.SendAsync(new ArraySegment<byte>(bytes), WebSocketMessageType.Text, true, CancellationToken.None);
        }

        private void RaiseError(Exception e)
        {
            Error?.Invoke(this, e as PusherException ?? new PusherException(e.Message, ErrorCodes.Unknown));
        }

        private void SetState(ConnectionState state)
        {
            State = state;
            ConnectionStateChanged?.Invoke(this, state);
        }
    }
}
