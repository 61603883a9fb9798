using Avalonia.Controls;
using Calculator.Extensions;
using Calculator.Functions;
using Calculator.Models;
using Calculator.Mvvm;
using Calculator.ViewModels;
using CommunityToolkit.Mvvm.Input;
using Eremex.AvaloniaUI.Controls.DataGrid;

namespace Calculator.Views;

public partial class PanelConfiguration : UserControl
{
    public PanelConfiguration() =>
        InitializeComponent();
}
