using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Galrivan.RWCybleTool.Utils;
using Galrivan.RWCybleTool.Utils.Cyble;
using log4net;
using log4net.Appender;
using log4net.Config;
using Xunit;

namespace Galrivan.RWCybleTool.Tests
{
    /// <summary>
    /// Job 27: the program's logger, its error channel and the frames log.
    /// </summary>
    public class LoggerTests
    {
        private readonly MemoryAppender appender = new MemoryAppender();

        public LoggerTests()
        {
            BasicConfigurator.Configure(LogManager.GetRepository(typeof(LoggerTool).Assembly), appender);
        }

        [Fact]
        public void MessagesGoThroughLog4NetAndToTheUserHook()
        {
            var logger = new LoggerTool();
            var shown = new List<string>();

            Logger.LogTry(Logger.Module.Connection, Logger.Level.DEV, "port opened");
            Logger.UIMessage("no answer", "Reading");
            logger.ShowMessage = (msg, caption, withOutImage) => shown.Add(caption + ":" + msg);
            Logger.UIMessage("no answer", "Reading");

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
            Logger.ErrorSend("port busy");
            Logger.Error listener = received.Add;
            Logger.AddErrorLisner(listener);
            Logger.ErrorSend("port closed");
            Logger.RemoveErrorLisner(listener);

            Assert.Contains("port busy", received);
            Assert.Equal("port closed", received.Last());
        }

        [Fact]
        public void FramesLogListsTheModules()
        {
            new LoggerTool();
            CybleManager.Add(new Cyble("12345678", 0x2697, 0x32, 0x07));
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            try
            {
                Logger.ToXmlFramesCyble(true, file);

                var module = XDocument.Load(file).Root.Element("Cyble");
                Assert.Equal("12345678", (string)module.Attribute("Id"));
                Assert.Equal("ITW", (string)module.Attribute("Manufacturer"));
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
