using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Calculator.Modules.Data;
using Calculator.ViewModels;

namespace Calculator.Views;

public partial class PanelConfiguration : UserControl
{
	public PanelConfiguration()
	{
		InitializeComponent();
	}

}
