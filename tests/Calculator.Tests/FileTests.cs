/*
 * Round-trips panel configurations through files in the headless UI. Each test starts a main
 * window and builds panels with the shared add helpers. It then points
 * TestStorageProvider.NextPath at a temp file, so the save or open picker yields that path, and
 * checks the file text or the reopened model. Error paths register a handler that reads the
 * message box text and presses ОК. Close tests queue a message-box answer before calling Close.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.LogicalTree;
using Avalonia.Threading;
using Calculator.Common.Enums;
using Calculator.Models;
using Calculator.ViewModels;
using Xunit;

namespace Calculator.Tests;

public class FileTests
{
    /// <summary>
    /// Each call gives a fresh name under the temp folder; the Guid in N format has no hyphens. The
    /// file is written only when text is given, so a save starts from a path that does not exist
    /// yet.
    /// </summary>
    private static string TempFile(string text = null)
    {
        var path = Path.Combine(Path.GetTempPath(), $"calculator-{Guid.NewGuid():N}.txt");
        if (text is not null)
        {
            File.WriteAllText(path, text);
        }
        return path;
    }

    /// <summary>
    /// Builds a ring with two detectors of length 20 and an isolator. It then selects that
    /// isolator, so the three devices of length 5 go under it as a branch.
    /// </summary>
    private static async Task<PanelConfigurationViewModel> RingWithBranch(MainViewModel viewModel)
    {
        await MainWindowTests.AddPanel(viewModel, "ЦБ-1", isLoop: true);
        var panel = viewModel.SelectedPanel!;
        await DeviceSteps.AddDevices(panel, EDeviceType.IPD_SHA, 2, length: 20);
        await DeviceSteps.AddDevices(panel, EDeviceType.ISO_FP_T);
        panel.SelectedElement = panel.Panel.Channels[0].Children.Last();
        await DeviceSteps.AddDevices(panel, EDeviceType.AM_NO, 3, length: 5);
        return panel;
    }

    [AvaloniaFact]
    public async Task SaveAsThenSave_WriteTheConfigurationAsIndentedJson()
    {
        var (_, viewModel) = TestApp.StartMainWindow();
        // Saving stays disabled until a panel exists.
        Assert.False(viewModel.SaveConfigurationCommand.CanExecute(null));
        await MainWindowTests.AddPanel(viewModel, "ЦБ-1");
        Assert.True(viewModel.SaveConfigurationCommand.CanExecute(null));
        Assert.True(viewModel.SaveCurrentFileConfigurationCommand.CanExecute(null));

        var path = TempFile();
        TestStorageProvider.NextPath = path;
        await viewModel.SaveConfigurationCommand.ExecuteAsync(null);
        var saved = File.ReadAllText(path);
        // A newline followed by two spaces before "Panels" is what shows the JSON is indented.
        Assert.Contains("\n  \"Panels\": [", saved);
        Assert.Contains("\"Name\": \"ЦБ-1\"", saved);
        Assert.Equal(path, viewModel.FilePath);

        // With no picked path, the plain save has to write to the remembered FilePath, and the
        // next read confirms it did.
        TestStorageProvider.NextPath = null;
        viewModel.Panels[0].Panel.Name = "ЦБ-2";
        viewModel.SaveCurrentFileConfigurationCommand.Execute(null);
        // Execute starts the command without awaiting it, so the queued dispatcher jobs are run
        // before the file is read.
        Dispatcher.UIThread.RunJobs();
        Assert.Contains("\"Name\": \"ЦБ-2\"", File.ReadAllText(path));

        // The file's folder is gone: saving says it could not, and the program goes on.
        var folder = Directory.CreateTempSubdirectory("calculator-").FullName;
        TestStorageProvider.NextPath = Path.Combine(folder, "config.txt");
        await viewModel.SaveConfigurationCommand.ExecuteAsync(null);
        // Removing the folder after the save-as leaves FilePath pointing into a folder that no
        // longer exists.
        Directory.Delete(folder, true);
        TestStorageProvider.NextPath = null;
        string message = null;
        // The handler joins the text of every TextBlock in the message box into one string, then
        // dismisses the box.
        TestApp.OnDialog<Window>(box =>
        {
            message = string.Join(" ", box.GetLogicalDescendants().OfType<TextBlock>().Select(text => text.Text));
            TestApp.Press(box, "ОК");
        });
        viewModel.SaveCurrentFileConfigurationCommand.Execute(null);
        Dispatcher.UIThread.RunJobs();
        Assert.Contains("Не удалось сохранить файл", message);
    }

    [AvaloniaFact]
    public async Task Open_BringsBackPanelsDevicesBranchesCablesAndValues()
    {
        var (window, viewModel) = TestApp.StartMainWindow();
        var before = await RingWithBranch(viewModel);
        var path = TempFile();
        TestStorageProvider.NextPath = path;
        await viewModel.SaveConfigurationCommand.ExecuteAsync(null);

        // A second window with its own view model opens the file, so it shares nothing with the
        // window that saved it.
        var (newWindow, opened) = TestApp.StartMainWindow();
        await opened.OpenConfigurationCommand.ExecuteAsync(newWindow);

        var panel = Assert.Single(opened.Panels);
        Assert.Equal("ЦБ-1", panel.Name);
        var ring = panel.Panel.Channels.Single();
        Assert.Equal([EDeviceType.IPD_SHA, EDeviceType.IPD_SHA, EDeviceType.ISO_FP_T], ring.Children.Select(device => device.Name));
        var branch = ring.Children.Last();
        Assert.Equal(3, branch.Children.Count);
        // Parent links come back too: branch devices point at the isolator, and ring devices point
        // at the ring.
        Assert.All(branch.Children, child => Assert.Same(branch, child.SublineRootElement));
        Assert.Same(ring, ring.Children[0].SublineRootElement);
        // The device's cable must be found in the reopened configuration's cable list. The
        // computed values are then compared against the panel that was saved.
        Assert.Contains(ring.Children[0].Cable, opened.CurrentConfiguration.Cables);
        Assert.Equal(before.LineICommon, panel.LineICommon);
        Assert.Equal(before.LineRCommon, panel.LineRCommon);
        Assert.Equal(before.Voltage, panel.Voltage);
        Assert.Equal(before.CountAddress, panel.CountAddress);
        Assert.Equal(path, opened.FilePath);
    }

    [AvaloniaFact]
    public async Task Open_AFileThatIsNotAConfiguration_SaysItCannotOpenIt()
    {
        var (window, viewModel) = TestApp.StartMainWindow();
        await MainWindowTests.AddPanel(viewModel, "ЦБ-1");
        TestStorageProvider.NextPath = TempFile("это не конфигурация");
        string message = null;
        TestApp.OnDialog<Window>(box =>
        {
            message = string.Join(" ", box.GetLogicalDescendants().OfType<TextBlock>().Select(text => text.Text));
            TestApp.Press(box, "ОК");
        });

        await viewModel.OpenConfigurationCommand.ExecuteAsync(window);

        Assert.Contains("Не удалось открыть файл", message);
        // The failed open leaves the existing panel in place.
        Assert.Equal("ЦБ-1", Assert.Single(viewModel.Panels).Name);
    }

    [AvaloniaFact]
    public async Task Closing_AsksToSaveChanges_CancelStays_NoCloses_YesSavesAndCloses()
    {
        var (window, viewModel) = TestApp.StartMainWindow();
        await MainWindowTests.AddPanel(viewModel, "ЦБ-1");
        TestStorageProvider.NextPath = TempFile();
        await viewModel.SaveConfigurationCommand.ExecuteAsync(null);
        // Adding a second panel after the save leaves the window holding unsaved changes.
        await MainWindowTests.AddPanel(viewModel, "ЦБ-2");

        // The answer is queued before Close raises the prompt. Отмена keeps the window open.
        TestApp.AnswerMessageBox("Отмена");
        window.Close();
        Assert.True(window.IsVisible);

        // Да saves to FilePath and closes, so the file then holds the second panel.
        TestApp.AnswerMessageBox("Да");
        window.Close();
        Assert.False(window.IsVisible);
        Assert.Contains("ЦБ-2", File.ReadAllText(viewModel.FilePath));

        (window, viewModel) = TestApp.StartMainWindow();
        // This window was never saved, and answering Нет closes it without writing.
        await MainWindowTests.AddPanel(viewModel, "ЦБ-3");
        TestApp.AnswerMessageBox("Нет");
        window.Close();
        Assert.False(window.IsVisible);
    }

    [AvaloniaFact]
    public async Task Closing_AnUnchangedSavedFile_ClosesWithoutAsking_AFileThatCannotBeReadAsks()
    {
        var (window, viewModel) = TestApp.StartMainWindow();
        await MainWindowTests.AddPanel(viewModel, "ЦБ-1");
        TestStorageProvider.NextPath = TempFile();
        await viewModel.SaveConfigurationCommand.ExecuteAsync(null);

        // No answer is queued here, because a saved and unchanged file closes with no prompt.
        window.Close();

        Assert.False(window.IsVisible);

        // The saved file can no longer be read: closing asks, as for unsaved changes.
        (window, viewModel) = TestApp.StartMainWindow();
        await MainWindowTests.AddPanel(viewModel, "ЦБ-1");
        TestStorageProvider.NextPath = TempFile();
        await viewModel.SaveConfigurationCommand.ExecuteAsync(null);
        File.Delete(viewModel.FilePath);
        TestApp.AnswerMessageBox("Отмена");
        window.Close();
        Assert.True(window.IsVisible);
    }
}
