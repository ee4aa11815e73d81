namespace Galrivan.RWCybleTool.Desktop.View.Dialog
{
    using Galrivan.ClientControl;
    using Galrivan.Mcn.Utils;
    using Galrivan.RWCybleTool.Utils;
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Input;

    /// <summary>
    /// Interaction logic for UserMessageWindow.xaml
    /// </summary>
    public partial class UserMessageWindow : GalrivanWindow, INotifyPropertyChanged
    {
        /// <summary>
        /// Property changed event.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Error image name.
        /// </summary>
        private const string ErrorImage = "/Images/Dialog/Error.png";

        private string message;

        private string message2;

        /// <summary>
        /// Initializes a new instance of the <see cref="UserMessageWindow"/> class.
        /// </summary>
        private UserMessageWindow()
            : base()
        {
            // Image starts as the error icon, so it shows unless SetImage clears it. Result starts
            // as No, so closing the window any way other than OK reports No.
            this.Image = ErrorImage;
            this.Result = MessageBoxResult.No;

            // Image and Result are set before the XAML loads, so bindings read their values on the
            // first pass.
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
                // Notifies only on a real change, so setting the same text again does not redraw
                // the binding.
                if (this.message != value)
                {
                    this.message = value;

                    this.FirePropertyChanged(NameOf<UserMessageWindow>.Property(model => model.Message));
                }
            }
        }

        /// <summary>
        /// Second line of text; only the four-argument Show overload sets it.
        /// </summary>
        public string Message2
        {
            get
            {
                return this.message2;
            }

            set
            {
                if (this.message2 != value)
                {
                    this.message2 = value;

                    this.FirePropertyChanged(NameOf<UserMessageWindow>.Property(model => model.Message2));
                }
            }
        }

        /// <summary>
        /// Gets the image of the window.
        /// </summary>
        public string Image { get; private set; }

        /// <summary>
        /// Sets the image of the window.
        /// </summary>
        /// <param name="withOutImage">If the value is true the error image will not be displayed</param>
        private void SetImage(bool withOutImage)
        {
            // With no path, the window is shown without an icon.
            this.Image = withOutImage ? string.Empty : ErrorImage;

            // Image has a private setter that raises no notice, so the binding is told here.
            this.FirePropertyChanged(NameOf<UserMessageWindow>.Property(model => model.Image));
        }

        /// <summary>
        /// Displays a message and gets the result from the window.
        /// </summary>
        /// <param name="owner">The owner.</param>
        /// <param name="message">The message.</param>
        /// <param name="title">The title.</param>
        /// <param name="withOutImage">If the value is true the error image will not be displayed</param>
        /// <returns>The result from the window.</returns>
        public static MessageBoxResult Show(Window owner, string message, string title = "", bool withOutImage = false)
        {
            // Make sure cursor is an arrow since some dialogs don't seem to switch from hour glass to arrow
            Mouse.OverrideCursor = Cursors.Arrow;

            // Declared outside the try so Result can be read once the dialog has closed.
            UserMessageWindow window;

            try
            {
                window = new UserMessageWindow { Owner = owner, Title = title, Message = message };
                window.SetImage(withOutImage);
                window.ShowDialog();
            }
            catch (Exception ex)
            {
                // The logger may not exist yet, for example on early start-up errors.
                if (null != Logger.Instance)
                {
                    Logger.Instance.Log(Logger.Module.RwTool, Logger.Level.Error, "UserMessageWindow->Show Exception " + ex.Message);
                    Logger.Instance.Log(Logger.Module.RwTool, Logger.Level.Error, string.Format("UserMessageWindow->Show Error {0} {1} ", message, title));
                }
                // Fallback so the user still sees the text. It has no title, icon or second line.
                MessageBox.Show(message);

                // The window itself only yields Yes or No, so Cancel marks a failure to show it.
                return MessageBoxResult.Cancel;
            }

            // Yes only when OK was pressed, otherwise No.
            return window.Result;
        }

        /// <summary>
        /// Same as the overload above, with a second message line. The fallback box and the log
        /// show only the first message.
        /// </summary>
        public static MessageBoxResult Show(Window owner, string message,string msg2, string title = "", bool withOutImage = false)
        {
            // Make sure cursor is an arrow since some dialogs don't seem to switch from hour glass to arrow
            Mouse.OverrideCursor = Cursors.Arrow;

            UserMessageWindow window;

            try
            {
                window = new UserMessageWindow { Owner = owner, Title = title, Message = message, Message2 = msg2 };
                window.SetImage(withOutImage);
                window.ShowDialog();
            }
            catch (Exception ex)
            {
                if (null != Logger.Instance)
                {
                    Logger.Instance.Log(Logger.Module.RwTool, Logger.Level.Error, "UserMessageWindow->Show Exception " + ex.Message);
                    Logger.Instance.Log(Logger.Module.RwTool, Logger.Level.Error, string.Format("UserMessageWindow->Show Error {0} {1} ", message, title));
                }
                MessageBox.Show(message);

                return MessageBoxResult.Cancel;
            }

            return window.Result;
        }

        /// <summary>
        /// Shown with no owner window.
        /// </summary>
        public static MessageBoxResult Show( string message, string title = "", bool withOutImage = false)
        {
            return UserMessageWindow.Show( (Window)null, message, title, withOutImage);
        }

        /// <summary>
        /// Called when ok button is clicked.
        /// </summary>
        /// <param name="sender">The object firing the event.</param>
        /// <param name="e">The routed event arguments.</param>
        private void OkButtonClick(object sender, RoutedEventArgs e)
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
