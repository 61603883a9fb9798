/*
 * Code-behind for an Eremex window whose layout comes from its paired XAML markup.
 */
using Eremex.AvaloniaUI.Controls.Common;

namespace Calculator.Views
{
    public partial class ChangeDeviceWindow : MxWindow
    {
        public ChangeDeviceWindow()
        {
            InitializeComponent(true);
        }
    }
}
