/*
 * Window code-behind; its constructor builds the markup-declared layout.
 */
using Eremex.AvaloniaUI.Controls.Common;

namespace Calculator.Views;

public partial class ChangeUsedAddressesCountWindow : MxWindow
{
    public ChangeUsedAddressesCountWindow()
    {
        // Loads the controls defined in the paired AXAML file.
        InitializeComponent();
    }
}
