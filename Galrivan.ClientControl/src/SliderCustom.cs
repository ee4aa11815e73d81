/*
 * Draws the tick scale of a custom slider. Two TickBar subclasses paint marks from Minimum,
 * Maximum, TickFrequency and the bar's width, and a Slider subclass connects them through its
 * template. TopTickBar draws a mark per step, a wider labelled mark every fifth step, and an
 * accent mark on steps listed in DateTicks. BottomTickBar draws only those accent marks. Both
 * number steps from the right end, so step j sits j steps left of the last mark. SliderCustom
 * finds both bars by template part name in OnApplyTemplate and repaints them whenever items in its
 * DateTicks collection change.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using System.Collections.ObjectModel;

namespace Galrivan.ClientControl
{
    /// <summary>
    /// TopTickBar Class
    /// </summary>
    internal class TopTickBar : TickBar
    {
        #region Attributs

        /// <summary>
        /// Scratch rectangle reused for every mark OnRender draws. Each branch resets its width,
        /// height and position before drawing, so the constructor's values are only a starting
        /// point.
        /// </summary>
        private Rect topTickRect;

        /// <summary>
        /// Rect is a struct, so the getter returns a copy. Changing the returned value does not
        /// move the field the renderer draws.
        /// </summary>
        public Rect TopTickRect
        {
            get { return this.topTickRect; }
            set { this.topTickRect = value; }
        }

        #endregion Attributs

        #region Public Dependency Properties

        public object MarkerText
        {
            get { return (object)GetValue(MarkerTextProperty); }
            set { SetValue(MarkerTextProperty, value); }
        }

        /// <summary>
        /// Used as a composite format string with the step number as argument {0}: "{0} d" gives "3
        /// d" for step 3. The empty default yields empty labels.
        /// </summary>
        public static readonly DependencyProperty MarkerTextProperty =
                DependencyProperty.Register("MarkerText",
                                            typeof(object),
                                            typeof(TopTickBar),
                                            new FrameworkPropertyMetadata(String.Empty, new PropertyChangedCallback(OnMarkerTextPropertyChanged)));

        /// <summary>
        /// The property is not registered with AffectsRender, so this callback requests the redraw
        /// itself.
        /// </summary>
        private static void OnMarkerTextPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var topTick = (TopTickBar)source;
            topTick.InvalidateVisual();
        }

        /// <summary>
        /// AffectsRender repaints only when a different collection is assigned; adding or removing
        /// items raises no property change. The metadata default is one collection shared by every
        /// instance that does not set its own.
        /// </summary>
        public static readonly DependencyProperty DateTicksProperty =
                DependencyProperty.Register("DateTicks",
                                            typeof(ObservableCollection<int>),
                                            typeof(TopTickBar),
                                            new FrameworkPropertyMetadata(new ObservableCollection<int>(), FrameworkPropertyMetadataOptions.AffectsRender, new PropertyChangedCallback(OnDateTicksPropertyChanged)));

        public ObservableCollection<int> DateTicks
        {
            get { return (ObservableCollection<int>)GetValue(DateTicksProperty); }
            set { SetValue(DateTicksProperty, value); }
        }

        private static void OnDateTicksPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
        }

        #endregion

        #region Constructors
        /// <summary>
        /// These sizes match the major-mark size used in OnRender.
        /// </summary>
        public TopTickBar()
        {

            topTickRect = new Rect();
            topTickRect.Width = 2;
            topTickRect.Height = 10; 
        }
        #endregion
        
        #region Override

        /// <summary>
        /// FindResource throws when a key is missing, so the brush resources "NormalText" and
        /// "SliderThumbTopAccentHover" must be resolvable from this element.
        /// </summary>
        protected override void OnRender(System.Windows.Media.DrawingContext dc)
        {
            Size size = new Size(this.ActualWidth, this.ActualHeight);

            // Step count across the range: Minimum 0, Maximum 10 and TickFrequency 1 give (int)10
            // + 1 = 11. The exact division then drops this back to 10, and the loop draws 11 marks
            // for i = 0..10. With Maximum 10.5 the division is not exact, so the count stays 11
            // and 12 marks are drawn.
            int nbTicks = (int)((this.Maximum - this.Minimum) / this.TickFrequency) + 1;
            if ((this.Maximum - this.Minimum) % this.TickFrequency == 0)
            {
                nbTicks--;
            }
            // Pixel spacing between consecutive marks. A 200-pixel-wide bar with range 10 and
            // frequency 1 places marks 20 pixels apart, so mark i sits at x = 20 * i.
            double resteTicks = (size.Width) * TickFrequency / (this.Maximum - this.Minimum);
                        
            string value = "";
            System.Windows.Media.FormattedText FtTickText = null;

            int i = 0;
            int j = 0;

            //draw a vertical tick for every step, a wider labelled one every 5 steps
            for (i = 0, j = nbTicks;i <= nbTicks; i++, j--)
            {
               
                // i counts from the left edge while j = nbTicks - i counts down, so every fifth
                // mark from the left is major. Its label and its DateTicks lookup both use j; with
                // 10 steps the labels read 10, 5 and 0 from left to right.
                if ((i % 5) == 0)
                {
                    this.topTickRect.Width = 2;
                    this.topTickRect.Height = 10;
                    // Subtracting half the width centres the mark on its position.
                    this.topTickRect.X = ((resteTicks * i) - (topTickRect.Width / 2));
                    this.topTickRect.Y = 0;
                    dc.DrawRectangle((Brush)FindResource("NormalText"), null, this.TopTickRect);
                    try
                    {
                        // string.Format throws FormatException when the text is not a valid format
                        // string, such as one with a lone brace. The catch then shows the text
                        // unchanged.
                        value = string.Format(this.MarkerText.ToString(), j);
                    
                    }
                    catch
                    {
                        value = this.MarkerText.ToString();
                    }
                    // The label's culture is fixed to fr-fr and its font to Arial at size 11,
                    // whatever the UI culture is.
                    FtTickText = new FormattedText(value, System.Globalization.CultureInfo.GetCultureInfo("fr-fr"), FlowDirection.LeftToRight, new Typeface("Arial"), 11, (Brush)FindResource("NormalText"));
                    // The label is centred horizontally on its mark and drawn 15 pixels above the
                    // bar's top edge, outside the bar's own bounds.
                    dc.DrawText(FtTickText, new Point((resteTicks * i) - FtTickText.Width / 2, -15));
                }
                else
                {
                    this.topTickRect.Width = 1;
                    this.topTickRect.Height = 10;
                    this.topTickRect.X = ((resteTicks * i) - (topTickRect.Width / 2));
                    this.topTickRect.Y = 0;
                    dc.DrawRectangle((Brush)FindResource("NormalText"), null, this.TopTickRect);                   
                }

                // Drawn after the regular mark, so the 4 by 12 accent rectangle covers it.
                // Membership is tested against j, the step count from the right end, not against
                // slider values.
                if (DateTicks.Contains(j))
                {
                    this.topTickRect.Width = 4;
                    this.topTickRect.Height = 12;
                    this.topTickRect.X = ((resteTicks * i) - (topTickRect.Width / 2));
                    this.topTickRect.Y = 0;
                    dc.DrawRectangle((Brush)FindResource("SliderThumbTopAccentHover"), null, TopTickRect);
                }
            }
                     
        }
        #endregion
    }
    
        /// <summary>
        /// BottomTickBar Class
        /// </summary>

        public class BottomTickBar : TickBar
        {
            #region Attributs

            /// <summary>
            /// Scratch rectangle for the accent marks. OnRender overwrites its size and position
            /// before each mark, so the constructor's 3 by 10 is only an initial value.
            /// </summary>
            private Rect bottomRedTickRect;

            public Rect BottomRedTickRect
            {
                get { return this.bottomRedTickRect; }
                set { this.bottomRedTickRect = value; }
            }

            #endregion

            #region Public Dependency Properties

            /// <summary>
            /// Same shared default and AffectsRender behaviour as the TopTickBar registration: only
            /// assigning a new collection repaints.
            /// </summary>
            public static readonly DependencyProperty DateTicksProperty =
                    DependencyProperty.Register("DateTicks",
                                                typeof(ObservableCollection<int>),
                                                typeof(BottomTickBar),
                                                new FrameworkPropertyMetadata(new ObservableCollection<int>(), FrameworkPropertyMetadataOptions.AffectsRender, new PropertyChangedCallback(OnDateTicksPropertyChanged)));

            public ObservableCollection<int> DateTicks
            {
                get { return (ObservableCollection<int>)GetValue(DateTicksProperty); }
                set { SetValue(DateTicksProperty, value); }
            }

            private static void OnDateTicksPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
            {
            }

            #endregion

            #region Constructors
            public BottomTickBar()
            {
                bottomRedTickRect = new Rect();
                bottomRedTickRect.Width = 3;
                bottomRedTickRect.Height = 10;
            }
            #endregion

            #region Override
            /// <summary>
            /// Uses the same step count and spacing as TopTickBar.OnRender. Accent marks therefore
            /// line up with the top bar's marks when both bars share width, Minimum, Maximum and
            /// TickFrequency.
            /// </summary>
            protected override void OnRender(System.Windows.Media.DrawingContext dc)
            {
                Size size = new Size(this.ActualWidth, this.ActualHeight);

                int nbTicks = (int)((this.Maximum - this.Minimum) / this.TickFrequency) + 1;
                if ((this.Maximum - this.Minimum) % this.TickFrequency == 0)
                {
                    nbTicks--;
                }
                double resteTicks = (size.Width) * TickFrequency / (this.Maximum - this.Minimum);

                int i = 0;
                int j = 0;

                //draw a vertical red tick every time a new date appear
                for (i = 0, j = nbTicks; i <= nbTicks; i++, j--)
                {
                    // Only steps listed in DateTicks get a mark, so an empty collection draws
                    // nothing. j counts down as in TopTickBar, so the value 0 marks the right end.
                    if (DateTicks.Contains(j))
                    { 
                        this.bottomRedTickRect.Width = 4;
                        this.bottomRedTickRect.Height = 12;
                        this.bottomRedTickRect.X = ((resteTicks * i) - (bottomRedTickRect.Width / 2));
                        // A Y of -8 with height 12 spans from 8 pixels above the bar's top edge to
                        // 4 pixels into the bar.
                        this.bottomRedTickRect.Y = -8;
                        dc.DrawRectangle((Brush)FindResource("SliderThumbTopAccentHover"), null, this.BottomRedTickRect);
                    }
                }

            }
            #endregion
        }

        #region SliderCustom Implementation

        public class SliderCustom : Slider
        {


            /// <summary>
            /// These private registrations hold the two template parts found in OnApplyTemplate, so
            /// the collection handler can reach them.
            /// </summary>
            private static readonly DependencyProperty TicksBarHautProperty =
                    DependencyProperty.Register("TicksBarHaut",
                                                typeof(object),
                                                typeof(SliderCustom),
                                                new FrameworkPropertyMetadata(null));

            private static readonly DependencyProperty TicksBarBasProperty =
                    DependencyProperty.Register("TicksBarBas",
                                                typeof(object),
                                                typeof(SliderCustom),
                                                new FrameworkPropertyMetadata(null));

            public static readonly DependencyProperty MarkerTextProperty =
                    DependencyProperty.Register("MarkerText",
                                                typeof(object),
                                                typeof(SliderCustom),
                                                new FrameworkPropertyMetadata(String.Empty));
            /// <summary>
            /// No AffectsRender here; item changes reach the bars through
            /// DateTicksCollection_Changed instead.
            /// </summary>
            public static readonly DependencyProperty DateTicksProperty =
                    DependencyProperty.Register("DateTicks",
                                                typeof(ObservableCollection<int>),
                                                typeof(SliderCustom),
                                                new FrameworkPropertyMetadata(new ObservableCollection<int>(), new PropertyChangedCallback(OnDateTicksPropertyChanged)));
            

           #region Private Dependency Properties

            private object TicksBarHaut
            {
                get { return GetValue(TicksBarHautProperty); }
                set { SetValue(TicksBarHautProperty, value); }
            }

            private object TicksBarBas
            {
                get { return GetValue(TicksBarBasProperty); }
                set { SetValue(TicksBarBasProperty, value); }
            }
            
                                  
            public object MarkerText
            {
                get { return (object)GetValue(MarkerTextProperty); }
                set { SetValue(MarkerTextProperty, value); }
            }

            public ObservableCollection<int> DateTicks
            {
                get { return (ObservableCollection<int>)GetValue(DateTicksProperty); }
                set { SetValue(DateTicksProperty, value); }
            }

            private static void OnDateTicksPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
            {
            }
           
            #endregion

            #region Constructors
            public SliderCustom()
            {
                // SetCurrentValue gives each slider its own collection rather than the metadata
                // default shared by all instances. It keeps the value's source, so a style or
                // binding can still supply a different collection.
                SetCurrentValue(DateTicksProperty, new ObservableCollection<int>());
            }

            #endregion

            /// <summary>
            /// Item changes do not trigger AffectsRender, so both bars are told to repaint here.
            /// Both template parts must exist by the time items change.
            /// </summary>
            private void DateTicksCollection_Changed(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
            {
                ((TopTickBar)TicksBarHaut).InvalidateVisual();
                ((BottomTickBar)TicksBarBas).InvalidateVisual();

            }
           
            public override void OnApplyTemplate()
            {
                TopTickBar topTick;
                BottomTickBar bottomTick;
                base.OnApplyTemplate();

                // These are direct casts: a part with the right name but another type throws
                // InvalidCastException, while a missing part yields null.
                topTick = (TopTickBar)GetTemplateChild("TopTick");
                bottomTick = (BottomTickBar)GetTemplateChild("BottomTick");

                TicksBarHaut = topTick;
                TicksBarBas = bottomTick;
                
                // Subscribes to the collection held at this moment. A collection assigned to
                // DateTicks later is not watched, since OnDateTicksPropertyChanged does nothing.
                DateTicks.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(DateTicksCollection_Changed);
            }
        }

        #endregion

}
