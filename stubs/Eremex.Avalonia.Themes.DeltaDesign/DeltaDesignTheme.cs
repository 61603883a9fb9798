// Stand-in for the Eremex DeltaDesign theme (assembly Eremex.Avalonia.Themes.DeltaDesign, not served here):
// Avalonia's Fluent theme and its DataGrid styles, plus the theme resources that the Calculator's XAML names.
using System;
using Avalonia.Markup.Xaml.Styling;
using Avalonia.Media;
using Avalonia.Styling;
using Avalonia.Themes.Fluent;

namespace Eremex.AvaloniaUI.Themes.DeltaDesign
{
    public class DeltaDesignTheme : Styles
    {
        public DeltaDesignTheme()
        {
            Add(new FluentTheme());
            Add(new StyleInclude(new Uri("avares://Eremex.Avalonia.Themes.DeltaDesign"))
            {
                Source = new Uri("avares://Avalonia.Controls.DataGrid/Themes/Fluent.xaml")
            });
            Resources["SearchPanelEditorMinWidth"] = 120d;
            Resources["Text/Neutral/Secondary"] = Brushes.Gray;
        }
    }
}
