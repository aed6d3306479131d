// Stand-ins for Xam.Plugins.Settings (a key/value store kept in memory), Plugin.Share (records the
// addresses it is asked to open in the browser) and EShyMedia.ClientApi.SimpleRestClient (holds a
// request's fields), none of which is served here.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using Plugin.Settings.Abstractions;
using Plugin.Share.Abstractions;

namespace Plugin.Settings.Abstractions
{
    public interface ISettings
    {
        T GetValueOrDefault<T>(string key, T defaultValue);

        bool AddOrUpdateValue<T>(string key, T value);

        void Remove(string key);
    }
}

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        public static ISettings Current { get; } = new SettingsImplementation();
    }

    public class SettingsImplementation : ISettings
    {
        /// <summary>
        /// Values last only as long as the process and are shared by every caller of
        /// CrossSettings.Current, where the plugin writes them to the platform's settings store so
        /// they outlive a restart.
        /// </summary>
        private readonly ConcurrentDictionary<string, object> _values = new ConcurrentDictionary<string, object>();

        public T GetValueOrDefault<T>(string key, T defaultValue) => _values.TryGetValue(key, out var value) ? (T)value : defaultValue;

        public bool AddOrUpdateValue<T>(string key, T value)
        {
            _values[key] = value;
            return true;
        }

        public void Remove(string key) => _values.TryRemove(key, out _);
    }
}

namespace Plugin.Share.Abstractions
{
    public interface IShare
    {
        Task<bool> OpenBrowser(string url);
    }
}

namespace Plugin.Share
{
    public static class CrossShare
    {
        public static IShare Current { get; } = new ShareImplementation();
    }

    public class ShareImplementation : IShare
    {
        public List<string> OpenedUrls { get; } = new List<string>();

        public Task<bool> OpenBrowser(string url)
        {
            OpenedUrls.Add(url);
            return Task.FromResult(true);
        }
    }
}

namespace EShyMedia.ClientApi.SimpleRestClient
{
    public class RestParameters
    {
        public Dictionary<string, string> Parameters { get; } = new Dictionary<string, string>();

        /// <summary>
        /// A null value sends no field.
        /// </summary>
        public void AddParameter(string name, object value)
        {
            if (value != null)
                Parameters[name] = Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }
}
