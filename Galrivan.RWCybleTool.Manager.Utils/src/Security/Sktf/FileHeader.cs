using Galrivan.RWCybleTool.Manager.Utils.Security.Meters;

namespace Galrivan.RWCybleTool.Manager.Utils.Security.Sktf
{
    /// <summary>
    /// Header of the SKTF content with its node address and network address
    /// </summary>
    public class FileHeader
    {
        /// <summary>
        /// File version
        /// </summary>
        public uint FileVersion { get; set; }

        /// <summary>
        /// The boolean for knowing if the content is compressed
        /// </summary>
        public bool IsDataCompressed { get; set; }

        /// <summary>
        /// The Initialisation vector
        /// </summary>
        public byte[] InitializationVector { get; set; }

        /// <summary>
        /// The node address
        /// </summary>
        public ProductId NodeAddress { get; set; }

        /// <summary>
        /// The network address
        /// </summary>
        public ProductId NetworkAddress { get; set; }
    }

}
