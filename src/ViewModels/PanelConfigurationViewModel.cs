/*
 * Drives the panel configuration screen. It holds the panel's channels and their device trees, and
 * recalculates line currents, short-circuit currents, resistances, voltages and cable lengths
 * after the tree or a device value changes. Values above the configured limits are reported
 * through INotifyDataErrorInfo. Selection steers everything: SelectedElement moves
 * SelectedViewElement, which swaps Devices to that element's child collection, so add, paste, move
 * and delete act on the branch being shown. Dialogs, grid and editor events, and drag and drop
 * each end by re-running some of Calc, CalcCountAddress and UpdateNumeric, and Calc itself
 * finishes with Validate and CalcLine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Eremex.AvaloniaUI.Controls;
using Eremex.AvaloniaUI.Controls.DataGrid;
using Eremex.AvaloniaUI.Controls.Editors;
using Eremex.AvaloniaUI.Controls.TreeList;
using Calculator.Common;
using Calculator.Common.Enums;
using Calculator.Common.Helpers;
using Calculator.Common.Items;
using Calculator.Models;
using Calculator.Models.Base;
using Calculator.Views;

namespace Calculator.ViewModels;

public partial class PanelConfigurationViewModel : ViewModelBase, INotifyDataErrorInfo
{
    /// <summary>
    /// Total addresses used by every device in every channel, nested children included, as summed
    /// by CalcCountAddress. Each change re-evaluates whether adding or pasting still fits under
    /// LimitDevices.
    /// </summary>
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(AddDeviceCommand))]
    [NotifyCanExecuteChangedFor(nameof(PasteDevicesCommand))]
    private int countAddress;

    /// <summary>
    /// Ограничение тока в кольце
    /// </summary>
    public double LimitI => ValidationParameterLimits.LimitI;

    /// <summary>
    /// Resistance ceiling that Validate compares with LineRCommon.
    /// </summary>
    public double LimitR => ValidationParameterLimits.LimitR;

    /// <summary>
    /// Voltage ceiling; Validate compares only Voltage with it.
    /// </summary>
    public double LimitV => ValidationParameterLimits.LimitV;

    /// <summary>
    /// Ограничение устройств на линии
    /// </summary>
    public int LimitDevices => ValidationParameterLimits.LimitDevices;

    /// <summary>
    /// Ограничение длины кабеля
    /// </summary>
    public double LimitCableLength => ValidationParameterLimits.LimitLineCableLength;

    /// <summary>
    /// Holds the Children collection of SelectedViewElement itself, assigned in
    /// OnSelectedViewElementChanged, so moving items here reorders the model's own children.
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<Device> devices = [];

    /// <summary>
    /// One entry per distinct cable with the summed length laid on it, rebuilt from scratch by
    /// CalcLine at the end of each Calc.
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<LineInfo> lineInfos = [];

    /// <summary>
    /// Per-line results for Line1 and Line2, written only when the panel is not a loop. The Common
    /// variants hold either the loop figures or the sum of both lines.
    /// </summary>
    [ObservableProperty]
    private double lineI1;

    [ObservableProperty]
    private double lineI2;

    [ObservableProperty]
    private double lineIAlarm1;

    [ObservableProperty]
    private double lineIAlarm2;

    [ObservableProperty]
    private double lineIAlarmCommon;

    [ObservableProperty]
    private double lineICommon;

    /// <summary>
    /// Short-circuit current figures taken from CalcShortCircuit, per line and combined, each
    /// rounded to two decimals.
    /// </summary>
    [ObservableProperty]
    private double lineIKZ1;

    [ObservableProperty]
    private double lineIKZ2;

    [ObservableProperty]
    private double lineIKZAlarm1;

    [ObservableProperty]
    private double lineIKZAlarm2;

    [ObservableProperty]
    private double lineIKZAlarmCommon;

    [ObservableProperty]
    private double lineIKZCommon;

    /// <summary>
    /// Resistances are rounded to three decimals, while currents and voltages keep two.
    /// </summary>
    [ObservableProperty]
    private double lineR1;

    [ObservableProperty]
    private double lineR2;

    [ObservableProperty]
    private double lineRCommon;

    /// <summary>
    /// Copied from Panel.Name at construction and again after the cable dialog in EditCable
    /// confirms.
    /// </summary>
    [ObservableProperty]
    private string name;

    /// <summary>
    /// Напряжение на питающем контроллере
    /// </summary>
    [ObservableProperty]
    private double voltage;

    /// <summary>
    /// Per-line voltages from CalcVoltage.CalcVoltageLine; in open mode Voltage and VoltageAlarm
    /// are their sums.
    /// </summary>
    [ObservableProperty]
    private double voltageLine1;

    [ObservableProperty]
    private double voltageLine2;

    [ObservableProperty]
    private double voltageAlarm;

    [ObservableProperty]
    private double voltageAlarmLine1;

    [ObservableProperty]
    private double voltageAlarmLine2;

    /// <summary>
    /// In loop mode holds the panel's TotalLength, that is the first channel's top-level devices
    /// plus the panel's own LineLength. Otherwise it is the summed length of Line1's top-level
    /// devices only.
    /// </summary>
    [ObservableProperty]
    private double lineCableLength1;

    [ObservableProperty]
    private double lineCableLength2;

    /// <summary>
    /// Display names taken from the first and second channels at construction. Line2Name stays null
    /// when the panel has a single channel.
    /// </summary>
    [ObservableProperty]
    private string line1Name;

    [ObservableProperty]
    private string line2Name;

    /// <summary>
    /// Focused tree node. Its changing hook also moves SelectedViewElement, and its value gates
    /// delete, move up or down and device type change.
    /// </summary>
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(DeleteDeviceCommand))]
    [NotifyCanExecuteChangedFor(nameof(UpDeviceCommand))]
    [NotifyCanExecuteChangedFor(nameof(DownDeviceCommand))]
    [NotifyCanExecuteChangedFor(nameof(ChangeDeviceTypeCommand))]
    private PanelChild selectedElement;

    /// <summary>
    /// The channel or device whose children are shown in Devices. Selecting a device maps to its
    /// SublineRootElement, so this is the branch that contains the focused node.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(Devices))]
    private PanelChild selectedViewElement;

    /// <summary>
    /// Device captured in OnStartDrag. OnDragOver and OnDrop test and move it, since they read only
    /// the target node from their arguments.
    /// </summary>
    private Device dragItem;

    /// <summary>
    /// Multi-selection from the tree. The constructor subscribes to this initial collection, so
    /// adding or removing items refreshes the copy and edit-addresses commands.
    /// </summary>
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(DeleteDeviceCommand))]
    [NotifyPropertyChangedFor(nameof(Devices))]
    private ObservableCollection<PanelChild> selectedElements = [];

    /// <summary>
    /// Devices captured by CopyDevices. The list is replaced as a whole, and the paste command's
    /// state refreshes on that assignment.
    /// </summary>
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(PasteDevicesCommand))]
    private List<Device> copiedDevices = [];

    /// <summary>
    /// Needs at least one channel, because First() and Channels[0] throw on an empty list. Setting
    /// SelectedElement first runs its hook, which fills Devices before any totals are computed.
    /// </summary>
    public PanelConfigurationViewModel(Panel panel, ObservableCollection<Cable> cables)
    {
        Name = panel.Name;
        Panel = panel;
        Cables = cables;
        SelectedElement = Panel.Channels.First();
        SelectedViewElement = Panel.Channels.First();
        Line1Name = Panel.Channels[0].NameString;

        if (Panel.Channels.Count > 1)
        {
            Line2Name = Panel.Channels[1].NameString;
        }

        // Hooked up only after the initial selection is set, so later edits of the selection
        // refresh the commands that read it.
        selectedElements.CollectionChanged += SelectedElements_OnCollectionChanged;
        // The address count has to exist before CanAddDevice or CanPasteDevice are asked. Calc
        // then fills the line figures and errors, and UpdateNumeric numbers the rows of the first
        // channel.
        CalcCountAddress();
        Calc();
        UpdateNumeric();
    }

    public ObservableCollection<Cable> Cables { get; }

    /// <summary>
    /// SelectedElements is changed in place, which raises no property change, so the commands that
    /// read it are refreshed here by hand.
    /// </summary>
    private void SelectedElements_OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        EditUsedAddressesCountCommand.NotifyCanExecuteChanged();
        CopyDevicesCommand.NotifyCanExecuteChanged();
    }

    [RelayCommand(CanExecute = nameof(CanCopyDevice))]
    private void CopyDevices()
    {
        // Keeps references to the selected devices; cloning happens only at paste time.
        CopiedDevices = SelectedElements.OfType<Device>().ToList();
    }

    private bool CanCopyDevice()
    {
        // Copy is disabled when the focus or any selected item is a channel, so only device rows
        // can be copied.
        return SelectedElements.Count > 0 && SelectedElement is not Channel && !SelectedElements.Any(item => item is Channel);
    }

    [RelayCommand(CanExecute = nameof(CanPasteDevice))]
    private void PasteDevices()
    {
        // The target is the focused device when it can hold children and sits directly under a
        // channel; otherwise it is the shown branch.
        var targetElement = GetParentForAddingDevices();

        // A copied device with its own children cannot go under another device, so the paste
        // climbs to the channel. For example, copying a device with two children while a
        // child-holding device is focused puts every copy into the channel.
        if (CopiedDevices.Any(item => item.Children.Count > 0) && targetElement is Device)
        {
            targetElement = GetCurrentChannel();
        }

        foreach (var copiedDevice in CopiedDevices)
        {
            // Each copy comes from Clone with the new parent passed in. The null check skips the
            // paste when there is no target.
            targetElement?.Children.Add(copiedDevice.Clone(targetElement));
        }

        Calc();
        CalcCountAddress();
        UpdateNumeric();
    }

    private bool CanPasteDevice()
    {
        // Paste needs the copied addresses to fit into what remains under LimitDevices. For
        // example, with a limit of 10, 6 addresses used and copies needing 5, the free 4 is less
        // than 5, so paste is disabled.
        return SelectedElement is not null && LimitDevices - CountAddress >= CalcCopiedDevicesAddresses() && CopiedDevices.Count > 0;
    }
    /// <summary>
    /// Adds each copied device's AddressesUsed plus that of its direct children.
    /// </summary>
    private int CalcCopiedDevicesAddresses()
    {
        var addressesCount = 0;

        foreach (var copiedDevice in CopiedDevices)
        {
            addressesCount += copiedDevice.AddressesUsed;

            if (copiedDevice.HasChildren)
            {
                addressesCount += copiedDevice.Children.Sum(childrenDevice => childrenDevice.AddressesUsed);
            }
        }

        return addressesCount;
    }

    public Panel Panel { get; }

    [RelayCommand(CanExecute = nameof(CanAddDevice))]
    private async Task AddDevice()
    {
        // Falls back to the first channel when nothing is shown, so the dialog always receives a
        // parent.
        SelectedViewElement ??= Panel.Channels.First();

        var parentElement = GetParentForAddingDevices();
        var channel = GetCurrentChannel();

        // This method adds nothing itself. It hands the parent, current address count, channel and
        // cables to the dialog's view model and recalculates only when the result is not false.
        if (await ActionManager.ExecuteAndResult(EActionManager.WindowDialog, new AddDeviceWindow()
        {
            DataContext = new AddDeviceWindowViewModel(parentElement, CountAddress, channel as Channel, Cables)
        }) is false)
        {
            return;
        }

        CalcCountAddress();
        Calc();
        UpdateNumeric();
    }

    /// <summary>
    /// Climbs at most two levels from the shown element. A non-device is returned as it is. A
    /// device returns its root if that root is not a device, otherwise the root's root. For
    /// example, a device under a device under Line1 returns Line1.
    /// </summary>
    private PanelChild GetCurrentChannel()
    {
        if (SelectedViewElement is not Device device)
        {
            return SelectedViewElement;
        }

        if (device.SublineRootElement is not Device subLineDevice)
        {
            return device.SublineRootElement;
        }
        else
        {
            return subLineDevice.SublineRootElement;
        }
    }

    /// <summary>
    /// The focused device becomes the parent only when its DeviceItem allows children and its root
    /// is not a device, which keeps nesting to one level. In every other case the shown branch is
    /// used.
    /// </summary>
    private PanelChild GetParentForAddingDevices()
    {
        if (SelectedElement is Device { DeviceItem.HasChildren: true } &&
            (SelectedElement as Device)?.SublineRootElement is not Device)
        {
            return SelectedElement;
        }

        return SelectedViewElement;
    }

    private bool CanAddDevice()
    {
        // Adding stays enabled while at least one address is free under the limit.
        return CountAddress < LimitDevices;
    }

    [RelayCommand(CanExecute = nameof(CanDeleteDevice))]
    private void DeleteDevice()
    {
        // Any answer other than Yes leaves the tree untouched.
        if (MxMessageBox.Show(message: "Вы действительно хотите удалить выбранные устройства?", caption: "Удалить", buttons: MessageBoxButtons.YesNo, icon: MessageBoxIcon.Question) is not MessageBoxResult.Yes)
        {
            return;
        }

        // Works on a snapshot of the selection. Channels in it are skipped, and each device is
        // removed from its own parent, so devices from different levels can be deleted together.
        foreach (var selectedElementItem in SelectedElements.ToList())
        {
            if (selectedElementItem is not Device device)
            {
                continue;
            }

            device.SublineRootElement.Children.Remove(device);
        }

        CalcCountAddress();
        Calc();
        UpdateNumeric();
    }

    private bool CanDeleteDevice()
    {
        // Needs a focused device, but then deletes every selected device, not only the focused
        // one.
        return SelectedViewElement is not null && SelectedElement is Device;
    }

    [RelayCommand]
    private async Task EditCable()
    {
        // After the cable dialog confirms, only Name and the figures are refreshed; the address
        // count and row numbers are left as they are.
        if (await ActionManager.ExecuteAndResult(EActionManager.WindowDialog, new ChangeCableParametersWindow()
        {
            DataContext = new CableChangeParametersWindowViewModel(Panel, Cables, GetCurrentChannel())
        }) is false)
        {
            return;
        }

        Name = Panel.Name;
        Calc();
    }

    [RelayCommand(CanExecute = nameof(CanEditAddressesUsed))]
    private async Task EditUsedAddressesCount()
    {
        // Only devices whose DeviceItem allows more than one address can change their used count;
        // the rest of the selection is ignored.
        var devices = SelectedElements.OfType<Device>().Where(device => device.DeviceItem.CountAddress > 1).ToList();

        if (await ActionManager.ExecuteAndResult(EActionManager.WindowDialog, new ChangeUsedAddressesCountWindow()
        {
            DataContext = new ChangeUsedAddressesCountWindowViewModel(devices, CountAddress)
        }) is false)
        {
            return;
        }

        Calc();
        CalcCountAddress();
    }

    private bool CanEditAddressesUsed()
    {
        return SelectedElements.OfType<Device>().Where(device => device.DeviceItem.CountAddress > 1).Any();
    }

    [RelayCommand]
    private void CellValueChanged()
    {
        Calc();
    }

    [RelayCommand(CanExecute = nameof(CanUpDevice))]
    private void UpDevice()
    {
        // The position is taken in Devices, the shown branch, so a move never crosses to another
        // parent. Because Devices is the model's child collection, the model order changes too.
        var currentIndex = Devices.IndexOf(SelectedElement as Device);

        Devices.Move(currentIndex, currentIndex - 1);

        // Renumbering comes before the CanExecute refresh, because CanUpDevice and CanDownDevice
        // read AlternationCount.
        UpdateNumeric();
        Calc();

        // SelectedElement does not change on a move, so its attribute-driven refresh does not fire
        // and these are raised here.
        UpDeviceCommand.NotifyCanExecuteChanged();
        DownDeviceCommand.NotifyCanExecuteChanged();
    }

    private bool CanUpDevice()
    {
        // AlternationCount is the one-based row number set by UpdateNumeric, so the first row
        // cannot move up.
        return SelectedElement is Device device && device.AlternationCount > 1;
    }

    [RelayCommand(CanExecute = nameof(CanDownDevice))]
    private void DownDevice()
    {
        var currentIndex = Devices.IndexOf(SelectedElement as Device);

        Devices.Move(currentIndex, currentIndex + 1);

        UpdateNumeric();
        Calc();

        UpDeviceCommand.NotifyCanExecuteChanged();
        DownDeviceCommand.NotifyCanExecuteChanged();
    }

    private bool CanDownDevice()
    {
        // The last row, whose number equals Devices.Count, cannot move down.
        return SelectedElement is Device device && device.AlternationCount < Devices.Count;
    }

    [RelayCommand(CanExecute = nameof(CanChangeDeviceType))]
    private async Task ChangeDeviceType()
    {
        if (await ActionManager.ExecuteAndResult(EActionManager.WindowDialog, new ChangeDeviceWindow()
        {
            DataContext = new ChangeDeviceWindowViewModel(SelectedElement as Device, CountAddress)
        }) is false)
        {
            return;
        }

        Calc();
        CalcCountAddress();
        // The new type may change DeviceItem.CountAddress, which CanEditAddressesUsed reads.
        EditUsedAddressesCountCommand.NotifyCanExecuteChanged();
    }

    [RelayCommand]
    private void GridCellValueChanged(DataGridCellEventArgsBase e)
    {
        // Only length and cable edits change the figures, so other columns skip the recalculation.
        if (e.Column.FieldName is (nameof(Device.LineLength)) or (nameof(Device.Cable)))
        {
            Calc();
        }
    }

    [RelayCommand]
    private void EditorValueChanged(EditorValueChangedEventArgs e)
    {
        Calc();
    }

    [RelayCommand]
    private void OnStartDrag(TreeListStartDragEventArgs e)
    {
        // Non-device nodes, such as channels, are left out, and the drag is refused when none
        // remain. When several devices are dragged, only the first is remembered and moved.
        var items = e.Nodes.Where((item) => item.Content is Device).Select(item => item.Content as Device).ToList();

        if (items.Any() is false)
        {
            e.Effects = Avalonia.Input.DragDropEffects.None;
            e.Handled = true;
            return;
        }

        dragItem = items.First();
    }

    [RelayCommand]
    private void OnDrop(TreeListDragEventArgs e)
    {
        if (e.TargetNode?.Content is PanelChild targetDevice)
        {
            if (CanDrop(targetDevice, dragItem))
            {
                Drop(targetDevice, dragItem);
            }
        }
    }

    [RelayCommand]
    private void OnDragOver(TreeListDragEventArgs e)
    {
        if (e.TargetNode?.Content is PanelChild targetDevice)
        {
            // Drives the drop cursor with the same rule OnDrop applies, so a refused target shows
            // no move effect.
            e.Effects = CanDrop(targetDevice, dragItem) ? Avalonia.Input.DragDropEffects.Move : Avalonia.Input.DragDropEffects.None;
        }
        else
        {
            e.Effects = Avalonia.Input.DragDropEffects.None;
        }
    }

    [RelayCommand]
    private void OnCompleteDragDrop(TreeListCompleteDragDropEventArgs e)
    {
        // The model has already been changed in OnDrop; marking the completion handled stops
        // further processing of the event.
        e.Handled = true;
    }

    /// <summary>
    /// Any channel accepts a drop. A device target accepts when something is dragged, it is not the
    /// target itself, and a dragged device with children is dropped only on a device directly under
    /// a channel. For example, a device with children dropped on a nested device is refused.
    /// </summary>
    private static bool CanDrop(PanelChild target, PanelChild dragItem)
    {
        return target switch {
            Channel => true,
            Device targetDevice => dragItem switch {
                not null => dragItem.Children.Any() && targetDevice.SublineRootElement is not Channel ? false : dragItem != target,
                _ => false
            },
            _ => false
        };
    }

    private bool CanChangeDeviceType()
    {
        // Devices with children cannot change type.
        return SelectedElement is Device device && !device.Children.Any();
    }

    /// <summary>
    /// Loop panels are computed over the first channel plus the panel's own cable. Open lines are
    /// computed channel by channel and then summed into the Common values. Running sums are rounded
    /// at each step, so totals can differ slightly from a single rounding at the end.
    /// </summary>
    internal void Calc()
    {
        if (Panel.IsLoop)
        {
            CalcChannelLine(Panel);
            LineRCommon = Math.Round(CalcChannelRRing(Panel), 3);
            (var lineI1, var lineIAlarm1) = CalcChannelILine1(Panel);
            LineICommon = Math.Round(lineI1, 2);
            LineIAlarmCommon = Math.Round(lineIAlarm1, 2);
            LineIKZCommon = Math.Round(CalcShortCircuit.CalcIShortCircuitRing(Panel), 2);
            LineIKZAlarmCommon = Math.Round(CalcShortCircuit.CalcIShortCircuitAlarmRing(Panel), 2);

            var voltage = 0d;
            var voltageAlarm = 0d;
            // Voltage depends on the loop currents, so it runs after LineICommon and
            // LineIAlarmCommon are set; the results come back through the ref locals.
            CalcVoltage.CalcVoltageRing(Panel, ref voltage, ref voltageAlarm, LineICommon, LineIAlarmCommon);

            Voltage = Math.Round(voltage, 2);
            VoltageAlarm = Math.Round(voltageAlarm, 2);
            LineCableLength1 = Math.Round(Panel.TotalLength, 2);
        }
        else
        {
            foreach (var channel in Panel.Channels)
            {
                var channelLength = 0d;
                var channelResistance = 0d;

                foreach (var device in channel.Children)
                {
                    // TotalLength is the running distance along the channel; for example, lengths
                    // 10 and 15 give 10 and 25. Children continue from their parent in
                    // CalcChildrenLengthLine1 but do not add to channelLength.
                    device.TotalLength = channelLength = Math.Round(channelLength + device.LineLength, 2);
                    // Each device adds its fault-protection resistance too. Its children are
                    // folded into the same running sum before FullLineResistance is stored, so a
                    // parent's figure includes its whole branch.
                    channelResistance = Math.Round(channelResistance + device.TotalResistance + device.DeviceItem.ResistanceFaultProtection, 3);

                    if (device.Children.Any())
                    {
                        CalcChildrenLengthLine1(device);
                        CalcChildrenRLine1(device, ref channelResistance);
                    }

                    device.FullLineResistance = channelResistance;
                }

                // I
                var channelConsumption = 0d;
                var channelConsumptionA = 0d;

                foreach (var device in channel.Children)
                {
                    // Currents are also cumulative: a device's Consumption is its own draw plus
                    // everything before it on the channel and its branch.
                    channelConsumption = Math.Round(channelConsumption + device.DeviceItem.Consumption, 2);
                    channelConsumptionA = Math.Round(channelConsumptionA + device.DeviceItem.ConsumptionAlarm, 2);

                    if (device.Children.Any())
                    {
                        CalcChildrenILine(device, ref channelConsumption, ref channelConsumptionA);
                    }

                    device.Consumption = channelConsumption;
                    device.ConsumptionAlarm = channelConsumptionA;
                }

                // KZ
                var channelKZ = 0d;
                var channelAlarmKZ = 0d;

                CalcShortCircuit.CalcIShortCircuitLine(channel, ref channelKZ);
                CalcShortCircuit.CalcIShortCircuitAlarmLine(channel, ref channelAlarmKZ);

                var lineVoltage = 0d;
                var lineVoltageAlarm = 0d;
                // Line voltage uses the channel's final consumption totals, so it has to follow
                // the current pass.
                CalcVoltage.CalcVoltageLine(channel, ref lineVoltage, ref lineVoltageAlarm, channelConsumption, channelConsumptionA);

                // Only Line1 and Line2 are written to properties; figures for a channel with any
                // other name are computed and dropped.
                switch (channel.Name)
                {
                    case ELineName.Line1:
                        LineI1 = Math.Round(channelConsumption, 2);
                        LineIAlarm1 = Math.Round(channelConsumptionA, 2);
                        LineIKZ1 = Math.Round(channelKZ, 2);
                        LineIKZAlarm1 = Math.Round(channelAlarmKZ, 2);
                        LineR1 = Math.Round(channelResistance, 3);
                        VoltageLine1 = Math.Round(lineVoltage, 2);
                        VoltageAlarmLine1 = Math.Round(lineVoltageAlarm, 2);
                        LineCableLength1 = Math.Round(channelLength, 2);
                        break;
                    case ELineName.Line2:
                        LineI2 = Math.Round(channelConsumption, 2);
                        LineIAlarm2 = Math.Round(channelConsumptionA, 2);
                        LineIKZ2 = Math.Round(channelKZ, 2);
                        LineIKZAlarm2 = Math.Round(channelAlarmKZ, 2);
                        LineR2 = Math.Round(channelResistance, 3);
                        VoltageLine2 = Math.Round(lineVoltage, 2);
                        VoltageAlarmLine2 = Math.Round(lineVoltageAlarm, 2);
                        LineCableLength2 = Math.Round(channelLength, 2);
                        break;
                }
            }

            // Считается как ток в кольце 
            LineIKZCommon = Math.Round(LineIKZ1 + LineIKZ2, 2);
            LineIKZAlarmCommon = Math.Round(LineIKZAlarm1 + LineIKZAlarm2, 2);
            LineICommon = Math.Round(LineI1 + LineI2, 2);
            LineIAlarmCommon = Math.Round(LineIAlarm1 + LineIAlarm2, 2);
            LineRCommon = Math.Round(LineR1 + LineR2, 3);
            Voltage = Math.Round(VoltageLine1 + VoltageLine2, 2);
            VoltageAlarm = Math.Round(VoltageAlarmLine1 + VoltageAlarmLine2, 2);
        }

        // Validation has to see the fresh values; CalcLine then rebuilds the per-cable totals.
        Validate();
        CalcLine();
    }

    private void CalcCountAddress()
    {
        // Reset first because the count is accumulated directly in the property.
        CountAddress = 0;

        foreach (var subChild in Panel.Channels.SelectMany(channel => channel.Children))
        {
            CountAddress += subChild.AddressesUsed;

            if (subChild.Children.Any())
            {
                CalcChildrenCountAddress(subChild);
            }
        }
    }

    /// <summary>
    /// Walks the subtree depth-first and adds every descendant's AddressesUsed to CountAddress.
    /// </summary>
    private void CalcChildrenCountAddress(PanelChild device)
    {
        foreach (var childrenItem in device.Children)
        {
            CountAddress += childrenItem.AddressesUsed;

            if (childrenItem.Children.Any())
            {
                CalcChildrenCountAddress(childrenItem);
            }
        }
    }

    /// <summary>
    /// Loop variant: only the first channel is walked, then the panel's own LineLength is added.
    /// For example, devices of 10 and 20 with a panel cable of 5 give a TotalLength of 35.
    /// </summary>
    private static void CalcChannelLine(Panel panel)
    {
        var totalLength = 0d;

        foreach (var child in panel.Channels.First().Children)
        {
            child.TotalLength = totalLength = Math.Round(totalLength + child.LineLength, 2);

            if (child.Children.Any())
            {
                CalcChildrenLengthLine1(child);
            }
        }

        panel.TotalLength = Math.Round(totalLength + panel.LineLength, 2);
    }

    /// <summary>
    /// Same walk as the open-line resistance sum over the first channel, then the panel's
    /// TotalResistance is added.
    /// </summary>
    private static double CalcChannelRRing(Panel panel)
    {
        var totalR = 0d;

        foreach (var child in panel.Channels.First().Children)
        {
            totalR = Math.Round(totalR + child.TotalResistance + child.DeviceItem.ResistanceFaultProtection, 3);

            if (child.Children.Any())
            {
                CalcChildrenRLine1(child, ref totalR);
            }

            child.FullLineResistance = totalR;
        }

        totalR = Math.Round(totalR + panel.TotalResistance, 3);

        return totalR;
    }

    /// <summary>
    /// Cumulative current pass over the first channel; the final running totals are the loop
    /// currents.
    /// </summary>
    private static (double Consumption, double ConsumptionAlarm) CalcChannelILine1(Panel panel)
    {
        var totalConsumption = 0d;
        var totalConsumptionAlarm = 0d;

        foreach (var child in panel.Channels.First().Children)
        {
            totalConsumption = Math.Round(totalConsumption + child.DeviceItem.Consumption, 2);
            totalConsumptionAlarm = Math.Round(totalConsumptionAlarm + child.DeviceItem.ConsumptionAlarm, 2);

            if (child.Children.Any())
            {
                CalcChildrenILine(child, ref totalConsumption, ref totalConsumptionAlarm);
            }

            child.Consumption = totalConsumption;
            child.ConsumptionAlarm = totalConsumptionAlarm;
        }

        return (totalConsumption, totalConsumptionAlarm);
    }

    /// <summary>
    /// Children start from the parent's TotalLength, so each child holds its distance along the
    /// line. For example, a parent at 25 with children of 5 and 3 gives 30 and 33.
    /// </summary>
    private static void CalcChildrenLengthLine1(Device device)
    {
        var totalLength = device.TotalLength;

        foreach (var childrenItem in device.Children)
        {
            childrenItem.TotalLength = totalLength = Math.Round(totalLength + childrenItem.LineLength, 2);

            if (childrenItem.Children.Any())
            {
                CalcChildrenLengthLine1(childrenItem);
            }
        }
    }

    /// <summary>
    /// Adds children depth-first into the caller's running sum, so each child's FullLineResistance
    /// includes its own subtree.
    /// </summary>
    private static void CalcChildrenRLine1(PanelChild device, ref double totalR)
    {
        foreach (var childrenItem in device.Children)
        {
            totalR = Math.Round(totalR + childrenItem.TotalResistance + childrenItem.DeviceItem.ResistanceFaultProtection, 3);

            if (childrenItem.Children.Any())
            {
                CalcChildrenRLine1(childrenItem, ref totalR);
            }

            childrenItem.FullLineResistance = totalR;
        }
    }

    /// <summary>
    /// Adds children into the caller's sums and ends by setting the parent's consumption to the
    /// branch total; the caller then writes the same totals again.
    /// </summary>
    private static void CalcChildrenILine(Device device, ref double totalConsumption, ref double totalConsumptionAlarm)
    {
        foreach (var childrenItem in device.Children)
        {
            totalConsumption = Math.Round(totalConsumption + childrenItem.DeviceItem.Consumption, 2);
            totalConsumptionAlarm = Math.Round(totalConsumptionAlarm + childrenItem.DeviceItem.ConsumptionAlarm, 2);

            if (childrenItem.Children.Any())
            {
                CalcChildrenILine(childrenItem, ref totalConsumption, ref totalConsumptionAlarm);
            }

            childrenItem.Consumption = Math.Round(totalConsumption, 2);
            childrenItem.ConsumptionAlarm = Math.Round(totalConsumptionAlarm, 2);
        }

        device.Consumption = Math.Round(totalConsumption, 2);
        device.ConsumptionAlarm = Math.Round(totalConsumptionAlarm, 2);
    }

    /// <summary>
    /// Numbers rows of the shown branch from one upward; the move commands rely on these numbers
    /// matching positions in Devices.
    /// </summary>
    private void UpdateNumeric()
    {
        for (var i = 0; i < Devices.Count; i++)
        {
            Devices[i].AlternationCount = i + 1;
        }
    }

    private void CalcLine()
    {
        // Cleared first so repeated calls do not add the lengths twice.
        LineInfos.Clear();

        if (Panel.IsLoop)
        {
            // In a loop the panel's own cable takes the first entry, so devices using the same
            // cable add into that row.
            var lineInfo = new LineInfo
            {
                Cable = Panel.Cable,
                LineLength = Panel.LineLength,
            };

            LineInfos.Add(lineInfo);
        }

        foreach (var channel in Panel.Channels)
        {
            CalcDevice(channel);
        }
    }

    private void CalcDevice(PanelChild parent)
    {
        foreach (var device in parent.Children)
        {
            // Entries are matched by Cable with ==, so devices sharing a cable add into one row;
            // for example, 10 and 15 on the same cable give 25.
            var lineInfo = LineInfos.FirstOrDefault(item => item.Cable == device.Cable);

            if (lineInfo is null)
            {
                lineInfo = new LineInfo
                {
                    Cable = device.Cable
                };

                LineInfos.Add(lineInfo);
            }

            lineInfo.LineLength = Math.Round(lineInfo.LineLength + device.LineLength, 2);

            if (device.Children.Any())
            {
                CalcDevice(device);
            }
        }
    }

    /// <summary>
    /// Each branch removes the device from its current parent before inserting it, then updates
    /// SublineRootElement so later drags, deletes and GetCurrentChannel see the new parent.
    /// </summary>
    private void Drop(PanelChild target, Device droppedDevice)
    {
        if (target is Channel channel)
        {
            droppedDevice.SublineRootElement.Children.Remove(droppedDevice);
            // A device dropped on a channel goes to the top of that channel.
            channel.Children.Insert(0, droppedDevice);
            droppedDevice.SublineRootElement = channel;
        }
        else if (target is Device device)
        {
            // A childless device dropped on a top-level device that can hold children becomes its
            // last child; in every other case it is placed under the target's parent.
            if (droppedDevice.Children.Any() is false && device.DeviceItem.HasChildren && device.SublineRootElement is Channel)
            {
                droppedDevice.SublineRootElement.Children.Remove(droppedDevice);
                target.Children.Add(droppedDevice);
                droppedDevice.SublineRootElement = target;
            }
            else
            {
                droppedDevice.SublineRootElement.Children.Remove(droppedDevice);
                // The index is read after the removal, so the device lands directly after the
                // target even when both share a parent.
                device.SublineRootElement.Children.Insert(device.SublineRootElement.Children.IndexOf(device) + 1, droppedDevice);
                droppedDevice.SublineRootElement = device.SublineRootElement;
            }
        }

        // Addresses are not recounted, since a move does not change how many are used.
        Calc();
        UpdateNumeric();
    }

    public event EventHandler<DataErrorsChangedEventArgs>? ErrorsChanged;

    private readonly Dictionary<string, List<string>> propertyErrors = [];

    public bool HasErrors => propertyErrors.Any();

    public IEnumerable GetErrors(string propertyName)
    {
        // Returns null for a property that has no errors.
        return propertyErrors.TryGetValue(propertyName, out var errors) ? errors : null;
    }

    private void RaiseErrorsChanged(string propertyName)
    {
        ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
    }

    /// <summary>
    /// Each checked property is cleared first, so an error disappears once its value is back within
    /// limits. The comparisons are strict, so a value equal to its limit passes.
    /// </summary>
    private void Validate()
    {
        ClearErrors(nameof(LineICommon));
        ClearErrors(nameof(LineIAlarmCommon));
        ClearErrors(nameof(LineIKZCommon));
        ClearErrors(nameof(LineIKZAlarmCommon));
        ClearErrors(nameof(LineRCommon));
        ClearErrors(nameof(Voltage));
        ClearErrors(nameof(LineCableLength1));
        ClearErrors(nameof(LineCableLength2));
        
        // Без учета ответвлений
        if (LineICommon > LimitI)
        {
            AddError(nameof(LineICommon), ValidationErrorTextLines.ErrorParameterTooHigh);
        }

        if (LineIAlarmCommon > LimitI)
        {
            AddError(nameof(LineIAlarmCommon), ValidationErrorTextLines.ErrorParameterTooHigh);
        }

        // Short-circuit currents are compared with the same current limit, LimitI.
        if (LineIKZCommon > LimitI)
        {
            AddError(nameof(LineIKZCommon), ValidationErrorTextLines.ErrorParameterTooHigh);
        }

        if (LineIKZAlarmCommon > LimitI)
        {
            AddError(nameof(LineIKZAlarmCommon), ValidationErrorTextLines.ErrorParameterTooHigh);
        }

        if (LineRCommon > LimitR)
        {
            AddError(nameof(LineRCommon), ValidationErrorTextLines.ErrorParameterTooHigh);
        }

        if (Voltage > LimitV)
        {
            AddError(nameof(Voltage), ValidationErrorTextLines.ErrorParameterTooHigh);
        }

        if (LineCableLength1 > LimitCableLength)
        {
            AddError(nameof(LineCableLength1), ValidationErrorTextLines.ErrorParameterTooHigh);
        }

        if (LineCableLength2 > LimitCableLength)
        {
            AddError(nameof(LineCableLength2), ValidationErrorTextLines.ErrorParameterTooHigh);
        }
    }

    /// <summary>
    /// A duplicate message is ignored and raises no event; only a new message notifies the
    /// bindings.
    /// </summary>
    private void AddError(string propertyName, string error)
    {
        if (!propertyErrors.ContainsKey(propertyName))
        {
            propertyErrors[propertyName] = [];
        }

        if (propertyErrors[propertyName].Contains(error))
        {
            return;
        }

        propertyErrors[propertyName].Add(error);
        RaiseErrorsChanged(propertyName);
    }

    /// <summary>
    /// Raises the event only when the property actually had errors.
    /// </summary>
    private void ClearErrors(string propertyName)
    {
        if (!propertyErrors.ContainsKey(propertyName))
        {
            return;
        }

        propertyErrors.Remove(propertyName);
        RaiseErrorsChanged(propertyName);
    }


    #region Изменение значений

    /// <summary>
    /// Упрощение назначения значений в методе <see cref="OnSelectedViewElementChanged(PanelChild)"/>
    /// </summary>
    /// <param name="value"></param>
    partial void OnSelectedElementChanging(PanelChild value)
    {
        // Runs before SelectedElement is stored. A channel is shown itself, a device shows its
        // parent branch, and anything else, including null, keeps the current view.
        SelectedViewElement = value switch { Channel channel => channel, Device device => device.SublineRootElement, _ => SelectedViewElement };
    }

    /// <summary>
    /// Когда меняется поле <see cref="SelectedViewElement"/>, то и меняется коллекция в зависимости
    /// от того, какой объект выбран. Если объект, который выделен - является каналом, то <see cref="Devices"/>
    /// есть коллекцией дочерних элементов, а если это устройство, то <see cref="Devices"/> тогда это его дочерние элементы.
    /// </summary>
    /// <param name="value"></param>
    partial void OnSelectedViewElementChanged(PanelChild value)
    {
        // Falls back to an empty collection when nothing is shown, then numbers the new rows.
        Devices = SelectedViewElement?.Children ?? [];
        UpdateNumeric();
    }

    #endregion
}
