using System;
using System.Windows.Data;
using System.Globalization;

namespace PridaVex
{
    public class BooleanNegationConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool boolValue)
            {
                return !boolValue;  // Negate the value
            }
            return value; // If value is not a boolean, just return it
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool boolValue)
            {
                return !boolValue;  // Negate again when converting back
            }
            return value;
        }
    }
}
