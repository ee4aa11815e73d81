using System;
using System.Collections.Generic;
using Galrivan.RWCybleTool.Utils.Alarm;
using Galrivan.RWCybleTool.Utils.Frames;
using Galrivan.RWCybleTool.Utils.Resources;
using Galrivan.RWCybleTool.Utils.Transformer;
using FrameManager = Galrivan.RWCybleTool.Utils.Frames.FrameManager;

namespace Galrivan.RWCybleTool.Utils.MBus
{

    /// <summary>
    /// Valeurs connus des devices disponibles
    /// </summary>
    public class DevicesType
    {
        /// <summary>
        /// Dictionnaires des devices
        /// </summary>
        private readonly Dictionary<byte, string> devices;
        /// <summary>
        /// Est il une instance ?
        /// </summary>
        public static DevicesType Instance { get; private set; }

        /// <summary>
        /// Constructeur statique
        /// </summary>
        static DevicesType()
        {
            // Created eagerly when the type is first used, so the culture is fixed from that point
            // on.
            Instance = new DevicesType();
        }
        /// <summary>
        /// Cosntructeur default
        /// </summary>
        private DevicesType()
        {
            // cf Fiche reef. 88730 - Prise en compte du guide du peuple Guyanais
            Configuration.SetCulture();
            // Only these medium codes have a display name; other codes give an empty string in
            // DeviceName.
            devices = new Dictionary<byte, string>();
            devices.Add(0x00, ResxStrings.Other);
            devices.Add(0x01, ResxStrings.Oil);
            devices.Add(0x02, ResxStrings.Electricity);
            devices.Add(0x03, ResxStrings.Gas);
            devices.Add(0x04, ResxStrings.Heat);
            devices.Add(0x05, ResxStrings.Steam);
            devices.Add(0x06, ResxStrings.HotWater);
            devices.Add(0x07, ResxStrings.Water);            
            // 0x15 has no entry here, although GetDevice maps it to HotWater.
            devices.Add(0x16, ResxStrings.ColdWater);           
        }

        /// <summary>
        /// Gest instance (déjà instanciée)
        /// </summary>
        /// <returns>L'instance</returns>
        public static DevicesType GetInstance()
        {
            return Instance;
        }

        /// <summary>
        /// Donne les device récupérés
        /// </summary>
        public Dictionary<byte, string> Devices
        {
            get
            {
                return devices;
            }
        }
    }

    public abstract class MBusHeader : Header
    {
        public int MeterManufacturer { get; protected set; }
        public byte MeterVersion { get; protected set; }
        public byte MeterDevice { get; protected set; }
        public byte AccessNumber { get; protected set; }
        public FrameManager.Norm Norm { get; set; }

        /// <summary>
        /// Nom du device en cours
        /// </summary>
        /// <param name="medium">Valeur du device</param>
        /// <returns>Nom du device</returns>
        public static string DeviceName(byte medium)
        {
            // Unknown medium codes give an empty name rather than an exception.
            if (!DevicesType.GetInstance().Devices.ContainsKey(medium))
            {
                return string.Empty;
            }
            return DevicesType.GetInstance().Devices[medium];
        }

        /// <summary>
        /// Gest le type de device
        /// </summary>
        /// <param name="type">Type du device</param>
        /// <returns>Type de DeviceType</returns>
        public static DeviceType GetDevice(byte type)
        {
            // Medium code to enum. 0x06 maps to WarmWater, while the name table labels it
            // HotWater.
            switch (type)
            {
                case 0x00:
                    return DeviceType.Other;
                case 0x01:
                    return DeviceType.Oil;
                case 0x02:
                    return DeviceType.Electricity;
                case 0x03:
                    return DeviceType.Gas;
                case 0x04:
                    return DeviceType.Heat;
                case 0x05:
                    return DeviceType.Steam;
                case 0x06:
                    return DeviceType.WarmWater;
                case 0x07:
                    return DeviceType.Water;                
                case 0x15:
                    return DeviceType.HotWater;
                // 0x016 is the same value as 0x16.
                case 0x016:
                    return DeviceType.ColdWater;
                default:
                    break;
            }
            return DeviceType.Unknown;
        }
    }
}
