/*
 * Describes one product: block sizes by id, which views to show, the commands to send for a
 * parameter list, and its M-Bus, protocol, date and value types, plus encryption and duty-cycle
 * flags.
 */
using System.Collections.Generic;
using Galrivan.RWCybleTool.Utils.Parameters;
using Galrivan.RWCybleTool.Utils.Product.Display;

namespace Galrivan.RWCybleTool.Utils.Product
{
    public interface IProductProfile
    {
        int GetBlockSize(int id);

        IEnumerable<ICommandToSend> GetCommandsToSend(IList<IDataParameter> list);

        bool ShowView(ViewEnum view);

        MBusType MBusType { get; }

        ProtocolType ProtocolType { get; }

        DateType DateType { get; }

        ParameterValueType ParameterValueType { get; }

        bool IsEncrypted { get; }

        bool IsUsedDutyCycle { get; }
    }
}
