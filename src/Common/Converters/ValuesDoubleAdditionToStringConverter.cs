using Avalonia.Data.Converters;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;

namespace Calculator.Common.Converters
{
    /// <summary>
    /// Helper for converter double to string.
    /// </summary>
    public sealed class ValuesDoubleAdditionToStringConverter : Avalonia.Markup.Xaml.MarkupExtension, IMultiValueConverter
    {
        /// <summary>
        /// Convert values double to string.
        /// </summary>
        /// <param name="values"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object? Convert(IList<object?> values, Type targetType, object? parameter, CultureInfo culture)
        {
            // Needs at least two values, with the first and the last both doubles; middle values
            // are ignored, and anything else yields null instead of throwing.
            if (values.Count < 2 || values[0] is not double || values[^1] is not double)
            {
                return null;
            }
            // Sum of first and last, rounded to two places, e.g. 1.234 + 2.5 gives 3.73.
            var value = Math.Round((double)values.FirstOrDefault()! + (double)values.LastOrDefault()!, 2);
            return $"{value}";
        }

        /// <summary>
        /// Returning itself lets the converter be written directly as a XAML markup extension.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
