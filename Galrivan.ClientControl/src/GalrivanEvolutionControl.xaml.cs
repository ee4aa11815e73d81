/*
 * A WPF user control that lets the user pick a reference date with a date picker and then move
 * back from it with a slider, where slider value N selects the date N days before the reference
 * date. Dependency properties hold the reference, selected and maximum dates and a list of dates,
 * and the slider's tick marks are rebuilt from that list for the 30 days up to the reference date.
 * Applying a reference date resets the slider to zero, makes the selected date equal to it and
 * raises the bubbling SelectedDateChange and ReferenceDateChange routed events, in that order.
 * button1_Click applies today's date, clamped to DateMax.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;


namespace Galrivan.ClientControl
{
    public partial class GalrivanEvolutionControl : UserControl
    {
        public GalrivanEvolutionControl()
        {
            // Gives each instance its own collection instead of the single ObservableCollection in
            // the metadata default, which all instances would otherwise share; the value change
            // also runs OnDatesPropertyChanged, so the new collection is subscribed to.
            this.SetCurrentValue(DatesProperty, new ObservableCollection<DateTime>());
            this.InitializeComponent();
        }

        #region Properties et DependencyProperty

        /// <summary>
        /// DateTime.Today is read once, when the type's static fields initialize, so this default
        /// is that date for every instance created afterwards.
        /// </summary>
        public static readonly DependencyProperty SelectedDateProperty = DependencyProperty.Register(
            nameof(SelectedDate), typeof(DateTime), typeof(GalrivanEvolutionControl), new FrameworkPropertyMetadata(DateTime.Today));

        public static readonly DependencyProperty ReferenceDateProperty = DependencyProperty.Register(
            nameof(ReferenceDate), typeof(DateTime), typeof(GalrivanEvolutionControl), new FrameworkPropertyMetadata(DateTime.Today));

        public static readonly DependencyProperty DatesProperty = DependencyProperty.Register(
								"Dates", typeof(IList<DateTime>), typeof(GalrivanEvolutionControl), new FrameworkPropertyMetadata(new ObservableCollection<DateTime>(), new PropertyChangedCallback(OnDatesPropertyChanged)));

        /// <summary>
        /// With the default of DateTime.MaxValue no date can exceed the maximum, so clamping only
        /// happens once a caller sets DateMax.
        /// </summary>
        public static readonly DependencyProperty DateMaxProperty = DependencyProperty.Register(
            nameof(DateMax), typeof(DateTime), typeof(GalrivanEvolutionControl), new FrameworkPropertyMetadata(DateTime.MaxValue, new PropertyChangedCallback(OnDateMaxPropertyChanged)));

        public static readonly DependencyProperty TodayButtonTextProperty = DependencyProperty.Register(
            nameof(TodayButtonText), typeof(object), typeof(GalrivanEvolutionControl), new FrameworkPropertyMetadata(string.Empty));

        public static readonly DependencyProperty SelectDateTitleProperty = DependencyProperty.Register(
            nameof(SelectDateTitle), typeof(object), typeof(GalrivanEvolutionControl), new FrameworkPropertyMetadata(string.Empty));

        public static readonly DependencyProperty MarkerTextProperty = DependencyProperty.Register(
            nameof(MarkerText), typeof(object), typeof(GalrivanEvolutionControl), new FrameworkPropertyMetadata(string.Empty));

        /// <summary>
        /// The registered names differ from the CLR event names below; handlers attached in XAML
        /// must use these names.
        /// </summary>
        public static readonly RoutedEvent ReferenceDateEvent = EventManager.RegisterRoutedEvent("ReferenceDateChange", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(GalrivanEvolutionControl));

        public static readonly RoutedEvent SelectedDateEvent = EventManager.RegisterRoutedEvent("SelectedDateChange", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(GalrivanEvolutionControl));

        public static readonly RoutedEvent DateMaxChangedEvent = EventManager.RegisterRoutedEvent("DateMaxChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(GalrivanEvolutionControl));

        public DateTime SelectedDate
        {
            get => (DateTime)this.GetValue(SelectedDateProperty);
            set { this.SetValue(SelectedDateProperty, value); }
        }

        public DateTime ReferenceDate
        {
            get => (DateTime)this.GetValue(ReferenceDateProperty);
            set { this.SetValue(ReferenceDateProperty, value); }
        }

        public IList<DateTime> Dates
        {
            get => (IList<DateTime>)this.GetValue(DatesProperty);
            set { this.SetValue(DatesProperty, value); }
        }

        public DateTime DateMax
        {
            get => (DateTime)this.GetValue(DateMaxProperty);
            set { this.SetValue(DateMaxProperty, value); }
        }

        private void Register()
        {
            // Only collections that raise CollectionChanged trigger tick rebuilding; a plain list
            // is read only when UpdateTicks runs for another reason.
            if (Dates != null && Dates is INotifyCollectionChanged)
            {
                var col = Dates as INotifyCollectionChanged;
                col.CollectionChanged += collection_CollectionChanged;
            }
        }

        private void collection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateTicks();
        }

        public object TodayButtonText
        {
            get { return GetValue(TodayButtonTextProperty); }
            set { SetValue(TodayButtonTextProperty, value); }
        }

        public object SelectDateTitle
        {
            get { return GetValue(SelectDateTitleProperty); }
            set { SetValue(SelectDateTitleProperty, value); }
        }

        public object MarkerText
        {
            get { return GetValue(MarkerTextProperty); }
            set { SetValue(MarkerTextProperty, value); }
        }

        // Provide CLR accessors for the event
        public event RoutedEventHandler ReferenceDateChanged
        {
            add { this.AddHandler(ReferenceDateEvent, value); }
            remove { this.RemoveHandler(ReferenceDateEvent, value); }
        }

        // Provide CLR accessors for the event
        public event RoutedEventHandler SelectedDateChanged
        {
            add { this.AddHandler(SelectedDateEvent, value); }
            remove { this.RemoveHandler(SelectedDateEvent, value); }
        }

        // Provide CLR accessors for the event
        public event RoutedEventHandler DateMaxChanged
        {
            add { this.AddHandler(DateMaxChangedEvent, value); }
            remove { this.RemoveHandler(DateMaxChangedEvent, value); }
        }

        #endregion

        /// <summary>
        /// Does nothing while the picker is empty. Resetting the slider first makes
        /// OnSelectedDateChange compute ReferenceDate minus zero days, so the selected date equals
        /// the new reference date.
        /// </summary>
        public void OnReferenceDateChange(object sender, RoutedEventArgs e)
        {
            if (!EvolutionDatePicker.SelectedDate.HasValue)
            {
                return;
            }
            ReferenceDate = EvolutionDatePicker.SelectedDate.Value;
            this.EvolutionSlider.Value = 0;
            this.SelectedDate = ReferenceDate;
            this.OnSelectedDateChange(this, null);
            this.UpdateTicks();
            this.RaiseEvent(new RoutedEventArgs(ReferenceDateEvent));
        }

        /// <summary>
        /// Writes the picker rather than ReferenceDate, so ReferenceDate only follows once
        /// OnReferenceDateChange reads the picker.
        /// </summary>
        private void CheckMaxDate()
        {
            if (ReferenceDate > DateMax)
            {
                EvolutionDatePicker.SelectedDate = DateMax;
            }
        }

        private static void OnDateMaxPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var evolutionControl = source as GalrivanEvolutionControl;
            evolutionControl?.CheckMaxDate();
        }

        private static void OnDatesPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var evolutionControl = source as GalrivanEvolutionControl;
            evolutionControl?.Register();
        }

        private void UpdateTicks()
        {
            EvolutionSlider.DateTicks.Clear();
            // Tick values are day offsets back from ReferenceDate, from 30 down to 0; for example,
            // a reference date of 10 March and a list containing 8 March adds tick 2. Contains
            // compares whole DateTime values, so a listed date only matches when its time part
            // also equals the reference date's.
            for (var i = 30; i >= 0; i--)
            {
                if (Dates != null && Dates.Contains(ReferenceDate.AddDays(i * -1)))
                {
                    EvolutionSlider.DateTicks.Add(i);
                }
            }
        }

        // ReSharper disable once UnusedParameter.Local
        private void OnSelectedDateChange(object sender, System.Windows.Input.MouseButtonEventArgs mouseButtonEventArgs)
        {
            // The slider value is subtracted as a number of days; for example, value 5 with
            // reference date 10 March selects 5 March, and a fractional value would leave a time
            // part in the result.
            SelectedDate = ReferenceDate.AddDays(EvolutionSlider.Value * -1);
            this.RaiseEvent(new RoutedEventArgs(SelectedDateEvent));
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            // Date strips the time, so today's date at midnight is used, then lowered to DateMax
            // if it lies beyond it.
            ReferenceDate = DateTime.Now.Date;
            if (ReferenceDate > DateMax)
            {
                ReferenceDate = DateMax;
            }
            SelectedDate = ReferenceDate;
            EvolutionDatePicker.SelectedDate = ReferenceDate;
            // OnReferenceDateChange reads the date back from the picker set just above, so the
            // picker must be written before this call.
            OnReferenceDateChange(this, null);
        }
    }
}
