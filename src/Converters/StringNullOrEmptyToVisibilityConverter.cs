/*
 * Shows an element (Visible) when the bound value is null, empty or not a string, and collapses it
 * for any non-empty string. Converting back throws.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace EvvaRo.Converters;

public class StringNullOrEmptyToVisibilityConverter : IValueConverter
{
    public object Convert(object value,Type targetType,object parameter,CultureInfo culture) {
        return string.IsNullOrEmpty(value as string) ? Visibility.Visible : Visibility.Collapsed;
    }

    public object ConvertBack(object value,Type targetType,object parameter,CultureInfo culture) {
        throw new NotSupportedException();
    }
}
