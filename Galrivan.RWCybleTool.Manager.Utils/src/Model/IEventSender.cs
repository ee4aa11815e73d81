/*
 * Single-method contract for sending an EventArgs message.
 */
using System;

namespace Galrivan.RWCybleTool.Manager.Utils.Model
{
    public interface IEventSender
    {
        void Send(EventArgs msg);
    }
}
