// Stand-in for Syncfusion.DataSource.Portable: the DataSource behind SfListView, which sorts the
// list's items by its SortDescriptors (the list views add one in code) and groups them by its
// GroupDescriptors (Views/ReportListView.xaml, Views/ProductFormView.2.xaml.cs). DisplayItems is
// what the list shows: each group's header (a GroupResult) followed by the group's items.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace Syncfusion.DataSource
{
    public enum ListSortDirection
    {
        Ascending,
        Descending
    }

    public class SortDescriptor
    {
        public string PropertyName { get; set; }

        public ListSortDirection Direction { get; set; }
    }

    public class GroupDescriptor
    {
        public string PropertyName { get; set; }

        /// <summary>Gives an item's group key; without it the key is the value of PropertyName.</summary>
        public Func<object, object> KeySelector { get; set; }

        internal object KeyOf(object item)
        {
            return KeySelector != null ? KeySelector(item) : DataSource.ValueOf(item, PropertyName);
        }
    }

    /// <summary>The header entry of one group in DisplayItems.</summary>
    public class GroupResult
    {
        internal GroupResult(object key, int level, IList<object> items)
        {
            Key = key;
            Level = level;
            Items = items;
        }

        public object Key { get; }

        public int Level { get; }

        public IList<object> Items { get; }

        public override string ToString()
        {
            return Convert.ToString(Key);
        }
    }

    public class DataSource
    {
        private IEnumerable source;

        public DataSource()
        {
            SortDescriptors.CollectionChanged += (s, e) => Refresh();
            GroupDescriptors.CollectionChanged += (s, e) => Refresh();
        }

        public ObservableCollection<SortDescriptor> SortDescriptors { get; } = new ObservableCollection<SortDescriptor>();

        public ObservableCollection<GroupDescriptor> GroupDescriptors { get; } = new ObservableCollection<GroupDescriptor>();

        public IList<object> DisplayItems { get; private set; } = new List<object>();

        /// <summary>Raised when DisplayItems has been rebuilt.</summary>
        public event EventHandler DisplayItemsChanged;

        /// <summary>The items; a collection that reports its changes is followed.</summary>
        public IEnumerable Source
        {
            get { return source; }
            set
            {
                if (source is INotifyCollectionChanged oldItems)
                    oldItems.CollectionChanged -= OnSourceChanged;
                source = value;
                if (source is INotifyCollectionChanged newItems)
                    newItems.CollectionChanged += OnSourceChanged;
                Refresh();
            }
        }

        public void Refresh()
        {
            IEnumerable<object> items = source?.Cast<object>().ToList() ?? new List<object>();
            IOrderedEnumerable<object> sorted = null;
            foreach (var sort in SortDescriptors)
            {
                Func<object, object> key = item => ValueOf(item, sort.PropertyName);
                bool descending = sort.Direction == ListSortDirection.Descending;
                sorted = sorted == null
                    ? (descending ? items.OrderByDescending(key, Comparer<object>.Default) : items.OrderBy(key, Comparer<object>.Default))
                    : (descending ? sorted.ThenByDescending(key, Comparer<object>.Default) : sorted.ThenBy(key, Comparer<object>.Default));
            }
            var display = new List<object>();
            AddGroups(sorted ?? items, 0, display);
            DisplayItems = display;
            DisplayItemsChanged?.Invoke(this, EventArgs.Empty);
        }

        private void AddGroups(IEnumerable<object> items, int level, List<object> display)
        {
            if (level == GroupDescriptors.Count)
            {
                display.AddRange(items);
                return;
            }
            foreach (var group in items.GroupBy(GroupDescriptors[level].KeyOf))
            {
                display.Add(new GroupResult(group.Key, level, group.ToList()));
                AddGroups(group, level + 1, display);
            }
        }

        private void OnSourceChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Refresh();
        }

        /// <summary>The value of a property (or dotted property path) of an item.</summary>
        internal static object ValueOf(object item, string path)
        {
            foreach (var name in (path ?? string.Empty).Split('.'))
            {
                if (item == null || name.Length == 0)
                    break;
                item = item.GetType().GetProperty(name)?.GetValue(item);
            }
            return item;
        }
    }
}
