using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using Galrivan.RWCybleTool.Manager.Utils.Security;
using Galrivan.RWCybleTool.Utils;
using Galrivan.RWCybleTool.Utils.Cyble;
using Galrivan.RWCybleTool.Utils.Frames;
using Galrivan.RWCybleTool.Utils.MBus;

namespace Galrivan.RWCybleTool.MBusWiredManager
{
    /// <summary>
    /// The M-Bus master on the wired line: turns the requests of the Sequencer into link frames
    /// (SND_NKE, REQ_UD2 with the FCB toggled, SND_UD), and each frame received into a frame of the
    /// frame manager, handed to its listeners.
    /// </summary>
    internal class WiredCommands : CommandsMBusDriver
    {
        /// <summary>
        /// What the next RSP_UD holds, set by the SND_UD that asked for it.
        /// </summary>
        internal enum Answer
        {
            Data,
            Selection,
            Info,
            Config,
            Fdr,
            Memory
        }

        private readonly WiredConnection line;
        private readonly Dictionary<byte, bool> fcb = new Dictionary<byte, bool>();
        private readonly Dictionary<string, byte[]> secondaryAddresses = new Dictionary<string, byte[]>();
        private readonly Dictionary<string, byte> primaryAddresses = new Dictionary<string, byte>();
        private readonly SecondaryAddresseManager secondary = new SecondaryAddresseManager();
        private readonly AutoResetEvent progress = new AutoResetEvent(false);
        private readonly ConcurrentQueue<IFrame> answers = new ConcurrentQueue<IFrame>();
        private int sent;
        private volatile int handled;
        private Dictionary<FrameManager.Request, byte[]> sends = new Dictionary<FrameManager.Request, byte[]>();
        private byte[] lastRequest;
        private int sentTick;
        private Answer nextAnswer;

        internal WiredCommands(FrameManager manager, WiredConnection line)
            : base(manager, line)
        {
            this.line = line;
            line.AddReceiver(FrameReceiver);
        }

        /// <summary>
        /// The meter the last request went to.
        /// </summary>
        internal string Miu { get; private set; }

        /// <summary>
        /// What the answer of the last request holds.
        /// </summary>
        internal Answer Expected { get; private set; }

        /// <summary>
        /// The blocks, FDR table or memory the last SND_UD asked for.
        /// </summary>
        internal byte[] Asked { get; private set; }

        /// <summary>
        /// The frame of the last answer received, null when none came.
        /// </summary>
        internal IFrame LastAnswer { get; private set; }

        /// <summary>
        /// Whether the answer of the last request was a bad frame (several meters answering at once).
        /// </summary>
        internal bool Collision { get; private set; }

        /// <summary>
        /// While set, the frames received go to nobody but the one who asked for them.
        /// </summary>
        internal bool Quiet { get; set; }

        private static int Timeout
        {
            get { return Configuration.TimeoutResponse > 0 ? Configuration.TimeoutResponse : 1000; }
        }

        #region Addresses

        internal void AddPrimary(string miu, byte address)
        {
            primaryAddresses[miu] = address;
            secondaryAddresses.Remove(miu);
        }

        internal void AddSecondary(string miu, byte[] address)
        {
            secondaryAddresses[miu] = address;
            primaryAddresses.Remove(miu);
        }

        /// <summary>
        /// The address a meter answers at: its primary address, or 253 once selected by its secondary
        /// address.
        /// </summary>
        internal byte Address(string miu)
        {
            if (secondaryAddresses.ContainsKey(miu))
            {
                return (byte)secondary.Address(miu, Utils.Utils.Converter(secondaryAddresses[miu]), arg => Select(miu, secondaryAddresses[miu]));
            }
            return primaryAddresses.ContainsKey(miu) ? primaryAddresses[miu] : (byte)254;
        }

        /// <summary>
        /// Selects the meters that match the address (F digits and FF bytes are wildcards); true when
        /// at least one acknowledges.
        /// </summary>
        internal bool Select(string miu, byte[] address, int attempts = 4)
        {
            var frame = Request(miu, Answer.Selection, LongFrame(0x53, SecondaryAddresseManager.SECONDARY, 0x52, address), attempts);
            return frame != null || Collision;
        }

