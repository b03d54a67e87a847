// Stand-in for the Syncfusion.SfDataGrid.XForms assembly: replaces SfDataPager, Syncfusion's data pager
// (namespace Syncfusion.SfDataGrid.XForms.DataPager). It cuts Source into pages of PageSize items,
// exposes the current page as PagedSource (what a grid binds its ItemsSource to) and shows a row of
// buttons (first, previous, page numbers, next, last, as DisplayMode asks) that move between pages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Xamarin.Forms;

namespace Syncfusion.SfDataGrid.XForms.DataPager
{
    public enum ButtonShape { Circle, Rectangle, Square }
    public enum PagerDisplayMode { FirstLastNumeric, FirstLastNumber, FirstLastNextPrevious, FirstLastPreviousNextNumeric }

    public class SfDataPager : ContentView
    {
        public static readonly BindableProperty SourceProperty =
            BindableProperty.Create(nameof(Source), typeof(object), typeof(SfDataPager), null, propertyChanged: OnSourceChanged);
        public static readonly BindableProperty PageSizeProperty =
            BindableProperty.Create(nameof(PageSize), typeof(int), typeof(SfDataPager), 10, propertyChanged: Repage);
        public static readonly BindableProperty NumericButtonCountProperty =
            BindableProperty.Create(nameof(NumericButtonCount), typeof(int), typeof(SfDataPager), 5, propertyChanged: Repage);
        public static readonly BindableProperty DisplayModeProperty =
            BindableProperty.Create(nameof(DisplayMode), typeof(PagerDisplayMode), typeof(SfDataPager), PagerDisplayMode.FirstLastPreviousNextNumeric, propertyChanged: Repage);
        /// <summary>
        /// ButtonShape is stored but read by nothing here, so every button keeps the default Button
        /// look. Syncfusion's pager draws its buttons in the chosen shape.
        /// </summary>
        public static readonly BindableProperty ButtonShapeProperty =
            BindableProperty.Create(nameof(ButtonShape), typeof(ButtonShape), typeof(SfDataPager), ButtonShape.Circle);
        static readonly BindablePropertyKey PagedSourcePropertyKey =
            BindableProperty.CreateReadOnly(nameof(PagedSource), typeof(IEnumerable), typeof(SfDataPager), null);
        public static readonly BindableProperty PagedSourceProperty = PagedSourcePropertyKey.BindableProperty;
        static readonly BindablePropertyKey PageCountPropertyKey =
            BindableProperty.CreateReadOnly(nameof(PageCount), typeof(int), typeof(SfDataPager), 0);
        public static readonly BindableProperty PageCountProperty = PageCountPropertyKey.BindableProperty;

        public object Source { get => GetValue(SourceProperty); set => SetValue(SourceProperty, value); }
        public int PageSize { get => (int)GetValue(PageSizeProperty); set => SetValue(PageSizeProperty, value); }
        public int NumericButtonCount { get => (int)GetValue(NumericButtonCountProperty); set => SetValue(NumericButtonCountProperty, value); }
        public PagerDisplayMode DisplayMode { get => (PagerDisplayMode)GetValue(DisplayModeProperty); set => SetValue(DisplayModeProperty, value); }
        public ButtonShape ButtonShape { get => (ButtonShape)GetValue(ButtonShapeProperty); set => SetValue(ButtonShapeProperty, value); }
        /// <summary>The items of the current page.</summary>
        public IEnumerable PagedSource => (IEnumerable)GetValue(PagedSourceProperty);
        public int PageCount => (int)GetValue(PageCountProperty);

        int pageIndex;

        public SfDataPager() => Update();

        static void OnSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var pager = (SfDataPager)bindable;
            if (oldValue is INotifyCollectionChanged oldItems)
                oldItems.CollectionChanged -= pager.OnItemsChanged;
            if (newValue is INotifyCollectionChanged newItems)
                newItems.CollectionChanged += pager.OnItemsChanged;
            pager.pageIndex = 0;
            pager.Update();
        }

        void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e) => Update();

        static void Repage(BindableObject bindable, object oldValue, object newValue) => ((SfDataPager)bindable).Update();

        void MoveToPage(int index)
        {
            pageIndex = Math.Max(0, Math.Min(index, PageCount - 1));
            Update();
        }

        /// <summary>Recomputes the pages and the current page's items, and rebuilds the buttons.</summary>
        void Update()
        {
            var items = (Source as IEnumerable)?.Cast<object>().ToList() ?? new List<object>();
            int size = Math.Max(PageSize, 1);
            int count = (items.Count + size - 1) / size;
            pageIndex = Math.Max(0, Math.Min(pageIndex, count - 1));
            SetValue(PageCountPropertyKey, count);
            SetValue(PagedSourcePropertyKey, items.Skip(pageIndex * size).Take(size).ToList());

            var buttons = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.Center };
            string mode = DisplayMode.ToString();
            buttons.Children.Add(PageButton("«", 0));
            if (mode.Contains("Previous"))
                buttons.Children.Add(PageButton("‹", pageIndex - 1));
            if (mode.Contains("Numeric") || mode.Contains("Number"))
            {
                int shown = Math.Max(NumericButtonCount, 1);
                int first = Math.Max(0, Math.Min(pageIndex - shown / 2, count - shown));
                for (int i = first; i < Math.Min(count, first + shown); i++)
                    buttons.Children.Add(PageButton((i + 1).ToString(), i));
            }
            if (mode.Contains("Next"))
                buttons.Children.Add(PageButton("›", pageIndex + 1));
            buttons.Children.Add(PageButton("»", count - 1));
            Content = buttons;
        }

        Button PageButton(string text, int index)
        {
            var button = new Button { Text = text, IsEnabled = index >= 0 && index < PageCount && index != pageIndex };
            button.Clicked += (s, e) => MoveToPage(index);
            return button;
        }
    }
}
