using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using Galrivan.RWCybleTool.MBusWiredManager.Frames;
using Galrivan.RWCybleTool.MBusWiredManager.Frames.MBusCyble;
using Galrivan.RWCybleTool.MBusWiredManager.Frames.MBusCyble.Parameters;
using Galrivan.RWCybleTool.MBusWiredManager.Frames.ParserHandler.CustomerParameterParserHandler;
using Galrivan.RWCybleTool.MBusWiredManager.Scanning;
using Galrivan.RWCybleTool.Managers.ProductLoading;
using Galrivan.RWCybleTool.Utils;
using Galrivan.RWCybleTool.Utils.Cyble;
using Galrivan.RWCybleTool.Utils.Frames;
using Galrivan.RWCybleTool.Utils.MBus;
using Galrivan.RWCybleTool.Utils.Parameters;
using Galrivan.RWCybleTool.Utils.Product;
using Galrivan.RWCybleTool.Utils.Product.Commun.FrameBuilder;
using Galrivan.RWCybleTool.Utils.Transformer;
using Reference = Galrivan.RWCybleTool.MBusWiredManager.Frames.ParserHandler.ConfigParserHandler.InteliswMBusConfigParser.Reference;

namespace Galrivan.RWCybleTool.MBusWiredManager
{
    /// <summary>
    /// The frame manager of the meters on the wired M-Bus: it opens the serial line that
    /// Configuration names, finds the meters (point to point, by primary or secondary address, or by
    /// scanning the bus) and runs on them the operations of the program.
    /// </summary>
    public class WiredFrameManager : FrameManager
    {
        private const byte PointToPoint = 254;

        private readonly WiredConnection line;
        private readonly WiredCommands commands;
        private readonly string serialNumber;
        private readonly byte[] version;
        private readonly Dictionary<string, byte> selectedFrames = new Dictionary<string, byte>();
        private Thread scan;
        private volatile bool scanStopped;

        /// <param name="serialNumber">Serial number of the licence, written with the laboratory information</param>
        /// <param name="version">Version of the program (8 bytes), written with the laboratory information</param>
        public WiredFrameManager(string serialNumber, byte[] version)
        {
            this.serialNumber = serialNumber ?? string.Empty;
            this.version = version;
            line = new WiredConnection();
            commands = new WiredCommands(this, line);
            driver = commands;
            Initialize();
        }

        protected override void InitApplication()
        {
            UtilsFactory.Init(new WiredUtilsFactory(), this);
        }

        #region Finding the meters

        /// <summary>
        /// The meter alone on the bus (point to point, address 254).
        /// </summary>
        public string Identify()
        {
            return Identify(PointToPoint);
        }

        /// <summary>
        /// The meter at a primary address; null, and the user is told, when none answers.
        /// </summary>
        public string Identify(int address)
        {
            var frame = Find((byte)address);
            if (frame == null)
            {
                NoAnswer(address.ToString());
            }
            return frame == null ? null : frame.MiuId;
        }

        /// <summary>
        /// The meter whose identification number Configuration gives; null, and the user is told,
        /// when none answers.
        /// </summary>
        public string IdentifySecondary()
        {
            var mask = Configuration.SecondaryAddress.ToString("D8");
            var frame = FindSecondary(mask);
            if (frame == null)
            {
                NoAnswer(mask);
            }
            return frame == null ? null : frame.MiuId;
        }

        /// <summary>
        /// Scans the bus away from the calling thread: each primary address of the range, or the
        /// secondary addresses by wildcards narrowed digit by digit where the answers collide.
        /// running gets each meter found, endWaiting is called at the end; Disconnect stops it.
        /// </summary>
        public void Scanning(bool primary, int start, int end, Action endWaiting, Action<string> running)
        {
            ScanningHelper.Answers.Clear();
            scanStopped = false;
            scan = new Thread(() =>
            {
                try
                {
                    if (primary)
                    {
                        for (int address = start; address <= end && !scanStopped; address++)
                        {
                            Found(Find((byte)address), running);
                        }
                    }
                    else
                    {
                        ScanSecondary("FFFFFFFF", running);
                    }
                }
                catch (Exception e)
                {
                    Logger.ErrorSend("WiredFrameManager.Scanning " + e.Message);
                }
                finally
                {
                    endWaiting();
                }
            }) { IsBackground = true };
            scan.Start();
        }

