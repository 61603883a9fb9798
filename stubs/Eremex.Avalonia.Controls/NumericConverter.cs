// Stand-in for the Eremex numeric converter (Eremex.Avalonia.Controls, not served here): a number cell's value as text.
using System;
using System.Globalization;
using Avalonia.Data.Converters;

namespace Eremex.AvaloniaUI.Controls
{
    public class NumericConverter : IValueConverter
    {
        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
            value is IFormattable number ? number.ToString(null, culture) : value;

        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
            value is string text && double.TryParse(text, NumberStyles.Float, culture, out var number) ? number : value;
    }
}
