namespace Galrivan.Mcn.Utils.KeyStore
{
    /// <summary>
    /// A device known by a key store.
    /// </summary>
    public interface IDevice
    {
        /// <summary>
        /// Identifier of the device
        /// </summary>
        AbstractDeviceId DeviceId { get; }
    }
}
