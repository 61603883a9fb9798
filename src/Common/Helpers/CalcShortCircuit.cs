/*
 * Computes, for the devices on a panel's first channel, a cumulative short-circuit consumption
 * value that is stored on each device, and returns the final total. The ring methods find the
 * HasIKZ devices, choose a stretch of devices to cut off, and then walk the devices in order,
 * adding consumption to a running total. A device with children hands its subtree to
 * CalcShortCircuitForChildren, which calls the Line method, which calls back into it for deeper
 * devices. The whole recursion shares one total passed by ref. Every calculation method except
 * FindLastShortCircuit, which both paths share, has an alarm twin that sums ConsumptionAlarm and
 * writes ConsumptionFaultProtectionAlarm, while still comparing against
 * ConsumptionFaultProtection.
 */
using Calculator.Common.Extensions;
using Calculator.Models;
using Calculator.Models.Base;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Calculator.Common.Helpers;

internal static class CalcShortCircuit
{
    /// <summary>
    /// Reads only the first channel. Returns 0 and zeroes every device when none HasIKZ. With
    /// several isolators it picks the stretch strictly between two consecutive ones with the lowest
    /// summed Consumption; on ties the earliest stretch is kept, because equal sums are skipped.
    /// With one isolator it picks the lighter side.
    /// </summary>
    public static double CalcIShortCircuitRing(Panel panel)
    {
        var totalConsumptionIKZ = 0d;

        var devicesHasIKZ = new List<int>();
        panel.Channels.First().Children.ForEachM(
            (item, ind) =>
            {
                if (item.DeviceItem.HasIKZ)
                    devicesHasIKZ.Add(ind);
            });

        if (devicesHasIKZ.Any() is false)
        {
            panel.Channels.First().Children.ForEachM(SetConsumptionFaultProtectionToZero);
            return totalConsumptionIKZ;
        }

        // Starting at MaxValue makes the first stretch examined always become the candidate.
        var sumChild = double.MaxValue;
        var firstList = new List<Device>();
        var secondList = new List<Device>();
        var splitByHalf = false;

        if (devicesHasIKZ.Count > 1)
            for (var i = 1; i < devicesHasIKZ.Count; i++)
            {
                var ind = devicesHasIKZ[i];
                // Take(ind).Skip(previous + 1) yields the devices strictly between the two
                // isolators; adjacent isolators give an empty list with sum 0.
                var devicesBetweenIsolators = panel.Channels.First().Children.Take(ind).Skip(devicesHasIKZ[i - 1] + 1).ToList();
                if (devicesBetweenIsolators.Sum(it => it.DeviceItem.Consumption) >= sumChild)
                    continue;

                sumChild = devicesBetweenIsolators.Sum(it => it.DeviceItem.Consumption);
                firstList = devicesBetweenIsolators;
                secondList = new List<Device>
                            {
                                panel.Channels.First().Children[devicesHasIKZ[i-1]],
                                panel.Channels.First().Children[devicesHasIKZ[i]]
                            };

                // splitByHalf is only reassigned when a new minimum is found, so after the loop it
                // belongs to the chosen stretch. Cutting happens only if that stretch draws less
                // than the two bounding isolators' ConsumptionFaultProtection combined.
                splitByHalf = sumChild < secondList.Sum(it => it.DeviceItem.ConsumptionFaultProtection);
            }
        else
        {
            secondList = new List<Device>
                        {
                            panel.Channels.First().Children[devicesHasIKZ[0]]
                        };
            var devicesAfterIsolator = panel.Channels.First().Children.Skip(devicesHasIKZ[0] + 1).ToList();
            var devicesBeforeIsolator = panel.Channels.First().Children.Take(devicesHasIKZ[0]).ToList();
            // Example: with before-side sum 1 and after-side sum 6, the before side becomes
            // firstList; equal sums also choose the before side.
            firstList = devicesBeforeIsolator.Sum(it => it.DeviceItem.Consumption) > devicesAfterIsolator.Sum(it => it.DeviceItem.Consumption) ? devicesAfterIsolator : devicesBeforeIsolator;
            splitByHalf = firstList.Sum(item => item.DeviceItem.Consumption) < secondList.Sum(it => it.DeviceItem.ConsumptionFaultProtection);
        }

        foreach (var device in panel.Channels.First().Children)
            if (splitByHalf)
            {
                // Devices in the cut-off stretch get 0, and their subtrees are not visited.
                if (firstList.Contains(device))
                    SetConsumptionFaultProtectionToZero(device);
                else
                {
                    if (secondList.Contains(device))
                    {
                        // A bounding isolator adds its own ConsumptionFaultProtection on top of
                        // its Consumption. Its subtree is processed with isChildMin false, which
                        // makes CalcIShortCircuitLine run with isLast true.
                        totalConsumptionIKZ = Math.Round(totalConsumptionIKZ + device.DeviceItem.Consumption + device.DeviceItem.ConsumptionFaultProtection, 2);
                        CalcShortCircuitForChildren(device, ref totalConsumptionIKZ, isChildMin: false);
                        SetConsumptionFaultProtection(device, totalConsumptionIKZ);
                        continue;
                    }

                    totalConsumptionIKZ = Math.Round(totalConsumptionIKZ + device.DeviceItem.Consumption, 2);
                    CalcShortCircuitForChildren(device, ref totalConsumptionIKZ);
                    SetConsumptionFaultProtection(device, Math.Round(totalConsumptionIKZ, 2));
                }
            }
            else
            {
                // Without a split, every device, isolators included, just accumulates Consumption,
                // and the total after its subtree is stored on it.
                totalConsumptionIKZ = Math.Round(totalConsumptionIKZ + device.DeviceItem.Consumption, 2);
                CalcShortCircuitForChildren(device, ref totalConsumptionIKZ);
                SetConsumptionFaultProtection(device, Math.Round(totalConsumptionIKZ, 2));
            }

        return totalConsumptionIKZ;
    }

