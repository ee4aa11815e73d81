/*
 * Builds the about label from the license text and the current license mode, and exposes the
 * assembly version for binding.
 */
using Galrivan.RWCybleTool.Desktop.Resources;
using Galrivan.RWCybleTool.Manager.Utils;
using Galrivan.RWCybleTool.Manager.Utils.Model;
using System.Reflection;
using System.Windows.Controls;

namespace Galrivan.RWCybleTool.Desktop.View
{
    /// <summary>
    /// Interaction logic for MainAboutView.xaml
    /// </summary>
    public partial class MainAboutView
    {
        public string Version => Assembly.GetExecutingAssembly().GetName().Version.ToString();

        public MainAboutView()
        {
            string licence = new LicenseHelper().GetLicenseInfo();
            // Each Remove drops everything up to and including the first newline, so the two calls
            // discard the first two lines. With no newline, IndexOf returns -1 and Remove(0, 0)
            // leaves the text unchanged. Example: "A\nB\nC" becomes "C".
            licence = licence.Remove(0, licence.IndexOf('\n') + 1);
            licence = licence.Remove(0, licence.IndexOf('\n') + 1);
            Licence selectedLicence = ManagerFactory.License();
            string labelLicence = $"{ResxStrings.LicenceVersion}{EnumDescriptor.Description(selectedLicence.UserMode)}";
            if (!string.IsNullOrEmpty(licence))
                labelLicence += $" - {licence}";

            // LabelVersion is created by InitializeComponent, so it can only be set after this
            // call.
            InitializeComponent();
            LabelVersion.Content = labelLicence;
        }
    }
}
