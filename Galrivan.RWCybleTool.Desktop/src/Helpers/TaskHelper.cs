using System;
using System.Threading.Tasks;
using Galrivan.RWCybleTool.Manager.Utils.Model;
using Galrivan.RWCybleTool.Utils;
using FrameManager = Galrivan.RWCybleTool.Desktop.Model.FrameManager;

namespace Galrivan.RWCybleTool.Desktop.Helpers
{
    /// <summary>
    /// Runs work in the background, with the waiting message shown meanwhile when asked.
    /// </summary>
    public static class TaskHelper
    {
        private static readonly object communication = new object();

        /// <summary>
        /// Runs the action on a task. onException (may be null) gets what it threw.
        /// </summary>
        public static Task StartTask(string message, Action action, Action<AggregateException> onException, bool waiting)
        {
            if (waiting)
            {
                FrameManager.GetInstance().SendEvent(new EventWaiting(true, message));
            }
            return Task.Factory.StartNew(() =>
            {
                // A new thread does not take the user's culture.
                Configuration.SetCulture();
                action();
            }).ContinueWith(task =>
            {
                if (waiting)
                {
                    FrameManager.GetInstance().EndWaiting();
                }
                if (task.Exception != null && onException != null)
                {
                    onException(task.Exception);
                }
            });
        }

        /// <summary>
        /// As StartTask, for work on the meters: one at a time, as the bus serves one request at a
        /// time.
        /// </summary>
        public static Task StartTaskForCom(string message, Action action, Action<AggregateException> onException, bool waiting)
        {
            return StartTask(message, () =>
            {
                lock (communication)
                {
                    action();
                }
            }, onException, waiting);
        }
    }
}
