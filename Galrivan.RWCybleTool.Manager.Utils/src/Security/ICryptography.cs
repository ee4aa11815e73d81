/*
 * Shared checks for crypto file handlers: XML validity, XML emptiness, and key presence for a MIU.
 */
using System.Xml;

namespace Galrivan.RWCybleTool.Manager.Utils.Security
{
    public interface ICryptography
    {
        bool IsCorrectFile(XmlDocument doc);
        bool IsEmptyFile(XmlDocument doc);
        bool KeyExist(Galrivan.RWCybleTool.Utils.Cyble.ICyble miu);
    }
}
