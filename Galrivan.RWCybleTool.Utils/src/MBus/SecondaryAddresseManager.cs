namespace Galrivan.RWCybleTool.Utils.MBus
{
    /// <summary>
    /// Manage secondary addresse
    /// </summary>
    public class SecondaryAddresseManager
    {
        /// <summary>
        /// Command that sends the address
        /// </summary>
        /// <param name="address">Value</param>
        public delegate void Cmd(string address);

        /// <summary>
        /// Valeur de l'adresse secondaire
        /// </summary>
        public const int SECONDARY = 253;



        /// <summary>
        /// Gest Address
        /// </summary>
        public static int MBusAddress
        {
            // Always the secondary address, whatever state the instance is in.
            get { return SECONDARY; }
        }
        /// <summary>
        /// Gest the address if neede otherwise change the value for this manager
        /// </summary>
        /// <param name="miu">Current miu</param>
        /// <param name="address">New value</param>
        /// <param name="cmd"></param>
        /// <returns></returns>
        public int Address(string miu, string address, Cmd cmd)
        {
            // The address command is sent only when the MIU changes; a repeated call for the same
            // MIU does nothing.
            if (string.CompareOrdinal(currentMiu, miu) == 0)
            {
                return SECONDARY;
            }
            // currentMiu is updated before cmd runs, so if cmd throws the MIU still counts as
            // addressed.
            currentMiu = miu;
            cmd(address);
            return SECONDARY;
        }

        /// <summary>
        /// Reset value
        /// </summary>
        public void Reset()
        {
            // After a reset, the next Address call always sends the command again.
            currentMiu = string.Empty;
        }
        /// <summary>
        /// Currrent miu (value saved)
        /// </summary>
        private string currentMiu = string.Empty;

    }
}
