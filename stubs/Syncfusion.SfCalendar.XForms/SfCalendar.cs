// Stand-in for Syncfusion's SfCalendar (not served here): shows the displayed month, buttons to change month
// and one button per day holding events (with their count); tapping a day selects it.
using System;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace Syncfusion.SfCalendar.XForms
{
    public class SfCalendar : ContentView
    {
        static readonly CultureInfo French = new CultureInfo("fr-FR");

        public static readonly BindableProperty DataSourceProperty = BindableProperty.Create(
            nameof(DataSource), typeof(CalendarEventCollection), typeof(SfCalendar), null,
            propertyChanged: (b, o, n) => ((SfCalendar)b).OnDataSourceChanged((CalendarEventCollection)o, (CalendarEventCollection)n));

        public static readonly BindableProperty SelectedDateProperty = BindableProperty.Create(
            nameof(SelectedDate), typeof(DateTime?), typeof(SfCalendar), null,
            propertyChanged: (b, o, n) => ((SfCalendar)b).SelectionChanged?.Invoke(b, new SelectionChangedEventArgs()),
            defaultValueCreator: b => (DateTime?)DateTime.Today);

        readonly Label _monthLabel = new Label();
        readonly StackLayout _layout;
        bool _shown;

        public SfCalendar()
        {
            DisplayDate = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
            var previous = new Button { Text = "◀ Mois précédent" };
            previous.Clicked += (s, e) => MoveToMonth(DisplayDate.AddMonths(-1));
            var next = new Button { Text = "Mois suivant ▶" };
            next.Clicked += (s, e) => MoveToMonth(DisplayDate.AddMonths(1));
            _layout = new StackLayout { Children = { _monthLabel, previous, next } };
            Content = _layout;
            Rebuild();
        }

        public event EventHandler<MonthChangedEventArgs> MonthChanged;

        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

        public CalendarEventCollection DataSource
        {
            get => (CalendarEventCollection)GetValue(DataSourceProperty);
            set => SetValue(DataSourceProperty, value);
        }

        public DateTime? SelectedDate
        {
            get => (DateTime?)GetValue(SelectedDateProperty);
            set => SetValue(SelectedDateProperty, value);
        }

        /// <summary>First day of the month shown.</summary>
        public DateTime DisplayDate { get; private set; }

        public void ClearSelection()
        {
            SelectedDate = null;
        }

        /// <summary>The first display raises MonthChanged for the month shown.</summary>
        protected override void OnParentSet()
        {
            base.OnParentSet();
            if (Parent != null && !_shown)
            {
                _shown = true;
                MonthChanged?.Invoke(this, new MonthChangedEventArgs(DisplayDate));
            }
        }

        void MoveToMonth(DateTime month)
        {
            DisplayDate = month;
            Rebuild();
            MonthChanged?.Invoke(this, new MonthChangedEventArgs(DisplayDate));
        }

        void OnDataSourceChanged(CalendarEventCollection oldSource, CalendarEventCollection newSource)
        {
            if (oldSource != null)
            {
                oldSource.CollectionChanged -= OnEventsChanged;
            }
            if (newSource != null)
            {
                newSource.CollectionChanged += OnEventsChanged;
            }
            Rebuild();
        }

        void OnEventsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Rebuild();
        }

        /// <summary>Month label, then one button per day of the displayed month holding events.</summary>
        void Rebuild()
        {
            _monthLabel.Text = DisplayDate.ToString("MMMM yyyy", French);
            while (_layout.Children.Count > 3)
            {
                _layout.Children.RemoveAt(3);
            }
            if (DataSource == null)
            {
                return;
            }

            // Syncfusion's SfCalendar draws a grid of every day of the month and lets any day be
            // selected, but this stub gives a button only to days that hold events in the
            // displayed month, so a day without events cannot be selected by tapping.
            var days = DataSource
                .Where(ev => ev.StartTime.Year == DisplayDate.Year && ev.StartTime.Month == DisplayDate.Month)
                .GroupBy(ev => ev.StartTime.Date)
                .OrderBy(g => g.Key);
            foreach (var day in days)
            {
                DateTime date = day.Key;
                var button = new Button { Text = date.ToString("d MMMM", French) + " (" + day.Count() + ")" };
                button.Clicked += (s, e) => SelectedDate = date;
                _layout.Children.Add(button);
            }
        }
    }
}
