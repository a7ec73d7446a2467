using System;
using System.Collections.Generic;
using Core.Commons.Modularity;

namespace Core.Net
{
    public enum NetworkStatus
    {
        DISCONNECTED,
        CONNECTING,
        CONNECTED
    }

    /// <summary>
    /// Same order as Unity's NetworkReachability, so the default value is NotReachable.
    /// </summary>
    public enum NetworkReachabilityStatus
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public interface IReachabilityStatusProvider
    {
        NetworkReachabilityStatus InternetReachability { get; }
    }

    /// <summary>
    /// Settings read by the socket service when it connects.
    /// </summary>
    public static class ConnectionSettings
    {
        /// <summary>
        /// Socket send and receive buffer size in bytes.
        /// </summary>
        public static int DefaultBufferSize = 8192;

        /// <summary>
        /// Milliseconds before a connect attempt fails.
        /// </summary>
        public static int ConnectTimeout = 10000;

        /// <summary>
        /// Asked before each connect; when it reports NotReachable the attempt fails at once.
        /// Null means always reachable.
        /// </summary>
        public static IReachabilityStatusProvider Reachability;
    }

    public sealed class ConnectionError
    {
        public const int kNotReachable = -1;
        public const int kTimeout = -2;

        /// <summary>
        /// A System.Net.Sockets.SocketError value, or one of the negative codes above.
        /// </summary>
        public readonly int code;
        public readonly string message;

        public ConnectionError(int code, string message)
        {
            this.code = code;
            this.message = message;
        }
    }

    /// <summary>
    /// One frame of the game server protocol: a command id and its payload bytes.
    /// </summary>
    public sealed class BinaryServerCommand
    {
        public BinaryServerCommand(int commandId, byte[] payload)
        {
            CommandID = commandId;
            Payload = payload ?? Array.Empty<byte>();
        }

        public int CommandID { get; }

        public byte[] Payload { get; }
    }

    /// <summary>
    /// A TCP connection to the game server. All events are raised on the thread that called
    /// Connect (the player loop), in the order things happened on the socket.
    /// </summary>
    public interface ISocketService
    {
        NetworkStatus status { get; }

        event Action OnConnectedHandler;
        event Action<ConnectionError> OnConnectionFailedHandler;
        /// <summary>
        /// The server or the network closed a connection the client did not close.
        /// </summary>
        event Action OnConnectionLostHandler;
        /// <summary>
        /// Raised by Disconnect when a connection was open or opening.
        /// </summary>
        event Action OnDisconnectedHandler;
        event Action<BinaryServerCommand> OnMessageReceivedHandler;
        /// <summary>
        /// Commands that could not be written because there was no connection, the connect
        /// failed or the connection ended; they are dropped after the event. Commands sent while
        /// connecting wait and go out first once connected.
        /// </summary>
        event Action<Queue<BinaryServerCommand>> OnUnsentMessagesHandler;

        void Connect(string host, int port);

        /// <summary>
        /// Without mercy the socket is reset at once; otherwise written data is still delivered
        /// before the close.
        /// </summary>
        void Disconnect(bool terminateWithoutMercy);

        void Send(BinaryServerCommand command);
    }

    /// <summary>
    /// Registers the TCP socket service as ISocketService.
    /// </summary>
    public sealed class CoreNetworkModule : IModule
    {
        public void Initialize(IModuleManager moduleManager)
        {
            moduleManager.RegisterService<ISocketService>(new SocketService());
        }
    }
}
