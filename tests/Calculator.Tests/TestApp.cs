using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Automation.Peers;
using Avalonia.Automation.Provider;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Controls.Platform;
using Avalonia.Headless;
using Avalonia.LogicalTree;
using Avalonia.Threading;
using Calculator;
using Calculator.Tests;
using Calculator.ViewModels;
using Calculator.Views;
using Eremex.AvaloniaUI.Controls.Common;

[assembly: AvaloniaTestApplication(typeof(TestApp))]
[assembly: AvaloniaTestIsolation(AvaloniaTestIsolationLevel.PerAssembly)]
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Calculator.Tests;

/// <summary>
/// Starts the program's own App headless, with the desktop lifetime that Program gives it,
/// and answers its dialogs as a user does.
/// </summary>
public static class TestApp
{
    /// <summary>
    /// Set once while the app is built. Every helper below finds windows through it.
    /// </summary>
    private static ClassicDesktopStyleApplicationLifetime lifetime;

    public static AppBuilder BuildAvaloniaApp() =>
        AppBuilder.Configure<App>()
            .UseHeadless(new AvaloniaHeadlessPlatformOptions())
            .AfterPlatformServicesSetup(builder =>
            {
                // As Program's StartWithClassicDesktopLifetime does: the App starts with a desktop lifetime.
                lifetime = new ClassicDesktopStyleApplicationLifetime { ShutdownMode = ShutdownMode.OnExplicitShutdown };
                // AppBuilder keeps its lifetime in a private field, which is set here by name. If
                // that field is renamed, this line throws a NullReferenceException.
                typeof(AppBuilder).GetField("_lifetime", BindingFlags.NonPublic | BindingFlags.Instance)!.SetValue(builder, lifetime);
                // Subscribing the global events makes the lifetime track open windows in Windows,
                // which the dialog helpers search.
                typeof(ClassicDesktopStyleApplicationLifetime).GetMethod("SubscribeGlobalEvents", BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance)!.Invoke(lifetime, null);
                // The file dialogs answer through Avalonia's own services, as the desktop platform registers them:
                // its system dialogs over the window's storage provider, here the test's.
                Bind(typeof(IStorageProviderFactory), new TestStorageProvider.Factory());
                // SystemDialogImpl and its interface are not public, so both are looked up by name
                // and created with nonPublic.
                var systemDialogs = typeof(Window).Assembly.GetType("Avalonia.Controls.Platform.SystemDialogImpl")!;
                Bind(typeof(Window).Assembly.GetType("Avalonia.Controls.Platform.ISystemDialogImpl")!, Activator.CreateInstance(systemDialogs, nonPublic: true)!);
            });

    private static void Bind(Type service, object instance)
    {
        // Bind<T>().ToConstant is called through reflection because the service type is only known
        // at run time. Each request for the service then gets this one instance.
        var locator = typeof(AvaloniaLocator).GetProperty("CurrentMutable", BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static)!.GetValue(null);
        var binding = typeof(AvaloniaLocator).GetMethod("Bind")!.MakeGenericMethod(service).Invoke(locator, null)!;
        binding.GetType().GetMethod("ToConstant")!.MakeGenericMethod(instance.GetType()).Invoke(binding, [instance]);
    }

    /// <summary>
    /// Opens a new main window, as App does at start.
    /// </summary>
    public static (MainWindow Window, MainViewModel ViewModel) StartMainWindow()
    {
        // The app is shared by the whole assembly, so each test calls this again to get a new main
        // window.
        Application.Current!.OnFrameworkInitializationCompleted();
        var window = (MainWindow)lifetime.MainWindow!;
        window.Show();
        return (window, (MainViewModel)window.DataContext!);
    }

    /// <summary>
    /// Once a window of this type opens, does what the user does in it.
    /// </summary>
    public static void OnDialog<TWindow>(Action<TWindow> answer) where TWindow : Window =>
        Dispatcher.UIThread.Post(() => answer(lifetime.Windows.OfType<TWindow>().Last()));

    /// <summary>
    /// Answers the next message box by pressing its button with this text.
    /// </summary>
    public static void AnswerMessageBox(string buttonText) =>
        OnDialog<Window>(dialog => Press(dialog, buttonText));

    /// <summary>
    /// Runs a command, answering with OK any message box that it shows meanwhile.
    /// </summary>
    public static async Task OkToMessageBoxesDuring(Func<Task> command)
    {
        // The timer fires every 20 ms at Background priority while the command awaits. Any open
        // window that is not an MxWindow is taken as a message box and answered with "ОК".
        var timer = new DispatcherTimer(TimeSpan.FromMilliseconds(20), DispatcherPriority.Background, (_, _) =>
        {
            if (lifetime.Windows.LastOrDefault(window => window is not MxWindow) is { } box)
            {
                Press(box, "ОК");
            }
        });
        timer.Start();
        try
        {
            await command();
        }
        finally
        {
            // Stopped in finally, so a failing command leaves no timer pressing buttons in later
            // tests.
            timer.Stop();
        }
    }

    /// <summary>
    /// Presses the button with this text in the window, as a click does.
    /// </summary>
    public static void Press(Window window, string buttonText) =>
        Press(window.GetLogicalDescendants().OfType<Button>().First(item => Equals(item.Content, buttonText)));

    /// <summary>
    /// The automation peer raises the click without pointer input.
    /// </summary>
    public static void Press(Button button) =>
        ControlAutomationPeer.CreatePeerForElement(button).GetProvider<IInvokeProvider>()!.Invoke();

    /// <summary>
    /// First throws when no control of this type is found.
    /// </summary>
    public static T Find<T>(Control root) where T : Control => root.GetLogicalDescendants().OfType<T>().First();
}
