/*
 * Gives each test a clean state by deleting the test registry keys under both hives and their
 * ProgramData folders, both when a test object is built and when it is disposed. Because every
 * test touches the same keys and folders, the assembly attribute below runs the tests one at a
 * time.
 */
using System;
using System.IO;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IPCInterface.Tests
{
    /// <summary>
    /// Removes the registry keys and ProgramData folders that the tests write, before and after each test.
    /// </summary>
    public abstract class RegistryCleanup : IDisposable
    {
        protected const string SyncKey = @"SOFTWARE\Wow6432Node\Fensatix\Interact Sync";
        protected const string SoftphoneKey = @"SOFTWARE\Wow6432Node\Fensatix\Interact Softphone";
        protected const string UserSyncKey = @"Software\Fensatix\Interact Sync";
        protected static readonly string SyncProgramData = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Fensatix\Interact Sync");
        protected static readonly string SoftphoneProgramData = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Fensatix\Interact Softphone");

        /// <summary>
        /// Cleaning in the constructor as well removes whatever an earlier run left behind if it
        /// stopped before Dispose.
        /// </summary>
        protected RegistryCleanup()
        {
            Dispose();
        }

        protected static void WriteProgramDataFile(string folder, string name, string value)
        {
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, name), value + Environment.NewLine);
        }

        /// <summary>
        /// Deletes a key only when it exists and has no subkeys and no values, and closes the key
        /// before deleting it.
        /// </summary>
        static void DeleteIfEmpty(RegistryKey root, string name)
        {
            using (var key = root.OpenSubKey(name))
                if (key == null || key.SubKeyCount > 0 || key.ValueCount > 0)
                    return;
            root.DeleteSubKey(name);
        }

        public void Dispose()
        {
            Registry.LocalMachine.DeleteSubKeyTree(SyncKey, false);
            Registry.LocalMachine.DeleteSubKeyTree(SoftphoneKey, false);
            Registry.CurrentUser.DeleteSubKeyTree(UserSyncKey, false);
            // The shared parent keys are removed only after their test subkeys, and only when
            // nothing else is left in them.
            DeleteIfEmpty(Registry.LocalMachine, @"SOFTWARE\Wow6432Node\Fensatix");
            DeleteIfEmpty(Registry.CurrentUser, @"Software\Fensatix");
            foreach (var folder in new[] { SyncProgramData, SoftphoneProgramData })
                if (Directory.Exists(folder))
                    Directory.Delete(folder, true);
        }
    }
}
