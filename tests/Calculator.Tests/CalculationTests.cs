/*
 * Checks the line calculations by building panels directly from devices and reading results from a
 * newly built PanelConfigurationViewModel, with no command run first. The cases cover a plain
 * line, a branch under a tee isolator, rings with zero, one and several isolators, a ring whose
 * return run is shorter, and validation flags that appear past the limits and clear once the line
 * is shortened. D and Compute set each SublineRootElement by hand, as the add dialog does, so the
 * parent links match the application's.
 */
using System.Linq;
using Calculator.Common.Enums;
using Calculator.Common.Items;
using Calculator.Models;
using Calculator.Models.Base;
using Calculator.ViewModels;
using Xunit;

namespace Calculator.Tests;

/// <summary>
/// The calculation rules, on panels laid out as a saved file brings them back; expected numbers worked out
/// by hand from DeviceItem's table, cable 0.126 Ohm/m.
/// </summary>
public class CalculationTests
{
    /// <summary>
    /// Shared by every device, channel and panel here, so each expected resistance rests on 0.126:
    /// 200 m gives 25.2.
    /// </summary>
    private static readonly Cable Cable = new() { Name = "1x2x0,35; D=0,67 мм", Resistivity = 0.126 };

    /// <summary>
    /// Children are linked both ways, in Children and through SublineRootElement, which
    /// SetParentError climbs. AddressesUsed comes from the device table, not from a count picked in
    /// a dialog.
    /// </summary>
    private static Device D(EDeviceType type, double length = 10, params Device[] children)
    {
        var device = new Device { Name = type, Cable = Cable, LineLength = length, AddressesUsed = DeviceItem.DeviceItems[type].CountAddress };
        foreach (var child in children)
        {
            child.SublineRootElement = device;
            device.Children.Add(child);
        }
        return device;
    }

    /// <summary>
    /// A non-ring panel also gets an empty second line, as AddPanelWindowViewModel creates one; a
    /// ring has only the LineRing channel. panelLength is the panel's own run, which the
    /// ring-return test uses.
    /// </summary>
    private static PanelConfigurationViewModel Compute(bool isLoop, double panelLength, params Device[] devices)
    {
        var channel = new Channel { Name = isLoop ? ELineName.LineRing : ELineName.Line1, LastAddedCableItem = Cable };
        foreach (var device in devices)
        {
            device.SublineRootElement = channel;
            channel.Children.Add(device);
        }
        var panel = new Panel { Name = "ЦБ", IsLoop = isLoop, Cable = Cable, LineLength = panelLength, Channels = [channel] };
        if (!isLoop)
        {
            panel.Channels.Add(new Channel { Name = ELineName.Line2, LastAddedCableItem = Cable });
        }
        return new PanelConfigurationViewModel(panel, [Cable]);
    }

    [Fact]
    public void Line_WithoutBranches_LengthsResistancesCurrentsShortCircuitAndVoltage()
    {
        var mc = D(EDeviceType.MC, 100);
        var am = D(EDeviceType.AM_NO, 200);

        var panel = Compute(false, 0, mc, am);

        // TotalLength accumulates along the line: 100, then 100 + 200 = 300, which is also the
        // line's cable length.
        Assert.Equal([100d, 300d], new[] { mc.TotalLength, am.TotalLength });
        Assert.Equal([12.7, 37.9], new[] { mc.FullLineResistance, am.FullLineResistance });
        Assert.Equal([20d, 21.2], new[] { mc.Consumption, am.Consumption });
        Assert.Equal([20d, 27d], new[] { mc.ConsumptionAlarm, am.ConsumptionAlarm });
        Assert.Equal([20d, 21.2], new[] { mc.ConsumptionFaultProtection, am.ConsumptionFaultProtection });
        Assert.Equal([0.269, 0.299], new[] { mc.Voltage, am.Voltage });
        Assert.Equal([0.343, 0.519], new[] { mc.VoltageAlarm, am.VoltageAlarm });
        Assert.Equal((21.2, 27d, 21.2, 27d, 37.9), (panel.LineI1, panel.LineIAlarm1, panel.LineIKZ1, panel.LineIKZAlarm1, panel.LineR1));
        Assert.Equal((21.2, 27d, 37.9, 0.3, 0.52, 300d), (panel.LineICommon, panel.LineIAlarmCommon, panel.LineRCommon, panel.Voltage, panel.VoltageAlarm, panel.LineCableLength1));
        // There is a single entry, as every device shares one cable, and it carries the full 300
        // m.
        Assert.Equal(300, Assert.Single(panel.LineInfos).LineLength);
    }

