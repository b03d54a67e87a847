// Stand-in for Syncfusion.Buttons.XForms, namespace Syncfusion.XForms.Buttons: SfChipGroup, which
// Views/SaleReturnFormView.2.xaml uses to show a line's taxes as chips. It shows one chip per item
// of ItemsSource (followed as it changes): the ItemTemplate's view, or the item's text when the
// template makes no view.
using System.Collections;
using System.Collections.Specialized;
using Xamarin.Forms;

namespace Syncfusion.XForms.Buttons
{
    public enum ChipSelectionMode
    {
        None,
        Single
    }

    public class SfChipGroup : FlexLayout
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(SfChipGroup), null,
            propertyChanged: (b, o, n) => ((SfChipGroup)b).OnItemsSourceChanged((IEnumerable)o, (IEnumerable)n));
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(SfChipGroup), null,
            propertyChanged: (b, o, n) => ((SfChipGroup)b).Rebuild());
        /// <summary>
        /// SelectionMode and the three properties after it are only stored. No chip here can be
        /// tapped, selected, recoloured or closed, whereas Syncfusion's chips react to a tap.
        /// </summary>
        public static readonly BindableProperty SelectionModeProperty = BindableProperty.Create(nameof(SelectionMode), typeof(ChipSelectionMode), typeof(SfChipGroup), ChipSelectionMode.Single);
        public static readonly BindableProperty ShowCloseButtonInSelectedItemsProperty = BindableProperty.Create(nameof(ShowCloseButtonInSelectedItems), typeof(bool), typeof(SfChipGroup), true);
        public static readonly BindableProperty ChipBorderColorProperty = BindableProperty.Create(nameof(ChipBorderColor), typeof(Color), typeof(SfChipGroup), Color.Default);
        public static readonly BindableProperty CheckedChipTextColorProperty = BindableProperty.Create(nameof(CheckedChipTextColor), typeof(Color), typeof(SfChipGroup), Color.Default);

        public SfChipGroup()
        {
            Wrap = FlexWrap.Wrap;
        }

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public ChipSelectionMode SelectionMode { get => (ChipSelectionMode)GetValue(SelectionModeProperty); set => SetValue(SelectionModeProperty, value); }
        public bool ShowCloseButtonInSelectedItems { get => (bool)GetValue(ShowCloseButtonInSelectedItemsProperty); set => SetValue(ShowCloseButtonInSelectedItemsProperty, value); }
        public Color ChipBorderColor { get => (Color)GetValue(ChipBorderColorProperty); set => SetValue(ChipBorderColorProperty, value); }
        public Color CheckedChipTextColor { get => (Color)GetValue(CheckedChipTextColorProperty); set => SetValue(CheckedChipTextColorProperty, value); }

        private void OnItemsSourceChanged(IEnumerable oldItems, IEnumerable newItems)
        {
            if (oldItems is INotifyCollectionChanged oldCollection)
                oldCollection.CollectionChanged -= OnCollectionChanged;
            if (newItems is INotifyCollectionChanged newCollection)
                newCollection.CollectionChanged += OnCollectionChanged;
            Rebuild();
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Rebuild();
        }

        private void Rebuild()
        {
            Children.Clear();
            if (ItemsSource == null)
                return;
            foreach (var item in ItemsSource)
            {
                var view = ItemTemplate?.CreateContent() as View ?? new Label { Text = item?.ToString() };
                view.BindingContext = item;
                Children.Add(view);
            }
        }
    }
}
