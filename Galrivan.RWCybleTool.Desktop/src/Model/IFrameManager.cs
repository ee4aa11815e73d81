/*
 * Declares what the recalibration and DataParameterHelper ask of the frame manager: frame
 * listeners, reading configuration blocks and building writable parameters, writing the
 * configuration, test mode, locking and laboratory information. DataParameterHelper turns
 * ReadBlocksFrame results into a list and wraps each GetConfigurationParameters result in a new
 * DataParameter before values are set.
 */
using System.Collections.Generic;
using Galrivan.RWCybleTool.MBusWiredManager.Frames.MBusCyble.Parameters;
using Galrivan.RWCybleTool.Utils.Cyble;
using Galrivan.RWCybleTool.Utils.Parameters;

namespace Galrivan.RWCybleTool.Desktop.Model
{
    /// <summary>
    /// What the recalibration asks of the program's frame manager.
    /// </summary>
    internal interface IFrameManager
    {
        void AddListener(FrameManager.FrameReceived listener);

        void RemoveListener(FrameManager.FrameReceived listener);

        void Information(string miu);

        IEnumerable<IDataParameter> ReadBlocksFrame(ICyble miu, List<byte> blocksFrame);

        IEnumerable<IDataParameter> GetConfigurationParameters(List<byte> blocksFrame = null);

        void WriteConfig(ICyble miu, WriteConfigParameters data);

        void TestModeEnter(ICyble miu, int duration);

        void TestModeExit(ICyble miu);

        void Lock(ICyble miu);

        void Unlock(ICyble miu, bool total);

        void WriteLaboInformation(ICyble miu);
    }
}
