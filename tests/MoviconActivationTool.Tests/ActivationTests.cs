/*
 * Exercises the activation helpers with xunit facts: e-mail and serial checks, short-serial
 * expansion, the native licence check, both licence managers and the SecureString round trip.
 * Several facts read the machine's state, so they expect no licence folder and no Standard
 * registry entry.
 */
using System.IO;
using System.Text;
using MoviconActivationTool.BusinessLogic;
using MoviconActivationTool.Common;
using MoviconActivationTool.Extensions;
using MoviconActivationTool.Helper;
using MoviconActivationTool.Security;
using MoviconActivationTool.ViewModel.SerialKeyFragmentation;
using Xunit;

namespace MoviconActivationTool.Tests
{
    public class ActivationTests
    {
        /// <summary>
        /// Expected full key; the short-serial fact shows it is the prefix plus the upper-cased,
        /// grouped serial with a 0001 group.
        /// </summary>
        private static readonly string FullKey = Constants.FullLicenseKeyPrefix + "AB-12CD-34EF-56GH-0001-78IJ";

        [Fact]
        public void EmailNeedsADottedDomain()
        {
            Assert.True(VPActivationHelper.IsValidEmail("jane.doe@example.com"));
            Assert.False(VPActivationHelper.IsValidEmail("jane.doe@example"));
        }

        [Fact]
        public void ShortSerialIsExpandedIntoAValidFullKey()
        {
            var fullKey = new VPSerialKeyFragmentationOblevio("ab12cd34ef56gh78ij").GetSerialNumberForActivation();

            Assert.Equal(FullKey, fullKey);
            Assert.True(VPActivationHelper.IsValidSerial(fullKey));
        }

        [Fact]
        public void FullKeyIsKeptAsTypedAndOtherLengthsFail()
        {
            var fullKey = new VPSerialKeyFragmentationPelnolia(FullKey).GetSerialNumberForActivation();

            Assert.Equal(FullKey, fullKey);
            Assert.True(VPActivationHelper.IsValidSerial(fullKey));
            // Dropping four characters changes the length, which the serial check rejects.
            Assert.False(VPActivationHelper.IsValidSerial(FullKey.Substring(4)));
        }

        [Fact]
        public void ActivationKeyIsRefusedByTheLicenceCheck()
        {
            var systemNumber = new StringBuilder(10000);
            // The library fills the buffer with the system number; its status result is not
            // checked here.
            VPActivationWrapper._WS7COMPI_GetSys(".", "SW", systemNumber);

            Assert.False(VPActivationHelper.IsValidActivationKey(FullKey, systemNumber.ToString(), "123456"));
        }

        [Fact]
        public void Speed7StudioLicenceIsNotOkWithoutTheLicenceFolder()
        {
            // Holds only where the licence folder does not exist on the test machine.
            Assert.Throws<DirectoryNotFoundException>(() => VPActivationHelper.GetFullPathActivationFolder());
            Assert.False(new VPLicenseManagerSpeed7Studio().IsLicenseOk);
        }

        [Fact]
        public void RegistryLicenceIsNotOkWithoutItsEntry()
        {
            // Passes when the entry is missing or holds anything but Standard.
            Assert.False(new VPLicenseManagerMovicon().IsLicenseOk);
        }

        [Fact]
        public void LicenceKeySurvivesTheSecureStringRoundTrip()
        {
            const string key = "A-B-C-D-E-Standard-F";

            Assert.Equal(key, key.ConvertToSecureString().ConvertToUnsecuredString());
        }
    }
}
