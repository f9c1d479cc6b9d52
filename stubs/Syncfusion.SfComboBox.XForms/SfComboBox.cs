// Stand-in for Syncfusion's SfComboBox (not served here): shows its choices as a Xamarin.Forms Picker; a choice
// (in the Picker or set by code) updates SelectedItem, SelectedValue and Text and raises SelectionChanged.
using System;
using System.Collections;
using System.Linq;
using Xamarin.Forms;

namespace Syncfusion.XForms.ComboBox
{
    public class SfComboBox : ContentView
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(
            nameof(Text), typeof(string), typeof(SfComboBox), string.Empty);

        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(
            nameof(SelectedItem), typeof(object), typeof(SfComboBox), null,
            propertyChanged: (b, o, n) => ((SfComboBox)b).OnSelectedItemChanged(n));

        public static readonly BindableProperty SelectedValueProperty = BindableProperty.Create(
            nameof(SelectedValue), typeof(object), typeof(SfComboBox), null,
            propertyChanged: (b, o, n) => ((SfComboBox)b).SelectedItem = n);

        /// <summary>
        /// A Picker offers no text to type in or filter by, whereas Syncfusion's SfComboBox can be
        /// made editable and can filter its list as the user types.
        /// </summary>
        readonly Picker _picker = new Picker();
        IEnumerable _source;
        bool _updating;

        public SfComboBox()
        {
            _picker.SelectedIndexChanged += OnPickerSelectedIndexChanged;
            Content = _picker;
        }

        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

        /// <summary>The choices; the Picker shows each one's text.</summary>
        public IEnumerable ComboBoxSource
        {
            get => _source;
            set
            {
                _source = value;
                _updating = true;
                _picker.ItemsSource = value?.Cast<object>().ToList();
                _picker.SelectedIndex = IndexOf(SelectedItem);
                _updating = false;
            }
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        /// <summary>The selected item itself (no value path).</summary>
        public object SelectedValue
        {
            get => GetValue(SelectedValueProperty);
            set => SetValue(SelectedValueProperty, value);
        }

        int IndexOf(object item)
        {
            return item == null || _picker.ItemsSource == null ? -1 : _picker.ItemsSource.IndexOf(item);
        }

        void OnPickerSelectedIndexChanged(object sender, EventArgs e)
        {
            if (!_updating && _picker.SelectedIndex >= 0)
            {
                SelectedItem = _picker.SelectedItem;
            }
        }

        void OnSelectedItemChanged(object item)
        {
            _updating = true;
            _picker.SelectedIndex = IndexOf(item);
            _updating = false;
            SelectedValue = item;
            Text = item?.ToString() ?? string.Empty;
            SelectionChanged?.Invoke(this, new SelectionChangedEventArgs(item));
        }
    }

    public class SelectionChangedEventArgs : EventArgs
    {
        public SelectionChangedEventArgs(object value)
        {
            Value = value;
        }

        public object Value { get; }
    }
}
