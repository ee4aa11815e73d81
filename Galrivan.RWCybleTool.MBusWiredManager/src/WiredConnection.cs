using System.Linq;
using Galrivan.RWCybleTool.Utils;
using Galrivan.RWCybleTool.Utils.Connection;
using Galrivan.RWCybleTool.Utils.Cyble;

namespace Galrivan.RWCybleTool.MBusWiredManager
{
    /// <summary>
    /// The serial line to the M-Bus level converter that Configuration names. The received bytes are
    /// cut into link frames (EN 13757-2): the single character E5, the short frame 10 C A CS 16 and
    /// the long frame 68 L L 68 C A CI data CS 16. A frame whose length, checksum or stop byte is
    /// wrong is dropped and counted.
    /// </summary>
    public class WiredConnection : ConnectionSmp
    {
        /// <summary>
        /// Frames dropped since the line was opened; colliding answers count here.
        /// </summary>
        public int BadFrames { get; private set; }

        public override void UpdateCyble(Cyble.Operation op, ICyble miu)
        {
            // One line serves every meter: nothing to do for a single one.
        }

        protected override void Initialyse()
        {
        }

        /// <summary>
        /// A level converter has no command mode: the line is ready once open.
        /// </summary>
        public override bool CommandMode()
        {
            idleMode = false;
            return true;
        }

        public override void IdleMode()
        {
            idleMode = true;
        }

        protected override void Log(Logger.Level level, string msg)
        {
            Logger.Instance.Log(Logger.Module.Connection, level, "WiredConnection " + msg);
        }

        protected override void ParseBuffer()
        {
            while (receivedCount > 0)
            {
                int length = FrameLength(receivedDatas, receivedPosition, receivedCount);
                if (length == 0)
                {
                    // Incomplete: kept until the rest comes, or flushed once the line stays quiet.
                    errorFrame = nbrRetryOnErrorFrame;
                    return;
                }
                if (length < 0)
                {
                    BadFrames++;
                    Log(Logger.Level.Debug, "bad frame dropped");
                    Flush(-length);
                    continue;
                }
                errorFrame = 0;
                FrameTargets?.Invoke(receivedPosition, length, receivedDatas);
                Flush(length);
            }
        }

        /// <summary>
        /// Length of the frame at position: 0 when it is not complete yet, negative (the bytes to drop)
        /// when it is wrong.
        /// </summary>
        public static int FrameLength(byte[] buffer, int position, int count)
        {
            switch (buffer[position])
            {
                case 0xE5:
                    return 1;
                case 0x10:
                    if (count < 5)
                    {
                        return 0;
                    }
                    bool shortOk = buffer[position + 3] == (byte)(buffer[position + 1] + buffer[position + 2]) && buffer[position + 4] == 0x16;
                    return shortOk ? 5 : -5;
                case 0x68:
                    if (count < 4)
                    {
                        return 0;
                    }
                    int l = buffer[position + 1];
                    if (l != buffer[position + 2] || buffer[position + 3] != 0x68 || l < 3)
                    {
                        return -1;
                    }
                    if (count < l + 6)
                    {
                        return 0;
                    }
                    byte checksum = (byte)buffer.Skip(position + 4).Take(l).Sum(b => b);
                    return checksum == buffer[position + 4 + l] && buffer[position + 5 + l] == 0x16 ? l + 6 : -(l + 6);
                default:
                    return -1;
            }
        }
    }
}