    [Fact]
    public void Line_WithABranch_CountsTheBranchAndItsIsolator()
    {
        var smoke = D(EDeviceType.IPD_SHA);
        var mark = D(EDeviceType.AM_NO);
        var tee = D(EDeviceType.ISO_FP_T, 10, smoke, mark);
        var light = D(EDeviceType.AVO_5);

        var panel = Compute(false, 0, tee, light);

        // Branch devices continue from the tee (20, then 30). The device after the tee counts only
        // from the tee's 10, so the branch adds nothing to the main line's 20.
        Assert.Equal([10d, 20d, 30d, 20d], new[] { tee.TotalLength, smoke.TotalLength, mark.TotalLength, light.TotalLength });
        Assert.Equal([3.88, 2.62, 3.88, 5.14], new[] { tee.FullLineResistance, smoke.FullLineResistance, mark.FullLineResistance, light.FullLineResistance });
        Assert.Equal((6.7, 12.5, 5.14, 20d), (panel.LineI1, panel.LineIAlarm1, panel.LineR1, panel.LineCableLength1));
        Assert.Equal([2.2, 0, 0, 7.2], new[] { tee.ConsumptionFaultProtection, smoke.ConsumptionFaultProtection, mark.ConsumptionFaultProtection, light.ConsumptionFaultProtection });
        Assert.Equal([7.5, 0.5, 7.5, 12.5], new[] { tee.ConsumptionFaultProtectionAlarm, smoke.ConsumptionFaultProtectionAlarm, mark.ConsumptionFaultProtectionAlarm, light.ConsumptionFaultProtectionAlarm });
        Assert.Equal([0.009, 0.011, 0.013, 0.015], new[] { tee.Voltage, smoke.Voltage, mark.Voltage, light.Voltage });
        Assert.Equal(3, panel.CountAddress);

        // The branch stands before the line's last isolator: its isolator opens when the branch's normal current (1.5) is below its own (2).
        var (smoke2, mark2) = (D(EDeviceType.IPD_SHA), D(EDeviceType.AM_NO));
        var tee2 = D(EDeviceType.ISO_FP_T, 10, smoke2, mark2);
        var isolator = D(EDeviceType.ISO_FP);
        Compute(false, 0, tee2, isolator, D(EDeviceType.AVO_5));

        // Only the line's last value differs from the first layout: 2.35 on the isolator, where
        // the light had 7.2.
        Assert.Equal([2.2, 0, 0, 2.35], new[] { tee2.ConsumptionFaultProtection, smoke2.ConsumptionFaultProtection, mark2.ConsumptionFaultProtection, isolator.ConsumptionFaultProtection });
    }

    [Fact]
    public void Ring_WithoutIsolators_HasNoShortCircuitCurrent_AndVoltageFromTheStart()
    {
        var first = D(EDeviceType.AVO_10, 100);
        var second = D(EDeviceType.AVO_10, 100);

        var panel = Compute(true, 0, first, second);

        // 200 m of ring at 0.126 gives the 25.2 resistance. With no isolator, the short-circuit
        // current stays 0.
        Assert.Equal((20d, 0d, 25.2, 200d), (panel.LineICommon, panel.LineIKZCommon, panel.LineRCommon, panel.LineCableLength1));
        Assert.All(new[] { first, second }, device => Assert.Equal(0, device.ConsumptionFaultProtection));
        Assert.Equal([0.252, 0.378], new[] { first.Voltage, second.Voltage });
        Assert.Equal(0.38, panel.Voltage);
    }

