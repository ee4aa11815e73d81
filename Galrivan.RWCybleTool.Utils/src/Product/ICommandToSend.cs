/*
 * Describes one outgoing command by its integer code, name and payload bytes.
 */
namespace Galrivan.RWCybleTool.Utils.Product
{
    public interface ICommandToSend
    {
        int Code { get; }

        string Name { get; }

        byte[] Data { get; }
    }
}
