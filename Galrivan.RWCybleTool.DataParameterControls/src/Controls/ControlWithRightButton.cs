/*
 * Lays out a parameter control and a button side by side. The button's Command is bound to a path
 * on the nearest DataGrid's data context, not on the row's. The control's width is fixed so that
 * control and button fill TotalWidth.
 */
namespace Galrivan.RWCybleTool.DataParameterControls.Controls
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;
    using System.Windows.Media;

    public class ControlWithRightButton : StackPanel
    {
        private readonly Button btn;

        public ControlWithRightButton(ParamControlBase control, string binding, string buttonCaption = "...", int TotalWidth = 250, int ButtonWidth = 50)
        {
            btn = new Button
            {
                Content = buttonCaption,
                MinWidth = ButtonWidth,
                HorizontalAlignment = HorizontalAlignment.Right
            };

            Binding b = new Binding(binding);
            btn.SetBinding(ButtonBase.CommandProperty, b);
            
            // Example: TotalWidth 250, margins of 5 and 5, and ButtonWidth 50 give 190 for both
            // minimum and maximum.
            control.MinWidth = TotalWidth - control.Margin.Right - control.Margin.Left - ButtonWidth;
            control.MaxWidth = TotalWidth - control.Margin.Right - control.Margin.Left - ButtonWidth;
            
            HorizontalAlignment = HorizontalAlignment.Stretch;

            Orientation = System.Windows.Controls.Orientation.Horizontal;
            Children.Add(control);
            Children.Add(btn);

            DataContextChanged += OnDataContextChanged;
        }

        /// <summary>
        /// Walks up the visual tree from the parent to the first DataGrid and gives the button that
        /// grid's DataContext, so the command binding resolves against it. Without a DataGrid
        /// ancestor, the button keeps its inherited context.
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            DependencyObject parent = VisualTreeHelper.GetParent(this.Parent ?? this);
            while (parent != null && !(parent is DataGrid))
            {
                parent = VisualTreeHelper.GetParent(parent);                
            }

            if (parent == null)
            {
                return;
            }

            btn.DataContext = (parent as FrameworkElement).DataContext;
        }
    }
}
