namespace MoviconActivationTool.Enums
{
    /// <summary>
    /// Values are not in order: Trial is 9999 and Education is 0, so code should compare by
    /// name, not by ordinal.
    /// </summary>
    public enum EVPLicenseType
    {
        Invalid = -1,

        /// <summary>
        /// Trial
        /// </summary>
        Trial = 9999,

        /// <summary>
        /// Educational
        /// </summary>
        Education = 0,

        /// <summary>
        /// Standard
        /// </summary>
        Standard = 1,

        /// <summary>
        /// Professional
        /// </summary>
        Professional = 2,

        /// <summary>
        /// Lite
        /// </summary>
        Lite = 3
    }
}
