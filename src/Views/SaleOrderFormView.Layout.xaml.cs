/*
 * Builds the sale order page in code: a swipeable multi-select list of the order's details,
 * forwarding swipes and taps to view-model commands.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LorroTix.ViewModels;
using LorroTix.ViewModels.Base;
using LorroTix.Behaviors;
using Syncfusion.ListView.XForms;

namespace LorroTix.Views
{
    public partial class SaleOrderFormView : ContentPage
    {
        private SaleOrderFormView SaleOrderForm;
        private SfListView listView;
        private DataTemplate RightSwipeTemplate;

        /// <summary>
        /// Bindings here resolve against the page's BindingContext, which must supply PageTitle,
        /// SaleOrder, SwipeCommand and SaleOrderDetailCommand.
        /// </summary>
        private void InitializeComponent()
        {
            SaleOrderForm = this;
            SetBinding(TitleProperty, new Binding("PageTitle"));
            NavigationPage.SetBackButtonTitle(this, "Back");

            listView = new SfListView
            {
                Padding = new Thickness(10, 10, 10, 10),
                AllowSwiping = true,
                AutoFitMode = AutoFitMode.DynamicHeight,
                FocusBorderThickness = new Thickness(0),
                IsScrollBarVisible = false,
                IsStickyHeader = false,
                ItemSize = Device.Idiom == TargetIdiom.Desktop ? 110 : 100,
                ItemSpacing = new Thickness(0),
                SelectionMode = Syncfusion.ListView.XForms.SelectionMode.Multiple,
                SwipeOffset = Device.Idiom == TargetIdiom.Phone ? 100 : 200,
                SwipeThreshold = Device.Idiom == TargetIdiom.Phone ? 50 : 100
            };
            listView.SetBinding(SfListView.ItemsSourceProperty, new Binding("SaleOrder.SaleOrderDetails"));

            listView.HeaderTemplate = new DataTemplate(CreateHeaderView);

            var listConverter = (IValueConverter)Xamarin.Forms.Application.Current.Resources["LocalSyncfusionListConverter"];

            var swipingBehavior = new EventToCommandBehavior
            {
                EventArgsConverter = listConverter,
                EventName = "Swiping"
            };
            swipingBehavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding("SwipeCommand"));
            listView.Behaviors.Add(swipingBehavior);

            var itemTappedBehavior = new EventToCommandBehavior
            {
                EventArgsConverter = listConverter,
                EventName = "ItemTapped"
            };
            itemTappedBehavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding("SaleOrderDetailCommand"));
            listView.Behaviors.Add(itemTappedBehavior);

            RightSwipeTemplate = new DataTemplate(LoadDeleteTemplate);
            listView.RightSwipeTemplate = RightSwipeTemplate;
            listView.ItemTemplate = new DataTemplate(CreateOrderItemCell);
            listView.FooterTemplate = new DataTemplate(LoadSaleOrderSummaryTemplate);

            Content = listView;
        }
    }
}