        #endregion

        #region Requests

        internal static byte[] ShortFrame(byte control, byte address)
        {
            return new byte[] { 0x10, control, address, (byte)(control + address), 0x16 };
        }

        internal static byte[] LongFrame(byte control, int address, byte ci, IEnumerable<byte> data)
        {
            var body = new List<byte> { control, (byte)address, ci };
            body.AddRange(data);
            var frame = new List<byte> { 0x68, (byte)body.Count, (byte)body.Count, 0x68 };
            frame.AddRange(body);
            frame.Add((byte)body.Sum(b => b));
            frame.Add(0x16);
            return frame.ToArray();
        }

        /// <summary>
        /// REQ_UD2, FCB toggled at each request to an address; the first after a SND_NKE has it set.
        /// </summary>
        internal byte[] RequestData(byte address)
        {
            bool bit = !fcb.ContainsKey(address) || !fcb[address];
            fcb[address] = bit;
            return ShortFrame(bit ? (byte)0x7B : (byte)0x5B, address);
        }

        internal byte[] Reset(byte address)
        {
            fcb.Remove(address);
            if (address == SecondaryAddresseManager.SECONDARY)
            {
                secondary.Reset();
            }
            return ShortFrame(0x40, address);
        }

        /// <summary>
        /// Sends a request outside any operation and waits for its answer, sent up to attempts times
        /// when none comes; null when the meter does not answer or several answer at once (Collision).
        /// </summary>
        internal IFrame Request(string miu, Answer expected, byte[] request, int attempts = 4)
        {
            for (int attempt = 0; attempt < attempts; attempt++)
            {
                int bad = line.BadFrames;
                Send(miu, expected, request);
                while (handled != sent && Environment.TickCount - sentTick < Timeout)
                {
                    progress.WaitOne(10);
                }
                Deliver();
                Collision = LastAnswer == null && (line.BadFrames != bad || line.DatasReceived);
                if (LastAnswer != null || Collision)
                {
                    return LastAnswer;
                }
            }
            return null;
        }

        private void Send(string miu, Answer expected, byte[] request)
        {
            Miu = miu;
            Expected = expected;
            LastAnswer = null;
            lastRequest = request;
            sentTick = Environment.TickCount;
            Interlocked.Increment(ref sent);
            try
            {
                // A stopped service (the Infos page stops it once read) starts again with the next request.
                if (!line.IsOpenned)
                {
                    StartService();
                }
                // Master and slaves speak in turn: what is left on the line belongs to no request.
                line.Flush();
                Send(request);
            }
            catch
            {
                // A request that could not be sent leaves no selection or frame count behind.
                ResetLink();
                throw;
            }
        }

        /// <summary>
        /// Hands the frames received to the listeners on the thread that waits for them, the one
        /// that runs the operation: a listener may wait for that thread (its dispatcher).
        /// </summary>
        private void Deliver()
        {
            IFrame frame;
            while (answers.TryDequeue(out frame))
            {
                SendFrame(frame);
            }
        }

        #endregion

        #region Sequencer

        /// <summary>
        /// Runs an operation on a meter through the Sequencer; parameter is the SND_UD (CI and data)
        /// of its first request, or null for Info (a REQ_UD2) and EndExchange (a SND_NKE).
        /// </summary>
        public override void Operation(string miu, FrameManager.Cmd cmd, object parameter)
        {
            var request = cmd == FrameManager.Cmd.EndExchange ? FrameManager.Request.SndNke
                : cmd == FrameManager.Cmd.Info ? FrameManager.Request.Info : FrameManager.Request.WriteConfig;
            Execute(miu, cmd.ToString(), request, parameter as byte[]);
        }

