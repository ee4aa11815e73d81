using System;
using System.Windows.Threading;

namespace Galrivan.RWCybleTool.Desktop.Helpers
{
    /// <summary>
    /// Runs work on the user interface thread.
    /// </summary>
    public static class DispatcherHelper
    {
        /// <summary>
        /// The dispatcher of the user interface thread, which the application gives at its start.
        /// </summary>
        public static Dispatcher UIDispatcher { get; set; }

        /// <summary>
        /// Runs the action on the user interface thread, waiting for it; at once when called there or
        /// when there is no user interface.
        /// </summary>
        public static void Dispatch(Action action)
        {
            if (UIDispatcher == null || UIDispatcher.CheckAccess())
            {
                action();
                return;
            }
            UIDispatcher.Invoke(DispatcherPriority.Normal, action);
        }
    }
}
