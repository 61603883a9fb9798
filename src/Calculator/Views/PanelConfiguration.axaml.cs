using Avalonia.Controls;
using Calculator.Models;
using Calculator.ViewModels;
using CommunityToolkit.Mvvm.Input;
using Eremex.AvaloniaUI.Controls.DataGrid;

namespace Calculator.Views;

public partial class PanelConfiguration : UserControl
{
    public PanelConfiguration() =>
        InitializeComponent();
}
