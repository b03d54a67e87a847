using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LorroTix.Controls;
using LorroTix.ViewModels;

namespace LorroTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SaleDeliveryFormView : ContentPage
    {
        public object NameEntry { get; }

        public SaleDeliveryFormView()
        {
            // Each Binding below takes NameEntry and Confirmation as their values at the moment it
            // is built. Changing either one later does not reach these items.
            InitializeComponent();
            // Only iOS and Android get toolbar items. There is no default case, so any other
            // platform gets none from this constructor.
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    {
                        // IsVisible is set here rather than bound, so the iOS button shows in
                        // every record state. Per-state choices belong to whatever
                        // DisplayActionSheetCommand offers.
                        var tool = new BindableToolbarItem()
                        {
                            IsVisible = true,
                            IconImageSource = "toolbar.png",
                            Order = ToolbarItemOrder.Primary,
                        };
                        tool.SetBinding(MenuItem.CommandProperty, new Binding("DisplayActionSheetCommand", source: NameEntry));
                        tool.SetBinding(MenuItem.CommandParameterProperty, new Binding(".", source: Confirmation));

                        ToolbarItems.Add(tool);
                    }

                    break;

                case Device.Android:
                    {
                        // Secondary items appear in the overflow menu in the order they are added.
                        // Reordering the Add calls reorders the menu.
                        var SaveAndClose = new BindableToolbarItem()
                        {
                            Order = ToolbarItemOrder.Secondary,
                            Text = "Save And Close"
                        };
                        SaveAndClose.SetBinding(MenuItem.CommandProperty, new Binding("SaveCommand", source: NameEntry));
                        // Binding to a source with no path yields the source itself, so the
                        // parameter is the literal string. SaveCommand tells the save variants
                        // apart only by this string, which differs from the menu text (for example
                        // "SaveAndContinue").
                        SaveAndClose.SetBinding(MenuItem.CommandParameterProperty, new Binding(".", source: "SaveAndClose"));
                        SaveAndClose.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding("ShowSaveButton", source: NameEntry));

                        ToolbarItems.Add(SaveAndClose);


                        // All four save variants share SaveCommand and ShowSaveButton, so they
                        // always appear and disappear together.
                        var SaveAndNew = new BindableToolbarItem()
                        {
                            Order = ToolbarItemOrder.Secondary,
                            Text = "Save And New"
                        };
                        SaveAndNew.SetBinding(MenuItem.CommandProperty, new Binding("SaveCommand", source: NameEntry));
                        SaveAndNew.SetBinding(MenuItem.CommandParameterProperty, new Binding(".", source: "SaveAndNew"));
                        SaveAndNew.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding("ShowSaveButton", source: NameEntry));

                        ToolbarItems.Add(SaveAndNew);


                        var SaveAndContinueEdit = new BindableToolbarItem()
                        {
                            Order = ToolbarItemOrder.Secondary,
                            Text = "Save And Continue Edit"
                        };
                        SaveAndContinueEdit.SetBinding(MenuItem.CommandProperty, new Binding("SaveCommand", source: NameEntry));
                        SaveAndContinueEdit.SetBinding(MenuItem.CommandParameterProperty, new Binding(".", source: "SaveAndContinue"));
                        SaveAndContinueEdit.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding("ShowSaveButton", source: NameEntry));

                        ToolbarItems.Add(SaveAndContinueEdit);


                        var SaveAndApprove = new BindableToolbarItem()
                        {
                            Order = ToolbarItemOrder.Secondary,
                            Text = "Save And Approve"
                        };
                        SaveAndApprove.SetBinding(MenuItem.CommandProperty, new Binding("SaveCommand", source: NameEntry));
                        // Unlike the plain save variants, this one passes a Tuple of mode and
                        // Confirmation. SaveCommand therefore receives either a string or a
                        // Tuple<string, object> and has to accept both shapes.
                        SaveAndApprove.SetBinding(MenuItem.CommandParameterProperty, new Binding(".", source: new Tuple<string, object>("SaveAndApprove", Confirmation)));
                        SaveAndApprove.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding("ShowSaveButton", source: NameEntry));

                        ToolbarItems.Add(SaveAndApprove);




                        // Pending passes no command parameter, while Approve passes Confirmation.
                        var PendingOption = new BindableToolbarItem()
                        {
                            Order = ToolbarItemOrder.Secondary,
                            Text = "Pending"
                        };
                        PendingOption.SetBinding(MenuItem.CommandProperty, new Binding("MarkAsPendingCommand", source: NameEntry));
                        PendingOption.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding("ShowPendingOptionButton", source: NameEntry));

                        ToolbarItems.Add(PendingOption);


                        var ApproveOption = new BindableToolbarItem()
                        {
                            Order = ToolbarItemOrder.Secondary,
                            Text = "Approve"
                        };
                        ApproveOption.SetBinding(MenuItem.CommandProperty, new Binding("MarkAsApprovedCommand", source: NameEntry));
                        ApproveOption.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding("ShowOptionButton", source: NameEntry));
                        ApproveOption.SetBinding(MenuItem.CommandParameterProperty, new Binding(".", source: Confirmation));

                        ToolbarItems.Add(ApproveOption);






                        // This Revise goes through SaveCommand with a mode Tuple and shows on
                        // ShowReviseButton. The second Revise item opens OpenReviseCommand on
                        // ShowAfterApprovedButton. Both carry the same label, and both show when
                        // both flags are true.
                        var Revise = new BindableToolbarItem()
                        {
                            Order = ToolbarItemOrder.Secondary,
                            Text = "Revise"
                        };
                        Revise.SetBinding(MenuItem.CommandProperty, new Binding("SaveCommand", source: NameEntry));
                        Revise.SetBinding(MenuItem.CommandParameterProperty, new Binding(".", source: new Tuple<string, object>("Revise", Confirmation)));
                        Revise.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding("ShowReviseButton", source: NameEntry));

                        ToolbarItems.Add(Revise);



                        var ReviseOption = new BindableToolbarItem()
                        {
                            Order = ToolbarItemOrder.Secondary,
                            Text = "Revise"
                        };
                        ReviseOption.SetBinding(MenuItem.CommandProperty, new Binding("OpenReviseCommand", source: NameEntry));
                        ReviseOption.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding("ShowAfterApprovedButton", source: NameEntry));

                        ToolbarItems.Add(ReviseOption);



                        // Void, Create Sale Invoice and the OpenReviseCommand Revise all follow
                        // ShowAfterApprovedButton.
                        var VoidOption = new BindableToolbarItem()
                        {
                            Order = ToolbarItemOrder.Secondary,
                            Text = "Void"
                        };
                        VoidOption.SetBinding(MenuItem.CommandProperty, new Binding("MarkAsVoidCommand", source: NameEntry));
                        VoidOption.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding("ShowAfterApprovedButton", source: NameEntry));

                        ToolbarItems.Add(VoidOption);


                        var ProdcitionOption = new BindableToolbarItem()
                        {
                            Order = ToolbarItemOrder.Secondary,
                            Text = "Create Sale Invoice"
                        };
                        ProdcitionOption.SetBinding(MenuItem.CommandProperty, new Binding("CreateSaleInvoiceCommand", source: NameEntry));
                        ProdcitionOption.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding("ShowAfterApprovedButton", source: NameEntry));

                        ToolbarItems.Add(ProdcitionOption);




                        // Copy, Download PDF and Send all follow ShowCopyPrintButton.
                        var CopyOption = new BindableToolbarItem()
                        {
                            Order = ToolbarItemOrder.Secondary,
                            Text = "Copy"
                        };
                        CopyOption.SetBinding(MenuItem.CommandProperty, new Binding("CopySaleDeleiveryCommand", source: NameEntry));
                        CopyOption.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding("ShowCopyPrintButton", source: NameEntry));

                        ToolbarItems.Add(CopyOption);

                        var PrintOption = new BindableToolbarItem()
                        {
                            Order = ToolbarItemOrder.Secondary,
                            Text = "Download PDF"
                        };
                        PrintOption.SetBinding(MenuItem.CommandProperty, new Binding("PDFCommand", source: NameEntry));
                        PrintOption.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding("ShowCopyPrintButton", source: NameEntry));

                        ToolbarItems.Add(PrintOption);

                        var SendEmailOption = new BindableToolbarItem()
                        {
                            Order = ToolbarItemOrder.Secondary,
                            Text = "Send"
                        };
                        SendEmailOption.SetBinding(MenuItem.CommandProperty, new Binding("SendCommand", source: NameEntry));
                        SendEmailOption.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding("ShowCopyPrintButton", source: NameEntry));

                        ToolbarItems.Add(SendEmailOption);


                    }

                    break;
            }
        }
    }

    
}
