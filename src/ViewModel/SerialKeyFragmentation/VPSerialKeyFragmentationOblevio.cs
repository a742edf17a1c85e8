/*
 * Expands an 18-character short serial into full-key form from five slices, hyphens, the fixed
 * "0001" part and the full-key prefix, all upper-cased.
 */
using MoviconActivationTool.Common;

namespace MoviconActivationTool.ViewModel.SerialKeyFragmentation
{
    class VPSerialKeyFragmentationOblevio : VPSerialKeyFragmentationPelnoliaBase, IVPSerialKeyFragmentation
    {
        public VPSerialKeyFragmentationOblevio(string enteredSerialNumber) : base(enteredSerialNumber)
        {
        }

        public string GetSerialNumberForActivation()
        {
            var first = EnteredSerialNumber.Substring(0, 2);
            var second = EnteredSerialNumber.Substring(2, 4);
            var third = EnteredSerialNumber.Substring(6, 4);
            var fourth = EnteredSerialNumber.Substring(10, 4);
            var fifth = EnteredSerialNumber.Substring(14, 4);

            // Example: "ab1234cd56ef78gh90" becomes the prefix plus "AB-1234-CD56-EF78-0001-GH90".
            // Input shorter than 18 characters throws, and any characters past 18 are dropped.
            var fullLicenseKey = Constants.FullLicenseKeyPrefix + first + "-" + second + "-" + third + "-" + fourth + "-" + MoviconLicenseKeyIdentificationPart + "-" + fifth;
            return fullLicenseKey.ToUpper();
        }
    }
}
