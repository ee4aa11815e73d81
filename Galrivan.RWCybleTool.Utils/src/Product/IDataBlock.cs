namespace Galrivan.RWCybleTool.Utils.Product
{
    /// <summary>
    /// Serialize/deserialize its internal value as byte[].<br/> 
    /// </summary>
    public interface IDataBlock : IDataBlockReadOnly
    {
        /// <summary>
        /// Returns the block's serialized value. BeforeWrite should be called first, so that
        /// write-time fields are refreshed.
        /// </summary>
        byte[] GetBytes();
        
        /// <summary>
        /// Utility method for block used for writing (the current date for instance).
        /// </summary>
        void BeforeWrite();
    }
}
