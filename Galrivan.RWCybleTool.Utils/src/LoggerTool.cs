using System;
using log4net;
using log4net.Config;

namespace Galrivan.RWCybleTool.Utils
{
    /// <summary>
    /// The program's logger: becomes Logger.Instance when created and writes through log4net, one
    /// log4net logger by module. Messages for the user go to the window hooks the program sets;
    /// without them, they are logged.
    /// </summary>
    public class LoggerTool : Logger
    {
        /// <summary>
        /// Configures log4net from the program's configuration file unless it is configured
        /// already, then becomes Logger.Instance.
        /// </summary>
        public LoggerTool()
        {
            if (!LogManager.GetRepository(typeof(LoggerTool).Assembly).Configured)
            {
                XmlConfigurator.Configure(LogManager.GetRepository(typeof(LoggerTool).Assembly));
            }

            Instance = this;
        }

        /// <summary>
        /// Shows a message to the user: message, caption, without image.
        /// </summary>
        public Action<string, string, bool> ShowMessage { get; set; }

        /// <summary>
        /// Shows a message in two parts to the user: message, second message, caption, without
        /// image.
        /// </summary>
        public Action<string, string, string, bool> ShowMessageWithDetail { get; set; }

        public override bool IsForTest()
        {
            return false;
        }

        public override void Log(Module module, Level level, string msg)
        {
            var log = LogManager.GetLogger(typeof(LoggerTool).Assembly, module.ToString());
            switch (level)
            {
                case Level.Error:
                    log.Error(msg);
                    break;
                case Level.Info:
                    log.Info(msg);
                    break;
                default:
                    log.Debug(msg);
                    break;
            }
        }

        protected override void UserMessage(string msg, string caption, bool block, bool withOutImage = false)
        {
            if (ShowMessage == null)
            {
                Log(Module.Gui, Level.Info, caption + " : " + msg);
                return;
            }

            ShowMessage(msg, caption, withOutImage);
        }

        protected override void UserMessage(string msg, string msg2, string caption, bool block, bool withOutImage = false)
        {
            if (ShowMessageWithDetail == null)
            {
                Log(Module.Gui, Level.Info, caption + " : " + msg + " - " + msg2);
                return;
            }

            ShowMessageWithDetail(msg, msg2, caption, withOutImage);
        }

        protected override void UserMessage(Exception ex, string caption, bool block)
        {
            Log(Module.Gui, Level.Error, caption + " : " + ex);
            if (ShowMessage != null)
            {
                ShowMessage(ex.Message, caption, false);
            }
        }
    }
}
