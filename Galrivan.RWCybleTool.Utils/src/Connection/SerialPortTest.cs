/*
 * Checks whether a named serial port can be opened, either by blocking until there is a result or
 * by reporting through a callback. Test starts a timer set to the timeout and a worker thread that
 * tries to open the port. Whichever finishes first releases the port and timer under a lock and
 * sets the shared result field. With a callback, Test returns true at once and the outcome arrives
 * later on the worker or timer thread. Without one, Test polls every 50 ms until the worker clears
 * the thread field or 130% of the timeout has passed.
 */
using System;
using System.Threading;
using System.IO.Ports;
using System.Timers;
using static Galrivan.RWCybleTool.Utils.Logger;

namespace Galrivan.RWCybleTool.Utils.Connection
{
    public class SerialPortTest
    {   // System.IO.Ports.SerialPort is used to test the port
        private System.Timers.Timer timer;
        private Thread thread;
        private SerialPort testPort;
        private bool result = false;
        private int timeout;
        private SerialPortResult feedbackCmd = null;

        private object rootsync = new object();
        private readonly string name;

        public SerialPortTest(string port, int timeout = 2000)
        {
            name = port;
            this.timeout = timeout;
        }

        public bool Test(SerialPortResult feedback = null)
        {
            Log(Level.Debug, $"Test port:{name} timeout:{timeout}");

            // A null or empty port name fails before any timer or thread is created.
            if (String.IsNullOrEmpty(name))
                return false;

            // The callback is set before the timer and the worker start, so both see it.
            feedbackCmd = feedback;
            timer = new System.Timers.Timer(timeout);
            timer.Elapsed += new ElapsedEventHandler(TestSerialPortTimeout);
            timer.Start();
            thread = new Thread(TestSerialPort);

            thread.Start();
            if (feedbackCmd != null)
                return true;

            // feedback nul : bloquant
            int start  = Environment.TickCount;
            int delay  = Environment.TickCount - start;
            // Example: with the default 2000 ms timeout, the wait lasts at most 2600 ms, which
            // leaves the 2000 ms timer room to fire first.
            int margin = (int)((double)timeout * 1.30);
            while (thread != null && delay < margin)
            {
                Thread.Sleep(50);
                delay = Environment.TickCount - start;
            }

            // Releases the port and timer and clears the thread field, whether the worker finished
            // or the wait ran out.
            TestSerialPortEnd();
            return result; // only hit when feeback is null.
        }

        private void TestSerialPortEnd()
        {
            try
            {
                EndPortUsing();
            }
            catch(Exception)
            {
                throw;
            }
            finally
            {
                thread = null;
            }
        }

        private void TestSerialPort()
        {
            if (testPort != null)
                EndPortUsing();

            result = false;

            try
            {
                // Example: a 2000 ms timeout gives read and write timeouts of 1000 ms each. Any
                // failure to create or open the port leaves result false.
                testPort = new SerialPort(name) {WriteTimeout = (int)((double)timeout * 0.5), ReadTimeout = (int)((double)timeout * 0.5)};
                testPort.Open();
                result = true;
            }
            catch (Exception)
            {
                result = false;
            }

            // The port is closed and disposed straight after a successful open, because only the
            // ability to open it is being tested.
            TestSerialPortEnd();

            if (feedbackCmd != null)
                feedbackCmd(result); // async : fails - return doesn't work using just in the delegate 
        }

        /// <summary>
        /// Timeout path: stops the worker, releases the port and timer, and forces a false result.
        /// Any error raised along the way is logged instead of thrown.
        /// </summary>
        private void TestSerialPortTimeout(object sender, ElapsedEventArgs args)
        {
            try
            {
                thread.Abort();
                EndPortUsing();
            }
            catch(Exception e)
            {
                Log(Level.Error, $"TestSerialPortTimeout Exception {e.Message}");
            }
            finally 
            {
                thread = null;
            }

            result = false;
            if (feedbackCmd != null)
                feedbackCmd(result);
        }

        private void EndPortUsing()
        {
            lock (rootsync)
            {
                EndPortUsingLocked();
            }
        }

        /// <summary>
        /// The timer is stopped and disposed before the port is touched, so one call ends both the
        /// timeout and the port. A null port then returns early.
        /// </summary>
        private void EndPortUsingLocked()
        {
            if (timer != null)
                EndPortTimer();
            if (testPort == null)
                return;
            if (testPort.IsOpen)
                testPort.Close();
            if(testPort != null)
                testPort.Dispose();
            testPort = null;
        }

        private void EndPortTimer()
        {
            if (timer == null)
                return;
            timer.Stop();
            if(timer!= null)
                timer.Dispose();
            timer = null;
        }

        private static void Log(Level level, string msg)
        {
            if (Logger.Instance == null)
                return;
            Logger.Instance.Log(Logger.Module.Connection, level, $"SerialTestport {msg}");
        }

        /// <summary>
        /// The callback receives true when the port opened, and false on an open failure or a
        /// timeout.
        /// </summary>
        public delegate void SerialPortResult(bool result);

    }
}
