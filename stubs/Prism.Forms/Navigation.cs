// Stand-in for Prism.Forms' Prism.Navigation contracts: the navigation service, its parameters and
// the view-model callbacks (INavigatedAware, IDestructible). The package is not served here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace Prism.Navigation
{
    public interface INavigationService
    {
        /// <summary>
        /// "/A/B/C" replaces the whole app (MainPage); "A?x=1" pushes onto the calling page's
        /// NavigationPage, or is shown modally when useModalNavigation is true.
        /// </summary>
        Task NavigateAsync(string name, INavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true);

        /// <summary>Pops the calling page, or the modal it is the root of.</summary>
        Task GoBackAsync(INavigationParameters parameters = null);
    }

    public interface INavigationParameters : IEnumerable<KeyValuePair<string, object>>
    {
        void Add(string key, object value);

        bool ContainsKey(string key);

        /// <summary>The first value under the key, or null when there is none.</summary>
        object this[string key] { get; }

        /// <summary>The value converted to T ("true" or "5" from a query string too); default when missing.</summary>
        T GetValue<T>(string key);
    }

    public interface INavigatedAware
    {
        void OnNavigatedFrom(INavigationParameters parameters);

        void OnNavigatedTo(INavigationParameters parameters);
    }

    public interface IDestructible
    {
        void Destroy();
    }

    /// <summary>
    /// Key/value pairs in the order added. A key may be added twice (the caller's value and one a
    /// leaving view model adds); lookups give the first.
    /// </summary>
    public class NavigationParameters : INavigationParameters
    {
        private readonly List<KeyValuePair<string, object>> _entries = new List<KeyValuePair<string, object>>();

        public void Add(string key, object value) => _entries.Add(new KeyValuePair<string, object>(key, value));

        public bool ContainsKey(string key) => _entries.Any(e => e.Key == key);

        public object this[string key] => _entries.FirstOrDefault(e => e.Key == key).Value;

        public T GetValue<T>(string key)
        {
            var value = this[key];
            if (value == null) return default(T);
            if (value is T typed) return typed;
            return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }

        /// <summary>Adds "x=1&amp;y=a%20b" as x = "1", y = "a b".</summary>
        internal static void AddQuery(INavigationParameters target, string query)
        {
            foreach (var pair in query.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var equals = pair.IndexOf('=');
                var key = equals < 0 ? pair : pair.Substring(0, equals);
                var value = equals < 0 ? string.Empty : pair.Substring(equals + 1);
                target.Add(Uri.UnescapeDataString(key), Uri.UnescapeDataString(value));
            }
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => _entries.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
