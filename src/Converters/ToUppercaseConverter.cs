/*
 * Upper-cases string values using the binding's culture. Non-string input gives null, and
 * converting back always throws NotSupportedException.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace PrinoTra.Converters
{
    public class ToUppercaseConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => (value as string)?.ToUpper(culture);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
