using Galrivan.RWCybleTool.Utils.Alarm;
using Galrivan.RWCybleTool.Utils.Cyble;
using Galrivan.RWCybleTool.Utils.Exceptions;
using Galrivan.RWCybleTool.Utils.Resources;
using System;
using System.IO.Ports;
using System.Threading;

namespace Galrivan.RWCybleTool.Utils.Connection
{
    /// <summary>
    /// This class is used to communicate over SMP part
    /// </summary>
    public abstract class ConnectionSmp : IConnection
    {
        /// <summary>
        /// Delegate used to inform the classes that a frame has arrived on the serial
        /// link
        /// </summary>
        /// <param name="position">The position where the frame detail is now located into the reception buffer</param>
        /// <param name="length">The length of this frame</param>
        /// <param name="buffer">The reception buffer</param>
        public delegate bool FrameReceiver(int position, int length, byte[] buffer);

        /// <summary>
        /// The Delegate called on the Frame construction
        /// </summary>
        protected FrameReceiver FrameTargets { get; private set; }
        private string portName = "";
        private int baud = 19200;
        /// <summary>
        /// Serial
        /// </summary>
        protected SerialPort Serial { get; private set; }
        private StopBits stop = StopBits.One;
        private Parity parity;
        private int bits = 8;
        private int readTimeout = 500;
        private int writeTimeout = 500;
        private volatile object syncRoot = new object();

        /// <summary>
        /// Timeout command
        /// </summary>
        protected const int cmdTimeout = 2000;
        /// <summary>
        /// Timeout ack
        /// </summary>
        protected const int ackTimeout = 500;
        private const string COM_PORT = "";


        /// <summary>
        /// Is counter of Error frame
        /// </summary>
        protected volatile int errorFrame;
        /// <summary>
        /// Amount of retry on a Error frame
        /// </summary>
        protected const int nbrRetryOnErrorFrame = 30;

        /// <summary>
        /// The reading task
        /// </summary>
        private Thread readThread;
        /// <summary>
        /// Capacity of the reception buffer, 40 * 1024 = 40960 bytes. The 0.7 and 0.90 thresholds
        /// below are fractions of it: 28672 and 36864 bytes.
        /// </summary>
        private const int RECEIVED_DATAS_SIZE = 40 * 1024;

        /// <summary>
        /// Received datas
        /// </summary>
        protected byte[] receivedDatas;
        /// <summary>
        /// Position of received datas in reception buffer
        /// </summary>
        protected volatile int receivedPosition;
        /// <summary>
        /// Amount of useful datas in reception buffer
        /// </summary>
        protected volatile int receivedCount;

        /// <summary>
        /// Is this RC reading task running?
        /// </summary>
        protected volatile bool idleMode = true;
        private volatile bool running;
        private volatile bool reading;

        private readonly bool usedSerialPort;

        /// <summary>
        /// Initialise
        /// </summary>
        /// <param name="usedSerialPort"></param>
        protected ConnectionSmp(bool usedSerialPort = true)
        {
            this.usedSerialPort = usedSerialPort;
            Open();
        }

        /// <summary>
        /// Flow control base
        /// </summary>
        private void FlowControl()
        {
            try
            {
                FlowControlTry();
            }
            catch (Exception e)
            {
                Log(Logger.Level.Error, String.Format("FlowControl Exception {0}", e.Message));
            }
        }

        /// <summary>
        /// Flow control Try
        /// </summary>
        private void FlowControlTry()
        {
            // Starts from no handshake and DTR off. Any value other than Hard, Soft or Twice
            // therefore leaves the port with no flow control.
            Serial.Handshake = Handshake.None;
            Serial.DtrEnable = false;
            ConfigFlowControl flowControl = Configuration.FlowControl;

            if (flowControl != ConfigFlowControl.Hard && flowControl != ConfigFlowControl.Soft && flowControl != ConfigFlowControl.Twice)
            {
                return;
            }

            //Enable DTR
            Serial.DtrEnable = true;

            if (flowControl == ConfigFlowControl.Hard)
            {
                // Hard flow control
                //Enable DTR RTS
                Serial.RtsEnable = true;
                Serial.Handshake = Handshake.RequestToSend;
                return;
            }

            if (flowControl == ConfigFlowControl.Soft)
            {
                // Soft flow control
                Serial.Handshake = Handshake.XOnXOff;
                return;
            }

            //Enable DTR RTS
            Serial.RtsEnable = true;
            // Hard and soft flow control
            Serial.Handshake = Handshake.RequestToSendXOnXOff;
        }

