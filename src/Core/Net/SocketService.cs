/*
 * Keeps at most one TCP connection to the game server. Connect closes any old socket and connects
 * on a worker thread. Success is posted back to the loop, which stores the stream, starts the read
 * loop and sends the queued commands. The read loop turns each frame into a BinaryServerCommand
 * and posts it to OnMessageReceivedHandler. Failure, loss and disconnect all go through Close,
 * which raises connectionId, and ReportUnsent, which hands the queued commands to
 * OnUnsentMessagesHandler.
 */
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace Core.Net
{
    /// <summary>
    /// TCP client for the game server. A frame is a 4-byte big-endian length of what follows, a
    /// 4-byte big-endian command id, then the payload. Connecting and reading run on worker
    /// threads; every result is posted to the SynchronizationContext captured by Connect (the
    /// player loop), and results of a connection that was closed since are dropped.
    /// </summary>
    internal sealed class SocketService : ISocketService
    {
        private const int kLengthSize = 4;
        private const int kCommandIdSize = 4;

        public NetworkStatus status { get; private set; } = NetworkStatus.DISCONNECTED;

        public event Action OnConnectedHandler;
        public event Action<ConnectionError> OnConnectionFailedHandler;
        public event Action OnConnectionLostHandler;
        public event Action OnDisconnectedHandler;
        public event Action<BinaryServerCommand> OnMessageReceivedHandler;
        public event Action<Queue<BinaryServerCommand>> OnUnsentMessagesHandler;

        /// <summary>
        /// Commands sent while connecting; they go out first once connected.
        /// </summary>
        private readonly Queue<BinaryServerCommand> pending = new Queue<BinaryServerCommand>();

        private TcpClient client;
        private NetworkStream stream;
        private SynchronizationContext loop;

        /// <summary>
        /// Raised by every Connect and close, so callbacks from an older socket are recognized.
        /// </summary>
        private int connectionId;

        public void Connect(string host, int port)
        {
            // Close raises connectionId, so anything still posted by the previous socket fails the
            // id check in Post and is dropped.
            Close(true);
            // The context is taken from the thread calling Connect; if that thread has none, Post
            // later runs callbacks on whatever worker thread calls it.
            loop = SynchronizationContext.Current;
            // For example, if connectionId was 4, Close makes it 5 and this line makes it 6, which
            // this attempt's callbacks carry.
            int id = ++connectionId;
            status = NetworkStatus.CONNECTING;

            IReachabilityStatusProvider reachability = ConnectionSettings.Reachability;
            // The reachability check runs only when a provider is configured; without one the
            // connect is always attempted.
            if (reachability != null && reachability.InternetReachability == NetworkReachabilityStatus.NotReachable)
            {
                Post(id, () => Fail(new ConnectionError(ConnectionError.kNotReachable, "Internet not reachable")));
                return;
            }

            client = new TcpClient
            {
                NoDelay = true,
                ReceiveBufferSize = ConnectionSettings.DefaultBufferSize,
                SendBufferSize = ConnectionSettings.DefaultBufferSize
            };
            ConnectAsync(client, host, port, id);
        }

        /// <summary>
        /// Touches no shared fields itself; each outcome is handed to Post with this attempt's id,
        /// so the loop thread applies it or drops it.
        /// </summary>
        private async void ConnectAsync(TcpClient tcpClient, string host, int port, int id)
        {
            try
            {
                // The token cancels the connect after ConnectTimeout milliseconds, and the
                // resulting OperationCanceledException is reported as kTimeout.
                using (var timeout = new CancellationTokenSource(ConnectionSettings.ConnectTimeout))
                {
                    try
                    {
                        await tcpClient.ConnectAsync(host, port, timeout.Token).ConfigureAwait(false);
                    }
                    catch (OperationCanceledException)
                    {
                        Post(id, () => Fail(new ConnectionError(ConnectionError.kTimeout, "Connect timed out after " + ConnectionSettings.ConnectTimeout + " ms")));
                        return;
                    }
                }
            }
            catch (Exception exception)
            {
                // Socket errors keep their SocketErrorCode; any other exception is reported with
                // the generic SocketError.SocketError code.
                int code = exception is SocketException socketException ? (int) socketException.SocketErrorCode : (int) SocketError.SocketError;
                Post(id, () => Fail(new ConnectionError(code, exception.Message)));
                return;
            }

            Post(id, () =>
            {
                // The stream is fetched and stored only inside the posted action, after the id
                // check, so a connection closed in the meantime never becomes current.
                NetworkStream connectedStream = tcpClient.GetStream();
                stream = connectedStream;
                status = NetworkStatus.CONNECTED;
                // The read loop gets this connection's stream and id as arguments, so it never
                // reads the fields that a later Connect replaces.
                Task.Run(() => ReadLoop(connectedStream, id));
                // Status is checked again on every pass because a failed write calls Lost, which
                // closes the socket and hands the rest of the queue to OnUnsentMessagesHandler.
                while (pending.Count > 0 && status == NetworkStatus.CONNECTED)
                {
                    Send(pending.Dequeue());
                }

                // OnConnectedHandler is raised only if sending the queued commands did not already
                // lose the connection.
                if (status == NetworkStatus.CONNECTED)
                {
                    OnConnectedHandler?.Invoke();
                }
            });
        }

        private async Task ReadLoop(NetworkStream networkStream, int id)
        {
            var lengthBytes = new byte[kLengthSize];
            try
            {
                while (true)
                {
                    // ReadExactlyAsync waits until all bytes have arrived and throws if the stream
                    // ends first, which the catch below turns into a loss.
                    await networkStream.ReadExactlyAsync(lengthBytes, 0, kLengthSize).ConfigureAwait(false);
                    int length = BinaryPrimitives.ReadInt32BigEndian(lengthBytes);
                    // The length counts the command id plus the payload, so 4 means an empty
                    // payload; smaller or negative values are rejected.
                    if (length < kCommandIdSize)
                    {
                        throw new InvalidDataException("Frame length " + length + " is shorter than a command id");
                    }

                    var frame = new byte[length];
                    await networkStream.ReadExactlyAsync(frame, 0, length).ConfigureAwait(false);
                    // The first 4 bytes of the frame are the command id; the rest is copied into a
                    // new payload array.
                    var command = new BinaryServerCommand(BinaryPrimitives.ReadInt32BigEndian(frame), frame.AsSpan(kCommandIdSize).ToArray());
                    // Each message is posted separately, so handlers see them in arrival order,
                    // one per loop callback.
                    Post(id, () => OnMessageReceivedHandler?.Invoke(command));
                }
            }
            catch (Exception)
            {
                // End of stream, a reset or a broken frame all end the connection.
                Post(id, Lost);
            }
        }

        public void Send(BinaryServerCommand command)
        {
            // While connecting, commands wait in pending; ConnectAsync sends them once the
            // connection is up.
            if (status == NetworkStatus.CONNECTING)
            {
                pending.Enqueue(command);
                return;
            }

            if (status != NetworkStatus.CONNECTED)
            {
                // When not connected, the command joins the queue and is reported at once,
                // together with any others waiting, as unsent.
                pending.Enqueue(command);
                ReportUnsent();
                return;
            }

            // For command 7 with a 10-byte payload, the frame is 18 bytes: length 14 (id plus
            // payload), then 7, then the payload.
            var frame = new byte[kLengthSize + kCommandIdSize + command.Payload.Length];
            BinaryPrimitives.WriteInt32BigEndian(frame, kCommandIdSize + command.Payload.Length);
            BinaryPrimitives.WriteInt32BigEndian(frame.AsSpan(kLengthSize), command.CommandID);
            command.Payload.CopyTo(frame, kLengthSize + kCommandIdSize);

            try
            {
                // The write is synchronous and runs on the caller's thread, normally the loop.
                stream.Write(frame, 0, frame.Length);
            }
            catch (Exception)
            {
                // The command is queued again before Lost runs, so ReportUnsent includes it in the
                // queue it hands out.
                pending.Enqueue(command);
                Lost();
            }
        }

        public void Disconnect(bool terminateWithoutMercy)
        {
            // Taken before Close resets the status. It also counts CONNECTING, so cancelling an
            // attempt in progress still raises OnDisconnectedHandler.
            bool wasOpen = status != NetworkStatus.DISCONNECTED;
            Close(terminateWithoutMercy);
            ReportUnsent();
            if (wasOpen)
            {
                OnDisconnectedHandler?.Invoke();
            }
        }

        private void Fail(ConnectionError error)
        {
            Close(true);
            ReportUnsent();
            OnConnectionFailedHandler?.Invoke(error);
        }

        private void Lost()
        {
            // Only a connected socket counts as lost; in any other state the call does nothing,
            // and no second report is raised.
            if (status != NetworkStatus.CONNECTED)
            {
                return;
            }

            Close(true);
            ReportUnsent();
            OnConnectionLostHandler?.Invoke();
        }

        /// <summary>
        /// Hands the commands that were not written to the listeners and forgets them.
        /// </summary>
        private void ReportUnsent()
        {
            if (pending.Count == 0)
            {
                return;
            }

            // The listeners get their own copy, and pending is emptied, so commands sent later are
            // not mixed into a queue already reported.
            var unsent = new Queue<BinaryServerCommand>(pending);
            pending.Clear();
            OnUnsentMessagesHandler?.Invoke(unsent);
        }

        private void Close(bool terminateWithoutMercy)
        {
            // The counter is raised even when there is no client, which also cancels results still
            // on their way from an attempt that never got a socket, such as the not-reachable
            // failure.
            connectionId++;
            status = NetworkStatus.DISCONNECTED;
            if (client == null)
            {
                return;
            }

            try
            {
                if (terminateWithoutMercy)
                {
                    // Linger enabled with a zero timeout makes Close reset the connection at once
                    // instead of waiting to flush.
                    client.LingerState = new LingerOption(true, 0);
                }
                else if (stream != null)
                {
                    // The graceful path tells the server that no more data will be sent before the
                    // socket is closed; it is skipped if no stream was ever opened.
                    client.Client.Shutdown(SocketShutdown.Send);
                }
            }
            catch (Exception)
            {
                // The socket is closed below either way.
            }

            client.Close();
            client = null;
            stream = null;
        }

        /// <summary>
        /// Runs the action on the captured loop if connection id is still the current one. Without
        /// a captured context (no player loop), it runs on the calling thread.
        /// </summary>
        private void Post(int id, Action action)
        {
            SendOrPostCallback run = _ =>
            {
                // The id is compared when the callback runs on the loop, not when it is posted, so
                // a Close in between still drops it.
                if (id == connectionId)
                {
                    action();
                }
            };

            if (loop != null)
            {
                loop.Post(run, null);
            }
            else
            {
                run(null);
            }
        }
    }
}
