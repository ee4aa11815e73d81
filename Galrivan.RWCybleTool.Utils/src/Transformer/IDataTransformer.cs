/*
 * Converts in both directions between raw bytes and object or string values, and reports a byte
 * length.
 */
namespace Galrivan.RWCybleTool.Utils.Transformer
{
    public interface IDataTransformer
    {
        object TransformData(byte[] dataBytes);

        byte[] TransformValue(object value);

        byte[] TransformValue(string value);

        byte Length { get; }
    }
}
