using System;
using System.Windows;

namespace Galrivan.RWCybleTool.Desktop.Helpers
{
    /// <summary>
    /// Runs work on the user interface thread.
    /// </summary>
    public static class DispatcherHelper
    {
        /// <summary>
        /// Runs the action on the application's thread, waiting for it; at once when called there or
        /// when there is no application.
        /// </summary>
        public static void Dispatch(Action action)
        {
            var dispatcher = Application.Current == null ? null : Application.Current.Dispatcher;
            if (dispatcher == null || dispatcher.CheckAccess())
            {
                action();
                return;
            }
            dispatcher.Invoke(action);
        }
    }
}
