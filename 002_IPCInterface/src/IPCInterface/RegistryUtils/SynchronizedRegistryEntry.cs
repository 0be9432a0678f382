/*
 * Keeps one per-user registry value, either bool or string, under a fixed current-user key, caches
 * it, and raises ValueChanged on a thread-pool thread when the value changes. Changes count
 * whether they come through SetValue or from outside, as reported by a registry monitor. Start
 * must run before outside changes are tracked: it writes the default if the key is missing, primes
 * the cache and subscribes to the monitor. SetValue and the monitor callback share the _sync lock,
 * and the Create overloads pick the bool or string subclass.
 */
using System;
using System.Threading;
using Microsoft.Win32;

namespace IPCInterface
{
    /// <summary>
    /// The constructor is private, so only the nested subclasses can derive and Create is the way
    /// to get an instance.
    /// </summary>
    internal abstract class _SynchronizedRegistryEntry<T>
        : SynchronizedRegistryEntry<T>
    {
        private const string RegInteractSyncKey = @"HKEY_CURRENT_USER\Software\Fensatix\Interact Sync";

        private T _cached;
        /// <summary>
        /// _cached is meaningful only while this is true; clearing it forces the next GetValue to
        /// reread the registry.
        /// </summary>
        private bool _isCached;
        private RegistryUtils.RegistryMonitor _monitor;
        private bool _started;
        private readonly string _regKey;
        private readonly T _defaultValue;
        private readonly object _sync = new object();

        public static _SynchronizedRegistryEntry<bool> Create(string regKey, bool defaultValue)
        {
            return new BoolSynchronizedRegistryEntry(regKey, defaultValue);
        }

        public static _SynchronizedRegistryEntry<string> Create(string regKey, string defaultValue)
        {
            return new StringSynchronizedRegistryEntry(regKey, defaultValue);
        }

        private _SynchronizedRegistryEntry(string regKey, T defaultValue)
        {
            _regKey = regKey;
            _defaultValue = defaultValue;
        }

        /// <summary>
        /// Repeat calls are ignored via _started. The monitor watches the whole key, not just this
        /// value. The cache is primed before subscribing so the first change notification compares
        /// against a real old value.
        /// </summary>
        public void Start()
        {
            if (_started) return;

            _monitor = new RegistryUtils.RegistryMonitor(RegInteractSyncKey);
            if (!_monitor.DoesRegistryKeyExist())
                SetValue(_defaultValue);
            GetValue();
            _monitor.RegChanged += OnRegChanged;
            _monitor.Start();
            _started = true;
        }

        /// <summary>
        /// Clears _started so a later Start builds a fresh monitor.
        /// </summary>
        public void Stop()
        {
            _monitor.RegChanged -= OnRegChanged;
            _monitor.Stop();
            _started = false;
        }

        /// <summary>
        /// Any change in the key triggers a reread, but an event is raised only if this value
        /// differs, e.g. a change to another value in the same key leaves it equal and raises
        /// nothing.
        /// </summary>
        private void OnRegChanged(object sender, EventArgs eventArgs)
        {
            lock (_sync)
            {
                _isCached = false;
                var oldValue = _cached;
                var newVal = GetValue();
                _isCached = true;
                if (Equals(newVal, oldValue)) return;
                RaiseRegChangedEvent();
            }
        }

        private void RaiseRegChangedEvent()
        {
            // Handlers run on a pool thread through ErrorWrapper, outside the lock held by the
            // caller. The sender passed to them is null.
            ThreadPool.QueueUserWorkItem(state => ErrorWrapper.WrapAction(RaiseValueChanged));
        }

        private void RaiseValueChanged()
        {
            // Copying to a local keeps an unsubscribe between the check and the call from leaving
            // a null delegate.
            var valueChanged = ValueChanged;
            if (valueChanged != null)
                valueChanged(null, EventArgs.Empty);
        }


        public abstract void SetValue(T value);
        public abstract T GetValue();

        public event EventHandler ValueChanged;

        private class BoolSynchronizedRegistryEntry : _SynchronizedRegistryEntry<bool>
        {
            public BoolSynchronizedRegistryEntry(string regKey, bool defaultValue) 
                : base(regKey, defaultValue)
            {
            }

            public override void SetValue(bool value)
            {
                lock (_sync)
                try
                {
                    // Writes are skipped when the cached value already matches. Otherwise the
                    // value is stored as DWORD 0 or 1, and any registry failure is swallowed,
                    // leaving the cache unchanged and raising no event.
                    if (_isCached && Equals(value, _cached)) return;
                    Registry.SetValue(RegInteractSyncKey, _regKey, Convert.ToUInt32(value), RegistryValueKind.DWord);
                    _cached = value;
                    _isCached = true;
                    RaiseRegChangedEvent();
                }
                catch (Exception)
                {
                }
            }

            public override bool GetValue()
            {
                if (!_isCached)
                    _cached = GetValueFromRegistry();
                _isCached = true;
                return _cached;
            }


            private bool GetValueFromRegistry()
            {
                // The default is passed as 0 or 1 so a missing value reads as the default, and a
                // missing key (null) falls back too. Any non-zero DWORD reads as true, e.g. 2
                // gives true.
                var regVal = Registry.GetValue(RegInteractSyncKey, _regKey, Convert.ToUInt32(_defaultValue));
                return regVal != null ? Convert.ToBoolean(regVal) : _defaultValue;
            }
        }

        private class StringSynchronizedRegistryEntry : _SynchronizedRegistryEntry<string>
        {
            public StringSynchronizedRegistryEntry(string regKey, string defaultValue) : base(regKey, defaultValue)
            {
            }

            public override void SetValue(string value)
            {
                lock (_sync)
                try
                {
                    if (Equals(value, _cached)) return;
                    // Stored as a string value. A failed write is swallowed and leaves the cache
                    // and the event untouched.
                    Registry.SetValue(RegInteractSyncKey, _regKey, value);
                    _cached = value;
                    _isCached = true;
                    RaiseRegChangedEvent();
                }
                catch (Exception)
                {
                }
            }

            public override string GetValue()
            {
                if (!_isCached)
                    _cached = GetValueFromRegistry();
                _isCached = true;
                return _cached;
            }

            private string GetValueFromRegistry()
            {
                // A missing or empty value reads as the default, e.g. with default "x" a stored ""
                // reads back as "x".
                var regVal = (string) Registry.GetValue(RegInteractSyncKey, _regKey, _defaultValue);
                return !String.IsNullOrEmpty(regVal) ? regVal : _defaultValue;
            }
        }
    }
}
