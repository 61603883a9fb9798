/*
 * Defines a window whose constructor only loads its markup-defined layout.
 */
namespace Calculator.Views {
    using Eremex.AvaloniaUI.Controls.Common;

    public partial class CablesWindow : MxWindow {
        public CablesWindow() {
            InitializeComponent(true);
        }
    }
}
