// Stand-in for Syncfusion SfCalendar (Syncfusion.SfCalendar.XForms): a month line listing the
// selectable days, a Xamarin.Forms DatePicker to choose the selected date (blackout dates and
// dates outside MinDate/MaxDate are refused) and the selected date's inline events.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using Syncfusion.XForms.Internals;
using Xamarin.Forms;

namespace Syncfusion.SfCalendar.XForms
{
    public enum SelectionMode { SingleSelection, MultiSelection, RangeSelection }
    public enum ViewMode { MonthView, YearView }
    public enum BlackoutDatesViewMode { Normal, Stripes }

    public class CalendarInlineEvent
    {
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public string Subject { get; set; }
        public Color Color { get; set; }

        public override string ToString() => Subject;
    }

    public class CalendarEventCollection : ObservableCollection<CalendarInlineEvent>
    {
    }

    public class MonthViewSettings
    {
        /// <summary>Builds each inline event of the selected date (BindingContext = the CalendarInlineEvent).</summary>
        public DataTemplate InlineItemTemplate { get; set; }
        /// <summary>
        /// None of these color and font settings is ever read here, while the real month view
        /// paints blackout, selection, today and day-header cells with them.
        /// </summary>
        public Color BlackoutColor { get; set; }
        public Color DateSelectionColor { get; set; }
        public Color TodaySelectionTextColor { get; set; }
        public Color TodayTextColor { get; set; }
        public Color TodaySelectionBackgroundColor { get; set; }
        public Color TodayBorderColor { get; set; }
        public Color DayHeaderBackgroundColor { get; set; }
        public double DayHeaderFontSize { get; set; }
    }

    public class SfCalendar : ContentView
    {
        static BindableProperty Create<T>(string name, T defaultValue = default) =>
            BindableProperty.Create(name, typeof(T), typeof(SfCalendar), defaultValue, propertyChanged: (b, o, n) => ((SfCalendar)b).Changed(o, n));

        public static readonly BindableProperty DataSourceProperty = Create<CalendarEventCollection>(nameof(DataSource));
        public static readonly BindableProperty SelectedDateProperty = BindableProperty.Create(nameof(SelectedDate), typeof(DateTime?), typeof(SfCalendar), null, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((SfCalendar)b).SelectedDateChanged());
        public static readonly BindableProperty MinDateProperty = Create(nameof(MinDate), DateTime.MinValue);
        public static readonly BindableProperty MaxDateProperty = Create(nameof(MaxDate), DateTime.MaxValue);
        public static readonly BindableProperty BlackoutDatesProperty = Create<IList<DateTime>>(nameof(BlackoutDates));

        readonly Label month = new Label();
        readonly DatePicker picker = new DatePicker();
        readonly StackLayout events = new StackLayout { Spacing = 0 };
        // While nobody has chosen a date, the first selectable date is selected (and re-chosen as
        // the data changes), so the picker never starts on a date that could not be entered again.
        bool autoSelected, autoSelecting, rendering, showInlineEvents, enableDatesInPast = true;
        MonthViewSettings monthViewSettings;
        CultureInfo locale;

        public SfCalendar()
        {
            picker.DateSelected += (s, e) => Choose(e.NewDate);
            Content = new StackLayout { Children = { month, picker, events } };
            Rebuild();
        }

