/*
 * Maps string ids to OutlookPresenceSetting values and holds four registry-backed synchronized
 * settings that are started and stopped together. The default presence setting is stored as its
 * string id: the nested entry wraps a string entry, converting with SettingToId on write and
 * IdToSetting on read, and re-raises the inner entry's change event as its own. A started flag
 * makes repeated StartMonitoring or StopMonitoring calls do nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace IPCInterface
{
    public class OutlookPresenceSettings
    {
        /// <summary>
        /// Write-only; the delegate is handed on to ErrorWrapper.ThreadErrorWrapper.
        /// </summary>
        public static Action<Action> ThreadErrorWrapper { set { ErrorWrapper.ThreadErrorWrapper = value; } }

        public const string PropertyName = "FensatixPresence";

        /// <summary>
        /// GetListOfIds returns ids in this order, with Unmodified first and Default last, unlike
        /// the mapping below.
        /// </summary>
        private static readonly List<string> IDList = new List<string>
            {
                UnmodifiedId, 
                ShowAsId, 
                InOfficeId, 
                OnVacationId, 
                AtHomeId, 
                OnBusinessTripId, 
                AtAMeetingId, 
                AwayId, 
                BusyId,
                DefaultId,
            };

        // A string value of these enum values will be cached in the registry, it is therefore
        // very important that the values are not renamed/altered in any way.  Any change will
        // require user to re-select their preferred presence settings.
        private static readonly Dictionary<string, OutlookPresenceSetting> IDToSettingMapping = 
            new Dictionary<string, OutlookPresenceSetting>
            {
                {DefaultId, OutlookPresenceSetting.Default},
                {UnmodifiedId, OutlookPresenceSetting.Unmodified},
                {ShowAsId, OutlookPresenceSetting.ShowAsBased},
                {InOfficeId, OutlookPresenceSetting.InOffice},
                {OnVacationId, OutlookPresenceSetting.OnVacation},
                {AtHomeId, OutlookPresenceSetting.AtHome},
                {OnBusinessTripId, OutlookPresenceSetting.OnBusinessTrip},
                {AtAMeetingId, OutlookPresenceSetting.AtAMeeting},
                {AwayId, OutlookPresenceSetting.Away},
                {BusyId, OutlookPresenceSetting.Busy}
            };

        /// <summary>
        /// Only this id is public; IdToSetting falls back to the setting stored under it for any
        /// unknown id.
        /// </summary>
        public const string DefaultId = "Default";
        private const string UnmodifiedId = "Unmodified";
        private const string ShowAsId = "ShowAs";
        private const string InOfficeId = "InOffice";
        private const string OnVacationId = "OnVacation";
        private const string AtHomeId = "AtHome";
        private const string OnBusinessTripId = "OnBusinessTrip";
        private const string AtAMeetingId = "AtAMeeting";
        private const string AwayId = "Away";
        private const string BusyId = "Busy";

        private bool _started;
        /// <summary>
        /// Holds a string id in the registry, so the ShowAsBased default is stored as "ShowAs".
        /// </summary>
        private readonly PresenceSettingSynchronizedRegistryEntry _defaultPresenceSetting =
            new PresenceSettingSynchronizedRegistryEntry("DefaultPresenceSetting", OutlookPresenceSetting.ShowAsBased);
        private readonly _SynchronizedRegistryEntry<bool> _appointmentSyncEnabled = _SynchronizedRegistryEntry<bool>.Create("AppointmentSyncEnabled", true);
        private readonly _SynchronizedRegistryEntry<bool> _shouldIgnoreFree = _SynchronizedRegistryEntry<bool>.Create("ShouldIgnoreFree", true);
        private readonly _SynchronizedRegistryEntry<bool> _shouldIgnoreTentative = _SynchronizedRegistryEntry<bool>.Create("ShouldIgnoreTentative", true);

        public SynchronizedRegistryEntry<OutlookPresenceSetting> DefaultPresenceSetting { get { return _defaultPresenceSetting; } }
        public SynchronizedRegistryEntry<bool> AppointmentSyncEnabled { get { return _appointmentSyncEnabled; } }
        public SynchronizedRegistryEntry<bool> ShouldIgnoreFree { get { return _shouldIgnoreFree; } }
        public SynchronizedRegistryEntry<bool> ShouldIgnoreTentative { get { return _shouldIgnoreTentative; } }

        public static List<string> GetListOfIds()
        {
            // Returns a copy, so callers can change their list without touching the shared static
            // one.
            return new List<string>(IDList);
        }

        public static OutlookPresenceSetting IdToSetting(string id)
        {
            // The lookup uses the dictionary's default, case-sensitive string comparer: "Busy"
            // gives Busy, while "busy", null or "" give Default.
            return !string.IsNullOrEmpty(id) && IDToSettingMapping.TryGetValue(id, out var setting) ? setting : IDToSettingMapping[DefaultId];
        }

        public static string SettingToId(OutlookPresenceSetting setting)
        {
            // Reverse lookup by linear scan; each mapped setting appears once, so the key is
            // unique, and an unmapped setting yields a default pair whose Key is null.
            return IDToSettingMapping.FirstOrDefault(s => s.Value == setting).Key;
        }

        public void StartMonitoring()
        {
            // Skips a second start, so entries are never started twice.
            if (_started) return;

            _defaultPresenceSetting.Start();
            _appointmentSyncEnabled.Start();
            _shouldIgnoreFree.Start();
            _shouldIgnoreTentative.Start();
            _started = true;
        }

        public void StopMonitoring()
        {
            // Stopping when not started does nothing, and the flag is cleared so monitoring can be
            // started again.
            if (!_started) return;

            _defaultPresenceSetting.Stop();
            _appointmentSyncEnabled.Stop();
            _shouldIgnoreFree.Stop();
            _shouldIgnoreTentative.Stop();
            _started = false;
        }

        /// <summary>
        /// Exposes a string registry entry as a typed OutlookPresenceSetting entry.
        /// </summary>
        private class PresenceSettingSynchronizedRegistryEntry : SynchronizedRegistryEntry<OutlookPresenceSetting>
        {
            private readonly _SynchronizedRegistryEntry<string> _entry;

            public event EventHandler ValueChanged;

            public PresenceSettingSynchronizedRegistryEntry(string regKey, OutlookPresenceSetting defaultValue)
            {
                _entry = _SynchronizedRegistryEntry<string>.Create(regKey, SettingToId(defaultValue));
                // Inner changes reach subscribers only through this forwarding handler.
                _entry.ValueChanged += OnValueChanged;
            }

            private void OnValueChanged(object sender, EventArgs e)
            {
                // Copying the delegate to a local first means a handler removed between the null
                // check and the call cannot cause a null reference.
                var valueChanged = ValueChanged;
                if (valueChanged != null)
                    valueChanged(this, EventArgs.Empty);
            }

            public void SetValue(OutlookPresenceSetting value)
            {
                _entry.SetValue(SettingToId(value));
            }

            public OutlookPresenceSetting GetValue()
            {
                // A stored string that is not a known id reads back as Default, not as an error.
                return IdToSetting(_entry.GetValue());
            }

            public void Start()
            {
                _entry.Start();
            }

            public void Stop()
            {
                _entry.Stop();
            }
        }
    }
}
