// Stand-in for Syncfusion's SfListView (not served here): a list that groups and filters its
// items through its DataSource and lays out one row per item from its templates, each row
// tappable. Content is a StackLayout (Spacing 0): for each group, a header made from
// GroupHeaderTemplate (BindingContext: the GroupResult) then the group's rows; without grouping,
// just the rows. A row is a ContentView (BindingContext: the item) holding the ItemTemplate's
// view, with one TapGestureRecognizer whose Command raises ItemTapped for the item.
using System;
using System.Collections;
using System.Collections.Specialized;
using Xamarin.Forms;

namespace Syncfusion.ListView.XForms
{
    public enum AutoFitMode
    {
        None,
        DynamicHeight
    }

    public class ItemTappedEventArgs : EventArgs
    {
        public ItemTappedEventArgs(object itemData)
        {
            ItemData = itemData;
        }

        public object ItemData { get; }
    }

    public class SfListView : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(
            nameof(ItemsSource), typeof(IEnumerable), typeof(SfListView), null,
            propertyChanged: (bindable, oldValue, newValue) => ((SfListView)bindable).OnItemsSourceChanged(oldValue, newValue));

        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(
            nameof(ItemTemplate), typeof(DataTemplate), typeof(SfListView), null,
            propertyChanged: (bindable, oldValue, newValue) => ((SfListView)bindable).LayOutRows());

        public static readonly BindableProperty GroupHeaderTemplateProperty = BindableProperty.Create(
            nameof(GroupHeaderTemplate), typeof(DataTemplate), typeof(SfListView), null,
            propertyChanged: (bindable, oldValue, newValue) => ((SfListView)bindable).LayOutRows());

        private readonly Command _tapCommand;
        private bool _refreshPending;

        public SfListView()
        {
            _tapCommand = new Command(item => ItemTapped?.Invoke(this, new ItemTappedEventArgs(item)));
            DataSource = new Syncfusion.DataSource.DataSource();
            DataSource.Changed += (sender, e) => LayOutRows();
            LayOutRows();
        }

        public event EventHandler<ItemTappedEventArgs> ItemTapped;

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public DataTemplate ItemTemplate
        {
            get { return (DataTemplate)GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }

        public DataTemplate GroupHeaderTemplate
        {
            get { return (DataTemplate)GetValue(GroupHeaderTemplateProperty); }
            set { SetValue(GroupHeaderTemplateProperty, value); }
        }

        /// <summary>Groups, filter and Items of the shown list.</summary>
        public Syncfusion.DataSource.DataSource DataSource { get; }

        // Set by the XAML; kept only, no effect here.
        public Color SelectionBackgroundColor { get; set; }

        public bool IsStickyGroupHeader { get; set; }

        public AutoFitMode AutoFitMode { get; set; }

        public void RefreshView()
        {
            LayOutRows();
        }

        private void OnItemsSourceChanged(object oldValue, object newValue)
        {
            if (oldValue is INotifyCollectionChanged oldCollection)
            {
                oldCollection.CollectionChanged -= OnSourceCollectionChanged;
            }
            if (newValue is INotifyCollectionChanged newCollection)
            {
                newCollection.CollectionChanged += OnSourceCollectionChanged;
            }
            DataSource.Source = (IEnumerable)newValue;
        }

        private void OnSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // A load adds its items one by one: the list is refreshed once, after the batch, on
            // the main thread; at once when there is no platform to post to.
            if (_refreshPending)
            {
                return;
            }
            _refreshPending = true;
            try
            {
                Device.BeginInvokeOnMainThread(RefreshAfterChange);
            }
            catch (InvalidOperationException)
            {
                RefreshAfterChange();
            }
        }

        private void RefreshAfterChange()
        {
            _refreshPending = false;
            DataSource.Refresh();
        }

        private void LayOutRows()
        {
            var stack = new StackLayout { Spacing = 0 };
            if (DataSource.Groups == null)
            {
                foreach (var item in DataSource.Items)
                {
                    stack.Children.Add(CreateRow(item));
                }
            }
            else
            {
                foreach (var group in DataSource.Groups)
                {
                    if (GroupHeaderTemplate != null)
                    {
                        var header = CreateView(GroupHeaderTemplate);
                        header.BindingContext = group;
                        stack.Children.Add(header);
                    }
                    foreach (var item in group.Items)
                    {
                        stack.Children.Add(CreateRow(item));
                    }
                }
            }
            Content = stack;
        }

        private View CreateRow(object item)
        {
            var row = new ContentView
            {
                BindingContext = item,
                Content = ItemTemplate == null ? null : CreateView(ItemTemplate)
            };
            row.GestureRecognizers.Add(new TapGestureRecognizer { Command = _tapCommand, CommandParameter = item });
            return row;
        }

        private static View CreateView(DataTemplate template)
        {
            var content = template.CreateContent();
            return content is ViewCell cell ? cell.View : (View)content;
        }
    }
}
