/*
 * Computes, for each device on a panel's channel, the accumulated voltage drop from the panel in
 * normal and alarm modes, and returns the largest drops through the ref voltage and voltageAlarm
 * arguments. Walking the devices in order, each segment adds current times resistance, with
 * currents in mA divided by 1000 to give volts; after each device, its own draw is removed from
 * the current carried further. Devices with children start branches, which UpdateVoltageChildren
 * walks recursively on copies of the running values, while UpdateVoltage handles plain devices.
 * CalcVoltageLine always walks forward; CalcVoltageRing first picks the direction.
 */
using System;
using System.Linq;

using Calculator.Models;

namespace Calculator.Common.Helpers
{
    /// <summary>
    /// The helper for calculate panel voltage.
    /// </summary>
    internal static class CalcVoltage
    {
        /// <summary>
        /// Calculate ring topology
        /// </summary>
        /// <param name="panel">Panel model</param>
        /// <param name="voltage">voltage normal</param>
        /// <param name="voltageAlarm">voltage alaram</param>
        /// <param name="consumption">current normal</param>
        /// <param name="consumptionAlarm">current alarm</param>
        public static void CalcVoltageRing(Panel panel, ref double voltage, ref double voltageAlarm, double consumption, double consumptionAlarm)
        {
            // In this method the two accumulators hold the normal and the alarm drop respectively,
            // in both walk directions.
            var voltageFromStart = 0.0;
            var voltageFromEnd = 0.0;
            var panelLineResistance = panel.TotalResistance;
            // First throws on a panel with no channels; only the first channel is computed.
            var activeChannel = panel.Channels.First();
            var nearestDevice = activeChannel.Children.FirstOrDefault();
            // With no devices, nothing is computed and the ref maxima are left unchanged.
            if (nearestDevice == null)
			{
                return;
			}
            // Chooses the walk direction by comparing the first device's resistance plus its
            // fault-protection resistance with the panel's total resistance plus the last device's
            // fault-protection resistance. When the first side is not smaller, devices are walked
            // forward from the first; otherwise they are walked backward from the last.
            if ((nearestDevice.TotalResistance + nearestDevice.DeviceItem.ResistanceFaultProtection) >=
                (panelLineResistance + activeChannel.Children.Last().DeviceItem.ResistanceFaultProtection))
            {
                foreach (var device in activeChannel.Children)
                {
                    if (!device.Children.Any())
                    {
                        UpdateVoltage(device, ref voltageFromStart, ref voltageFromEnd, ref consumption, ref consumptionAlarm, ref voltage, ref voltageAlarm);
                    }
                    else
                    {
                        UpdateVoltageChildren(device, ref voltageFromStart, ref voltageFromEnd, ref consumption, ref consumptionAlarm, ref voltage, ref voltageAlarm);
                    }
                }
            }
            else
            {
                for (int j = (activeChannel.Children.Count - 1); j >= 0; j--)
                {
                    var currentDevice = activeChannel.Children[j];
                    // Going backward, the last device's segment is the panel's total resistance,
                    // and every other device's segment is the TotalResistance of the device after
                    // it, each plus the current device's fault-protection resistance. For example,
                    // 100 mA over 2 + 0.5 Ohm adds 0.25 V, and a device drawing 10 mA leaves 90 mA
                    // for the next step.
                    var currentResistance = j == (activeChannel.Children.Count - 1)
                        ? panelLineResistance
                            + currentDevice.DeviceItem.ResistanceFaultProtection
                        : activeChannel.Children[j + 1].TotalResistance
                            + currentDevice.DeviceItem.ResistanceFaultProtection;

                    // A device with a non-empty Children list is a branch head, handled like
                    // UpdateVoltageChildren but with the backward segment resistance.
                    if ((currentDevice.Children != null) && (currentDevice.Children.Count > 0))
                    {
                        voltageFromStart += (consumption / 1000.0) * currentResistance;
                        voltageFromEnd += (consumptionAlarm / 1000.0) * currentResistance;
                       
                        // Only the direct children's draws are summed. That sum becomes the branch
                        // current, and it is removed from the trunk together with the device's own
                        // draw.
                        var tempCons = Math.Round(currentDevice.Children.Sum(item => item.DeviceItem.Consumption), 2);
                        var tempConsAlarm = Math.Round(currentDevice.Children.Sum(item => item.DeviceItem.ConsumptionAlarm), 2);

                        consumption = Math.Round(consumption - tempCons - currentDevice.DeviceItem.Consumption, 2);
                        consumptionAlarm = Math.Round(consumptionAlarm - tempConsAlarm - currentDevice.DeviceItem.ConsumptionAlarm, 2);

                        // Copies let the branch walk change its own drop values without shifting
                        // the trunk accumulators used by the remaining devices.
                        var tempVoltageFromStart = voltageFromStart;
                        var tempVoltageFromEnd = voltageFromEnd;
                        foreach (var device in currentDevice.Children)
                        {
                            if ((device.Children != null) && (device.Children.Count > 0))
                            {
                                UpdateVoltageChildren(device, ref tempVoltageFromStart, ref tempVoltageFromEnd, ref tempCons, ref tempConsAlarm, ref voltage, ref voltageAlarm);
                            }
                            else
                            {
                                UpdateVoltage(device, ref tempVoltageFromStart, ref tempVoltageFromEnd, ref tempCons, ref tempConsAlarm, ref voltage, ref voltageAlarm);
                            }
                        }

                        currentDevice.Voltage = Math.Round(voltageFromStart, 3);
                        currentDevice.VoltageAlarm = Math.Round(voltageFromEnd, 3);

                        // The maxima are only ever raised, so the caller's starting values act as
                        // a floor.
                        if (voltage < voltageFromStart) voltage = voltageFromStart;
                        if (voltageAlarm < voltageFromEnd) voltageAlarm = voltageFromEnd;
                    }
                    else
                    {
                        voltageFromStart += (consumption / 1000.0) * currentResistance;
                        voltageFromEnd += (consumptionAlarm / 1000.0) * currentResistance;

                        consumption = Math.Round(consumption - currentDevice.DeviceItem.Consumption, 2);
                        consumptionAlarm = Math.Round(consumptionAlarm - currentDevice.DeviceItem.ConsumptionAlarm, 2);

                        currentDevice.Voltage = Math.Round(voltageFromStart, 3);
                        currentDevice.VoltageAlarm = Math.Round(voltageFromEnd, 3);

                        if (voltage < voltageFromStart) voltage = voltageFromStart;
                        if (voltageAlarm < voltageFromEnd) voltageAlarm = voltageFromEnd;
                    }
                }
            }
        }