    /// <summary>
    /// Same selection and walk as CalcIShortCircuitRing, but sums ConsumptionAlarm and writes
    /// ConsumptionFaultProtectionAlarm. The split thresholds and the extra amount added for
    /// bounding isolators still come from ConsumptionFaultProtection.
    /// </summary>
    public static double CalcIShortCircuitAlarmRing(Panel panel)
    {
        var totalConsumptionIKZA = 0d;

        var devicesHasIKZ = new List<int>();
        panel.Channels.First().Children.ForEachM(
            (item, ind) =>
            {
                if (item.DeviceItem.HasIKZ)
                    devicesHasIKZ.Add(ind);
            });

        if (devicesHasIKZ.Any() is false)
        {
            panel.Channels.First().Children.ForEachM(SetConsumptionFaultAlarmProtectionToZero);
            return totalConsumptionIKZA;
        }

        var sumChild = double.MaxValue;
        var firstList = new List<Device>();
        var secondList = new List<Device>();
        var splitByHalf = false;

        if (devicesHasIKZ.Count > 1)
            for (var i = 1; i < devicesHasIKZ.Count; i++)
            {
                var ind = devicesHasIKZ[i];
                var devicesBetweenIsolators = panel.Channels.First().Children.Take(ind).Skip(devicesHasIKZ[i - 1] + 1).ToList();
                if (devicesBetweenIsolators.Sum(it => it.DeviceItem.ConsumptionAlarm) >= sumChild)
                    continue;

                sumChild = devicesBetweenIsolators.Sum(it => it.DeviceItem.ConsumptionAlarm);
                firstList = devicesBetweenIsolators;
                secondList = new List<Device>
                            {
                                panel.Channels.First().Children[devicesHasIKZ[i-1]],
                                panel.Channels.First().Children[devicesHasIKZ[i]]
                            };

                splitByHalf = sumChild < secondList.Sum(it => it.DeviceItem.ConsumptionFaultProtection);
            }
        else
        {
            secondList = new List<Device>
                        {
                            panel.Channels.First().Children[devicesHasIKZ[0]]
                        };
            var devicesAfterIsolator = panel.Channels.First().Children.Skip(devicesHasIKZ[0] + 1).ToList();
            var devicesBeforeIsolator = panel.Channels.First().Children.Take(devicesHasIKZ[0]).ToList();
            firstList = devicesBeforeIsolator.Sum(it => it.DeviceItem.ConsumptionAlarm) > devicesAfterIsolator.Sum(it => it.DeviceItem.ConsumptionAlarm) ? devicesAfterIsolator : devicesBeforeIsolator;
            splitByHalf = firstList.Sum(item => item.DeviceItem.ConsumptionAlarm) < secondList.Sum(it => it.DeviceItem.ConsumptionFaultProtection);
        }

        foreach (var device in panel.Channels.First().Children)
            if (splitByHalf)
            {
                if (firstList.Contains(device))
                    SetConsumptionFaultAlarmProtectionToZero(device);
                else
                {
                    if (secondList.Contains(device))
                    {
                        totalConsumptionIKZA = Math.Round(totalConsumptionIKZA + device.DeviceItem.ConsumptionAlarm + device.DeviceItem.ConsumptionFaultProtection, 2);
                        CalcShortCircuitAlarmForChildren(device, ref totalConsumptionIKZA, isChildMin: false);
                        SetConsumptionFaultAlarmProtection(device, totalConsumptionIKZA);
                        continue;
                    }

                    totalConsumptionIKZA = Math.Round(totalConsumptionIKZA + device.DeviceItem.ConsumptionAlarm, 2);
                    CalcShortCircuitAlarmForChildren(device, ref totalConsumptionIKZA);
                    SetConsumptionFaultAlarmProtection(device, Math.Round(totalConsumptionIKZA, 2));
                }
            }
            else
            {
                totalConsumptionIKZA = Math.Round(totalConsumptionIKZA + device.DeviceItem.ConsumptionAlarm, 2);
                CalcShortCircuitAlarmForChildren(device, ref totalConsumptionIKZA);
                SetConsumptionFaultAlarmProtection(device, Math.Round(totalConsumptionIKZA, 2));
            }

        return totalConsumptionIKZA;
    }

