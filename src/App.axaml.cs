using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Data.Core.Plugins;
using System.Linq;
using Avalonia.Markup.Xaml;
using CommunityToolkit.Mvvm;
using Calculator.ViewModels;
using Calculator.Views;
using Avalonia.Controls;
using Calculator.Models;

namespace Calculator;

public partial class App : Application
{
    public override void Initialize()
    {
        AvaloniaXamlLoader.Load(this);
    }

    public override void OnFrameworkInitializationCompleted()
    {
        // Line below is needed to remove Avalonia data validation.
        // Without this line you will get duplicate validations from both Avalonia and CT
        if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
        {
            // This runs before the window and its view model are created, so their bindings are
            // set up without the annotation validator.
            DisableAvaloniaDataAnnotationValidation();
            desktop.MainWindow = new MainWindow
            {               
                DataContext = new MainViewModel(),
            };
        }
        else if (ApplicationLifetime is ISingleViewApplicationLifetime singleViewPlatform)
        {
            singleViewPlatform.MainView = new MainWindow()
            {
                DataContext = new MainViewModel()
            };
        }

        base.OnFrameworkInitializationCompleted();
    }

    /// <summary>
    /// Removes every DataAnnotations plugin present; if none is registered, nothing changes.
    /// </summary>
    private static void DisableAvaloniaDataAnnotationValidation()
    {
        // Get an array of plugins to remove
        var dataValidationPluginsToRemove =
            BindingPlugins.DataValidators.OfType<DataAnnotationsValidationPlugin>().ToArray();

        // remove each entry found
        foreach (var plugin in dataValidationPluginsToRemove)
        {
            // Removal iterates the array copied above, not the live DataValidators list, so the
            // list is never modified while it is being enumerated.
            BindingPlugins.DataValidators.Remove(plugin);
        }
    }
}
