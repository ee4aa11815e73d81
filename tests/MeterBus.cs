using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Galrivan.RWCybleTool.MBusWiredManager;
using Galrivan.RWCybleTool.Utils;
using Galrivan.RWCybleTool.Utils.Alarm;
using Galrivan.RWCybleTool.Utils.Cyble;

namespace Galrivan.RWCybleTool.Tests
{
    /// <summary>
    /// A wired M-Bus made of the meter stand-in (stubs/MBusMeter) with the meters of a file the test
    /// writes, joined by socat to a pty that Configuration names as the COM port, and the wired
    /// manager that the program opens on it. The user's messages are kept.
    /// </summary>
    public sealed class MeterBus : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "mbus" + Guid.NewGuid().ToString("N"));
        private readonly Process socat;

        public MeterBus(string meters)
        {
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "meters.xml"), meters);
            var line = Path.Combine(folder, "ttyMBus");
            var stand = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MBusMeter.exe");
            socat = Process.Start(new ProcessStartInfo("socat", $"PTY,link={line},raw,echo=0 EXEC:\"mono {stand} {Path.Combine(folder, "meters.xml")}\"") { UseShellExecute = false });
            for (int wait = 0; wait < 100 && !File.Exists(line); wait++)
            {
                Thread.Sleep(50);
            }
            Logger = new LoggerTool { ShowMessage = (msg, caption, image) => Messages.Add(msg + " " + caption) };
            Configuration.ComPorts = line;
            Configuration.Rate = ConfigBaudrate.Rate2400;
            Configuration.TimeoutResponse = 300;
            CybleManager.CybleListClear();
        }

        public LoggerTool Logger { get; }

        /// <summary>
        /// The Desktop's frame manager on this bus, over the wired manager that it makes.
        /// </summary>
        internal Galrivan.RWCybleTool.Desktop.Model.FrameManager Desktop()
        {
            Manager.Utils.ManagerFactory.Init(new Managers.ProductLoading.ManagerFactoryImpl(false));
            var wired = typeof(Galrivan.RWCybleTool.Desktop.Model.FrameManager).GetMethod("Init", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).Invoke(null, null);
            Galrivan.RWCybleTool.Desktop.Model.FrameManager.InitInstance((WiredFrameManager)wired);
            return Galrivan.RWCybleTool.Desktop.Model.FrameManager.GetInstance();
        }

        public List<string> Messages { get; } = new List<string>();

        public void Dispose()
        {
            CybleManager.CybleListClear();
            Galrivan.RWCybleTool.Utils.Frames.FrameManager.Instance?.StopService();
            if (!socat.HasExited)
            {
                socat.Kill();
            }
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// One meter of the file: primary address, identification, manufacturer, version, medium,
        /// status, then its frames, blocks and tables as XML.
        /// </summary>
        public static string Meter(int primary, string id, string version, string status, string content)
        {
            return $"<Meter primary=\"{primary}\" id=\"{id}\" manufacturer=\"ITW\" version=\"{version}\" medium=\"07\" status=\"{status}\">{content}</Meter>";
        }

        public static string Meters(params string[] meters)
        {
            return "<Meters>" + string.Concat(meters) + "</Meters>";
        }
    }
}
