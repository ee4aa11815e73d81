/*
 * Presents a set of alarm-reset options as check boxes inside a combo box, plus an All check box,
 * and converts the checked set to and from a numeric bit mask held as a string. Check clicks and
 * the All box push the mask to the bound parameter through UpdateTry. Parameter notifications come
 * back through ParameterChanged into the Value setter, which rebuilds the checks with SetAlarms.
 * While the list is closed, a summary string item sits at index 0 of the combo; it is removed when
 * the list opens and recreated when it closes. The isChanging flag blocks re-entry while Value is
 * being applied.
 */
namespace Galrivan.RWCybleTool.DataParameterControls.Controls
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    using Mcn.Utils;

    using Galrivan.RWCybleTool.Utils;
    using Galrivan.RWCybleTool.Utils.Parameters;
    using Galrivan.RWCybleTool.Utils.Resources;

    public class AlarmsResetBox : ParamComboBase
    {
        /// <summary>
        /// Sentinel sent for the All choice; the Value setter turns it into an empty mask instead
        /// of parsing it.
        /// </summary>
        public const string ALL_KEY = "all";
        /// <summary>
        /// An entry with exactly this label gets a collapsed, zero-height check box. It still takes
        /// a bit position in the mask, but GetAlarms never sets that bit.
        /// </summary>
        public const string UNUSED = "Unused";
        /// <summary>
        /// Labels in mask order; each label's position decides its bit (see GetAlarms).
        /// </summary>
        protected readonly string[] listResets;
        protected internal readonly CheckBox allBox = new CheckBox();
        /// <summary>
        /// One check box per entry of listResets, in the same order; this order is what ties a box
        /// to its bit.
        /// </summary>
        private readonly List<CheckBox> listChecks = new List<CheckBox>();
        private bool inputChanged;
        private bool isChanging;

        public AlarmsResetBox(string[] list, bool dlg) 
            : base(dlg)
        {
            listResets = list;
            combo.Foreground = (SolidColorBrush)FindResource("MainForeground");
            Children.Clear();
            var style = allBox.DefaultStyle();
            if (style != null)
            {
                allBox.Style = style;
            }

            allBox.Content = ResxStrings.All;
            allBox.Margin = new Thickness(0, 0, 15, 0);
            // One handler serves both transitions and reads IsChecked to tell them apart.
            allBox.Checked += AllBoxOnChecked;
            allBox.Unchecked += AllBoxOnChecked;

            var grid = new Grid { HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Center };
            // The star column takes the remaining width, so the All box in the Auto column sits at
            // the right edge.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(100, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0, GridUnitType.Auto) });

            grid.Children.Add(allBox);
            Grid.SetColumn(allBox, 1);
            Children.Add(grid);

            // InitList reads combo.Foreground, set above, for the visible check boxes.
            InitList();

            var comboStyle = FindResource(typeof(ComboBox)) as Style;
            if (comboStyle != null)
            {
                combo.Style = comboStyle;
            }
        }

        /// <summary>
        /// Handles the All box in both directions after Reset has cleared every individual check.
        /// When checked, it sends ALL_KEY, then stores in param.Update the mask of every visible
        /// entry; three visible entries give 1|4|8 = 13. When unchecked, it sends the now empty
        /// mask and clears param.ToUpdate. It is ignored when there is no parameter or an internal
        /// update is running.
        /// </summary>
        private void AllBoxOnChecked(object sender, RoutedEventArgs routedEventArgs)
        {
            if (param == null || internalUpdate)
            {
                return;
            }

            Reset();
            UpdateTry(InputChangedCmd, allBox.IsChecked.GetValueOrDefault() ? ALL_KEY : Value, "AllBoxOnChecked");
            if (!allBox.IsChecked.GetValueOrDefault())
            {
                param.ToUpdate = false;
                return;
            }

            param.Update = GetAlarms();
        }

        /// <summary>
        /// Builds one check box per label, hooks each Click to InputChanged and adds it as a combo
        /// item. It then swaps the base selection handling for the drop-down open/close summary
        /// logic.
        /// </summary>
        protected void InitList()
        {
            combo.HorizontalContentAlignment = HorizontalAlignment.Stretch;
            combo.VerticalContentAlignment = VerticalAlignment.Center;

            foreach (string resets in listResets)
            {
                listChecks.Add(
                    resets == UNUSED
                        ? new CheckBox
                            {
                                Content = resets,
                                Visibility = Visibility.Collapsed,
                                Height = 0
                            }
                        : new CheckBox
                            {
                                Content = resets,
                                Height = 25,
                                Foreground = combo.Foreground,
                                HorizontalAlignment = HorizontalAlignment.Stretch
                            });
            }

            foreach (CheckBox check in listChecks)
            {
                check.Click += InputChanged;
                combo.Items.Add(check);
            }

            // Detaches the base selection handler, so picking an item does not set the value; the
            // value comes only from check box clicks.
            combo.SelectionChanged -= OnSelectionChanged;
            combo.DropDownClosed += ResetDropDownClosed;
            combo.DropDownOpened += ResetDropDownOpened;
        }      

        /// <summary>
        /// Encodes the checked visible boxes as a bit mask, or all visible boxes when All is
        /// checked. The first box uses value 1, then the key jumps to 4, so value 2 is never used;
        /// later boxes take 8, 16 and so on. Example: labels A, B, C with A and C checked give 1 |
        /// 8 = 9. An empty mask returns an empty string, not "0".
        /// </summary>
        private string GetAlarms()
        {
            uint alarmValue = 0;
            uint key = 1;

            foreach (CheckBox check in listChecks)
            {
                if (check.Visibility == Visibility.Visible && (check.IsChecked == true || allBox.IsChecked.GetValueOrDefault()))
                {
                    alarmValue |= key;
                }

                // Skips value 2 after the first box; SetAlarms repeats this step, so both
                // directions use the same bits.
                if (key == 1)
                {
                    key <<= 1;
                }

                key <<= 1;
            }

            return alarmValue == 0 ? string.Empty : alarmValue.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Clears all checks and the summary, then checks each box whose bit is set in the parsed
        /// mask, using the same key sequence as GetAlarms, and rebuilds the summary. Text that does
        /// not parse as an int, an empty string included, is logged and leaves every box unchecked
        /// with no summary. Always returns true.
        /// </summary>
        private bool SetAlarms(string alarms)
        {
            InitAlarms();
            int alarmValue;
            if (!int.TryParse(alarms, out alarmValue))
            {
                Log(Logger.Level.Error, string.Format("SetAlarms error [{0}]", alarms));
                return true;
            }

            uint key = 1;

            foreach (CheckBox check in listChecks)
            {
                // Bits beyond the last box are ignored. A hidden Unused box is checked too if its
                // bit is set.
                if ((alarmValue & key) != 0)
                {
                    check.IsChecked = true;
                }

                if (key == 1)
                {
                    key <<= 1;
                }

                key <<= 1;
            }

            InputReset();
            ResetComboUpdate();
            return true;
        }

        private void InitAlarms()
        {
            foreach (CheckBox check in listChecks)
            {
                check.IsChecked = false;
            }

            ResetComboRemoveMessage();
        }

        /// <summary>
        /// Dependency-property wrapper for the mask. Reading it first writes the current GetAlarms
        /// result into AlarmsProperty, so the value returned reflects the boxes, not the last value
        /// bound in.
        /// </summary>
        public string Alarms
        {
            get
            {
                return AlarmsGetter();
            }
            set
            {
                AlarmsSetter(value);
            }
        }

        private string AlarmsGetter()
        {
            Alarms = GetAlarms();
            return (string)GetValue(AlarmsProperty);
        }

        private void AlarmsSetter(string value)
        {
            SetValue(AlarmsProperty, value);
        }

        /// <summary>
        /// A value set from a binding or style reaches SetAlarms through OnAlarmsChanged, except
        /// during an internal update.
        /// </summary>
        public static readonly DependencyProperty AlarmsProperty =
            DependencyProperty.Register(
                "Alarms", typeof(string),
                typeof(AlarmsResetBox),
                new UIPropertyMetadata(null, OnAlarmsChanged));

        private static void OnAlarmsChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var one = o as AlarmsResetBox;
            if (one != null)
            {
                one.OnAlarmsChanged((string)e.NewValue);
            }
        }

        private void OnAlarmsChanged(string value)
        {
            if (!internalUpdate)
            {
                SetAlarms(value);
            }
        }

        /// <summary>
        /// Inserts a summary string at index 0 and selects it, so the closed combo shows the
        /// selection. For one checked box that is its label; for three it is "3" followed by the
        /// ResxStrings.Resets text. With nothing checked, no item is inserted and the selection
        /// stays cleared. It does not remove an earlier summary, so ResetComboRemoveMessage must
        /// run first, as InitAlarms and the drop-down opening do.
        /// </summary>
        private void ResetComboUpdate()
        {
            string text = string.Empty;
            combo.SelectedIndex = -1;
            var checked_ = listChecks.Where(arg => arg.IsChecked.HasValue && arg.IsChecked.Value).ToList(); 
            int count = checked_.Count();
            if (count == 1)
            {
                text = checked_.ElementAt(0).Content as string;
            }

            if (count > 1)
            {
                text = string.Format("{0} {1}", count, ResxStrings.Resets);
            }

            if (string.IsNullOrEmpty(text))
            {
                return;
            }

            combo.Items.Insert(0, text);
            combo.SelectedIndex = 0;
        }

        /// <summary>
        /// Check box items are not strings, so only an item inserted by ResetComboUpdate is removed
        /// here.
        /// </summary>
        private void ResetComboRemoveMessage()
        {
            if (combo.Items.Count > 0 && combo.Items[0] is string)
            {
                combo.Items.RemoveAt(0);
            }

            combo.SelectedItem = null;
        }

        private void ResetDropDownClosed(object sender, EventArgs e)
        {
            // The list may already have reopened; the summary must then stay out of it.
            if (combo.IsDropDownOpen)
            {
                return;
            }

            ResetComboUpdate();
        }

        private void ResetDropDownOpened(object sender, EventArgs e)
        {
            ResetComboRemoveMessage();
        }

        private bool IsInputChanged
        {
            get { return inputChanged; }
        }

        /// <summary>
        /// Click handler of every entry. It sends the current mask unless there is no parameter, an
        /// internal update is running, or Value is being applied.
        /// </summary>
        private void InputChanged(object sender, EventArgs e)
        {
            if (param == null || internalUpdate || isChanging)
            {
                return;
            }

            UpdateTry(InputChangedCmd, Value, "InputChanged");
        }

        private void InputReset()
        {
            inputChanged = false;
        }

        protected override string ClassName()
        {
            return "AlarmsResetBox";
        }

        /// <summary>
        /// Drops notifications raised while Value is being applied. An IsEnabled change only
        /// mirrors enablement; any other change runs ParameterChangedTry through UpdateInternalTry.
        /// </summary>
        protected override void ParameterChanged(string property)
        {
            if (isChanging)
            {
                return;
            }

            if (string.CompareOrdinal(NameOf<ViewDataParameter>.Property(model => model.IsEnabled), property) == 0)
            {
                IsEnabled = param.IsEnabled;

                return;
            }

            UpdateInternalTry(ParameterChangedTry, property, "ParameterChanged");
        }

        /// <summary>
        /// Copies the parameter into the boxes. In dialog view this happens on any property.
        /// Otherwise, when the update flag is set, only Update changes are shown: param.Update if
        /// ToUpdate is set, else empty. When the flag is not set, only Value changes are handled,
        /// and they clear the boxes. Afterwards the All box is aligned with param.ToUpdate; if that
        /// turns it on, param.Update receives the all-entries mask.
        /// </summary>
        protected void ParameterChangedTry(string property)
        {
            if (dlgView)
            {
                Value = param.ToUpdate ? param.Update : string.Empty;
            }
            else
            {
                if (update)
                {
                    if (string.CompareOrdinal(NameOf<ViewDataParameter>.Property(model => model.Update), property) == 0)
                    {
                        Value = param.ToUpdate ? param.Update : string.Empty;
                    }
                }
                else
                {
                    if (string.CompareOrdinal(NameOf<ViewDataParameter>.Property(model => model.Value), property) == 0)
                    {
                        Value = string.Empty;
                    }
                }
            }

            if (allBox.IsChecked.GetValueOrDefault() != param.ToUpdate)
            {
                allBox.IsChecked = param.ToUpdate;
                if (param.ToUpdate)
                {
                    param.Update = GetAlarms();
                }
            }
        }

        /// <summary>
        /// Aligns the All box with ToUpdate before the base conversion runs.
        /// </summary>
        protected override string ParamToValue()
        {
            if (allBox.IsChecked.GetValueOrDefault() != param.ToUpdate)
            {
                allBox.IsChecked = param.ToUpdate;
            }

            return base.ParamToValue();
        }

        /// <summary>
        /// Applies the text to the boxes first, then pushes it to the parameter through
        /// UpdateParam.
        /// </summary>
        protected virtual void InputChangedCmd(string txt)
        {
            Value = txt;
            UpdateParam();
        }

        /// <summary>
        /// Clears every check through the Value setter and ends any internal-update state.
        /// </summary>
        public override void Reset()
        {
            Value = string.Empty;
            internalUpdate = false;
        }

        public override string Value
        {
            get
            {
                return GetAlarms();
            }

            set
            {
                // Re-entry guard: a nested set from handlers fired while a value is being applied
                // is dropped.
                if (isChanging)
                {
                    return;
                }

                isChanging = true;
                // ALL_KEY clears the individual checks; with All checked, GetAlarms still reports
                // every visible entry.
                SetAlarms(ALL_KEY == value ? string.Empty : value);
                // Individual choices are locked while All is checked.
                combo.IsEnabled = ! allBox.IsChecked.Value;
                isChanging = false;
            }
        }
    }
}
