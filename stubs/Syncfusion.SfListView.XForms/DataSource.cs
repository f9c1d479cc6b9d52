// Stand-in for Syncfusion's DataSource (not served here): the grouping and filtering behind the
// SfListView stand-in. Only what the app calls: GroupDescriptors (PropertyName, a property path
// read on each item), Filter, RefreshFilter and Items.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;

namespace Syncfusion.DataSource
{
    public class GroupDescriptor
    {
        /// <summary>Property path read on each item, e.g. "Departement" or "BindingContext.EndTime".</summary>
        public string PropertyName { get; set; }
    }

    /// <summary>One group: its key and its items, in source order. The header's BindingContext.</summary>
    public class GroupResult
    {
        internal GroupResult(object key)
        {
            Key = key;
        }

        public object Key { get; }

        public IList<object> Items { get; } = new List<object>();
    }

    public class DataSource
    {
        private IEnumerable _source;

        public DataSource()
        {
            GroupDescriptors.CollectionChanged += (sender, e) => Refresh();
        }

        public ObservableCollection<GroupDescriptor> GroupDescriptors { get; } = new ObservableCollection<GroupDescriptor>();

        /// <summary>Items kept when it answers true; all items when null. Applied by RefreshFilter.</summary>
        public Predicate<object> Filter { get; set; }

        /// <summary>The items the filter keeps, in source order.</summary>
        public IList<object> Items { get; private set; } = new List<object>();

        /// <summary>Groups in order of first appearance of their key; null without GroupDescriptors.</summary>
        internal IList<GroupResult> Groups { get; private set; }

        internal event EventHandler Changed;

        internal IEnumerable Source
        {
            get { return _source; }
            set
            {
                _source = value;
                Refresh();
            }
        }

        public void RefreshFilter()
        {
            Refresh();
        }

        internal void Refresh()
        {
            var items = new List<object>();
            if (_source != null)
            {
                foreach (var item in _source)
                {
                    if (Filter == null || Filter(item))
                    {
                        items.Add(item);
                    }
                }
            }
            Items = items;

            Groups = null;
            if (GroupDescriptors.Count > 0)
            {
                // Only the first descriptor is used: the app never sets more than one.
                var path = GroupDescriptors[0].PropertyName;
                var groups = new List<GroupResult>();
                foreach (var item in items)
                {
                    var key = ReadPath(item, path);
                    var group = groups.Find(g => Equals(g.Key, key));
                    if (group == null)
                    {
                        group = new GroupResult(key);
                        groups.Add(group);
                    }
                    group.Items.Add(item);
                }
                Groups = groups;
            }

            Changed?.Invoke(this, EventArgs.Empty);
        }

        private static object ReadPath(object item, string path)
        {
            var value = item;
            foreach (var name in (path ?? "").Split('.'))
            {
                if (value == null)
                {
                    return null;
                }
                var property = value.GetType().GetRuntimeProperty(name);
                value = property?.GetValue(value);
            }
            return value;
        }
    }
}
