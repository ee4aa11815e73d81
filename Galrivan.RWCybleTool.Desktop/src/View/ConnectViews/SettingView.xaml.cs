/*
 * Initializes its markup and exposes two constant group names as read-only instance properties.
 */
namespace Galrivan.RWCybleTool.Desktop.View.ConnectViews
{
    using System.Windows.Controls;

    public partial class SettingView : UserControl
    {
        private const string SettingGroupName = "setting";

        private const string ScanningGroupName = "scanning";

        /// <summary>
        /// Returns the same constant on every read; there is no setter or change notification.
        /// </summary>
        public string SettingGroup
        {
            get
            {
                return SettingGroupName;
            }
        }

        public string ScanningGroup
        {
            get
            {
                return ScanningGroupName;
            }
        }

        public SettingView()
        {
            this.InitializeComponent();
        }
    }
}
