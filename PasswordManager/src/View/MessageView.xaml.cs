namespace PasswordManager.View;

/// <summary>
/// Interaction logic for MessageView.xaml
/// </summary>
public partial class MessageView
{
  public MessageView()
  {
    InitializeComponent();
  }
}
