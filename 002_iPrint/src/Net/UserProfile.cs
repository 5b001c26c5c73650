namespace iPrint.Net
{
    /// <summary>A class for encapsulating the login related information</summary>
    public class UserProfile
    {
        #region Private Variable
        private string _server;
        public string _username;
        public string _password;
        public string _accesstoken;
        #endregion
        #region internal properties
        internal string Server
        {
            get
            {
                return _server;
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// UserProfile constructor
        /// </summary>
        /// <param name="server"> server URI </param>
        /// <param name="username"> username </param>
        /// <param name="password"> pass code </param>
        /// <param name="accesstoken"> access token returned by the server as a result of login</param>
        public UserProfile(string server, string username= null, string password= null, string accesstoken=null)
        {
            _server = server;
            _username = username;
            _password = password;
            _accesstoken = accesstoken;
        }

        /// <summary>Copy constructor </summary>
        public UserProfile(UserProfile userProfile)   // copy constructor
        {
            _server = userProfile._server;
            _username = userProfile._username;
            _password = userProfile._password;

            _accesstoken = userProfile._accesstoken;
        }
        #endregion
    }
}
