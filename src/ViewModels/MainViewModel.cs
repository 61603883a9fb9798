/*
 * Main window view model for a calculator that edits a set of panel configurations, each with a
 * cable list, saved as indented JSON text files. A loaded or created Configuration is the model;
 * each of its panels gets a PanelConfigurationViewModel, kept in Panels, and a cached
 * PanelConfiguration view, kept in the views dictionary, and selecting a panel swaps the shown
 * view. Commands open, save, add, remove, copy and paste panels, and toggle the theme. On closing,
 * the current configuration is compared with the file on disk to decide whether to offer a save.
 * The panels can also be exported through a report layout to PDF or XLSX.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Controls.Shapes;
using Avalonia.Platform;
using Avalonia.Platform.Storage;
using Avalonia.Styling;
using Avalonia.Threading;
using Calculator.Assets.Languages;
using Calculator.Common;
using Calculator.Common.Enums;
using Calculator.Common.Enums.Extensions;
using Calculator.Common.Items;
using Calculator.Models;
using Calculator.Views;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DevExpress.DataAccess.Json;
using DevExpress.XtraReports.UI;
using Eremex.AvaloniaUI.Controls;
using Eremex.AvaloniaUI.Controls.Common;
using EremexControls = Eremex.AvaloniaUI.Controls;
using Newtonsoft.Json;

namespace Calculator.ViewModels;

public partial class MainViewModel : ViewModelBase
{
    /// <summary>
    /// Changing the path re-evaluates both save commands, because CanSave depends on it.
    /// </summary>
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(SaveCurrentFileConfigurationCommand))]
    [NotifyCanExecuteChangedFor(nameof(SaveConfigurationCommand))]
    private string filePath;
    
    [ObservableProperty]
    private string fileName;
    
    /// <summary>
    /// Starts with a default cable list of five line types and their resistivities, so a new
    /// session has cables before any file is opened; OpenConfiguration replaces the whole object.
    /// </summary>
    [ObservableProperty]
    private Configuration currentConfiguration = new()
    {
        Cables = new ObservableCollection<Cable>()
        {
            new()
            {
                Name = ELineType.L0_67.GetNameAttribute(),
                Resistivity = 0.126
            },
            new()
            {
                Name = ELineType.L0_80.GetNameAttribute(),
                Resistivity = 0.0748
            },
            new()
            {
                Name = ELineType.L0_98.GetNameAttribute(),
                Resistivity = 0.051
            },
            new()
            {
                Name = ELineType.L1_1.GetNameAttribute(),
                Resistivity = 0.0376
            },
            new()
            {
                Name = ELineType.L1_4.GetNameAttribute(),
                Resistivity = 0.0252
            },
        } 
    };

    [ObservableProperty]
    private List<ThemeVariantInfo> themeVariants = new()
    {
        new ThemeVariantInfo("Light", ThemeVariant.Light, ResManager.LightThemeToolTip),
        new ThemeVariantInfo("Dark", ThemeVariant.Dark, ResManager.DarkThemeToolTip),
    };

    [ObservableProperty]
    private ThemeVariant selectedThemeVariant = ThemeVariant.Light;

    /// <summary>
    /// Setting the application-wide requested theme restyles every open window, not just this one.
    /// </summary>
    partial void OnSelectedThemeVariantChanged(ThemeVariant value)
    {
        Application.Current.RequestedThemeVariant = value;
    }

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(RemovePanelCommand))]
    [NotifyCanExecuteChangedFor(nameof(CopyPanelCommand))]
    [NotifyCanExecuteChangedFor(nameof(SaveConfigurationCommand))]
    [NotifyCanExecuteChangedFor(nameof(SaveCurrentFileConfigurationCommand))]
    private PanelConfigurationViewModel? selectedPanel;
    
    /// <summary>
    /// Caches one view per panel view model so switching the selection reuses the existing view.
    /// Every entry of Panels must have a key here before it becomes SelectedPanel, because
    /// OnSelectedPanelChanged indexes this dictionary directly.
    /// </summary>
    private readonly Dictionary<PanelConfigurationViewModel, PanelConfiguration> views = new();

    [ObservableProperty]
    private ObservableCollection<PanelConfigurationViewModel> panels = new();

    [ObservableProperty]
    private PanelConfiguration? selectedView;

    /// <summary>
    /// The panel marked by CopyPanel; it stays set after a paste, so it can be pasted repeatedly.
    /// </summary>
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(PastePanelCommand))]
    private PanelConfigurationViewModel? copyViewPanel;

    partial void OnSelectedPanelChanged(PanelConfigurationViewModel? value)
    {
        // Indexing throws if the panel has no cached view; add and paste put the view into the
        // dictionary first for that reason.
        SelectedView = value is not null ? views[value] : null;
    }

    [RelayCommand]
    private async Task OpenConfiguration(MxWindow? window)
    {
        var dlg = new OpenFileDialog
        {
            Filters = new List<FileDialogFilter>()
            {
                new()
                {
                    Name = $"CFG files(*.txt)|*.txt",
                    Extensions = { "txt" }
                }
            }
        };
        var result = await dlg.ShowAsync(window);
        if (result is null) return;

        try
        {
            using StreamReader streamReader = new(new FileStream(result.First(), FileMode.Open), Encoding.UTF8);

            var file = streamReader.ReadToEnd();
            var configuration = JsonConvert.DeserializeObject<Configuration>(file);
            // A null result from deserialization is turned into an exception so it reaches the
            // same error message as a read or parse failure.
            if (configuration is null) throw new Exception();

            // Both collections are cleared before the new model is assigned, so no view model from
            // the previous file is left pointing at an unloaded panel.
            Panels.Clear();
            views.Clear();
            CurrentConfiguration = configuration;
            
            foreach (var panel in CurrentConfiguration.Panels.Select(
                         currentConfigurationPanel => new PanelConfigurationViewModel(currentConfigurationPanel, CurrentConfiguration.Cables)))
            {
                Panels.Add(panel);
                views[panel] = new PanelConfiguration() {DataContext = panel};
            }

            // TryGetValue is used because SelectedPanel may still refer to a panel from the
            // previous file, which is no longer a key after the clear.
            SelectedView = SelectedPanel is not null && views.TryGetValue(SelectedPanel, out var view) ? view : null;
            FilePath = result.First();
            FileName = result.First();
        }
        catch
        {
            MxMessageBox.Show(null, "Не удалось открыть файл", "ERROR",
                  MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxResult.OK);
        }
    }

    /// <summary>
    /// True when there is a file path or at least one panel; a new session with no path and zero
    /// panels leaves both save commands disabled.
    /// </summary>
    private bool CanSave()
    {
        return !string.IsNullOrEmpty(FilePath) || Panels.Count > 0;
    }

    /// <summary>
    /// Returns the saved path, or an empty string when the dialog is cancelled or writing fails;
    /// SaveConfig uses the empty result to keep the window open.
    /// </summary>
    [RelayCommand(CanExecute = nameof(CanSave))]
    private async Task<string> SaveConfiguration(string? path = null)
    {
        if (string.IsNullOrEmpty(path))
        {
            var dlg = new SaveFileDialog
            {
                Filters = new List<FileDialogFilter>()
                {
                    new()
                    {
                        Name = $"CFG files(*.txt)|*.txt",
                        Extensions = { "txt" }
                    }
                }
            };
            path = await dlg.ShowAsync((Application.Current?.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime)?.MainWindow);
            if (path is null) return string.Empty;
        }

        try
        {
            // The existing file is deleted first because FileMode.CreateNew throws if the file
            // already exists.
            if (File.Exists(path))
            {
                File.Delete(path);
            }
            using StreamWriter streamWriter = new(new FileStream(path, FileMode.CreateNew) , Encoding.UTF8);
            // PreserveReferencesHandling.Objects gives each serialized object an $id and writes
            // later occurrences of the same object as $ref. CheckConfiguration uses these same
            // settings so its comparison matches byte for byte.
            streamWriter.Write(JsonConvert.SerializeObject(CurrentConfiguration, Formatting.Indented, new JsonSerializerSettings
            {
                PreserveReferencesHandling = PreserveReferencesHandling.Objects
            }));
        }
        catch
        {
            MxMessageBox.Show(null, "Не удалось сохранить файл", "ERROR",
                  MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxResult.OK);
            return string.Empty;
        }

        FilePath = path;
        FileName = path;
        
        return path;
    }

    [RelayCommand(CanExecute = nameof(CanSave))]
    private async void SaveCurrentFileConfiguration()
    {
        // Asks for a path only when none is set yet; otherwise it overwrites the current file
        // without a dialog.
        if (string.IsNullOrEmpty(FilePath))
        {
            var dlg = new SaveFileDialog
            {
                Filters = new List<FileDialogFilter>()
                {
                    new()
                    {
                        Name = $"CFG files(*.txt)|*.txt",
                        Extensions = { "txt" }
                    }
                }
            };
            var path = await dlg.ShowAsync((Application.Current?.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime)?.MainWindow);
            if (path is null) return;

            FilePath = path;
        }

        try
        {
            if (File.Exists(FilePath))
            {
                File.Delete(FilePath);
            }
            using StreamWriter streamWriter = new(new FileStream(FilePath, FileMode.CreateNew) , Encoding.UTF8);
            streamWriter.Write(JsonConvert.SerializeObject(CurrentConfiguration, Formatting.Indented, new JsonSerializerSettings
            {
                PreserveReferencesHandling = PreserveReferencesHandling.Objects
            }));
        }
        catch
        {
            MxMessageBox.Show(null, "Не удалось сохранить файл", "ERROR",
                  MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxResult.OK);
            return;
        }

        // FileName is updated only after the write succeeds.
        FileName = FilePath;
    }
    
    [RelayCommand]
    private void Exit(Window window)
    {
        window.Close();
    }

    [RelayCommand]
    private async Task ShowCables()
    {
        // The dialog gets the live configuration and panel list, so edits made in it act on the
        // same objects this view model holds.
        await ActionManager.ExecuteAndResult<CablesWindow>(EActionManager.WindowDialog, new CablesWindow()
        {
            DataContext = new CablesWindowViewModel(CurrentConfiguration, Panels)
        });
    }
    
    [RelayCommand]
    private async Task ShowAboutWindow()
    {
        await ActionManager.ExecuteAndResult<AboutWindow>(EActionManager.WindowDialog, new AboutWindow()
        {
            DataContext = new AboutWindowViewModel()
        });
    }
    
    [RelayCommand(CanExecute = nameof(CanAddPanel))]
    private async Task AddPanel()
    {
        var result = await ActionManager.ExecuteAndResult<AddPanelWindow>(EActionManager.WindowDialog, new AddPanelWindow()
        {
            DataContext = new AddPanelWindowViewModel(CurrentConfiguration)
        });
        if (!result) return;

        // Takes the last panel in the model as the new one, relying on the dialog having appended
        // it when it returned true.
        var panel = new PanelConfigurationViewModel(CurrentConfiguration.Panels.Last(), CurrentConfiguration.Cables);
        views[panel] = new PanelConfiguration() {DataContext = panel};
        Panels.Add(panel);
        SelectedPanel = Panels.Last();

        // Panels.Count changed, so add and paste are re-checked against the 63-panel cap.
        AddPanelCommand.NotifyCanExecuteChanged();
        PastePanelCommand.NotifyCanExecuteChanged();
    }

    private bool CanAddPanel()
    {
        // Allows adding while fewer than 63 panels exist; at 63 the command is disabled.
        return Panels.Count < 63;
    }
    
    [RelayCommand(CanExecute = nameof(CanRemovePanel))]
    private void RemovePanel()
    {
        var answer = MxMessageBox.Show(null, "Вы действительно хотите удалить данный ЦБ?", "Удалить",
            MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxResult.Yes);
        if (answer != MessageBoxResult.Yes)
        {
            return;
        }

        // The removal is queued on the UI thread after the confirmation box returns. The cached
        // view, the model panel and the view model are removed in that order, then the first
        // remaining panel, or null when none is left, becomes selected.
        Dispatcher.UIThread.Post(() =>
        {
            views.Remove(SelectedPanel!);
            CurrentConfiguration.Panels.Remove(SelectedPanel!.Panel);
            Panels.Remove(SelectedPanel);
            SelectedPanel = Panels.FirstOrDefault();
            AddPanelCommand.NotifyCanExecuteChanged();
            PastePanelCommand.NotifyCanExecuteChanged();
        });
    }

    private bool CanRemovePanel => SelectedPanel is not null;

    [RelayCommand(CanExecute = nameof(CanCopy))]
    private void CopyPanel()
    {
        CopyViewPanel = SelectedPanel;
    }

    private bool CanCopy()
    {
        return SelectedPanel is not null;
    }

    [RelayCommand(CanExecute = nameof(CanPaste))]
    private void PastePanel()
    {
        // Cloning gives the pasted panel its own model object, so editing the copy does not change
        // the source panel.
        var panel = CopyViewPanel!.Panel.Clone();
        
        CurrentConfiguration.Panels.Add(panel);
        var viewModel = new PanelConfigurationViewModel(CurrentConfiguration.Panels.Last(), CurrentConfiguration.Cables);
        views[viewModel] = new PanelConfiguration() {DataContext = viewModel};
        Panels.Add(viewModel);
        SelectedPanel = Panels.Last();

        AddPanelCommand.NotifyCanExecuteChanged();
        PastePanelCommand.NotifyCanExecuteChanged();
    }

    private bool CanPaste()
    {
        return CopyViewPanel is not null && Panels.Count < 63;
    }

    [RelayCommand]
    private async Task Closing(WindowClosingEventArgs e)
    {
        // Three cases: with a saved file, closing is silent when the file already matches the
        // current state, and a save is offered otherwise. Without a file, a save is offered only
        // when at least one panel exists. With neither, the window just closes.
        if (!string.IsNullOrEmpty(FilePath))
        {
            if (CheckConfiguration())
            {
                return;
            }
            await SaveConfig(e, FilePath);
        }
        else if (CurrentConfiguration.Panels.Any())
        {
            await SaveConfig(e);
        }
    }

    /// <summary>
    /// Answer Cancel keeps the window open, and No leaves e.Cancel unchanged so it closes. Yes
    /// cancels this close, saves, and then closes the main window again only when saving succeeded.
    /// That second close runs Closing again, and since FilePath now matches the file,
    /// CheckConfiguration returns true and the window closes. e.Cancel is set before the first
    /// await, while the closing handler is still running synchronously.
    /// </summary>
    private async Task SaveConfig(CancelEventArgs e, string? path = null)
    {
        var answer =  MxMessageBox.Show(null, "Сохранить изменения?", "INFO",
                        MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxResult.Yes);
        if (answer == MessageBoxResult.Cancel)
        {
            e.Cancel = true;
            return;
        }

        if (answer == MessageBoxResult.Yes)
        {
            e.Cancel = true;
            if (!string.IsNullOrEmpty(await SaveConfiguration(path)))
            {
                (Application.Current?.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime)?.MainWindow
                    ?.Close();
            }
        }
    }

    /// <summary>
    /// Returns true only when the file text equals a fresh serialization made with the save
    /// settings; any read failure counts as changed, so the user is asked.
    /// </summary>
    private bool CheckConfiguration()
    {
        try
        {
            using var streamReader = new StreamReader(new FileStream(FilePath, FileMode.Open), Encoding.UTF8);
            var json = streamReader.ReadToEnd();
            var newJson = JsonConvert.SerializeObject(CurrentConfiguration, Formatting.Indented, new JsonSerializerSettings()
            {
                PreserveReferencesHandling = PreserveReferencesHandling.Objects
            });

            return string.Equals(json, newJson);
        }
        catch
        {
            return false;
        }
    }

    [RelayCommand]
    private async Task PdfReport(TopLevel window)
    {
        // Uses the window's storage provider rather than the older dialogs used for configuration
        // files.
        var storageProvider = window.StorageProvider;
        var file = await storageProvider.SaveFilePickerAsync(new FilePickerSaveOptions()
        {
            Title = "Save a PDF",
            FileTypeChoices = new FilePickerFileType[]
            {
                new("PDF files(*.pdf)")
                {
                    Patterns = new[] { "*.pdf" }
                },
            }
        });
        if (file is null) return;

        // The report is built only after a target file is chosen, so cancelling the picker skips
        // the export.
        var report = GetReport();
        using var ms = new MemoryStream();
        await report.ExportToPdfAsync(ms);
        await SaveReportToFile(ms, file);
    }

    [RelayCommand]
    private async Task XlsxReport(TopLevel window)
    {
        var storageProvider = window.StorageProvider;
        var file = await storageProvider.SaveFilePickerAsync(new FilePickerSaveOptions()
        {
            Title = "Save a XLSX",
            FileTypeChoices = new FilePickerFileType[]
            {
                new("XLSX files(*.xlsx)")
                {
                    Patterns = new[] { "*.xlsx" }
                },
            }
        });
        if (file is null) return;

        var report = GetReport();
        using var ms = new MemoryStream();
        await report.ExportToXlsxAsync(ms);
        await SaveReportToFile(ms, file);
    }

    /// <summary>
    /// Writes the buffered report into the chosen file, then opens it with the system's default
    /// application through the shell.
    /// </summary>
    private static async Task SaveReportToFile(MemoryStream ms, IStorageFile file)
    {
        ms.Position = 0;
        try
        {
            await using (var stream = await file.OpenWriteAsync())
            {
                await stream.WriteAsync(ms.ToArray());
            }
            Process.Start(new ProcessStartInfo(file.Path.LocalPath)
            {
                UseShellExecute = true
            });
        }
        catch (IOException)
        {
            EremexControls.MxMessageBox.Show(null, ResManager.ReportFileIsAlreadyInUseError,
                 ResManager.ErrorMessageBoxTitle, EremexControls.MessageBoxButtons.OK,
                 EremexControls.MessageBoxIcon.Error, MessageBoxResult.None);
        }
        catch (Exception)
        {
            EremexControls.MxMessageBox.Show(null, ResManager.ReportFileUnknownError,
                 ResManager.ErrorMessageBoxTitle, EremexControls.MessageBoxButtons.OK,
                 EremexControls.MessageBoxIcon.Error, MessageBoxResult.None);
        }
    }

    /// <summary>
    /// Each panel view model is projected into a report Configuration and serialized to JSON. That
    /// JSON feeds a JsonDataSource for the layout loaded from the embedded .repx asset.
    /// </summary>
    private XtraReport GetReport()
    {
        var report = new XtraReport();
        using var resStream = AssetLoader.Open(new Uri("avares://Calculator/Assets/Report/Report.repx"));
        var res = JsonConvert.SerializeObject(Panels.Select(item => new Models.Report.Configuration(item)).ToList(),
            Formatting.Indented);
        
        report.LoadLayoutFromXml(resStream, true);
        var dataSource = new JsonDataSource {JsonSource = new CustomJsonSource(res)};
        // Fill loads the JSON data into the source before it is attached to the report.
        dataSource.Fill();
        report.DataSource = dataSource;
        return report;
    }
}
