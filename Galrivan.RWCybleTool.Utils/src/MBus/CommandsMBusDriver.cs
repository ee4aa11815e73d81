/*
 * An abstract command base that adds no members of its own and only hands its frame manager and
 * connection to the Commands constructor.
 */
using Galrivan.RWCybleTool.Utils;
using Galrivan.RWCybleTool.Utils.Connection;
using Galrivan.RWCybleTool.Utils.Frames;

namespace Galrivan.RWCybleTool.Utils.MBus
{
    public abstract class CommandsMBusDriver : Commands
    {
        protected CommandsMBusDriver(FrameManager manager, ConnectionSmp connection) : base(manager, connection)
        {
        }
    }
}
