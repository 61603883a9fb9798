/*
 * Holds a fixed lookup table of figures for each device type: consumption in the normal and alarm
 * states, consumption and resistance tied to fault protection, how many addresses a device takes,
 * and two flags. The table is a public static dictionary that an object initializer builds before
 * the field is first accessed. Each entry is a DeviceItem with only some properties set, and the
 * rest keep the C# defaults of 0 or false. Callers read a device's figures by its EDeviceType key,
 * and the class has no methods and does no calculation of its own.
 */
namespace Calculator.Common.Items
{
    using System.Collections.Generic;
    using Enums;

    /// <summary>
    /// Plain data holder with public setters. Nothing here checks that values are non-negative or
    /// that the flags agree with the numbers, so those rules hold only as far as the table entries
    /// below keep them.
    /// </summary>
    public class DeviceItem
    {
        /// <summary>
        /// Every entry sets this. LMP_1 is the only one at 0, and the others run from 0.15 (ISO_FP)
        /// to 22 (AMC_Line).
        /// </summary>
        public double Consumption { get; set; }
        /// <summary>
        /// This equals Consumption in every entry except AM_NO (1.2 becomes 7) and AMZ_NO (3.2
        /// becomes 11). A total over the alarm figures therefore differs from the normal total only
        /// through those two types.
        /// </summary>
        public double ConsumptionAlarm { get; set; }
        /// <summary>
        /// Stays at the default 0 unless an entry sets it. Entries that set it use 2, except
        /// EridanIZOExT and EridanIZOExP, which use 7.8. MC, EridanIPRISO and EridanUDPISO have
        /// HasIKZ true but keep 0 here, so HasIKZ alone does not imply a nonzero value.
        /// </summary>
        public double ConsumptionFaultProtection { get; set; }
        /// <summary>
        /// Most types take 1. AMC_44 and AMZ_8 take 8, AMC_42 takes 6, PS 5, AMR_4 4, AM_PC 3, and
        /// the three EridanDisplayBoard types take 2, 3 and 10. ISO_FP, ISO_FP_T, LMP_1,
        /// EridanIZOExT and EridanIZOExP take 0. Each _ISO variant keeps the count of its base
        /// type, so AMC_44_ISO also takes 8.
        /// </summary>
        public int CountAddress { get; set; }
        /// <summary>
        /// Only ISO_FP_T and EridanIZOExT are true. EridanIZOExP matches EridanIZOExT in every
        /// other property, so this flag is the only thing that tells those two entries apart.
        /// </summary>
        public bool HasChildren { get; set; }

        /// <summary>
        /// Stays false unless an entry sets it. Every entry with HasIKZ true also sets
        /// ResistanceFaultProtection: 0.1, or 0.2 for the Eridan types. The reverse does not hold,
        /// because IDPL_SHA has a resistance of 0.1 with HasIKZ false.
        /// </summary>
        public bool HasIKZ { get; set; }

        /// <summary>
        /// Stays 0 unless an entry sets it, and only 0.1 and 0.2 appear in the table. Because 0 is
        /// the default, an entry that leaves this unset reads the same as one that sets 0.
        /// </summary>
        public double ResistanceFaultProtection { get; set; }


