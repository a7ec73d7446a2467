/*
 * Keeps one WebSocket connection and matches each answer to its request by message id.
 * ConnectAsync replaces the socket and starts ReceiveLoop. ReceiveLoop joins fragments into whole
 * frames and hands them to Dispatch. A frame with a nonzero message id goes to the pending
 * callback that SendNetworkMessageAsync registered; a frame with id 0 goes to the push handler for
 * its command id. Every loop and catch compares its own socket with the socket field, so a socket
 * replaced by Disconnect or by a newer ConnectAsync stops reporting errors and running handlers.
 */
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Tasks;
using Google.Protobuf;

namespace PELSALIA.NetworkWebSockets
{
    /// <summary>
    /// WebSocket client for the chat server. Each binary WebSocket message is one frame: 4-byte
    /// big-endian command id, 4-byte big-endian message id, 4-byte big-endian status code, then the
    /// protobuf payload. A request carries a new message id and status 0; the answer repeats the
    /// message id; a pushed message has message id 0. Handlers run on the SynchronizationContext of
    /// the ConnectAsync caller (the player loop).
    /// </summary>
    public sealed class NetworkSender
    {
        private const int kHeaderSize = 12;

        /// <summary>
        /// Raised when the connection breaks or a send fails; not after Disconnect.
        /// </summary>
        public event Action<Exception> ErrorCallback;

        private readonly Dictionary<int, IPushedNetworkMessage> pushHandlers = new Dictionary<int, IPushedNetworkMessage>();
        /// <summary>
        /// Maps a message id to the callback that decodes its answer. An entry is removed when its
        /// answer arrives, when its send fails, or when Disconnect clears them all.
        /// </summary>
        private readonly Dictionary<int, Action<byte[], int>> pendingResponses = new Dictionary<int, Action<byte[], int>>();
        /// <summary>
        /// Lets only one SendAsync run at a time, because ClientWebSocket allows only one send in
        /// progress.
        /// </summary>
        private readonly SemaphoreSlim sendLock = new SemaphoreSlim(1, 1);
        private ClientWebSocket socket;
        /// <summary>
        /// Only ever incremented and never reset by Disconnect, so ids do not repeat across
        /// reconnects. The first request gets 1, since 0 marks pushed messages.
        /// </summary>
        private int lastMessageId;

        public void AddPushMessagesHandler<T>(PushedNetworkMessage<T> handler) where T : IMessage<T>, new()
        {
            // Registering a command id a second time replaces the earlier handler.
            pushHandlers[handler.CommandId] = handler;
        }

        /// <summary>
        /// Closes any previous connection first. Throws when the server cannot be reached.
        /// </summary>
        public async Task ConnectAsync(string url)
        {
            Disconnect();
            var webSocket = new ClientWebSocket();
            // The field is set before the handshake is awaited, so a Disconnect or a newer
            // ConnectAsync during the handshake can tell that this socket is no longer current.
            socket = webSocket;
            try
            {
                await webSocket.ConnectAsync(new Uri(url), CancellationToken.None);
            }
            catch (Exception)
            {
                // Clears the field only if no newer connection has taken it over in the meantime.
                if (socket == webSocket)
                {
                    socket = null;
                }

                webSocket.Dispose();
                throw;
            }

            // Not awaited: ReceiveLoop is async void and runs until the socket fails, so
            // ConnectAsync returns right after the handshake.
            ReceiveLoop(webSocket);
        }

