using System.Runtime.InteropServices;
using System.Text;

namespace MoviconActivationTool.Helper
{
    /// <summary>
    /// Declarations of the native activation library. Every function returns an int status; the
    /// StringBuilder arguments are buffers that the library fills.
    /// </summary>
    internal static class VPActivationWrapper
    {
        private const string ActivationLibrary = "WS7COMPI.dll";

        [DllImport(ActivationLibrary)]
        internal static extern int _WS7COMPI_CommandAvailable(string path, out int command);

        [DllImport(ActivationLibrary)]
        internal static extern int IsAppActivated(string path, string licenseFile, StringBuilder licenseKey);

        [DllImport(ActivationLibrary)]
        internal static extern int _WS7COMPI_Check(string serial, string sysNr, string activationKey);

        [DllImport(ActivationLibrary)]
        internal static extern int _WS7COMPI_GetSys(string path, string suffix, StringBuilder sysNr);
    }
}
