/*
 * Manages the configuration's cable list in a grid: adding cables, deleting the selected one and
 * recalculating every panel view model when a resistivity cell is edited. Deletion asks for
 * confirmation and moves every panel and device that used the cable onto another cable. Only then
 * does it remove the cable and recalculate, so nothing is left pointing at a cable that is no
 * longer in the list.
 */
using System.Collections.Generic;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Calculator.Models;
using Calculator.Common.Extensions;
using Eremex.AvaloniaUI.AvaloniaCompiler.AutoViewLocator.Infrastructure;
using Eremex.AvaloniaUI.Controls;
using Eremex.AvaloniaUI.Controls.DataGrid;

namespace Calculator.ViewModels;

[ViewSuffix("Window")]
[ViewModelSuffix("WindowViewModel")]
public partial class CablesWindowViewModel : ViewModelBase
{
    private readonly Configuration _configuration;
    private readonly IEnumerable<PanelConfigurationViewModel> _panels;

    public CablesWindowViewModel(Configuration configuration, IEnumerable<PanelConfigurationViewModel> panels)
    {
        _configuration = configuration;
        _panels = panels;
    }

    public Configuration Configuration => _configuration;

    [ObservableProperty, NotifyCanExecuteChangedFor(nameof(RemoveLineCommand))]
    private Cable _selectedCable;

    [RelayCommand]
    private void AddLine()
    {
        Configuration.Cables.Add(new Cable());
        // Adding raises the count, which can enable deletion, so the remove command re-checks
        // CanRemoveCable.
        RemoveLineCommand.NotifyCanExecuteChanged();
    }

    [RelayCommand(CanExecute = nameof(CanRemoveCable))]
    private void RemoveLine()
    {
        var result = MxMessageBox.Show(null, "Вы действительно хотите удалить выбранный кабель?", "Удалить",
            MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxResult.Yes);
        if (result is not MessageBoxResult.Yes)
        {
            return;
        }

        // The replacement is the first cable in list order that is not the selected one; with
        // cables A, B, C and B selected, every user of B moves to A.
        var firstCable = _configuration.Cables.First(item => item != SelectedCable);
        if (firstCable == null)
        {
            return;
        }

        _configuration.Panels.ForEachM(item =>
        {
            if (item.Cable == SelectedCable)
            {
                item.Cable = firstCable;
            }

            item.Channels.ForEachM(it =>
            {
                foreach (var child in it.Children)
                {
                    SetCableToChild(child);
                }
            });
        });

        Configuration.Cables.Remove(SelectedCable);
        _panels.ForEachM(item => item.Calc());

        // Recursively replaces the cable on a device and on all its descendants, at any depth.
        void SetCableToChild(Device device)
        {
            if (device.Cable == SelectedCable)
            {
                device.Cable = firstCable;
            }

            if (!device.Children.Any())
            {
                return;
            }

            foreach (var child in device.Children)
            {
                SetCableToChild(child);
            }
        }
    }

    [RelayCommand]
    private void GridCellValueChanged(DataGridCellEventArgsBase e)
    {
        if (e.Column.FieldName == nameof(Cable.Resistivity))
        {
            _panels.ForEachM(item => item.Calc());
        }
    }

    /// <summary>
    /// At least one cable must remain after a deletion.
    /// </summary>
    private bool CanRemoveCable() => Configuration.Cables.Count > 1;
}
