/*
 * Byte-level link contract: open and close, switch between idle and command mode, send bytes, wait
 * for an expected byte sequence, read or drop received bytes, and register FrameReceiver
 * callbacks.
 */
using Galrivan.RWCybleTool.Utils.Cyble;

namespace Galrivan.RWCybleTool.Utils.Connection
{
    /// <summary>
    /// Basic commands
    /// </summary>
    public interface IConnection
    {
        void UpdateCyble(Cyble.Cyble.Operation op, ICyble miu);

        bool IsOpenned { get; }

        bool DatasReceived { get; }

        byte[] Datas { get; }

        bool IsIdleMode { get; }

        void Open();

        void IdleMode();

        bool CommandMode();

        void AddReceiver(ConnectionSmp.FrameReceiver receiver);

        void RemoveReceiver(ConnectionSmp.FrameReceiver receiver);

        void Send(byte[] datas);

        /// <summary>
        /// The four WaitFor overloads cover the combinations of an optional timeout and an optional
        /// flush flag, and each returns a bool.
        /// </summary>
        bool WaitFor(byte[] datas);

        bool WaitFor(byte[] datas, int timeout);

        bool WaitFor(byte[] datas, bool flush);

        bool WaitFor(byte[] datas, int timeout, bool flush);

        byte[] Read(int number);

        byte[] Get(int number);

        byte[] Read();

        void Flush();

        void Flush(int number);

        void Close();
    }
}
