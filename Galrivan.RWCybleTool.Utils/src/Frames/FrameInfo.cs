/*
 * Contracts for received frames and their storage. IFrame gives identity, timing, signal strength,
 * norm, type and key; IFrameBase adds MBus header fields, alarm lists, validity checks, info-block
 * parsing and XML output; IDataFrame yields generic data items; IHeader holds the raw header
 * fields.
 */
using Galrivan.RWCybleTool.Utils.Alarm;
using Galrivan.RWCybleTool.Utils.Cyble;
using Galrivan.RWCybleTool.Utils.Parameters;
using Galrivan.RWCybleTool.Utils.Product;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace Galrivan.RWCybleTool.Utils.Frames
{
    public interface IFrame
    {
        String MiuId { get; }
        String Type { get; }
        DateTime TimeStamp { get; }
        Int32 Rssi { get; }
        IList<String> GetElements();
        IList<Object> GetValues();

        FrameManager.Norm Norm { get; }
        FrameManager.Frame Frame { get; }
        IFrameKey FrameKey { get; }
    }

    public interface IFrameBase : IFrame
    {
        Boolean IsMBus { get; }

        IList<EAlarmType> PendingAlarms { get; }
        IList<EAlarmType> AllAlarms { get; }

        string TimeStampText { get; }
        String Meter { get; }
        Cyble.Cyble.Address MeterAddress { get; }
        String Manufacturer { get; }
        /// <summary>
        /// Manufacturer is a string here beside the int ManufacturerId; IHeader exposes only the
        /// int form.
        /// </summary>
        int ManufacturerId { get; }
        byte Version { get; }
        byte Device { get; }

        bool IsBasicCyble();
        bool IsHeaderValide();
        bool IsAddressValide { get; }

        bool ParseInfoBloc(byte[] frame);

        String ToXml(ProductType product);
    }

    public interface IDataFrame : IFrame
    {
        IEnumerable<IData> GetData();
    }

    public interface IHeader
    {
        IList<EAlarmType> PendingAlarms { get; }
        IList<EAlarmType> AllAlarms { get; }

        Int32 Manufacturer { get; }
        Byte Version { get; }
        Byte Device { get; }
        String Meter { get; }
        Boolean IsLongHeader { get; }
        Boolean IsAddressValide { get; }
    }

    /// <summary>
    /// Internal, so only this assembly can use it; frames are looked up by IFrameKey, which
    /// declares its own Equals(IFrameKey), or by type alone through Last.
    /// </summary>
    internal interface IFrameDictionary
    {
        IEnumerable<IFrame> Values { get; }
        void Clear();
        bool ContainsKey(IFrameKey key);
        IFrame Frame(IFrameKey key);
        IFrame Last(FrameManager.Frame type);
        void Add(IFrame frame);
    }
}
