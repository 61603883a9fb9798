using System;
using System.Linq;
using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.VisualTree;

namespace Calculator;

internal static class AvaloniaApp
{
    /// <summary>
    /// Выводит на передний план окно, которое показывает представление этого типа.
    /// </summary>
    public static void setViewOnTop(Type viewType) =>
        (Application.Current?.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime)?.Windows
            .FirstOrDefault(window => window.GetVisualDescendants().Any(viewType.IsInstanceOfType))?.Activate();
}
