// Stand-in for the maker's licensing, which cannot be had here: it knows no licence, so Check
// always refuses and the licence given is the one with the fewest rights.
using Galrivan.RWCybleTool.Manager.Utils.Model;

namespace Galrivan.RWCybleTool.Manager.Utils
{
    /// <summary>
    /// Checks the licence of the program and describes it.
    /// </summary>
    public class LicenseHelper
    {
        /// <summary>
        /// Whether a valid licence is installed; never here.
        /// </summary>
        /// <param name="interactive">Whether the user may be asked for a licence</param>
        public bool Check(bool interactive)
        {
            return false;
        }

        /// <summary>
        /// Text of the licence: product, serial number, then its detail.
        /// </summary>
        public string GetLicenseInfo()
        {
            var licence = GetLicence();
            return "M-Bus Field Tool\nSerial number: " + licence.SerialNumber + "\nNo licence";
        }

        internal Licence GetLicence()
        {
            return new Licence(string.Empty, UserModes.ReadOnly);
        }
    }
}
