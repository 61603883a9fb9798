/*
 * Exercises the main window through its view model in the headless UI. Panels are added through
 * the add-panel dialog, removed, copied and pasted, and filtered by name. The about dialog, the
 * theme switch and the exit command are also checked. AddPanel is shared with the file and panel
 * tests, which build on the panels it creates.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.LogicalTree;
using Avalonia.Styling;
using Avalonia.Threading;
using Avalonia.VisualTree;
using Calculator.Common.Enums;
using Calculator.ViewModels;
using Calculator.Views;
using Eremex.AvaloniaUI.Controls.Editors;
using Eremex.AvaloniaUI.Controls.TreeList;
using Xunit;

namespace Calculator.Tests;

public class MainWindowTests
{
    /// <summary>
    /// Registers a handler for the add-panel dialog before running the command that shows it. The
    /// handler types the description, sets the ring switch and presses Добавить.
    /// </summary>
    public static async Task AddPanel(MainViewModel viewModel, string description, bool isLoop = false)
    {
        TestApp.OnDialog<AddPanelWindow>(dialog =>
        {
            TestApp.Find<TextEditor>(dialog).Text = description;
            TestApp.Find<ToggleSwitch>(dialog).IsChecked = isLoop;
            TestApp.Press(dialog, "Добавить");
        });
        await viewModel.AddPanelCommand.ExecuteAsync(null);
    }

    [AvaloniaFact]
    public async Task AddPanel_RingHasOneLineAndOtherwiseTwo_AndItsViewIsShown()
    {
        var (window, viewModel) = TestApp.StartMainWindow();

        await AddPanel(viewModel, "ЦБ кольцо", isLoop: true);
        await AddPanel(viewModel, "ЦБ линии");

        Assert.Equal(["ЦБ кольцо", "ЦБ линии"], viewModel.Panels.Select(panel => panel.Name));
        // A ring panel gets the single LineRing channel, and any other panel gets Line1 and Line2.
        Assert.Equal([ELineName.LineRing], viewModel.Panels[0].Panel.Channels.Select(channel => channel.Name));
        Assert.Equal([ELineName.Line1, ELineName.Line2], viewModel.Panels[1].Panel.Channels.Select(channel => channel.Name));
        // The latest panel becomes selected, and its view is the one PanelConfiguration in the
        // window.
        Assert.Same(viewModel.Panels[1], viewModel.SelectedPanel);
        Assert.Same(viewModel.SelectedView, window.GetLogicalDescendants().OfType<PanelConfiguration>().Single());
        Assert.Equal(2, viewModel.CurrentConfiguration.Panels.Count);
    }

    [AvaloniaFact]
    public async Task RemovePanel_YesRemovesIt_NoKeepsIt()
    {
        var (_, viewModel) = TestApp.StartMainWindow();
        await AddPanel(viewModel, "ЦБ");

        // The queued answer Нет cancels the removal. RunJobs lets the command's confirmation
        // finish before the panels are counted.
        TestApp.AnswerMessageBox("Нет");
        viewModel.RemovePanelCommand.Execute(null);
        Dispatcher.UIThread.RunJobs();
        Assert.Single(viewModel.Panels);

        TestApp.AnswerMessageBox("Да");
        viewModel.RemovePanelCommand.Execute(null);
        Dispatcher.UIThread.RunJobs();
        Assert.Empty(viewModel.Panels);
        // Removal takes the panel out of both the view model list and the configuration, and
        // leaves nothing selected.
        Assert.Empty(viewModel.CurrentConfiguration.Panels);
        Assert.Null(viewModel.SelectedPanel);
    }

    [AvaloniaFact]
    public async Task CopyPastePanel_GivesAnIndependentCopy_AtMost63Panels()
    {
        var (_, viewModel) = TestApp.StartMainWindow();
        await AddPanel(viewModel, "ЦБ");
        var original = viewModel.Panels[0].Panel;

        viewModel.CopyPanelCommand.Execute(null);
        viewModel.PastePanelCommand.Execute(null);

        var copy = viewModel.Panels[1].Panel;
        // The paste is a deep copy: the panel and its channel are new objects, and renaming the
        // copy leaves the original's name unchanged.
        Assert.NotSame(original, copy);
        Assert.Equal(original.Name, copy.Name);
        Assert.NotSame(original.Channels[0], copy.Channels[0]);
        copy.Name = "Другой";
        Assert.Equal("ЦБ", original.Name);

        // Pasting repeats until the command disables itself. At the limit of 63 panels, adding is
        // disabled as well.
        while (viewModel.PastePanelCommand.CanExecute(null))
        {
            viewModel.PastePanelCommand.Execute(null);
        }
        Assert.Equal(63, viewModel.Panels.Count);
        Assert.False(viewModel.AddPanelCommand.CanExecute(null));
    }

    [AvaloniaFact]
    public async Task SearchPanel_FiltersThePanelListByName()
    {
        var (window, viewModel) = TestApp.StartMainWindow();
        await AddPanel(viewModel, "Корпус А");
        await AddPanel(viewModel, "Корпус Б");
        // Layout is run so that the templated search box is in the visual tree.
        window.UpdateLayout();

        // Lower-case б matches Корпус Б but not Корпус А, so the filter ignores case.
        window.GetVisualDescendants().OfType<ButtonEditor>().Single().Text = "б";

        var list = TestApp.Find<ListBox>(TestApp.Find<TreeViewControl>(window));
        Assert.Equal(["Корпус Б"], list.Items.Cast<PanelConfigurationViewModel>().Select(panel => panel.Name));
    }

    [AvaloniaFact]
    public async Task About_ShowsVersionAndCompany_AndCloses()
    {
        var (_, viewModel) = TestApp.StartMainWindow();
        string texts = null;
        AboutWindow shown = null;
        TestApp.OnDialog<AboutWindow>(about =>
        {
            shown = about;
            // Layout runs first so that the dialog's templated text blocks exist before they are
            // read.
            about.UpdateLayout();
            texts = string.Join("|", about.GetVisualDescendants().OfType<TextBlock>().Select(text => text.Text));
            TestApp.Press(about, "Закрыть");
        });

        await viewModel.ShowAboutWindowCommand.ExecuteAsync(null);

        Assert.Contains("Версия 1.0.0.0", texts);
        Assert.Contains("ZALMEFEN-Systems", texts);
        // Pressing Закрыть hides the dialog.
        Assert.False(shown.IsVisible);
    }

    [AvaloniaFact]
    public void ThemeSwitch_TurnsTheProgramDarkAndLight()
    {
        var (window, _) = TestApp.StartMainWindow();
        var themes = window.GetLogicalDescendants().OfType<SegmentedEditor>().Single();

        // Index 1 of the segmented editor selects the dark variant for the whole application, and
        // index 0 selects the light one.
        themes.SelectedIndex = 1;
        Assert.Equal(ThemeVariant.Dark, Application.Current!.ActualThemeVariant);

        themes.SelectedIndex = 0;
        Assert.Equal(ThemeVariant.Light, Application.Current!.ActualThemeVariant);
    }

    [AvaloniaFact]
    public void Exit_ClosesTheMainWindow()
    {
        var (window, viewModel) = TestApp.StartMainWindow();

        // The window is passed as the command parameter, and the command closes it.
        viewModel.ExitCommand.Execute(window);

        Assert.False(window.IsVisible);
    }
}