        /// <summary>
        /// Runs a request on a meter through the Sequencer; when it asks for data (frame select,
        /// configuration blocks, FDR table, memory) a REQ_UD2 follows. False when the meter stopped
        /// answering.
        /// </summary>
        internal bool Execute(string miu, string name, FrameManager.Request request, byte[] send)
        {
            var sends = new Dictionary<FrameManager.Request, byte[]>();
            if (send != null)
            {
                sends[request] = send;
            }
            Operating[miu] = Asks(send)
                ? Run(miu, name, new[] { FrameManager.Frame.NoOp, FrameManager.Frame.Ack }, new[] { request, FrameManager.Request.Basic, FrameManager.Request.End }, sends)
                : Run(miu, name, new[] { FrameManager.Frame.NoOp }, new[] { request, FrameManager.Request.End }, sends);
            return Operating[miu];
        }

        /// <summary>
        /// Sends a SND_UD (CI and data) outside any operation, then, once acknowledged, the REQ_UD2
        /// that brings what it asked for; null when the meter does not answer.
        /// </summary>
        internal IFrame Ask(string miu, byte[] send)
        {
            byte address = Address(miu);
            if (Request(miu, Answer.Data, SendData(miu, address, send)) == null)
            {
                return null;
            }
            return Request(miu, nextAnswer, RequestData(address));
        }

        private static bool Asks(byte[] send)
        {
            return send != null && (send[0] == 0x50 || send[0] == 0xA5 && (send[1] == 0x01 || send[1] == 0x03 || send[1] == 0x04));
        }

        /// <summary>
        /// SND_UD of a CI and its data; what it asks for is the next answer.
        /// </summary>
        private byte[] SendData(string miu, byte address, byte[] send)
        {
            Asked = send.Skip(2).ToArray();
            nextAnswer = send[0] != 0xA5 ? Answer.Data : send[1] == 0x01 ? Answer.Config : send[1] == 0x03 ? Answer.Fdr : send[1] == 0x04 ? Answer.Memory : Answer.Data;
            return LongFrame(0x73, address, send[0], send.Skip(1));
        }

        /// <summary>
        /// Whether the last operation on each meter got all its answers.
        /// </summary>
        internal Dictionary<string, bool> Operating { get; } = new Dictionary<string, bool>();

        /// <summary>
        /// Adds the batch to the Sequencer and starts it; each next request is sent when the frame
        /// before it comes back. A request without answer is repeated, then the batch ends and the
        /// user is told. False when the meter stopped answering.
        /// </summary>
        internal bool Run(string miu, string name, FrameManager.Frame[] frames, FrameManager.Request[] requests, Dictionary<FrameManager.Request, byte[]> sends)
        {
            Address(miu);
            this.sends = sends;
            Sequencer.Add(name, miu, frames, requests);
            try
            {
                return Wait(miu, name);
            }
            catch
            {
                // Nor a batch that nothing will answer.
                Sequencer.Ending(miu);
                throw;
            }
        }

        /// <summary>
        /// Starts the batch and waits until it ends; false when the meter stopped answering.
        /// </summary>
        private bool Wait(string miu, string name)
        {
            int retries = 0;
            Sequencer.NextStep(miu, FrameManager.Frame.NoOp);
            while (true)
            {
                // Done once the answer of the last request sent went round every listener, the
                // Sequencer included, and it sent nothing more.
                Deliver();
                if (handled == sent && answers.IsEmpty && Sequencer.IsDone(miu))
                {
                    return true;
                }
                if (Environment.TickCount - sentTick < Timeout)
                {
                    progress.WaitOne(10);
                    continue;
                }
                if (retries++ < Configuration.MaxRetry && !line.DatasReceived)
                {
                    Send(miu, Expected, lastRequest);
                    continue;
                }
                Sequencer.Ending(miu);
                Logger.UIMessage(Utils.Resources.ResxStrings.SeqNoAnswer, string.Format("{0} - {1}", miu, name), false, false);
                return false;
            }
        }

        public override void NextRequest(string miu, FrameManager.Request req)
        {
            byte address = Address(miu);
            switch (req)
            {
                case FrameManager.Request.End:
                case FrameManager.Request.Unknown:
                    return;
                case FrameManager.Request.SndNke:
                    nextAnswer = Answer.Data;
                    Send(miu, Answer.Data, Reset(address));
                    return;
                case FrameManager.Request.Info:
                    Send(miu, Answer.Info, RequestData(address));
                    return;
            }
            if (!sends.ContainsKey(req))
            {
                Send(miu, nextAnswer, RequestData(address));
                return;
            }
            Send(miu, Answer.Data, SendData(miu, address, sends[req]));
        }

