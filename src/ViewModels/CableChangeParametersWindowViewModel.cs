/*
 * Edits the cable type and line length for one channel of a panel and everything beneath it, and
 * can also rename the panel. The constructor picks a channel and a starting cable, and picking
 * another channel later resets the cable choice. The change command runs only when at least one
 * edit is requested. It walks the channel's descendant devices recursively, also sets the panel's
 * own cable and length when the channel is the ring line, and closes the window with true.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Eremex.AvaloniaUI.AvaloniaCompiler.AutoViewLocator.Infrastructure;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using Calculator.Models.Base;
using Calculator.Models;
using Calculator.Common.Enums;

namespace Calculator.ViewModels;

[ViewSuffix("Window")]
[ViewModelSuffix("WindowViewModel")]
public partial class CableChangeParametersWindowViewModel : ViewModelBase
{
    public CableChangeParametersWindowViewModel(Panel panel, ObservableCollection<Cable> cables, PanelChild? currentChannel)
    {
        CurrentPanel = panel;
        // A non-null currentChannel must be a Channel or the cast throws; without one the panel's
        // first channel is used, so the panel needs at least one channel.
        SelectedChannel = currentChannel != null ? (Channel)currentChannel : CurrentPanel.Channels.First();
        PanelName = CurrentPanel.Name;
        Cables = cables;
        // Setting SelectedChannel above runs OnSelectedChannelChanged while Cables is still null,
        // so the cable is chosen again here once the list exists.
        Cable = SelectedChannel?.LastAddedCableItem == null ? Cables.First() : SelectedChannel.LastAddedCableItem;
    }

    [ObservableProperty] private double _lineLength = 1;
    [ObservableProperty] private Cable _cable;
    [ObservableProperty, NotifyCanExecuteChangedFor(nameof(ChangeCableCommand))] private string _panelName;
    [ObservableProperty] private Channel _selectedChannel;
    [ObservableProperty, NotifyCanExecuteChangedFor(nameof(ChangeCableCommand))] private bool _shouldChangeCableLength;
    [ObservableProperty, NotifyCanExecuteChangedFor(nameof(ChangeCableCommand))] private bool _shouldChangeCableType;

    [RelayCommand(CanExecute = nameof(CanChangeCable))]
    private void ChangeCable(Avalonia.Controls.Window window)
    {
        if (PanelName != CurrentPanel.Name)
        {
            CurrentPanel.Name = PanelName;
        }

        ChangeCableWithChildrenDevices(SelectedChannel);

        // Only the ring line also carries the panel-level cable and length.
        if (SelectedChannel.Name == ELineName.LineRing)
        {
            if (ShouldChangeCableType)
            {
                CurrentPanel.Cable = Cable;
            }

            if (ShouldChangeCableLength)
            {
                CurrentPanel.LineLength = LineLength;
            }
        }

        window.Close(true);
    }

    public ObservableCollection<Cable> Cables { get; }
    public Panel CurrentPanel { get; }

    /// <summary>
    /// Enabled when a type or length change is ticked or the name was edited; those three
    /// properties re-evaluate it whenever they change.
    /// </summary>
    private bool CanChangeCable()
    {
        return ShouldChangeCableType || ShouldChangeCableLength || PanelName != CurrentPanel.Name;
    }

    private void ChangeCableWithChildrenDevices(PanelChild source)
    {
        foreach (var device in source.Children)
        {
            if (ShouldChangeCableType)
            {
                device.Cable = Cable;
            }

            if (ShouldChangeCableLength)
            {
                device.LineLength = LineLength;
            }

            if (device.Children.Any())
            {
                ChangeCableWithChildrenDevices(device);
            }
        }
    }

    partial void OnSelectedChannelChanged(Channel oldValue, Channel newValue)
    {
        Cable = newValue.LastAddedCableItem ?? Cables?.First();
    }
}
