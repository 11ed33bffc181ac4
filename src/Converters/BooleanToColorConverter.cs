using System;
using System.Globalization;
using Xamarin.Forms;

namespace PrinoTra.Converters
{
    /// <summary>
    /// True marks a field red, as the validation labels are; false leaves the default colour.
    /// </summary>
    public class BooleanToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is bool b && b ? Color.Red : Color.Default;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
