/*
 * Starts the app headless and checks that its main window shows, has a MainViewModel as its
 * DataContext, and has the "Файл" and "Справка" toolbar menu headers.
 */
using System.Linq;
using Avalonia.Headless.XUnit;
using Avalonia.LogicalTree;
using Calculator.ViewModels;
using Eremex.AvaloniaUI.Controls.Bars;
using Xunit;

namespace Calculator.Tests;

public class StartTests
{
    [AvaloniaFact]
    public void Start_OpensMainWindowWithItsViewModelAndMenu()
    {
        var (window, viewModel) = TestApp.StartMainWindow();

        Assert.True(window.IsVisible);
        Assert.IsType<MainViewModel>(viewModel);
        var menu = window.GetLogicalDescendants().OfType<ToolbarMenuItem>().Select(item => item.Header).ToList();
        Assert.Contains("Файл", menu);
        Assert.Contains("Справка", menu);
        // A new configuration starts with five cables before the user adds anything.
        Assert.Equal(5, viewModel.CurrentConfiguration.Cables.Count);
        window.Close();
    }
}
