/*
 * Lets the user set one shared "addresses used" value for a group of devices, capped by the
 * addresses left under the global limit and by the smallest device capacity. The constructor
 * computes the free budget, derives the cap and preselects it; the command writes the value to
 * every device and closes the window with true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Avalonia.Controls;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Calculator.Common.Items;
using Calculator.Models;

namespace Calculator.ViewModels;

public partial class ChangeUsedAddressesCountWindowViewModel : ViewModelBase
{
    private readonly int addressesAvailable;
    private readonly List<Device> devices;

    [ObservableProperty]
    private int currentAddressCount;

    [ObservableProperty]
    private List<string> devicesNames;

    [ObservableProperty]
    private int maximumAddressesPerDeviceAvailable;

    [ObservableProperty]
    private int newAddressCount;

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(ChangeUsedAddressesCountCommand))]
    private int newAddressedUsedValue;

    public ChangeUsedAddressesCountWindowViewModel(List<Device> devices, int currentAddressCount)
    {
        this.devices = devices;
        CurrentAddressCount = currentAddressCount;
        // Only addresses held outside these devices count against the limit, e.g. limit 100, total
        // 40, these devices using 10 leaves 70.
        addressesAvailable =
            ValidationParameterLimits.LimitDevices - (currentAddressCount - devices.Sum(device => device.AddressesUsed));
        // Must run after addressesAvailable is set, since it reads it.
        GetMaxAddressesAllowed();

        NewAddressedUsedValue = MaximumAddressesPerDeviceAvailable;
        DevicesNames = devices.Select(device => device.NameString).ToList();
    }

    [RelayCommand(CanExecute = nameof(CanChangeAddressesUsed))]
    private void ChangeUsedAddressesCount(Window window)
    {
        foreach (var device in devices)
        {
            device.AddressesUsed = NewAddressedUsedValue;
        }

        window.Close(true);
    }

    private void GetMaxAddressesAllowed()
    {
        var maxDeviceAddressesAllowed = devices.Select(device => device.DeviceItem.CountAddress)
            .Min();
        // Integer division: 70 shared by 3 devices gives 23 each.
        MaximumAddressesPerDeviceAvailable = Math.Min(addressesAvailable / devices.Count,
            maxDeviceAddressesAllowed
        );
    }

    private bool CanChangeAddressesUsed()
    {
        return NewAddressedUsedValue * devices.Count <= addressesAvailable;
    }

    partial void OnNewAddressedUsedValueChanged(int oldValue, int newValue)
    {
        // Projected total, e.g. 40 - 10 + 23 * 3 = 99.
        NewAddressCount = currentAddressCount - devices.Sum(device => device.AddressesUsed) +
                          (NewAddressedUsedValue * devices.Count);
    }
}
