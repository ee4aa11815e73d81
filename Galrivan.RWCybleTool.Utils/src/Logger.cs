/*
 * Abstract logger whose single static Instance is set by a subclass. The static helpers forward
 * messages and user notices to that instance. Error texts go to registered delegate listeners, or
 * wait in a buffer until a listener registers. The class also saves frame data as an XML file,
 * named by a timestamp in automatic mode or chosen through a save dialog otherwise.
 */
using Galrivan.RWCybleTool.Utils.Cyble;
using Galrivan.RWCybleTool.Utils.Resources;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Galrivan.RWCybleTool.Utils
{
    public abstract class Logger
    {
        /// <summary>
        /// Only subclasses can set it. The public static helpers check it for null, but the private
        /// Log does not.
        /// </summary>
        public static Logger Instance { get; protected set; }

        public delegate void Error(string msg);

        public enum Module
        {
            App, Alarms, Connection, Commands, Cybles, Sequencer, Frame, Gui,
            SystemXml, Comm, RwTool, RwCyble, RWCyble, BASIC_LOG, View, VIEW, viewModel, Utils, Security,
            PERSO_UPDATE, INTERFACE, FrameMain, Device, Desktop, DataParameterControls, DataParamCtrl, DESKTOP_INTERFACE, SECURITY, MMB
        }

        public enum Level
        {
            Info, Error, Debug, Test,
            /// <summary>
            /// The aliases share values, so Warn and Warning are logged exactly as Info, and a
            /// subclass cannot tell them apart.
            /// </summary>
            DEV = Debug, TRACE = Debug, ERROR = Error, error = Error, INFO = Info, INFORMATION = Info, Warn = Info, Warning = Info
        }

        /// <summary>
        /// Without an instance, the message is replaced by a logger-not-initialised error sent
        /// through ErrorSend.
        /// </summary>
        public static void LogTry(Module module, Level level, string msg)
        {
            if (Instance == null)
            {
                ErrorSend(ResxErrors.ErrLoggerInit);
                return;
            }

            Instance.Log(module, level, msg);
        }

        /// <summary>
        /// Logs at Info level; a null message is logged as an empty string.
        /// </summary>
        public void Warn(string msg)
        {
            Log(Module.App, Level.Info, msg ?? string.Empty);
        }

        /// <summary>
        /// string.Format throws FormatException when placeholders and arguments do not match.
        /// </summary>
        public void Warn(string msg, params object[] args)
        {
            Log(Module.App, Level.Info, string.Format(msg, args));
        }

        public void Debug(string msg)
        {
            Log(Module.App, Level.Debug, msg);
        }

        public void Debug(string msg, params object[] args)
        {
            Log(Module.App, Level.Debug, string.Format(msg, args));
        }

        public void Info(string msg)
        {
            Log(Module.App, Level.Info, msg);
        }

        public void Info(string msg, params object[] args)
        {
            Log(Module.App, Level.Info, string.Format(msg, args));
        }

        /// <summary>
        /// Catches any failure, logs it and shows it to the user. The private Log needs Instance to
        /// be set.
        /// </summary>
        public static void ToXmlFramesCyble(bool automaticMode, string fileName = null)
        {
            try
            {
                SaveFrameInXml(automaticMode, fileName);
            }
            catch (Exception e)
            {
                Log(Level.Debug, string.Format("Exception {0}", e.Message));
                UIMessage(e.Message);
            }
        }

        private static void SaveFrameInXml(bool automaticMode, string fileName)
        {
            Log(Level.Debug, string.Format("SaveFrameInXml auto {0}", automaticMode));

            // Stays true in automatic mode; only the dialog can make it false or null, for example
            // when cancelled.
            bool? result = true;
            string path;

            if (automaticMode)
            {
                var root = Configuration.StoragePath;

                // Create directory if needed
                if (!string.IsNullOrWhiteSpace(root) && !Directory.Exists(root))
                {
                    Directory.CreateDirectory(root);
                }

                // Create the default filename
                if (string.IsNullOrEmpty(fileName))
                    fileName = CreateDefaultXmlFilePath(Configuration.ReadingPrefixFile);

                // With no StoragePath, the bare file name is used, relative to the current
                // directory.
                path = string.IsNullOrWhiteSpace(root) ? fileName : Path.Combine(root, fileName);
            }
            else
            {
                result = AskXmlFilePath(out path);
            }

            if (result == true)
            {
                Log(Level.Debug, string.Format("SaveFrameInXml write file {0}", path));
                using (var fs = new FileStream(path, FileMode.Create))
                {
                    // The declaration is written as ASCII bytes, which are also valid UTF-8.
                    // CybleManager then writes the rest into the same stream.
                    byte[] bytes = Encoding.ASCII.GetBytes("<?xml version=\"1.0\" encoding=\"UTF-8\"?> \n");
                    fs.Write(bytes, 0, bytes.Length);

                    CybleManager.ToXml(string.Empty, fs);

                    fs.Close();
                }
            }
            Log(Level.Debug, "SaveFrameInXml ended");
        }

        /// <summary>
        /// Asks the user where to save; apart from the saving so that only the dialog needs the
        /// WPF assemblies.
        /// </summary>
        private static bool? AskXmlFilePath(out string path)
        {
            var filedialog = new SaveFileDialog
            {
                DefaultExt = ".xml",
                Filter = ResxStrings.XMLfile + " (.xml)|*.xml"
            };

            bool? result = filedialog.ShowDialog();
            path = filedialog.FileName;
            return result;
        }

        /// <summary>
        /// Builds prefix_YYYY_MM_DD-hh_mm_ss.xml from the local time. Names have one-second
        /// resolution, so two calls in the same second give the same name.
        /// </summary>
        public static string CreateDefaultXmlFilePath(string fileName)
        {
            var now = System.DateTime.Now;
            return AddSeparator(fileName) + AddSeparator(now.Year.ToString("D4"))
                    + AddSeparator(now.Month.ToString("D2"))
                    + now.Day.ToString("D2") + "-"
                    + AddSeparator(now.Hour.ToString("D2"))
                    + AddSeparator(now.Minute.ToString("D2"))
                    + now.Second.ToString("D2") + ".xml";
        }

        /// <summary>
        /// Add separator to this string
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string AddSeparator(string value)
        {
            return value + "_";
        }

        /// <summary>
        /// Log a message in the log file
        /// </summary>
        /// <param name="level"></param>
        /// <param name="msg"></param>
        private static void Log(Level level, string msg)
        {
            var finalmsg = "Logger " + msg;
            Instance.Log(Module.Cybles, level, finalmsg);
        }

        // Error monitorer
        private static Error errorListeners;

        // Buffer before putting on interface
        private static List<string> errors;

        /// <summary>
        /// If messages are buffered, it sends a started notice. That notice is delivered first, and
        /// then the buffered messages are flushed in the order they were added.
        /// </summary>
        public static void AddErrorLisner(Error listern)
        {
            errorListeners += listern;

            if (errors != null)
                ErrorSend(ResxStrings.ErrorApplicationLoggerStarted + " !");
        }

        public static void RemoveErrorLisner(Error listern)
        {
            errorListeners -= listern;
        }

        /// <summary>
        /// With listeners, the current message is delivered, then any buffered ones, and the buffer
        /// is dropped. Without listeners, the message is kept. Example: errors a and b sent before
        /// any listener are delivered as a then b right after the first new message.
        /// </summary>
        public static void ErrorSend(string msg)
        {
            var emsg = msg;

            if (errorListeners != null)
            {
                errorListeners(emsg);

                if (errors != null)
                {
                    foreach (var work in errors)
                    {
                        errorListeners(work);
                    }
                    errors = null;
                }
            }
            else
            {
                if (errors == null)
                    errors = new List<string>();

                errors.Add(emsg);
            }
        }

        /// <summary>
        /// Print a message on the user interface
        /// </summary>
        /// <param name="msg"></param>
        public static void UIMessage(string msg)
        {
            // Does nothing while no Logger instance is set; the other overloads behave the same
            // way.
            if (Instance != null)
                Instance.UserMessage(msg, string.Empty, false, false);
        }

        /// <summary>
        /// Print a message on the user interface
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="caption"></param>
        /// <param name="block"></param>
        public static void UIMessage(string msg, string caption, bool block = false, bool withOutImage = false)
        {
            if (Instance != null)
                Instance.UserMessage(msg, caption, block, withOutImage);
        }

        /// <summary>
        /// Print a message on the user interface
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="caption"></param>
        /// <param name="block"></param>
        public static void UIMessage(string msg1, string msg2, string caption, bool block = false, bool withOutImage = false)
        {
            if (Instance != null)
                Instance.UserMessage(msg1, msg2, caption, block, withOutImage);
        }

        /// <param name="ex">Exception msg</param>
        public static void UIMessage(Exception ex, string caption, bool block = false)
        {
            if (Instance != null)
                Instance.UserMessage(ex, caption, block);
        }

        /// <summary>
        /// Use for test purpose only (popup messages)
        /// </summary>
        /// <returns></returns>
        public abstract bool IsForTest();

        /// <summary>
        /// Log a message
        /// </summary>
        /// <param name="module"></param>
        /// <param name="level"></param>
        /// <param name="msg"></param>
        public abstract void Log(Module module, Level level, string msg);

        /// <summary>
        /// Print a message on the user interface
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="caption"></param>
        /// <param name="block"></param>
        /// <param name="withOutImage"></param>
        protected abstract void UserMessage(string msg, string caption, bool block, bool withOutImage = false);

        /// <summary>
        /// Print a message on the user interface
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="caption"></param>
        /// <param name="block"></param>
        /// <param name="withOutImage"></param>
        protected abstract void UserMessage(string msg, string msg2, string caption, bool block, bool withOutImage = false);

        /// <param name="ex">Exception msg</param>
        /// <param name="caption">caption</param>
        /// <param name="block">block</param>
        protected abstract void UserMessage(Exception ex, string caption, bool block);
    }
}
