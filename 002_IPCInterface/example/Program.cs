// The IPCInterface example: install facts, arguments, exceptions and a watched presence setting.
// It writes install values of its own to the registry and ProgramData, and removes them at the end.
//   mono 002_IPCInterface/example/bin/Debug/net48/IPCInterfaceExample.exe /dialNumber=201 /showMainWindow=
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using IPCInterface;
using Microsoft.Win32;

static class Program
{
    static void Main(string[] args)
    {
        string syncFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Fensatix\Interact Sync");
        Registry.SetValue(IPCHelper.HklmInteractSyncKeyName, "SyncInstallRevision", 316000, RegistryValueKind.DWord);
        Registry.SetValue(IPCHelper.HklmInteractSyncKeyName, "ChromeExtensionRelease", "PRODUCTION");
        Registry.SetValue(IPCHelperSoftphone.HklmInteractSoftphoneKeyName, "Version", "5.0.6.0");
        Registry.SetValue(IPCHelperSoftphone.HklmInteractSoftphoneKeyName, "SoftphoneApiRevision", "5.0.4.0000");
        Directory.CreateDirectory(syncFolder);
        File.WriteAllText(Path.Combine(syncFolder, "Version"), "4.2.0.316000");
        IPCHelper.SetInstalledSyncFeatureSetRevision(404000);
        try
        {
            Console.WriteLine("Interact Sync " + IPCHelper.GetInstalledSyncVersion() + ", install revision " + IPCHelper.GetSyncInstallRevision()
                + ", feature set " + IPCHelper.GetLatestPortalUpdateSyncFeatureSetRevision() + ", Chrome extension " + IPCHelper.GetChromeExtensionRelease());
            Console.WriteLine("Outlook access path: " + IPCHelper.GetOutlookAccessPath());
            Console.WriteLine("Pipe: " + IPCHelper.PipeNameUri + "/" + IPCHelper.PipeNameExtension);
            Console.WriteLine("Interact Softphone " + IPCHelperSoftphone.GetInstalledSoftphoneVersion() + ", API revision "
                + IPCHelperSoftphone.GetSoftphoneInstallRevision() + ", needs upgrade: " + IPCHelperSoftphone.SoftphoneNeedsUpgrade);

            foreach (var parameter in IPCHelper.ArgsToDictionary(args))
                Console.WriteLine("Argument " + parameter.Key + " = '" + parameter.Value + "'");
            var parameters = IPCHelper.AddException(new Dictionary<string, string>(), new TimeoutException("the app did not answer"));
            Console.WriteLine("Exception passed through a dictionary: " + IPCHelper.GetException(parameters));

            var settings = new OutlookPresenceSettings();
            settings.StartMonitoring();
            Console.WriteLine("Default presence setting: " + settings.DefaultPresenceSetting.GetValue());
            var changed = new ManualResetEventSlim();
            settings.DefaultPresenceSetting.ValueChanged += (sender, e) =>
            {
                if (settings.DefaultPresenceSetting.GetValue() == OutlookPresenceSetting.OnVacation) changed.Set();
            };
            Registry.SetValue(@"HKEY_CURRENT_USER\Software\Fensatix\Interact Sync", "DefaultPresenceSetting", "OnVacation");
            Console.WriteLine(changed.Wait(5000)
                ? "Changed behind the monitor to: " + settings.DefaultPresenceSetting.GetValue()
                : "No change seen");
            settings.StopMonitoring();

            Console.WriteLine(IPCHelper.CantConnectMessage);
        }
        finally
        {
            Registry.LocalMachine.DeleteSubKeyTree(IPCHelper.HklmInteractSyncKeyName.Substring(@"HKEY_LOCAL_MACHINE\".Length), false);
            Registry.LocalMachine.DeleteSubKeyTree(IPCHelperSoftphone.HklmInteractSoftphoneKeyName.Substring(@"HKEY_LOCAL_MACHINE\".Length), false);
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\Fensatix\Interact Sync", false);
            Directory.Delete(syncFolder, true);
        }
    }
}
