/*
 * Tests how IPCHelper and IPCHelperSoftphone read install facts from the registry and from
 * ProgramData files, with files taking precedence. It also covers pipe names that depend on the
 * install revision, command-line parsing, passing an exception through a parameter dictionary, and
 * the cannot-connect message. The base class supplies the key names, the ProgramData folders and
 * WriteProgramDataFile.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using Xunit;

namespace IPCInterface.Tests
{
    public class IPCHelperTests : RegistryCleanup
    {
        /// <summary>
        /// Writes under the HKEY_LOCAL_MACHINE sync key, as a string unless another kind is given.
        /// </summary>
        static void SetSync(string name, object value, RegistryValueKind kind = RegistryValueKind.String) =>
            Registry.SetValue(@"HKEY_LOCAL_MACHINE\" + SyncKey, name, value, kind);

        [Fact]
        public void InstallFactsComeFromTheProgramDataFilesFirstThenTheRegistry()
        {
            // With nothing installed, the version is empty, the revision is 0 and the access path
            // defaults to a folder under the sync ProgramData.
            Assert.Equal("", IPCHelper.GetInstalledSyncVersion());
            Assert.Equal(0u, IPCHelper.GetSyncInstallRevision());
            Assert.Equal(Path.Combine(SyncProgramData, @"Outlook\OutlookAccess"), IPCHelper.GetOutlookAccessPath());

            SetSync("Version", "4.1.0.0");
            SetSync("SyncInstallRevision", 316001, RegistryValueKind.DWord);
            SetSync("ChromeExtensionRelease", "PRODUCTION");
            SetSync("OutlookAccessPath", @"C:\Outlook\Access");
            IPCHelper.SetInstalledSyncFeatureSetRevision(404000);
            Assert.Equal("4.1.0.0", IPCHelper.GetInstalledSyncVersion());
            Assert.Equal(316001u, IPCHelper.GetSyncInstallRevision());
            Assert.Equal("PRODUCTION", IPCHelper.GetChromeExtensionRelease());
            Assert.Equal(@"C:\Outlook\Access", IPCHelper.GetOutlookAccessPath());
            Assert.Equal(404000u, IPCHelper.GetLatestPortalUpdateSyncFeatureSetRevision());

            WriteProgramDataFile(SyncProgramData, "Version", "4.2.0.0");
            WriteProgramDataFile(SyncProgramData, "FeatureSetRevision", "404100");
            Assert.Equal("4.2.0.0", IPCHelper.GetInstalledSyncVersion());
            Assert.Equal(404100u, IPCHelper.GetLatestPortalUpdateSyncFeatureSetRevision());
        }

        [Fact]
        public void ThePipeNameFollowsTheInstallRevision()
        {
            // The session id of the current process is part of the pipe names.
            int session = Process.GetCurrentProcess().SessionId;
            // With no install revision, the older pipe names are used.
            Assert.Equal("net.pipe://localhost", IPCHelper.PipeNameUri);
            Assert.Equal("InteractDial/" + session, IPCHelper.PipeNameExtension);

            // Revision 28 switches to the sync names, with the session still in the extension.
            SetSync("SyncInstallRevision", 28, RegistryValueKind.DWord);
            Assert.Equal("net.pipe://localhost/Fensatix/Interact", IPCHelper.PipeNameUri);
            Assert.Equal("InteractSync/" + session, IPCHelper.PipeNameExtension);

            // From revision 29 the session moves into the URI.
            SetSync("SyncInstallRevision", 29, RegistryValueKind.DWord);
            Assert.Equal("net.pipe://localhost/Fensatix/Interact/" + session, IPCHelper.PipeNameUri);
        }

        [Fact]
        public void SoftphoneInstallFactsAndUpgrade()
        {
            string key = @"HKEY_LOCAL_MACHINE\" + SoftphoneKey;
            Registry.SetValue(key, "Version", "5.0.4.1");
            Assert.Equal("5.0.4.1", IPCHelperSoftphone.GetInstalledSoftphoneVersion());
            // The ProgramData file takes precedence over the registry value.
            WriteProgramDataFile(SoftphoneProgramData, "Version", "5.0.6.2");
            Assert.Equal("5.0.6.2", IPCHelperSoftphone.GetInstalledSoftphoneVersion());

            // Without a revision, the default "0.0.0.0000" is reported and an upgrade is needed.
            Assert.Equal("0.0.0.0000", IPCHelperSoftphone.GetSoftphoneInstallRevision());
            Assert.True(IPCHelperSoftphone.SoftphoneNeedsUpgrade);
            // A DWORD value is not read as a revision, so the default stays.
            Registry.SetValue(key, "SoftphoneApiRevision", 50050000, RegistryValueKind.DWord);
            Assert.Equal("0.0.0.0000", IPCHelperSoftphone.GetSoftphoneInstallRevision());

            // 5.0.4.9999 is below 5.0.5.0000, so an upgrade is still needed. At 5.0.5.0000 it is
            // not.
            Registry.SetValue(key, "SoftphoneApiRevision", "5.0.4.9999");
            Assert.True(IPCHelperSoftphone.SoftphoneNeedsUpgrade);
            Registry.SetValue(key, "SoftphoneApiRevision", "5.0.5.0000");
            Assert.Equal("5.0.5.0000", IPCHelperSoftphone.GetSoftphoneInstallRevision());
            Assert.False(IPCHelperSoftphone.SoftphoneNeedsUpgrade);
        }

        [Fact]
        public void OnlyKeyValueArgumentsBecomeParameters()
        {
            // Only arguments starting with "/" and a name with no space are kept, split at the
            // first '=', so "/dialNumber2=a=b" gives "a=b". An empty value is kept.
            var args = new[] { "/dialNumber=+1 555 0100", "/showMainWindow=", "plain", "/two words=x", "-flag=1", "/dialNumber2=a=b" };
            var expected = new Dictionary<string, string> { { "dialNumber", "+1 555 0100" }, { "showMainWindow", "" }, { "dialNumber2", "a=b" } };
            Assert.Equal(expected, IPCHelper.ArgsToDictionary(args));
            // Both helpers parse arguments the same way.
            Assert.Equal(expected, IPCHelperSoftphone.ArgsToDictionary(args));
        }

        [Fact]
        public void AnExceptionPassesThroughTheParametersAsItsText()
        {
            var exception = new InvalidOperationException("the line is busy");
            var parameters = IPCHelper.AddException(new Dictionary<string, string> { { "dialNumber", "201" } }, exception);
            // GetException returns the exception's ToString text.
            Assert.Equal(exception.ToString(), IPCHelper.GetException(parameters));
            Assert.Equal(exception.ToString(), IPCHelperSoftphone.GetException(IPCHelperSoftphone.AddException(new Dictionary<string, string>(), exception)));

            // A null exception yields null, and so does an entry whose exceptionType is
            // System.String.
            Assert.Null(IPCHelper.GetException(IPCHelper.AddException(new Dictionary<string, string>(), null)));
            Assert.Null(IPCHelper.GetException(new Dictionary<string, string> { { "exception", "<x/>" }, { "exceptionType", "System.String" } }));
        }

        [Fact]
        public void TheCantConnectMessageIsTheResourceText()
        {
            Assert.StartsWith("Cannot connect to Fensatix Interact.", IPCHelper.CantConnectMessage);
            Assert.Contains("3) Contact your Administrator  to deploy Fensatix Interact for Windows.", IPCHelperSoftphone.CantConnectMessage);
        }
    }
}
