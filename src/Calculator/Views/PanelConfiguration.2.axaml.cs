using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace Calculator.Views;

public partial class PanelConfiguration : UserControl
{
    public PanelConfiguration()
    {
        InitializeComponent();
    }
}
