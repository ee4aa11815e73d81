using System;
using System.Collections.Generic;
using Galrivan.RWCybleTool.Utils.Frames;

namespace Galrivan.RWCybleTool.Manager.Utils.Model
{
    /// <summary>
    /// Shows (Enabled) or hides the waiting message, which the user may cancel when CanCancel.
    /// </summary>
    public class EventWaiting : EventArgs
    {
        public EventWaiting(bool enabled, string message = null, bool canCancel = false)
        {
            Enabled = enabled;
            Message = message;
            CanCancel = canCancel;
        }

        public bool Enabled { get; private set; }

        public string Message { get; private set; }

        public bool CanCancel { get; private set; }
    }

    /// <summary>
    /// While Locked, the waiting message stays shown whatever ends the waiting.
    /// </summary>
    public class EventLockWaiting : EventArgs
    {
        public EventLockWaiting(bool locked)
        {
            Locked = locked;
        }

        public bool Locked { get; private set; }
    }

    /// <summary>
    /// Asks for the connection that the settings describe.
    /// </summary>
    public class EventConnection : EventArgs
    {
    }

    /// <summary>
    /// Result of the check of a configuration write: what the meter gives back that differs from
    /// what was written (empty when all was written).
    /// </summary>
    public class EventParametersControl : EventArgs
    {
        public EventParametersControl(string miu, IEnumerable<ParametersControlError> errorList)
        {
            Miu = miu;
            ErrorList = errorList;
        }

        public string Miu { get; private set; }

        public IEnumerable<ParametersControlError> ErrorList { get; private set; }
    }

    /// <summary>
    /// The meter the user works on has changed.
    /// </summary>
    public class EventSelectedMiu : EventArgs
    {
        public EventSelectedMiu(string id)
        {
            Id = id;
        }

        public string Id { get; private set; }
    }

    /// <summary>
    /// A frame was received.
    /// </summary>
    public class EventFrame : EventArgs
    {
        public EventFrame(IFrame frame)
        {
            Frame = frame;
        }

        public IFrame Frame { get; private set; }
    }
}
