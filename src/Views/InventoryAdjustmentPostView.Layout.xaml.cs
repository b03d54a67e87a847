/*
 * Builds the page in code: a swipeable list of the adjustment's detail rows, whose swipes and taps
 * forward to bound commands, followed by an Allow/Deny confirmation popup.
 */
using LorroTix.Behaviors;
using Syncfusion.ListView.XForms;
using Syncfusion.XForms.PopupLayout;
using Xamarin.Forms;
using SelectionMode = Syncfusion.ListView.XForms.SelectionMode;

namespace LorroTix.Views
{
    public partial class InventoryAdjustmentPostView : ContentPage
    {
        private InventoryAdjustmentPostView InventoryAdjustmentForm;
        private SfListView listView;
        private DataTemplate RightSwipeTemplate;
        private SfPopupLayout Confirmation;

        private void InitializeComponent()
        {
            InventoryAdjustmentForm = this;
            if (StyleId == null)
            {
                StyleId = "InventoryAdjustmentForm";
            }

            this.SetBinding(TitleProperty, "PageTitle");
            NavigationPage.SetBackButtonTitle(this, "Back");

            var rootLayout = new StackLayout();

            listView = new SfListView
            {
                StyleId = "listView",
                AllowSwiping = true,
                AutoFitMode = AutoFitMode.DynamicHeight,
                FocusBorderThickness = new Thickness(0),
                IsScrollBarVisible = false,
                IsStickyHeader = false,
                ItemSize = Device.Idiom == TargetIdiom.Desktop ? 110d : 100d,
                ItemSpacing = new Thickness(0),
                SelectionMode = SelectionMode.None,
                Style = (Style)Application.Current.Resources["SfListView"],
                SwipeOffset = Device.Idiom == TargetIdiom.Phone ? 100d : 200d,
                SwipeThreshold = Device.Idiom == TargetIdiom.Phone ? 50d : 100d
            };
            listView.SetBinding(SfListView.ItemsSourceProperty, "InventoryAdjustment.InventoryAdjustmentDetails");
            listView.HeaderTemplate = new DataTemplate(new HeaderFormTemplate().LoadDataTemplate);

            var swipeBehavior = new EventToCommandBehavior();
            swipeBehavior.SetBinding(EventToCommandBehavior.CommandProperty, "SwipeCommand");
            swipeBehavior.EventArgsConverter = (IValueConverter)Application.Current.Resources["LocalSyncfusionListConverter"];
            swipeBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "Swiping");
            listView.Behaviors.Add(swipeBehavior);

            var tapBehavior = new EventToCommandBehavior();
            tapBehavior.SetBinding(EventToCommandBehavior.CommandProperty, "InventoryAdjustmentDetailCommand");
            tapBehavior.EventArgsConverter = (IValueConverter)Application.Current.Resources["LocalSyncfusionListConverter"];
            tapBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "ItemTapped");
            listView.Behaviors.Add(tapBehavior);

            RightSwipeTemplate = new DataTemplate(CreateDeleteItemTemplate);
            listView.RightSwipeTemplate = RightSwipeTemplate;
            listView.ItemTemplate = new DataTemplate(CreateAdjustmentItemCell);
            listView.FooterTemplate = CreateNetAmountTemplate();

            rootLayout.Children.Add(listView);

            var popupView = new PopupView
            {
                AcceptButtonText = "Allow",
                AppearanceMode = AppearanceMode.TwoButton,
                DeclineButtonText = "Deny",
                HeaderHeight = 35,
                HeightRequest = 600d,
                ShowCloseButton = false,
                WidthRequest = 500d,
                HeaderTemplate = CreateConfirmationPopupHeaderTemplate(),
                ContentTemplate = CreateConfirmationPopupTemplate()
            };

            Confirmation = new SfPopupLayout
            {
                StyleId = "Confirmation",
                PopupView = popupView
            };

            rootLayout.Children.Add(Confirmation);

            Content = rootLayout;
        }
    }
}
