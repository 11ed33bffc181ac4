using System;
using System.Globalization;
using Xamarin.Forms;

namespace PrinoTra.Converters
{
    /// <summary>
    /// A selected entry shows the check glyph of the icon font, an unselected one nothing.
    /// </summary>
    public class BoolToSelectIconConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is bool b && b ? "\uF12C" : string.Empty;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