    /// <summary>
    /// Walks a device's children in order, adding each child's Consumption and subtree to the
    /// shared total and storing the total on the child. Returns true only when FindLastShortCircuit
    /// finds no isolator and isLast is false; in that case every child is zeroed and the caller
    /// adds the parent's own ConsumptionFaultProtection instead. With no isolator and isLast true,
    /// every child accumulates and false is returned.
    /// </summary>
    internal static bool CalcIShortCircuitLine(PanelChild parent, ref double totalConsumptionIKZ, bool isLast = false)
    {
        var consumptionDevice = FindLastShortCircuit(parent);
        if (consumptionDevice is null && isLast is false)
        {
            parent.Children.ForEachM(item => item.ConsumptionFaultProtection = 0);
            return true;
        }

        var splitByHalf = false;
        // Once splitByHalf is set at the isolator, every later sibling gets 0 because that tail is
        // cut off.
        foreach (var child in parent.Children)
            if (splitByHalf)
            {
                child.ConsumptionFaultProtection = 0;
            }
            else if (child == consumptionDevice)
            {
                var consumptionDeviceInd = parent.Children.IndexOf(child);
                var secondList = parent.Children.Skip(consumptionDeviceInd + 1).ToList();
                var sumSecondList = secondList.Sum(it => it.DeviceItem.Consumption);
                // GetIChildren returns MaxValue when the isolator has no children or holds an
                // isolator of its own. That keeps this term from blocking the split and makes
                // isChildMin false for the recursion.
                var sumChild = GetIChildren(child);
                // The tail after the isolator is cut only if it exists and draws less than both
                // the isolator's subtree and the isolator's ConsumptionFaultProtection, which is
                // then added. Example: tail 2, subtree 5, fault protection 3 gives a split that
                // adds 3.
                if (secondList.Any() && sumChild > sumSecondList && child.DeviceItem.ConsumptionFaultProtection > sumSecondList)
                {
                    splitByHalf = true;
                    totalConsumptionIKZ = Math.Round(totalConsumptionIKZ + child.DeviceItem.ConsumptionFaultProtection, 2);
                }

                totalConsumptionIKZ = Math.Round(totalConsumptionIKZ + child.DeviceItem.Consumption, 2);
                // isChildMin is true when the isolator's own children draw less than the tail;
                // CalcShortCircuitForChildren may then cut that subtree instead.
                CalcShortCircuitForChildren(child, ref totalConsumptionIKZ, sumChild < sumSecondList, sumChild);
                child.ConsumptionFaultProtection = Math.Round(totalConsumptionIKZ, 2);
            }
            else
            {
                totalConsumptionIKZ = Math.Round(totalConsumptionIKZ + child.DeviceItem.Consumption, 2);
                CalcShortCircuitForChildren(child, ref totalConsumptionIKZ);
                child.ConsumptionFaultProtection = Math.Round(totalConsumptionIKZ, 2);
            }

        // false tells CalcShortCircuitForChildren not to add the parent's
        // ConsumptionFaultProtection.
        return false;
    }

