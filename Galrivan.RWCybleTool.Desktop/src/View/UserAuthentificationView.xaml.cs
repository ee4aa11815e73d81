/*
 * Login dialog that binds user name and password fields to the given view model; Enter in the user
 * name moves focus to the password box.
 */
using Galrivan.RWCybleTool.Desktop.ViewModel;
using System.Windows;
using System.Windows.Input;


namespace Galrivan.RWCybleTool.Desktop.View
{
    /// <summary>
    /// Interaction logic for UserAuthentificationView.xaml
    /// </summary>
    public partial class UserAuthentificationView
    {
        private UserAuthentificationViewModel dataContext;

        public UserAuthentificationView(UserAuthentificationViewModel context)
        {
            dataContext = context;
            // The DataContext is set before InitializeComponent, so the XAML bindings resolve
            // against this view model as soon as they load.
            DataContext = context;

            InitializeComponent();
            // PasswordBox.Password is not a dependency property and cannot be bound, so each
            // change is copied to the view model by hand.
            Password.PasswordChanged += (sender, args) => context.Password = Password.Password;
        }

        private void UserNameOnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                Keyboard.Focus(Password);
            }
        }

        private void OkButtonClick(object sender, RoutedEventArgs e)
        {
            // Both buttons only close the window. The entered values already sit on the view
            // model.
            Close();
        }

        private void CancelButtonClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
