/*
 * Window based on Eremex MxWindow that loads its Avalonia markup when constructed.
 */
namespace Calculator.Views;

using Eremex.AvaloniaUI.Controls.Common;

public partial class AboutWindow : MxWindow
{
    public AboutWindow()
    {
        // Loads the paired AXAML layout; without this call the window has no content.
        this.InitializeComponent();
    }
}
