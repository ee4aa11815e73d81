using System.Collections.Generic;

namespace Galrivan.Mcn.Utils.Sktf
{
    /// <summary>
    /// Content of a secure key transfer file: the devices and their keys.
    /// </summary>
    public class SktfData
    {
        public List<SktfDevice> Devices { get; set; }
    }

    /// <summary>
    /// A device of a key transfer file.
    /// </summary>
    public class SktfDevice
    {
        /// <summary>
        /// Identifier of the device as the file gives it
        /// </summary>
        public string Id { get; set; }

        public SktfDeviceType Type { get; set; }

        public List<ISktfKey> Keys { get; set; }
    }

    /// <summary>
    /// Types of the devices of a key transfer file.
    /// </summary>
    public enum SktfDeviceType
    {
        Intelis300
    }

    /// <summary>
    /// States of a transferred key.
    /// </summary>
    public enum KeyState
    {
        Valid,
        Revoked
    }

    /// <summary>
    /// A key of a device, already decrypted.
    /// </summary>
    public interface ISktfKey
    {
        KeyState State { get; }

        /// <summary>
        /// Code of the key type
        /// </summary>
        int Type { get; }

        /// <summary>
        /// A copy of the key, which the caller may clear
        /// </summary>
        byte[] GetKey();
    }
}
