using System;
using Galrivan.RWCybleTool.Utils;

namespace Galrivan.RWCybleTool.Manager.Utils.ViewUtils
{
    /// <summary>
    /// Base of the view models and managers that log under their name and run one of two actions
    /// on a condition.
    /// </summary>
    public abstract class ExecuteLog<T>
    {
        protected readonly string name;

        protected ExecuteLog(string name)
        {
            this.name = name;
        }

        /// <summary>
        /// Logs the message under the name, once the program's logger exists.
        /// </summary>
        protected void Log(Logger.Level level, string msg)
        {
            if (Logger.Instance != null)
            {
                Logger.Instance.Log(Logger.Module.Gui, level, name + " " + msg);
            }
        }

        /// <summary>
        /// Runs whenTrue or whenFalse on the argument; exceptions pass through.
        /// </summary>
        protected void ExecuteUnsafe<TArg>(TArg arg, bool condition, Action<TArg> whenTrue, Action<TArg> whenFalse)
        {
            if (condition)
            {
                whenTrue(arg);
            }
            else
            {
                whenFalse(arg);
            }
        }

        /// <summary>
        /// Runs whenTrue or whenFalse; exceptions pass through.
        /// </summary>
        protected void ExecuteUnsafe(bool condition, Action whenTrue, Action whenFalse)
        {
            if (condition)
            {
                whenTrue();
            }
            else
            {
                whenFalse();
            }
        }
    }
}
