/*
 * Sets up the main window with its view model and registers a handler that shows a dialog modally,
 * blurring this window until the dialog closes and returning its boolean result.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Calculator.ViewModels;
using Avalonia.Media;
using System.Threading.Tasks;
using Calculator.Common;
using Calculator.Common.Enums;
using Eremex.AvaloniaUI.Controls.Common;

namespace Calculator.Views
{
	public partial class MainWindow : MxWindow
	{
		public MainWindow()
		{
			InitializeComponent();
			DataContext = new MainViewModel();
			ActionManager.Register(EActionManager.WindowDialog, ShowWindowDialog);
		}

		private async Task<bool> ShowWindowDialog(MxWindow dialog)
		{
			Effect = new BlurEffect() { Radius = 5 };
			// Awaits until the dialog closes, with this window as its owner.
			var result = await dialog.ShowDialog<bool>(this);
			Effect = null;
			return result;
		}
	}
}
