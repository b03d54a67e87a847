using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views
{
    /// <summary>
    /// Interaction logic for PurchaseOrderFormView.xaml
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PurchaseOrderFormView : ContentPage
	{

		/// <summary>
		/// InitializeToolbar runs after InitializeComponent, so its items are appended after any
		/// toolbar items declared in the XAML.
		/// </summary>
		public PurchaseOrderFormView()
		{
			InitializeComponent();
            InitializeToolbar();
		}
        public object NameEntry { get; }

        /// <summary>
        /// Builds the toolbar in code for the current platform. It only ever adds items and never
        /// clears them, so a second call would duplicate every entry.
        /// </summary>
        void InitializeToolbar()
        {
            

            // There is no default branch. Platforms other than iOS and Android get no toolbar
            // items from this method.
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:

                    // On iOS the whole menu is a single primary icon, and its bound command
                    // presents the actions. Its visibility is fixed to true rather than bound.
                    var displayActionSheet = new Controls.BindableToolbarItem();
                    displayActionSheet.SetBinding(MenuItem.CommandProperty, new Binding { Source = NameEntry, Path = "DisplayActionSheetCommand" });
                    displayActionSheet.IsVisible = true;
                    displayActionSheet.IconImageSource = "toolbar.png";
                    displayActionSheet.Order = ToolbarItemOrder.Primary;
                    ToolbarItems.Add(displayActionSheet);

                    break;
                case Device.Android:
                    // On Android every action is a Secondary item, so they all appear in the
                    // overflow menu in the order they are added here.
                    var SaveAndClose = new Controls.BindableToolbarItem();
                    // Paths are plain strings resolved at runtime. A renamed property produces no
                    // compile error, and Xamarin.Forms does not throw on a failed binding, so the
                    // item just stops working or showing.
                    SaveAndClose.SetBinding(MenuItem.CommandProperty, new Binding { Source = NameEntry, Path = "SaveCommand" });
                    // A Binding with a Source and no Path yields the Source itself, so the command
                    // parameter is the literal string. SaveCommand tells the four save variants
                    // and Revise apart only by this string, so each string must match what the
                    // command expects.
                    SaveAndClose.SetBinding(MenuItem.CommandParameterProperty, new Binding { Source = "SaveAndClose" });
                    // All four save variants bind to ShowSaveButton, so they always show or hide
                    // together.
                    SaveAndClose.SetBinding(Controls.BindableToolbarItem.IsVisibleProperty, new Binding { Source = NameEntry, Path = "ShowSaveButton" });
                    SaveAndClose.Order = ToolbarItemOrder.Secondary;
                    SaveAndClose.Text = "Save And Close";
                    ToolbarItems.Add(SaveAndClose);

                    var SaveAndNew = new Controls.BindableToolbarItem();
                    SaveAndNew.SetBinding(MenuItem.CommandProperty, new Binding { Source = NameEntry, Path = "SaveCommand" });
                    SaveAndNew.SetBinding(MenuItem.CommandParameterProperty, new Binding { Source = "SaveAndNew" });
                    SaveAndNew.SetBinding(Controls.BindableToolbarItem.IsVisibleProperty, new Binding { Source = NameEntry, Path = "ShowSaveButton" });
                    SaveAndNew.Order = ToolbarItemOrder.Secondary;
                    SaveAndNew.Text = "Save And New";
                    ToolbarItems.Add(SaveAndNew);

                    var SaveAndContinue = new Controls.BindableToolbarItem();
                    SaveAndContinue.SetBinding(MenuItem.CommandProperty, new Binding { Source = NameEntry, Path = "SaveCommand" });
                    SaveAndContinue.SetBinding(MenuItem.CommandParameterProperty, new Binding { Source = "SaveAndContinue" });
                    SaveAndContinue.SetBinding(Controls.BindableToolbarItem.IsVisibleProperty, new Binding { Source = NameEntry, Path = "ShowSaveButton" });
                    SaveAndContinue.Order = ToolbarItemOrder.Secondary;
                    SaveAndContinue.Text = "Save And Continue Edit";
                    ToolbarItems.Add(SaveAndContinue);

                    var SaveAndApprove = new Controls.BindableToolbarItem();
                    SaveAndApprove.SetBinding(MenuItem.CommandProperty, new Binding { Source = NameEntry, Path = "SaveCommand" });
                    SaveAndApprove.SetBinding(MenuItem.CommandParameterProperty, new Binding { Source = "SaveAndApprove" });
                    SaveAndApprove.SetBinding(Controls.BindableToolbarItem.IsVisibleProperty, new Binding { Source = NameEntry, Path = "ShowSaveButton" });
                    SaveAndApprove.Order = ToolbarItemOrder.Secondary;
                    SaveAndApprove.Text = "Save And Approve";
                    ToolbarItems.Add(SaveAndApprove);

                    var PurchaseInvoice = new Controls.BindableToolbarItem();
                    PurchaseInvoice.SetBinding(MenuItem.CommandProperty, new Binding { Source = NameEntry, Path = "CreatePurchaseInvoiceCommand" });
                    PurchaseInvoice.SetBinding(Controls.BindableToolbarItem.IsVisibleProperty, new Binding { Source = NameEntry, Path = "ShowCreateInvoiceButton" });
                    PurchaseInvoice.Order = ToolbarItemOrder.Secondary;
                    PurchaseInvoice.Text = "Create Purchase Invoice";
                    ToolbarItems.Add(PurchaseInvoice);

                    var PurchaseDelivery = new Controls.BindableToolbarItem();
                    PurchaseDelivery.SetBinding(MenuItem.CommandProperty, new Binding { Source = NameEntry, Path = "CreatePurchaseReceiptCommand" });
                    PurchaseDelivery.SetBinding(Controls.BindableToolbarItem.IsVisibleProperty, new Binding { Source = NameEntry, Path = "ShowCreateDeliveryButton" });
                    PurchaseDelivery.Order = ToolbarItemOrder.Secondary;
                    PurchaseDelivery.Text = "Create Good Receiving";
                    ToolbarItems.Add(PurchaseDelivery);

                    // Pending uses ShowPendingOptionButton, so it can show independently of
                    // Approve.
                    var Pending = new Controls.BindableToolbarItem();
                    Pending.SetBinding(MenuItem.CommandProperty, new Binding { Source = NameEntry, Path = "MarkAsPendingCommand" });
                    Pending.SetBinding(Controls.BindableToolbarItem.IsVisibleProperty, new Binding { Source = NameEntry, Path = "ShowPendingOptionButton" });
                    Pending.Order = ToolbarItemOrder.Secondary;
                    Pending.Text = "Pending";
                    ToolbarItems.Add(Pending);

                    var Approve = new Controls.BindableToolbarItem();
                    Approve.SetBinding(MenuItem.CommandProperty, new Binding { Source = NameEntry, Path = "MarkAsApprovedCommand" });
                    // Approve uses ShowOptionButton, which is separate from the ShowSaveButton
                    // flag that controls "Save And Approve".
                    Approve.SetBinding(Controls.BindableToolbarItem.IsVisibleProperty, new Binding { Source = NameEntry, Path = "ShowOptionButton" });
                    Approve.Order = ToolbarItemOrder.Secondary;
                    Approve.Text = "Approve";
                    ToolbarItems.Add(Approve);

                    // Two items share the label "Revise". This one goes through SaveCommand with
                    // the "Revise" parameter, while the next one calls OpenReviseCommand.
                    // ShowReviseButton and ShowReviseButtonApproved decide which one shows. If
                    // both are true, the menu lists "Revise" twice.
                    var Revise = new Controls.BindableToolbarItem();
                    Revise.SetBinding(MenuItem.CommandProperty, new Binding { Source = NameEntry, Path = "SaveCommand" });
                    Revise.SetBinding(MenuItem.CommandParameterProperty, new Binding { Source = "Revise" });
                    Revise.SetBinding(Controls.BindableToolbarItem.IsVisibleProperty, new Binding { Source = NameEntry, Path = "ShowReviseButton" });
                    Revise.Order = ToolbarItemOrder.Secondary;
                    Revise.Text = "Revise";
                    ToolbarItems.Add(Revise);

                    var ReviseApproved = new Controls.BindableToolbarItem();
                    ReviseApproved.SetBinding(MenuItem.CommandProperty, new Binding { Source = NameEntry, Path = "OpenReviseCommand" });
                    ReviseApproved.SetBinding(Controls.BindableToolbarItem.IsVisibleProperty, new Binding { Source = NameEntry, Path = "ShowReviseButtonApproved" });
                    ReviseApproved.Order = ToolbarItemOrder.Secondary;
                    ReviseApproved.Text = "Revise";
                    ToolbarItems.Add(ReviseApproved);

                    var Cancelled = new Controls.BindableToolbarItem();
                    Cancelled.SetBinding(MenuItem.CommandProperty, new Binding { Source = NameEntry, Path = "MarkAsCancelledCommand" });
                    Cancelled.SetBinding(Controls.BindableToolbarItem.IsVisibleProperty, new Binding { Source = NameEntry, Path = "ShowCancelButton" });
                    Cancelled.Order = ToolbarItemOrder.Secondary;
                    Cancelled.Text = "Cancelled";
                    ToolbarItems.Add(Cancelled);

                    var Completed = new Controls.BindableToolbarItem();
                    Completed.SetBinding(MenuItem.CommandProperty, new Binding { Source = NameEntry, Path = "MarkAsCompletedCommand" });
                    Completed.SetBinding(Controls.BindableToolbarItem.IsVisibleProperty, new Binding { Source = NameEntry, Path = "ShowCompletedButton" });
                    Completed.Order = ToolbarItemOrder.Secondary;
                    Completed.Text = "Completed";
                    ToolbarItems.Add(Completed);


                    // Copy, Download PDF and Send all bind to ShowCopyPrintButton and appear or
                    // disappear as a group.
                    var CopyPurchaseOrder = new Controls.BindableToolbarItem();
                    CopyPurchaseOrder.SetBinding(MenuItem.CommandProperty, new Binding { Source = NameEntry, Path = "CopyPurchaseOrderCommand" });
                    CopyPurchaseOrder.SetBinding(Controls.BindableToolbarItem.IsVisibleProperty, new Binding { Source = NameEntry, Path = "ShowCopyPrintButton" });
                    CopyPurchaseOrder.Order = ToolbarItemOrder.Secondary;
                    CopyPurchaseOrder.Text = "Copy";
                    ToolbarItems.Add(CopyPurchaseOrder);

                    var PDF = new Controls.BindableToolbarItem();
                    PDF.SetBinding(MenuItem.CommandProperty, new Binding { Source = NameEntry, Path = "PDFCommand" });
                    PDF.SetBinding(Controls.BindableToolbarItem.IsVisibleProperty, new Binding { Source = NameEntry, Path = "ShowCopyPrintButton" });
                    PDF.Order = ToolbarItemOrder.Secondary;
                    PDF.Text = "Download PDF";
                    ToolbarItems.Add(PDF);

                    var Send1 = new Controls.BindableToolbarItem();
                    Send1.SetBinding(MenuItem.CommandProperty, new Binding { Source = NameEntry, Path = "SendCommand" });
                    Send1.SetBinding(Controls.BindableToolbarItem.IsVisibleProperty, new Binding { Source = NameEntry, Path = "ShowCopyPrintButton" });
                    Send1.Order = ToolbarItemOrder.Secondary;
                    Send1.Text = "Send";
                    ToolbarItems.Add(Send1);


                    break;
            }
        }
    }
}
