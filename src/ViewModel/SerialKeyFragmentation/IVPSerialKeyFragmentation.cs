namespace MoviconActivationTool.ViewModel.SerialKeyFragmentation
{
    /// <summary>
    /// Each implementation builds the serial number string that is passed to activation.
    /// </summary>
    internal interface IVPSerialKeyFragmentation
    {
        /// <summary>
        /// Return serial number for activation
        /// </summary>
        /// <returns></returns>
        string GetSerialNumberForActivation();
    }
}
