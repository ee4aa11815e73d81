/*
 * Binds a single check box to a boolean parameter stored as text through BoolToString, and holds
 * shared style and logging helpers for the controls. A click runs InputChangedCmd, which updates
 * the parameter, while ParameterChanged copies the parameter back into the box. UpdateChecked
 * keeps the check state and the optional caption in step. The Controls class picks a named or
 * implicit style for each element type and logs lookup failures instead of throwing.
 */
namespace Galrivan.RWCybleTool.DataParameterControls.Controls
{
    using System;
    using System.Windows;
    using System.Windows.Controls;

    using Mcn.Utils;

    using Galrivan.RWCybleTool.Utils;

    using Utils.Converters;
    using Utils.Parameters;

    public class CheckControl : ParamControlBase
    {
        protected override string ClassName()
        {
            return "CheckControl";
        }

        protected CheckBox check = new CheckBox();
        /// <summary>
        /// When false, the caption is always empty; otherwise it shows the text form of the check
        /// state.
        /// </summary>
        private readonly bool withText;

        public CheckControl(bool dlgView = false, bool showText = true) 
            : base(dlgView, true) 
        {
            withText = showText;

            var style = check.DefaultStyle();
            if (style != null)
            {
                check.Style = style;
            }

            Children.Add(check);
            check.Click += CheckOnClick;
        }

        /// <summary>
        /// Sends the clicked state through InputChangedCmd inside UpdateInternalTry; ignored while
        /// no parameter is attached.
        /// </summary>
        protected internal void CheckOnClick(object sender, RoutedEventArgs routedEventArgs)
        {
            if (param == null)
            {
                return;
            }

            UpdateInternalTry(InputChangedCmd, check.IsChecked, "InputChanged");
        }

        /// <summary>
        /// In dialog view the box follows the parameter's Current value on every notification;
        /// otherwise only Update changes are shown. ReadOnly changes toggle the box's enablement in
        /// both modes.
        /// </summary>
        protected override void ParameterChanged(string property)
        {
            if (dlgView)
            {
                UpdateChecked(BoolToString.Convert(((DataParameter)param).Current));
            }
            else
            {
                if (string.CompareOrdinal(NameOf<ViewDataParameter>.Property(model => model.Update), property) == 0)
                {
                    UpdateChecked(BoolToString.Convert(param.Update));
                }
            }

            if (string.CompareOrdinal(NameOf<ViewDataParameter>.Property(model => model.ReadOnly), property) == 0)
            {
                check.IsEnabled = !param.ReadOnly;
            }
        }

        /// <summary>
        /// If the parameter has no value yet and the box ends up unchecked or indeterminate,
        /// InputChangedCmdInit resets the parameter instead of sending. Every other case sends the
        /// new value through UpdateParam.
        /// </summary>
        protected internal void InputChangedCmd(bool? isChecked)
        {
            Value = BoolToString.Convert(isChecked);
            if (string.IsNullOrEmpty(((DataParameter)param).Value))
            {
                if (!isChecked.HasValue || !isChecked.Value)
                {
                    InputChangedCmdInit();
                    return;
                }
            }

            UpdateParam();
        }

        /// <summary>
        /// Logs a warning and rethrows, so callers still see the failure.
        /// </summary>
        protected internal void InputChangedCmdInit()
        {
            try
            {
                InputChangedCmdInitTry();
            }
            catch (Exception e)
            {
                Log(Logger.Level.Warn, string.Format("InputChangedCmdInit Exception {0} ", e.Message));
                throw;
            }
        }

        /// <summary>
        /// Clears the pending-update flag and stores the text for false in Update.
        /// </summary>
        private void InputChangedCmdInitTry()
        {
            if (param.ToUpdate)
            {
                param.ToUpdate = false;
            }
            param.Update = BoolToString.Convert(false);
        }

        public override void Reset()
        {
            UpdateChecked(false);
        }

        /// <summary>
        /// Reading gives the text form of the box state; setting converts the text to a bool and
        /// refreshes the caption as well.
        /// </summary>
        public override string Value
        {
            get
            {
                return BoolToString.Convert(check.IsChecked);
            }

            set
            {
                UpdateChecked(BoolToString.Convert(value));
            }
        }

        /// <summary>
        /// Sets the state and the caption together, so the caption always matches the check.
        /// </summary>
        protected internal void UpdateChecked(bool value)
        {
            check.IsChecked = value;
            check.Content = withText ? BoolToString.Convert(value) : string.Empty;
        }

        /// <summary>
        /// An indeterminate (null) state reads as false.
        /// </summary>
        public bool IsChecked
        {
            get
            {
                if (check.IsChecked != null)
                {
                    return (bool)check.IsChecked;
                }

                return false;
            }
        }

        public string Text
        {
            get
            { 
                return BoolToString.Convert(check.IsChecked);
            }
        }
    }

    public static class Controls
    {
        /// <summary>
        /// Looks up the InputErrorStyle resource from the element; a failed lookup is logged and
        /// gives null.
        /// </summary>
        public static Style ErrorStyle(this FrameworkElement elem)
        {
            try
            {
                return elem.FindResource("InputErrorStyle") as Style;
            }
            catch (Exception e)
            {
                Log(Logger.Level.Error, "ErrorStyle exception " + e.Message);
            }

            return null;
        }

        /// <summary>
        /// Chooses a style by the element's type; the first match wins, in this order: exactly
        /// Border, ToggleCheckBox, CheckBox, TextBlock, ComboBox, and otherwise the implicit
        /// TextBox style. A match whose resource is not a Style falls through to the next test. Any
        /// exception from a lookup ends the search; it is logged and null is returned.
        /// </summary>
        public static Style DefaultStyle(this FrameworkElement elem)
        {
            try
            {
                Style style = typeof(Border) == elem.GetType() ? elem.FindResource("CybleDataStyle") as Style : null;
                if (style != null)
                {
                    return style;
                }

                // Comes ahead of the CheckBox test, so a ToggleCheckBox that is also a CheckBox
                // gets this style.
                style = elem is ToggleCheckBox ? elem.FindResource("ToggleCheckBoxStyle") as Style : null;
                if (style != null)
                {
                    return style;
                }

                style = elem is CheckBox ? elem.FindResource(typeof(CheckBox)) as Style : null;
                if (style != null)
                {
                    return style;
                }

                style = elem is TextBlock ? elem.FindResource("DetailTextBlockStyle") as Style : null;
                if (style != null)
                {
                    return style;
                }

                style = elem is ComboBox ? elem.FindResource(typeof(ComboBox)) as Style : null;
                if (style != null)
                {
                    return style;
                }

                return elem.FindResource(typeof(TextBox)) as Style;
            }
            catch (Exception e)
            {
                Log(Logger.Level.Error, "CurrentStyle exception " + e.Message);
            }

            return null;
        }

        /// <summary>
        /// The message is dropped when no logger instance exists.
        /// </summary>
        private static void Log(Logger.Level level, string msg)
        {
            if (Logger.Instance == null)
            {
                return;
            }

            Logger.Instance.Log(Logger.Module.DataParameterControls, level, "DataParameterControls.Controls - " + msg);
        }
    }
}
