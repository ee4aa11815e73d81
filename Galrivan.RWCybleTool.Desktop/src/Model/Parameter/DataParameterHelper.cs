using System.Collections.Generic;
using System.Linq;
using Galrivan.RWCybleTool.Utils.Cyble;
using Galrivan.RWCybleTool.Utils.Exceptions;
using Galrivan.RWCybleTool.Utils.Parameters;
using Reference = Galrivan.RWCybleTool.MBusWiredManager.Frames.ParserHandler.ConfigParserHandler.InteliswMBusConfigParser.Reference;

namespace Galrivan.RWCybleTool.Desktop.Model.Parameter
{
    /// <summary>
    /// Configuration blocks of a meter by their reference (the parameter's short name).
    /// </summary>
    internal static class DataParameterHelper
    {
        /// <summary>
        /// The blocks read from the meter.
        /// </summary>
        public static IList<IDataParameter> ReadDataParameter(string miu, List<byte> blocks, IFrameManager frameManager)
        {
            return frameManager.ReadBlocksFrame(CybleManager.GetCyble(miu), blocks).ToList();
        }

        /// <summary>
        /// The parameters of the blocks, to be set then written.
        /// </summary>
        public static IList<IDataParameter> GetDataParameters(string miu, List<byte> blocks, IFrameManager frameManager)
        {
            return frameManager.GetConfigurationParameters(blocks).Select(param => (IDataParameter)new DataParameter(param)).ToList();
        }

        public static string GetValue(IList<IDataParameter> parameters, Reference reference)
        {
            return GetValue(parameters, reference.ToString());
        }

        public static string GetValue(IList<IDataParameter> parameters, string name)
        {
            return Find(parameters, name).Value;
        }

        /// <summary>
        /// Marks the parameter to be written with the value.
        /// </summary>
        public static void SetValue(IList<IDataParameter> parameters, Reference reference, string value)
        {
            var param = Find(parameters, reference.ToString());
            param.Update = value;
            param.ToUpdate = true;
        }

        private static IDataParameter Find(IList<IDataParameter> parameters, string name)
        {
            var param = parameters.FirstOrDefault(arg => arg.ShortName == name);
            if (param == null)
            {
                throw new ParameterException(name, name, ParameterException.ErrorCode.MissingParameter);
            }
            return param;
        }
    }
}
