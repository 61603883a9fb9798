/*
 * Code-behind for an MxWindow whose constructor only builds the controls declared in its paired
 * markup.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using CommunityToolkit.Mvvm.ComponentModel;
using Eremex.AvaloniaUI.Controls.Common;

namespace Calculator.Views
{
    public partial class AddDeviceWindow : MxWindow
    {
        public AddDeviceWindow()
        {
            // Controls from the markup exist only after this call.
            InitializeComponent();
        }

    }
}
