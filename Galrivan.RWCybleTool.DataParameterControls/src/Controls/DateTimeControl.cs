/*
 * Edits a date-time parameter with a Telerik RadDateTimePicker placed next to a "now" check box;
 * checking the box makes the value the literal key "now". Unlike the text-box variant, it neither
 * parses nor shows errors: Validate only negates its argument. Each selection change in the picker
 * is sent at once through UpdateTry and InputChangedCmd, and parameter changes come back through
 * ParameterChanged. All of these routes end by setting Value. The changing flag is set while Value
 * puts the current time into the picker, and the selection handler returns at once while it is
 * set.
 */
namespace Galrivan.RWCybleTool.DataParameterControls.Controls
{
    using System.Collections.Generic;
    using System.Linq.Expressions;
    using System.Windows;
    using System.Windows.Controls;
    using ClientControl;
    using Galrivan.Mcn.Utils;
    using Utils.Parameters;
    using Telerik.Windows.Controls;
    using Utils;
    using Utils.Resources;

    /// <summary>
    ///     DateTimeControl Control
    /// </summary>
    /// <seealso cref="DataParameterControls.Controls.ParamControlBase" />
    public class DateTimeControl : ParamControlBase
    {
        /// <summary>
        /// The getter returns it when the box is checked; the setter compares it ordinally, so only
        /// exact lowercase "now" checks the box.
        /// </summary>
        private const string NOW_KEY = "now";
        /// <summary>
        /// True only while the "now" branch of Value sets SelectedValue;
        /// DateTimePickerOnSelectionChanged returns at once while it is set.
        /// </summary>
        private bool changing;

        /// <summary>
        ///     Defines the dateTimePicker
        /// </summary>
        protected internal readonly RadDateTimePicker dateTimePicker;

        /// <summary>
        ///     Defines the nowBox
        /// </summary>
        protected internal readonly CheckBox nowBox;

        /// <summary>
        ///     Initializes a new instance of the <see cref="DateTimeControl" /> class.
        /// </summary>
        /// <param name="dlgView">The dlgView<see cref="bool" />.</param>
        /// <param name="update">The update<see cref="bool" />.</param>
        public DateTimeControl(bool dlgView = false, bool update = true) : base(dlgView, update)
        {
            // Culture comes from Configuration.Language and the short display format is used;
            // MinWidth is 150 with no maximum.
            dateTimePicker = new RadDateTimePicker
            {
                Culture = Configuration.Language,
                DisplayFormat = DateTimePickerFormat.Short,
                MinWidth = 150
            };
            nowBox = new CheckBox();
            var nowcStyle = nowBox.DefaultStyle();
            if (nowcStyle != null)
            {
                nowBox.Style = nowcStyle;
            }

            nowBox.Content = ResxStrings.Now;
            nowBox.Margin = new Thickness(15, 0, 5, 0);
            // Outside update mode the picker can be read but not edited.
            dateTimePicker.IsReadOnly = !update;
            dateTimePicker.IsEnabled = !nowBox.IsChecked.GetValueOrDefault();

            var stackPanel = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Stretch };
            stackPanel.Children.Add(dateTimePicker);
            stackPanel.Children.Add(nowBox);
            Children.Add(stackPanel);

            // Each selection change is pushed immediately, rather than on focus loss.
            dateTimePicker.SelectionChanged += DateTimePickerOnSelectionChanged;
            nowBox.Checked += NowBoxOnChecked;
            nowBox.Unchecked += NowBoxOnChecked;
        }

        /// <summary>
        /// Skips work when there is no parameter or internalUpdate is set; checking sends "now",
        /// and unchecking sends the picker's current DateTimeText.
        /// </summary>
        private void NowBoxOnChecked(object sender, RoutedEventArgs routedEventArgs)
        {
            if (param == null || internalUpdate)
            {
                return;
            }

            UpdateTry(InputChangedCmd, nowBox.IsChecked.GetValueOrDefault() ? NOW_KEY : Value);
            dateTimePicker.IsEnabled = !nowBox.IsChecked.GetValueOrDefault();
        }

