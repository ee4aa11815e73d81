using System;
using System.Collections.Generic;
using System.Linq;
using Galrivan.RWCybleTool.MBusWiredManager.Frames;
using Galrivan.RWCybleTool.Utils;
using Galrivan.RWCybleTool.Utils.Cyble;
using Galrivan.RWCybleTool.Utils.Exceptions;
using Galrivan.RWCybleTool.Utils.Export.CsvDatalog;
using Galrivan.RWCybleTool.Utils.Frames;
using Galrivan.RWCybleTool.Utils.Parameters;
using Galrivan.RWCybleTool.Utils.Product;
using Galrivan.RWCybleTool.Utils.Product.Display;
using Galrivan.RWCybleTool.Utils.Product.Intelis;
using Galrivan.RWCybleTool.Utils.Resources;

namespace Galrivan.RWCybleTool.Managers.ProductLoading
{
    /// <summary>
    /// What the utilities ask of the wired M-Bus: error messages, product profiles and exports.
    /// </summary>
    public class WiredUtilsFactory : UtilsFactoryImpl
    {
        public WiredUtilsFactory()
            : base(new WiredErrorManager(), new WiredProductManager())
        {
        }

        public override IExport GetExport(ProductType productType)
        {
            return new IndexDatalogExport();
        }
    }

    /// <summary>
    /// The user's message for each kind of error.
    /// </summary>
    public class WiredErrorManager : IErrorManager
    {
        public string Message(ErrorLevel level)
        {
            switch (level)
            {
                case ErrorLevel.Communication:
                    return ResxErrors.ErrCommunication;
                case ErrorLevel.Frame:
                    return ResxErrors.ErrTreatmentFrame;
                case ErrorLevel.Request:
                    return ResxErrors.ErrCybleRequest;
                case ErrorLevel.Configuration:
                    return ResxErrors.ErrConfiguration;
                case ErrorLevel.Internal:
                    return ResxErrors.ErrInternal;
                case ErrorLevel.NoKey:
                    return ResxErrors.KeyUnknown;
            }
            return ResxErrors.ErrUnknown;
        }
    }

    /// <summary>
    /// Profiles of the products found on the line.
    /// </summary>
    public class WiredProductManager : IProductManager
    {
        public IProductProfile GetProduct(ProductType product, FrameManager.Norm norm)
        {
            return new WiredProductProfile(product);
        }
    }

    /// <summary>
    /// A product on the wired line: its configuration blocks are the layout of ConfigReadFrame.
    /// Intelis meters can be encrypted, locked and unlocked, and have a display.
    /// </summary>
    public class WiredProductProfile : IProductProfile
    {
        private readonly bool intelis;

        public WiredProductProfile(ProductType product)
        {
            intelis = IntelisHelper.IsIntelis(product);
        }

        public int GetBlockSize(int id)
        {
            return ConfigReadFrame.Length(id);
        }

        public IEnumerable<ICommandToSend> GetCommandsToSend(IList<IDataParameter> list)
        {
            var data = new byte[] { 0x02 }.Concat(ConfigReadFrame.Format(list)).ToArray();
            return new List<ICommandToSend> { new CommandToSend(FrameManager.Cmd.WriteConfig.ToString(), 0xA5, data) };
        }

        public bool ShowView(ViewEnum view)
        {
            return view != ViewEnum.DisplaySetUp || intelis;
        }

        public MBusType MBusType => ManagerFactoryImpl.Wireless ? MBusType.wMBus : MBusType.MBus;

        public ProtocolType ProtocolType => intelis ? ProtocolType.MbusRead : ProtocolType.Standard;

        public DateType DateType => DateType.TypeF;

        public ParameterValueType ParameterValueType => ParameterValueType.Text;

        public bool IsEncrypted => intelis;

        public bool IsUsedDutyCycle => false;
    }

    /// <summary>
    /// The index log of a meter in a CSV file: one line per value, with its date.
    /// </summary>
    public class IndexDatalogExport : IExport
    {
        /// <summary>
        /// Address of the index log in the meter's memory.
        /// </summary>
        public const int Address = 0x1000;

        public void IndexDatalog(ICyble miu, string path)
        {
            var log = (MemoryFrame)CybleManager.CybleFrame(miu.Id, FrameManager.Frame.ReadAnywhere);
            CsvHelper.Export(path, IndexLog(log.Bytes), false);
        }

        /// <summary>
        /// Lines of the index log: date and time of the last value (type F), period in minutes (2
        /// bytes), then the values (4 bytes each, litres), the oldest first. A value FFFFFFFF is
        /// empty.
        /// </summary>
        public static IList<IList<object>> IndexLog(byte[] log)
        {
            var last = (DateTime)new Galrivan.RWCybleTool.Utils.Transformer.DateTypeFConverter().TransformData(log);
            int period = log[4] + (log[5] << 8);
            var values = Enumerable.Range(0, (log.Length - 6) / 4).Select(i => BitConverter.ToUInt32(log, 6 + 4 * i)).ToList();
            return values.Select((value, i) => (IList<object>)new List<object> { last.AddMinutes(-period * (values.Count - 1 - i)), value })
                .Where(line => (uint)line[1] != uint.MaxValue).ToList();
        }
    }
}
