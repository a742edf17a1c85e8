namespace MoviconActivationTool.Enums
{
    /// <summary>
    /// Movicon License Types - SLIM
    /// </summary>
    public enum EVPMoviconLicenseTypes
    {
        /// <summary>
        /// Standard is 0, the default value of this enum.
        /// </summary>
        Standard = 0,
        Demo = 1,
    }
}