        /// <summary>
        ///     The ClassName.
        /// </summary>
        /// <returns>The <see cref="string" />.</returns>
        protected override string ClassName() => nameof(DateTimeControl);

        /// <summary>
        ///     The Validate.
        /// </summary>
        /// <param name="error">The error<see cref="bool" />.</param>
        /// <returns>The <see cref="bool" />.</returns>
        protected bool Validate(bool error)
        {
            // Does no checking and keeps no error state; it only returns the inverse of its
            // argument.
            return !error;
        }

        private void DateTimePickerOnSelectionChanged(object sender, SelectionChangedEventArgs selectionChangedEventArgs)
        {
            if (changing)
            {
                return;
            }

            // Reached only for selection changes made outside the "now" branch of the Value
            // setter.
            OnDateTimeChanged();
        }

        /// <summary>
        ///     The OnDateTimeChanged.
        /// </summary>
        protected virtual void OnDateTimeChanged()
        {
            if (param == null || internalUpdate)
            {
                return;
            }

            // Sends either "now" or the picker's DateTimeText, depending on the check box.
            UpdateTry(InputChangedCmd, Value);
        }

        /// <summary>
        ///     The ParameterChanged.
        /// </summary>
        /// <param name="property">The property<see cref="string" />.</param>
        protected override void ParameterChanged(string property)
        {
            // Runs ParameterChangedTry inside the base's UpdateInternalTry wrapper.
            UpdateInternalTry(ParameterChangedTry, property, nameof(ParameterChanged));
        }

        /// <summary>
        ///     The ParameterChangedTry.
        /// </summary>
        /// <param name="property">The property<see cref="string" />.</param>
        protected void ParameterChangedTry(string property)
        {
            // The dialog view always takes Current; update mode takes Update only when that
            // property changed; read mode takes Value only when that property changed. Both casts
            // need param to be a DataParameter.
            if (dlgView)
            {
                Value = ((DataParameter)param).Current;
                return;
            }

            if (update)
            {
                if (string.CompareOrdinal(NameOf<ViewDataParameter>.Property(model => model.Update), property) == 0)
                {
                    Value = param.Update;
                    return;
                }
            }

            if (!update)
            {
                if (string.CompareOrdinal(NameOf<ViewDataParameter>.Property(model => model.Value), property) == 0)
                {
                    Value = ((DataParameter)param).Value;
                }
            }
        }

        /// <summary>
        ///     The Reset.
        /// </summary>
        public override void Reset()
        {
            // The guard stops the Unchecked event raised inside Value from sending anything to the
            // parameter.
            internalUpdate = true;
            Value = string.Empty;
            internalUpdate = false;
        }

        /// <summary>
        ///     The InputChangedCmd.
        /// </summary>
        /// <param name="txt">The txt<see cref="string" />.</param>
        protected virtual void InputChangedCmd(string txt)
        {
            // Sets Value before calling UpdateParam, so the picker and check box show the new
            // value first.
            Value = txt;
            UpdateParam();
        }

        /// <summary>
        ///     The Value.
        /// </summary>
        public override string Value
        {
            // The picker's own text for the selected date, unless the check box is on.
            get { return nowBox.IsChecked.GetValueOrDefault() ? NOW_KEY : dateTimePicker.DateTimeText; }
            set
            {
                if (string.CompareOrdinal(NOW_KEY, value) == 0)
                {
                    changing = true;
                    // Set while changing is true, so the SelectionChanged it raises is not sent as
                    // a user edit.
                    dateTimePicker.SelectedValue = Utils.Now();
                    dateTimePicker.IsEnabled = false;
                    nowBox.IsChecked = true;
                    changing = false;
                }
                else
                {
                    // The text is handed to the picker as is, and any parsing is left to the
                    // picker.
                    dateTimePicker.DateTimeText = value;
                    dateTimePicker.IsEnabled = true;
                    nowBox.IsChecked = false;
                }
            }
        }
    }
}
