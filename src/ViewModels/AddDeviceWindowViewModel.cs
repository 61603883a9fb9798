/*
 * Backs the dialog that adds devices under a panel element. The user picks a device type, a count,
 * the addresses each device uses, a cable and a length. Add appends that many identical devices to
 * the parent's children and closes the window with true. countAddress is the number of addresses
 * already in use, and both MaxCount and CanAdd keep the total within
 * ValidationParameterLimits.LimitDevices. A given channel seeds the cable and length and is
 * updated after adding.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Avalonia.Controls;
using Calculator.Common.Enums;
using Calculator.Common.Items;
using Calculator.Models;
using Calculator.Models.Base;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace Calculator.ViewModels;

public partial class AddDeviceWindowViewModel : ViewModelBase
{
    private readonly PanelChild parent;
    private readonly int countAddress;
    private readonly Channel? channel;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(DeviceItem))]
    [NotifyPropertyChangedFor(nameof(IsFaultProtectionVisible))]
    [NotifyCanExecuteChangedFor(nameof(AddCommand))]
    private EDeviceType? selectedDeviceType;

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(AddCommand))]
    private int count = 1;

    [ObservableProperty]
    private int maxCount;

    [ObservableProperty]
    private int minAddress;

    [ObservableProperty]
    private int maxAddress;

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(AddCommand))]
    private int startAddress;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(TotalResistance))]
    [NotifyCanExecuteChangedFor(nameof(AddCommand))]
    private Cable selectedCable;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(TotalResistance))]
    private double cableLength = 1;

    public AddDeviceWindowViewModel(PanelChild parent, int countAddress, Channel? channel, ObservableCollection<Cable> cables)
    {
        this.parent = parent;
        this.countAddress = countAddress;
        this.channel = channel;
        Cables = cables;
        // Falls back to the first cable when there is no channel or it has no last cable; an empty
        // Cables list throws here.
        SelectedCable = channel?.LastAddedCableItem ?? Cables.First();

        // With a null channel the lifted comparison is false, so the default length of 1 stays.
        if (channel?.LastAddedCableLength > 0)
        {
            CableLength = channel.LastAddedCableLength;
        }

        MaxCount = ValidationParameterLimits.LimitDevices - countAddress;
    }

    public ObservableCollection<Cable> Cables { get; }

    public DeviceItem? DeviceItem => SelectedDeviceType.HasValue ? DeviceItem.DeviceItems[SelectedDeviceType.Value] : null;

    public bool IsFaultProtectionVisible => DeviceItem?.HasIKZ == true;

    public double TotalResistance => Math.Round(CableLength * (SelectedCable?.Resistivity ?? 0), 4);

    partial void OnSelectedDeviceTypeChanged(EDeviceType? value)
    {
        // A type without addresses gets the range 0 to 0; any other type gets 1 up to its address
        // count. Changing StartAddress recomputes MaxCount.
        MinAddress = DeviceItem?.CountAddress > 0 ? 1 : 0;
        MaxAddress = DeviceItem?.CountAddress ?? 0;
        StartAddress = MinAddress;
    }

    partial void OnStartAddressChanged(int value)
    {
        // Free addresses divided by addresses per device, rounded down: 20 free at 3 each gives 6.
        // With 0 addresses per device, the count is capped at the limit itself.
        MaxCount = value > 0 ? (ValidationParameterLimits.LimitDevices - countAddress) / value : ValidationParameterLimits.LimitDevices;
    }

    [RelayCommand(CanExecute = nameof(CanAdd))]
    private void Add(Window window)
    {
        for (var i = 0; i < Count; i++)
        {
            parent.Children.Add(new Device
            {
                Name = SelectedDeviceType!.Value,
                Cable = SelectedCable,
                LineLength = CableLength,
                AddressesUsed = StartAddress,
                SublineRootElement = parent
            });
        }

        if (channel is not null)
        {
            channel.LastAddedCableItem = SelectedCable;
            channel.LastAddedCableLength = CableLength;
        }

        window.Close(true);
    }

    /// <summary>
    /// Keeps the same budget as MaxCount: 10 addresses in use plus 2 devices at 3 each needs 16
    /// within the limit.
    /// </summary>
    private bool CanAdd() =>
        SelectedDeviceType.HasValue && SelectedCable is not null && Count > 0 &&
        countAddress + Count * StartAddress <= ValidationParameterLimits.LimitDevices;
}