        /// <summary>
        /// Calculate line topolygy
        /// </summary>
        /// <param name="channel">Channel model</param>
        /// <param name="voltage">voltage normal</param>
        /// <param name="voltageAlarm">voltage alaram</param>
        /// <param name="consumption">current normal</param>
        /// <param name="consumptionAlarm">current alarm</param>
        public static void CalcVoltageLine(Channel channel, ref double voltage, ref double voltageAlarm, double consumption, double consumptionAlarm)
        {
            // Current is passed by value, so subtracting device draws never changes the caller's
            // totals; the ref maxima are raised but never reset.
            var voltageFromStart = 0.0;
            var voltageFromEnd = 0.0;

            foreach (var device in channel.Children)
            {
                if (!device.Children.Any())
                {
                    UpdateVoltage(device, ref voltageFromStart, ref voltageFromEnd, ref consumption, ref consumptionAlarm, ref voltage, ref voltageAlarm);
                }
                else
                {
                    UpdateVoltageChildren(device, ref voltageFromStart, ref voltageFromEnd, ref consumption, ref consumptionAlarm, ref voltage, ref voltageAlarm);
                }
            }
        }

        /// <summary>
        /// Update all parameters devices with children topology line and ring
        /// </summary>
        /// <param name="device">Device model</param>
        /// <param name="voltage">Voltage drop</param>
        /// <param name="voltageAlarm">Voltage drop alarm</param>
        /// <param name="consumption">Current normal</param>
        /// <param name="consumptionAlarm">Current alarm</param>
        /// <param name="maxVoltage">Voltage drop normal by active channel</param>
        /// <param name="maxVoltageAlarm">Voltage drop alarm by active channel</param>
        private static void UpdateVoltageChildren(Device device, ref double voltage, ref double voltageAlarm, ref double consumption, ref double consumptionAlarm, 
            ref double maxVoltage, ref double maxVoltageAlarm)
        {
            // The branch head's own segment carries the full incoming current, including what its
            // children draw.
            voltage = voltage + (consumption / 1000.0) * (device.TotalResistance + device.DeviceItem.ResistanceFaultProtection);
            voltageAlarm = voltageAlarm + (consumptionAlarm / 1000.0) * (device.TotalResistance + device.DeviceItem.ResistanceFaultProtection);

            var tempCons = Math.Round(device.Children.Sum(item => item.DeviceItem.Consumption), 2);
            var tempConsAlarm = Math.Round(device.Children.Sum(item => item.DeviceItem.ConsumptionAlarm), 2);

            // Two-decimal rounding keeps repeated subtraction of mA values from building up float
            // noise; for example, 100 - 30 - 5 leaves 65 for the devices after this branch.
            consumption = Math.Round(consumption - tempCons - device.DeviceItem.Consumption, 2);
            consumptionAlarm = Math.Round(consumptionAlarm - tempConsAlarm - device.DeviceItem.ConsumptionAlarm, 2);

            var tempVoltageNormal = voltage;
            var tempVoltageAlarm = voltageAlarm;

            foreach (var subDevice in device.Children) 
            {
                if ((subDevice.Children != null) && (subDevice.Children.Count > 0))
                {
                    // Recursion handles nested branches to any depth, with each level getting
                    // copies of its parent's drop values.
                    UpdateVoltageChildren(subDevice, ref tempVoltageNormal, ref tempVoltageAlarm, ref tempCons, ref tempConsAlarm, ref maxVoltage, ref maxVoltageAlarm);
                }
                else
                {
                    UpdateVoltage(subDevice, ref tempVoltageNormal, ref tempVoltageAlarm, ref tempCons, ref tempConsAlarm, ref maxVoltage, ref maxVoltageAlarm);
                }
            }

            // The head's stored drop is its trunk value rounded to three decimals, taken before
            // any drop inside its branch.
            device.Voltage = Math.Round(voltage, 3);
            device.VoltageAlarm = Math.Round(voltageAlarm, 3);

            if (maxVoltage < voltage) maxVoltage = voltage;
            if (maxVoltageAlarm < voltageAlarm) maxVoltageAlarm = voltageAlarm;
        }

