/*
 * Holds the root element name used for Bkmc XML export documents.
 */
namespace Galrivan.RWCybleTool.Manager.Utils.Security.Bkmc
{
    internal static class Constants
    {
        internal const string XmlRootTag = "ExportOutBkmc";
    }
}
