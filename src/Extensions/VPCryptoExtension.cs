/*
 * Extension helpers that push bytes through a cryptographic transform into a memory stream and
 * move text between plain strings and SecureString. Converting back copies the secret into
 * unmanaged memory, reads it as a string, then zeroes that memory.
 */
using System;
using System.Linq;
using System.Security;
using System.Security.Cryptography;
using System.Runtime.InteropServices;
using System.IO;

namespace MoviconActivationTool.Extensions
{
    public static class VPCryptoExtension
    {
        #region TransformStream

        /// <summary>
        /// Writes every byte through a write-mode CryptoStream; a null transform returns an empty
        /// stream.
        /// </summary>
        internal static MemoryStream TransformStream(this ICryptoTransform transform, Byte[] bytes)
        {
            var resultMs = new MemoryStream();

            if (transform != null)
            {
                var cs = new CryptoStream(resultMs, transform, CryptoStreamMode.Write);
                cs.Write(bytes, 0, bytes.Length);
                // Writes the final padded block; without it the tail of the output is lost.
                cs.FlushFinalBlock();
                cs.Close();
            }

            return resultMs;
        }
        #endregion

        #region ConvertToSecureString

        public static SecureString ConvertToSecureString(this string unsecuredString)
        {
            var secureString = new SecureString();
            // Null, empty or whitespace-only input yields an empty SecureString.
            if (!string.IsNullOrWhiteSpace(unsecuredString))
            {
                unsecuredString.ToList().ForEach(secureString.AppendChar);
            }

            return secureString;

        }

        #endregion

        #region ConvertToUnsecuredString

        public static string ConvertToUnsecuredString(this SecureString securePassword)
        {
            if (securePassword == null)
            {
                throw new ArgumentNullException(nameof(securePassword));
            }

            var unmanagedString = IntPtr.Zero;
            try
            {
                unmanagedString = Marshal.SecureStringToGlobalAllocUnicode(securePassword);
                return Marshal.PtrToStringUni(unmanagedString);
            }
            finally
            {
                // Zeroes and frees the unmanaged copy even when reading it back throws.
                Marshal.ZeroFreeGlobalAllocUnicode(unmanagedString);
            }
        }
        #endregion
    }
}