        /// <summary>
        /// Update all parameters device topolygy line and ring
        /// </summary>
        /// <param name="device">Device model</param>
        /// <param name="voltage">Voltage drop</param>
        /// <param name="voltageAlarm">Voltage drop alarm</param>
        /// <param name="consumption">Current normal</param>
        /// <param name="consumptionAlarm">Current alarm</param>
        /// <param name="maxVoltage">Voltage drop normal by active channel</param>
        /// <param name="maxVoltageAlarm">Voltage drop alarm by active channel</param>
        private static void UpdateVoltage(Device device, ref double voltage, ref double voltageAlarm, ref double consumption, ref double consumptionAlarm, 
            ref double maxVoltage, ref double maxVoltageAlarm)
        {
            // The drop across this device's segment is added first, using the current still
            // flowing past it; then its own draw is removed for the next device.
            voltage = voltage + (consumption / 1000.0) * (device.TotalResistance + device.DeviceItem.ResistanceFaultProtection);
            voltageAlarm = voltageAlarm + (consumptionAlarm / 1000.0) * (device.TotalResistance + device.DeviceItem.ResistanceFaultProtection);

            consumption = Math.Round(consumption - device.DeviceItem.Consumption, 2);
            consumptionAlarm = Math.Round(consumptionAlarm - device.DeviceItem.ConsumptionAlarm, 2);

            // Stored per-device values are rounded to three decimals, while the unrounded running
            // totals carry on to the next step and into the maxima.
            device.Voltage = Math.Round(voltage, 3);
            device.VoltageAlarm = Math.Round(voltageAlarm, 3);

            if (maxVoltage < voltage) maxVoltage = voltage;
            if (maxVoltageAlarm < voltageAlarm) maxVoltageAlarm = voltageAlarm;
        }
        
    }
}
