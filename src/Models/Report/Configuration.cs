/*
 * Snapshot of one panel's results for a report, read from its view model once, at construction. It
 * holds a list of line totals, each beside its limit, and a flat, numbered list of every device in
 * the panel's tree. All of these are get-only, so later changes to the view model do not reach an
 * existing Configuration.
 */
using System.Collections.Generic;
using System.Linq;
using Calculator.Assets.Languages;
using Calculator.Models.Base;
using Calculator.ViewModels;

namespace Calculator.Models.Report;

/// <summary>
/// Данные одного ЦБ для отчёта: его название, рассчитанные значения линии рядом с ограничениями и схема устройств.
/// </summary>
public class Configuration
{
    public Configuration(PanelConfigurationViewModel panel)
    {
        Name = panel.Name;
        Values =
        [
            new(ResManager.TotalConsumptionNorm, panel.LineICommon, panel.LimitI),
            new(ResManager.TotalConsumptionAlarm, panel.LineIAlarmCommon, panel.LimitI),
            new(ResManager.TotalConsumptionShortCircuit, panel.LineIKZCommon, panel.LimitI),
            new(ResManager.TotalConsumptionShortCircuitAlarm, panel.LineIKZAlarmCommon, panel.LimitI),
            new(ResManager.TotalResistancePanel, panel.LineRCommon, panel.LimitR),
            new(ResManager.TotalVoltage, panel.Voltage, panel.LimitV),
            new(ResManager.TotalUsedAddresses, panel.CountAddress, panel.LimitDevices),
            new(string.Format(ResManager.NamedLineLength, panel.Line1Name), panel.LineCableLength1, panel.LimitCableLength),
        ];

        // A ring has a single line, so only a non-ring panel gets a row for the second line's
        // length. The list therefore has eight rows for a ring and nine otherwise.
        if (!panel.Panel.IsLoop)
        {
            Values.Add(new(string.Format(ResManager.NamedLineLength, panel.Line2Name), panel.LineCableLength2, panel.LimitCableLength));
        }

        // The channels are walked in order, and each channel's numbering starts again at 1.
        Devices = panel.Panel.Channels.SelectMany(channel => Rows(channel, channel, string.Empty)).ToList();
    }

    public string Name { get; }

    public List<LineValue> Values { get; }

    public List<DeviceRow> Devices { get; }

    /// <summary>
    /// Puts each device ahead of its own descendants. Children are numbered from 1, and a
    /// descendant's number extends its parent's number with a dot: the second child of a channel's
    /// first device is "1.2".
    /// </summary>
    private static IEnumerable<DeviceRow> Rows(Channel channel, PanelChild parent, string prefix) =>
        parent.Children.SelectMany((device, index) =>
            Rows(channel, device, $"{prefix}{index + 1}.").Prepend(new DeviceRow(device, channel, $"{prefix}{index + 1}")));

    /// <summary>
    /// Рассчитанное значение линии и его ограничение.
    /// </summary>
    public record LineValue(string Caption, double Value, double Limitation);

    /// <summary>
    /// Устройство схемы с его рассчитанными значениями.
    /// </summary>
    public class DeviceRow(Device device, Channel channel, string number)
    {
        public string Number { get; } = number;
        public string Line { get; } = channel.NameString;
        public string Name { get; } = device.NameString;
        public int AddressesUsed { get; } = device.AddressesUsed;
        public string Cable { get; } = device.Cable.Name;
        public double LineLength { get; } = device.LineLength;
        public double TotalLength { get; } = device.TotalLength;
        public double TotalResistance { get; } = device.TotalResistance;
        public double FullLineResistance { get; } = device.FullLineResistance;
        public double Consumption { get; } = device.Consumption;
        public double ConsumptionAlarm { get; } = device.ConsumptionAlarm;
        public double ConsumptionFaultProtection { get; } = device.ConsumptionFaultProtection;
        public double Voltage { get; } = device.Voltage;
        public double VoltageAlarm { get; } = device.VoltageAlarm;
    }
}
