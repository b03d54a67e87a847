// Stand-in for the Syncfusion.SfDataGrid.XForms assembly: replaces SfDataGrid, Syncfusion's data grid,
// with its style base class, sort and group descriptions and enums. This SfDataGrid is a ContentView
// that lays out, in a Xamarin.Forms Grid, a header row and one row per ItemsSource item: sorted by
// SortColumnDescriptions (using SortComparers), grouped under caption rows by GroupColumnDescriptions,
// every AlternationCount-th row coloured by GridStyle. A tap on a header sorts by it when AllowSorting.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using Xamarin.Forms;

namespace Syncfusion.SfDataGrid.XForms
{
    public enum ColumnSizer { None, Auto, AutoLastColumnFill, SizeToHeader, Star }
    public enum VerticalOverScrollMode { Bounce, None }
    public enum GridLinesVisibility { None, Horizontal, Vertical, Both }
    public enum GroupingMode { Single, Multiple }

    /// <summary>Colours of a grid; pages derive from it and override what they change.</summary>
    public class DataGridStyle
    {
        public virtual Color GetAlternatingRowBackgroundColor() => Color.White;
        public virtual GridLinesVisibility GetGridLinesVisibility() => GridLinesVisibility.Horizontal;
    }

    public class SortColumnDescription
    {
        public string ColumnName { get; set; }
        public ListSortDirection SortDirection { get; set; }
    }

    public class GroupColumnDescription
    {
        public string ColumnName { get; set; }
    }

    /// <summary>Sorting by PropertyName compares the rows with Comparer instead of by the property's values.</summary>
    public class SortComparer
    {
        public string PropertyName { get; set; }
        public IComparer<object> Comparer { get; set; }
    }

    public class SortComparersEventArgs : EventArgs
    {
        public IComparer<object> Comparer { get; set; }
    }

