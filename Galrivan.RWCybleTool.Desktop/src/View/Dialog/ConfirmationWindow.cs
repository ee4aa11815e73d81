namespace Galrivan.RWCybleTool.Desktop.View.Dialog
{
    using Galrivan.ClientControl;
    using System.ComponentModel;
    using System.Windows;

    /// <summary>
    /// Interaction logic for ConfirmationWindow.xaml
    /// </summary>
    public partial class ConfirmationWindow : GalrivanWindow, INotifyPropertyChanged
    {
        /// <summary>
        /// Property changed event.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        private string message;

        /// <summary>
        /// Initializes a new instance of the <see cref="ConfirmationWindow"/> class.
        /// </summary>
        private ConfirmationWindow()
            : base()
        {
            // Closing the window without pressing Yes or No leaves No.
            this.Result = MessageBoxResult.No;
            this.InitializeComponent();
        }

        /// <summary>
        /// Gets the result of the window.
        /// </summary>
        protected MessageBoxResult Result { get; private set; }

        /// <summary>
        /// Gets or sets the message
        /// </summary>
        public string Message
        {
            get
            {
                return this.message;
            }

            set
            {
                if (this.message != value)
                {
                    this.message = value;

                    // The literal must match the property name, or the binding never refreshes.
                    this.FirePropertyChanged("Message");
                }
            }
        }

        /// <summary>
        /// Displays a message and gets the result from the window.
        /// </summary>
        /// <param name="title">The title.</param>
        /// <param name="message">The message.</param>
        /// <returns>The result from the window.</returns>
        public static MessageBoxResult Show(string title, string message)
        {
            // No owner is set, so the window is not tied to a parent window.
            ConfirmationWindow window = new ConfirmationWindow { Title = title, Message = message };

            // Blocks until a button closes the window.
            window.ShowDialog();

            // Yes only when the Yes button was pressed. Every other way of closing gives No.
            return window.Result;
        }

        /// <summary>
        /// Called when no button is clicked.
        /// </summary>
        /// <param name="sender">The object firing the event.</param>
        /// <param name="e">The routed event arguments.</param>
        private void NoButtonClick(object sender, RoutedEventArgs e)
        {
            // Set again even though No is the default, so the handler states its own result.
            this.Result = MessageBoxResult.No;
            this.Close();
        }

        /// <summary>
        /// Called when yes button is clicked.
        /// </summary>
        /// <param name="sender">The object firing the event.</param>
        /// <param name="e">The routed event arguments.</param>
        private void YesButtonClick(object sender, RoutedEventArgs e)
        {
            this.Result = MessageBoxResult.Yes;
            this.Close();
        }

        /// <summary>
        /// Fires the property changed event.
        /// </summary>
        /// <param name="name">The name of the property changed.</param>
        private void FirePropertyChanged(string name)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
