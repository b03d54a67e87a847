/*
 * Builds the code-behind for a purchase return form page. It fills the XAML-declared attachment
 * list, item list and confirmation popup with templates built in code, then adds toolbar items
 * that depend on the platform. On iOS a single icon item opens an action sheet. On Android a set
 * of overflow-menu items appears, one per action, each shown or hidden by a flag. Every toolbar
 * command and flag is looked up by property name on the object in NameEntry, so that object must
 * expose the named commands and booleans.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Net.Http;
using Newtonsoft.Json;

using Acr.UserDialogs;
using LorroTix.Controls;
using LorroTix.Services;
using Syncfusion.ListView.XForms;
using Syncfusion.SfMaskedEdit.XForms;
using Plugin.Settings;
using Plugin.Settings.Abstractions;
using Syncfusion.XForms.PopupLayout;
using Syncfusion.XForms.ComboBox;

namespace LorroTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PurchaseReturnFormView : ContentPage
    {
        /// <summary>
        /// Each toolbar binding below uses this property's value as its Source, so the named
        /// command and visibility paths are resolved against it.
        /// </summary>
        public object NameEntry { get; }
        public PurchaseReturnFormView()
        {
            // Must run first: it creates the named XAML elements (attachmentListView, listView,
            // Confirmation) that the following lines dereference.
            InitializeComponent();
            attachmentListView.ItemTemplate = CreateAttachmentItemTemplate();
            // The cell and footer templates are built by factory methods, so a new cell or summary
            // footer is created each time the list needs one.
            listView.ItemTemplate = new DataTemplate(CreateItemViewCell);
            listView.FooterTemplate = new DataTemplate(CreateSummaryCell);
            // The confirmation popup's header and content come from template objects whose
            // LoadDataTemplate methods act as factories. Several toolbar items below pass this
            // popup as their command parameter.
            Confirmation.PopupView.HeaderTemplate = new DataTemplate(new ConfirmationTitleTemplate().LoadDataTemplate);
            Confirmation.PopupView.ContentTemplate = new DataTemplate(new ConfirmationContentTemplate().LoadDataTemplate);
            // Only iOS and Android get toolbar items. On any other platform the switch matches no
            // case and the page has none.
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    {
                        // On iOS every action goes through one primary icon instead of separate
                        // menu entries. Its visibility is fixed to true rather than bound.
                        BindableToolbarItem tbiACTION = new BindableToolbarItem();
                        tbiACTION.SetBinding(MenuItem.CommandProperty, new Binding("DisplayActionSheetCommand", source: NameEntry));
                        // With no Path, this binding yields the Confirmation popup itself, so the
                        // action sheet command receives it as its parameter.
                        tbiACTION.SetBinding(MenuItem.CommandParameterProperty, new Binding { Source = Confirmation });
                        tbiACTION.IsVisible = true;
                        tbiACTION.IconImageSource = "toolbar.png";
                        tbiACTION.Order = ToolbarItemOrder.Primary;
                        this.ToolbarItems.Add(tbiACTION);
                        break;
                    }
                case Device.Android:
                    {
                        // Secondary order puts these items in the Android overflow menu, in the
                        // order they are added.
                        BindableToolbarItem tbiSAVE = new BindableToolbarItem();
                        tbiSAVE.SetBinding(MenuItem.CommandProperty, new Binding("SaveCommand", source: NameEntry));
                        // The four save variants share the ShowSaveButton flag, so they appear and
                        // disappear together.
                        tbiSAVE.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding("ShowSaveButton", source: NameEntry));
                        tbiSAVE.Order = ToolbarItemOrder.Secondary;
                        tbiSAVE.Text = "Save And Close";
                        this.ToolbarItems.Add(tbiSAVE);

                        BindableToolbarItem tbiSAVE_NEW = new BindableToolbarItem();
                        tbiSAVE_NEW.SetBinding(MenuItem.CommandProperty, new Binding("SaveAndNewCommand", source: NameEntry));
                        tbiSAVE_NEW.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding("ShowSaveButton", source: NameEntry));
                        tbiSAVE_NEW.Order = ToolbarItemOrder.Secondary;
                        tbiSAVE_NEW.Text = "Save And New";
                        this.ToolbarItems.Add(tbiSAVE_NEW);

                        BindableToolbarItem tbiSAVE_CONTINUE = new BindableToolbarItem();
                        tbiSAVE_CONTINUE.SetBinding(MenuItem.CommandProperty, new Binding("SaveAndContinueCommand", source: NameEntry));
                        tbiSAVE_CONTINUE.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding("ShowSaveButton", source: NameEntry));
                        tbiSAVE_CONTINUE.Order = ToolbarItemOrder.Secondary;
                        tbiSAVE_CONTINUE.Text = "Save And Continue Edit";
                        this.ToolbarItems.Add(tbiSAVE_CONTINUE);

                        BindableToolbarItem tbiSAVE_APPROVE = new BindableToolbarItem();
                        tbiSAVE_APPROVE.SetBinding(MenuItem.CommandProperty, new Binding("SaveAndApproveCommand", source: NameEntry));
                        tbiSAVE_APPROVE.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding("ShowSaveButton", source: NameEntry));
                        // Like the iOS action item, the approve variants and Revise receive the
                        // Confirmation popup as their parameter, presumably so the command can ask
                        // before acting. Items without this binding get a null parameter.
                        tbiSAVE_APPROVE.SetBinding(MenuItem.CommandParameterProperty, new Binding { Source = Confirmation });
                        tbiSAVE_APPROVE.Order = ToolbarItemOrder.Secondary;
                        tbiSAVE_APPROVE.Text = "Save And Approve";
                        this.ToolbarItems.Add(tbiSAVE_APPROVE);

                        BindableToolbarItem tbiAS_PENDING = new BindableToolbarItem();
                        tbiAS_PENDING.SetBinding(MenuItem.CommandProperty, new Binding("MarkAsPendingCommand", source: NameEntry));
                        // Pending has its own ShowPendingOptionButton flag, and Approve below uses
                        // ShowOptionButton, so these two can be toggled apart from the save items.
                        tbiAS_PENDING.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding("ShowPendingOptionButton", source: NameEntry));
                        tbiAS_PENDING.Order = ToolbarItemOrder.Secondary;
                        tbiAS_PENDING.Text = "Pending";
                        this.ToolbarItems.Add((tbiAS_PENDING));

                        BindableToolbarItem tbiAS_APPROVED = new BindableToolbarItem();
                        tbiAS_APPROVED.SetBinding(MenuItem.CommandProperty, new Binding("MarkAsApprovedCommand", source: NameEntry));
                        tbiAS_APPROVED.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding("ShowOptionButton", source: NameEntry));
                        tbiAS_APPROVED.SetBinding(MenuItem.CommandParameterProperty, new Binding { Source = Confirmation });
                        
                        tbiAS_APPROVED.Order = ToolbarItemOrder.Secondary;
                        tbiAS_APPROVED.Text = "Approve";
                        this.ToolbarItems.Add(tbiAS_APPROVED);

                        BindableToolbarItem tbiREVISE = new BindableToolbarItem();
                        tbiREVISE.SetBinding(MenuItem.CommandProperty, new Binding("ReviseCommand", source: NameEntry));
                        tbiREVISE.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding("ShowReviseButton", source: NameEntry));
                        // Two items are both titled "Revise". This one runs ReviseCommand under
                        // ShowReviseButton, while the next runs OpenReviseCommand under
                        // ShowAfterApprovedButton. Both can show at once only if both flags are
                        // true.
                        tbiREVISE.SetBinding(MenuItem.CommandParameterProperty, new Binding { Source = Confirmation });
                        tbiREVISE.Order = ToolbarItemOrder.Secondary;
                        tbiREVISE.Text = "Revise";
                        this.ToolbarItems.Add(tbiREVISE);

                        BindableToolbarItem tbiOPENREVISE = new BindableToolbarItem();
                        tbiOPENREVISE.SetBinding(MenuItem.CommandProperty, new Binding("OpenReviseCommand", source: NameEntry));
                        tbiOPENREVISE.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding("ShowAfterApprovedButton", source: NameEntry));
                        tbiOPENREVISE.Order = ToolbarItemOrder.Secondary;
                        tbiOPENREVISE.Text = "Revise";
                        this.ToolbarItems.Add(tbiOPENREVISE);

                        BindableToolbarItem tbiMARK_VOID = new BindableToolbarItem();
                        tbiMARK_VOID.SetBinding(MenuItem.CommandProperty, new Binding("MarkAsVoidCommand", source: NameEntry));
                        // Void shares ShowAfterApprovedButton with the second Revise item, so both
                        // show or hide together.
                        tbiMARK_VOID.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding("ShowAfterApprovedButton", source: NameEntry));
                        tbiMARK_VOID.Order = ToolbarItemOrder.Secondary;
                        tbiMARK_VOID.Text = "Void";
                        this.ToolbarItems.Add(tbiMARK_VOID);

                        BindableToolbarItem tbiCOPY = new BindableToolbarItem();
                        tbiCOPY.SetBinding(MenuItem.CommandProperty, new Binding("CopyPurchaseReturnCommand", source: NameEntry));
                        // Copy, Download PDF and Send all bind to ShowCopyPrintButton and are
                        // toggled as a group.
                        tbiCOPY.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding("ShowCopyPrintButton", source: NameEntry));
                        tbiCOPY.Order = ToolbarItemOrder.Secondary;
                        tbiCOPY.Text = "Copy";
                        this.ToolbarItems.Add(tbiCOPY);

                        BindableToolbarItem tbiPDF = new BindableToolbarItem();
                        tbiPDF.SetBinding(MenuItem.CommandProperty, new Binding("PDFCommand", source: NameEntry));
                        tbiPDF.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding("ShowCopyPrintButton", source: NameEntry));
                        tbiPDF.Order = ToolbarItemOrder.Secondary;
                        tbiPDF.Text = "Download PDF";
                        this.ToolbarItems.Add(tbiPDF);

                        BindableToolbarItem tbiSEND = new BindableToolbarItem();
                        tbiSEND.SetBinding(MenuItem.CommandProperty, new Binding("SendCommand", source: NameEntry));
                        tbiSEND.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding("ShowCopyPrintButton", source: NameEntry));
                        tbiSEND.Order = ToolbarItemOrder.Secondary;
                        tbiSEND.Text = "Send";
                        this.ToolbarItems.Add(tbiSEND);

                        // The Android items are only added here and never removed, so each flag
                        // changes an item's visibility, not whether it is in ToolbarItems.
                        break;
                    }
            }
        }
    }
}
