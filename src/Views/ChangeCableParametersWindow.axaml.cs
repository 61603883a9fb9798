/*
 * Window class whose constructor only builds the layout from its AXAML markup.
 */
namespace Calculator.Views;

public partial class ChangeCableParametersWindow : Eremex.AvaloniaUI.Controls.Common.MxWindow
{
    public ChangeCableParametersWindow()
    {
        // Creates the markup-defined controls before any other code can use them.
        InitializeComponent();
    }
}
