using System.Collections.Generic;
using Galrivan.RWCybleTool.Utils.Parameters;

namespace Galrivan.RWCybleTool.MBusWiredManager.Frames.MBusCyble.Parameters
{
    /// <summary>
    /// Configuration to write: the parameters (those marked ToUpdate are sent), limited to the given
    /// blocks when there are some.
    /// </summary>
    public class WriteConfigParameters
    {
        public WriteConfigParameters(List<IDataParameter> parameters)
            : this(parameters, null)
        {
        }

        public WriteConfigParameters(List<IDataParameter> parameters, List<byte> blocks)
        {
            Parameters = parameters;
            Blocks = blocks;
        }

        public List<IDataParameter> Parameters { get; private set; }

        public List<byte> Blocks { get; private set; }
    }

    /// <summary>
    /// A read of the meter's memory: address, number of bytes, and whether the address is in RAM.
    /// </summary>
    public class ReadAnywhereParameters
    {
        public ReadAnywhereParameters(int address, int length, bool inRam)
        {
            Address = address;
            Length = length;
            InRam = inRam;
        }

        public int Address { get; private set; }

        public int Length { get; private set; }

        public bool InRam { get; private set; }
    }
}