        /// <summary>
        /// Open the communication link
        /// </summary>
        public void Open()
        {
            if (!usedSerialPort)
            {
                return;
            }

            portName = Configuration.ComPorts;
            Logger.ErrorSend(String.Format(ResxStrings.OpenningSerialPort, portName));
            if (String.IsNullOrEmpty(portName))
            {
                return;
            }

            ConfigBaudrate baudrate = Configuration.Rate;
            // A zero value from the configuration means "not set", so the serial defaults apply:
            // 19200 baud, no parity, one stop bit, 8 data bits.
            baud = baudrate != 0 ? (int)baudrate : 19200;
            ConfigParity confparity = Configuration.Parity;
            parity = confparity != 0 ? ConvertParity(confparity) : Parity.None;
            ConfigStopBit confStopBit = Configuration.StopBit;
            stop = confStopBit != 0 ? ConvertBitStop(confStopBit) : StopBits.One;
            ConfigBits confbits = Configuration.Bits;
            bits = confbits != 0 ? (int)confbits : 8;
            // The listener is registered before the port is opened. On any failure,
            // OpenSerialError removes it again through SerialReleaseLocked.
            CybleManager.AddListner(UpdateCyble);

            try
            {
                Serial = new SerialPort(portName, baud, parity, bits, stop);
                FlowControl();
                // Long 20 s timeouts are used while contacting the device. OpenBis then sets the
                // normal 500 ms values once the link is up.
                Serial.WriteTimeout = 20 * 1000;
                Serial.ReadTimeout = 20 * 1000;

                Serial.Open();
                int Tick = Environment.TickCount;
                Thread.Sleep(100);
                int laps = Environment.TickCount - Tick;
                // Opening is retried every ackTimeout (500 ms) until cmdTimeout * 5 = 10000 ms
                // have passed since the first attempt.
                while (!Serial.IsOpen && laps < cmdTimeout * 5)
                {
                    Thread.Sleep(ackTimeout);
                    Serial.Open();
                    laps = Environment.TickCount - Tick;
                }
                // Up to 10 CommandMode attempts. If all fail, retry reaches 0 and the throw is
                // handled by the catch below, which releases the port.
                int retry = 10;
                while (retry > 0)
                {
                    if (CommandMode()) break;
                    Log(Logger.Level.Debug, String.Format("Trying contact the device {0}/{1}", retry, 10));
                    retry--;
                }
                if (retry == 0) throw new Exception("No answer from serial device !");
                IdleMode();
            }
            catch (Exception e)
            {
                OpenSerialError(String.Format(ResxStrings.OpenErrorOpenningSerialPortException, portName, e.Message));
                return;
            }
            if (Serial.IsOpen == false)
            {
                OpenSerialError(String.Format(ResxStrings.OpenErrorOpenningSerialPort, portName));
                return;
            }

            Logger.ErrorSend(String.Format(ResxStrings.OpenOnSerialPort, portName));
            OpenBis();
        }

        /// <summary>
        /// Method on Open Serial Error
        /// </summary>
        /// <param name="msg"></param>
        private void OpenSerialError(string msg)
        {
            Log(Logger.Level.Debug, "Connection -> OpenSerialError");

            SerialRelease();

            // The UI message is shown from a separate thread, so Open returns without waiting on
            // it.
            Thread thread = new Thread(() =>
            {
                Logger.UIMessage(ResxErrors.ErrOpeningSerial, ResxErrors.ErrStarting, false, false);
            });

            thread.Start();
            Logger.ErrorSend(msg);
        }