        /// <summary>
        /// A scan tries each mask once: the narrowing asks many that nobody answers.
        /// </summary>
        private void ScanSecondary(string mask, Action<string> running)
        {
            if (scanStopped || !commands.Select(null, SecondaryAddress(mask), 1))
            {
                return;
            }
            var frame = commands.Collision ? null : commands.Request(null, WiredCommands.Answer.Data, commands.RequestData(SecondaryAddresseManager.SECONDARY));
            if (frame != null)
            {
                commands.AddSecondary(frame.MiuId, ((DataFrame)frame).Address);
                Found(frame, running);
                return;
            }
            int digit = mask.IndexOf('F');
            for (char c = '0'; digit >= 0 && c <= '9'; c++)
            {
                ScanSecondary(mask.Substring(0, digit) + c + mask.Substring(digit + 1), running);
            }
        }

        private void Found(IFrame frame, Action<string> running)
        {
            if (frame == null)
            {
                return;
            }
            var data = (DataFrame)frame;
            ScanningHelper.Answers.Add(new ScanningAnswer(data, data.PrimaryAddress));
            running(string.Format("{0} {1} ({2})", data.MiuId, data.Manufacturer, data.PrimaryAddress));
        }

        /// <summary>
        /// SND_NKE then REQ_UD2 at a primary address: the meter's data frame, null when none or
        /// several answer.
        /// </summary>
        private IFrame Find(byte address)
        {
            if (commands.Request(null, WiredCommands.Answer.Data, commands.Reset(address)) == null)
            {
                return null;
            }
            var frame = commands.Request(null, WiredCommands.Answer.Data, commands.RequestData(address));
            if (frame != null)
            {
                commands.AddPrimary(frame.MiuId, address);
            }
            return frame;
        }

        private IFrame FindSecondary(string mask)
        {
            if (!commands.Select(null, SecondaryAddress(mask)) || commands.Collision)
            {
                return null;
            }
            var frame = commands.Request(null, WiredCommands.Answer.Data, commands.RequestData(SecondaryAddresseManager.SECONDARY));
            if (frame != null)
            {
                commands.AddSecondary(frame.MiuId, ((DataFrame)frame).Address);
            }
            return frame;
        }

        /// <summary>
        /// Secondary address of an identification number written with F wildcards, any manufacturer,
        /// version and medium.
        /// </summary>
        private static byte[] SecondaryAddress(string mask)
        {
            return Enumerable.Range(0, 4).Select(i => Convert.ToByte(mask.Substring(6 - 2 * i, 2), 16)).Concat(new byte[] { 0xFF, 0xFF, 0xFF, 0xFF }).ToArray();
        }

        private static void NoAnswer(string address)
        {
            Logger.UIMessage(Utils.Resources.ResxStrings.SeqNoAnswer, address, false, false);
        }

        /// <summary>
        /// Leaves the meters: stops a running scan (the meters found stay), then SND_NKE to the
        /// selected ones (253), which deselects them; no meter is current any more.
        /// </summary>
        public void Disconnect()
        {
            scanStopped = true;
            scan?.Join();
            CurrentMiu = null;
            commands.Request(null, WiredCommands.Answer.Data, commands.Reset(SecondaryAddresseManager.SECONDARY));
        }

        #endregion

        #region Operations

        /// <summary>
        /// The frame that the next data reading of the meter selects.
        /// </summary>
        public void SelectedFrameRequest(string miu, byte frame)
        {
            selectedFrames[miu] = frame;
        }