        public CalendarEventCollection DataSource { get => (CalendarEventCollection)GetValue(DataSourceProperty); set => SetValue(DataSourceProperty, value); }
        public MonthViewSettings MonthViewSettings { get => monthViewSettings; set { monthViewSettings = value; Rebuild(); } }
        public DateTime? SelectedDate { get => (DateTime?)GetValue(SelectedDateProperty); set => SetValue(SelectedDateProperty, value); }
        public DateTime MinDate { get => (DateTime)GetValue(MinDateProperty); set => SetValue(MinDateProperty, value); }
        public DateTime MaxDate { get => (DateTime)GetValue(MaxDateProperty); set => SetValue(MaxDateProperty, value); }
        public IList<DateTime> BlackoutDates { get => (IList<DateTime>)GetValue(BlackoutDatesProperty); set => SetValue(BlackoutDatesProperty, value); }
        public CultureInfo Locale { get => locale; set { locale = value; Rebuild(); } }
        public bool ShowInlineEvents { get => showInlineEvents; set { showInlineEvents = value; Rebuild(); } }
        public bool EnableDatesInPast { get => enableDatesInPast; set { enableDatesInPast = value; Rebuild(); } }
        /// <summary>
        /// SelectionMode, ViewMode, BlackoutDatesViewMode and the Show flags are only stored: the
        /// picker always selects a single date and no year view, header or leading and trailing
        /// days are drawn, while the real calendar also supports multi and range selection and
        /// shows these parts per the flags.
        /// </summary>
        public SelectionMode SelectionMode { get; set; }
        public ViewMode ViewMode { get; set; }
        public BlackoutDatesViewMode BlackoutDatesViewMode { get; set; }
        public bool ShowLeadingAndTrailingDays { get; set; } = true;
        public bool ShowYearView { get; set; } = true;
        public bool ShowHeader { get; set; } = true;

        // A date can be selected when within MinDate..MaxDate, not blacked out and not past (unless EnableDatesInPast).
        bool IsSelectable(DateTime date)
        {
            date = date.Date;
            return date >= MinDate.Date && date <= MaxDate.Date && (EnableDatesInPast || date >= DateTime.Today)
                && !(BlackoutDates?.Any(d => d.Date == date) ?? false);
        }

        void Changed(object oldValue, object newValue)
        {
            if (oldValue is INotifyCollectionChanged oldCollection)
                oldCollection.CollectionChanged -= OnCollectionChanged;
            if (newValue is INotifyCollectionChanged newCollection)
                newCollection.CollectionChanged += OnCollectionChanged;
            Rebuild();
        }

        void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => Rebuild();

        void SelectedDateChanged()
        {
            if (!autoSelecting)
                autoSelected = false;
            Rebuild();
        }

        void Choose(DateTime date)
        {
            if (rendering)
                return;
            if (IsSelectable(date))
                SelectedDate = date.Date;
            else
                picker.Date = SelectedDate ?? DateTime.Today;
        }

        void Rebuild() => ViewFactory.OnMainThread(Build);

        void Build()
        {
            if (SelectedDate == null || autoSelected)
            {
                var first = FirstSelectable();
                if (first != SelectedDate)
                {
                    autoSelected = autoSelecting = true;
                    SelectedDate = first;
                    autoSelecting = false;
                    return;
                }
            }
            var shown = SelectedDate ?? DateTime.Today;
            var culture = Locale ?? CultureInfo.CurrentCulture;
            var start = new DateTime(shown.Year, shown.Month, 1);
            var days = Enumerable.Range(0, DateTime.DaysInMonth(shown.Year, shown.Month)).Select(i => start.AddDays(i)).Where(IsSelectable).ToList();
            month.Text = start.ToString("Y", culture) + ": " + (days.Any() ? string.Join(" ", days.Select(d => d.Day)) : "-");
            rendering = true;
            picker.Date = shown;
            rendering = false;
            events.Children.Clear();
            if (!ShowInlineEvents || SelectedDate == null || DataSource == null)
                return;
            foreach (var e in DataSource.Where(e => e.StartTime.Date == shown.Date).OrderBy(e => e.StartTime))
                events.Children.Add(ViewFactory.Create(MonthViewSettings?.InlineItemTemplate, e, this));
        }

        DateTime? FirstSelectable()
        {
            var day = (MinDate.Date > DateTime.Today ? MinDate : DateTime.Today).Date;
            for (var i = 0; i < 3660 && day <= MaxDate.Date; i++, day = day.AddDays(1))
                if (IsSelectable(day))
                    return day;
            return null;
        }
    }
}
