/*
 * Abstract base for the byte-field transformers that only restates the IDataTransformer members as
 * abstract, so each subclass supplies decoding, both encoding overloads and the field length.
 */
namespace Galrivan.RWCybleTool.Utils.Transformer
{
    public abstract class BaseDataTransformer : IDataTransformer
    {
        #region Implementation of IDataTransformer
        public abstract object TransformData(byte[] dataBytes);

        public abstract byte[] TransformValue(object value);

        public abstract byte[] TransformValue(string value);

        public abstract byte Length { get; }
        #endregion
    }
}
