/*
 * Holds the serial as typed and the fixed "0001" part that the short-serial expansion inserts.
 */
namespace MoviconActivationTool.ViewModel.SerialKeyFragmentation
{
    class VPSerialKeyFragmentationPelnoliaBase
    {
        public string EnteredSerialNumber { get; }

        public string MoviconLicenseKeyIdentificationPart => "0001";

        public VPSerialKeyFragmentationPelnoliaBase(string enteredSerialNumber)
        {
            EnteredSerialNumber = enteredSerialNumber;
        }
    }
}
