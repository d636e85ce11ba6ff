/*
 * WPF value converters for one-way bindings. The first formats a DateTime as year-month-day text.
 * The second turns a value whose text is "1" into a gray brush and anything else into black.
 * Converting back from the screen gives an empty string in both converters.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;
namespace Cat_assistant
{
    [ValueConversion(typeof(DateTime), typeof(string))]
    public class ConvertDate : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The cast is unchecked, so a null or non-DateTime value throws instead of producing
            // text.
            return ((DateTime)value).ToString("yyyy-MM-dd");
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return string.Empty;
        }
    }
    [ValueConversion(typeof(string), typeof(System.Windows.Media.Brushes))]
    public class BackgroundConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Compares the text form, so both the int 1 and the string "1" give gray; a null value
            // throws here.
            if (value.ToString().Equals("1"))
            {
                return System.Windows.Media.Brushes.Gray;
            }
            return System.Windows.Media.Brushes.Black;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return string.Empty;
        }
    }
}
