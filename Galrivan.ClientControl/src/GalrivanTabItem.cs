/*
 * A WPF tab item whose header text can be renamed in place and whose close button starts a removal
 * that listeners can cancel. A left-button double-click on the header text turns on edit mode, and
 * a short timer then moves focus into the header TextBox. Escape restores the previous text, while
 * Return or losing focus just leaves edit mode. An uncancelled close runs a brief shrink animation
 * on the header grid and, once it completes, raises a bubbling removed event. OnApplyTemplate must
 * run before edit mode is used, because the setter and the timer rely on the template parts it
 * finds.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Galrivan.ClientControl.EventArgs;
using System.Windows.Threading;

namespace Galrivan.ClientControl
{
    [TemplatePart(Name = "PART_TabHeader", Type = typeof(TextBox))]
    [TemplatePart(Name = "ButtonTabItem", Type = typeof(Grid))]
    public class GalrivanTabItem : TabItem
    {
        static GalrivanTabItem()
        {
            // Points the default style lookup at this type, so the theme must provide a style
            // keyed by GalrivanTabItem.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(GalrivanTabItem), new FrameworkPropertyMetadata(typeof(GalrivanTabItem)));

        }

        #region member & delegate

        /// <summary>
        /// Registered without metadata, so the value defaults to false.
        /// </summary>
        private static readonly DependencyProperty IsInEditModeProperty = DependencyProperty.Register("IsInEditMode", typeof(bool), typeof(GalrivanTabItem));

        private TextBox textBox;
        private Grid ButtonTabItem;
        private ContentControl contentControlTextBlock;
        /// <summary>
        /// Header text saved on the last IsInEditMode assignment: Escape puts it back, and an
        /// emptied header falls back to it.
        /// </summary>
        private string oldText;
        private DispatcherTimer timer;

        #endregion

        #region input properties

        public bool IsInEditMode
        {
            get { return (bool)GetValue(IsInEditModeProperty); }
            // Every assignment, true or false, first replaces an empty header with oldText and
            // then saves the current text as the new fallback. For example, entering edit mode on
            // "Tab1" saves "Tab1"; if the user clears the box and presses Return, the header
            // becomes "Tab1" again.
            set
            {
                if (string.IsNullOrEmpty(textBox.Text))
                {
                    textBox.Text = oldText;
                }

                oldText = textBox.Text;
                SetValue(IsInEditModeProperty, value);
            }
        }

        #endregion

        #region Template override

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            Button helper = GetTemplateChild("PART_Close") as Button;
            if (helper != null)
            {
                helper.Click += new RoutedEventHandler(closeButton_Click);
            }

            textBox = Template.FindName("PART_TabHeader", this) as TextBox;
            ButtonTabItem = Template.FindName("ButtonTabItem", this) as Grid;
            contentControlTextBlock = Template.FindName("PART_TextBlock", this) as ContentControl;

            if (textBox != null)
            {
                // The 1 ms timer pushes focusing to a later dispatcher pass instead of focusing
                // inside SetEditMode itself.
                timer = new DispatcherTimer();
                timer.Tick += TimerTick;
                timer.Interval = TimeSpan.FromMilliseconds(1);

                textBox.LostFocus += TextBoxLostFocus;
                textBox.KeyDown += TextBoxKeyDown;
                // This line is reached only when PART_TabHeader was found, so such a template must
                // also provide PART_TextBlock.
                contentControlTextBlock.MouseDoubleClick += EditableTabHeaderControlMouseDoubleClick;
            }
        }

        public void SetEditMode(bool value)
        {
            IsInEditMode = value;
            timer.Start();
        }
        void TimerTick(object sender, System.EventArgs e)
        {
            // Stopping the timer first makes focusing run once for each SetEditMode call.
            timer.Stop();
            MoveTextBoxInFocus();
        }
        private delegate void FocusTextBox();

        /// <summary>
        /// Off the UI thread, the method queues itself again at Render priority on the TextBox's
        /// dispatcher. On the UI thread, it moves the caret to the start and focuses the box, but
        /// only when the text is not empty.
        /// </summary>
        private void MoveTextBoxInFocus()
        {
            if (textBox.CheckAccess())
            {
                if (!string.IsNullOrEmpty(textBox.Text))
                {
                    textBox.CaretIndex = 0;
                    textBox.Focus();
                }
            }
            else
            {
                textBox.Dispatcher.BeginInvoke(DispatcherPriority.Render, new FocusTextBox(MoveTextBoxInFocus));
            }
        }
        private void TextBoxKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                // The saved text is put back before edit mode is left, so the setter then saves
                // the restored text again as the fallback.
                textBox.Text = oldText;
                IsInEditMode = false;
            }
            else if (e.Key == Key.Return)
            {
                IsInEditMode = false;
            }
        }

        private void TextBoxLostFocus(object sender, RoutedEventArgs e)
        {
            // Losing focus keeps the typed text, the same as pressing Return.
            IsInEditMode = false;
        }

        private void EditableTabHeaderControlMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                SetEditMode(true);
            }
        }
        #endregion

        #region Events
        public static readonly RoutedEvent RemovingItem = EventManager.RegisterRoutedEvent(
            "OnRemovingItem", RoutingStrategy.Bubble, typeof(EventArgs.RoutedEventHandlerCancelable), typeof(GalrivanTabItem));

        public event EventArgs.RoutedEventHandlerCancelable RemovingItemEvent
        {
            add { AddHandler(RemovingItem, value); }
            remove { RemoveHandler(RemovingItem, value); }
        }

        public static readonly RoutedEvent RemovedItem = EventManager.RegisterRoutedEvent(
            "OnRemovedItem", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(GalrivanTabItem));

        public event RoutedEventHandler RemovedItemEvent
        {
            add { AddHandler(RemovedItem, value); }
            remove { RemoveHandler(RemovedItem, value); }
        }

        private void closeButton_Click(object sender, RoutedEventArgs e)
        {
            EventArgs.RoutedEventArgsCancelable removingEventArgs = new EventArgs.RoutedEventArgsCancelable(RemovingItem, this);
            this.RaiseEvent(removingEventArgs);
            // A handler of the removing event can set Cancel to keep the tab, and then neither the
            // animation nor the removed event happens.
            if (!removingEventArgs.Cancel)
            {
                animation();
            }
        }

        private void animation()
        {
            DoubleAnimation opacAnimation = new DoubleAnimation();
            opacAnimation.From = 1.0;
            opacAnimation.To = 0.0;
            opacAnimation.Duration = new Duration(TimeSpan.FromSeconds(0.1));
            Storyboard tabStoryboard = new Storyboard();
            tabStoryboard.Children.Add(opacAnimation);
            tabStoryboard.Completed += storyboard_Completed;

            // The animation targets ButtonTabItem by name. The property path needs its
            // LayoutTransform to be a TransformGroup whose first child is a ScaleTransform, and
            // ScaleX goes from 1 to 0 over 0.1 s, so the header shrinks sideways.
            Storyboard.SetTargetName(opacAnimation, ButtonTabItem.Name);
            Storyboard.SetTargetProperty(opacAnimation, new PropertyPath("(FrameworkElement.LayoutTransform).(TransformGroup.Children)[0].(ScaleTransform.ScaleX)"));

            ButtonTabItem.BeginStoryboard(tabStoryboard);

        }

        private void storyboard_Completed(object sender, System.EventArgs e)
        {
            // This is raised only after the storyboard completes; the method itself does not take
            // the tab out of its TabControl.
            RaiseEvent(new RoutedEventArgs(RemovedItem, this));
        }

        #endregion
    }
}
