namespace MoviconActivationTool.Properties
{
    using System.Resources;

    /// <summary>
    /// Strongly typed access to Resources.resx, in the form the resource designer generates. Only
    /// the members the code calls are declared; the view model reads the texts by key through
    /// ResourceManager.
    /// </summary>
    internal class Resources
    {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager =>
            resourceMan ?? (resourceMan = new ResourceManager("MoviconActivationTool.Properties.Resources", typeof(Resources).Assembly));

        /// <summary>
        /// Licence folder, relative to a drive root.
        /// </summary>
        internal static string Speed7StudioLicenseDirectory => ResourceManager.GetString("Speed7StudioLicenseDirectory");

        /// <summary>
        /// Licence file name in the licence folder.
        /// </summary>
        internal static string Speed7StudioLicenseFile => ResourceManager.GetString("Speed7StudioLicenseFile");

        /// <summary>
        /// Registry key, below HKEY_LOCAL_MACHINE, that holds the licence entry.
        /// </summary>
        internal static string MoviconLicenseRegistryKey => ResourceManager.GetString("MoviconLicenseRegistryKey");

        /// <summary>
        /// Name of the registry value that holds the licence type.
        /// </summary>
        internal static string MoviconLicenseRegistryValueName => ResourceManager.GetString("MoviconLicenseRegistryValueName");
    }
}
