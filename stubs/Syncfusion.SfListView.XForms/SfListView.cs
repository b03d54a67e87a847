// Stand-in for Syncfusion.SfListView.XForms: SfListView and its event arguments and enums, as the
// list pages' XAML and code use them. The list shows its DataSource's DisplayItems (ItemsSource
// sorted and grouped), each item made from ItemTemplate (a ViewCell template gives its View) with
// the item as BindingContext, between the header and footer templates. With no touch screen here,
// TapItem, SwipeItem and LoadMore do what a tap, a swipe and a scroll to the end do: they raise
// ItemTapped (and select), Swiping (and show the swipe template) and run LoadMoreCommand.
using System;
using System.Linq;
using System.Collections;
using System.Windows.Input;
using Syncfusion.DataSource;
using Xamarin.Forms;
using DataSourceType = Syncfusion.DataSource.DataSource;

namespace Syncfusion.ListView.XForms
{
    public enum SelectionMode
    {
        None,
        Single,
        SingleDeselect,
        Multiple
    }

    public enum AutoFitMode
    {
        None,
        Height,
        DynamicHeight
    }

    public enum LoadMoreOption
    {
        None,
        AutoOnScroll
    }

    public enum ItemType
    {
        Record,
        GroupHeader
    }

    public class ItemTappedEventArgs : EventArgs
    {
        public ItemTappedEventArgs(object itemData, ItemType itemType)
        {
            ItemData = itemData;
            ItemType = itemType;
        }

        public object ItemData { get; }

        public ItemType ItemType { get; }
    }

    public class SwipingEventArgs : EventArgs
    {
        public SwipingEventArgs(object itemData, int itemIndex, double offset)
        {
            ItemData = itemData;
            ItemIndex = itemIndex;
            Offset = offset;
        }

        public object ItemData { get; }

        public int ItemIndex { get; }

        /// <summary>How far the item is swiped: positive to the right, negative to the left.</summary>
        public double Offset { get; }

        /// <summary>Set by a handler to keep the item from being swiped.</summary>
        public bool Cancel { get; set; }
    }

    public class SfListView : ContentView
    {
        private static BindableProperty Create<T>(string name, T defaultValue = default(T), BindingMode mode = BindingMode.OneWay, bool rebuild = false)
        {
            return BindableProperty.Create(name, typeof(T), typeof(SfListView), defaultValue, mode,
                propertyChanged: rebuild ? (b, o, n) => ((SfListView)b).Rebuild() : null);
        }

        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(SfListView), null,
            propertyChanged: (b, o, n) => ((SfListView)b).DataSource.Source = (IEnumerable)n);
        public static readonly BindableProperty ItemTemplateProperty = Create<DataTemplate>(nameof(ItemTemplate), rebuild: true);
        public static readonly BindableProperty HeaderTemplateProperty = Create<DataTemplate>(nameof(HeaderTemplate), rebuild: true);
        public static readonly BindableProperty FooterTemplateProperty = Create<DataTemplate>(nameof(FooterTemplate), rebuild: true);
        public static readonly BindableProperty LeftSwipeTemplateProperty = Create<DataTemplate>(nameof(LeftSwipeTemplate));
        public static readonly BindableProperty RightSwipeTemplateProperty = Create<DataTemplate>(nameof(RightSwipeTemplate));
        public static readonly BindableProperty SelectionModeProperty = Create(nameof(SelectionMode), SelectionMode.Single);
        public static readonly BindableProperty SelectedItemProperty = Create<object>(nameof(SelectedItem), mode: BindingMode.TwoWay);
        /// <summary>
        /// These appearance and sizing settings are only stored; Rebuild ignores them. It stacks
        /// views without item size, spacing, auto-fit, sticky header, scroll bar, focus border,
        /// swipe offset or selection colour, all of which Syncfusion's list applies.
        /// </summary>
        public static readonly BindableProperty SelectionBackgroundColorProperty = Create(nameof(SelectionBackgroundColor), Color.Default);
        public static readonly BindableProperty AutoFitModeProperty = Create(nameof(AutoFitMode), AutoFitMode.None);
        public static readonly BindableProperty AllowSwipingProperty = Create<bool>(nameof(AllowSwiping));
        public static readonly BindableProperty SwipeOffsetProperty = Create(nameof(SwipeOffset), 200d);
        public static readonly BindableProperty SwipeThresholdProperty = Create(nameof(SwipeThreshold), 0d);
        public static readonly BindableProperty FocusBorderThicknessProperty = Create<Thickness>(nameof(FocusBorderThickness));
        public static readonly BindableProperty IsScrollBarVisibleProperty = Create(nameof(IsScrollBarVisible), true, BindingMode.TwoWay);
        public static readonly BindableProperty IsStickyHeaderProperty = Create<bool>(nameof(IsStickyHeader));
        public static readonly BindableProperty ItemSizeProperty = Create(nameof(ItemSize), 40d);
        public static readonly BindableProperty ItemSpacingProperty = Create<Thickness>(nameof(ItemSpacing));
        public static readonly BindableProperty LoadMoreCommandProperty = Create<ICommand>(nameof(LoadMoreCommand));
        public static readonly BindableProperty LoadMoreCommandParameterProperty = Create<object>(nameof(LoadMoreCommandParameter));
        public static readonly BindableProperty LoadMoreOptionProperty = Create(nameof(LoadMoreOption), LoadMoreOption.None);
        public static readonly BindableProperty IsBusyProperty = Create<bool>(nameof(IsBusy));

