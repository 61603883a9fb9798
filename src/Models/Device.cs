/*
 * Models one device on a line, with length and electrical readings that are checked against fixed
 * limits whenever they change. Each generated setter calls its partial On...Changed hook, which
 * routes to ValidateElement. That method records or clears the error for the property, mirrors any
 * error onto Name and NameString, and then calls SetParentError. Clone builds a deep copy of the
 * subtree, with the given parent as its root element.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Calculator.Common.Enums;
using Calculator.Common.Enums.Extensions;
using Calculator.Common.Items;
using Calculator.Models.Base;
using CommunityToolkit.Mvvm.ComponentModel;
using Newtonsoft.Json;

namespace Calculator.Models;

public partial class Device : PanelChild
{
    [JsonIgnore]
    public DeviceItem DeviceItem => DeviceItem.DeviceItems[Name];

    /// <summary>
    /// Line length times cable resistivity, rounded to four decimals: 12.5 × 0.01753 = 0.219125
    /// gives 0.2191. Changing LineLength or Cable raises a change notification for this value.
    /// </summary>
    [JsonIgnore]
    public double TotalResistance => Math.Round(LineLength * Cable.Resistivity, 4);
    public override string NameString => Name.GetNameAttribute();
    public override bool HasChildren => DeviceItem.HasChildren;

    public Device Clone(PanelChild parent)
    {
        // Setting values in the initializer runs the generated setters, so each value that differs
        // from the default triggers its validation hook during cloning; Cable is shared by
        // reference.
        var clone = new Device
        {
            Name = Name,
            AlternationCount = AlternationCount,
            LineLength = LineLength,
            AddressesUsed = AddressesUsed,
            Cable = Cable,
            Consumption = Consumption,
            ConsumptionAlarm = ConsumptionAlarm,
            ConsumptionFaultProtection = ConsumptionFaultProtection,
            ConsumptionFaultProtectionAlarm = ConsumptionFaultProtectionAlarm,
            FullLineResistance = FullLineResistance,
            SublineRootElement = parent,
            TotalLength = TotalLength,
            Voltage = Voltage,
            VoltageAlarm = VoltageAlarm
        };

        foreach (var child in Children)
        {
            // Children are cloned with the new device as their parent, so the copied subtree
            // points at the clone.
            clone.Children.Add(child.Clone(clone));
        }

        return clone;
    }

    private void ValidateElement(string property)
    {
        // Pairs each validated property with its limit and current value; the indexer lookup works
        // only for these eight keys, which are exactly the ones the change hooks pass.
        var propertyParams = new Dictionary<string, (double MaxValue, double CurrentValue)>
        {
            [nameof(TotalLength)] = (ValidationParameterLimits.LimitLineCableLength, TotalLength),
            [nameof(LineLength)] = (ValidationParameterLimits.LimitLineCableLength, LineLength),
            [nameof(FullLineResistance)] = (ValidationParameterLimits.LimitR, FullLineResistance),
            [nameof(Voltage)] = (ValidationParameterLimits.LimitV, Voltage),
            [nameof(VoltageAlarm)] = (ValidationParameterLimits.LimitV, VoltageAlarm),
            [nameof(Consumption)] = (ValidationParameterLimits.LimitI, Consumption),
            [nameof(ConsumptionAlarm)] = (ValidationParameterLimits.LimitI, ConsumptionAlarm),
            [nameof(ConsumptionFaultProtection)] = (ValidationParameterLimits.LimitI, ConsumptionFaultProtection),
        };

        // Clearing first means a value brought back under its limit loses its old error.
        ClearErrors(property);

        // A value equal to the limit passes; only values strictly above it are flagged.
        if (propertyParams[property].CurrentValue > propertyParams[property].MaxValue)
        {
            AddError(property, ValidationErrorTextLines.ErrorParameterTooHigh);
        }

        // An error on any other property also marks the name as faulty, so the element itself
        // shows an error; once none remain, the name errors are removed.
        if (PropertyErrors.Any(pError => pError.Key != nameof(NameString) && pError.Key != nameof(Name)))
        {
            AddError(nameof(NameString), ValidationErrorTextLines.GeneralElementError);
            AddError(nameof(Name), ValidationErrorTextLines.GeneralElementError);
        }
        else
        {
            ClearErrors(nameof(NameString));
            ClearErrors(nameof(Name));
        }

        // Runs after the name errors are settled, so the parent sees this device's final error
        // state.
        SetParentError();
    }

    partial void OnLineLengthChanged(double oldValue, double newValue) => ValidateElement(nameof(LineLength));

    partial void OnConsumptionChanged(double oldValue, double newValue) => ValidateElement(nameof(Consumption));

    partial void OnConsumptionAlarmChanged(double oldValue, double newValue) => ValidateElement(nameof(ConsumptionAlarm));

    partial void OnConsumptionFaultProtectionChanged(double oldValue, double newValue) => ValidateElement(nameof(ConsumptionFaultProtection));

    partial void OnTotalLengthChanged(double oldValue, double newValue) => ValidateElement(nameof(TotalLength));

    partial void OnFullLineResistanceChanged(double oldValue, double newValue) => ValidateElement(nameof(FullLineResistance));

    partial void OnVoltageChanged(double oldValue, double newValue) => ValidateElement(nameof(Voltage));

    partial void OnVoltageAlarmChanged(double oldValue, double newValue) => ValidateElement(nameof(VoltageAlarm));

    [ObservableProperty]
    private int alternationCount;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(TotalResistance))]
    private double lineLength;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(TotalResistance))]
    private Cable cable = default!;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(DeviceItem))]
    [NotifyPropertyChangedFor(nameof(NameString))]
    private EDeviceType name;

    [ObservableProperty]
    private double consumption;

    [ObservableProperty]
    private double consumptionAlarm;

    [ObservableProperty]
    private double consumptionFaultProtection;

    [ObservableProperty]
    private double consumptionFaultProtectionAlarm;

    [ObservableProperty]
    private double totalLength;

    [ObservableProperty]
    private double fullLineResistance;

    /// <summary>
    /// Clone sets this to the parent that is passed in.
    /// </summary>
    [ObservableProperty]
    private PanelChild sublineRootElement = default!;

    [ObservableProperty]
    private int addressesUsed;

    [ObservableProperty]
    private double voltage;

    [ObservableProperty]
    private double voltageAlarm;
}
