/*
 * Holds a shared prefix string for full license keys.
 */
namespace MoviconActivationTool.Common
{
    public static class Constants
    {
        public static string FullLicenseKeyPrefix = "PELNOLIA-SW";
    }
}
