namespace MoviconActivationTool.Enums
{
    /// <summary>
    /// Hash Type
    /// </summary>
    public enum EVPHash
    {
        /// <summary>
        /// No explicit values, so reordering members shifts their numbers.
        /// </summary>
        MD5,
        SHA1,
        SHA256,
        SHA384,
        SHA512
    }
}