    [ContentProperty(nameof(Columns))]
    public class SfDataGrid : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(object), typeof(SfDataGrid), null, propertyChanged: OnItemsSourceChanged);
        public static readonly BindableProperty AutoGenerateColumnsProperty =
            BindableProperty.Create(nameof(AutoGenerateColumns), typeof(bool), typeof(SfDataGrid), true, propertyChanged: Refresh);
        public static readonly BindableProperty ColumnSizerProperty =
            BindableProperty.Create(nameof(ColumnSizer), typeof(ColumnSizer), typeof(SfDataGrid), ColumnSizer.None, propertyChanged: Refresh);
        public static readonly BindableProperty AllowSortingProperty =
            BindableProperty.Create(nameof(AllowSorting), typeof(bool), typeof(SfDataGrid), false);
        /// <summary>
        /// AllowDiagonalScrolling and VerticalOverScrollMode are stored but read by nothing in this
        /// stub. The ScrollView always scrolls both ways and keeps its platform's overscroll.
        /// Syncfusion's grid uses these properties to limit diagonal scrolling and the bounce at
        /// the ends.
        /// </summary>
        public static readonly BindableProperty AllowDiagonalScrollingProperty =
            BindableProperty.Create(nameof(AllowDiagonalScrolling), typeof(bool), typeof(SfDataGrid), true);
        public static readonly BindableProperty VerticalOverScrollModeProperty =
            BindableProperty.Create(nameof(VerticalOverScrollMode), typeof(VerticalOverScrollMode), typeof(SfDataGrid), VerticalOverScrollMode.Bounce);

        public object ItemsSource { get => GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public bool AutoGenerateColumns { get => (bool)GetValue(AutoGenerateColumnsProperty); set => SetValue(AutoGenerateColumnsProperty, value); }
        public ColumnSizer ColumnSizer { get => (ColumnSizer)GetValue(ColumnSizerProperty); set => SetValue(ColumnSizerProperty, value); }
        public bool AllowSorting { get => (bool)GetValue(AllowSortingProperty); set => SetValue(AllowSortingProperty, value); }
        public bool AllowDiagonalScrolling { get => (bool)GetValue(AllowDiagonalScrollingProperty); set => SetValue(AllowDiagonalScrollingProperty, value); }
        public VerticalOverScrollMode VerticalOverScrollMode { get => (VerticalOverScrollMode)GetValue(VerticalOverScrollModeProperty); set => SetValue(VerticalOverScrollModeProperty, value); }

        public ObservableCollection<GridColumn> Columns { get; } = new ObservableCollection<GridColumn>();
        public ObservableCollection<SortColumnDescription> SortColumnDescriptions { get; } = new ObservableCollection<SortColumnDescription>();
        public ObservableCollection<GroupColumnDescription> GroupColumnDescriptions { get; } = new ObservableCollection<GroupColumnDescription>();
        public ObservableCollection<SortComparer> SortComparers { get; } = new ObservableCollection<SortComparer>();

        DataGridStyle gridStyle = new DataGridStyle();
        int alternationCount = 1;
        int rowHeight = 48;
        string groupCaptionTextFormat = "{ColumnName} : {Key} - {ItemsCount} Items";

        public DataGridStyle GridStyle { get => gridStyle; set { gridStyle = value ?? new DataGridStyle(); Refresh(); } }
        /// <summary>Every AlternationCount-th record row takes the style's alternating colour (1: none).</summary>
        public int AlternationCount { get => alternationCount; set { alternationCount = value; Refresh(); } }
        public int RowHeight { get => rowHeight; set { rowHeight = value; Refresh(); } }
        /// <summary>Caption of a group row; {Key}, {ItemsCount} and {ColumnName} are filled in.</summary>
        public string GroupCaptionTextFormat { get => groupCaptionTextFormat; set { groupCaptionTextFormat = value; Refresh(); } }
        /// <summary>
        /// AllowGroupExpandCollapse and GroupingMode are stored but unused here. Caption rows take
        /// no taps, so every group always stays expanded. Syncfusion's grid lets a tap on a caption
        /// collapse or expand its group when AllowGroupExpandCollapse is true.
        /// </summary>
        public bool AllowGroupExpandCollapse { get; set; }
        public GroupingMode GroupingMode { get; set; }

        public SfDataGrid()
        {
            Columns.CollectionChanged += OnColumnsChanged;
            SortColumnDescriptions.CollectionChanged += (s, e) => Refresh();
            GroupColumnDescriptions.CollectionChanged += (s, e) => Refresh();
            SortComparers.CollectionChanged += (s, e) => Refresh();
            Refresh();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            foreach (var column in Columns)
                SetInheritedBindingContext(column, BindingContext);
        }

        void OnColumnsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (GridColumn column in e.OldItems ?? new GridColumn[0])
                column.LayoutChanged -= OnColumnLayoutChanged;
            foreach (GridColumn column in e.NewItems ?? new GridColumn[0])
            {
                column.LayoutChanged += OnColumnLayoutChanged;
                SetInheritedBindingContext(column, BindingContext);
            }
            Refresh();
        }

        void OnColumnLayoutChanged(object sender, EventArgs e) => Refresh();

        static void OnItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var grid = (SfDataGrid)bindable;
            if (oldValue is INotifyCollectionChanged oldItems)
                oldItems.CollectionChanged -= grid.OnItemsChanged;
            if (newValue is INotifyCollectionChanged newItems)
                newItems.CollectionChanged += grid.OnItemsChanged;
            grid.Refresh();
        }

        void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e) => Refresh();

        static void Refresh(BindableObject bindable, object oldValue, object newValue) => ((SfDataGrid)bindable).Refresh();

        /// <summary>Lays the grid out again from the items, columns and descriptions.</summary>
        void Refresh()
        {
            // Each refresh creates a new view for every cell of every row, with no row reuse.
            // Syncfusion's grid virtualizes its rows and creates views only for those in sight.
            var items = (ItemsSource as IEnumerable)?.Cast<object>().ToList() ?? new List<object>();
            var columns = VisibleColumns(items);
            var lines = gridStyle.GetGridLinesVisibility();
            var grid = new Grid
            {
                BackgroundColor = Color.LightGray,
                RowSpacing = lines == GridLinesVisibility.Horizontal || lines == GridLinesVisibility.Both ? 1 : 0,
                ColumnSpacing = lines == GridLinesVisibility.Vertical || lines == GridLinesVisibility.Both ? 1 : 0
            };
            for (int i = 0; i < columns.Count; i++)
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = WidthOf(columns[i], i == columns.Count - 1) });

            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            for (int i = 0; i < columns.Count; i++)
            {
                var column = columns[i];
                var header = column.CreateHeaderView();
                header.BackgroundColor = Color.White;
                var tap = new TapGestureRecognizer();
                tap.Tapped += (s, e) => SortBy(column);
                header.GestureRecognizers.Add(tap);
                grid.Children.Add(header, i, 0);
            }

            int row = 1, record = 0;
            AddRows(grid, columns, Sorted(items), 0, ref row, ref record);
            Content = new ScrollView { Orientation = ScrollOrientation.Both, Content = grid };
        }

        List<GridColumn> VisibleColumns(List<object> items)
        {
            var columns = Columns.Where(c => !c.IsHidden).ToList();
            if (AutoGenerateColumns && items.Count > 0 && items[0] != null)
                foreach (var property in items[0].GetType().GetProperties())
                    if (property.GetIndexParameters().Length == 0 && !Columns.Any(c => c.MappingName == property.Name))
                        columns.Add(new GridTextColumn { MappingName = property.Name, HeaderText = property.Name });
            return columns;
        }

        GridLength WidthOf(GridColumn column, bool last)
        {
            if (column.Width == "*")
                return GridLength.Star;
            if (double.TryParse(column.Width, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double width))
                return new GridLength(double.IsNaN(column.MaximumWidth) ? width : Math.Min(width, column.MaximumWidth));
            switch (column.ColumnSizer ?? ColumnSizer)
            {
                case ColumnSizer.Star: return GridLength.Star;
                case ColumnSizer.AutoLastColumnFill: return last ? GridLength.Star : GridLength.Auto;
                case ColumnSizer.None: return new GridLength(100);
                default: return GridLength.Auto;
            }
        }

        void AddRows(Grid grid, List<GridColumn> columns, IEnumerable<object> items, int level, ref int row, ref int record)
        {
            if (level < GroupColumnDescriptions.Count)
            {
                var name = GroupColumnDescriptions[level].ColumnName;
                var comparer = Comparer<object>.Create(Compare);
                foreach (var group in items.GroupBy(item => ValueOf(item, name)).OrderBy(g => g.Key, comparer))
                {
                    var caption = new Label
                    {
                        Text = groupCaptionTextFormat.Replace("{Key}", Convert.ToString(group.Key))
                            .Replace("{ItemsCount}", group.Count().ToString()).Replace("{ColumnName}", name),
                        FontAttributes = FontAttributes.Bold,
                        BackgroundColor = Color.WhiteSmoke,
                        Padding = new Thickness(8 * level, 0, 0, 0)
                    };
                    grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                    grid.Children.Add(caption, 0, Math.Max(columns.Count, 1), row, row + 1);
                    row++;
                    AddRows(grid, columns, group, level + 1, ref row, ref record);
                }
                return;
            }
            foreach (var item in items)
            {
                grid.RowDefinitions.Add(new RowDefinition { Height = rowHeight > 0 ? new GridLength(rowHeight) : GridLength.Auto });
                var background = alternationCount > 1 && record % alternationCount == alternationCount - 1
                    ? gridStyle.GetAlternatingRowBackgroundColor() : Color.White;
                for (int i = 0; i < columns.Count; i++)
                {
                    var cell = columns[i].CreateCellView();
                    cell.BindingContext = item;
                    cell.BackgroundColor = background;
                    grid.Children.Add(cell, i, row);
                }
                row++;
                record++;
            }
        }

        IEnumerable<object> Sorted(List<object> items)
        {
            IOrderedEnumerable<object> sorted = null;
            foreach (var description in SortColumnDescriptions)
            {
                var name = description.ColumnName;
                // A SortComparer of the property compares whole rows, as its callers expect.
                var custom = SortComparers.FirstOrDefault(c => c.PropertyName == name)?.Comparer;
                var comparer = custom ?? Comparer<object>.Create((a, b) => Compare(ValueOf(a, name), ValueOf(b, name)));
                bool descending = description.SortDirection == ListSortDirection.Descending;
                sorted = sorted == null
                    ? (descending ? items.OrderByDescending(i => i, comparer) : items.OrderBy(i => i, comparer))
                    : (descending ? sorted.ThenByDescending(i => i, comparer) : sorted.ThenBy(i => i, comparer));
            }
            return (IEnumerable<object>)sorted ?? items;
        }

        /// <summary>Header tap: sorts by the column, ascending first, then the other way.</summary>
        void SortBy(GridColumn column)
        {
            if (!AllowSorting || string.IsNullOrEmpty(column.MappingName))
                return;
            var current = SortColumnDescriptions.FirstOrDefault(d => d.ColumnName == column.MappingName);
            var next = new SortColumnDescription
            {
                ColumnName = column.MappingName,
                SortDirection = current != null && current.SortDirection == ListSortDirection.Ascending ? ListSortDirection.Descending : ListSortDirection.Ascending
            };
            if (current != null)
                SortColumnDescriptions[SortColumnDescriptions.IndexOf(current)] = next;
            else
            {
                SortColumnDescriptions.Clear();
                SortColumnDescriptions.Add(next);
            }
        }

        static int Compare(object a, object b)
        {
            if (a == null || b == null)
                return a == null ? (b == null ? 0 : -1) : 1;
            if (a is IComparable comparable && a.GetType() == b.GetType())
                return comparable.CompareTo(b);
            return string.Compare(a.ToString(), b.ToString(), StringComparison.CurrentCulture);
        }

        /// <summary>The value at a property path ("Customer.Name") of a row; dictionaries are read by key.</summary>
        internal static object ValueOf(object item, string path)
        {
            if (item is IDictionary<string, object> whole && whole.TryGetValue(path, out var direct))
                return direct;
            object value = item;
            foreach (var part in path.Split('.'))
            {
                if (value == null)
                    return null;
                if (value is IDictionary<string, object> dictionary)
                    value = dictionary.TryGetValue(part, out var entry) ? entry : null;
                else
                    value = value.GetType().GetProperty(part)?.GetValue(value);
            }
            return value;
        }
    }
}