        public override void Operation(string miu, Cmd operation)
        {
            byte frame;
            selectedFrames.TryGetValue(miu, out frame);
            switch (operation)
            {
                case Cmd.Exchange:
                case Cmd.Basic:
                case Cmd.SelectedFrame:
                    driver.Operation(miu, operation, new byte[] { 0x50, frame });
                    return;
                case Cmd.Standard:
                    driver.Operation(miu, operation, new byte[] { 0x50 });
                    return;
                case Cmd.ReadConfig:
                    driver.Operation(miu, operation, new byte[] { 0xA5, 0x01 }.Concat(ConfigReadFrame.Blocks(CybleManager.GetCyble(miu).ProductType)).ToArray());
                    return;
                case Cmd.Unlock:
                    driver.Operation(miu, operation, LockMode(CybleManager.GetCyble(miu), true, false));
                    return;
                case Cmd.Install:
                case Cmd.UnInstall:
                    Write(miu, operation, Reference.INSTALL, operation == Cmd.Install ? "1" : "0");
                    return;
                case Cmd.ResetAlarms:
                    Write(miu, operation, Reference.ALARMS, bool.TrueString);
                    return;
                case Cmd.Test116:
                    Write(miu, operation, Reference.TEST_116, "1");
                    return;
                case Cmd.Date:
                    Write(miu, operation, Reference.DATE_TIME, "NOW");
                    return;
                case Cmd.ActiveEncryption:
                    Write(miu, operation, Reference.ENCRYPTION, "1");
                    return;
                case Cmd.Info:
                case Cmd.EndExchange:
                    driver.Operation(miu, operation, null);
                    return;
            }
            Logger.Instance.Log(Logger.Module.Commands, Logger.Level.Error, "WiredFrameManager.Operation without data: " + operation);
        }

        /// <summary>
        /// p: the configuration to write (WriteConfigParameters), or the SND_UD itself (CI and data).
        /// </summary>
        public override void Operation(ICyble miu, Cmd operation, object p)
        {
            var write = p as WriteConfigParameters;
            if (write != null)
            {
                var parameters = write.Blocks == null ? write.Parameters : write.Parameters.Where(param => write.Blocks.Contains((byte)param.Id));
                driver.Operation(miu.Id, operation, new byte[] { 0xA5, 0x02 }.Concat(ConfigReadFrame.Format(parameters)).ToArray());
                return;
            }
            if (p is byte[])
            {
                driver.Operation(miu.Id, operation, p);
                return;
            }
            Operation(miu.Id, operation);
        }

        public override bool IsOperating(string miu)
        {
            bool operating;
            return commands.Operating.TryGetValue(miu, out operating) && operating;
        }

        public override bool SendCommand(ICyble miu, ICommandToSend cmd)
        {
            return commands.Execute(miu.Id, cmd.Name, Request.WriteConfig, new[] { (byte)cmd.Code }.Concat(cmd.Data).ToArray());
        }

        public void FdrRequest(string miu, FdrType type)
        {
            commands.Execute(miu, Cmd.Fdr.ToString(), Request.ReadBlock, new byte[] { 0xA5, 0x03, (byte)type });
        }

        public override IFdr CybleFdr(string miu)
        {
            var frame = CybleFrame(miu, Frame.MBusBloc) as FdrFrame;
            return frame == null ? null : frame.Fdr;
        }

        /// <summary>
        /// Reads length bytes of the meter's memory from address (up to 255).
        /// </summary>
        public void ReadAnywhere(string miu, int address, int length, bool inRam)
        {
            commands.Execute(miu, Request.ReadAnywhere.ToString(), Request.ReadAnywhere, new byte[] { 0xA5, 0x04, (byte)address, (byte)(address >> 8), (byte)length, (byte)(inRam ? 1 : 0) });
        }

        /// <summary>
        /// The index log of the meter (see IndexDatalogExport), read from its memory (up to 255
        /// bytes); null when the meter does not answer.
        /// </summary>
        public override byte[] ReadIndexDatalog(ICyble miu, int size)
        {
            ReadAnywhere(miu.Id, IndexDatalogExport.Address, size, false);
            var frame = IsOperating(miu.Id) ? CybleFrame(miu.Id, Frame.ReadAnywhere) as MemoryFrame : null;
            return frame == null ? null : frame.Bytes;
        }

