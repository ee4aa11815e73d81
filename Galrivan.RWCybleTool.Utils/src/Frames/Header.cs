using System.Collections.Generic;
using Galrivan.RWCybleTool.Utils.Alarm;
using Galrivan.RWCybleTool.Utils.Transformer;

namespace Galrivan.RWCybleTool.Utils.Frames
{
    /// <summary>
    ///     Header of a frame send by a WME / W200.
    /// </summary>
    public abstract class Header : IHeader
    {
        /// <summary>
        ///     List of pending alarms in the frame.
        /// </summary>
        protected List<EAlarmType> pendingAlarms = new List<EAlarmType>();

        /// <summary>
        ///     List of the alarms that has been read in the frame.
        /// </summary>
        protected readonly List<EAlarmType> allAlarms = new List<EAlarmType>();

        protected Header()
        {
            // Assigns a second new list over the one set by the field initializer; both begin
            // empty.
            this.allAlarms = new List<EAlarmType>();
        }

        /// <summary>
        ///     Pending alarms to be sent to the server.
        /// </summary>
        public IList<EAlarmType> PendingAlarms
        {
            // Gives out the live list, so callers' changes to pending alarms alter this header.
            get { return this.pendingAlarms; }
        }

        /// <summary>
        ///     All alarms of the frame.
        /// </summary>
        public virtual IList<EAlarmType> AllAlarms
        {
            // Callers get a read-only view; only derived classes can add alarms.
            get { return this.allAlarms.AsReadOnly(); }
        }

        /// <summary>
        ///     Manufacturer
        /// </summary>
        public int Manufacturer { get; protected set; }

        /// <summary>
        ///     Version
        /// </summary>
        public byte Version { get; protected set; }

        /// <summary>
        ///     Device
        /// </summary>
        public byte Device { get; protected set; }

        /// <summary>
        ///     The id of the meter send the frame.
        /// </summary>
        public string Meter { get; set; }

        /// <summary>
        ///    Boolean from RAN, indicating if long header is supported.
        /// </summary>
        public bool IsLongHeader { get; protected set; }

        public bool IsAddressValide { get; protected set; }
    }
}