        /// <summary>
        /// The items sit in a plain StackLayout with no ScrollView around it, so this list never
        /// scrolls and makes a view for every item, unlike Syncfusion's list, which scrolls and
        /// reuses item views as they come into sight.
        /// </summary>
        private readonly StackLayout items = new StackLayout { Spacing = 0 };
        private DataSourceType dataSource;

        public SfListView()
        {
            DataSource = new DataSourceType();
            Content = items;
        }

        public event EventHandler<ItemTappedEventArgs> ItemTapped;

        public event EventHandler<SwipingEventArgs> Swiping;

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public DataTemplate HeaderTemplate { get => (DataTemplate)GetValue(HeaderTemplateProperty); set => SetValue(HeaderTemplateProperty, value); }
        public DataTemplate FooterTemplate { get => (DataTemplate)GetValue(FooterTemplateProperty); set => SetValue(FooterTemplateProperty, value); }
        public DataTemplate LeftSwipeTemplate { get => (DataTemplate)GetValue(LeftSwipeTemplateProperty); set => SetValue(LeftSwipeTemplateProperty, value); }
        public DataTemplate RightSwipeTemplate { get => (DataTemplate)GetValue(RightSwipeTemplateProperty); set => SetValue(RightSwipeTemplateProperty, value); }
        public SelectionMode SelectionMode { get => (SelectionMode)GetValue(SelectionModeProperty); set => SetValue(SelectionModeProperty, value); }
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        public Color SelectionBackgroundColor { get => (Color)GetValue(SelectionBackgroundColorProperty); set => SetValue(SelectionBackgroundColorProperty, value); }
        public AutoFitMode AutoFitMode { get => (AutoFitMode)GetValue(AutoFitModeProperty); set => SetValue(AutoFitModeProperty, value); }
        public bool AllowSwiping { get => (bool)GetValue(AllowSwipingProperty); set => SetValue(AllowSwipingProperty, value); }
        public double SwipeOffset { get => (double)GetValue(SwipeOffsetProperty); set => SetValue(SwipeOffsetProperty, value); }
        public double SwipeThreshold { get => (double)GetValue(SwipeThresholdProperty); set => SetValue(SwipeThresholdProperty, value); }
        public Thickness FocusBorderThickness { get => (Thickness)GetValue(FocusBorderThicknessProperty); set => SetValue(FocusBorderThicknessProperty, value); }
        public bool IsScrollBarVisible { get => (bool)GetValue(IsScrollBarVisibleProperty); set => SetValue(IsScrollBarVisibleProperty, value); }
        public bool IsStickyHeader { get => (bool)GetValue(IsStickyHeaderProperty); set => SetValue(IsStickyHeaderProperty, value); }
        public double ItemSize { get => (double)GetValue(ItemSizeProperty); set => SetValue(ItemSizeProperty, value); }
        public Thickness ItemSpacing { get => (Thickness)GetValue(ItemSpacingProperty); set => SetValue(ItemSpacingProperty, value); }
        public ICommand LoadMoreCommand { get => (ICommand)GetValue(LoadMoreCommandProperty); set => SetValue(LoadMoreCommandProperty, value); }
        public object LoadMoreCommandParameter { get => GetValue(LoadMoreCommandParameterProperty); set => SetValue(LoadMoreCommandParameterProperty, value); }
        public LoadMoreOption LoadMoreOption { get => (LoadMoreOption)GetValue(LoadMoreOptionProperty); set => SetValue(LoadMoreOptionProperty, value); }
        public bool IsBusy { get => (bool)GetValue(IsBusyProperty); set => SetValue(IsBusyProperty, value); }

        /// <summary>Sorts and groups the items; ItemsSource is its source.</summary>
        public DataSourceType DataSource
        {
            get { return dataSource; }
            set
            {
                if (dataSource != null)
                {
                    dataSource.DisplayItemsChanged -= OnDisplayItemsChanged;
                    dataSource.Source = null;
                }
                dataSource = value;
                dataSource.DisplayItemsChanged += OnDisplayItemsChanged;
                dataSource.Source = ItemsSource;
            }
        }

