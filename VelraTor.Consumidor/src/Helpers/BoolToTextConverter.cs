using System;
using System.Globalization;
using Xamarin.Forms;

namespace VelraTor.Consumidor.Helpers
{
    /// <summary>
    /// Picks one of two texts given as "WHEN_TRUE;WHEN_FALSE" in the parameter, e.g.
    /// "Seguindo;Seguir".
    /// </summary>
    public class BoolToTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var texts = (parameter as string ?? ";").Split(';');
            return value is bool b && b ? texts[0] : texts[1];
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
