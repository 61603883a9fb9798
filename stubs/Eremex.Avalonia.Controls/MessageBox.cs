// Stand-in for the Eremex message box (Eremex.Avalonia.Controls, not served here): a modal Avalonia window
// that waits, in a nested dispatcher frame, for the button the user presses.
using System.Collections.Generic;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Threading;

namespace Eremex.AvaloniaUI.Controls
{
    public enum MessageBoxButtons { OK, OKCancel, YesNo, YesNoCancel }

    public enum MessageBoxIcon { None, Question, Error, Warning, Information }

    public enum MessageBoxResult { None, OK, Cancel, Yes, No }

    public static class MxMessageBox
    {
        public static MessageBoxResult Show(Window? owner = null, string message = "", string caption = "",
            MessageBoxButtons buttons = MessageBoxButtons.OK, MessageBoxIcon icon = MessageBoxIcon.None,
            MessageBoxResult defaultResult = MessageBoxResult.None)
        {
            var result = MessageBoxResult.None;
            var window = new Window
            {
                Title = caption,
                SizeToContent = SizeToContent.WidthAndHeight,
                CanResize = false,
                ShowInTaskbar = false,
                MinWidth = 300,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
            var row = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right, Spacing = 8 };
            foreach (var (answer, text) in Answers(buttons))
            {
                var button = new Button { Content = text, Tag = answer, MinWidth = 80, IsDefault = answer == defaultResult };
                button.Click += (_, _) =>
                {
                    result = answer;
                    window.Close();
                };
                row.Children.Add(button);
            }
            window.Content = new StackPanel
            {
                Margin = new Thickness(16),
                Spacing = 16,
                Children = { new TextBlock { Text = message, TextWrapping = TextWrapping.Wrap, MaxWidth = 420 }, row }
            };

            owner ??= (Application.Current?.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime)?.Windows.LastOrDefault(item => item.IsVisible);
            var frame = new DispatcherFrame();
            window.Closed += (_, _) => frame.Continue = false;
            if (owner is null)
            {
                window.Show();
            }
            else
            {
                _ = window.ShowDialog(owner);
            }
            Dispatcher.UIThread.PushFrame(frame);
            return result;
        }

        private static IEnumerable<(MessageBoxResult, string)> Answers(MessageBoxButtons buttons) => buttons switch
        {
            MessageBoxButtons.OKCancel => [(MessageBoxResult.OK, "ОК"), (MessageBoxResult.Cancel, "Отмена")],
            MessageBoxButtons.YesNo => [(MessageBoxResult.Yes, "Да"), (MessageBoxResult.No, "Нет")],
            MessageBoxButtons.YesNoCancel => [(MessageBoxResult.Yes, "Да"), (MessageBoxResult.No, "Нет"), (MessageBoxResult.Cancel, "Отмена")],
            _ => [(MessageBoxResult.OK, "ОК")]
        };
    }
}
