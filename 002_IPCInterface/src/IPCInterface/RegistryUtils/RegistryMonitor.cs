using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Microsoft.Win32;

namespace IPCInterface.RegistryUtils
{
    /// <summary>
    /// Watches the values under one registry key. It reads them again at a short interval, which works on every
    /// registry; under Mono only this process's writes are seen, as Mono keeps each process's own copy of a key.
    /// It closes no key: Mono's registry keeps one in-memory copy of a key for all its open handles, writes it to
    /// disk seconds later, and drops it when a handle of that name is closed, so that a close would lose or hide
    /// what was just written.
    /// </summary>
    internal class RegistryMonitor
    {
        private const int PollIntervalMs = 100;

        private readonly RegistryKey _root;
        private readonly string _subKeyName;
        private readonly object _lock = new object();
        private Timer _timer;
        private RegistryKey _key;
        private Dictionary<string, string> _values;

        public event EventHandler RegChanged;

        public RegistryMonitor(string keyName)
        {
            var separator = keyName.IndexOf('\\');
            _subKeyName = keyName.Substring(separator + 1);
            switch (keyName.Substring(0, separator))
            {
                case "HKEY_CURRENT_USER": _root = Registry.CurrentUser; break;
                case "HKEY_LOCAL_MACHINE": _root = Registry.LocalMachine; break;
                case "HKEY_CLASSES_ROOT": _root = Registry.ClassesRoot; break;
                case "HKEY_USERS": _root = Registry.Users; break;
                default: throw new ArgumentException("Unknown registry root in " + keyName);
            }
        }

        public bool DoesRegistryKeyExist()
        {
            _key = _root.OpenSubKey(_subKeyName);
            return _key != null;
        }

        public void Start()
        {
            lock (_lock)
            {
                if (_timer != null) return;
                _values = ReadValues();
                _timer = new Timer(Poll, null, PollIntervalMs, Timeout.Infinite);
            }
        }

        public void Stop()
        {
            lock (_lock)
            {
                if (_timer == null) return;
                _timer.Dispose();
                _timer = null;
                _key = null;
            }
        }

        private void Poll(object state)
        {
            var values = ReadValues();
            bool changed;
            lock (_lock)
            {
                if (_timer == null) return;
                changed = values.Count != _values.Count || values.Any(v => !_values.TryGetValue(v.Key, out var old) || old != v.Value);
                _values = values;
            }
            if (changed)
            {
                var regChanged = RegChanged;
                if (regChanged != null)
                    regChanged(this, EventArgs.Empty);
            }
            lock (_lock)
            {
                if (_timer != null)
                    _timer.Change(PollIntervalMs, Timeout.Infinite);
            }
        }

        private Dictionary<string, string> ReadValues()
        {
            var values = new Dictionary<string, string>();
            try
            {
                if (_key == null)
                    _key = _root.OpenSubKey(_subKeyName);
                if (_key == null) return values;
                foreach (var name in _key.GetValueNames())
                {
                    var value = _key.GetValue(name);
                    values[name] = value is byte[] bytes ? BitConverter.ToString(bytes)
                        : value is string[] strings ? string.Join("\n", strings)
                        : Convert.ToString(value);
                }
            }
            catch (Exception)
            {
                // the key was deleted: it is opened again once it exists
                _key = null;
                values.Clear();
            }
            return values;
        }
    }
}
