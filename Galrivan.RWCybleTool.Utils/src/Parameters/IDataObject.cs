/*
 * Pairs an integer identifier with a raw byte buffer.
 */
namespace Galrivan.RWCybleTool.Utils.Parameters
{
    public interface IDataObject
    {
        int Id { get; }
        byte[] Buffer { get; }
    }
}
