using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;

namespace Galrivan.RWCybleTool.Desktop.Controls.Menu
{
    /// <summary>
    /// The main menu: one button by item, the item of the view shown marked.
    /// </summary>
    public partial class Menu
    {
        public Menu()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Marks the item of that name, when it is an item of a view.
        /// </summary>
        public void ActiveMenu(string name)
        {
            foreach (var item in Items.OfType<MenuItem>())
            {
                item.IsActive = item.IsView && item.Name == name;
            }
        }
    }

    /// <summary>
    /// An item of the main menu: its text, its image and the command it runs.
    /// </summary>
    public class MenuItem : INotifyPropertyChanged
    {
        private bool isActive;

        /// <param name="name">Text, the name of the view shown</param>
        /// <param name="template">Image drawn by a template</param>
        /// <param name="command">What the item does</param>
        /// <param name="isView">Whether the item shows a view (and is marked while it is shown)</param>
        public MenuItem(string name, ControlTemplate template, ICommand command, bool isView)
        {
            Name = name;
            Template = template;
            Command = command;
            IsView = isView;
        }

        /// <param name="name">Text</param>
        /// <param name="image">Image file of the program's Images folder</param>
        /// <param name="command">What the item does</param>
        /// <param name="isView">Whether the item shows a view</param>
        public MenuItem(string name, string image, ICommand command, bool isView)
            : this(name, (ControlTemplate)null, command, isView)
        {
            Image = "/Galrivan.RWCybleTool.Desktop;component/Images/" + image;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string Name { get; private set; }

        public ControlTemplate Template { get; private set; }

        public string Image { get; private set; }

        public ICommand Command { get; private set; }

        public bool IsView { get; private set; }

        public bool IsActive
        {
            get { return isActive; }
            set
            {
                isActive = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsActive)));
            }
        }
    }
}
