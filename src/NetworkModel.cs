using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using Core;
using PELSALIA.AoK.Generated.Protobuf;
using Debug = UnityEngine.Debug;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Model of network state and messages.
    /// </summary>
    public static class NetworkModel
    {
        /// <summary>
        /// The connection attempt id, incremented each time we attempt to connect.
        /// </summary>
        public static uint ConnectionAttempt { get; set; }

        /// <summary>
        /// Stores whether the user wants to disconnect from the server at a soft moment.
        /// </summary>
        public static bool DisconnectWanted { get; set; }

        public static string LastHost { get; set; }

        public static int LastPort { get; set; }

        /// <summary>
        /// Stores whether server selection was requested, so that the connector could modify his behaviour if needed.
        /// </summary>
        public static bool ServerSelectionWanted { get; set; }

        // Number of simultaneous requests allowed by the server. At the moment is set to 1 (-> write protocol).
        private const int maxAllowedSimultanousRequests = 1;

        /// <summary>
        /// Handlers for incoming messages, keyed by command id.
        /// </summary>
        private static readonly Dictionary<int, IServerAction> serverActionHandlers;

        private static readonly Queue<IServerAction> requestQueue;

        /// <summary>
        /// Requests sent but not yet answered, keyed by sequence number.
        /// </summary>
        private static readonly Dictionary<int, IServerAction> unansweredRequests;

        /// <summary>
        /// Resendable requests kept aside from a disconnect until ReQueueStashedRequests puts them
        /// back in the queue.
        /// </summary>
        private static readonly List<IServerAction> stashedServerActions;

        private static int SequenceId;

        static NetworkModel()
        {
            serverActionHandlers = new Dictionary<int, IServerAction>(32);
            unansweredRequests = new Dictionary<int, IServerAction>(maxAllowedSimultanousRequests);
            requestQueue = new Queue<IServerAction>(maxAllowedSimultanousRequests + 1);
            stashedServerActions = new List<IServerAction>();
        }

        /// <summary>
        /// Registers one handler per command id; a second registration for the same id is logged
        /// and throws.
        /// </summary>
        public static void RegisterServerActionHandler<T>() where T : IServerAction, new()
        {
            var handler = new T();
            if (serverActionHandlers.ContainsKey(handler.CommandId)) {
                string message =
                    string.Format("Network Model - Network message for type {0} is already registered!", typeof(T).Name);
                GGLog.LogError(new NetworkLogVO(2009, message), LogMessageType.Network);
                throw new Exception(message);
            }
            serverActionHandlers.Add(handler.CommandId, handler);
        }

        /// <summary>
        /// Same as above but keys the handler by the given id instead of its own CommandId.
        /// </summary>
        public static void RegisterServerActionHandler<T>(int overwrittenCommandId) where T : IServerAction, new()
        {
            var handler = new T();
            if (serverActionHandlers.ContainsKey(overwrittenCommandId)) {
                string message =
                    string.Format("Network Model - Network message for type {0} is already registered!", typeof(T).Name);
                GGLog.LogError(new NetworkLogVO(2009, message), LogMessageType.Network);
                throw new Exception(message);
            }
            serverActionHandlers.Add(overwrittenCommandId, handler);
        }

        /// <summary>
        /// Gets the message handler for a specific message id or null if it doesn't exist
        /// </summary>
        public static IServerAction GetHandler(int commandCode)
        {
            IServerAction result;
            return serverActionHandlers.TryGetValue(commandCode, out result)
                ? result
                : null;
        }

        /// <summary>
        /// Adds a server response handler identified by its sequence number.
        /// </summary>
        /// <param name="sequenceNumber">The sequence number it should match.</param>
        /// <param name="serverAction">The server action instance</param>
        public static void AddServerResponseHandler(int sequenceNumber, IServerAction serverAction)
        {
            // Dictionary.Add throws if this sequence number already has a handler.
            unansweredRequests.Add(sequenceNumber, serverAction);
        }

        /// <summary>
        /// Gets the server response handler identified by its sequence number.
        /// </summary>
        /// <returns>The server response handler associated to that seq number.</returns>
        public static IServerAction GetServerResponseHandler(int sequenceNumber)
        {
            unansweredRequests.TryGetValue(sequenceNumber, out var result);
            return result;
        }

        /// <summary>
        /// Removes a response handler, usually once a response has arrived.
        /// </summary>
        public static void RemoveServerResponseHandler(int sequenceNumber)
        {
            // Removing an unknown sequence number does nothing.
            if (unansweredRequests.ContainsKey(sequenceNumber)) {
                unansweredRequests.Remove(sequenceNumber);
            }
        }

        /// <summary>
        /// Should we queue the request or we're maxed out?
        /// </summary>
        public static bool IsRequestSlotAvailable => unansweredRequests.Count < maxAllowedSimultanousRequests;

        public static void Enqueue(IServerAction serverAction)
        {
            requestQueue.Enqueue(serverAction);
        }

        public static int QueueCount()
        {
            return requestQueue.Count;
        }

        public static IServerAction Dequeue()
        {
            // Returns null instead of throwing when the queue is empty.
            return requestQueue.Count == 0 ? null : requestQueue.Dequeue();
        }

        public static void ClearBindings()
        {
            serverActionHandlers.Clear();
        }

        /// <summary>
        /// Empties the queue and the unanswered requests and returns what the caller must fail.
        /// With clearAlsoResendables everything is returned, unanswered first; otherwise requests
        /// marked RetryOnReconnect are stashed and the rest returned, both in the order they were
        /// sent, unanswered first.
        /// </summary>
        public static List<IServerAction> ClearRequests(bool clearAlsoResendables)
        {
            List<IServerAction> openRequests = new List<IServerAction>();
            if (clearAlsoResendables) {
                foreach (IServerAction serverAction in unansweredRequests.Values) {
                    openRequests.Add(serverAction);
                }

                openRequests.AddRange(requestQueue);

                requestQueue.Clear();
                unansweredRequests.Clear();

                return openRequests;
            }

            foreach (var request in unansweredRequests.Values) {
                if (request.RetryOnReconnect) {
                    // The stash is not cleared here, so repeated disconnects before a requeue keep
                    // adding to it.
                    stashedServerActions.Add(request);
                }
                else {
                    openRequests.Add(request);
                }
            }

            foreach (var request in requestQueue) {
                if (request.RetryOnReconnect) {
                    stashedServerActions.Add(request);
                }
                else {
                    openRequests.Add(request);
                }
            }

            requestQueue.Clear();
            unansweredRequests.Clear();

            return openRequests;
        }

        /// <summary>
        /// Appends stashed requests after anything already queued, in stash order, then empties the
        /// stash.
        /// </summary>
        public static void ReQueueStashedRequests()
        {
            for (int i = 0; i < stashedServerActions.Count; i++) {
                requestQueue.Enqueue(stashedServerActions[i]);
            }

            stashedServerActions.Clear();
        }

        /// <summary>
        /// Pre-increment, so the first id is 1; the counter is never reset here.
        /// </summary>
        public static int GetNextSequenceId()
        {
            SequenceId++;
            return SequenceId;
        }

        /// <summary>
        /// Command ids in queue order, each followed by a bar, e.g. "12|40|".
        /// </summary>
        public static string ListAllQueuedCommandCode()
        {
            StringBuilder sb = new StringBuilder();
            foreach (IServerAction action in requestQueue) {
                sb.Append(action.CommandId);
                sb.Append("|");
            }

            return sb.ToString();
        }

        /// <summary>
        /// Calls are compiled away unless FORCE_LOGS is defined. Prints nothing while a request
        /// slot is free, since the queue is then normally empty.
        /// </summary>
        [Conditional("FORCE_LOGS")]
        public static void PrintRequests()
        {
            if (IsRequestSlotAvailable) {
                return;
            }

            string str = string.Empty;
            foreach (var keyvalue in unansweredRequests) {
                str += $"\nUnanswered: [{keyvalue.Value.CommandId}]{(CommandCode)keyvalue.Value.CommandId}";
            }

            foreach (var action in requestQueue) {
                str += $"\nQueue: [{action.CommandId}]{(CommandCode)action.CommandId}";
            }

            GGLog.Log($"{str}", LogMessageType.Network);
        }
    }
}
