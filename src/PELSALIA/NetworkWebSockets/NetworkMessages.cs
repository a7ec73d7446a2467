using Google.Protobuf;

namespace PELSALIA.NetworkWebSockets
{
    /// <summary>
    /// A request sent through NetworkSender; the server's answer comes back to HandleResponse with
    /// its status code (200 means success).
    /// </summary>
    public interface INetworkMessage<TRequest, TResponse>
    {
        int CommandId { get; }

        TRequest Request { get; }

        void HandleResponse(TResponse response, int statusCode);
    }

    internal interface IPushedNetworkMessage
    {
        int CommandId { get; }

        void Handle(byte[] payload, int statusCode);
    }

    /// <summary>
    /// Handler for one kind of message the server sends unasked, registered with
    /// NetworkSender.AddPushMessagesHandler.
    /// </summary>
    public abstract class PushedNetworkMessage<T> : IPushedNetworkMessage where T : IMessage<T>, new()
    {
        public abstract int CommandId { get; }

        protected abstract void HandlePushedResponse(T response, int statusCode);

        void IPushedNetworkMessage.Handle(byte[] payload, int statusCode)
        {
            var response = new T();
            response.MergeFrom(payload);
            HandlePushedResponse(response, statusCode);
        }
    }
}
