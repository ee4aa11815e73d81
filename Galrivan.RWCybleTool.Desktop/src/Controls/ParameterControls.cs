using System.Collections;
using System.Windows.Controls;
using Galrivan.RWCybleTool.Utils;

namespace Galrivan.RWCybleTool.Desktop.Controls
{
    /// <summary>
    /// Counter of the index of a meter: as many digits as the volume has (9 or 8).
    /// </summary>
    public class IndexCounterBox : TextBox
    {
        public IndexCounterBox()
        {
            IsReadOnly = true;
        }

        public int NumberOfChars
        {
            get { return Configuration.NineDigitsVolume ? 9 : 8; }
        }

        public string Value
        {
            get { return Text; }
            set { Text = value; }
        }
    }

    /// <summary>
    /// Editor of the parameter it is given as DataContext: it shows the current value, and the text
    /// written becomes the parameter's update.
    /// </summary>
    public class ParameterControl : ContentControl
    {
        private readonly TextBox text = new TextBox();

        public ParameterControl()
        {
            Content = text;
            DataContextChanged += (sender, args) => text.Text = Parameter == null ? string.Empty : Parameter.Current;
            text.TextChanged += (sender, args) => Take(!Dlg);
            text.LostFocus += (sender, args) => Take(Dlg);
        }

        /// <summary>
        /// In a dialog, the value is taken when the editor is left rather than at each key.
        /// </summary>
        public bool Dlg { get; set; }

        private Utils.Parameters.DataParameter Parameter
        {
            get { return DataContext as Utils.Parameters.DataParameter; }
        }

        private void Take(bool now)
        {
            if (!now || Parameter == null || text.Text == Parameter.Current)
            {
                return;
            }
            Parameter.Update = text.Text;
            Parameter.ToUpdate = true;
        }
    }

    /// <summary>
    /// Grid of the parameters of the expert view.
    /// </summary>
    public class PersonalizationDataGrid : DataGrid
    {
        public IEnumerable Elements
        {
            get { return ItemsSource; }
            set { ItemsSource = value; }
        }
    }
}
