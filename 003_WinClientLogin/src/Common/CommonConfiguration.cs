/*
 * Reports the Windows user running the process, with any domain prefix removed; the logger uses
 * this for its username property and pattern token.
 */
using WinClientLogin.Logging;
using System;
using System.Security.Principal;

namespace WinClientLogin.Common
{
    public class CommonConfiguration
    {
        private string _loggedInUserName;

        public string LoggedInUserName
        {
            get
            {
                // Read fresh on every access, so the field only ever holds the most recent lookup.
                _loggedInUserName = GetCurrentUser();
                return _loggedInUserName;
            }
        }

        public CommonConfiguration(){
            Init();
        }

        private void Init()
        {
        }

        private string GetCurrentUser()
        {
            // An empty string is returned when the identity or its name is unavailable.
            string windowsUser = "";

            WindowsIdentity userIdentity = WindowsIdentity.GetCurrent();
            if (userIdentity != null && userIdentity.Name != null)
            {
                windowsUser = userIdentity.Name;
                if (windowsUser.IndexOf('\\') >= 0)
                {
                    windowsUser = windowsUser.Split('\\')[1];
                }
            }
            userIdentity?.Dispose();
            return windowsUser;
        }
    }
}
