namespace Galrivan.RWCybleTool.Desktop.View.ConnectViews
{
    using Galrivan.RWCybleTool.Desktop.ViewModel.Connect;
    using System;
    using System.Windows.Controls;

    public partial class MethodView : UserControl
    {
        public MethodView()
        {
            this.InitializeComponent();
        }

        private void ComboBoxDropDownOpened(object sender, EventArgs e)
        {
            // DataContext can be null or another type before binding. The port rescan is then
            // skipped.
            var model = this.DataContext as ConnectDataContext;

            if (model == null)
            {
                return;
            }

            // Whenever a combo box is opened, there will be time during closure to scan for the respective ports, to achieve the same, need to set combobox source again,
            // so that all port lists are updated,using same source
            model.Method.SetComPorts();
        }
    }
}
