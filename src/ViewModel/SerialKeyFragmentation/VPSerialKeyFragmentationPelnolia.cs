/*
 * Passes a serial that already carries the full-key prefix through unchanged, with no case change
 * or reformatting.
 */
namespace MoviconActivationTool.ViewModel.SerialKeyFragmentation
{
    class VPSerialKeyFragmentationPelnolia : VPSerialKeyFragmentationPelnoliaBase, IVPSerialKeyFragmentation
    {
        public VPSerialKeyFragmentationPelnolia(string enteredSerialNumber) : base(enteredSerialNumber)
        {
        }

        public string GetSerialNumberForActivation()
        {
            return EnteredSerialNumber;
        }
    }
}
