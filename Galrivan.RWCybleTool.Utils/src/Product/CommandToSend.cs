/*
 * Holds a command's name, numeric code and payload bytes, all set once in the constructor. The
 * byte array is kept by reference, not copied.
 */
namespace Galrivan.RWCybleTool.Utils.Product
{
    public class CommandToSend : ICommandToSend
    {
        public int Code { get; private set; }
        public string Name { get; private set; }
        public byte[] Data { get; private set; }

        public CommandToSend(string name, int code, byte[] data)
        {
            Name = name;
            Code = code;
            Data = data;
        }
    }
}
