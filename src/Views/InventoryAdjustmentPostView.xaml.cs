/*
 * Builds this page's toolbar in code once the XAML content is loaded. Twelve action items are
 * created. Each binds its Command, and most also bind IsVisible, to named properties of the object
 * held in NameEntry, so that object decides which actions run and which are shown. Several items
 * share one command and differ only in the command parameter they pass. The runtime platform then
 * decides what is added: on Android every action goes into the secondary menu, and on iOS a single
 * icon item hands off to an action sheet command.
 */
using System;
using LorroTix.Controls;
using Xamarin.Forms;

namespace LorroTix.Views
{
    public partial class InventoryAdjustmentPostView : ContentPage
    {
        /// <summary>
        /// This is the Source of every command and visibility binding below. Paths such as
        /// SaveCommand and ShowSaveButton are plain strings looked up by name on whatever object
        /// this holds, so renaming a property on that object breaks its binding without any compile
        /// error.
        /// </summary>
        public object NameEntry { get; }

        public InventoryAdjustmentPostView()
        {
            // Loads the XAML-defined content before the toolbar is assembled in code below.
            InitializeComponent();

            // The four save variants all bind to the same SaveCommand and the same ShowSaveButton
            // flag. Only the command parameter tells the command which follow-up to perform, and
            // one flag shows or hides all four together.
            var saveAndCloseMenuItem = new BindableToolbarItem()
            {
                Text = "Save And Close",
                Order = ToolbarItemOrder.Secondary,
            };
            saveAndCloseMenuItem.SetBinding(BindableToolbarItem.CommandProperty, new Binding
            {
                Source = NameEntry,
                Path = "SaveCommand"
            });
            // A binding with a Source and no Path binds to the source itself, so the command
            // parameter here is the literal string "SaveAndClose".
            saveAndCloseMenuItem.SetBinding(BindableToolbarItem.CommandParameterProperty, new Binding
            {
                Source = "SaveAndClose"
            });
            saveAndCloseMenuItem.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding
            {
                Source = NameEntry,
                Path = "ShowSaveButton"
            });

            var saveAndNewMenuItem = new BindableToolbarItem()
            {
                Text = "Save And New",
                Order = ToolbarItemOrder.Secondary,
            };
            saveAndNewMenuItem.SetBinding(BindableToolbarItem.CommandProperty, new Binding
            {
                Source = NameEntry,
                Path = "SaveCommand"
            });
            saveAndNewMenuItem.SetBinding(BindableToolbarItem.CommandParameterProperty, new Binding
            {
                Source = "SaveAndNew"
            });
            saveAndNewMenuItem.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding
            {
                Source = NameEntry,
                Path = "ShowSaveButton"
            });

