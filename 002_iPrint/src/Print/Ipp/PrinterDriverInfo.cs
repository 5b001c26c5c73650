/*
 * Carries the driver and profile package details for a printer as plain fields that other code
 * sets and reads. Only PkgCleanUp acts: it deletes the package directory recursively and drops any
 * error, including one from a null or missing path, so the call does not throw.
 */
using System;
using System.IO;

namespace iPrint.Print.Ipp
{
    public class PrinterDriverInfo
    {
        // Driver Fields
        internal string _pkgDirectory = null;
        internal string _pkgFileAndPath = null;
        internal string _driverUri = null;
        internal string _driverName;
        internal string _driverTimestamp;
        internal string _driverVersion;
        internal string _driverCoreDependencies;
        internal int _driverSize;
        internal IPPCompression _compression;
        internal IPPInstallType _installType;

        internal string _infNameAndPath = null;

        // Profile Fields
        internal int _profileUpToDate;
        internal string _profilePkgDirectory = null;
        internal string _profilePkgFileAndPath = null;
        internal string _profileName;
        internal string _profileTimestamp;
        internal int _profileSize;
        internal IPPCompression _profileCompression;
        internal IPPInstallType _profileInstallType;

        /// <summary>
        /// Remove the package folder.
        /// </summary>
        internal void PkgCleanUp()
        {
            try
            {
                // The recursive flag removes files and subfolders too; without it a non-empty
                // folder would throw and, since the error is caught, stay on disk.
                Directory.Delete(this._pkgDirectory, true);
            }
            // Gulp all exceptions, its' the least we can do.
            catch (Exception) { }
        }
    }
}
