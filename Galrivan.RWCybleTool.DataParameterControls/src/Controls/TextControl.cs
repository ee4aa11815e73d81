/*
 * Parameter-bound text box that signals validity by swapping between the default and the error
 * style and takes its length limit from the parameter. Its read-only state comes from its mode,
 * the parameter and a forced flag. In update mode, typed text is sent to the parameter on every
 * change. Parameter changes come back through ParameterChangedTry, which reacts to the property
 * that matters for the current mode. Incoming values longer than MaxLength are cut from the right
 * or, with trimLeft, from the left.
 */
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Galrivan.RWCybleTool.Utils.Parameters;
using Galrivan.RWCybleTool.Utils.Resources;

namespace Galrivan.RWCybleTool.DataParameterControls.Controls
{
	public class TextControl : ParamControlBase
	{
		protected internal readonly TextBox txtBox = new TextBox() {VerticalAlignment = VerticalAlignment.Center};
		private readonly Style currentStyle;
		private readonly Style errorStyle;
		private readonly bool trimLeft;
		private bool isReadOnlyForced;

		/// <summary>
		/// A control that is neither in dialog view nor in update mode starts read-only and stays
		/// so.
		/// </summary>
		public TextControl(bool dlgView = false, bool update = true, bool trimLeft = false) : base(dlgView, update)
		{
			this.trimLeft = trimLeft;
			currentStyle = Controls.DefaultStyle(txtBox);

			if (null != currentStyle)
			{
				txtBox.Style = currentStyle;
			}
			SetReadOnly(!dlgView && !update);

			errorStyle = Controls.ErrorStyle(this);

			Children.Add(txtBox);
			txtBox.TextInput += TxtBoxOnTextInput;
			txtBox.TextChanged += OnTextChanged;
			txtBox.KeyDown += OnTextKeyDown;
		}
		
		/// <summary>
		/// Runs after base initialisation, so param already holds the new parameter; a null Length
		/// leaves MaxLength unchanged.
		/// </summary>
		protected override void ParamDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			base.ParamDataContextChanged(sender, e);
			
			if (null != param && param.Length.HasValue)
			{
				MaxLength = (int) param.Length;
			}
		}

		private void TxtBoxOnTextInput(object sender, TextCompositionEventArgs textCompositionEventArgs)
		{

		}

		public double Width
		{
			get { return txtBox.Width; }
			set { txtBox.Width = value; }
		}

		protected override string ClassName()
		{
			return "TextControl";
		}

		public int MaxLength
		{
			get
			{
				return txtBox.MaxLength;
			}
			set
			{
				txtBox.MaxLength = value;
			}
		}

		/// <summary>
		/// Returns the opposite of error, so callers can pass it on as a validity result.
		/// </summary>
		protected bool Validate(bool error)
		{
			txtBox.Style = error ? errorStyle : currentStyle;
			IsInError = error;

			return !error;
		}

		protected virtual void OnTextKeyDown(object sender, KeyEventArgs e)
		{
			return;
		}

		/// <summary>
		/// The caret position is saved and put back so it stays where it was after the update
		/// writes the text.
		/// </summary>
		protected virtual void OnTextChanged(object sender, TextChangedEventArgs e)
		{
			var old = txtBox.CaretIndex;
			OnTextChanged();
			txtBox.CaretIndex = old;
		}

		/// <summary>
		/// With no parameter, or during the control's own writes, the text is only marked valid and
		/// nothing is sent.
		/// </summary>
		protected virtual void OnTextChanged()
		{
			if (null == param || internalUpdate)
			{
				Validate(false);
				return;
			}
			
			UpdateTry(InputChangedCmd, Value, "OnTextChanged");
		}

		protected override void ParameterChanged(string property)
		{
			UpdateInternalTry(ParameterChangedTry, property, "ParameterChanged");
		}

		/// <summary>
		/// Checks run in order and the first match wins. In dialog view, any value property shows
		/// Current. In update mode a change of Update is shown, otherwise a change of Value. After
		/// that come Length, ReadOnly and, in dialog view only, UpdateOnly.
		/// </summary>
		protected void ParameterChangedTry(string property)
		{
			if (dlgView && ViewDataParameter.IsValueProperty(property))
			{
				SetValue(param.Current);
				return;
			}

			if (update)
			{
				if (string.CompareOrdinal(property, Galrivan.Mcn.Utils.NameOf<ViewDataParameter>.Property(model => model.Update)) == 0)
				{
					Value = param.Update;
					return;
				}
			}

			if (!update)
			{
				if (string.CompareOrdinal(property, Galrivan.Mcn.Utils.NameOf<ViewDataParameter>.Property(model => model.Value)) == 0)
				{
					SetValue(param.Value);
					return;
				}
			}

			if (string.CompareOrdinal(property, Galrivan.Mcn.Utils.NameOf<ViewDataParameter>.Property(model => model.Length)) == 0)
			{
				if (param.Length.HasValue)
				{
					MaxLength = (int) param.Length;
					return;
				}
			}

			if (string.CompareOrdinal(property, Galrivan.Mcn.Utils.NameOf<ViewDataParameter>.Property(model => model.ReadOnly)) == 0)
			{
				SetReadOnly(param.ReadOnly);
				return;
			}

			if (dlgView)
			{
				if (string.CompareOrdinal(property, Galrivan.Mcn.Utils.NameOf<ViewDataParameter>.Property(model => model.UpdateOnly)) == 0)
				{
					SetReadOnly(param.UpdateOnly);
				}
			}
		}

		/// <summary>
		/// The mode rule and the forced flag override the requested state, and they can only make
		/// the box read-only.
		/// </summary>
		private void SetReadOnly(bool readOnly)
		{
			if (!update && !dlgView)
			{
				readOnly = true;
			}

			if (isReadOnlyForced)
			{
				readOnly = true;
			}

			txtBox.IsReadOnly = readOnly;
		}

		public void ForceReadOnly(bool readOnly)
		{
			isReadOnlyForced = readOnly;

			// Releasing the force falls back to the parameter's own read-only setting.
			SetReadOnly(readOnly || (null != param && param.ReadOnly));
		}

		/// <summary>
		/// Empty values clear the box and its error, and read-only display mode shows values whole.
		/// Otherwise, when the parameter has a Length, a longer value is cut: '123456' with
		/// MaxLength 4 becomes '1234', or '3456' with trimLeft.
		/// </summary>
		private void SetValue(string value)
		{
			if (string.IsNullOrEmpty(value))
			{
				Value = string.Empty;
				Validate(false);

				return;
			}

			if (!update && !dlgView)
			{
				Value = value;
				Validate(false);

				return;
			}

			if (value.Length <= MaxLength || !param.Length.HasValue)
			{
				Value = value;
				return;
			}

			if (!trimLeft)
			{
				Value = value.Substring(0, MaxLength);
				return;
			}

			Value = value.Substring(value.Length - MaxLength, MaxLength);
		}

		public override void Reset()
		{
			internalUpdate = true;
			Value = string.Empty;
			internalUpdate = false;
		}

		/// <summary>
		/// Writes the text back as Value, then pushes it to the parameter through UpdateParam,
		/// which subclasses may override.
		/// </summary>
		protected virtual void InputChangedCmd(string txt)
		{
			Value = txt;

			UpdateParam();
		}

		public override string Value
		{
			get
			{
				return txtBox.Text;
			}
			set
			{
				txtBox.Text = value;
			}
		}
	}
}