            // The label reads "Save And Continue Edit" but the parameter sent is
            // "SaveAndContinue". The command only sees the parameter, so changing the text does
            // not change the behaviour.
            var saveAndContinueMenuItem = new BindableToolbarItem()
            {
                Text = "Save And Continue Edit",
                Order = ToolbarItemOrder.Secondary,
            };
            saveAndContinueMenuItem.SetBinding(BindableToolbarItem.CommandProperty, new Binding
            {
                Source = NameEntry,
                Path = "SaveCommand"
            });
            saveAndContinueMenuItem.SetBinding(BindableToolbarItem.CommandParameterProperty, new Binding
            {
                Source = "SaveAndContinue"
            });
            saveAndContinueMenuItem.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding
            {
                Source = NameEntry,
                Path = "ShowSaveButton"
            });

            var saveAndApproveMenuItem = new BindableToolbarItem()
            {
                Text = "Save And Approve",
                Order = ToolbarItemOrder.Secondary,
            };
            saveAndApproveMenuItem.SetBinding(BindableToolbarItem.CommandProperty, new Binding
            {
                Source = NameEntry,
                Path = "SaveCommand"
            });
            // Unlike the first three save items, this one passes a Tuple of the action name and
            // Confirmation. SaveCommand must therefore accept either a plain string or a
            // Tuple<string, object> as its parameter.
            saveAndApproveMenuItem.SetBinding(BindableToolbarItem.CommandParameterProperty, new Binding
            {
                Source = new Tuple<string, object>("SaveAndApprove", Confirmation)
            });
            saveAndApproveMenuItem.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding
            {
                Source = NameEntry,
                Path = "ShowSaveButton"
            });

            // Pending has its own command, MarkAsPendingCommand, and binds no command parameter.
            // It is shown by ShowPendingOptionButton rather than by the save flag.
            var pendingMenuItem = new BindableToolbarItem()
            {
                Text = "Pending",
                Order = ToolbarItemOrder.Secondary,
            };
            pendingMenuItem.SetBinding(BindableToolbarItem.CommandProperty, new Binding
            {
                Source = NameEntry,
                Path = "MarkAsPendingCommand"
            });
            pendingMenuItem.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding
            {
                Source = NameEntry,
                Path = "ShowPendingOptionButton"
            });

            // Approve from the menu goes to MarkAsApprovedCommand with Confirmation as its
            // parameter. This path is separate from Save And Approve, and the item is shown by
            // ShowOptionButton.
            var markAsApprovedMenuItem = new BindableToolbarItem()
            {
                Text = "Approve",
                Order = ToolbarItemOrder.Secondary,
            };
            markAsApprovedMenuItem.SetBinding(MenuItem.CommandProperty, new Binding
            {
                Source = NameEntry,
                Path = "MarkAsApprovedCommand"
            });
            markAsApprovedMenuItem.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding
            {
                Source = NameEntry,
                Path = "ShowOptionButton"
            });
            markAsApprovedMenuItem.SetBinding(MenuItem.CommandParameterProperty, new Binding
            {
                Source = Confirmation
            });

            // This Revise goes through SaveCommand with a ("Revise", Confirmation) tuple and is
            // shown by ShowReviseButton. A second item with the same Revise label follows.
            var reviseMenuItem = new BindableToolbarItem()
            {
                Text = "Revise",
                Order = ToolbarItemOrder.Secondary,
            };
            reviseMenuItem.SetBinding(BindableToolbarItem.CommandProperty, new Binding
            {
                Source = NameEntry,
                Path = "SaveCommand"
            });
            reviseMenuItem.SetBinding(BindableToolbarItem.CommandParameterProperty, new Binding
            {
                Source = new Tuple<string, object>("Revise", Confirmation)
            });
            reviseMenuItem.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding
            {
                Source = NameEntry,
                Path = "ShowReviseButton"
            });

            // Same label as the Revise item above, but it runs a different command,
            // OpenReviseCommand, and is shown by ShowAfterApprovedButton. Which Revise the user
            // sees depends on which of the two flags the bound object sets.
            var afterApprovalReviseMenuItem = new BindableToolbarItem()
            {
                Text = "Revise",
                Order = ToolbarItemOrder.Secondary,
            };
            afterApprovalReviseMenuItem.SetBinding(MenuItem.CommandProperty, new Binding
            {
                Source = NameEntry,
                Path = "OpenReviseCommand"
            });
            afterApprovalReviseMenuItem.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding
            {
                Source = NameEntry,
                Path = "ShowAfterApprovedButton"
            });

            // Void shares ShowAfterApprovedButton with the second Revise, so the two appear and
            // disappear together.
            var markAsVoidMenuItem = new BindableToolbarItem()
            {
                Text = "Void",
                Order = ToolbarItemOrder.Secondary,
            };
            markAsVoidMenuItem.SetBinding(MenuItem.CommandProperty, new Binding
            {
                Source = NameEntry,
                Path = "MarkAsVoidCommand"
            });
            markAsVoidMenuItem.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding
            {
                Source = NameEntry,
                Path = "ShowAfterApprovedButton"
            });

            // Copy, Download PDF and Send all take their visibility from ShowCopyPrintButton, so
            // they show as a group. None of them binds a command parameter.
            var copyAdjustmentMenuItem = new BindableToolbarItem()
            {
                Text = "Copy",
                Order = ToolbarItemOrder.Secondary,
            };
            copyAdjustmentMenuItem.SetBinding(MenuItem.CommandProperty, new Binding
            {
                Source = NameEntry,
                Path = "CopyInventoryAdjustmentCommand"
            });
            copyAdjustmentMenuItem.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding
            {
                Source = NameEntry,
                Path = "ShowCopyPrintButton"
            });

            var downloadPdfMenuItem = new BindableToolbarItem()
            {
                Text = "Download PDF",
                Order = ToolbarItemOrder.Secondary,
            };
            downloadPdfMenuItem.SetBinding(MenuItem.CommandProperty, new Binding
            {
                Source = NameEntry,
                Path = "PDFCommand"
            });
            downloadPdfMenuItem.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding
            {
                Source = NameEntry,
                Path = "ShowCopyPrintButton"
            });

            var sendEmailMenuItem = new BindableToolbarItem()
            {
                Text = "Send",
                Order = ToolbarItemOrder.Secondary,
            };
            sendEmailMenuItem.SetBinding(MenuItem.CommandProperty, new Binding
            {
                Source = NameEntry,
                Path = "SendCommand"
            });
            sendEmailMenuItem.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding
            {
                Source = NameEntry,
                Path = "ShowCopyPrintButton"
            });

            // Only Android and iOS get toolbar items. Any other RuntimePlatform value matches no
            // case, and the page is left with none.
            switch (Device.RuntimePlatform)
            {
                // Adds all twelve items as secondary entries in this sequence. Their visibility
                // bindings then hide whichever ones the bound object's flags turn off.
                case Device.Android:
                    ToolbarItems.Add(saveAndCloseMenuItem);
                    ToolbarItems.Add(saveAndNewMenuItem);
                    ToolbarItems.Add(saveAndContinueMenuItem);
                    ToolbarItems.Add(saveAndApproveMenuItem);
                    ToolbarItems.Add(pendingMenuItem);
                    ToolbarItems.Add(markAsApprovedMenuItem);
                    ToolbarItems.Add(reviseMenuItem);
                    ToolbarItems.Add(afterApprovalReviseMenuItem);
                    ToolbarItems.Add(markAsVoidMenuItem);
                    ToolbarItems.Add(copyAdjustmentMenuItem);
                    ToolbarItems.Add(downloadPdfMenuItem);
                    ToolbarItems.Add(sendEmailMenuItem);
                    break;
                // On iOS the individual actions are not added as toolbar items. A single primary
                // icon button is added instead and runs DisplayActionSheetCommand.
                case Device.iOS:
                    // IsVisible is set directly to true with no binding, so this button stays
                    // shown whatever flags the bound object sets.
                    BindableToolbarItem toolbarItem = new BindableToolbarItem
                    {
                        IconImageSource = "toolbar.png",
                        Order = ToolbarItemOrder.Primary,
                        IsVisible = true,
                    };
                    toolbarItem.SetBinding(MenuItem.CommandProperty, new Binding
                    {
                        Source = NameEntry,
                        Path = "DisplayActionSheetCommand"
                    });
                    // Confirmation is bound as the parameter, the same value the approve and
                    // revise items pass, so the action sheet command receives it too.
                    toolbarItem.SetBinding(MenuItem.CommandParameterProperty, new Binding
                    {
                        Source = Confirmation
                    });
                    ToolbarItems.Add(toolbarItem);
                    break;
            }
        }

    }
}
