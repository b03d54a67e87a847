using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LorroTix.Controls;
using LorroTix.Behaviors;

namespace LorroTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SaleOrderFormView : ContentPage
    {
        public object NameEntry
        {
            get
            {
                return null;
            }
        }

        public SaleOrderFormView()
        {
            InitializeComponent();
            // Runs after InitializeComponent, so these items are added after any toolbar items the
            // XAML declares. Calling AddToolbarItem a second time would add every item again,
            // since nothing checks ToolbarItems first.
            AddToolbarItem();
        }

        private void AddToolbarItem()
        {
            LorroTix.Controls.BindableToolbarItem iOSMoreToolbarItem = new LorroTix.Controls.BindableToolbarItem();
            BindableToolbarItem iOSSaveToolbarItem = new BindableToolbarItem();
            BindableToolbarItem iOSSaveAndNewToolbarItem = new BindableToolbarItem();
            BindableToolbarItem iOSSaveAndContinueToolbarItem = new BindableToolbarItem();
            BindableToolbarItem iOSSaveAndApproveToolbarItem = new BindableToolbarItem();
            BindableToolbarItem iOSInvoiceToolbarItem = new BindableToolbarItem();
            BindableToolbarItem iOSDeliveryToolbarItem = new BindableToolbarItem();
            BindableToolbarItem iOSPendingToolbarItem = new BindableToolbarItem();
            BindableToolbarItem iOSApproveToolbarItem = new BindableToolbarItem();
            BindableToolbarItem iOSReviseToolbarItem = new BindableToolbarItem();
            BindableToolbarItem iOSReviseApproveToolbarItem = new BindableToolbarItem();
            BindableToolbarItem iOSCancelledToolbarItem = new BindableToolbarItem();
            BindableToolbarItem iOSCompletedToolbarItem = new BindableToolbarItem();
            BindableToolbarItem iOSCopyToolbarItem = new BindableToolbarItem();
            BindableToolbarItem iOSPdfToolbarItem = new BindableToolbarItem();
            BindableToolbarItem iOSSendToolbarItem = new BindableToolbarItem();
            string platform= Device.RuntimePlatform;
            switch(platform){
                // Only the exact strings "iOS" and "Android" get toolbar items. Any other runtime
                // platform falls through to default and the page has no toolbar actions.
                case "iOS":
                    // --- More options (ActionSheet) ---
                    iOSMoreToolbarItem.SetBinding(BindableToolbarItem.CommandProperty, new Binding { Source = this.NameEntry, Path = "DisplayActionSheetCommand" });
                    // This item's visibility is fixed to true rather than bound, so the menu
                    // button stays on screen whatever state the order is in.
                    iOSMoreToolbarItem.IsVisible = true;
                    iOSMoreToolbarItem.IconImageSource = "toolbar.png";
                    // Primary keeps the icon in the navigation bar itself instead of a secondary
                    // menu.
                    iOSMoreToolbarItem.Order = ToolbarItemOrder.Primary;
                    this.ToolbarItems.Add(iOSMoreToolbarItem);
                    break;
                case "Android":
                    // --- Save ---
                    iOSSaveToolbarItem.SetBinding(BindableToolbarItem.CommandProperty, new Binding { Source = this.NameEntry, Path = "SaveCommand" });
                    // A binding with a Source and no Path yields the source itself, so the command
                    // receives the literal "SaveAndClose". SaveCommand serves five items told
                    // apart only by this string ("SaveAndClose", "SaveAndNew", "SaveAndContinue",
                    // "SaveAndApprove", "Revise"), so each string must match what the command
                    // expects.
                    iOSSaveToolbarItem.SetBinding(BindableToolbarItem.CommandParameterProperty, new Binding { Source = "SaveAndClose" });
                    // All four save items bind to ShowSaveButton, so they always appear or
                    // disappear together.
                    iOSSaveToolbarItem.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = this.NameEntry, Path = "ShowSaveButton" });
                    // Secondary items go to the Android overflow menu, listed in the order they
                    // are added here. Reordering the Add calls reorders the menu.
                    iOSSaveToolbarItem.Order = ToolbarItemOrder.Secondary;
                    iOSSaveToolbarItem.Text = "Save And Close";
                    this.ToolbarItems.Add(iOSSaveToolbarItem);

                    // --- Save ---
                    iOSSaveAndNewToolbarItem.SetBinding(BindableToolbarItem.CommandProperty, new Binding { Source = this.NameEntry, Path = "SaveCommand" });
                    iOSSaveAndNewToolbarItem.SetBinding(BindableToolbarItem.CommandParameterProperty, new Binding { Source = "SaveAndNew" });
                    iOSSaveAndNewToolbarItem.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = this.NameEntry, Path = "ShowSaveButton" });
                    iOSSaveAndNewToolbarItem.Order = ToolbarItemOrder.Secondary;
                    iOSSaveAndNewToolbarItem.Text = "Save And New";
                    this.ToolbarItems.Add(iOSSaveAndNewToolbarItem);

                    // --- Save ---
                    iOSSaveAndContinueToolbarItem.SetBinding(BindableToolbarItem.CommandProperty, new Binding { Source = this.NameEntry, Path = "SaveCommand" });
                    iOSSaveAndContinueToolbarItem.SetBinding(BindableToolbarItem.CommandParameterProperty, new Binding { Source = "SaveAndContinue" });
                    iOSSaveAndContinueToolbarItem.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = this.NameEntry, Path = "ShowSaveButton" });
                    iOSSaveAndContinueToolbarItem.Order = ToolbarItemOrder.Secondary;
                    iOSSaveAndContinueToolbarItem.Text = "Save And Continue Edit";
                    this.ToolbarItems.Add(iOSSaveAndContinueToolbarItem);

                    // --- Save ---
                    iOSSaveAndApproveToolbarItem.SetBinding(BindableToolbarItem.CommandProperty, new Binding { Source = this.NameEntry, Path = "SaveCommand" });
                    iOSSaveAndApproveToolbarItem.SetBinding(BindableToolbarItem.CommandParameterProperty, new Binding { Source = "SaveAndApprove" });
                    iOSSaveAndApproveToolbarItem.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = this.NameEntry, Path = "ShowSaveButton" });
                    iOSSaveAndApproveToolbarItem.Order = ToolbarItemOrder.Secondary;
                    iOSSaveAndApproveToolbarItem.Text = "Save And Approve";
                    this.ToolbarItems.Add(iOSSaveAndApproveToolbarItem);

                    // --- Invoice ---
                    iOSInvoiceToolbarItem.SetBinding(BindableToolbarItem.CommandProperty, new Binding { Source = this.NameEntry, Path = "CreateSaleInvoiceCommand" });
                    iOSInvoiceToolbarItem.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = this.NameEntry, Path = "ShowCreateInvoiceButton" });
                    iOSInvoiceToolbarItem.Order = ToolbarItemOrder.Secondary;
                    iOSInvoiceToolbarItem.Text = "Create Sale Invoice";
                    this.ToolbarItems.Add(iOSInvoiceToolbarItem);

                    // --- Delivery ---
                    iOSDeliveryToolbarItem.SetBinding(BindableToolbarItem.CommandProperty, new Binding { Source = this.NameEntry, Path = "CreateSaleDeliveryCommand" });
                    iOSDeliveryToolbarItem.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = this.NameEntry, Path = "ShowCreateDeliveryButton" });
                    iOSDeliveryToolbarItem.Order = ToolbarItemOrder.Secondary;
                    iOSDeliveryToolbarItem.Text = "Create Sale Delivery";
                    this.ToolbarItems.Add(iOSDeliveryToolbarItem);

                    // --- Pending ---
                    iOSPendingToolbarItem.SetBinding(BindableToolbarItem.CommandProperty, new Binding { Source = this.NameEntry, Path = "MarkAsPendingCommand" });
                    iOSPendingToolbarItem.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = this.NameEntry, Path = "ShowPendingOptionButton" });
                    iOSPendingToolbarItem.Order = ToolbarItemOrder.Secondary;
                    iOSPendingToolbarItem.Text = "Pending";
                    this.ToolbarItems.Add(iOSPendingToolbarItem);

                    // --- Approved ---
                    iOSApproveToolbarItem.SetBinding(BindableToolbarItem.CommandProperty, new Binding { Source = this.NameEntry, Path = "MarkAsApprovedCommand" });
                    // Approve is gated by ShowOptionButton, not a flag of its own, so anything
                    // else tied to that flag shows or hides with it.
                    iOSApproveToolbarItem.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = this.NameEntry, Path = "ShowOptionButton" });
                    iOSApproveToolbarItem.Order = ToolbarItemOrder.Secondary;
                    iOSApproveToolbarItem.Text = "Approve";
                    this.ToolbarItems.Add(iOSApproveToolbarItem);

                    // --- Revise in progress---
                    iOSReviseToolbarItem.SetBinding(BindableToolbarItem.CommandProperty, new Binding { Source = this.NameEntry, Path = "SaveCommand" });
                    iOSReviseToolbarItem.SetBinding(BindableToolbarItem.CommandParameterProperty, new Binding { Source = "Revise" });
                    iOSReviseToolbarItem.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = this.NameEntry, Path = "ShowReviseButton" });
                    iOSReviseToolbarItem.Order = ToolbarItemOrder.Secondary;
                    iOSReviseToolbarItem.Text = "Revise";
                    this.ToolbarItems.Add(iOSReviseToolbarItem);

                    // --- Revise in after approve---
                    iOSReviseApproveToolbarItem.SetBinding(BindableToolbarItem.CommandProperty, new Binding { Source = this.NameEntry, Path = "OpenReviseCommand" });
                    iOSReviseApproveToolbarItem.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = this.NameEntry, Path = "ShowReviseButtonApproved" });
                    iOSReviseApproveToolbarItem.Order = ToolbarItemOrder.Secondary;
                    iOSReviseApproveToolbarItem.Text = "Revise";
                    this.ToolbarItems.Add(iOSReviseApproveToolbarItem);

                    // --- Cancelled ---
                    iOSCancelledToolbarItem.SetBinding(BindableToolbarItem.CommandProperty, new Binding { Source = this.NameEntry, Path = "MarkAsCancelledCommand" });
                    iOSCancelledToolbarItem.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = this.NameEntry, Path = "ShowCancelButton" });
                    iOSCancelledToolbarItem.Order = ToolbarItemOrder.Secondary;
                    iOSCancelledToolbarItem.Text = "Cancelled";
                    this.ToolbarItems.Add(iOSCancelledToolbarItem);

                    // --- Completed ---
                    iOSCompletedToolbarItem.SetBinding(BindableToolbarItem.CommandProperty, new Binding { Source = this.NameEntry, Path = "MarkAsCompletedCommand" });
                    iOSCompletedToolbarItem.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = this.NameEntry, Path = "ShowCompletedButton" });
                    iOSCompletedToolbarItem.Order = ToolbarItemOrder.Secondary;
                    iOSCompletedToolbarItem.Text = "Completed";
                    this.ToolbarItems.Add(iOSCompletedToolbarItem);

                    // --- Copy ---
                    iOSCopyToolbarItem.SetBinding(BindableToolbarItem.CommandProperty, new Binding { Source = this.NameEntry, Path = "CopySaleOrderCommand" });
                    // Copy, PDF and Send all bind to ShowCopyPrintButton, so they can only be
                    // shown or hidden as a group.
                    iOSCopyToolbarItem.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = this.NameEntry, Path = "ShowCopyPrintButton" });
                    iOSCopyToolbarItem.Order = ToolbarItemOrder.Secondary;
                    iOSCopyToolbarItem.Text = "Copy";
                    this.ToolbarItems.Add(iOSCopyToolbarItem);

                    // --- PDF ---
                    iOSPdfToolbarItem.SetBinding(BindableToolbarItem.CommandProperty, new Binding { Source = this.NameEntry, Path = "PDFCommand" });
                    iOSPdfToolbarItem.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = this.NameEntry, Path = "ShowCopyPrintButton" });
                    iOSPdfToolbarItem.Order = ToolbarItemOrder.Secondary;
                    iOSPdfToolbarItem.Text = "Download PDF";
                    this.ToolbarItems.Add(iOSPdfToolbarItem);

                    // --- Send ---
                    iOSSendToolbarItem.SetBinding(BindableToolbarItem.CommandProperty, new Binding { Source = this.NameEntry, Path = "SendCommand" });
                    iOSSendToolbarItem.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding { Source = this.NameEntry, Path = "ShowCopyPrintButton" });
                    iOSSendToolbarItem.Order = ToolbarItemOrder.Secondary;
                    iOSSendToolbarItem.Text = "Send";
                    this.ToolbarItems.Add(iOSSendToolbarItem);
                    break;
                // Platforms other than iOS and Android get no toolbar items; the items built above
                // are simply not used.
                default:
                    break;

            }

            
        }

        private SaleOrderFormView SaleOrderForm;

        private SfListView listView;

        private DataTemplate RightSwipeTemplate;

        /// <summary>
        /// Each call replaces Content with a new list view.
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

            RightSwipeTemplate = new DataTemplate(CreateRightSwipeView);
            listView.RightSwipeTemplate = RightSwipeTemplate;
            listView.ItemTemplate = new DataTemplate(CreateItemView);
            listView.FooterTemplate = new DataTemplate(CreateFooterView);

            Content = listView;
        }
    }
}
