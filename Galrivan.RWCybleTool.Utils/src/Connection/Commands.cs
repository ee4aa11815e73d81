/*
 * Base for the command sets that drive a Cyble module over an IConnection. It opens, checks and
 * closes that connection, sends raw frames, and hands parsing of received frames to the frame
 * manager kept by CommandsBase. Subclasses supply removal, list clearing, request sequencing,
 * operations, frame reception and decryption. Send and IsServiceStarted use the connection
 * directly, so they need a non-null one, while StartService and StopService do nothing when it is
 * null.
 */
using System;
using Galrivan.RWCybleTool.Utils.Exceptions;
using Galrivan.RWCybleTool.Utils.Frames;
using Galrivan.RWCybleTool.Utils.Parameters;
using static Galrivan.RWCybleTool.Utils.Logger;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Galrivan.RWCybleTool.MBusWiredManager")]

namespace Galrivan.RWCybleTool.Utils.Connection
{
    /// <summary>
    ///   Abstract class which holds all the commands available to the Cyble module.
    /// </summary>
    /// <remarks>
    ///    This class has a strong impact on the timing of the request processing 
    /// </remarks>
    public abstract class Commands : CommandsBase, ICommands
    {
        protected readonly IConnection connection;
        protected Commands(IFrameMng manager, IConnection connection)
            : base(manager)
        {
            this.connection = connection;
        }

        /// <summary>
        /// Logs the message with the error code appended, then throws a UtilException that carries
        /// only the message and the code. It never returns normally, so it can end a failure
        /// branch.
        /// </summary>
        protected void Exception(string msg, UtilException.ErrorCode error)
        {
            var exceptionMsg = $"{msg} - Exception Code {error}";
            Log(Level.Error, exceptionMsg);
            throw new UtilException(msg, error);
        }

        /// <summary>
        /// Closing an already open connection before opening it again makes this call act as a
        /// restart.
        /// </summary>
        public virtual void StartService()
        {
            if (connection != null)
            {
                if (connection.IsOpenned)
                    connection.Close();
                connection.Open();
            }
        }

        public virtual bool IsServiceStarted()
        {
            return connection.IsOpenned;
        }

        public virtual void StopService()
        {
            if (connection != null)
                connection.Close();
        }

        public abstract void CybleRemove(string miu);
        public abstract void CybleListClear();
        public abstract void NextRequest(string miu, FrameManager.Request req);
        public abstract void Operation(string miu, FrameManager.Cmd cmd, object parameter);

        /// <summary>
        /// Raw bytes go straight to the connection here, without the frame manager that SendFrame
        /// in the base class uses. The friend assembly declared above can call this method.
        /// </summary>
        internal void Send(byte[] frame)
        {
            if (!connection.IsIdleMode) // not IDLE : turnaround
                connection.IdleMode();
            connection.Send(frame);
        }

        internal abstract bool FrameReceiver(int position, int lengthBuffer, byte[] buffer);

        protected abstract void FrameDecryptor(string miu, byte[] frame);
        /// <summary>
        /// Lets subclasses parse received frames with the same frame manager that is used for
        /// sending.
        /// </summary>
        protected IFrame Parse(string id, IHeader header, byte[] control, byte[] frame, int rssi)
        {
            return manager.Parse(id, header, control, frame, rssi);
        }
    }
}
