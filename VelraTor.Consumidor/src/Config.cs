/*
 * Holds app-wide static settings: app and service identifiers, the site and API addresses built
 * from one base address, and a lazily built currency format for Brazilian real amounts. Callers
 * read the fields directly and call GetNumberFormat whenever they format prices.
 */
using System.Globalization;
using Xamarin.Forms;

namespace VelraTor.Consumidor
{
    public class Config
    {
        public static string FACEBOOK_APP_ID = "YOUR_FACEBOOK_APP_ID";
        public static string FACEBOOK_APP_NAME = "Mellanex";
        public static string MOBILE_CENTER_ANDROID_KEY = "YOUR_APPCENTER_ANDROID_KEY";
        public static string MOBILE_CENTER_IOS_KEY = "YOUR_APPCENTER_IOS_KEY";
        public static string APP_BUNDLE_NAME = "br.com.mellanex.consumidor";
        public static string API_CLIENT_ID = "YOUR_API_CLIENT_ID";
        public static string API_CLIENT_SECRET = "YOUR_API_CLIENT_SECRET";
        public static string BASE_URL = "https://mellanex.example";
        /// <summary>
        /// Static fields initialise in declaration order, so BASE_URL must stay above these three
        /// interpolated URLs; moved below, they would see null and start at "/". Reassigning
        /// BASE_URL at runtime does not rebuild them.
        /// </summary>
        public static string API_URL = $"{BASE_URL}/api/";
        public static string SITE_OFERTA_URL = $"{BASE_URL}/ofertas";
        public static string SITE_LOJA_URL = $"{BASE_URL}/loja";

        private static NumberFormatInfo _numberFormatInfo;
        /// <summary>
        /// Retona o número formatado do padrão BRL
        /// </summary>
        /// <returns>The number format.</returns>
        public static NumberFormatInfo GetNumberFormat()
        {
            if (_numberFormatInfo != null)
                return _numberFormatInfo;
            
            // A new NumberFormatInfo begins with invariant defaults, so only the symbol and
            // separators change: 1234.5 formatted with "C" gives "R$ 1.234,50", while "N" still
            // uses "." for decimals.
            _numberFormatInfo = new NumberFormatInfo();
            _numberFormatInfo.CurrencySymbol = "R$ ";
            _numberFormatInfo.CurrencyDecimalSeparator = ",";
            _numberFormatInfo.CurrencyGroupSeparator = ".";
            return _numberFormatInfo;
        }
    }
}
