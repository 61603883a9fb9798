/*
 * Picks one of two bound values by theme. The first binding must yield a ThemeVariant. The result
 * is the second value for Light, the third for Dark, and null otherwise. ProvideValue returns the
 * converter itself, so XAML can create it inline as a markup extension.
 */
using Avalonia;
using Avalonia.Styling;
using Avalonia.Data.Converters;

using System;
using System.Collections.Generic;
using System.Globalization;

namespace Calculator.Common.Converters
{
    /// <summary>
    /// Helper for converter theme variant to commod 
    /// </summary>
    public sealed class ThemeVariantToIconDataConverter : Avalonia.Markup.Xaml.MarkupExtension, IMultiValueConverter
    {
        public object? Convert(IList<object?> values, Type targetType, object? parameter, CultureInfo culture)
        {
            if (values[0] == null || values[0] == AvaloniaProperty.UnsetValue || values.Count != 3)
            {
                return null;
            }
            var themeVariant = (ThemeVariant)values[0]!;
            if (themeVariant == ThemeVariant.Light)
            {
                return values[1];
            }
            if (themeVariant == ThemeVariant.Dark)
            {
                return values[2];
            }
            // Any variant other than Light or Dark, such as Default, yields null.
            return null;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
