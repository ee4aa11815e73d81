/*
 * Maps a fixed set of six M-Bus medium codes to display names taken from MBusHeader.DeviceName,
 * for listing and for single lookups.
 */
using System;
using System.Collections.Generic;
using Galrivan.RWCybleTool.Utils.MBus;
using Galrivan.RWCybleTool.Utils.Resources;

// ReSharper disable once CheckNamespace
namespace Galrivan.RWCybleTool.Utils.Converters
{
   
    public class MediumConverterImp : IMediumConverter
    {
        private readonly Dictionary<int, string> mediums;

        /// <summary>
        /// Returns the live dictionary, not a copy, so a caller that modifies it changes later
        /// Description results.
        /// </summary>
        public Dictionary<int, string> MediumList()
        {
            return mediums;
        }

        /// <summary>
        /// Any value that Convert.ToInt32 accepts is looked up. Codes outside the six registered
        /// keys yield an empty string instead of throwing.
        /// </summary>
        public string Description(object value)
        {
            var id = Convert.ToInt32(value);
            return mediums.TryGetValue(id, out var mediumDescription) == false ? String.Empty : mediumDescription;
        }

        internal MediumConverterImp()
        {
            mediums = new Dictionary<int, string>();
            mediums[7] = MBusHeader.DeviceName(7);
            mediums[3] = MBusHeader.DeviceName(3);
            mediums[22] = MBusHeader.DeviceName(22);
            mediums[6] = MBusHeader.DeviceName(6);
            mediums[21] = MBusHeader.DeviceName(21);
            mediums[0] = MBusHeader.DeviceName(0);
        }
    }
}
