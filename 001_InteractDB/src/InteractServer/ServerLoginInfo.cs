namespace Fensatix.Interact.Data
{
    /// <summary>
    /// What the client needs to reach the Interact server and say who it is.
    /// </summary>
    public class ServerLoginInfo
    {
        public ServerLoginInfo(string serverAddress, string userName, string clientUniqueIdentifier)
        {
            ServerAddress = serverAddress;
            UserName = userName;
            ClientUniqueIdentifier = clientUniqueIdentifier;
        }

        /// <summary>
        /// The server's host and port, such as "host:port".
        /// </summary>
        public string ServerAddress { get; }

        /// <summary>
        /// The user (extension) that is logged in.
        /// </summary>
        public string UserName { get; }

        /// <summary>
        /// Tells this client apart from the user's other devices.
        /// </summary>
        public string ClientUniqueIdentifier { get; }
    }
}
