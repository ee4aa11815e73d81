/*
 * Service start, stop and status control plus calls keyed by a miu string: removal, the next
 * FrameManager request, and an operation with an untyped parameter.
 */
using Galrivan.RWCybleTool.Utils.Frames;

namespace Galrivan.RWCybleTool.Utils.Connection
{
    public interface ICommands
    {
        void StopService();
        void StartService();
        bool IsServiceStarted();
        void CybleRemove(string miu);
        void CybleListClear();
        void NextRequest(string miu, FrameManager.Request req);
        void Operation(string miu, FrameManager.Cmd cmd, object parameter);
    }
}
