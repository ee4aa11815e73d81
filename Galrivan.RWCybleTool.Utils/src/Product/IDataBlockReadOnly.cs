namespace Galrivan.RWCybleTool.Utils.Product
{
    /// <summary>
    /// Its byte value can ony be extracted from frames.<br/>
    /// It can be readonly (for instance serial number block).
    /// </summary>
    public interface IDataBlockReadOnly
    {
        /// <summary>
        /// A unique code that refer data block to Id parameter.<br/>
        /// Used in pass thru command (80).<br/>
        /// </summary>
        byte Code { get;}

        /// <summary>
        /// Reads the block from data starting at pos, and advances pos past the bytes it consumed.
        /// </summary>
        void Parse(byte[] data, ref int pos);
    }
}