        /// <summary>
        /// Serial Release
        /// </summary>
        private void SerialRelease()
        {
            if (Serial == null) return;
            lock (Serial)
            {
                SerialReleaseLocked();
            }
        }

        /// <summary>
        /// Serial ReleaseLocked
        /// </summary>
        private void SerialReleaseLocked()
        {
            Log(Logger.Level.Debug, "Connection -> SerialReleaseLocked");

            CybleManager.RemoveListner(UpdateCyble);
            try
            {
                if (Serial != null)
                    SerialClose();
            }
            catch (Exception) { }
            Serial = null;
        }

        /// <summary>
        /// OpenBis
        /// </summary>
        private void OpenBis()
        {
            Initialyse();
            Serial.ReadTimeout = readTimeout;
            Serial.WriteTimeout = writeTimeout;
            if (receivedDatas == null)
            {
                receivedDatas = new byte[RECEIVED_DATAS_SIZE];
            }
            // Clears anything received during the CommandMode/IdleMode handshake, so the reading
            // thread starts with an empty buffer.
            Flush();
            readThread = new Thread(ReadingTask);
            readThread.Start();
            int tick = Environment.TickCount;

            // Waits at most cmdTimeout (2000 ms) for ReadingTask to set reading. It returns even
            // if the thread has not started by then.
            do
            {
                Thread.Sleep(50);
            } while (reading == false && (Environment.TickCount - tick) < cmdTimeout);
        }

        /// <summary>
        /// Update for a cybleEditor modification
        /// </summary>
        /// <param name="op">the cybleEditor operation(modification, read, write)</param>
        /// <param name="miu">the cible</param>
        public abstract void UpdateCyble(Cyble.Cyble.Operation op, ICyble miu);
        /// <summary>
        /// Protcol specific initialization
        /// </summary>
        protected abstract void Initialyse();

        /// <summary>
        /// Idle Mode
        /// </summary>
        public abstract void IdleMode();

        /// <summary>
        /// Command Mode
        /// </summary>
        /// <returns>bool</returns>
        public abstract bool CommandMode();

        /// <summary>
        ///  To give preciese log of technicien on software use
        /// </summary>
        /// <param name="level">Debug, Info, Warning, Error</param>
        /// <param name="msg">Message</param>
        protected abstract void Log(Logger.Level level, string msg);

        /// <summary>
        /// To log an error with an operation
        /// </summary>
        /// <param name="level">Debug, Info, Warning, Error</param>
        /// <param name="msg">Message</param>
        /// <param name="error">Exception</param>
        protected void Log(Logger.Level level, string msg, ComException.ErrorCode error)
        {
            String log = String.Format("{0} - Error Code {1}", msg, error);
            Log(Logger.Level.Error, log);
        }

        /// <summary>
        /// To log an exception
        /// </summary>
        /// <param name="msg">Message</param>
        /// <param name="error">error ErrorCode</param>
        protected void Exception(string msg, ComException.ErrorCode error)
        {
            String log = String.Format("{0} - Exception Code {1}", msg, error);
            Log(Logger.Level.Error, log);
            // Clears running first so that Close does not wait out cmdTimeout for the reading
            // thread, then throws to the caller.
            running = false;
            Close();
            throw new ComException(msg, error);
        }

