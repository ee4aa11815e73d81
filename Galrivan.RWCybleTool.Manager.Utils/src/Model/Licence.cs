namespace Galrivan.RWCybleTool.Manager.Utils.Model
{
    /// <summary>
    /// The licence the program runs under: the serial number it was given for and the user mode
    /// it allows, which the sign-in may lower.
    /// </summary>
    public class Licence
    {
        public Licence(string serialNumber, UserModes userMode)
        {
            SerialNumber = serialNumber;
            UserMode = userMode;
        }

        public string SerialNumber { get; private set; }

        public UserModes UserMode { get; set; }

        public bool IsExpert
        {
            get { return UserMode == UserModes.Expert; }
        }
    }
}
