namespace MoviconActivationTool.Enums
{
    /// <summary>
    /// Encryption Type
    /// Explicit byte values; changing them changes any stored or passed numbers.
    /// </summary>
    public enum EVPEncryptionType : byte
    {
        DES = 0,
        RC2 = 1,
        Rijndael = 2,
        TripleDES = 3,
    }
}
