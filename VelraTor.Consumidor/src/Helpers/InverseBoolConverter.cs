using System;
using System.Globalization;
using Xamarin.Forms;

namespace VelraTor.Consumidor.Helpers
{
    /// <summary>
    /// Gives the opposite of a bool, e.g. to show a view while a flag is false.
    /// </summary>
    public class InverseBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool b && b);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool b && b);
        }
    }
}
