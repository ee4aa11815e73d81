/*
 * Base for parameter controls shown as a combo box, whose value is the selected index as a decimal
 * string. A user's selection is sent to the bound parameter under the internal-update guard. If
 * sending fails, the previously selected item is put back before the exception goes on. Parameter
 * changes move the selection to the value the view mode picks and also carry the parameter's
 * IsEnabled over to the control.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Galrivan.RWCybleTool.Utils;
using Galrivan.RWCybleTool.Utils.Parameters;

namespace Galrivan.RWCybleTool.DataParameterControls.Controls
{
	public abstract class ParamComboBase : ParamControlBase
	{
		private readonly Style currentStyle;

		protected internal readonly ComboBox combo = new ComboBox() {VerticalAlignment = VerticalAlignment.Center};

		public ItemCollection Items
		{
			get { return combo.Items; }
		}

		public Brush Foreground {
			get { return combo.Foreground; }
			set { combo.Foreground = value; }
		}

		public double Width
		{
			get { return combo.Width; }
			set { combo.Width = value; }
		}

		/// <summary>
		/// Reading gives '-1' when nothing is selected, while writing an empty string clears the
		/// selection.
		/// </summary>
		public override string Value
		{
			get
			{
				return combo.SelectedIndex.ToString(CultureInfo.CurrentCulture);
			}
			set
			{
				combo.SelectedIndex = string.IsNullOrEmpty(value) ? -1 : Utils.Utils.IntConverter(value);
			}
		}

		protected ParamComboBase(bool dlgView) : base(dlgView)
		{
			currentStyle = Controls.DefaultStyle(combo);

            if (null != currentStyle)
            {
                combo.Style = currentStyle;
            }

            Children.Add(combo);
			combo.SelectionChanged += OnSelectionChanged;
		}

		/// <summary>
		/// Selection changes caused by the control's own writes are ignored, so they are not sent
		/// back to the parameter.
		/// </summary>
		protected void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
            if(internalUpdate)
            {
                return;
            }

            Value = combo.SelectedIndex < 0 ? string.Empty : combo.SelectedIndex.ToString(CultureInfo.CurrentCulture);
            
            try
            {
                UpdateInternalTry(UpdateParam, "OnSelectionChanged");
            }
            catch (System.Exception)
            {
                // Restores the first item this selection removed, then lets the exception
                // continue.
                combo.SelectedItem = e.RemovedItems[0];
                throw;
            }
        }

        /// <summary>
        /// Clearing under the guard keeps the resulting SelectionChanged from sending an update.
        /// </summary>
        public override void Reset()
        {
            internalUpdate = true;
            Value = string.Empty;
            internalUpdate = false;
        }

        protected override void ParameterChanged(string property)
        {
            UpdateInternalTry(ParameterChangedTry, property, "ParameterChanged");
        }

        private void ParameterChangedTry(string property)
        {
            if (string.CompareOrdinal(property, Galrivan.Mcn.Utils.NameOf<ViewDataParameter>.Property(model => model.IsEnabled)) == 0)
            {
                IsEnabled = param.IsEnabled;
            }

            // The selection always follows the parameter as the view shows it, whatever property changed.
            Value = ParamToValue();
        }
    }
}
