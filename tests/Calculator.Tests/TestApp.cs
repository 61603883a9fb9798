using System.Linq;
using System.Reflection;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Headless;
using Avalonia.Interactivity;
using Avalonia.LogicalTree;
using Avalonia.Threading;
using Calculator;
using Calculator.Tests;
using Calculator.ViewModels;
using Calculator.Views;

[assembly: AvaloniaTestApplication(typeof(TestApp))]

namespace Calculator.Tests;

/// <summary>
/// Starts the program's own App headless, with the desktop lifetime that Program gives it.
/// </summary>
public static class TestApp
{
    private static ClassicDesktopStyleApplicationLifetime lifetime;

    public static AppBuilder BuildAvaloniaApp() =>
        AppBuilder.Configure<App>()
            .UseHeadless(new AvaloniaHeadlessPlatformOptions())
            .AfterPlatformServicesSetup(builder =>
            {
                // As Program's StartWithClassicDesktopLifetime does: the App starts with a desktop lifetime.
                lifetime?.Dispose();
                lifetime = new ClassicDesktopStyleApplicationLifetime { ShutdownMode = ShutdownMode.OnExplicitShutdown };
                typeof(AppBuilder).GetField("_lifetime", BindingFlags.NonPublic | BindingFlags.Instance)!.SetValue(builder, lifetime);
            });

    public static ClassicDesktopStyleApplicationLifetime Lifetime => lifetime;

    /// <summary>
    /// Opens the main window as App does at start.
    /// </summary>
    public static (MainWindow Window, MainViewModel ViewModel) StartMainWindow()
    {
        var window = (MainWindow)lifetime.MainWindow!;
        window.Show();
        return (window, (MainViewModel)window.DataContext!);
    }

    /// <summary>
    /// Answers the next dialog that opens by pressing its button with this text, as a user does.
    /// </summary>
    public static void AnswerNextDialog(string buttonText) =>
        Dispatcher.UIThread.Post(() =>
        {
            var dialog = lifetime.Windows.Last();
            var button = dialog.GetLogicalDescendants().OfType<Button>().First(item => Equals(item.Content, buttonText));
            button.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        });
}
