/*
 * Two connection kinds: wireless as zero, wired as one.
 */
namespace Galrivan.RWCybleTool.Manager.Utils
{
    public enum Types
    {
        Wireless = 0, Wired = 1
    }
}
