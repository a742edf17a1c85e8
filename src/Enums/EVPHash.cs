namespace MoviconActivationTool.Enums
{
    /// <summary>
    /// Hash Type
    /// No explicit values, so reordering members shifts their numbers.
    /// </summary>
    public enum EVPHash
    {
        MD5,
        SHA1,
        SHA256,
        SHA384,
        SHA512
    }
}
