/*
 * Lays out child elements, each tagged with one of six attached positions, in one of three modes:
 * a three-by-two grid of equal tiles, a two-tier view where one chosen child fills two thirds of
 * the width and up to two neighbours stack in the remaining third, and a full-screen view where
 * the chosen child fills the panel below a strip of the others. The chosen child is named by
 * DisplayPosition, and both it and Mode are changed by state and close commands that bubble up
 * from GalrivanContainer children into the command bindings added in the constructor. A change of
 * Mode runs ChangeMode, which pushes a matching display state into every IStatable child, raises
 * ModeChange and requests a new measure. MeasureOverride and ArrangeOverride then hand off to one
 * virtual method per mode. DisplayPosition must hold a value before the two-tier or full-screen
 * mode is entered, and GetPosition(Point) maps a point back to the grid cell of the thumbnail
 * layout.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Galrivan.ClientControl.Interface;
using System.Windows.Input;


namespace Galrivan.ClientControl
{
    /// <summary>
    /// Children that share a position are placed in the same grid cell in Thumbnail mode, while the
    /// two-tier and full-screen layouts pick only the first of them, in child order, as the chosen
    /// child.
    /// </summary>
    public class GalrivanPanel6 : Panel
    {
        // Declaration des dependences properties
        public static readonly DependencyProperty ModeProperty = DependencyProperty.Register("Mode", typeof(GalrivanPanel6DisplayMode), typeof(GalrivanPanel6),
            new FrameworkPropertyMetadata(GalrivanPanel6DisplayMode.Thumbnail, FrameworkPropertyMetadataOptions.AffectsArrange, ChangeMode));
        /// <summary>
        /// Set on each child, and marked AffectsParentArrange, so moving a child to another
        /// position re-arranges this panel. Children that never set it default to Position1 and
        /// share the top-left cell.
        /// </summary>
        public static readonly DependencyProperty PositionProperty = DependencyProperty.RegisterAttached("Position", typeof(GalrivanPanel6Position), typeof(GalrivanPanel6),
            new FrameworkPropertyMetadata(GalrivanPanel6Position.Position1, FrameworkPropertyMetadataOptions.AffectsParentArrange));
        /// <summary>
        /// Attached per child with Indeterminate as its default; its AffectsArrange flag acts on
        /// the element it is set on, not on this panel.
        /// </summary>
        public static readonly DependencyProperty InitialStateProperty = DependencyProperty.RegisterAttached("InitialState", typeof(GalrivanContainerDisplayInitialState), typeof(GalrivanPanel6),
            new FrameworkPropertyMetadata(GalrivanContainerDisplayInitialState.Indeterminate, FrameworkPropertyMetadataOptions.AffectsArrange));
        /// <summary>
        /// Null means no child is chosen, and the two-tier and full-screen layouts then neither
        /// measure nor arrange any child. AffectsMeasure makes a change of chosen child trigger a
        /// new measure even when Mode stays the same.
        /// </summary>
        public static readonly DependencyProperty DisplayPositionProperty = DependencyProperty.Register("DisplayPosition", typeof(GalrivanPanel6Position?), typeof(GalrivanPanel6),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsMeasure));

        /// <summary>
        /// Left puts the two-thirds child on the left and the narrow column on the right; Right and
        /// any other value mirror this.
        /// </summary>
        public static readonly DependencyProperty TwoThirdAlignmentProperty = DependencyProperty.Register("TwoThirdAlignment", typeof(GalrivanTwoThirdHorizontalAlignment), typeof(GalrivanPanel6),
            new FrameworkPropertyMetadata(GalrivanTwoThirdHorizontalAlignment.Left, FrameworkPropertyMetadataOptions.AffectsArrange));

        // Déclaration des routed event
        public static readonly RoutedEvent AddEvent = EventManager.RegisterRoutedEvent("Add", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(GalrivanPanel6));
        /// <summary>
        /// Bubbles from the panel; ExecutedCloseCommand raises it with the command parameter as the
        /// event Source.
        /// </summary>
        public static readonly RoutedEvent RemoveEvent = EventManager.RegisterRoutedEvent("Remove", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(GalrivanPanel6));
        /// <summary>
        /// Raised by ChangeMode once every child state has been updated and before the new measure
        /// is requested.
        /// </summary>
        public static readonly RoutedEvent ModeChangeEvent = EventManager.RegisterRoutedEvent("ModeChange", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(GalrivanPanel6));

        /// <summary>
        /// WPF calls the ChangeMode callback only when the stored value really changes, so setting
        /// the mode it already has neither resets child states nor raises ModeChange.
        /// </summary>
        public GalrivanPanel6DisplayMode Mode
        {
            get { return (GalrivanPanel6DisplayMode)GetValue(ModeProperty); }
            set { SetValue(ModeProperty, value); }
        }

        /// <summary>
        /// In TwoTiers and FullScreen the chosen child is found with DisplayPosition.Value and
        /// First(), so DisplayPosition must be set and an IStatable child must sit at that
        /// position; otherwise InvalidOperationException is thrown.
        /// </summary>
        private static void ChangeMode(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            GalrivanPanel6 panel = (GalrivanPanel6)source;
            IStatable elt;
            if (panel != null)
                switch (panel.Mode)
                {
                    case GalrivanPanel6DisplayMode.Thumbnail:
                        // Thumbnail mode gives every IStatable child the Thumbnail state; children
                        // that are not IStatable are left untouched in every mode.
                        foreach (IStatable child in panel.InternalChildren.Cast<UIElement>().Where(child => child is IStatable).Cast<IStatable>().ToList())
                            child.State = GalrivanContainerDisplayState.Thumbnail;
                        break;
                    case GalrivanPanel6DisplayMode.TwoTiers:
                        // Only the first IStatable child at the chosen position becomes TwoTiers;
                        // any other child sharing that position is caught by the next query as
                        // well only if its position differs, so it keeps its old state.
                        elt = panel.InternalChildren.Cast<UIElement>().Where(child => child is IStatable && GetPosition(child) == panel.DisplayPosition.Value).Cast<IStatable>().First();
                        elt.State = GalrivanContainerDisplayState.TwoTiers;               
                        foreach (IStatable child in panel.InternalChildren.Cast<UIElement>().Where(child => child is IStatable && GetPosition(child) != panel.DisplayPosition.Value).Cast<IStatable>().ToList())
                            child.State = GalrivanContainerDisplayState.Thumbnail;
                        break;
                    case GalrivanPanel6DisplayMode.FullScreen:
                        elt = panel.InternalChildren.Cast<UIElement>().Where(child => child is IStatable && GetPosition(child) == panel.DisplayPosition.Value).Cast<IStatable>().First();
                        elt.State = GalrivanContainerDisplayState.FullScreen;
                        // In full screen the children outside the chosen position shrink to the
                        // Reduced state used for the strip.
                        foreach (IStatable child in panel.InternalChildren.Cast<UIElement>().Where(child => child is IStatable && GetPosition(child) != panel.DisplayPosition.Value).Cast<IStatable>().ToList())
                            child.State = GalrivanContainerDisplayState.Reduced;
                        break;
                }
            panel.RaiseEvent(new RoutedEventArgs(ModeChangeEvent));
            panel.InvalidateMeasure();
        }

        /// <summary>
        /// The lambdas in this class pass UIElement values, so they bind to this static
        /// DependencyObject overload rather than to the instance GetPosition(Point).
        /// </summary>
        public static GalrivanPanel6Position GetPosition(DependencyObject obj)
        {
            return (GalrivanPanel6Position)obj.GetValue(PositionProperty);
        }

        public static void SetPosition(DependencyObject obj, GalrivanPanel6Position value)
        {
            obj.SetValue(PositionProperty, value);
        }

        public static GalrivanContainerDisplayInitialState GetInitialState(DependencyObject obj)
        {
            return (GalrivanContainerDisplayInitialState)obj.GetValue(InitialStateProperty);
        }

        public static void SetInitialState(DependencyObject obj, GalrivanContainerDisplayInitialState value)
        {
            obj.SetValue(InitialStateProperty, value);
        }

        public GalrivanPanel6Position? DisplayPosition
        {
            get { return (GalrivanPanel6Position?)GetValue(DisplayPositionProperty); }
            set { SetValue(DisplayPositionProperty, value); }
        }

        public GalrivanTwoThirdHorizontalAlignment TwoThirdAlignment
        {
            get { return (GalrivanTwoThirdHorizontalAlignment)GetValue(TwoThirdAlignmentProperty); }
            set { SetValue(TwoThirdAlignmentProperty, value); }
        }

        // Gestion des bindings sur les commandes

        #region Command binding

        private void CanExecuteStateCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            // Always true, so any container may change its state at any time.
            e.CanExecute = true;
        }

        /// <summary>
        /// Handles StateRoutedCommand as it bubbles up from a container, which must be passed as
        /// the command parameter.
        /// </summary>
        private void ExecutedStateCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // The sender is the element that owns the command binding, and the constructor adds it
            // to this panel.
            GalrivanPanel6 panel = (GalrivanPanel6)sender;
            GalrivanContainer container;
            container = e.Parameter as GalrivanContainer;
            if (container != null)
            {
                // DisplayPosition is set before Mode so that ChangeMode, which reads it, sees the
                // newly chosen child. When Mode already has the requested value, ChangeMode does
                // not run, so the loops below demote the other children themselves. For example,
                // moving from two-tier at Position2 to two-tier at Position5 leaves Mode
                // unchanged; only the loop returns Position2's child to Thumbnail, and the
                // remeasure comes from DisplayPosition.
                DisplayPosition = GetPosition(container);
                switch (container.State)
                {
                    // The requested layout is read from the container's own State, so the
                    // container must hold its new state before it executes the command. A
                    // parameter that is not a GalrivanContainer is ignored.
                    case GalrivanContainerDisplayState.Thumbnail:
                        Mode = GalrivanPanel6DisplayMode.Thumbnail;
                        foreach (IStatable child in panel.InternalChildren.Cast<UIElement>().Where(child => child is IStatable).Cast<IStatable>().ToList())
                            child.State = GalrivanContainerDisplayState.Thumbnail;
                        break;
                    case GalrivanContainerDisplayState.TwoTiers:
                        Mode = GalrivanPanel6DisplayMode.TwoTiers;
                        // The chosen container is skipped because it already holds the TwoTiers
                        // state. The foreach casts each filtered UIElement to IStatable.
                        foreach (IStatable child in panel.InternalChildren.Cast<UIElement>().Where(child => child is IStatable && GetPosition(child) != panel.DisplayPosition.Value).ToList())
                            child.State = GalrivanContainerDisplayState.Thumbnail;
                        break;
                    case GalrivanContainerDisplayState.FullScreen:
                        Mode = GalrivanPanel6DisplayMode.FullScreen;
                        foreach (IStatable child in panel.InternalChildren.Cast<UIElement>().Where(child => child is IStatable && GetPosition(child) != panel.DisplayPosition.Value).ToList())
                            child.State = GalrivanContainerDisplayState.Reduced;
                        break;
                }
            }
        }

        private void CanExecuteCloseCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            // Always true, so a close request is never blocked.
            e.CanExecute = true;
        }

        /// <summary>
        /// When the element that raised the close sits inside the full-screen container at
        /// DisplayPosition, Mode returns to Thumbnail, and through ChangeMode every IStatable child
        /// becomes Thumbnail. Remove is raised in every case, including when no container is found
        /// or when the container is not in full screen.
        /// </summary>
        private void ExecutedCloseCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // The search begins at the parent of OriginalSource, so a GalrivanContainer that is
            // itself the OriginalSource is not matched.
            IStatable container = FindVisualParent<GalrivanContainer>((FrameworkElement)e.OriginalSource);
            if (container != null && container.State == GalrivanContainerDisplayState.FullScreen)
            {
                GalrivanPanel6Position? displayPosition = DisplayPosition;
                GalrivanPanel6Position containerDisplayPosition = GalrivanPanel6.GetPosition(container as UIElement);
                if (displayPosition == containerDisplayPosition && displayPosition.HasValue)
                {
                    Mode = GalrivanPanel6DisplayMode.Thumbnail;
                }
            }
            // The command parameter becomes the event Source, so Remove handlers read the closed
            // item from there.
            RaiseEvent(new RoutedEventArgs(RemoveEvent, e.Parameter));
        }
        #endregion

        #region Commun

        /// <summary>
        /// Récupère l'élément visuel parent d'un certain type
        /// </summary>
        /// <typeparam name="T">Le type de l'élément</typeparam>
        /// <param name="target">L'élément cible</param>
        /// <returns>Le parent recherché</returns>
        private static T FindVisualParent<T>(FrameworkElement target) where T : FrameworkElement
        {
            // The walk climbs one VisualTreeHelper.GetParent step per call. It returns null at the
            // top of the tree or at the first ancestor that is not a FrameworkElement, because the
            // cast then yields null and the next call stops.
            if (target == null)
                return null;

            var parent = VisualTreeHelper.GetParent(target);

            var result = parent as T;
            if (result != null)
                return result;

            return FindVisualParent<T>(parent as FrameworkElement);
        }

        /// <summary>
        /// The bindings only receive commands that bubble from elements inside this panel's visual
        /// subtree.
        /// </summary>
        public GalrivanPanel6()
        {
            CommandBinding cs = new CommandBinding(GalrivanContainer.StateRoutedCommand, ExecutedStateCommand, CanExecuteStateCommand);
            CommandBinding cc = new CommandBinding(GalrivanContainer.CloseRoutedCommand, ExecutedCloseCommand, CanExecuteCloseCommand);
            this.CommandBindings.Add(cs);
            this.CommandBindings.Add(cc);
        }
        #endregion

        #region Layout
        /// <summary>
        /// Every per-mode method returns the size it was given, so the panel always asks for all
        /// the space offered. A Mode outside the three cases measures no child.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            switch (Mode)
            {
                case GalrivanPanel6DisplayMode.Thumbnail:
                    availableSize = MeasureOverrideThumbnail(availableSize);
                    break;
                case GalrivanPanel6DisplayMode.TwoTiers:
                    availableSize = MeasureOverrideTwoTiers(availableSize);
                    break;
                case GalrivanPanel6DisplayMode.FullScreen:
                    availableSize = MeasureOverrideFullScreen(availableSize);
                    break;
            }
            return availableSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            // Chooses the layout by the same switch as MeasureOverride, so both passes follow the
            // current Mode.
            switch (Mode)
            {
                case GalrivanPanel6DisplayMode.Thumbnail:
                    finalSize = ArrangeOverrideThumbnail(finalSize);
                    break;
                case GalrivanPanel6DisplayMode.TwoTiers:
                    finalSize = ArrangeOverrideTwoTiers(finalSize);
                    break;
                case GalrivanPanel6DisplayMode.FullScreen:
                    finalSize = ArrangeOverrideFullScreen(finalSize);
                    break;
            }
            return finalSize;
        }

        /// <summary>
        /// Each child is offered one grid cell; a 900×600 panel offers 300×300.
        /// </summary>
        protected virtual Size MeasureOverrideThumbnail(Size availableSize)
        {
            foreach (UIElement child in this.InternalChildren)
            {
                child.Measure(new Size(availableSize.Width / 3, availableSize.Height / 2));
            }
            return availableSize;
        }
        protected virtual Size ArrangeOverrideThumbnail(Size finalSize)
        {
            Size size;
            Point position;
            // The value in top multiplies the width, so it picks the column, while left multiplies
            // the height and picks the row. Positions 1 to 3 fill the top row from left to right
            // and positions 4 to 6 fill the bottom row. A position outside the six cases keeps the
            // previous child's cell.
            int top = 0, left = 0;
            size = new Size(finalSize.Width / 3, finalSize.Height / 2);
            foreach (UIElement child in this.InternalChildren)
            {
                switch (GetPosition(child))
                {
                    case GalrivanPanel6Position.Position1:
                        top = 0;
                        left = 0;
                        break;
                    case GalrivanPanel6Position.Position2:
                        top = 1;
                        left = 0;
                        break;
                    case GalrivanPanel6Position.Position3:
                        top = 2;
                        left = 0;
                        break;
                    case GalrivanPanel6Position.Position4:
                        top = 0;
                        left = 1;
                        break;
                    case GalrivanPanel6Position.Position5:
                        top = 1;
                        left = 1;
                        break;
                    case GalrivanPanel6Position.Position6:
                        top = 2;
                        left = 1;
                        break;
                }
                // For Position5 in a 900×600 panel, top=1 and left=1 give the point (300, 300) and
                // a 300×300 cell.
                position = new Point(top * finalSize.Width / 3, left * finalSize.Height / 2);
                child.Arrange(new Rect(position, size));
            }
            return finalSize;
        }

        /// <summary>
        /// Measures only the chosen child and up to two neighbours, with positions compared by
        /// their enum values. For Position1 the neighbours are the next two higher positions
        /// present, for Position6 the next two lower ones, and otherwise the nearest lower and
        /// nearest higher positions. With children at 1, 3 and 5 and Position1 chosen, 3 and 5 are
        /// measured. Other children are not measured.
        /// </summary>
        protected virtual Size MeasureOverrideTwoTiers(Size availableSize)
        {
            UIElement childAdd;
            if (DisplayPosition.HasValue)
            {
                childAdd = InternalChildren.Cast<UIElement>().Where(x => GetPosition(x) == DisplayPosition.Value).FirstOrDefault();
                if (childAdd != null)
                    childAdd.Measure(new Size(availableSize.Width * 2 / 3, availableSize.Height));

                switch (DisplayPosition.Value)
                {
                    case GalrivanPanel6Position.Position1:
                        childAdd = this.InternalChildren.Cast<UIElement>().Where(x => GetPosition(x) > GalrivanPanel6Position.Position1).OrderBy(x => GetPosition(x)).FirstOrDefault();
                        if (childAdd != null)
                        {
                            childAdd.Measure(new Size(availableSize.Width / 3, availableSize.Height / 2));
                            // FirstOrDefault runs the query before the assignment, so the lambda
                            // still reads the first neighbour when it calls GetPosition(childAdd).
                            childAdd = this.InternalChildren.Cast<UIElement>().Where(x => GetPosition(x) > GetPosition(childAdd)).OrderBy(x => GetPosition(x)).FirstOrDefault();
                            if (childAdd != null)
                                childAdd.Measure(new Size(availableSize.Width / 3, availableSize.Height / 2));
                        }
                        break;
                    case GalrivanPanel6Position.Position6:
                        childAdd = this.InternalChildren.Cast<UIElement>().Where(x => GetPosition(x) < GalrivanPanel6Position.Position6).OrderByDescending(x => GetPosition(x)).FirstOrDefault();
                        if (childAdd != null)
                        {
                            childAdd.Measure(new Size(availableSize.Width / 3, availableSize.Height / 2));
                            childAdd = this.InternalChildren.Cast<UIElement>().Where(x => GetPosition(x) < GetPosition(childAdd)).OrderByDescending(x => GetPosition(x)).FirstOrDefault();
                            if (childAdd != null)
                                childAdd.Measure(new Size(availableSize.Width / 3, availableSize.Height / 2));
                        }
                        break;
                    default:
                        // For a middle position, the nearest lower child goes in one slot and the
                        // nearest higher child in the other.
                        childAdd = this.InternalChildren.Cast<UIElement>().Where(x => GetPosition(x) < DisplayPosition.Value).OrderByDescending(x => GetPosition(x)).FirstOrDefault();
                        if (childAdd != null)
                            childAdd.Measure(new Size(availableSize.Width / 3, availableSize.Height / 2));
                        childAdd = this.InternalChildren.Cast<UIElement>().Where(x => GetPosition(x) > DisplayPosition.Value).OrderBy(x => GetPosition(x)).FirstOrDefault();
                        if (childAdd != null)
                            childAdd.Measure(new Size(availableSize.Width / 3, availableSize.Height / 2));
                        break;
                }
            }
            return availableSize;
        }
        /// <summary>
        /// Places the same children that MeasureOverrideTwoTiers measured. In a 900×600 panel with
        /// Left alignment and Position3 chosen, the chosen child gets (0,0) at 600×600, Position2
        /// gets (600,0) at 300×300 and Position4 gets (600,300) at 300×300.
        /// </summary>
        protected virtual Size ArrangeOverrideTwoTiers(Size finalSize)
        {
            Size size;
            Point position;
            UIElement childAdd;
            if (DisplayPosition.HasValue)
            {
                foreach (UIElement child in this.InternalChildren)
                {
                    // Reset every child so that those not placed below stay hidden
                    child.Arrange(new Rect());
                }
                childAdd = InternalChildren.Cast<UIElement>().Where(x => GetPosition(x) == DisplayPosition.Value).FirstOrDefault();
                if (childAdd != null)
                {
                    switch (this.TwoThirdAlignment)
                    {
                        case GalrivanTwoThirdHorizontalAlignment.Left:
                            position = new Point(0, 0);
                            break;
                        case GalrivanTwoThirdHorizontalAlignment.Right:
                        default:
                            // With Right alignment the chosen child starts one third in, for
                            // example at x=300 in a 900-wide panel.
                            position = new Point(finalSize.Width / 3, 0);
                            break;
                    }

                    size = new Size(finalSize.Width * 2 / 3, finalSize.Height);
                    childAdd.Arrange(new Rect(position, size));
                }

                // The narrow column keeps the neighbours in ascending position order from top to
                // bottom: the lower position goes in the top slot and the higher position in the
                // bottom slot.
                switch (DisplayPosition.Value)
                {
                    case GalrivanPanel6Position.Position1:
                        childAdd = this.InternalChildren.Cast<UIElement>().Where(x => GetPosition(x) > GalrivanPanel6Position.Position1).OrderBy(x => GetPosition(x)).FirstOrDefault();
                        if (childAdd != null)
                        {
                            switch (this.TwoThirdAlignment)
                            {
                                case GalrivanTwoThirdHorizontalAlignment.Left:
                                    position = new Point(finalSize.Width * 2 / 3, 0);
                                    break;
                                case GalrivanTwoThirdHorizontalAlignment.Right:
                                default:
                                    position = new Point(0, 0);
                                    break;
                            }
                            size = new Size(finalSize.Width / 3, finalSize.Height / 2);
                            childAdd.Arrange(new Rect(position, size));
                            childAdd = this.InternalChildren.Cast<UIElement>().Where(x => GetPosition(x) > GetPosition(childAdd)).OrderBy(x => GetPosition(x)).FirstOrDefault();
                            if (childAdd != null)
                            {
                                switch (this.TwoThirdAlignment)
                                {
                                    case GalrivanTwoThirdHorizontalAlignment.Left:
                                        position = new Point(finalSize.Width * 2 / 3, finalSize.Height / 2);
                                        break;
                                    case GalrivanTwoThirdHorizontalAlignment.Right:
                                    default:
                                        position = new Point(0, finalSize.Height / 2);
                                        break;
                                }
                                size = new Size(finalSize.Width / 3, finalSize.Height / 2);
                                childAdd.Arrange(new Rect(position, size));
                            }
                        }
                        break;
                    case GalrivanPanel6Position.Position6:
                        // For Position6 the nearest lower neighbour takes the bottom slot and the
                        // next lower one takes the top slot, which keeps the ascending order.
                        childAdd = this.InternalChildren.Cast<UIElement>().Where(x => GetPosition(x) < GalrivanPanel6Position.Position6).OrderByDescending(x => GetPosition(x)).FirstOrDefault();
                        if (childAdd != null)
                        {
                            switch (this.TwoThirdAlignment)
                            {
                                case GalrivanTwoThirdHorizontalAlignment.Left:
                                    position = new Point(finalSize.Width * 2 / 3, finalSize.Height / 2);
                                    break;
                                case GalrivanTwoThirdHorizontalAlignment.Right:
                                default:
                                    position = new Point(0, finalSize.Height / 2);
                                    break;
                            }
                            size = new Size(finalSize.Width / 3, finalSize.Height / 2);
                            childAdd.Arrange(new Rect(position, size));
                            childAdd = this.InternalChildren.Cast<UIElement>().Where(x => GetPosition(x) < GetPosition(childAdd)).OrderByDescending(x => GetPosition(x)).FirstOrDefault();
                            if (childAdd != null)
                            {
                                switch (this.TwoThirdAlignment)
                                {
                                    case GalrivanTwoThirdHorizontalAlignment.Left:
                                        position = new Point(finalSize.Width * 2 / 3, 0);
                                        break;
                                    case GalrivanTwoThirdHorizontalAlignment.Right:
                                    default:
                                        position = new Point(0, 0);
                                        break;
                                }
                                size = new Size(finalSize.Width / 3, finalSize.Height / 2);
                                childAdd.Arrange(new Rect(position, size));
                            }
                        }
                        break;
                    default:
                        // The nearest lower neighbour goes in the top slot of the narrow column.
                        childAdd = this.InternalChildren.Cast<UIElement>().Where(x => GetPosition(x) < DisplayPosition.Value).OrderByDescending(x => GetPosition(x)).FirstOrDefault();
                        if (childAdd != null)
                        {
                            switch (this.TwoThirdAlignment)
                            {
                                case GalrivanTwoThirdHorizontalAlignment.Left:
                                    position = new Point(finalSize.Width * 2 / 3, 0);
                                    break;
                                case GalrivanTwoThirdHorizontalAlignment.Right:
                                default:
                                    position = new Point(0, 0);
                                    break;
                            }
                            size = new Size(finalSize.Width / 3, finalSize.Height / 2);
                            childAdd.Arrange(new Rect(position, size));
                        }
                        // The nearest higher neighbour goes in the bottom slot.
                        childAdd = this.InternalChildren.Cast<UIElement>().Where(x => GetPosition(x) > DisplayPosition.Value).OrderBy(x => GetPosition(x)).FirstOrDefault();
                        if (childAdd != null)
                        {
                            switch (this.TwoThirdAlignment)
                            {
                                case GalrivanTwoThirdHorizontalAlignment.Left:
                                    position = new Point(finalSize.Width * 2 / 3, finalSize.Height / 2);
                                    break;
                                case GalrivanTwoThirdHorizontalAlignment.Right:
                                default:
                                    position = new Point(0, finalSize.Height / 2);
                                    break;
                            }
                            size = new Size(finalSize.Width / 3, finalSize.Height / 2);
                            childAdd.Arrange(new Rect(position, size));
                        }
                        break;
                }
            }
            return finalSize;
        }

        /// <summary>
        /// Every child other than the chosen one is measured at one fifth of the width and the full
        /// height. size ends up holding the desired size of the last of them in child order, and
        /// the chosen child gets the height that remains. With a height of 600 and a last strip
        /// child that wants 120, the chosen child is offered 480. When there are no other children,
        /// size stays Size.Empty and the full height is offered.
        /// </summary>
        protected virtual Size MeasureOverrideFullScreen(Size availableSize)
        {
            Size size;
            UIElement elt;
            if (DisplayPosition.HasValue)
            {
                size = Size.Empty;
                foreach (UIElement child in this.InternalChildren.Cast<UIElement>().Where(x => GetPosition(x) != DisplayPosition.Value).ToList())
                {
                    // The height offered is the panel's available height, so each strip child
                    // sizes its height to its own content.
                    child.Measure(new Size(availableSize.Width / 5, availableSize.Height));
                    size = child.DesiredSize;
                }
                elt = this.InternalChildren.Cast<UIElement>().Where(x => GetPosition(x) == DisplayPosition.Value).FirstOrDefault();
                if (elt != null)
                    elt.Measure(new Size(availableSize.Width, availableSize.Height - (size == Size.Empty ? 0 : size.Height)));
            }
            return availableSize;
        }
        /// <summary>
        /// Lays the other children side by side in a strip of five equal slots along the top, each
        /// at its own desired height, and puts the chosen child below the strip at full width.
        /// </summary>
        protected virtual Size ArrangeOverrideFullScreen(Size finalSize)
        {
            Size size, size2;
            Point position;
            GalrivanPanel6Position pos;
            int count = 0;
            UIElement elt;
            if (DisplayPosition.HasValue)
            {
                size = Size.Empty;
                foreach (UIElement child in this.InternalChildren.Cast<UIElement>().Where(x => GetPosition(x) != DisplayPosition.Value).ToList())
                {
                    // The slot index starts from the position's place among the six, counting from
                    // zero. A position outside the six cases keeps the previous child's index.
                    pos = GetPosition(child);
                    switch (pos)
                    {
                        case GalrivanPanel6Position.Position1:
                            count = 0;
                            break;
                        case GalrivanPanel6Position.Position2:
                            count = 1;
                            break;
                        case GalrivanPanel6Position.Position3:
                            count = 2;
                            break;
                        case GalrivanPanel6Position.Position4:
                            count = 3;
                            break;
                        case GalrivanPanel6Position.Position5:
                            count = 4;
                            break;
                        case GalrivanPanel6Position.Position6:
                            count = 5;
                            break;
                    }
                    // Positions after the chosen one move back by one slot so the five slots have
                    // no gap. With Position3 chosen and a width of 1000, Position1 is at x=0,
                    // Position2 at 200, Position4 at 400, Position5 at 600 and Position6 at 800.
                    if (pos > DisplayPosition.Value)
                        count--;
                    // After the loop, size holds only the last strip child's height, so the chosen
                    // child starts below that child even if others are taller.
                    size = new Size(finalSize.Width / 5, child.DesiredSize.Height);
                    position = new Point(count * finalSize.Width / 5, 0);
                    child.Arrange(new Rect(position, size));
                }
                elt = this.InternalChildren.Cast<UIElement>().Where(x => GetPosition(x) == DisplayPosition.Value).FirstOrDefault();
                if (elt != null)
                {
                    // The chosen child gets the full width and the height below the strip, or the
                    // whole panel when no other child exists.
                    size2 = new Size(finalSize.Width, finalSize.Height - (size == Size.Empty ? 0 : size.Height));
                    position = new Point(0, size == Size.Empty ? 0 : size.Height);
                    elt.Arrange(new Rect(position, size2));
                }
            }
            return finalSize;
        }
        #endregion

        // Get de la position en fonction du point en considerant qu'il y a un découpage en 2 lignes et 3 colonnes de l'affichage
        public GalrivanPanel6Position GetPosition(Point point)
        {
            // Divides the actual size into three columns and two rows and truncates toward zero.
            // In a 900×600 panel the point (450, 400) gives column 1 and row 1.
            int posCol = (int)(point.X / (ActualWidth / 3));
            int posRow = (int)(point.Y / (ActualHeight / 2));
            // Column 0 maps to Position1 or Position4 and column 1 to Position2 or Position5.
            // Every other column maps to Position3 or Position6, and so does a point far enough
            // left to give a negative column. Row 0 selects the top position and any other row the
            // bottom one, matching the thumbnail grid, so (450, 400) yields Position5.
            switch (posCol)
            {
                case 0:
                    if (posRow == 0)
                        return GalrivanPanel6Position.Position1;
                    else
                        return GalrivanPanel6Position.Position4;
                case 1:
                    if (posRow == 0)
                        return GalrivanPanel6Position.Position2;
                    else
                        return GalrivanPanel6Position.Position5;
                default:
                    if (posRow == 0)
                        return GalrivanPanel6Position.Position3;
                    else
                        return GalrivanPanel6Position.Position6;
            }
        }
    }
}
