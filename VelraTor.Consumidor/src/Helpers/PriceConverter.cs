/*
 * Formats a numeric binding value as currency with the app's number format, for one-way display
 * only.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace VelraTor.Consumidor.Helpers
{
    /// <summary>
    /// Shows a decimal price in BRL, e.g. 1234.5 gives "R$ 1.234,50".
    /// </summary>
    public class PriceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A missing price shows as nothing rather than as a zero amount.
            if (value == null)
                return null;

            return System.Convert.ToDecimal(value).ToString("C", Config.GetNumberFormat());
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
