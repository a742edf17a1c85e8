namespace MoviconActivationTool.Enums
{
    /// <summary>
    /// Encryption Type
    /// </summary>
    public enum EVPEncryptionType : byte
    {
        /// <summary>
        /// Explicit byte values; changing them changes any stored or passed numbers.
        /// </summary>
        DES = 0,
        RC2 = 1,
        Rijndael = 2,
        TripleDES = 3,
    }
}
