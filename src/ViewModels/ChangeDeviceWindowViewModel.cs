/*
 * Changes a device's type and the number of addresses it uses, keeping the address count within
 * the type's range and the panel-wide total within the device limit.
 */
using Calculator.Common.Enums;
using Calculator.Common.Items;
using Calculator.Models;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Eremex.AvaloniaUI.AvaloniaCompiler.AutoViewLocator.Infrastructure;
using Avalonia.Controls;

namespace Calculator.ViewModels;

[ViewModelSuffix("WindowViewModel")]
[ViewSuffix("Window")]
public partial class ChangeDeviceWindowViewModel : ViewModelBase
{
    public ChangeDeviceWindowViewModel(Device device, int occupiedAddresses)
    {
        _occupiedAddresses = occupiedAddresses;
        Device = device;
    }

    public Device Device { get; }
    
    [ObservableProperty] private int _maxAddress;
    
    [ObservableProperty] private int _minAddress;
    
    [ObservableProperty, NotifyCanExecuteChangedFor(nameof(UpdateCommand))]
    private EDeviceType? _newDeviceType;
    
    [ObservableProperty, NotifyCanExecuteChangedFor(nameof(UpdateCommand))]
    private int _usedAddress;

    partial void OnNewDeviceTypeChanged(EDeviceType? value)
    {
        // A type with addresses allows 1 to CountAddress and one without allows only 0; for
        // example CountAddress 4 gives 1..4, and the used count resets to the minimum.
        MinAddress = NewDeviceType.HasValue ? DeviceItem.DeviceItems[NewDeviceType.Value].CountAddress > 0 ? 1 : 0 : 0;
        MaxAddress = NewDeviceType.HasValue ? DeviceItem.DeviceItems[NewDeviceType.Value].CountAddress : 0;
        UsedAddress = MinAddress;
    }

    [RelayCommand(CanExecute = nameof(CanUpdate))]
    private void Update(Window window)
    {
        Device.Name = NewDeviceType!.Value;
        Device.AddressesUsed = UsedAddress;
        window.Close(true);
    }

    private readonly int _occupiedAddresses;

    /// <summary>
    /// Treats _occupiedAddresses as including this device's current addresses: with 120 occupied, 2
    /// used now and 4 chosen, the new total is 4 - 2 + 120 = 122, which is checked against the
    /// limit.
    /// </summary>
    private bool CanUpdate() => NewDeviceType != null && UsedAddress - Device.AddressesUsed + _occupiedAddresses <= ValidationParameterLimits.LimitDevices;
}
