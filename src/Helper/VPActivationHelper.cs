/*
 * Validation helpers for the activation form, plus a search for the license folder. The
 * activation-key check goes to the native wrapper; the other checks use a regular expression or a
 * length test.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using MoviconActivationTool.Properties;

namespace MoviconActivationTool.Helper
{
    public static class VPActivationHelper
    {
        private const string ValidEmailPattern = @"^([0-9a-zA-Z]([\+\-_\.][0-9a-zA-Z]+)*)+@(([0-9a-zA-Z][-\w]*[0-9a-zA-Z]*\.)+[a-zA-Z0-9]{2,17})$";
        public static bool IsValidEmail(string email)
        {
            if (email == null)
            {
                return (false);
            }
            return (Regex.IsMatch(email, ValidEmailPattern));
        }

        /// <summary>
        /// Only length is checked: 38 for a full key, 18 for a short key.
        /// </summary>
        public static bool IsValidSerial(string serial)
        {
            return (serial != null && (serial.Length == 38 || serial.Length == 18));
        }

        internal static bool IsValidName(string name)
        {
            return (name != null && name.Length > 4);
        }

        internal static bool IsValidActivationKey(string serial, string sysNr, string activationKey)
        {
            return (VPActivationWrapper._WS7COMPI_Check(serial, sysNr, activationKey) == 1);
        }

        public static string GetFullPathActivationFolder()
        {
            // Drives are tried in GetLogicalDrives order, and the first one holding both the
            // license directory and its file is used.
            var rootDrive = Environment.GetLogicalDrives()
                .Where(logicalDrive => Directory.Exists(Path.Combine(logicalDrive, Resources.Speed7StudioLicenseDirectory)))
                .Where(logicalDrive => File.Exists(Path.Combine(logicalDrive, Resources.Speed7StudioLicenseDirectory, Resources.Speed7StudioLicenseFile))).FirstOrDefault();

            if (rootDrive != null)
            {
                return Path.Combine(rootDrive, Resources.Speed7StudioLicenseDirectory);
            }

            // When no drive qualifies this throws rather than returning null.
            throw new DirectoryNotFoundException();
        }
    }
}
