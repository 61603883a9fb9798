/*
 * Supplies an about window with the executing assembly's version as an observable property and a
 * command that closes the window passed to it.
 */
using System.Reflection;
using Avalonia.Controls;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace Calculator.ViewModels;

public partial class AboutWindowViewModel : ViewModelBase
{
    [ObservableProperty]
    private string version = Assembly.GetExecutingAssembly().GetName().Version!.ToString();
    
    [RelayCommand]
    private void Close(Window thisWindow) => thisWindow.Close();
}
