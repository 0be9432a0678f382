// The IPCInterface example: install facts, arguments, exceptions and a watched presence setting.
// It writes install values of its own to the registry and ProgramData, and at the end puts back what was there before.
//   mono 002_IPCInterface/example/bin/Debug/net48/IPCInterfaceExample.exe /dialNumber=201 /showMainWindow=
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using IPCInterface;
using Microsoft.Win32;

static class Program
{
    /// <summary>
    /// The per-user key holding the default presence setting. The example writes it directly later
    /// to trigger the monitor.
    /// </summary>
    const string UserSyncKeyName = @"HKEY_CURRENT_USER\Software\Fensatix\Interact Sync";

    // How to put back each registry value and file that the example changes, and each key and folder that it makes.
    static readonly List<Action> restore = new List<Action>();

    /// <summary>
    /// Records how to undo a change before it is made. If the key does not exist yet, the undo
    /// deletes the whole subtree that the write will create.
    /// </summary>
    static void RememberValue(string keyName, string name)
    {
        // Any name not starting with HKEY_LOCAL_MACHINE\ is treated as the current user's.
        RegistryKey root = keyName.StartsWith(@"HKEY_LOCAL_MACHINE\") ? Registry.LocalMachine : Registry.CurrentUser;
        // Drops the root part, so "HKEY_CURRENT_USER\Software\X" becomes "Software\X".
        string subKeyName = keyName.Substring(keyName.IndexOf('\\') + 1);
        using (var key = root.OpenSubKey(subKeyName))
        {
            if (key == null)
            {
                restore.Add(() => root.DeleteSubKeyTree(subKeyName, false));
                return;
            }
            object old = key.GetValue(name);
            // A null old value means the value was absent. Its undo deletes the value, so the
            // Unknown kind is never written.
            RegistryValueKind kind = old == null ? RegistryValueKind.Unknown : key.GetValueKind(name);
            restore.Add(() =>
            {
                // The key is opened writable only when the undo runs.
                using (var changed = root.OpenSubKey(subKeyName, true))
                    if (old == null) changed.DeleteValue(name, false);
                    else changed.SetValue(name, old, kind);
            });
        }
    }

    static void SetValue(string keyName, string name, object value, RegistryValueKind kind)
    {
        // The old value is remembered before the write so that the undo can put it back.
        RememberValue(keyName, name);
        Registry.SetValue(keyName, name, value, kind);
    }

    static void WriteFile(string path, string text)
    {
        string folder = Path.GetDirectoryName(path);
        // If the folder is missing, the undo deletes the whole folder. Otherwise it rewrites the
        // old text or deletes the new file.
        if (!Directory.Exists(folder))
            restore.Add(() => Directory.Delete(folder, true));
        else if (File.Exists(path))
        {
            string old = File.ReadAllText(path);
            restore.Add(() => File.WriteAllText(path, old));
        }
        else
            restore.Add(() => File.Delete(path));
        Directory.CreateDirectory(folder);
        File.WriteAllText(path, text);
    }

    static void Main(string[] args)
    {
        string syncFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Fensatix\Interact Sync");
        // Writes the required revisions so that IPCHelper sees the install as current.
        SetValue(IPCHelper.HklmInteractSyncKeyName, "SyncInstallRevision", IPCHelper.RequiredSyncInstallRevision, RegistryValueKind.DWord);
        SetValue(IPCHelper.HklmInteractSyncKeyName, "ChromeExtensionRelease", IPCHelper.RequiredChromeExtensionRelease, RegistryValueKind.String);
        SetValue(IPCHelperSoftphone.HklmInteractSoftphoneKeyName, "Version", "5.0.6.0", RegistryValueKind.String);
        SetValue(IPCHelperSoftphone.HklmInteractSoftphoneKeyName, "SoftphoneApiRevision", "5.0.4.0000", RegistryValueKind.String);
        WriteFile(Path.Combine(syncFolder, "Version"), "4.2.0.316000");
        // SetInstalledSyncFeatureSetRevision writes FeatureSetRevision itself, so the value is
        // only remembered here.
        RememberValue(IPCHelper.HklmInteractSyncKeyName, "FeatureSetRevision");
        IPCHelper.SetInstalledSyncFeatureSetRevision(IPCHelper.RequiredSyncFeatureSetRevision);
        // Remembered now because the monitor test writes this value further down.
        RememberValue(UserSyncKeyName, "DefaultPresenceSetting");
        try
        {
            Console.WriteLine("Interact Sync " + IPCHelper.GetInstalledSyncVersion() + ", install revision " + IPCHelper.GetSyncInstallRevision()
                + ", feature set " + IPCHelper.GetLatestPortalUpdateSyncFeatureSetRevision() + ", Chrome extension " + IPCHelper.GetChromeExtensionRelease());
            Console.WriteLine("Outlook access path: " + IPCHelper.GetOutlookAccessPath());
            Console.WriteLine("Pipe: " + IPCHelper.PipeNameUri + "/" + IPCHelper.PipeNameExtension);
            Console.WriteLine("Interact Softphone " + IPCHelperSoftphone.GetInstalledSoftphoneVersion() + ", API revision "
                + IPCHelperSoftphone.GetSoftphoneInstallRevision() + ", needs upgrade: " + IPCHelperSoftphone.SoftphoneNeedsUpgrade);

            // Only "/name=value" arguments become entries, so "/dialNumber=201" gives dialNumber =
            // "201".
            foreach (var parameter in IPCHelper.ArgsToDictionary(args))
                Console.WriteLine("Argument " + parameter.Key + " = '" + parameter.Value + "'");
            // The exception travels in the dictionary and comes back as its text.
            var parameters = IPCHelper.AddException(new Dictionary<string, string>(), new TimeoutException("the app did not answer"));
            Console.WriteLine("Exception passed through a dictionary: " + IPCHelper.GetException(parameters));

            var settings = new OutlookPresenceSettings();
            settings.StartMonitoring();
            Console.WriteLine("Default presence setting: " + settings.DefaultPresenceSetting.GetValue());
            var changed = new ManualResetEventSlim();
            // The handler can run on the monitor's timer thread. It sets the event only for
            // OnVacation, so other changes do not end the wait.
            settings.DefaultPresenceSetting.ValueChanged += (sender, e) =>
            {
                if (settings.DefaultPresenceSetting.GetValue() == OutlookPresenceSetting.OnVacation) changed.Set();
            };
            // Written around the monitor, which can see it only by reading the key again.
            Registry.SetValue(UserSyncKeyName, "DefaultPresenceSetting", "OnVacation");
            // Waits up to 5 seconds for the poll to report the change.
            Console.WriteLine(changed.Wait(5000)
                ? "Changed behind the monitor to: " + settings.DefaultPresenceSetting.GetValue()
                : "No change seen");
            settings.StopMonitoring();

            Console.WriteLine(IPCHelper.CantConnectMessage);
        }
        finally
        {
            // Undoes in reverse order, and runs even when the example throws. When a key was
            // created by an earlier step, the undo of its values runs before the key tree is
            // deleted.
            for (int i = restore.Count - 1; i >= 0; i--)
                restore[i]();
        }
    }
}
