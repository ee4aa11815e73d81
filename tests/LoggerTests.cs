/*
 * Checks two paths through the program's static Logger. Messages go out through log4net and, once
 * a hook is set, to the ShowMessage hook of the LoggerTool that became Logger.Instance. Errors
 * sent before any listener is added still reach a listener added later.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galrivan.RWCybleTool.Utils;
using log4net;
using log4net.Appender;
using log4net.Config;
using Xunit;

namespace Galrivan.RWCybleTool.Tests
{
    /// <summary>
    /// The program's logger and its error channel (the frames log: SettingsViewModelsTests).
    /// </summary>
    public class LoggerTests
    {
        private readonly MemoryAppender appender = new MemoryAppender();

        public LoggerTests()
        {
            // xUnit makes a new instance for each test, so each test gets its own MemoryAppender
            // on the repository of LoggerTool's assembly, and GetEvents reads only that appender.
            BasicConfigurator.Configure(LogManager.GetRepository(typeof(LoggerTool).Assembly), appender);
        }

        [Fact]
        public void MessagesGoThroughLog4NetAndToTheUserHook()
        {
            var logger = new LoggerTool();
            var shown = new List<string>();

            Logger.LogTry(Logger.Module.Connection, Logger.Level.DEV, "port opened");
            // The same UIMessage is sent twice, once before the hook is set and once after; the
            // test expects a single log event with that text and a single shown entry.
            Logger.UIMessage("no answer", "Reading");
            logger.ShowMessage = (msg, caption, withOutImage) => shown.Add(caption + ":" + msg);
            Logger.UIMessage("no answer", "Reading");

            // Constructing a LoggerTool is expected to make it Logger.Instance.
            Assert.Same(logger, Logger.Instance);
            var events = appender.GetEvents();
            Assert.Contains(events, e => e.LoggerName == "Connection" && e.Level == log4net.Core.Level.Debug && e.RenderedMessage == "port opened");
            Assert.Single(events, e => e.RenderedMessage.Contains("no answer"));
            Assert.Equal(new[] { "Reading:no answer" }, shown);
        }

        [Fact]
        public void ErrorsWaitForAListener()
        {
            var received = new List<string>();
            // Sent while no listener is registered; the test expects it delivered once the
            // listener is added, before the later message.
            Logger.ErrorSend("port busy");
            Logger.Error listener = received.Add;
            Logger.AddErrorLisner(listener);
            Logger.ErrorSend("port closed");
            Logger.RemoveErrorLisner(listener);

            Assert.Contains("port busy", received);
            Assert.Equal("port closed", received.Last());
        }
    }
}