    /// <summary>
    /// Alarm twin of CalcIShortCircuitLine: sums ConsumptionAlarm and writes
    /// ConsumptionFaultProtectionAlarm. The split threshold and the added amount still use
    /// ConsumptionFaultProtection.
    /// </summary>
    internal static bool CalcIShortCircuitAlarmLine(PanelChild parent, ref double totalConsumptionIKZA, bool isLast = false)
    {
        var consumptionDevice = FindLastShortCircuit(parent);
        if (consumptionDevice is null && isLast is false)
        {
            parent.Children.ForEachM(item => item.ConsumptionFaultProtectionAlarm = 0);
            return true;
        }

        var splitByHalf = false;
        foreach (var child in parent.Children)
            if (splitByHalf)
            {
                child.ConsumptionFaultProtectionAlarm = 0;
            }
            else if (child == consumptionDevice)
            {
                var consumptionDeviceInd = parent.Children.IndexOf(child);
                var secondList = parent.Children.Skip(consumptionDeviceInd + 1).ToList();
                var sumSecondList = secondList.Sum(it => it.DeviceItem.ConsumptionAlarm);
                var sumChildAlarmProtection = GetIAlarmChildren(child);

                if (secondList.Any() && sumChildAlarmProtection > sumSecondList && child.DeviceItem.ConsumptionFaultProtection > sumSecondList)
                {
                    splitByHalf = true;
                    totalConsumptionIKZA = Math.Round(totalConsumptionIKZA + child.DeviceItem.ConsumptionFaultProtection, 2);
                }
                totalConsumptionIKZA = Math.Round(totalConsumptionIKZA + child.DeviceItem.ConsumptionAlarm, 2);
                CalcShortCircuitAlarmForChildren(child, ref totalConsumptionIKZA, sumChildAlarmProtection < sumSecondList, sumChildAlarmProtection);
                child.ConsumptionFaultProtectionAlarm = Math.Round(totalConsumptionIKZA, 2);
            }
            else
            {
                totalConsumptionIKZA = Math.Round(totalConsumptionIKZA + child.DeviceItem.ConsumptionAlarm, 2);
                CalcShortCircuitAlarmForChildren(child, ref totalConsumptionIKZA);
                child.ConsumptionFaultProtectionAlarm = Math.Round(totalConsumptionIKZA, 2);
            }

        return false;
    }

    /// <summary>
    /// Adds a device's subtree to the shared total. A device without children adds nothing.
    /// </summary>
    private static void CalcShortCircuitForChildren(
        Device device,
        ref double totalConsumptionIKZ,
        bool? isChildMin = null,
        double sumChild = 0)
    {
        if (device.Children.Any() is false)
            return;

        // When the caller found the subtree lighter than the sibling tail and also lighter than
        // the device's ConsumptionFaultProtection, the subtree is cut. The children get 0 and only
        // that fault protection is added.
        if (isChildMin is true && sumChild < device.DeviceItem.ConsumptionFaultProtection)
        {
            device.Children.ForEachM(item => item.ConsumptionFaultProtection = 0);
            totalConsumptionIKZ = Math.Round(totalConsumptionIKZ + device.DeviceItem.ConsumptionFaultProtection, 2);
            return;
        }

        // sumChild is recomputed from the device's own children; the value passed in serves only
        // the test above.
        sumChild = GetIChildren(device);
        // isLast is true for a bounding ring isolator (isChildMin false) or when the children draw
        // more than the device's fault protection; either forces a full walk even without an inner
        // isolator. Otherwise, a child list with no isolator is zeroed.
        if (CalcIShortCircuitLine(device, ref totalConsumptionIKZ, isChildMin is false || sumChild > device.DeviceItem.ConsumptionFaultProtection) is false)
            return;

        // Reached only when CalcIShortCircuitLine zeroed all children, so the device's
        // ConsumptionFaultProtection counts in place of its subtree.
        totalConsumptionIKZ = Math.Round(totalConsumptionIKZ + device.DeviceItem.ConsumptionFaultProtection, 2);
    }

