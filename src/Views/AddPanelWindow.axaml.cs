/*
 * Defines a window whose constructor only builds the layout declared in its paired markup file;
 * the class adds no logic of its own.
 */
using Avalonia.Controls;
using System.Diagnostics.CodeAnalysis;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Eremex.AvaloniaUI.Controls.Common;
using Eremex.AvaloniaUI.Controls.Editors;
using Calculator.ViewModels;

namespace Calculator.Views;

public partial class AddPanelWindow : MxWindow
{
    public AddPanelWindow()
    {
        InitializeComponent();
    }
}
