using System;
using Microsoft.Win32;
using MoviconActivationTool.Enums;
using MoviconActivationTool.Properties;

namespace MoviconActivationTool.Security
{
    /// <summary>
    /// Keeps the Movicon licence as a registry entry below HKEY_LOCAL_MACHINE whose value is the
    /// licence type.
    /// </summary>
    public class VPLicenseManagerMovicon
    {
        /// <summary>
        /// True only when the entry is there and reads Standard.
        /// </summary>
        public bool IsLicenseOk
        {
            get
            {
                using (var key = Registry.LocalMachine.OpenSubKey(Resources.MoviconLicenseRegistryKey))
                {
                    return EVPMoviconLicenseTypes.Standard.ToString().Equals(key?.GetValue(Resources.MoviconLicenseRegistryValueName));
                }
            }
        }

        /// <summary>
        /// Writes the Standard licence entry. Returns false when it cannot be stored, for example
        /// without the rights to write the key.
        /// </summary>
        public bool ActivateMoviconLicense()
        {
            try
            {
                using (var key = Registry.LocalMachine.CreateSubKey(Resources.MoviconLicenseRegistryKey))
                {
                    key.SetValue(Resources.MoviconLicenseRegistryValueName, EVPMoviconLicenseTypes.Standard.ToString());
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
