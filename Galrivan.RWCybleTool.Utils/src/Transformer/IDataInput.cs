/*
 * Turns a string value into bytes and exposes an associated data transformer.
 */
namespace Galrivan.RWCybleTool.Utils.Transformer
{
    public interface IDataInput
    {
        IDataTransformer Transformer { get; }

        byte[] Transform(string value);
    }
}
