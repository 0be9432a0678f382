/*
 * Tests OutlookPresenceSettings on the real current-user registry: the mapping between ids and
 * settings, the defaults written when monitoring starts on a missing key, how many ValueChanged
 * events come for writes made through SetValue and straight to the registry, and the passing of
 * raised events through ThreadErrorWrapper. Changes<T> counts one entry's events, and Settle waits
 * for them to stop before reading the count.
 */
using System;
using System.Linq;
using System.Threading;
using Microsoft.Win32;
using Xunit;

namespace IPCInterface.Tests
{
    public class OutlookPresenceSettingsTests : RegistryCleanup
    {
        /// <summary>
        /// Registry.GetValue and SetValue need a full path that starts with the hive name, which
        /// the relative UserSyncKey lacks.
        /// </summary>
        const string Key = @"HKEY_CURRENT_USER\" + UserSyncKey;

        /// <summary>
        /// Counts the ValueChanged events of one setting.
        /// </summary>
        class Changes<T>
        {
            int count;
            public Changes(SynchronizedRegistryEntry<T> entry) => entry.ValueChanged += (sender, e) => Interlocked.Increment(ref count);

            /// <summary>
            /// Waits until no event has come for a while, then gives how many came.
            /// </summary>
            public int Settle()
            {
                // Sleeps 600 ms at a time until one whole sleep passes with no new event, so a
                // call always takes at least 600 ms; with events at 100 ms and 700 ms it reads 0,
                // then 1, then 2 twice, and returns 2.
                int seen;
                do
                {
                    seen = count;
                    Thread.Sleep(600);
                } while (seen != count);
                // Taking and zeroing the count in one step makes each call report only the events
                // since the previous call.
                return Interlocked.Exchange(ref count, 0);
            }
        }

        [Fact]
        public void IdsMapToSettingsAndBack()
        {
            var ids = OutlookPresenceSettings.GetListOfIds();
            Assert.Equal(10, ids.Distinct().Count());
            Assert.Equal(ids, ids.Select(OutlookPresenceSettings.IdToSetting).Select(OutlookPresenceSettings.SettingToId));
            Assert.Equal(OutlookPresenceSetting.ShowAsBased, OutlookPresenceSettings.IdToSetting("ShowAs"));
            Assert.Equal(OutlookPresenceSetting.Default, OutlookPresenceSettings.IdToSetting(""));
            Assert.Equal("AtAMeeting", OutlookPresenceSettings.SettingToId(OutlookPresenceSetting.AtAMeeting));
        }

        [Fact]
        public void MonitoringWritesTheDefaultsOfAMissingKey()
        {
            var settings = new OutlookPresenceSettings();
            settings.StartMonitoring();
            // The base constructor removed the key, so these values come from the write
            // StartMonitoring makes for a missing key, with the setting stored as its id string.
            Assert.Equal("ShowAs", Registry.GetValue(Key, "DefaultPresenceSetting", null));
            Assert.Equal(OutlookPresenceSetting.ShowAsBased, settings.DefaultPresenceSetting.GetValue());
            Assert.True(settings.AppointmentSyncEnabled.GetValue());
            Assert.True(settings.ShouldIgnoreFree.GetValue());
            Assert.True(settings.ShouldIgnoreTentative.GetValue());
            settings.StopMonitoring();
        }

        [Fact]
        public void ValueChangedComesOnceForEachRealChangeWhileMonitoring()
        {
            var settings = new OutlookPresenceSettings();
            settings.StartMonitoring();
            try
            {
                ValueChangedComesOnceForEachRealChange(settings);
            }
            finally
            {
                settings.StopMonitoring();
            }
        }

        static void ValueChangedComesOnceForEachRealChange(OutlookPresenceSettings settings)
        {
            var presence = new Changes<OutlookPresenceSetting>(settings.DefaultPresenceSetting);
            var ignoreFree = new Changes<bool>(settings.ShouldIgnoreFree);
            // lets the event of StartMonitoring's default write pass
            presence.Settle();
            ignoreFree.Settle();

            settings.DefaultPresenceSetting.SetValue(OutlookPresenceSetting.Busy);
            Assert.Equal((1, 0), (presence.Settle(), ignoreFree.Settle()));
            Assert.Equal("Busy", Registry.GetValue(Key, "DefaultPresenceSetting", null));
            // Setting the value the entry already holds raises nothing.
            settings.DefaultPresenceSetting.SetValue(OutlookPresenceSetting.Busy);
            Assert.Equal(0, presence.Settle());

            // A write made directly to the registry, not through the entry, is still reported once
            // while monitoring and is what GetValue then returns.
            Registry.SetValue(Key, "DefaultPresenceSetting", "AtHome");
            Assert.Equal((1, 0), (presence.Settle(), ignoreFree.Settle()));
            Assert.Equal(OutlookPresenceSetting.AtHome, settings.DefaultPresenceSetting.GetValue());

            settings.ShouldIgnoreFree.SetValue(false);
            Assert.Equal(1, ignoreFree.Settle());
            // A fresh instance reads false, so SetValue stored the change in the registry and not
            // only in this object.
            Assert.False(new OutlookPresenceSettings().ShouldIgnoreFree.GetValue());
            Assert.Equal(0, presence.Settle());

            // Once monitoring stops, outside writes to either value raise no event.
            settings.StopMonitoring();
            Registry.SetValue(Key, "DefaultPresenceSetting", "Away");
            Registry.SetValue(Key, "ShouldIgnoreFree", 1, RegistryValueKind.DWord);
            Assert.Equal((0, 0), (presence.Settle(), ignoreFree.Settle()));
        }

        [Fact]
        public void TheThreadErrorWrapperRunsTheRaisedEvents()
        {
            int wrapped = 0;
            // ThreadErrorWrapper is static and shared by every instance, so it is reset in
            // finally; without StartMonitoring, the one event of SetValue is expected to pass
            // through the wrapper exactly once.
            OutlookPresenceSettings.ThreadErrorWrapper = action => { Interlocked.Increment(ref wrapped); action(); };
            try
            {
                var settings = new OutlookPresenceSettings();
                var changes = new Changes<bool>(settings.AppointmentSyncEnabled);
                settings.AppointmentSyncEnabled.SetValue(false);
                Assert.Equal(1, changes.Settle());
                Assert.Equal(1, wrapped);
            }
            finally
            {
                OutlookPresenceSettings.ThreadErrorWrapper = null;
            }
        }
    }
}