        /// <summary>
        /// Completes once the request is written; the answer arrives later at HandleResponse.
        /// </summary>
        public async Task SendNetworkMessageAsync<TRequest, TResponse>(INetworkMessage<TRequest, TResponse> message)
            where TRequest : IMessage
            where TResponse : IMessage<TResponse>, new()
        {
            ClientWebSocket webSocket = socket;
            // This failure is reported through ErrorCallback, not thrown, and no pending entry is
            // created.
            if (webSocket == null || webSocket.State != WebSocketState.Open)
            {
                ErrorCallback?.Invoke(new InvalidOperationException("Chat is not connected"));
                return;
            }

            int messageId = ++lastMessageId;
            // Registered before the frame is written, so the callback is already in place when the
            // answer is dispatched.
            pendingResponses[messageId] = (payload, statusCode) =>
            {
                var response = new TResponse();
                response.MergeFrom(payload);
                message.HandleResponse(response, statusCode);
            };

            byte[] body = message.Request.ToByteArray();
            // A new array starts zeroed, so the status field in bytes 8 to 11 stays 0 without
            // being written.
            var frame = new byte[kHeaderSize + body.Length];
            // Command 65 with message id 3 gives the bytes 00 00 00 41 00 00 00 03, then four zero
            // status bytes, then the payload.
            BinaryPrimitives.WriteInt32BigEndian(frame, message.CommandId);
            BinaryPrimitives.WriteInt32BigEndian(frame.AsSpan(4), messageId);
            body.CopyTo(frame, kHeaderSize);

            await sendLock.WaitAsync();
            try
            {
                await webSocket.SendAsync(new ArraySegment<byte>(frame), WebSocketMessageType.Binary, true, CancellationToken.None);
            }
            catch (Exception exception)
            {
                // A failed write removes its pending entry so no answer is expected. The error is
                // reported only if this socket is still the current one.
                pendingResponses.Remove(messageId);
                if (webSocket == socket)
                {
                    ErrorCallback?.Invoke(exception);
                }
            }
            finally
            {
                sendLock.Release();
            }
        }

        public void Disconnect()
        {
            ClientWebSocket webSocket = socket;
            socket = null;
            // Cleared callbacks are never called, so requests still in flight get neither an
            // answer nor an error from this class.
            pendingResponses.Clear();
            if (webSocket != null)
            {
                webSocket.Abort();
                webSocket.Dispose();
            }
        }

        private async void ReceiveLoop(ClientWebSocket webSocket)
        {
            // Fragments collect in message until EndOfMessage, so a frame larger than the
            // 8192-byte buffer still arrives whole.
            var buffer = new byte[8192];
            var message = new MemoryStream();
            try
            {
                while (true)
                {
                    WebSocketReceiveResult result = await webSocket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
                    if (result.MessageType == WebSocketMessageType.Close)
                    {
                        // A close from the server becomes an exception, so the outer catch
                        // disconnects and reports it like any other break.
                        throw new WebSocketException("Chat server closed the connection");
                    }

                    message.Write(buffer, 0, result.Count);
                    if (!result.EndOfMessage)
                    {
                        continue;
                    }

                    byte[] frame = message.ToArray();
                    message.SetLength(0);
                    // A socket replaced while this receive was pending stops here without
                    // dispatching the frame.
                    if (webSocket != socket)
                    {
                        return;
                    }

                    try
                    {
                        Dispatch(frame);
                    }
                    catch (Exception exception)
                    {
                        // A failing handler or a broken frame costs that message, not the connection.
                        UnityEngine.Debug.LogException(exception);
                    }
                }
            }
            catch (Exception exception)
            {
                // Errors from a replaced socket are swallowed, including the abort that Disconnect
                // causes. Only the current socket disconnects and raises ErrorCallback, and it
                // does so once.
                if (webSocket == socket)
                {
                    Disconnect();
                    ErrorCallback?.Invoke(exception);
                }
            }
        }

        private void Dispatch(byte[] frame)
        {
            if (frame.Length < kHeaderSize)
            {
                // A frame shorter than 12 bytes throws here; ReceiveLoop logs the exception and
                // keeps the connection.
                throw new InvalidDataException("Chat frame of " + frame.Length + " bytes has no header");
            }

            int commandId = BinaryPrimitives.ReadInt32BigEndian(frame);
            int messageId = BinaryPrimitives.ReadInt32BigEndian(frame.AsSpan(4));
            int statusCode = BinaryPrimitives.ReadInt32BigEndian(frame.AsSpan(8));
            byte[] payload = frame.AsSpan(kHeaderSize).ToArray();

            if (messageId != 0)
            {
                // Answers with an unknown or already answered id, including ids cleared by
                // Disconnect, are dropped without notice. Pushed messages for unregistered
                // commands are dropped the same way.
                if (pendingResponses.TryGetValue(messageId, out Action<byte[], int> handleResponse))
                {
                    pendingResponses.Remove(messageId);
                    handleResponse(payload, statusCode);
                }
            }
            else if (pushHandlers.TryGetValue(commandId, out IPushedNetworkMessage handler))
            {
                handler.Handle(payload, statusCode);
            }
        }
    }
}
