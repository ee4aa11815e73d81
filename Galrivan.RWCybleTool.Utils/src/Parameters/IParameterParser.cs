/*
 * Converts parameters into one byte array, and parses a frame, given a cyble string and order
 * bytes, into frame element values.
 */
using System.Collections.Generic;
using Galrivan.RWCybleTool.Utils.Frames;

namespace Galrivan.RWCybleTool.Utils.Parameters
{
    public interface IParameterParser
    {
        byte[] Format(IEnumerable<IDataParameter> parameters);

        List<IFrameElementValue> Parse(string cyble, byte[] orders, byte[] frame);
    }
}
