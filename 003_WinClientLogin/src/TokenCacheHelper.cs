/*
 * Persists MSAL's user token cache to a file under the user's roaming AppData folder, encrypted
 * with DPAPI for the current Windows user. EnableSerialization hooks two callbacks. Before each
 * cache access the file is decrypted and loaded; after an access that changed the cache, the cache
 * is serialized, encrypted and written back. A shared lock stops one thread from reading the file
 * while another writes it.
 */
using Microsoft.Identity.Client;
using System;
using System.IO;
using System.Security.Cryptography;

namespace WinClientLogin
{
    static class TokenCacheHelper
    {
        public static readonly string appDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
        public static readonly string cacheFileDirectory = Path.Combine(appDataPath, @"QuabeVex\CWA\");
        public static readonly string cacheFile = "cwacache.bin3";
        /// <summary>
        /// Path.Combine receives one already-joined string, so the directory value must end in a
        /// backslash for the path to be right.
        /// </summary>
        public static readonly string cacheFilePath = Path.Combine(cacheFileDirectory + cacheFile);
        private static readonly object FileLock = new object();

        public static void BeforeAccessNotification(TokenCacheNotificationArgs args)
        {
            lock (FileLock)
            {
                // Unprotect only succeeds for the same Windows user who wrote the file, because
                // both sides use the CurrentUser scope.
                args.TokenCache.DeserializeMsalV3(File.Exists(cacheFilePath)
                        ? ProtectedData.Unprotect(File.ReadAllBytes(cacheFilePath),
                                                    null,
                                                    DataProtectionScope.CurrentUser)
                        : null);

            }
        }

        public static void AfterAccessNotification(TokenCacheNotificationArgs args)
        {
            // if the access operation resulted in a cache update
            if (args.HasStateChanged)
            {
                lock (FileLock)
                {
                    // reflect changes in the persistent store
                    if (!Directory.Exists(cacheFileDirectory))
                    {
                        // The directory is created on first write, so the before-access callback
                        // has to handle a missing file.
                        Directory.CreateDirectory(cacheFileDirectory);
                    }
                    File.WriteAllBytes(cacheFilePath, ProtectedData.Protect(args.TokenCache.SerializeMsalV3(),
                                                                            null,
                                                                            DataProtectionScope.CurrentUser));
                }
            }
        }

        internal static void EnableSerialization(ITokenCache tokenCache)
        {
            tokenCache.SetBeforeAccess(BeforeAccessNotification);
            tokenCache.SetAfterAccess(AfterAccessNotification);
        }
    }
}