        /// <summary>
        /// Forgets the frame count bits and the selection.
        /// </summary>
        internal void ResetLink()
        {
            fcb.Clear();
            secondary.Reset();
        }

        public override void CybleRemove(string miu)
        {
            primaryAddresses.Remove(miu);
            secondaryAddresses.Remove(miu);
            secondary.Reset();
        }

        public override void CybleListClear()
        {
            primaryAddresses.Clear();
            secondaryAddresses.Clear();
            secondary.Reset();
        }

        #endregion

        #region Reception

        internal override bool FrameReceiver(int position, int lengthBuffer, byte[] buffer)
        {
            var received = new byte[lengthBuffer];
            Array.Copy(buffer, position, received, 0, lengthBuffer);
            int request = sent;
            try
            {
                IFrame frame;
                if (received.Length == 1)
                {
                    frame = Parse(Miu, null, new byte[0], received, 0);
                }
                else if (received.Length >= 9 + WiredHeader.Length && received[6] == 0x72)
                {
                    var payload = received.Skip(7).Take(received.Length - 9).ToArray();
                    var header = new WiredHeader(payload);
                    if (header.IsEncrypted)
                    {
                        FrameDecryptor(header.Meter, payload);
                    }
                    frame = Parse(header.Meter, header, received.Skip(4).Take(3).ToArray(), payload.Skip(WiredHeader.Length).ToArray(), 0);
                    nextAnswer = Answer.Data;
                }
                else
                {
                    Log(Logger.Level.Debug, "WiredCommands frame not handled " + Utils.Utils.Converter(received));
                    return false;
                }
                LastAnswer = frame;
                // An acknowledgement from a meter not identified yet means nothing to the others.
                if (!Quiet && (frame.Frame != FrameManager.Frame.Ack && frame.Frame != FrameManager.Frame.MiuSelection || CybleManager.GetCyble(frame.MiuId) != null))
                {
                    answers.Enqueue(frame);
                }
                handled = request;
                progress.Set();
                return true;
            }
            catch (Utils.Exceptions.MissingKeyForEncryptedMbusException)
            {
                Logger.ErrorSend(Utils.Resources.ResxErrors.KeyUnknown + " " + Utils.Utils.Converter(received.Skip(7).Take(4).Reverse().ToArray()));
            }
            catch (Exception e)
            {
                Log(Logger.Level.Error, "WiredCommands.FrameReceiver " + e.Message);
            }
            return false;
        }

        /// <summary>
        /// Decrypts in place the records of an answer in encryption mode 5 (frame: header then
        /// records): AES-128-CBC with the meter's key from the key store, the IV being the
        /// manufacturer, identification, version and medium, then eight times the access number. The
        /// records start with 2F 2F once decrypted.
        /// </summary>
        protected override void FrameDecryptor(string miu, byte[] frame)
        {
            var key = CryptographyFactory.GetStore().GetBkmcKey(miu);
            int length = (frame.Length - WiredHeader.Length) / 16 * 16;
            if (key == null || length == 0)
            {
                throw new Utils.Exceptions.MissingKeyForEncryptedMbusException();
            }
            var iv = frame.Skip(4).Take(2).Concat(frame.Take(4)).Concat(frame.Skip(6).Take(2)).Concat(Enumerable.Repeat(frame[8], 8)).ToArray();
            using (var aes = Aes.Create())
            {
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.None;
                var plain = aes.CreateDecryptor(key, iv).TransformFinalBlock(frame, WiredHeader.Length, length);
                if (plain[0] != 0x2F || plain[1] != 0x2F)
                {
                    throw new Utils.Exceptions.MissingKeyForEncryptedMbusException();
                }
                plain.CopyTo(frame, WiredHeader.Length);
            }
        }

        #endregion
    }
}