    [Fact]
    public void Ring_WithOneIsolator_SplitsByHalfOnlyWhenTheSmallerSideIsBelowItsCurrent()
    {
        var smoke = D(EDeviceType.IPD_SHA);
        var isolator = D(EDeviceType.ISO_FP);
        var mark = D(EDeviceType.AM_NO);
        var split = Compute(true, 0, smoke, isolator, mark);

        Assert.Equal([0, 2.15, 3.35], new[] { smoke.ConsumptionFaultProtection, isolator.ConsumptionFaultProtection, mark.ConsumptionFaultProtection });
        Assert.Equal((3.35, 9.15), (split.LineIKZCommon, split.LineIKZAlarmCommon));

        // The same isolator between devices of higher current leaves the ring whole, and the
        // values grow along it up to 15.15.
        var notSplit = Compute(true, 0, D(EDeviceType.AVO_5), D(EDeviceType.ISO_FP), D(EDeviceType.AVO_10));

        Assert.Equal([5, 5.15, 15.15], notSplit.Panel.Channels[0].Children.Select(device => device.ConsumptionFaultProtection));
        Assert.Equal(15.15, notSplit.LineIKZCommon);
    }

    [Fact]
    public void Ring_WithSeveralIsolators_OpensTheSegmentWithTheLeastCurrent()
    {
        var devices = new[] { D(EDeviceType.ISO_FP), D(EDeviceType.IPD_SHA), D(EDeviceType.ISO_FP), D(EDeviceType.AM_NO), D(EDeviceType.ISO_FP) };

        var panel = Compute(true, 0, devices);

        // In each ring case the line's short-circuit current equals the largest device value, here
        // 5.65.
        Assert.Equal([2.15, 0, 4.3, 5.5, 5.65], devices.Select(device => device.ConsumptionFaultProtection));
        Assert.Equal((5.65, 11.45), (panel.LineIKZCommon, panel.LineIKZAlarmCommon));
    }

    [Fact]
    public void Ring_WithAShorterWayBack_CountsTheVoltageFromTheEnd()
    {
        var light = D(EDeviceType.AVO_10, 100);
        var isolator = D(EDeviceType.ISO_FP, 100);

        var panel = Compute(true, 100, light, isolator);

        Assert.Equal([0.255, 0.129], new[] { light.Voltage, isolator.Voltage });
        // 300 m is both devices' 100 m plus the panel's own 100 m run.
        Assert.Equal((0.25, 300d, 37.9), (panel.Voltage, panel.LineCableLength1, panel.LineRCommon));
    }

    [Fact]
    public void Validation_FlagsEachValuePastItsLimit_OnTheDeviceItsLineAndThePanel_AndClearsIt()
    {
        // Thirteen 250 m devices push every line total past its limit at once.
        var devices = Enumerable.Range(0, 13).Select(_ => D(EDeviceType.MC, 250)).ToArray();

        var panel = Compute(false, 0, devices);

        foreach (var property in new[] { nameof(panel.LineICommon), nameof(panel.LineIAlarmCommon), nameof(panel.LineIKZCommon), nameof(panel.LineIKZAlarmCommon), nameof(panel.LineRCommon), nameof(panel.Voltage), nameof(panel.LineCableLength1) })
        {
            Assert.Equal("Превышен допустимый параметр!", Assert.Single(panel.GetErrors(property)!.Cast<string>()));
        }
        var last = devices[^1];
        Assert.All(new[] { nameof(Device.TotalLength), nameof(Device.FullLineResistance), nameof(Device.Consumption), nameof(Device.Voltage) },
            property => Assert.Contains(property, last.PropertyErrors.Keys));
        // The device's name entry marks it as a whole. The channel gets the child-error message
        // that SetParentError puts on a parent.
        Assert.Equal("У элемента некорректные параметры!", last.PropertyErrors[nameof(Device.NameString)][0]);
        Assert.Equal("У дочерних элементов некорректные параметры!", ((PanelChild)panel.Panel.Channels[0]).PropertyErrors[nameof(Device.NameString)][0]);

        // Dropping all but the first device brings the line back within its limits. After
        // CellValueChangedCommand recalculates, no flag is left on the panel, the device or the
        // channel, so SetParentError removed the channel's emptied key.
        foreach (var device in devices.Skip(1))
        {
            panel.Panel.Channels[0].Children.Remove(device);
        }
        panel.CellValueChangedCommand.Execute(null);

        Assert.False(panel.HasErrors);
        Assert.Empty(devices[0].PropertyErrors);
        Assert.Empty(panel.Panel.Channels[0].PropertyErrors);
    }
}