        /// <summary>
        /// Each DeviceItem here is a single shared instance that every reader of the same key gets.
        /// Setting a property on a looked-up item therefore changes it for all later lookups.
        /// Reading a missing key through the indexer throws KeyNotFoundException, while TryGetValue
        /// returns false instead. Example: DeviceItems[EDeviceType.AMZ_NO] gives Consumption 3.2,
        /// ConsumptionAlarm 11 and CountAddress 1. It also gives HasIKZ false,
        /// ConsumptionFaultProtection 0 and ResistanceFaultProtection 0, all from the defaults.
        /// </summary>
        public static Dictionary<EDeviceType, DeviceItem> DeviceItems = new()
        {
            [EDeviceType.MC] = new DeviceItem()
                { Consumption = 20, ConsumptionAlarm = 20, CountAddress = 1, HasChildren = false, HasIKZ = true, ResistanceFaultProtection = 0.1 },
            [EDeviceType.IPD_SHA] = new DeviceItem()
                { Consumption = 0.3, ConsumptionAlarm = 0.3, CountAddress = 1, HasChildren = false },
            [EDeviceType.IPD_SHA_ISO] = new DeviceItem()
            {
                Consumption = 0.4, ConsumptionAlarm = 0.4, CountAddress = 1, HasChildren = false, HasIKZ = true,
                ConsumptionFaultProtection = 2, ResistanceFaultProtection = 0.1
            },
            [EDeviceType.IPT_SHA] = new DeviceItem()
                { Consumption = 0.3, ConsumptionAlarm = 0.3, CountAddress = 1, HasChildren = false },
            [EDeviceType.IPT_SHA_ISO] = new DeviceItem()
            {
                Consumption = 0.4, ConsumptionAlarm = 0.4, CountAddress = 1, HasChildren = false, HasIKZ = true,
                ConsumptionFaultProtection = 2, ResistanceFaultProtection = 0.1
            },
            [EDeviceType.IDPL_SHA] = new DeviceItem()
                { Consumption = 1, ConsumptionAlarm = 1, CountAddress = 1, HasChildren = false, ResistanceFaultProtection = 0.1 },

            [EDeviceType.IDPL_SHA_ISO] = new DeviceItem()
            {
                Consumption = 1, ConsumptionAlarm = 1, CountAddress = 1, HasChildren = false, HasIKZ = true,
                ConsumptionFaultProtection = 2, ResistanceFaultProtection = 0.1
            },
            [EDeviceType.IPR_SHA] = new DeviceItem()
            {
                Consumption = 1.5, ConsumptionAlarm = 1.5, CountAddress = 1, HasChildren = false, HasIKZ = true,
                ConsumptionFaultProtection = 2, ResistanceFaultProtection = 0.1
            },
            [EDeviceType.UDP_SHA] = new DeviceItem()
            {
                Consumption = 1.5, ConsumptionAlarm = 1.5, CountAddress = 1, HasChildren = false, HasIKZ = true,
                ConsumptionFaultProtection = 2, ResistanceFaultProtection = 0.1
            },
            [EDeviceType.AM_NO] = new DeviceItem()
                { Consumption = 1.2, ConsumptionAlarm = 7, CountAddress = 1, HasChildren = false },
            [EDeviceType.AM_NC] = new DeviceItem()
                { Consumption = 2, ConsumptionAlarm = 2, CountAddress = 1, HasChildren = false },
            [EDeviceType.ISO_FP] = new DeviceItem()
            {
                Consumption = 0.15, ConsumptionAlarm = 0.15, CountAddress = 0, HasChildren = false, HasIKZ = true,
                ConsumptionFaultProtection = 2, ResistanceFaultProtection = 0.1
            },
            [EDeviceType.ISO_FP_T] = new DeviceItem()
            {
                Consumption = 0.2, ConsumptionAlarm = 0.2, CountAddress = 0, HasChildren = true, HasIKZ = true,
                ConsumptionFaultProtection = 2, ResistanceFaultProtection = 0.1
            },
            [EDeviceType.AVO_5] = new DeviceItem()
                { Consumption = 5, ConsumptionAlarm = 5, CountAddress = 1, HasChildren = false },
            [EDeviceType.AVO_10] = new DeviceItem()
                { Consumption = 10, ConsumptionAlarm = 10, CountAddress = 1, HasChildren = false },
            [EDeviceType.AMZ_NC] = new DeviceItem()
                { Consumption = 4, ConsumptionAlarm = 4, CountAddress = 1, HasChildren = false },
            [EDeviceType.AMZ_NO] = new DeviceItem()
                { Consumption = 3.2, ConsumptionAlarm = 11, CountAddress = 1, HasChildren = false },
            [EDeviceType.AMC_PS] = new DeviceItem()
                { Consumption = 2, ConsumptionAlarm = 2, CountAddress = 1, HasChildren = false },
            [EDeviceType.AMC_Line] = new DeviceItem()
                { Consumption = 22, ConsumptionAlarm = 22, CountAddress = 1, HasChildren = false },
            [EDeviceType.AMR] = new DeviceItem()
                { Consumption = 1.5, ConsumptionAlarm = 1.5, CountAddress = 1, HasChildren = false },
            [EDeviceType.AMK] = new DeviceItem()
                { Consumption = 1.5, ConsumptionAlarm = 1.5, CountAddress = 1, HasChildren = false },
            [EDeviceType.AMS] = new DeviceItem()
                { Consumption = 2, ConsumptionAlarm = 2, CountAddress = 1, HasChildren = false },
            [EDeviceType.AMC_44] = new DeviceItem()
                { Consumption = 1.5, ConsumptionAlarm = 1.5, CountAddress = 8, HasChildren = false },
            [EDeviceType.AMC_44_ISO] = new DeviceItem()
            {
                Consumption = 1.5, ConsumptionAlarm = 1.5, CountAddress = 8, HasChildren = false, HasIKZ = true,
                ConsumptionFaultProtection = 2, ResistanceFaultProtection = 0.1
            },
            [EDeviceType.AMC_42] = new DeviceItem()
                { Consumption = 7, ConsumptionAlarm = 7, CountAddress = 6, HasChildren = false },
            [EDeviceType.AMC_42_ISO] = new DeviceItem()
            {
                Consumption = 7, ConsumptionAlarm = 7, CountAddress = 6, HasChildren = false, HasIKZ = true,
                ConsumptionFaultProtection = 2, ResistanceFaultProtection = 0.1
            },
            [EDeviceType.AMR_4] = new DeviceItem()
                { Consumption = 7, ConsumptionAlarm = 7, CountAddress = 4, HasChildren = false },
            [EDeviceType.AMR_4_ISO] = new DeviceItem()
            {
                Consumption = 7, ConsumptionAlarm = 7, CountAddress = 4, HasChildren = false, HasIKZ = true,
                ConsumptionFaultProtection = 2, ResistanceFaultProtection = 0.1
            },
            [EDeviceType.AMZ_8] = new DeviceItem()
                { Consumption = 7, ConsumptionAlarm = 7, CountAddress = 8, HasChildren = false },
            [EDeviceType.AMZ_8_ISO] = new DeviceItem()
            {
                Consumption = 7, ConsumptionAlarm = 7, CountAddress = 8, HasChildren = false, HasIKZ = true,
                ConsumptionFaultProtection = 2, ResistanceFaultProtection = 0.1
            },
            [EDeviceType.PS] = new DeviceItem()
                { Consumption = 1.5, ConsumptionAlarm = 1.5, CountAddress = 5, HasChildren = false },
            [EDeviceType.AM_PC] = new DeviceItem()
                { Consumption = 1.5, ConsumptionAlarm = 1.5, CountAddress = 3, HasChildren = false },
            [EDeviceType.LMP_1] = new DeviceItem()
                { Consumption = 0, ConsumptionAlarm = 0, CountAddress = 0, HasChildren = false },
            [EDeviceType.EridanIPR] = new DeviceItem()
                { Consumption = 1, ConsumptionAlarm = 1, CountAddress = 1, HasChildren = false },
            [EDeviceType.EridanIPRISO] = new DeviceItem()
            {
                Consumption = 2, ConsumptionAlarm = 2, CountAddress = 1, HasChildren = false, HasIKZ = true,
                ResistanceFaultProtection = 0.2
            },
            [EDeviceType.EridanUDP] = new DeviceItem()
                { Consumption = 1, ConsumptionAlarm = 1, CountAddress = 1, HasChildren = false },
            [EDeviceType.EridanUDPISO] = new DeviceItem()
            {
                Consumption = 2, ConsumptionAlarm = 2, CountAddress = 1, HasChildren = false, HasIKZ = true,
                ResistanceFaultProtection = 0.2
            },
            [EDeviceType.EridanSMK] = new DeviceItem()
                { Consumption = 1, ConsumptionAlarm = 1, CountAddress = 1, HasChildren = false },
            [EDeviceType.EridanIPTEx] = new DeviceItem()
                { Consumption = 1, ConsumptionAlarm = 1, CountAddress = 1, HasChildren = false },
            [EDeviceType.EridanIK] = new DeviceItem()
                { Consumption = 2, ConsumptionAlarm = 2, CountAddress = 1, HasChildren = false },
            [EDeviceType.EridanIKUF] = new DeviceItem()
                { Consumption = 2, ConsumptionAlarm = 2, CountAddress = 1, HasChildren = false },
            [EDeviceType.EridanOOPZ] = new DeviceItem()
                { Consumption = 2, ConsumptionAlarm = 2, CountAddress = 1, HasChildren = false },
            [EDeviceType.EridanOOPK] = new DeviceItem()
                { Consumption = 2, ConsumptionAlarm = 2, CountAddress = 1, HasChildren = false },
            [EDeviceType.EridanDisplayBoard] = new DeviceItem()
                { Consumption = 2, ConsumptionAlarm = 2, CountAddress = 2, HasChildren = false },
            [EDeviceType.EridanDisplayBoardK] = new DeviceItem()
                { Consumption = 2, ConsumptionAlarm = 2, CountAddress = 3, HasChildren = false },
            [EDeviceType.EridanDisplayBoardI] = new DeviceItem()
                { Consumption = 2, ConsumptionAlarm = 2, CountAddress = 10, HasChildren = false },
            [EDeviceType.EridanIZOExT] = new DeviceItem()
            {
                Consumption = 1.2, ConsumptionAlarm = 1.2, CountAddress = 0, HasChildren = true, HasIKZ = true,
                ConsumptionFaultProtection = 7.8, ResistanceFaultProtection = 0.2
            },
            [EDeviceType.EridanIZOExP] = new DeviceItem()
            {
                Consumption = 1.2, ConsumptionAlarm = 1.2, CountAddress = 0, HasChildren = false, HasIKZ = true,
                ConsumptionFaultProtection = 7.8, ResistanceFaultProtection = 0.2
            }
        };
    }
}
