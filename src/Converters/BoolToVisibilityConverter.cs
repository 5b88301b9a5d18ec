/*
 * Maps a bool to Visible or Collapsed for WPF bindings. A parameter whose text is "False" inverts
 * the result through XOR, so true with "False" gives Collapsed.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace EvvaRo.Converters;

public class BoolToVisibilityConverter : IValueConverter
{
    public object Convert(object value,Type targetType,object parameter,CultureInfo culture) {
        var booleanValue = (bool)value;
        var param = parameter?.ToString() == "False";
        return (booleanValue ^ param) ? Visibility.Visible : Visibility.Collapsed;
    }

    public object ConvertBack(object value,Type targetType,object parameter,CultureInfo culture) {
        return (Visibility)value == Visibility.Visible;
    }
}
