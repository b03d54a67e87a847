/*
 * Builds the sale invoice form page in code on top of its XAML. The list gets its header, swipe
 * and item templates, the confirmation popup gets its title and content templates, and the toolbar
 * is filled per platform. On iOS one primary button hands the Confirmation popup to
 * DisplayActionSheetCommand. On Android a set of secondary menu entries each binds its Command and
 * IsVisible to members named from SaleInvoiceFormViewModel, read from NameEntry. Several entries
 * share SaveCommand and differ only by their command parameter, which is either a plain string or
 * a tuple of a string and the popup.
 */
using System;
using LorroTix.Behaviors;
using LorroTix.Controls;
using LorroTix.ViewModels;
using Syncfusion.ListView.XForms;
using Syncfusion.SfAutoComplete.XForms;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.PopupLayout;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SaleInvoiceFormView : ContentPage
    {
        /// <summary>
        /// Source object for every view-model binding in the toolbar code below. The paths are
        /// taken with nameof from SaleInvoiceFormViewModel, so renaming a view-model member breaks
        /// the build here instead of silently leaving a binding unresolved.
        /// </summary>
        public object NameEntry { get; }
        public SaleInvoiceFormView()
        {
            // Must run first, because listView and Confirmation are fields created by the XAML
            // loader. Before this call they are null, and the template assignments below would
            // throw NullReferenceException.
            InitializeComponent();
            // A DataTemplate built from a factory method calls CreateHeaderView each time the list
            // creates its header, so every header gets a new view tree instead of sharing one
            // instance.
            listView.HeaderTemplate = new DataTemplate(CreateHeaderView);
            // The swipe and item templates are passed as factory methods in the same way as the
            // header template.
            listView.RightSwipeTemplate = new DataTemplate(LoadDeleteItemTemplate);
            listView.ItemTemplate = new DataTemplate(LoadSaleInvoiceItemTemplate);
            // A new template object is created for each popup part, and only its LoadDataTemplate
            // method is kept as the factory.
            Confirmation.PopupView.HeaderTemplate = new DataTemplate(new ConfirmationTitleTemplate().LoadDataTemplate);
            Confirmation.PopupView.ContentTemplate = new DataTemplate(new ConfirmationContentTemplate().LoadDataTemplate);

            // Only iOS and Android get toolbar items. The switch has no default case, so on any
            // other RuntimePlatform the page gets no toolbar entries from this code.
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    // iOS gets a single icon button in the primary area, standing in for the whole
                    // Android overflow menu.
                    var toolbarItem = new BindableToolbarItem
                    {
                        IsVisible = true,
                        IconImageSource = "toolbar.png",
                        Order = ToolbarItemOrder.Primary
                    };

                    // The button's command is resolved as the DisplayActionSheetCommand member of
                    // NameEntry.
                    toolbarItem.SetBinding(MenuItem.CommandProperty, new Binding
                    {
                        Source = NameEntry,
                        Path = nameof(SaleInvoiceFormViewModel.DisplayActionSheetCommand)
                    });

                    // A Binding with a Source and no Path yields the source object itself, so the
                    // command receives the Confirmation popup layout as its parameter.
                    toolbarItem.SetBinding(MenuItem.CommandParameterProperty, new Binding
                    {
                        Source = Confirmation
                    });

                    ToolbarItems.Add(toolbarItem);
                    break;

                // Every Android entry goes into the secondary (overflow) menu. The order of the
                // ToolbarItems.Add calls below is the order of the entries, so moving a block
                // reorders the menu.
                case Device.Android:

                    //To Save Current Screen
                    var SaveAndCloseToolbarItem = new BindableToolbarItem
                    {
                        IsVisible = true,
                        Text = "Save And Close",
                        Order = ToolbarItemOrder.Secondary
                    };

                    // The Save And Close, Save And New and Save And Continue Edit entries all run
                    // SaveCommand. The only thing that tells them apart is the parameter bound
                    // next.
                    SaveAndCloseToolbarItem.SetBinding(MenuItem.CommandProperty, new Binding
                    {
                        Source = NameEntry,
                        Path = nameof(SaleInvoiceFormViewModel.SaveCommand)
                    });
                    // As with the iOS parameter, a Source with no Path gives the literal string.
                    // SaveCommand therefore receives "SaveAndClose" here, and "SaveAndNew" or
                    // "SaveAndContinue" from the next two entries.
                    SaveAndCloseToolbarItem.SetBinding(MenuItem.CommandParameterProperty, new Binding
                    {
                        Source = "SaveAndClose"
                    });
                    // IsVisible = true in the initializer only holds until this binding resolves.
                    // After that ShowSaveButton decides, and the same flag controls all four save
                    // entries.
                    SaveAndCloseToolbarItem.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding
                    {
                        Source = NameEntry,
                        Path = nameof(SaleInvoiceFormViewModel.ShowSaveButton)
                    });

                    ToolbarItems.Add(SaveAndCloseToolbarItem);

                    //To Save Current Screen
                    var SaveAndNewToolbarItem = new BindableToolbarItem
                    {
                        IsVisible = true,
                        Text = "Save And New",
                        Order = ToolbarItemOrder.Secondary
                    };

                    SaveAndNewToolbarItem.SetBinding(MenuItem.CommandProperty, new Binding
                    {
                        Source = NameEntry,
                        Path = nameof(SaleInvoiceFormViewModel.SaveCommand)
                    });
                    SaveAndNewToolbarItem.SetBinding(MenuItem.CommandParameterProperty, new Binding
                    {
                        Source = "SaveAndNew"
                    });
                    SaveAndNewToolbarItem.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding
                    {
                        Source = NameEntry,
                        Path = nameof(SaleInvoiceFormViewModel.ShowSaveButton)
                    });

                    ToolbarItems.Add(SaveAndNewToolbarItem);

                    //To Save Current Screen
                    var SaveAndContinueToolbarItem = new BindableToolbarItem
                    {
                        IsVisible = true,
                        Text = "Save And Continue Edit",
                        Order = ToolbarItemOrder.Secondary
                    };

                    SaveAndContinueToolbarItem.SetBinding(MenuItem.CommandProperty, new Binding
                    {
                        Source = NameEntry,
                        Path = nameof(SaleInvoiceFormViewModel.SaveCommand)
                    });
                    SaveAndContinueToolbarItem.SetBinding(MenuItem.CommandParameterProperty, new Binding
                    {
                        Source = "SaveAndContinue"
                    });
                    SaveAndContinueToolbarItem.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding
                    {
                        Source = NameEntry,
                        Path = nameof(SaleInvoiceFormViewModel.ShowSaveButton)
                    });

                    ToolbarItems.Add(SaveAndContinueToolbarItem);

                    //To Save And Approve Current Screen
                    var SaveAndApproveToolbarItem = new BindableToolbarItem
                    {
                        IsVisible = true,
                        Text = "Save And Approve",
                        Order = ToolbarItemOrder.Secondary
                    };

                    SaveAndApproveToolbarItem.SetBinding(MenuItem.CommandProperty, new Binding
                    {
                        Source = NameEntry,
                        Path = nameof(SaleInvoiceFormViewModel.SaveCommand)
                    });

                    // Unlike the plain save entries, this one passes a Tuple whose Item1 is the
                    // mode "SaveAndApprove" and whose Item2 is the Confirmation popup. SaveCommand
                    // thus receives either a string or a Tuple<string, object>, depending on which
                    // entry was tapped.
                    var confirmationTupleA = new Tuple<string, object>("SaveAndApprove", Confirmation);

                    SaveAndApproveToolbarItem.SetBinding(MenuItem.CommandParameterProperty, new Binding
                    {
                        Source = confirmationTupleA
                    });
                    SaveAndApproveToolbarItem.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding
                    {
                        Source = NameEntry,
                        Path = nameof(SaleInvoiceFormViewModel.ShowSaveButton)
                    });

                    ToolbarItems.Add(SaveAndApproveToolbarItem);

                    //To Mark As Pending
                    var PendingToolbarItem = new BindableToolbarItem
                    {
                        IsVisible = true,
                        Text = "Pending",
                        Order = ToolbarItemOrder.Secondary
                    };

                    // Pending binds no command parameter, so MarkAsPendingCommand runs with the
                    // default null parameter.
                    PendingToolbarItem.SetBinding(MenuItem.CommandProperty, new Binding
                    {
                        Source = NameEntry,
                        Path = nameof(SaleInvoiceFormViewModel.MarkAsPendingCommand)
                    });

                    // Pending has its own flag, ShowPendingOptionButton, and does not share the
                    // save entries' visibility.
                    PendingToolbarItem.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding
                    {
                        Source = NameEntry,
                        Path = nameof(SaleInvoiceFormViewModel.ShowPendingOptionButton)
                    });

                    ToolbarItems.Add(PendingToolbarItem);

                    //To Approve Current Screen
                    var ApproveToolbarItem = new BindableToolbarItem
                    {
                        IsVisible = true,
                        Text = "Approve",
                        Order = ToolbarItemOrder.Secondary
                    };

                    ApproveToolbarItem.SetBinding(MenuItem.CommandProperty, new Binding
                    {
                        Source = NameEntry,
                        Path = nameof(SaleInvoiceFormViewModel.MarkAsApprovedCommand)
                    });
                    // Approve is shown by ShowOptionButton, a different flag from the Save And
                    // Approve entry above.
                    ApproveToolbarItem.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding
                    {
                        Source = NameEntry,
                        Path = nameof(SaleInvoiceFormViewModel.ShowOptionButton)
                    });
                    // Approve passes the bare Confirmation popup, as the iOS button does, instead
                    // of a tuple.
                    ApproveToolbarItem.SetBinding(MenuItem.CommandParameterProperty, new Binding
                    {
                        Source = Confirmation
                    });

                    ToolbarItems.Add(ApproveToolbarItem);

                    //To Revise Current Screen
                    var ReviseToolbarItem = new BindableToolbarItem
                    {
                        IsVisible = true,
                        Text = "Revise",
                        Order = ToolbarItemOrder.Secondary
                    };

                    ReviseToolbarItem.SetBinding(MenuItem.CommandProperty, new Binding
                    {
                        Source = NameEntry,
                        Path = nameof(SaleInvoiceFormViewModel.SaveCommand)
                    });

                    // Same tuple shape as Save And Approve, with mode "Revise". This entry goes
                    // through SaveCommand and is shown only while ShowReviseButton is true.
                    var confirmationTuple = new Tuple<string, object>("Revise", Confirmation);

                    ReviseToolbarItem.SetBinding(MenuItem.CommandParameterProperty, new Binding
                    {
                        Source = confirmationTuple
                    });
                    ReviseToolbarItem.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding
                    {
                        Source = NameEntry,
                        Path = nameof(SaleInvoiceFormViewModel.ShowReviseButton)
                    });

                    ToolbarItems.Add(ReviseToolbarItem);

                    //To Open Revise Current Screen As New Record
                    var RevertToolbarItem = new BindableToolbarItem
                    {
                        IsVisible = true,
                        Text = "Revise",
                        Order = ToolbarItemOrder.Secondary
                    };

                    // This second entry is also labelled "Revise", but it runs OpenReviseCommand
                    // and is shown by ShowAfterApprovedReviseButton. The two Revise labels are
                    // told apart only by which of the two flags is true.
                    RevertToolbarItem.SetBinding(MenuItem.CommandProperty, new Binding
                    {
                        Source = NameEntry,
                        Path = nameof(SaleInvoiceFormViewModel.OpenReviseCommand)
                    });
                    RevertToolbarItem.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding
                    {
                        Source = NameEntry,
                        Path = nameof(SaleInvoiceFormViewModel.ShowAfterApprovedReviseButton)
                    });

                    ToolbarItems.Add(RevertToolbarItem);

                    //To Void Current Screen
                    var VoidToolbarItem = new BindableToolbarItem
                    {
                        IsVisible = true,
                        Text = "Void",
                        Order = ToolbarItemOrder.Secondary
                    };

                    VoidToolbarItem.SetBinding(MenuItem.CommandProperty, new Binding
                    {
                        Source = NameEntry,
                        Path = nameof(SaleInvoiceFormViewModel.MarkAsVoidCommand)
                    });
                    // Void, Mark As Sent and Create Sale Return all bind to
                    // ShowAfterApprovedButton, so the three always appear and disappear together.
                    VoidToolbarItem.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding
                    {
                        Source = NameEntry,
                        Path = nameof(SaleInvoiceFormViewModel.ShowAfterApprovedButton)
                    });

                    ToolbarItems.Add(VoidToolbarItem);

                    // This entry is built in the short form. It has no IsVisible initializer, and
                    // it binds no parameter, so MarkAsSentCommand gets null.
                    var sentMenuItem = new BindableToolbarItem { Order = ToolbarItemOrder.Secondary, Text = "Mark As Sent" };
                    // Binding(path, source:) has the same effect as setting Path and Source in an
                    // object initializer, as the other entries do.
                    sentMenuItem.SetBinding(MenuItem.CommandProperty, new Binding(nameof(SaleInvoiceFormViewModel.MarkAsSentCommand), source: NameEntry));
                    sentMenuItem.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding(nameof(SaleInvoiceFormViewModel.ShowAfterApprovedButton), source: NameEntry));
                    ToolbarItems.Add(sentMenuItem);

                    //To Create Sale Return Current Screen
                    var CreateSaleReturnToolbarItem = new BindableToolbarItem
                    {
                        IsVisible = true,
                        Text = "Create Sale Return",
                        Order = ToolbarItemOrder.Secondary
                    };

                    CreateSaleReturnToolbarItem.SetBinding(MenuItem.CommandProperty, new Binding
                    {
                        Source = NameEntry,
                        Path = nameof(SaleInvoiceFormViewModel.CreateSaleReturnCommand)
                    });
                    // Create Sale Return binds CreateSaleReturnCommand with no parameter, and its
                    // visibility follows ShowAfterApprovedButton like Void and Mark As Sent.
                    CreateSaleReturnToolbarItem.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding
                    {
                        Source = NameEntry,
                        Path = nameof(SaleInvoiceFormViewModel.ShowAfterApprovedButton)
                    });

                    ToolbarItems.Add(CreateSaleReturnToolbarItem);

                    //To Copy Sale Invoice
                    var CopySaleInvoiceToolbarItem = new BindableToolbarItem
                    {
                        IsVisible = true,
                        Text = "Copy",
                        Order = ToolbarItemOrder.Secondary
                    };

                    CopySaleInvoiceToolbarItem.SetBinding(MenuItem.CommandProperty, new Binding
                    {
                        Source = NameEntry,
                        Path = nameof(SaleInvoiceFormViewModel.CopySaleInvoiceCommand)
                    });
                    // Copy uses ShowCopyPrintButton, while Download PDF and Send use
                    // ShowPrintButton. Copying can therefore be offered or hidden independently of
                    // those two entries.
                    CopySaleInvoiceToolbarItem.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding
                    {
                        Source = NameEntry,
                        Path = nameof(SaleInvoiceFormViewModel.ShowCopyPrintButton)
                    });

                    ToolbarItems.Add(CopySaleInvoiceToolbarItem);

                    //To Print PDF
                    var DownloadPDFToolbarItem = new BindableToolbarItem
                    {
                        IsVisible = true,
                        Text = "Download PDF",
                        Order = ToolbarItemOrder.Secondary
                    };

                    DownloadPDFToolbarItem.SetBinding(MenuItem.CommandProperty, new Binding
                    {
                        Source = NameEntry,
                        Path = nameof(SaleInvoiceFormViewModel.PDFCommand)
                    });
                    DownloadPDFToolbarItem.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding
                    {
                        Source = NameEntry,
                        Path = nameof(SaleInvoiceFormViewModel.ShowPrintButton)
                    });

                    ToolbarItems.Add(DownloadPDFToolbarItem);

                    //To Send
                    var SendToolbarItem = new BindableToolbarItem
                    {
                        IsVisible = true,
                        Text = "Send",
                        Order = ToolbarItemOrder.Secondary
                    };

                    SendToolbarItem.SetBinding(MenuItem.CommandProperty, new Binding
                    {
                        Source = NameEntry,
                        Path = nameof(SaleInvoiceFormViewModel.SendCommand)
                    });
                    // Send and Download PDF share ShowPrintButton, so the two always appear
                    // together.
                    SendToolbarItem.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding
                    {
                        Source = NameEntry,
                        Path = nameof(SaleInvoiceFormViewModel.ShowPrintButton)
                    });

                    ToolbarItems.Add(SendToolbarItem);

                    //To Payment Reminder
                    var PaymentReminderToolbarItem = new BindableToolbarItem
                    {
                        IsVisible = true,
                        Text = "Payment Reminder",
                        Order = ToolbarItemOrder.Secondary
                    };

                    PaymentReminderToolbarItem.SetBinding(MenuItem.CommandProperty, new Binding
                    {
                        Source = NameEntry,
                        Path = nameof(SaleInvoiceFormViewModel.PaymentReminderCommand)
                    });
                    // Payment Reminder has its own flag, ShowPaymentReminderButton, independent of
                    // the other entries.
                    PaymentReminderToolbarItem.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding
                    {
                        Source = NameEntry,
                        Path = nameof(SaleInvoiceFormViewModel.ShowPaymentReminderButton)
                    });

                    ToolbarItems.Add(PaymentReminderToolbarItem);

                    break;
            }
        }

        // The invoice's customer, its attachments (their button and list) and the button that
        // adds a line, above the lines' caption.
        private View CreateHeaderView()
        {
            // Local helper that returns an EventToCommandBehavior with EventName set and its
            // CommandProperty bound by path only. With no Source, the path resolves against the
            // behavior's binding context, not against NameEntry.
            EventToCommandBehavior Command(string commandPath, string eventName)
            {
                var behavior = new EventToCommandBehavior { EventName = eventName };
                behavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding(commandPath));
                return behavior;
            }

            // DisplayMemberPath "Name" means each customer is shown by its Name property.
            // Drop-down rows are 40 high and the list stops growing at 150, so about 3.75 rows
            // show before scrolling (150 / 40).
            var customer = new SfAutoComplete { DisplayMemberPath = "Name", DropDownItemHeight = 40, MaximumDropDownHeight = 150, Watermark = "Customer", Style = (Style)GetItemTemplateResource("SfAutoCompleteStyle") };
            // Items in the drop-down use their own template; the root assignment gives that
            // template object a reference to this page.
            customer.ItemTemplate = new DataTemplate(new ItemTemplates.NameItemTemplate { root = this }.LoadDataTemplate);
            customer.SetBinding(SfAutoComplete.DataSourceProperty, new Binding("CustomerList"));
            // TwoWay means picking a customer writes SelectedCustomer back to the view model, and
            // setting SelectedCustomer in the view model updates the field.
            customer.SetBinding(SfAutoComplete.SelectedItemProperty, new Binding("SelectedCustomer", BindingMode.TwoWay));
            customer.SetBinding(IsEnabledProperty, new Binding("IsCustomerEnabled"));
            // Two behaviors are attached: a selection change runs CustomerChangeCommand, and a
            // value change runs CustomerValueCommand.
            customer.Behaviors.Add(Command("CustomerChangeCommand", "SelectionChanged"));
            customer.Behaviors.Add(Command("CustomerValueCommand", "ValueChanged"));
            var customerError = new Label { FontSize = 12, TextColor = Color.Red, Style = (Style)GetItemTemplateResource("AutoCompleteValidationStyle") };
            // The indexer path reads the CustomerId entry of SaleInvoice.ValidationErrors. The
            // text binding's converter turns that entry into the label text, and the next
            // binding's converter turns the same entry into visibility, so text and visibility
            // always follow the same key.
            customerError.SetBinding(Label.TextProperty, new Binding("SaleInvoice.ValidationErrors[CustomerId]", converter: (IValueConverter)GetItemTemplateResource("FirstValidationErrorConverter")));
            customerError.SetBinding(IsVisibleProperty, new Binding("SaleInvoice.ValidationErrors[CustomerId]", converter: (IValueConverter)GetItemTemplateResource("ValidPropertyConverter")));

            // AttachmentSection.Create receives the path to the attachments collection and an item
            // template. Its out value is discarded with _, and only the returned view is placed in
            // the header.
            var attachments = AttachmentSection.Create("SaleInvoice.Attachments", new DataTemplate(new ItemTemplates.AttachmentItemTemplate { root = this }.LoadDataTemplate), out _);

            // Button that adds a product detail line by running SaleInvoiceDetailCommand.
            var addDetail = new SfButton { Text = "Add Product Detail", Style = (Style)GetItemTemplateResource("SfDetailButton") };
            addDetail.SetBinding(SfButton.CommandProperty, new Binding("SaleInvoiceDetailCommand"));
            // The border colour and enabled state are bound as well, so the view model can
            // recolour or disable the button without any code here.
            addDetail.SetBinding(SfButton.BorderColorProperty, new Binding("SaleInvoiceDetailButtonBorderColor"));
            addDetail.SetBinding(IsEnabledProperty, new Binding("IsDetailEnabled"));

            // Children stack top to bottom in the order listed: customer, its error label,
            // attachments, the add button, then the fixed caption, which has no binding.
            return new StackLayout
            {
                BackgroundColor = Color.White,
                Children =
                {
                    customer, customerError, attachments, addDetail,
                    new Label { TextColor = Color.Black, Text = "Đơn hàng chi tiết", Margin = new Thickness(5, 10, 5, 10), FontAttributes = FontAttributes.Bold, FontSize = 18 }
                }
            };
        }
    }
}
