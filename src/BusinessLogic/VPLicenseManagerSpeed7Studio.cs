using System;
using System.Diagnostics;
using System.IO;
using System.Security;
using System.Text;

using MoviconActivationTool.Extensions;
using MoviconActivationTool.Helper;
using MoviconActivationTool.Properties;

namespace MoviconActivationTool.BusinessLogic
{
    /// <summary>
    /// Reports whether the Speed7 Studio licence file in the activation folder is activated, using
    /// the native activation wrapper.
    /// </summary>
    public class VPLicenseManagerSpeed7Studio
    {
        //VSR-5541 Message to user if activation process was not ran successful
        protected string ErrorMessage { get; set; }

        /// <summary>
        /// True only when CheckLicenseFile returns zero; any other value, including -1 from an
        /// exception, means not licensed.
        /// </summary>
        public bool IsLicenseOk => CheckLicenseFile() == 0;

        private int CheckLicenseFile()
        {
            try
            {
                var fullPath = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule?.FileName);

                // Check for free command available
                // This is important, since without this check older systems maybe would work, but aren't intended to work since no
                // command is available
                var resultCommandAvailable = VPActivationWrapper._WS7COMPI_CommandAvailable(fullPath, out _);
                // A zero result means the command check failed, so -1 is returned for it and
                // IsLicenseOk reads it as not licensed.
                if (resultCommandAvailable != 0)
                {
                    // Check at current Settings folder if SCADA License is activated
                    var licenseKey = new StringBuilder(10000);
                    var resultLicense =
                        VPActivationWrapper.IsAppActivated(
                            fullPath,
                            Path.Combine(
                                VPActivationHelper.GetFullPathActivationFolder(),
                                Resources.Speed7StudioLicenseFile), licenseKey);

                    // Only a zero licence result is returned here; otherwise the nonzero command
                    // result is returned below.
                    if (resultLicense == 0)
                    {
                        return resultLicense;
                    }
                }

                return resultCommandAvailable == 0 ? -1 : resultCommandAvailable;
            }
            catch (Exception ex)
            {
                ErrorMessage = ex.Message;
                // Exceptions are turned into -1 and the message is kept in ErrorMessage instead of
                // being thrown.
                return -1;
            }
        }

        public SecureString GetLicenseKey()
        {
            var fullPath = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule?.FileName);
            // The native call writes the key into this buffer, so its capacity bounds the key
            // length.
            var licenseKey = new StringBuilder(10000);

            if (
                VPActivationWrapper.IsAppActivated(
                    fullPath,
                    Path.Combine(
                        VPActivationHelper.GetFullPathActivationFolder(),
                        Resources.Speed7StudioLicenseFile), licenseKey) == 0)
            {
                return licenseKey.ToString().ConvertToSecureString();
            }

            // An empty SecureString, never null, is returned when the file is not activated.
            return new SecureString();
        }
    }
}
