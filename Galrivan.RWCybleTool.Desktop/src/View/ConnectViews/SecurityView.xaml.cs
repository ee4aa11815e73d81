/*
 * Pushes every password box edit into the connect data context's security password.
 */
namespace Galrivan.RWCybleTool.Desktop.View.ConnectViews
{
    using System.Windows.Controls;

    public partial class SecurityView : UserControl
    {
        public SecurityView()
        {
            this.InitializeComponent();
            // A missing or differently typed DataContext throws here.
            this.PasswordBox.PasswordChanged += (sender, args) => ((ViewModel.Connect.ConnectDataContext)this.DataContext).Security.Password = this.PasswordBox.Password;
        }
    }
}
