using System;
using Galrivan.RWCybleTool.Utils;

namespace Galrivan.RWCybleTool.Manager.Utils.ViewUtils
{
    /// <summary>
    /// Base of the view models whose commands report their failure to the user instead of
    /// throwing.
    /// </summary>
    public abstract class ExecuteCmd<T> : ExecuteLog<T>
    {
        public delegate void Cmd();

        public delegate bool CmdRBool();

        protected ExecuteCmd(string name)
            : base(name)
        {
        }

        /// <summary>
        /// Runs the command; a failure is logged and shown to the user, and gives false.
        /// </summary>
        protected bool Execute(CmdRBool cmd)
        {
            try
            {
                return cmd();
            }
            catch (Exception e)
            {
                Log(Logger.Level.Error, e.Message);
                Logger.UIMessage(e.Message, name);
                return false;
            }
        }
    }
}
