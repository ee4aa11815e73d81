using Galrivan.RWCybleTool.Utils.Frames;

namespace Galrivan.RWCybleTool.Utils.Connection
{
    public abstract class CommandsBase
    {
        protected readonly IFrameMng manager;

        protected CommandsBase(IFrameMng manager)
        {
            this.manager = manager;
        }

        /// <summary>
        ///   Manage the frame Sending to the module
        /// </summary>
        /// <param name="frame">The frame to send</param>
        protected void SendFrame(IFrame frame)
        {
            // The second argument is always null here, so no callback is attached.
            manager.Send(frame, null);
        }

        /// <summary>
        ///   Manage the creation of wrong framer for testing.
        /// </summary>
        /// <param name="id"> Device Id</param>
        /// <param name="manufac">Manufacturare Id</param>
        /// <param name="version">Version of the frame</param>
        /// <param name="device">Device type</param>
        protected void SendWrongFrame(string id, int manufac, byte version, byte device)
        {
            // Deliberately sends a malformed frame built from these fields, for testing how the
            // module reacts.
            manager.WrongFrameSend(id, manufac, version, device);
        }

        protected virtual void Log(Logger.Level level, string msg)
        {
            Logger.Instance.Log(Logger.Module.Commands, level, msg);
        }
    }
}
