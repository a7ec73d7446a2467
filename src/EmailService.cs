using System;
using System.Text.RegularExpressions;
using PELSALIA.AoK.Generated.Protobuf;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Connects the player account with an e-mail address and keeps whether it is connected.
    /// The input rules come from Configurations.EmailConfiguration.
    /// </summary>
    public static class EmailService
    {
        public static event Action<bool> EmailConnectionStatusChanged;

        private static readonly EmailConfiguration DefaultConfiguration = UnityEngine.ScriptableObject.CreateInstance<EmailConfiguration>();
        private static EmailConfiguration Config => Configurations.EmailConfiguration != null ? Configurations.EmailConfiguration : DefaultConfiguration;

        private static string connectedEmail;

        public static Regex EmailRegex => new Regex(Config.EmailPattern);
        public static Regex PasswordRegex => new Regex(Config.PasswordPattern);
        public static int PasswordMinLength => Config.PasswordMinLength;
        public static int PasswordMaxLength => Config.PasswordMaxLength;

        /// <summary>
        /// Asks the server whether the player's account is connected with an e-mail address.
        /// </summary>
        public static void Initialize()
        {
            EmailConnectInfoServerAction.Send(PlayerService.MyPlayerId, SetConnectedEmail);
        }

        public static bool PlayerIsConnectedWithEmail()
        {
            return !string.IsNullOrEmpty(connectedEmail);
        }

        /// <summary>
        /// Resolves when the server has connected the account; rejects with the status code in
        /// the message otherwise.
        /// </summary>
        public static IPromise ConnectWithEmail(string email, string password, long playerId)
        {
            var promise = new Promise();
            EmailConnectServerAction.Send(playerId, email, password,
                () =>
                {
                    SetConnectedEmail(email);
                    promise.Resolve();
                },
                statusCode => promise.Reject(new Exception("EmailConnect failed - StatusCode:" + statusCode)));
            return promise;
        }

        private static void SetConnectedEmail(string email)
        {
            bool wasConnected = PlayerIsConnectedWithEmail();
            connectedEmail = email;
            if (wasConnected != PlayerIsConnectedWithEmail())
            {
                EmailConnectionStatusChanged.Dispatch(PlayerIsConnectedWithEmail());
            }
        }
    }
}