    /// <summary>
    /// Returns the summed Consumption of the children. It returns double.MaxValue when there are
    /// none or FindLastShortCircuit finds an isolator among them, so such subtrees never count as
    /// the lighter side.
    /// </summary>
    private static double GetIChildren(PanelChild parent)
    {
        if (parent.Children.Any() is false || FindLastShortCircuit(parent) is not null)
            return double.MaxValue;

        return parent.Children.Sum(item => item.DeviceItem.Consumption);
    }

    /// <summary>
    /// Alarm twin of CalcShortCircuitForChildren, with the same branches over ConsumptionAlarm and
    /// ConsumptionFaultProtectionAlarm.
    /// </summary>
    private static void CalcShortCircuitAlarmForChildren(
        Device device,
        ref double totalConsumptionIKZA,
        bool? isChildMin = null,
        double sumChild = 0)
    {
        if (device.Children.Any() is false)
            return;

        if (isChildMin is true && sumChild < device.DeviceItem.ConsumptionFaultProtection)
        {
            device.Children.ForEachM(item => item.ConsumptionFaultProtectionAlarm = 0);
            totalConsumptionIKZA = Math.Round(totalConsumptionIKZA + device.DeviceItem.ConsumptionFaultProtection, 2);
            return;
        }

        sumChild = GetIAlarmChildren(device);
        if (CalcIShortCircuitAlarmLine(device, ref totalConsumptionIKZA, isChildMin is false || sumChild > device.DeviceItem.ConsumptionFaultProtection) is false)
            return;

        totalConsumptionIKZA = Math.Round(totalConsumptionIKZA + device.DeviceItem.ConsumptionFaultProtection, 2);
    }

    /// <summary>
    /// Alarm twin of GetIChildren, summing ConsumptionAlarm with the same MaxValue cases.
    /// </summary>
    private static double GetIAlarmChildren(PanelChild parent)
    {
        if (parent.Children.Any() is false || FindLastShortCircuit(parent) is not null)
            return double.MaxValue;

        return parent.Children.Sum(item => item.DeviceItem.ConsumptionAlarm);
    }

    private static void SetConsumptionFaultProtectionToZero(Device device) => SetConsumptionFaultProtection(device, 0);

    private static void SetConsumptionFaultAlarmProtectionToZero(Device device) => SetConsumptionFaultAlarmProtection(device, 0);

    /// <summary>
    /// Math.Round without a mode rounds midpoints to the nearest even digit.
    /// </summary>
    private static void SetConsumptionFaultProtection(Device device, double consumptionFaultProtectionI) => device.ConsumptionFaultProtection = Math.Round(consumptionFaultProtectionI, 2);

    private static void SetConsumptionFaultAlarmProtection(Device device, double consumptionFaultProtectionIAlarm) => device.ConsumptionFaultProtectionAlarm = Math.Round(consumptionFaultProtectionIAlarm, 2);

    /// <summary>
    /// Finds the last child that HasIKZ. If that child is last in the list and has no children, the
    /// previous HasIKZ child is used instead. The result is null when no such child remains.
    /// </summary>
    private static Device FindLastShortCircuit(PanelChild parent)
    {
        var consumptionDevice = parent.Children.LastOrDefault(item => item.DeviceItem.HasIKZ);
        if (consumptionDevice is not null && parent.Children.IndexOf(consumptionDevice) == parent.Children.Count - 1 && consumptionDevice.Children.Any() is false)
            consumptionDevice = parent.Children.Take(parent.Children.IndexOf(consumptionDevice)).LastOrDefault(item => item.DeviceItem.HasIKZ);
        return consumptionDevice;
    }
}
