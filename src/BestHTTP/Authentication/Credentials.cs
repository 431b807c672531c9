namespace BestHTTP.Authentication
{
    /// <summary>
    /// Stores and represents various type of credentials like Basic, Digest, NTLM etc.
    /// </summary>
    public sealed class Credentials
    {
        /// <summary>
        /// The Type of these credentials.
        /// </summary>
        public AuthenticationTypes Type { get; private set; }

        /// <summary>
        /// The username for this credential.
        /// </summary>
        public string UserName { get; private set; }

        /// <summary>
        /// The password for this credential.
        /// </summary>
        public string Password { get; private set; }

        /// <summary>
        /// Leaves Type as Unknown.
        /// </summary>
        public Credentials(string userName, string password)
            : this(AuthenticationTypes.Unknown, userName, password)
        { }
      
        /// <summary>
        /// Values are stored as given, with no null or empty check. They cannot change after
        /// construction.
        /// </summary>
        public Credentials(AuthenticationTypes type, string userName, string password)
        {
            this.Type = type;
            this.UserName = userName;
            this.Password = password;
        }
    }
}
