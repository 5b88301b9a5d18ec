/*
 * Formats a double, read as milliseconds, as hh:mm:ss text, so 90000 gives 00:01:30 and whole days
 * are dropped. Non-double input gives 00:00:00, and converting back throws.
 */
using System.Globalization;
using System.Windows.Data;

namespace EvvaRo.Converters;

public class SecondsToTimeStringConverter : IValueConverter
{
    public object Convert(object value,Type targetType,object parameter,CultureInfo culture) {
        if (value is double milliseconds) {
            TimeSpan time = TimeSpan.FromMilliseconds(milliseconds);
            return time.ToString(@"hh\:mm\:ss");
        }
        return "00:00:00";
    }

    public object ConvertBack(object value,Type targetType,object parameter,CultureInfo culture) {
        throw new NotSupportedException();
    }
}
