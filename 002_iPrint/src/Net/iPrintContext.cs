/*
 * Keeps the current sign-in state for a printing server and reports each change to data-bound
 * screens through PropertyChanged. SaveProfile and RemoveProfile are the main ways to change
 * state: they create or drop the private UserProfile, set the signed-in flag and then raise change
 * notifications. Every getter that reads the profile checks ProfileExists first, so each returns
 * an empty string when no one is signed in. The character set, language and Windows account are
 * fixed when the object is constructed.
 */
using iPrint;
using System.ComponentModel;
using System.Security.Principal;

namespace iPrint.Net
{
    public class iPrintContext : INotifyPropertyChanged {

        #region Public Properties

        /// <summary>
        /// Every getter backed by the profile checks this first, so it returns "" instead of
        /// reading a null profile.
        /// </summary>
        public bool ProfileExists {
            get {
                if (_profile == null)
                    return false;

                return true;
            }
        }
        public string Server {
            get {
                if (!ProfileExists)
                    return "";

                return _profile.Server;
            }
        }
        public string UserName {
            get {
                if (!ProfileExists)
                    return "";

                return _profile._username;
            }
            set {
                _profile._username = value;
                OnPropertyChanged("UserName");
                OnPropertyChanged("UserDisplayName");
            }
        }
        public string Password {
            get {
                if (!ProfileExists)
                    return "";

                return _profile._password;
            }
        }
        /// <summary>
        /// For example, user "alice" on server "print01" gives "alice@print01".
        /// </summary>
        public string UserDisplayName {
            get {
                if (!ProfileExists)
                    return "";

                return UserName + "@" + Server;
            }
            set { } // empty. wpf doesn't work w/ only getters
        }
        public bool Authenticated {
            get { return _authenticated; }
            // Setting false also drops the profile, so Server, UserName, Password and
            // UserDisplayName then read as empty; setting true keeps whatever profile is already
            // stored. Either raises the same notifications as SaveProfile.
            set {
                if (value == false)
                    _profile = null;
                
                _authenticated = value;
                OnPropertyChanged("UserName");
                OnPropertyChanged("UserDisplayName");
                OnPropertyChanged("Authenticated");
            }
        }
        public string CharSet {
            get { return _charSet; }
        }
        public string NaturalLanguage {
            get { return _naturalLanguage; }
        }
        public string LocalUser {
            get { return _localUser; }
        }

        #endregion

        #region Public Event

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Protected Routines

        protected void OnPropertyChanged(string propertyName = "") {
            // Copying the delegate to a local first means a handler removed between the null check
            // and the call cannot cause a call on null.
            var handler = PropertyChanged;
            if (handler != null) {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        #region Private Members

        private UserProfile _profile;
        private bool _authenticated;
        private string _charSet;
        private string _naturalLanguage;
        private string _localUser;

        #endregion

        #region Constructors

        public iPrintContext() {
            // These fields have no setters, so the defaults stay the same for the life of the
            // context.
            _charSet = "utf-8";
            _naturalLanguage = "en-us";
            // Reads the Windows account of the running process once, at construction.
            _localUser = WindowsIdentity.GetCurrent().Name;
        }

        #endregion

        #region Public Routines

        public void SaveProfile(
            string server,
            string username,
            string password) {
            
            // All three values must be non-empty to sign in; for example ("print01", "alice", "")
            // clears any profile and leaves the user signed out.
            if (!string.IsNullOrEmpty(server) && !string.IsNullOrEmpty(username) && !string.IsNullOrEmpty(password)) {
                _profile = new UserProfile(server, username, password);
                _authenticated = true;
            }
            else {
                _profile = null;
                _authenticated = false;
            }

            // The notifications are raised after the state is updated, so bound screens read the
            // new values.
            OnPropertyChanged("UserName");
            OnPropertyChanged("UserDisplayName");
            OnPropertyChanged("Authenticated");
        }
        /// <summary>
        /// Always signs out, whatever the current state, and raises the same three notifications as
        /// SaveProfile.
        /// </summary>
        public void RemoveProfile() {
            _profile = null;
            _authenticated = false;

            OnPropertyChanged("UserName");
            OnPropertyChanged("UserDisplayName");
            OnPropertyChanged("Authenticated");
        }

        #endregion

        #region Public Members

        /// <summary>
        /// This is a field, not a property, so assigning it raises no change notification; nothing
        /// in this class reads it.
        /// </summary>
        public ProgressNotifier progressCallBack;

        #endregion

        #region Inner Class

        /// <summary>
        /// The server is set only in the constructor, while the outer UserName setter writes the
        /// username directly through its public field.
        /// </summary>
        private class UserProfile {

            #region Private Members

            private string _server;
            public string _username;
            public string _password;

            #endregion

            #region Internal Properties

            internal string Server {
                get { return _server; }
            }

            #endregion

            #region Constructors

            public UserProfile(string server, string username, string password) {
                _server = server;
                _username = username;
                _password = password;
            }

            #endregion
        }

        #endregion
    }
}