        /// <summary>The view of the swipe template shown by the last swipe, or null.</summary>
        public View SwipeView { get; private set; }

        /// <summary>A tap on an item (or group header) of DisplayItems: selects it and raises ItemTapped.</summary>
        public void TapItem(object itemData)
        {
            var itemType = itemData is GroupResult ? ItemType.GroupHeader : ItemType.Record;
            if (itemType == ItemType.Record && SelectionMode != SelectionMode.None)
            {
                // Multiple toggles the one SelectedItem just as SingleDeselect does; Syncfusion's
                // Multiple mode keeps every selected item in a SelectedItems collection, which
                // this stub lacks.
                bool deselect = SelectionMode != SelectionMode.Single && Equals(SelectedItem, itemData);
                SelectedItem = deselect ? null : itemData;
            }
            ItemTapped?.Invoke(this, new ItemTappedEventArgs(itemData, itemType));
        }

        /// <summary>A swipe of an item by offset (positive to the right): raises Swiping and shows
        /// LeftSwipeTemplate (right swipe) or RightSwipeTemplate (left swipe) for the item.</summary>
        public void SwipeItem(object itemData, double offset)
        {
            if (!AllowSwiping || Math.Abs(offset) < SwipeThreshold)
                return;
            var args = new SwipingEventArgs(itemData, DataSource.DisplayItems.IndexOf(itemData), offset);
            Swiping?.Invoke(this, args);
            if (args.Cancel)
                return;
            var template = offset > 0 ? LeftSwipeTemplate : RightSwipeTemplate;
            // The swipe view is only parented to the list, not put into the layout, so nothing
            // shows it on screen; Syncfusion's list reveals it behind the item as the item slides.
            SwipeView = template == null ? null : CreateView(template, itemData);
            if (SwipeView != null)
                SwipeView.Parent = this;
        }

        /// <summary>What scrolling to the end of the list does: with LoadMoreOption AutoOnScroll, runs
        /// LoadMoreCommand (with LoadMoreCommandParameter) unless the list is busy or the command refuses.</summary>
        public void LoadMore()
        {
            var command = LoadMoreCommand;
            if (LoadMoreOption == LoadMoreOption.AutoOnScroll && !IsBusy && command != null && command.CanExecute(LoadMoreCommandParameter))
                command.Execute(LoadMoreCommandParameter);
        }

        private void OnDisplayItemsChanged(object sender, EventArgs e)
        {
            Rebuild();
        }

        // The header and footer are made once per template and stay in place while the items change,
        // as the control keeps them (a header with pickers would otherwise be made anew, and pick anew).
        private View header, footer;

        private View Kept(ref View view, DataTemplate template)
        {
            if (view == null || view.GetValue(KeptTemplateProperty) != template)
            {
                view = CreateView(template, null);
                view.SetValue(KeptTemplateProperty, template);
            }
            return view;
        }

        private static readonly BindableProperty KeptTemplateProperty = BindableProperty.CreateAttached("KeptTemplate", typeof(DataTemplate), typeof(SfListView), null);

        private void Rebuild()
        {
            if (dataSource == null)
                return;
            var head = HeaderTemplate == null ? null : Kept(ref header, HeaderTemplate);
            var foot = FooterTemplate == null ? null : Kept(ref footer, FooterTemplate);
            foreach (var child in items.Children.Where(v => v != head && v != foot).ToList())
                items.Children.Remove(child);
            if (head != null && !items.Children.Contains(head))
                items.Children.Insert(0, head);
            var at = head != null ? 1 : 0;
            foreach (var item in dataSource.DisplayItems)
            {
                // A group header is always a bold label with the key's text, since this stub has
                // no GroupHeaderTemplate; Syncfusion's list builds headers from that template when
                // one is set.
                if (item is GroupResult group)
                    items.Children.Insert(at++, new Label { Text = group.ToString(), FontAttributes = FontAttributes.Bold });
                else if (ItemTemplate != null)
                    items.Children.Insert(at++, CreateView(ItemTemplate, item));
            }
            if (foot != null && !items.Children.Contains(foot))
                items.Children.Add(foot);
        }

        // An item's view has the item as BindingContext; the header's and footer's inherit the list's.
        private View CreateView(DataTemplate template, object item)
        {
            if (template is DataTemplateSelector selector)
                template = selector.SelectTemplate(item, this);
            var content = template.CreateContent();
            var view = content as View ?? (content as ViewCell)?.View ?? new ContentView();
            if (item != null)
                view.BindingContext = item;
            return view;
        }
    }
}
