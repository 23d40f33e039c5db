/*
 * Static wrapper that stores and reads string values by key through the cross-platform settings
 * plugin. SettingsKey gathers the key names the app uses.
 */
using Plugin.Settings.Abstractions;

namespace VelraTor.Consumidor
{
    public class SettingsManager
    {
        private static ISettings AppSettings
        {
            // The plugin instance is looked up on every access rather than cached in a field.
            get { return Plugin.Settings.CrossSettings.Current; }
        }

        public static void Set(string key, string value)
        {
            AppSettings.AddOrUpdateValue(key, value);
        }

        /// <summary>
        /// Returns defaultValue (null unless given) when the key has never been stored.
        /// </summary>
        public static string Get(string key, string defaultValue = null)
        {
            return AppSettings.GetValueOrDefault(key, defaultValue);
        }

        public static void Remove(string key)
        {
            AppSettings.Remove(key);
        }

        public static void ClearForLogout()
        {
            // Clear wipes every stored key, not only those in SettingsKey, so the push token and
            // notification counter are lost as well.
            AppSettings.Clear();
        }
    }

    public sealed class SettingsKey
    {
        public const string FotoUsuario = "menu_foto_usu";
        public const string NomeUsuario = "menu_nome_usu";
        public const string EmailUsuario = "email_usuario";
        public const string AccessToken = "access_token";
        public const string PushToken = "push_token";
        public const string PushTokenLastUpdate = "push_token_updated_at";
        public const string NotificationCounter = "notification_counter";
    }
}
