/*
 * Pairs an Avalonia ThemeVariant with a display name and tooltip text, and the constructor sets
 * all three init-only properties.
 */
namespace Calculator.Common.Items
{
    using Avalonia.Styling;

    public class ThemeVariantInfo
    {
        public ThemeVariantInfo(string name, ThemeVariant themeVariant, string toolTip)
        {
            ThemeVariantName = name;
            ThemeVariant = themeVariant;
            ToolTip = toolTip;
        }

        public string ThemeVariantName { get; init; }
        public ThemeVariant ThemeVariant { get; init; }
        public string ToolTip { get; init; }
    }
}
