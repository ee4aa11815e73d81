namespace Galrivan.RWCybleTool.Desktop.View.ConnectViews
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for ConnectView.xaml
    /// </summary>
    public partial class ConnectView
    {
        /// <summary>
        /// The settings enumeration choices.
        /// </summary>
        public enum Settings
        {
            None,
            Method,
            Setting,
            Security
        }

        /// <summary>
        /// Local instance of the summary view control.
        /// </summary>
        private readonly SummaryView summaryView;

        /// <summary>
        /// Local instance of the method view control.
        /// </summary>
        private readonly MethodView methodView;
        
        /// <summary>
        /// Holds the setting view.
        /// </summary>
        private readonly SettingView settingView;

        /// <summary>
        /// Holds the security view.
        /// </summary>
        private readonly SecurityView securityView;

        /// <summary>
        /// Initializes a new instance of the <see cref="ConnectView"/> class.
        /// </summary>
        public ConnectView()
        {
            // InitializeComponent runs first because ShowUserControls below uses mainGrid and the
            // toggle buttons it creates.
            this.InitializeComponent();
            // Each panel is built once and reused, so a panel keeps its state when the user
            // switches away and back.
            this.summaryView = new SummaryView();
            this.methodView = new MethodView();
            this.settingView = new SettingView();
            this.securityView = new SecurityView();

            // None stands for the summary panel and is the starting selection.
            this.SelectedSetting = Settings.None;

            this.ShowUserControls();
        }

        /// <summary>
        /// Gets or sets the selected setting.
        /// </summary>
        public Settings SelectedSetting { get; set; }

        /// <summary>
        /// Handler for clicking the method button.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void ButtonMethodClick(object sender, RoutedEventArgs e)
        {
            this.SelectedSetting = Settings.Method;
            this.ShowUserControls();
        }

        /// <summary>
        /// Handler for clicking the settings button.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void ButtonSettingClick(object sender, RoutedEventArgs e)
        {
            this.SelectedSetting = Settings.Setting;
            this.ShowUserControls();
        }

        /// <summary>
        /// Handler for clicking the security button.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void ButtonSecurityClick(object sender, RoutedEventArgs e)
        {
            this.SelectedSetting = Settings.Security;
            this.ShowUserControls();
        }
        
        /// <summary>
        /// Handler for clicking the summary button.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void ButtonSummaryClick(object sender, RoutedEventArgs e)
        {
            this.SelectedSetting = Settings.None;
            this.ShowUserControls();
        }

        /// <summary>
        /// Show the user controls.
        /// </summary>
        private void ShowUserControls()
        {
            // The grid holds exactly one panel; clearing first also detaches the reused panel,
            // which could not be added while it still had this grid as parent.
            this.mainGrid.Children.Clear();
            
            // Select the user control to show
            UserControl userControl = this.summaryView;
            // Any value not listed, including None, falls back to the summary panel.
            switch (this.SelectedSetting)
            {
                case Settings.Method:
                    userControl = this.methodView;
                    break;
                case Settings.Setting:
                    userControl = this.settingView;
                    break;
                case Settings.Security:
                    userControl = this.securityView;
                    break;
                default:
                    break;
            }

            // Lay out selected user control
            userControl.HorizontalAlignment = HorizontalAlignment.Left;
            userControl.VerticalAlignment = VerticalAlignment.Stretch;
            userControl.HorizontalContentAlignment = HorizontalAlignment.Stretch;
            userControl.VerticalContentAlignment = VerticalAlignment.Stretch;
            this.mainGrid.Children.Add(userControl);

            // Set checked enabled
            this.summaryButton.IsChecked = this.SelectedSetting == Settings.None; 
            this.methodButton.IsChecked = this.SelectedSetting == Settings.Method;
            this.settingsButton.IsChecked = this.SelectedSetting == Settings.Setting;
            this.securityButton.IsChecked = this.SelectedSetting == Settings.Security;

            // Display save button
            this.saveButton.Visibility = this.SelectedSetting == Settings.None ? Visibility.Hidden : Visibility.Visible;
        }
    }
}
