/*
 * Status flags, lifecycle states, a version-based product type and an MBus address, plus ICyble,
 * the read view of one product together with data access keyed by an int id.
 */
using Galrivan.RWCybleTool.Utils.Frames;
using Galrivan.RWCybleTool.Utils.Product;
using System;
using System.Collections.Generic;
using Galrivan.Mcn.Utils.Enumeration;
using Galrivan.RWCybleTool.Utils.Alarm;

namespace Galrivan.RWCybleTool.Utils.Cyble
{
    public enum EMIUStatus
    {
        CRCError,
        AlarmDetection,
        BatteryAlarm,
        MemorizedRemovalAlarm,
        RealTimeRemovalAlarm,
        ClockSynchronisation,
        AlarmMagneticTamper
    }

    public enum EProductState
    {
        Idle,
        Npro,
        Corrupt,
        Lock,
        Unlock
    }

    /// <summary>
    /// A cast from EnumProductGeneration maps 20, 35, 40 and 64 onto these members; Intelis (50)
    /// has no counterpart here.
    /// </summary>
    public enum ProductTypeByVersion
    {
        MBusV2 = 20,
        MBusV2Dsmr = 35,
        MBusV2Oms = 40,
        MBusV2Dsmr4 = 64,
    }

    public interface IMBusAddress
    {
        int Address { get; }

        int Manufacturer { get; }

        byte Version { get; }

        byte Device { get; }

        /// <summary>
        /// Object already supplies ToString, so redeclaring it adds no requirement an implementing
        /// class must meet.
        /// </summary>
        string ToString();
    }

    /// <summary>
    /// Product Nomenclature
    /// Define how the product is configured
    /// </summary>
    public interface ICyble
    {
        string Id { get; }

        string Manufacturer { get; }

        String Meter { get; }

        IMBusAddress MBusAddress { get; }

        Cyble.Address MiuAddress { get; }

        Cyble.Address MeterAddress { get; }

        ProductType ProductType { get; }

        IProductProfile ProductProfile { get; }

        Cyble.State Status { get; }

        IEnumerable<Alarm.EAlarmType> Alarms { get; }

        FrameManager.Norm Norm { get; }

        bool IsBasic { get; }

        /// <summary>
        /// GetDataValue, GetData, DataAdd and DataUpdate all key data by an int id; DataAdd's name
        /// defaults to null and DataUpdate returns a bool.
        /// </summary>
        Object GetDataValue(int id);

        CybleData GetData(int id);

        void DataAdd(int id, Object value, String name = null);

        bool DataUpdate(int id, Object value);
    }
}
