using System;
using System.Linq;
using System.Management;
using System.IO;

namespace GeneralControls
{
    public class UNCPath
    {
        private string _Path;

        public UNCPath(string path)
        {
            _Path = path;
        }

        /// <summary>
        /// Converts the actual path to its UNC equivalent
        /// </summary>
        /// <returns></returns>
        public string GetUNCPath()
        {
            // Returns the path unchanged when it is empty, already UNC, or not on a network drive.
            string functionReturnValue = _Path;
            if (!string.IsNullOrEmpty(_Path) && !_Path.StartsWith(@"\\"))
            {
                string Folder = GetDriveLetter(_Path);
                if (!Folder.Contains("<error>"))
                {
                    //  Define the Win32_LogicalDisk class for querying the drive
                    ManagementObject d = new ManagementObject();
                    // Folder is the drive without its separator, e.g. "Z:". If Z: maps to
                    // "\\srv\share", then "Z:\docs\a.txt" becomes "\\srv\share\docs\a.txt".
                    d.Path = new ManagementPath(string.Format("Win32_LogicalDisk='{0}'", Folder));
                    //  Test for a networked drive
                    if (Convert.ToUInt32(d["DriveType"]) == 4)
                        functionReturnValue = Convert.ToString(d["ProviderName"]) + _Path.Substring(Folder.Length);
                }
            }

            return functionReturnValue;
        }

        /// <summary>
        /// Returns the drive letter of a local path
        /// </summary>
        /// <param name="pPath"></param>
        /// <returns></returns>
        private string GetDriveLetter(string pPath)
        {
            if (pPath.StartsWith(@"\\"))
            {
                return string.Format("<error>A UNC path was passed to GetDriveLetter</error>");
            }

            string Root = Directory.GetDirectoryRoot(pPath);

            // A root such as "C:\" becomes "C:".
            return Root.Replace(Path.DirectorySeparatorChar.ToString(), "");
        }
    }
}
