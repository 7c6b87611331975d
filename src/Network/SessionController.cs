/*
 * Wraps a ClientWebSocket to the server URL from Settings. Connect opens the socket and starts a
 * background receive loop. SendMsg serialises each request to JSON and chains its send after the
 * previous one, beginning with the connect task. The loop joins frames into whole text messages
 * and queues the Connected, MessageReceived and ConnectionError callbacks. Tick, called each
 * frame, raises them on its own thread, so Connect must run before SendMsg.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Zenject;

namespace NorsaVio.Network
{
    /// <summary>
    /// The WebSocket session with the game server. The socket works on background tasks; its events
    /// are queued and raised on the main thread in Tick.
    /// </summary>
    public class SessionController : ITickable
    {
        [Serializable]
        public class Settings
        {
            public string Url;
        }

        private readonly Settings _settings;
        /// <summary>
        /// Filled by the receive task and emptied by Tick; the concurrent queue lets both threads
        /// use it.
        /// </summary>
        private readonly ConcurrentQueue<Action> _events = new ConcurrentQueue<Action>();
        private ClientWebSocket _socket;
        /// <summary>
        /// Tail of the send chain; it starts as the connect task, so nothing goes out before
        /// connecting finishes.
        /// </summary>
        private Task _sending;

        public event Action Connected;
        public event Action<string> MessageReceived;
        public event Action<string> ConnectionError;

        public SessionController(Settings settings)
        {
            _settings = settings;
        }

        public void Connect()
        {
            var socket = _socket = new ClientWebSocket();
            var connecting = _sending = socket.ConnectAsync(new Uri(_settings.Url), CancellationToken.None);
            Task.Run(() => Receive(socket, connecting));
        }

        // Messages go out one after another, in call order, once connected.
        public void SendMsg(object request)
        {
            var data = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(request));
            var socket = _socket;
            // Each send starts only when the previous task has ended, which keeps call order; the
            // socket captured at call time is the one used.
            _sending = _sending.ContinueWith(_ => socket.SendAsync(data, WebSocketMessageType.Text, true, CancellationToken.None)).Unwrap();
        }

        private async Task Receive(ClientWebSocket socket, Task connecting)
        {
            try
            {
                await connecting;
                _events.Enqueue(() => Connected?.Invoke());
                // Frames of up to 8192 bytes are gathered until EndOfMessage, so a 20000-byte
                // message takes at least three reads.
                var buffer = new byte[8192];
                var message = new MemoryStream();
                while (true)
                {
                    var result = await socket.ReceiveAsync(buffer, CancellationToken.None);
                    if (result.MessageType == WebSocketMessageType.Close)
                    {
                        break;
                    }

                    message.Write(buffer, 0, result.Count);
                    if (result.EndOfMessage)
                    {
                        var text = Encoding.UTF8.GetString(message.ToArray());
                        // Emptied so the next message starts from nothing.
                        message.SetLength(0);
                        _events.Enqueue(() => MessageReceived?.Invoke(text));
                    }
                }
            }
            catch (Exception)
            {
            }
            // Reached after a close frame or any exception, so every way the loop ends reports the
            // same error.
            _events.Enqueue(() => ConnectionError?.Invoke("Connection lost."));
        }

        public void Tick()
        {
            while (_events.TryDequeue(out var raise))
            {
                // Runs the callbacks in the order they were queued.
                raise();
            }
        }
    }
}
