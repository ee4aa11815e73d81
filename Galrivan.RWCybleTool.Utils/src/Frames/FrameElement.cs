/*
 * Interfaces for the elements a frame is made of. Every element has a name, short name, id and
 * data parameter; value results add the decoded value, raw bytes and XML output, and data results
 * add an optional Vife byte. The other interfaces are parsers for different element shapes,
 * reading a byte array or a miu string, and some also format text back into bytes.
 */
using System;
using System.Collections.Generic;
using Galrivan.RWCybleTool.Utils.Cyble;
using Galrivan.RWCybleTool.Utils.Parameters;
using Galrivan.RWCybleTool.Utils.Product;
using Galrivan.RWCybleTool.Utils.Alarm;

namespace Galrivan.RWCybleTool.Utils.Frames
{
    #region Interface

    public interface IFrameElement
    {
        String Name { get; }
        String ShortName { get; }
        Int32 Id { get; }
        IDataParameter DataParameter { get; }
    }

    public interface IFrameElementValue : IFrameElement
    {
        Object Value { get; }
        String ValueToString();
        Byte[] RawData { get; }
        /// <summary>
        /// Length is nullable here, unlike IFrameElementText.Length, so a value may carry no
        /// length.
        /// </summary>
        int? Length { get; }
        String ToXml(ProductType product, bool parsing = false);
    }

    public interface IFrameElementData : IFrameElementValue, IFrameElement
    {
        byte? Vife { get; }
    }

    internal interface IFrameElementWhithParser : IFrameElement
    {
        /// <summary>
        /// The offset is a ref int?, so the parse can move the caller's position, and that position
        /// may be null.
        /// </summary>
        IFrameElementData Parse(Byte[] frame, ref Int32? offset);
    }

    internal interface IFrameElementText : IFrameElementWhithParser, IFrameElement
    {
        int Length { get; }
    }

    public interface IFrameElementBitField : IFrameElement
    {
        Int32 NbrElems { get; }

        IFrameElementBitFieldElem Element(int id);

        IFrameElementData[] Parse(byte[] frame, ref Int32? offset);

        IFrameElementData[] Parse(byte[] frame, ref Int32? offset, bool fromHeader);
    }

    public interface IFrameElementBitFieldElem : IFrameElement
    {
        UInt32 Mask { get; }
        Boolean Inverted { get; }
    }

    internal interface IFrameElementAlarm : IFrameElement
    {
        /// <summary>
        /// Both alarm lists are plain ints, unlike IFrameBase, which exposes EAlarmType lists.
        /// </summary>
        IEnumerable<Int32> PendingAlarms { get; }
        IEnumerable<Int32> AllAlarms { get; }

        IFrameElementData Parse(byte[] frame, ref Int32? offset);
    }


    public interface IFrameElementDataId : IFrameElement
    {
        int DataId { get; }

        IFrameElementData Parse(String miu);
    }

    internal interface IFrameElementDataIndex : IFrameElement
    {
        IFrameElementValue Parse(String miu);
    }

    internal interface IFrameElementIndex : IFrameElement
    {
        /// <summary>
        /// Index parsers use a non-nullable ref int cursor, unlike the int? offset of the element
        /// parsers above.
        /// </summary>
        IFrameElementValue Parse(byte[] frame, ref int posFrame);

        byte[] Format(string value);
    }

    public interface IFrameElementIndexArray : IFrameElement
    {
        IFrameElementValue[] Parse(byte[] frame, ref int posFrame);

        void Init();

        byte[] Format(Int32 id, string value);
    }

    internal interface IFrameElementTextVarLengthIndex : IFrameElement
    {
       IFrameElementValue Parse(byte[] frame, ref int posFrame);

       /// <summary>
       /// Format takes an optional length as int? beside the text to encode.
       /// </summary>
       byte[] Format(String value, Int32? length);
    }

    #endregion

}