        public void TestModeEnter(ICyble miu, int duration)
        {
            Write(miu.Id, Cmd.WriteConfig, Reference.TEST_MODE, duration.ToString());
        }

        public void TestModeExit(ICyble miu)
        {
            Write(miu.Id, Cmd.WriteConfig, Reference.TEST_MODE, "0");
        }

        public void Lock(ICyble miu)
        {
            commands.Execute(miu.Id, Request.Lock.ToString(), Request.Lock, LockMode(miu, false, false));
        }

        /// <summary>
        /// Unlocks with the total or the partial code of the meter (read with its information).
        /// </summary>
        public void Unlock(ICyble miu, bool total)
        {
            commands.Execute(miu.Id, Request.Unlock.ToString(), Request.Unlock, LockMode(miu, true, total));
        }

        private static byte[] LockMode(ICyble miu, bool unlock, bool total)
        {
            var request = CommunFrameBuilder.LockMode(miu, unlock, total);
            return new[] { request.CIField }.Concat(request.Data).ToArray();
        }

        public void ResetAlarms(ICyble miu)
        {
            ResetAlarms(miu.Id);
        }

        public void ResetAlarms(string miu)
        {
            Operation(miu, Cmd.ResetAlarms);
        }

        public void Test116(string miu)
        {
            Operation(miu, Cmd.Test116);
        }

        public void SetDateTime(string miu)
        {
            Operation(miu, Cmd.Date);
        }

        /// <summary>
        /// Writes the laboratory information: today, the version of the program and the serial number
        /// of its licence.
        /// </summary>
        public void WriteLaboInformation(ICyble miu)
        {
            var information = ((byte[])new DateTypeFConverter().TransformValue(DateTime.Now)).Concat(version.Take(8))
                .Concat(Encoding.ASCII.GetBytes(serialNumber.PadRight(8).Substring(0, 8))).ToArray();
            Write(miu.Id, Cmd.WriteConfig, Reference.LABO_INFORMATION, Utils.Utils.Converter(information));
        }

        public override void BatteryReplacement(ICyble miu, bool resetUsine)
        {
            Write(miu.Id, Cmd.WriteConfig, Reference.BATTERY, resetUsine ? "2" : "1");
        }

        /// <summary>
        /// Writes the customer parameters to their blocks.
        /// </summary>
        public void SetCustomerParameters(string miu, List<ICustomerParameter> customerParameters)
        {
            var parameters = ConfigReadFrame.Parameters(customerParameters.Select(param => param.Block).ToArray()).Select(param => new DataParameter(param)).ToList();
            foreach (var param in parameters)
            {
                param.Update = customerParameters.First(arg => arg.Block == param.Id).Value;
                param.ToUpdate = true;
            }
            driver.Operation(miu, Cmd.WriteConfig, new byte[] { 0xA5, 0x02 }.Concat(ConfigReadFrame.Format(parameters)).ToArray());
        }

        /// <summary>
        /// Reads the customer parameters from their blocks.
        /// </summary>
        public void GetCustomerParameters(string miu, List<ICustomerParameter> customerParameters)
        {
            var read = ReadParameterBlockSynchro(CybleManager.GetCyble(miu), customerParameters.Select(param => param.Block).ToList(), true);
            foreach (var param in customerParameters)
            {
                param.Value = read == null ? null : read.First(arg => arg.Id == param.Block).Value;
            }
        }

        private void Write(string miu, Cmd operation, Reference block, string value)
        {
            var param = new DataParameter(ConfigReadFrame.Parameters(new[] { (byte)block }).First()) { Update = value, ToUpdate = true };
            driver.Operation(miu, operation, new byte[] { 0xA5, 0x02 }.Concat(ConfigReadFrame.Format(new[] { param })).ToArray());
        }

        #endregion

        #region Configuration blocks

        public static bool UpdateConfigurationParameter(int id, string value)
        {
            return ConfigReadFrame.Update(id, value);
        }

