/*
 * Logging contract with three levels and eight module names, though Log takes the module as a
 * string rather than a Module value.
 */
using System;

namespace Galrivan.RWCybleTool.Utils.LoggerHelper
{
    public enum Level
    {
        Info,
        Error,
        Debug
    }
    
    public enum Module
    {
        App,
        Alarms,
        Connection,
        Commands,
        Cybles,
        Sequencer,
        Frame,
        Gui
    }
    
    public interface ILogger
    {
        void Log(Level level, string module, string msg);
        void Log(Level level, string module, Exception ex);
        void UIMessage(string msg);        
        /// <summary>
        /// block defaults to false in both caption overloads; PoolMessage takes text or an
        /// exception together with an origin string.
        /// </summary>
        void UIMessage(string msg, string caption, bool block = false);        
        void UIMessage(Exception ex, string caption, bool block = false);        
        void PoolMessage(string msg, string origine);        
        void PoolMessage(Exception ex, string origine);

        void SendToGui(string msg);

    }
}
