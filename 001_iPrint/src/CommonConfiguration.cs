/*
 * Supplies workstation settings that are computed again on every read: the current Windows account
 * name without its domain prefix, and folder paths built on the system drive's root.
 */
using System;
using System.IO;
using System.Security.Principal;

namespace iPrint
{
    public class CommonConfiguration
    {
        public string LoggedInUserName
        {
            get
            {
                // Recomputed on every read; the field only keeps the latest result.
                _loggedInUserName = GetCurrentUser();
                return _loggedInUserName;
            }
        }

        private string _loggedInUserName;

        public string IPPDirectory
        {
            get
            {
                var rootDrive = Path.GetPathRoot(Environment.SystemDirectory + Path.DirectorySeparatorChar);
                // For a system directory of C:\Windows\system32 the root is C:\, giving C:\NDPS\.
                return rootDrive + "NDPS\\";
            }
        }

        /// <summary>
        /// Driver Extraction Temp dir Path
        /// </summary>
        public string DriverTempDir
        {
            // Follows IPPDirectory's drive, for example C:\NDPS\DRVR_TMP\.
            get { return IPPDirectory + "DRVR_TMP\\"; }
        }

        public CommonConfiguration()
        {
            Init();
        }

        private void Init()
        {


        }

        private String GetCurrentUser()
        {
            // Stays empty when no identity or name is available.
            string userName = "";
            WindowsIdentity wi = WindowsIdentity.GetCurrent();
            if (wi != null && wi.Name != null)
            {
                userName = wi.Name;

                //remove domain name
                int index = userName.IndexOf('\\');
                if (index >= 0)
                {
                    string[] words = userName.Split('\\');
                    userName = words[1];
                }

            }
            wi?.Dispose();
            return userName;
        }

    }
}