        /// <summary>
        /// The parameters of the blocks (all blocks when null), with their default values.
        /// </summary>
        public static IEnumerable<IDataParameter> GetConfigurationParameters(List<byte> blocksFrame)
        {
            return ConfigReadFrame.Parameters(blocksFrame == null ? ConfigReadFrame.AllBlocks : blocksFrame.ToArray());
        }

        /// <summary>
        /// Reads blocks outside any operation; sendFrame hands the answer to the listeners too.
        /// </summary>
        private ConfigReadFrame ReadBlocks(ICyble miu, List<byte> blocksFrame, bool sendFrame)
        {
            commands.Quiet = !sendFrame;
            try
            {
                return commands.Ask(miu.Id, new byte[] { 0xA5, 0x01 }.Concat(blocksFrame).ToArray()) as ConfigReadFrame;
            }
            finally
            {
                commands.Quiet = false;
            }
        }

        public override IEnumerable<IDataParameter> ReadParameterBlockSynchro(ICyble miu, List<byte> blocksFrame, bool sendFrame = false)
        {
            var frame = ReadBlocks(miu, blocksFrame, sendFrame);
            return frame == null ? null : frame.GetDataParameters(blocksFrame);
        }

        /// <summary>
        /// Reads blocks, the answer handed to the listeners too.
        /// </summary>
        public override IEnumerable<IDataParameter> ReadParameterBlockFrame(ICyble miu, List<byte> blocksFrame)
        {
            return ReadParameterBlockSynchro(miu, blocksFrame, true);
        }

        public override IEnumerable<IData> ReadMBusBlockSynchro(ICyble miu, List<byte> blocksFrame, bool sendFrame = false)
        {
            var frame = ReadBlocks(miu, blocksFrame, sendFrame);
            return frame == null ? null : frame.GetDataParameters(blocksFrame).Select(param => (IData)new CybleData(param.Id, param.Value, param.Name)).ToList();
        }

        #endregion

        #region Frames

        /// <summary>
        /// The frame of an answer, by what was asked for: the acknowledgement (E5, no header), the
        /// meter's data or information, configuration blocks, an FDR table or memory.
        /// </summary>
        public override IFrame Parse(string id, IHeader header, byte[] control, byte[] frame, int rssi)
        {
            var wired = header as WiredHeader;
            if (wired == null)
            {
                return new AckFrame(id, commands.Expected == WiredCommands.Answer.Selection ? Frame.MiuSelection : Frame.Ack);
            }
            switch (commands.Expected)
            {
                case WiredCommands.Answer.Info:
                    return new InfoFrame(id, wired, control[1], (int)Configuration.Rate);
                case WiredCommands.Answer.Config:
                    return new ConfigReadFrame(id, wired, commands.Asked, frame);
                case WiredCommands.Answer.Fdr:
                    return new FdrFrame(id, wired, (FdrType)commands.Asked[0], frame);
                case WiredCommands.Answer.Memory:
                    return new MemoryFrame(id, wired, frame);
            }
            byte number;
            selectedFrames.TryGetValue(id, out number);
            return new DataFrame(id, wired, number, control[1], frame);
        }

        public override IList<FrameBase.FrameDescription> GetListDescriptions()
        {
            var config = new FrameBase.FrameDescription("ConfigRead", Frame.ConfigReadFrame);
            foreach (var param in GetConfigurationParameters(null))
            {
                config.Add(param.Name);
            }
            return new List<FrameBase.FrameDescription>
            {
                new FrameBase.FrameDescription("Data", Frame.Data),
                new FrameBase.FrameDescription("Info", Frame.Info),
                config,
                new FrameBase.FrameDescription("Fdr", Frame.MBusBloc),
                new FrameBase.FrameDescription("Memory", Frame.ReadAnywhere)
            };
        }

        public override Header CybleHeader(byte[] data)
        {
            return new WiredHeader(data);
        }

        /// <summary>
        /// Forgets the state of the link: frame count bits and selection.
        /// </summary>
        public override void ConnectionReset()
        {
            commands.ResetLink();
        }

        #endregion
    }
}
