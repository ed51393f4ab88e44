// Replaces the UnityHTTP library's WebSocket (namespace HTTP): a small real client on
// System.Net.WebSockets. Sends queue up until connected and go out in order; text messages received
// in the background are handed to OnTextMessageRecv by the Dispatcher coroutine, on the game's thread.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace HTTP
{
    /// <summary>
    /// A text WebSocket connection.
    /// </summary>
    public class WebSocket
    {
        public event Action<string> OnTextMessageRecv;

        protected ClientWebSocket mSocket = new ClientWebSocket();
        protected Task mSending = Task.CompletedTask;
        protected ConcurrentQueue<string> mReceived = new ConcurrentQueue<string>();
        protected object mLock = new object();

        /// <summary>
        /// Connects to the address (http and https are taken as ws and wss) and starts receiving.
        /// </summary>
        public void Connect(string uri)
        {
            UriBuilder builder = new UriBuilder(uri);
            builder.Scheme = builder.Scheme == "https" ? "wss" : (builder.Scheme == "http" ? "ws" : builder.Scheme);
            Task connecting = mSocket.ConnectAsync(builder.Uri, CancellationToken.None);
            lock (mLock)
            {
                mSending = connecting;
            }
            connecting.ContinueWith(t => Receive(), TaskContinuationOptions.OnlyOnRanToCompletion);
        }

        /// <summary>
        /// Sends a text message once connected, after any sent before it.
        /// </summary>
        public void Send(string text)
        {
            ArraySegment<byte> bytes = new ArraySegment<byte>(Encoding.UTF8.GetBytes(text));
            lock (mLock)
            {
                mSending = mSending.ContinueWith(t => mSocket.SendAsync(bytes, WebSocketMessageType.Text, true, CancellationToken.None), TaskContinuationOptions.OnlyOnRanToCompletion).Unwrap();
            }
        }

        /// <summary>
        /// A coroutine that, each frame, hands the messages received so far to OnTextMessageRecv.
        /// </summary>
        public IEnumerator Dispatcher()
        {
            while (true)
            {
                string message;
                while (mReceived.TryDequeue(out message))
                {
                    if (OnTextMessageRecv != null)
                    {
                        OnTextMessageRecv(message);
                    }
                }
                yield return null;
            }
        }

        protected async Task Receive()
        {
            byte[] buffer = new byte[8192];
            MemoryStream message = new MemoryStream();
            while (mSocket.State == WebSocketState.Open)
            {
                WebSocketReceiveResult result = await mSocket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
                if (result.MessageType == WebSocketMessageType.Close)
                {
                    break;
                }
                message.Write(buffer, 0, result.Count);
                if (result.EndOfMessage)
                {
                    if (result.MessageType == WebSocketMessageType.Text)
                    {
                        mReceived.Enqueue(Encoding.UTF8.GetString(message.ToArray()));
                    }
                    message.SetLength(0);
                }
            }
        }
    }
}
