using System;

namespace IPCInterface
{
    /// <summary>
    /// A setting kept in the registry, whose changes are reported while it is started.
    /// </summary>
    public interface SynchronizedRegistryEntry<T>
    {
        void SetValue(T value);
        T GetValue();
        void Start();
        void Stop();
        event EventHandler ValueChanged;
    }
}
