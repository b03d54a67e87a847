/*
 * Builds the sale return form page and gives it a platform-specific toolbar whose actions are all
 * resolved by name on the object held in NameEntry. After the XAML is loaded, the constructor sets
 * templates on two list views, then creates thirteen toolbar items. Each item's command, and for
 * most items its visibility and command parameter, are bound to named properties of that source
 * object. On iOS only a single icon that opens an action sheet is added. On Android twelve
 * secondary menu entries are added instead. Other platforms receive no toolbar items, because the
 * switch has no default branch.
 */
using System;
using LorroTix.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SaleReturnFormView : ContentPage
    {
        #region Public Properties

        /// <summary>
        /// The binding source for every toolbar item below; names such as SaveCommand and
        /// ShowSaveButton are looked up on this object when the bindings resolve.
        /// </summary>
        public object NameEntry { get; }

        #endregion

        #region Constructor

        public SaleReturnFormView()
        {
            // Must run before the next two lines, because listView and attachmentListView are
            // fields created from the XAML inside this call.
            InitializeComponent();
            listView.RightSwipeTemplate = CreateDeleteSwipeTemplate();
            attachmentListView.ItemTemplate = CreateAttachmentTemplate();

            #region Toolbar Items

            // The iOS entry has no visibility binding, so it keeps IsVisible = true and is always
            // shown there; its command is expected to offer the actions itself.
            var saveCommandToolbarButton = new BindableToolbarItem()
            {
                IsVisible = true,
                IconImageSource = "toolbar.png",
                Order = ToolbarItemOrder.Primary,
            };
            saveCommandToolbarButton.SetBinding(MenuItem.CommandProperty, new Binding("DisplayActionSheetCommand", source: NameEntry));

            // The first four entries all invoke SaveCommand and differ only in their parameter; a
            // Binding with no path and a string Source yields that string, so the command receives
            // "SaveAndClose".
            var bindableToolbarButton1 = new BindableToolbarItem()
            {
                Order = ToolbarItemOrder.Secondary,
                Text = "Save And Close"
            };
            bindableToolbarButton1.SetBinding(MenuItem.CommandProperty, new Binding("SaveCommand", source: NameEntry));
            bindableToolbarButton1.SetBinding(MenuItem.CommandParameterProperty, new Binding(){Source = "SaveAndClose"});
            // The four save variants share the ShowSaveButton flag, so they appear and disappear
            // together.
            bindableToolbarButton1.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding("ShowSaveButton", source: NameEntry));

            var bindableToolbarButton2 = new BindableToolbarItem()
            {
                Order = ToolbarItemOrder.Secondary,
                Text = "Save And New"
            };
            bindableToolbarButton2.SetBinding(MenuItem.CommandProperty, new Binding("SaveCommand", source: NameEntry));
            bindableToolbarButton2.SetBinding(MenuItem.CommandParameterProperty, new Binding(){Source = "SaveAndNew"});
            bindableToolbarButton2.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding("ShowSaveButton", source: NameEntry));

            var bindableToolbarButton3 = new BindableToolbarItem()
            {
                Order = ToolbarItemOrder.Secondary,
                Text = "Save And Continue Edit"
            };
            bindableToolbarButton3.SetBinding(MenuItem.CommandProperty, new Binding("SaveCommand", source: NameEntry));
            bindableToolbarButton3.SetBinding(MenuItem.CommandParameterProperty, new Binding(){Source = "SaveAndContinue"});
            bindableToolbarButton3.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding("ShowSaveButton", source: NameEntry));

            var bindableToolbarButton4 = new BindableToolbarItem()
            {
                Order = ToolbarItemOrder.Secondary,
                Text = "Save And Approve"
            };
            bindableToolbarButton4.SetBinding(MenuItem.CommandProperty, new Binding("SaveCommand", source: NameEntry));
            // The parameter pairs the mode name with Confirmation, read once here when the tuple
            // is built; later changes to Confirmation do not reach this tuple.
            bindableToolbarButton4.SetBinding(MenuItem.CommandParameterProperty, new Binding(){Source = new Tuple<string, object>("SaveAndApprove", Confirmation)});
            bindableToolbarButton4.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding("ShowSaveButton", source: NameEntry));

            // Pending and Approve take no parameter and are shown by separate flags,
            // ShowPendingOptionButton and ShowOptionButton.
            var bindableToolbarButton5 = new BindableToolbarItem()
            {
                Order = ToolbarItemOrder.Secondary,
                Text = "Pending"
            };
            bindableToolbarButton5.SetBinding(MenuItem.CommandProperty, new Binding("MarkAsPendingCommand", source: NameEntry));
            bindableToolbarButton5.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding("ShowPendingOptionButton", source: NameEntry));

            var bindableToolbarButton6 = new BindableToolbarItem()
            {
                Order = ToolbarItemOrder.Secondary,
                Text = "Approve"
            };
            bindableToolbarButton6.SetBinding(MenuItem.CommandProperty, new Binding("MarkAsApprovedCommand", source: NameEntry));
            bindableToolbarButton6.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding("ShowOptionButton", source: NameEntry));

            // This first Revise entry reuses SaveCommand with a ("Revise", Confirmation) pair and
            // is gated by ShowReviseButton; the second Revise below is a different action gated by
            // ShowAfterApprovedButton, so if both flags are true, two Revise entries are listed.
            var bindableToolbarButton7 = new BindableToolbarItem()
            {
                Order = ToolbarItemOrder.Secondary,
                Text = "Revise"
            };
            bindableToolbarButton7.SetBinding(MenuItem.CommandProperty, new Binding("SaveCommand", source: NameEntry));
            bindableToolbarButton7.SetBinding(MenuItem.CommandParameterProperty, new Binding(){Source = new Tuple<string, object>("Revise", Confirmation)});
            bindableToolbarButton7.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding("ShowReviseButton", source: NameEntry));

            var bindableToolbarButton8 = new BindableToolbarItem()
            {
                Order = ToolbarItemOrder.Secondary,
                Text = "Revise"
            };
            bindableToolbarButton8.SetBinding(MenuItem.CommandProperty, new Binding("OpenReviseCommand", source: NameEntry));
            bindableToolbarButton8.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding("ShowAfterApprovedButton", source: NameEntry));

            var bindableToolbarButton9 = new BindableToolbarItem()
            {
                Order = ToolbarItemOrder.Secondary,
                Text = "Void"
            };
            bindableToolbarButton9.SetBinding(MenuItem.CommandProperty, new Binding("MarkAsVoidCommand", source: NameEntry));
            // Void passes a one-item tuple holding only Confirmation, unlike the two-item tuples
            // given to SaveCommand.
            bindableToolbarButton9.SetBinding(MenuItem.CommandParameterProperty, new Binding(){Source = new Tuple<object>(Confirmation)});
            // Void shares ShowAfterApprovedButton with the second Revise entry, so the two are
            // shown together.
            bindableToolbarButton9.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding("ShowAfterApprovedButton", source: NameEntry));

            // Copy, Download PDF and Send share ShowCopyPrintButton and carry no command
            // parameter.
            var bindableToolbarButton10 = new BindableToolbarItem()
            {
                Order = ToolbarItemOrder.Secondary,
                Text = "Copy"
            };
            bindableToolbarButton10.SetBinding(MenuItem.CommandProperty, new Binding("CopySaleReturnCommand", source: NameEntry));
            bindableToolbarButton10.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding("ShowCopyPrintButton", source: NameEntry));

            var bindableToolbarButton11 = new BindableToolbarItem()
            {
                Order = ToolbarItemOrder.Secondary,
                Text = "Download PDF"
            };
            bindableToolbarButton11.SetBinding(MenuItem.CommandProperty, new Binding("PDFCommand", source: NameEntry));
            bindableToolbarButton11.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding("ShowCopyPrintButton", source: NameEntry));

            var bindableToolbarButton12 = new BindableToolbarItem()
            {
                Order = ToolbarItemOrder.Secondary,
                Text = "Send"
            };
            bindableToolbarButton12.SetBinding(MenuItem.CommandProperty, new Binding("SendCommand", source: NameEntry));
            bindableToolbarButton12.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding("ShowCopyPrintButton", source: NameEntry));

            // All thirteen items are created on every platform, but only the branch matching the
            // running platform adds any of them to ToolbarItems.
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    // On iOS the twelve secondary entries are built and bound but never added.
                    ToolbarItems.Add(saveCommandToolbarButton);
                    break;

                case Device.Android:
                    // Items are appended in this sequence, so reordering these lines changes the
                    // order of the Android menu entries.
                    ToolbarItems.Add(bindableToolbarButton1);
                    ToolbarItems.Add(bindableToolbarButton2);
                    ToolbarItems.Add(bindableToolbarButton3);
                    ToolbarItems.Add(bindableToolbarButton4);
                    ToolbarItems.Add(bindableToolbarButton5);
                    ToolbarItems.Add(bindableToolbarButton6);
                    ToolbarItems.Add(bindableToolbarButton7);
                    ToolbarItems.Add(bindableToolbarButton8);
                    ToolbarItems.Add(bindableToolbarButton9);
                    ToolbarItems.Add(bindableToolbarButton10);
                    ToolbarItems.Add(bindableToolbarButton11);
                    ToolbarItems.Add(bindableToolbarButton12);
                    break;
            }

            #endregion

        }

        #endregion
    }
}
