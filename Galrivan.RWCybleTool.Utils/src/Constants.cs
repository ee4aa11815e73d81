/*
 * Holds shared constant values: three address codes and one text keyword.
 */
namespace Galrivan.RWCybleTool.Utils
{
    public class Constants
    {
        public const int UnknownAddress = -1;

        public const int BroadcastAddress = 254;

        public const int SecondaryAddress = 253;

        public const string Now = "now";
    }
}