        /// <summary>
        /// The object could communicate by the communication link and describe if
        //  it is opennend
        /// </summary>
        public bool IsOpenned
        {
            get
            {
                if (Serial != null && Serial.IsOpen == true)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// The object could communicate by the communication link and describe if
        //  if one partof a frame arrived 
        /// </summary>
        public bool DatasReceived
        {
            get
            {
                if (0 >= receivedCount)
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Return a copy of received datas
        /// </summary>
        public byte[] Datas
        {
            get
            {
                byte[] buff = new byte[receivedCount];
                // Returns the unread bytes only, starting at receivedPosition. Nothing is
                // consumed.
                Array.Copy(receivedDatas, receivedPosition, buff, 0, receivedCount);
                return buff;
            }
        }

        /// <summary>
        /// Register to be called when a frame has arrived
        /// </summary>
        /// <param name="receiver">the method to be called</param>
        public void AddReceiver(FrameReceiver receiver)
        {
            FrameTargets += receiver;
        }

        /// <summary>
        /// Unregister a method called when a frame has arrived
        /// </summary>
        /// <param name="receiver">The method to be called</param>
        public void RemoveReceiver(FrameReceiver receiver)
        {
            FrameTargets -= receiver;
        }

        /// <summary>
        /// Send datas
        /// </summary>
        /// <param name="datas">Datas array to send</param>
        public void Send(byte[] datas)
        {
            if (IsOpenned == false)
            {
                Log(Logger.Level.Debug, "Connection -> Send Trying to write on closed channel");
                // Writing on a closed channel tears the connection down before throwing
                // ChannelIsClosed.
                running = false;
                Close();
                throw new ComException("ConnectionSmp.Send Trying to write on closed channel !",
                    ComException.ErrorCode.ChannelIsClosed);
            }
            // syncRoot serialises writes with reads and flushes on the port.
            lock (syncRoot)
            {
                Serial.Write(datas, 0, datas.Length);
            }
        }

        /// <summary>
        /// Wait for receiving datas or the cmdtimeout
        /// </summary>
        /// <param name="datas">Datas to find in received pool buffer ( if it is in pool ...)</param>
        /// <returns>true if found, false otherwise</returns>
        public bool WaitFor(byte[] datas)
        {
            return WaitFor(datas, cmdTimeout, false);
        }

        /// <summary>
        /// Wait for receiving datas or the msec specified timeout (not default timeout)
        /// </summary>
        /// <param name="datas">Datas to find in received pool buffer ( if it is in pool ...)</param>
        /// <param name="timeout">msecs</param>
        /// <returns>true if found, false otherwise</returns>
        public bool WaitFor(byte[] datas, int timeout)
        {
            return WaitFor(datas, timeout, false);
        }

        /// <summary>
        /// Wait for receiving datas or the msec specified timeout (not default timeout)
        /// </summary>
        /// <param name="datas">Datas to find in received pool buffer ( if it is in pool ...)</param>
        /// <param name="flush">Flush datas until the datas</param>
        /// <returns>true if found, false otherwise</returns>
        public bool WaitFor(byte[] datas, bool flush)
        {
            return WaitFor(datas, cmdTimeout, flush);
        }

        /// <summary>
        /// Wait for receiving datas or the msec specified timeout (not default timeout)
        /// </summary>
        /// <param name="datas">Datas to find in received pool buffer ( if it is in pool ...)</param>
        /// <param name="timeout">msecs or cmdTimeout</param>
        /// <param name="flush">Flush datas until the datas</param>
        /// <returns>true if found, false otherwise</returns>
        public bool WaitFor(byte[] datas, int timeout, bool flush)
        {
            Boolean res = false;
            int tick = Environment.TickCount;

            // Gives a pending answer a short head start before the first check.
            Thread.Sleep(10);
            int laps;
            do
            {
                // Matching is only tried once at least as many bytes as the pattern are buffered.
                // FindInReceived compares from receivedPosition only, so the pattern must be at
                // the start of the unread data.
                if (receivedCount >= datas.Length)
                {
                    res = FindInReceived(datas);
                }
                else
                {
                    Thread.Sleep(50);
                }
                laps = (Environment.TickCount - tick);
            } while ((timeout > laps) && (res == false));
            // The flush happens whether or not the pattern was found, and it drops datas.Length
            // bytes from the front.
            if (flush)
            {
                Flush(datas.Length);
            }
            return res;
        }

        /// <summary>
        /// Find datas in received datas pool
        /// </summary>
        /// <param name="datas">Datas to find</param>
        /// <returns>true if found, false otherwise</returns>
        private bool FindInReceived(byte[] datas)
        {
            int index = receivedPosition;

            foreach (byte b in datas)
            {
                if (b != receivedDatas[index++])
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Read datas
        /// </summary>
        /// <param name="number">Number of datas to read</param>
        /// <returns>datas We read it or nothing</returns>
        public byte[] Read(int number)
        {
            byte[] res = null;
            int tick = Environment.TickCount;
            do
            {
                lock (syncRoot)
                {
                    if (receivedCount >= number)
                    {
                        res = new byte[number];
                        // The copy happens under syncRoot, so the reading thread cannot flush or
                        // compact the buffer while these bytes are being copied.
                        Array.Copy(receivedDatas, receivedPosition, res, 0, number);
                        // Position and count are advanced together under syncRoot, so the reading
                        // thread never sees one without the other.
                        receivedPosition += number;
                        receivedCount -= number;
                        ClearOutNeeded();
                        break;
                    }
                }
                Thread.Sleep(50);
            } while (readTimeout > (Environment.TickCount - tick));
            // null means that number bytes did not arrive within readTimeout (500 ms).
            return res;
        }

        /// <summary>
        /// Get received datas from the begenning of buffer
        /// </summary>
        /// <returns>the cybleEditor command received</returns>
        public byte[] Get(int number)
        {
            byte[] res = null;
            // Peeks without consuming. Returns null when fewer than number bytes are buffered.
            if (receivedCount >= number)
            {
                res = new byte[number];
                Array.Copy(receivedDatas, receivedPosition, res, 0, number);
            }
            return res;
        }

        /// <summary>
        /// Read datas
        /// </summary>
        /// <returns>You datas</returns>
        public byte[] Read()
        {
            byte[] res = null;
            int tick = Environment.TickCount;
            do
            {
                lock (syncRoot)
                {
                    if (receivedCount >= 2)
                    {
                        // The first byte is taken as a length prefix. A frame is complete only when
                        // the count exceeds that length, so the prefix plus its payload are present.
                        // For example, a prefix of 5 needs at least 6 buffered bytes.
                        if (receivedCount > receivedDatas[receivedPosition])
                        {
                            int count = receivedDatas[receivedPosition];
                            res = new byte[count];
                            Array.Copy(receivedDatas, receivedPosition + 1, res, 0, count);

                            // Also consumes the length byte itself, not only the payload.
                            count++;
                            receivedPosition += count;
                            receivedCount -= count;
                            ClearOutNeeded();
                            break;
                        }
                    }
                }
                Thread.Sleep(50);
            } while (readTimeout > (Environment.TickCount - tick));
            return res;
        }

        /// <summary>
        /// Clear datas not useful
        /// </summary>
        private void ClearOutNeeded()
        {
            // With nothing left unread, both indices reset to zero. This gives the next frame the
            // whole buffer without any copy.
            if ((receivedCount <= 0) || (receivedPosition <= 0))
            {
                receivedCount = 0;
                receivedPosition = 0;
            }
            else
            {
                // Compaction only moves data when the unread region ends past 70% of the buffer
                // (28672 bytes). This avoids copying after every read but keeps room for the
                // reading thread to append.
                if ((receivedPosition + receivedCount) > (RECEIVED_DATAS_SIZE * 0.7))
                {
                    Array.Copy(receivedDatas, receivedPosition, receivedDatas, 0, receivedCount);
                    receivedPosition = 0;
                }
            }
        }

        /// <summary>
        /// Flush the input of Serial
        /// </summary>
        public void Flush()
        {
            // We flush the all received buffer if
            // we receive full frame we remove them, yet.
            lock (syncRoot)
            {
                receivedCount = 0;
                receivedPosition = 0;
                Serial.DiscardInBuffer();
            }
        }

        /// <summary>
        /// Flush the input of Serial
        /// </summary>
        public void Flush(int number)
        {
            // We flush the specifyied count of buffer if
            // we receive full frame we remove them, yet.
            lock (syncRoot)
            {
                if (receivedCount >= number)
                {
                    receivedCount -= number;
                    receivedPosition += number;
                }
                else
                {
                    receivedCount = 0;
                    receivedPosition = 0;
                }
                ClearOutNeeded();
            }
        }

        /// <summary>
        /// Read datas
        /// </summary>
        /// <returns>You datas</returns>
        protected byte[] ReadCmdAnswer()
        {
            return ReadCmdAnswer(readTimeout);
        }

        /// <summary>
        /// Read datas
        /// </summary>
        /// <param name="timeout">Timeout in msecs</param>
        /// <returns>You datas</returns>
        protected byte[] ReadCmdAnswer(int timeout)
        {
            int tick = Environment.TickCount;
            do
            {
                // Reads straight from the port, bypassing receivedDatas. It returns whatever bytes
                // are pending at the first non-empty poll, which may be only part of an answer.
                if (Serial.BytesToRead != 0)
                {
                    lock (syncRoot)
                    {
                        int count = Serial.BytesToRead;
                        Byte[] res = new Byte[count];
                        Serial.Read(res, 0, count);
                        return res;
                    }
                }
                Thread.Sleep(5);
            } while (timeout > (Environment.TickCount - tick));
            return null;
        }

        /// <summary>
        /// Is reading task
        /// </summary>
        public bool IsIdleMode
        {
            get
            {
                return idleMode;
            }
        }

        /// <summary>
        /// Read queue
        /// </summary>
        private void ReadingTaskDeep2Lock()
        {
            // Not enough free room after the unread bytes. Give the parser a chance to consume
            // frames, then compact, before giving up and discarding both the port and the buffer
            // contents.
            if (Serial.BytesToRead > (RECEIVED_DATAS_SIZE - receivedCount - receivedPosition))
            {
                ParseBuffer();
                if (receivedPosition > 0)
                {
                    ClearOutNeeded();
                }

                if (Serial.BytesToRead > (RECEIVED_DATAS_SIZE - receivedCount - receivedPosition))
                {
                    Log(Logger.Level.Error, "ConnectionSmp.Reading Received buffer is full !",
                        ComException.ErrorCode.ReceivedBufferFull);
                    Serial.DiscardInBuffer();
                    receivedCount = 0;
                    receivedPosition = 0;
                    return;
                }
            }
            // Appends at receivedPosition + receivedCount, so the bytes between position and
            // position + count always stay in arrival order. The check above guarantees the read
            // fits in the space left.
            receivedCount += Serial.Read(receivedDatas, receivedPosition + receivedCount, Serial.BytesToRead);
        }

        /// <summary>
        /// Read queue
        /// </summary>
        private void ReadingTaskDeep2()
        {
            lock (syncRoot)
            {
                ReadingTaskDeep2Lock();
            }
            ParseBuffer();
        }

        /// <summary>
        /// Protocol specific Bugffer parser
        /// </summary>
        protected abstract void ParseBuffer();

        /// <summary>
        /// Reading task
        /// </summary>
        private void ReadingTaskLoopTry()
        {
            if (IsOpenned == false)
            {
                throw new Exception("Serial port is closed.");
            }

            if (Serial.BytesToRead > 0)
            {
                // The check runs before ReadingTaskDeep2. Once used space reaches 90% (36864
                // bytes), everything buffered is dropped instead of risking an overflow.
                // ParseBuffer is expected to consume frames well before that point.
                if ((receivedPosition + receivedCount) >= (RECEIVED_DATAS_SIZE * 0.90))
                {
                    Log(Logger.Level.Error, "ConnectionSmp.Reading Received buffer is full !",
                        ComException.ErrorCode.ReceivedBufferFull);
                    Flush();
                    return;
                }

                ReadingTaskDeep2();
            }
            else
            {
                Thread.Sleep(20);
                // errorFrame counts down by one for each idle 20 ms pass. When it reaches zero the
                // buffer is flushed, so leftovers of a bad frame are dropped only once the line
                // has been quiet for errorFrame passes.
                if (errorFrame != 0)
                {
                    errorFrame--;
                    if (errorFrame == 0)
                    {
                        Flush();
                    }
                }
            }
        }

        /// <summary>
        /// Reading task loop
        /// </summary>
        private void ReadingTaskloop()
        {
            try
            {
                ReadingTaskLoopTry();
            }
            catch (Exception e)
            {
                // Only the first failure while reading was still true shows the UI message. After
                // that, reading is false and the loop in ReadingTask ends.
                bool reading_Old = reading;
                reading = false;
                Log(Logger.Level.Error, "ReadingTask -> Stop service " + e.Message);
                Logger.ErrorSend(ResxStrings.StopService + " !");
                if (reading_Old)
                {
                    Logger.UIMessage(ResxErrors.ErrOpeningSerial + " !", ResxErrors.ErrStarting, false, false);
                }
            }
        }


        /// <summary>
        /// Reading task
        /// </summary>
        private void ReadingTask()
        {
            reading = true;
            running = true;
            while (reading == true)
            {
                ReadingTaskloop();
            }
            lock (syncRoot)
            {
                running = false;
            }

            Logger.ErrorSend(ResxStrings.ReadingTaskEndTreatment + " !");
        }

        /// <summary>
        /// ConvertBitStop
        /// </summary>
        /// <param name="confBitStop"></param>
        /// <returns>StopBits</returns>
        /// <exception cref="ArgumentException"></exception>
        private StopBits ConvertBitStop(ConfigStopBit confBitStop)
        {
            switch (confBitStop)
            {
                case ConfigStopBit.Default:
                    // Default keeps the current field value, which is StopBits.One unless changed
                    // earlier. Values outside the enum throw.
                    return stop;
                case ConfigStopBit.None:
                    return StopBits.None;
                case ConfigStopBit.StopByte1:
                    return StopBits.One;
                case ConfigStopBit.StopByte2:
                    return StopBits.Two;
                case ConfigStopBit.StopByte15:
                    return StopBits.OnePointFive;
                default:
                    throw new ArgumentException("ConfBitStop unknown in ConnectionSmp : " + confBitStop);
            }
        }

        /// <summary>
        /// ConvertParity
        /// </summary>
        /// <param name="confParity"></param>
        /// <returns>Parity</returns>
        /// <exception cref="ArgumentException"></exception>
        private Parity ConvertParity(ConfigParity confParity)
        {
            switch (confParity)
            {
                case ConfigParity.Default:
                    // Default keeps the current field value, Parity.None unless changed earlier.
                    return parity;
                case ConfigParity.Even:
                    return Parity.Even;
                case ConfigParity.None:
                    return Parity.None;
                case ConfigParity.Odd:
                    return Parity.Odd;
                case ConfigParity.Mark:
                    return Parity.Mark;
                case ConfigParity.Space:
                    return Parity.Space;
                default:
                    throw new ArgumentException("ConfigParity unknown in ConnectionSmp : " + confParity);
            }
        }

        /// <summary>
        /// Stop reading task
        /// </summary>
        public void Close()
        {
            lock (syncRoot)
            {
                reading = false;
            }
            CybleManager.RemoveListner(UpdateCyble);

            Logger.ErrorSend(ResxStrings.Close + " !");
            int tick = Environment.TickCount;
            // Gives the reading thread up to cmdTimeout (2000 ms) to leave its loop before the
            // port is closed under it.
            while (running && (cmdTimeout > (Environment.TickCount - tick)))
            {
                Thread.Sleep(100);
            }
            running = false;
            try
            {
                if (Serial != null)
                    SerialClose();
                Serial = null;
                if (readThread != null)
                    readThread.Abort();
                readThread = null;
            }
            catch (Exception e)
            {
                Logger.ErrorSend(ResxStrings.Close + " " + e.Message);
            }
        }

        /// <summary>
        /// Serial Close
        /// </summary>
        private void SerialClose()
        {
            Log(Logger.Level.Debug, "Connection -> SerialClose");
            Serial.Close();
            Serial.Dispose();
        }
    }
}
