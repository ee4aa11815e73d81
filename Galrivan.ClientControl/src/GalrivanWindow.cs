/*
 * A window that draws its own chrome from its template. It wires the optional close, minimize and
 * maximize buttons and a title bar found by name in the template. Pressing on the title bar drags
 * the window, and double-clicking it toggles maximized and normal. Once the buttons are wired,
 * ResizeMode decides which buttons stay visible and whether double-click maximize stays hooked.
 * CanClose is a dependency property that defaults to true.
 */
namespace Galrivan.ClientControl
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    public class GalrivanWindow : System.Windows.Window
    {
        #region Dependency Property

        public bool CanClose
        {
            get { return (bool)this.GetValue(CanCloseProperty); }
            set { this.SetValue(CanCloseProperty, value); }
        }

        public static readonly DependencyProperty CanCloseProperty = DependencyProperty.Register(
            "CanClose",
            typeof(bool),
            typeof(GalrivanWindow),
            new UIPropertyMetadata(true)
        );

        #endregion

        #region Default Style changer
        static GalrivanWindow()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(GalrivanWindow), new FrameworkPropertyMetadata(typeof(GalrivanWindow)));
        }
        #endregion

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Every part is optional: a missing or differently typed element gives null and is
            // simply not wired.
            Button buttonCloseWindow = this.GetTemplateChild("CloseButton") as Button;

            if (buttonCloseWindow != null)
            {
                buttonCloseWindow.Click += new RoutedEventHandler(CloseButton_Click);
            }

            Button buttonMinimizeWindow = this.GetTemplateChild("MinimizeButton") as Button;

            if (buttonMinimizeWindow != null)
            {
                buttonMinimizeWindow.Click += new RoutedEventHandler(MinimizeButton_Click);
            }

            Button buttonMaximizeWindow = this.GetTemplateChild("MaximizeButton") as Button;

            if (buttonMaximizeWindow != null)
            {
                buttonMaximizeWindow.Click += new RoutedEventHandler(MaximizeButton_Click);
            }

            ContentControl titleBar = this.GetTemplateChild("TitleBar") as ContentControl;

            if (titleBar != null)
            {
                titleBar.MouseDoubleClick += new MouseButtonEventHandler(MouseDouble_Click);
                titleBar.MouseLeftButtonDown += new MouseButtonEventHandler(MouseLeftButtonDown_pressed);
            }

            // CanResize and CanResizeWithGrip keep everything; the other two modes remove
            // maximizing, since the window must not change size.
            switch (this.ResizeMode)
            {
                case ResizeMode.CanResize:  // 全部OK
                case ResizeMode.CanResizeWithGrip:  // 全部OK
                    break;

                // 何もできない
                case ResizeMode.NoResize:
                    // Unhooking works because delegates to the same method on the same target
                    // compare equal. Missing parts are skipped.
                    if (titleBar != null) titleBar.MouseDoubleClick -= new MouseButtonEventHandler(MouseDouble_Click);
                    if (buttonMaximizeWindow != null) buttonMaximizeWindow.Visibility = Visibility.Collapsed;
                    // Hidden keeps the minimize button's layout space, while the collapsed
                    // maximize button gives its space up.
                    if (buttonMinimizeWindow != null) buttonMinimizeWindow.Visibility = Visibility.Hidden;
                    break;

                // リサイズボタンが出てこないだけ
                case ResizeMode.CanMinimize:
                    // CanMinimize allows minimizing only, so double-click maximize and the
                    // maximize button go, but minimize stays.
                    if (titleBar != null) titleBar.MouseDoubleClick -= new MouseButtonEventHandler(MouseDouble_Click);
                    if (buttonMaximizeWindow != null) buttonMaximizeWindow.Visibility = Visibility.Collapsed;
                    break;
            }
        }

        #region I must
        private void MouseLeftButtonDown_pressed(object sender, RoutedEventArgs e)
        {
            // DragMove throws unless the left button is down, so the state is checked first; the
            // cast holds because this handler is attached only to MouseLeftButtonDown.
            if (((MouseButtonEventArgs)e).ButtonState == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        private void MouseDouble_Click(object sender, RoutedEventArgs e)
        {
            // Same toggle as the maximize button: a maximized window goes back to Normal, and any
            // other state, including minimized, becomes Maximized.
            if (this.WindowState != WindowState.Maximized)
            {
                this.WindowState = WindowState.Maximized;
            }
            else
            {
                this.WindowState = WindowState.Normal;
            }
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            // Close goes through the window's normal closing sequence, so Closing handlers can
            // still cancel it.
            Close();
        }

        private void MinimizeButton_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// Toggles between Maximized and Normal, so the one button also restores the window.
        /// </summary>
        private void MaximizeButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.WindowState != WindowState.Maximized)
            {
                this.WindowState = WindowState.Maximized;
            }
            else
            {
                this.WindowState = WindowState.Normal;
            }
        }
        #endregion
    }
}
