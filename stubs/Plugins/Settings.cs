// Stand-in for the Xam.Plugins.Settings package (Plugin.Settings): string values kept in memory for the process.
using System.Collections.Concurrent;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings.Abstractions
{
    public interface ISettings
    {
        bool AddOrUpdateValue(string key, string value);
        string GetValueOrDefault(string key, string defaultValue);
        void Remove(string key);
        void Clear();
    }
}

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        public static ISettings Current { get; } = new MemorySettings();

        // Thread-safe: the app writes from Task.Run threads. Storing null removes the key.
        private sealed class MemorySettings : ISettings
        {
            private readonly ConcurrentDictionary<string, string> _values = new ConcurrentDictionary<string, string>();

            public bool AddOrUpdateValue(string key, string value)
            {
                if (value == null) Remove(key); else _values[key] = value;
                return true;
            }

            public string GetValueOrDefault(string key, string defaultValue) =>
                _values.TryGetValue(key, out var value) ? value : defaultValue;

            public void Remove(string key) => _values.TryRemove(key, out _);

            public void Clear() => _values.Clear();
        }
    }
}
