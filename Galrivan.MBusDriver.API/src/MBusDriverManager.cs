namespace Galrivan.MBusDriver.API
{
    /// <summary>
    /// Settings shared by the whole M-Bus driver.
    /// </summary>
    public static class MBusDriverManager
    {
        /// <summary>
        /// Byte that marks an invalid BCD value
        /// </summary>
        public static byte BcdInvalidValue { get; private set; } = 0xFF;

        /// <summary>
        /// Sets the byte that marks an invalid BCD value.
        /// </summary>
        public static void SetBcdInvalidValue(byte value)
        {
            BcdInvalidValue = value;
        }
    }
}
