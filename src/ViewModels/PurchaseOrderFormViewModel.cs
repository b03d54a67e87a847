/*
 * Drives the add, edit, copy and revise form for a purchase order. InitializeAsync loads vendors,
 * currencies, series and, when enabled, master groups, then either starts a blank order or reloads
 * an existing one by its Id. Each assignment of PurchaseOrder recomputes the visible action
 * buttons from Id, status and receipt and invoice counts. The options sheet offers matching
 * choices that call IPurchaseOrderService, broadcast the result through MessagingCenter and mostly
 * navigate back. Edited lines return from the detail form through a one-shot MessagingCenter
 * subscription, after which CalculateTotalAmount rebuilds line discounts, taxes and order totals;
 * attachments are uploaded, deleted or downloaded.
 */
using Acr.UserDialogs;
using LorroTix.Constants;
using LorroTix.Enumerations;
using LorroTix.Extensions;
using LorroTix.Models;
using LorroTix.Services.Interface;
using LorroTix.ViewModels.Base;
using Refit;
using Syncfusion.ListView.XForms;
using Syncfusion.XForms.ComboBox;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using System.IO;
using Syncfusion.SfAutoComplete.XForms;
namespace LorroTix.ViewModels
{
    /// <summary>
    /// Every handler reads and mutates the one PurchaseOrder instance. The Selected* setters and
    /// ShowActionButtons dereference it, so PurchaseOrder must be non-null before any of them runs;
    /// the constructor ensures this by assigning a fresh order first.
    /// </summary>
    class PurchaseOrderFormViewModel : ViewModelBase
    {
        /// <summary>
        /// Platform downloader resolved once per view model. OnDownload attaches OnFileDownloaded
        /// to its event before each download, and the handler detaches itself when the download
        /// reports back.
        /// </summary>
        IDownloader downloader = DependencyService.Get<IDownloader>();
        #region Fields
        /// <summary>
        /// Injected services. Each call returns a response model whose StatusCode most handlers
        /// compare with Created or OK before applying the result.
        /// </summary>
        private readonly IPurchaseOrderService _purchaseOrderService;
        private readonly IMasterGroupService _masterGroupService;
        private readonly IVendorService _vendorService;
        private readonly ICurrencyService _currencyService;
        private readonly IAttachmentService _mediaAttachmentService;
        private readonly IProductService _productService;
        /// <summary>
        /// Backing field of PurchaseOrder. Write through the property so that the action buttons
        /// are recomputed.
        /// </summary>
        private PurchaseOrder purchaseOrder;
        /// <summary>
        /// True when the order's currency differs from the settings currency. It switches the
        /// totals between plain amounts and foreign amounts converted by ExchangeRate.
        /// </summary>
        private bool showExchangeRate;
        /// <summary>
        /// Holds a colour string for the line-list button: the blue hex value when the order has
        /// lines and Red when it has none. It is set after line edits and failed saves.
        /// </summary>
        private string purchaseOrderDetailButtonBorderColor;
        private ObservableCollection<Vendor> vendorList;
        private Vendor selectedVendor;
        /// <summary>
        /// Searched by code when a vendor is picked and by id when an order loads or resets. A null
        /// list makes those lookups yield null, so the currency falls back to the settings currency
        /// id.
        /// </summary>
        private List<Currency> currencyList;
        private Currency selectedCurrency;
        /// <summary>
        /// Series names from GetSeries, reloaded on initialisation and when an order is copied.
        /// </summary>
        private List<string> seriesList;
        private string selectedSeries;
        /// <summary>
        /// Filled only when MasterGroupEnable is on; the edit path calls Find on it only under the
        /// same condition.
        /// </summary>
        private List<MasterGroup> masterGroupsList;
        private MasterGroup selectedMasterGroup;
        #endregion
        #region Properties
        /// <summary>
        /// Starts at 1 and is set back to 1 by AmountChange when it clears the percent. While it is
        /// 1, the next PercentChange call recomputes nothing and only resets it to 0, so the first
        /// percent event after construction is ignored too.
        /// </summary>
        public int flag { get; set; } = 1;
        /// <summary>
        /// Gets and sets ItemIndex
        /// </summary>
        public int ItemIndex { get; set; }
        /// <summary>
        /// Gets and sets PurchaseOrder
        /// </summary>

        public PurchaseOrder PurchaseOrder
        {
            get { return purchaseOrder; }
            // SetProperty runs first so that ShowActionButtons reads the new order; a null value
            // would make ShowActionButtons throw.
            set { SetProperty(ref purchaseOrder, value); ShowActionButtons(); }
        }
        /// <summary>
        /// Blocks are tried from top to bottom, and the first whose test matches sets the
        /// visibility flags and returns, so a broader test must stay below the narrower ones it
        /// would otherwise swallow. Id above zero marks a saved order, and the receipt and invoice
        /// counts decide whether delivery, invoice or both can still be created. Every block sets
        /// all eleven flags, so nothing from a previous order's buttons survives.
        /// </summary>
        private void ShowActionButtons()
        {

            // A saved approved order with neither receipts nor invoices offers both follow-on
            // documents, cancel, copy and the approved-only revise button, while save and the
            // options menu are hidden.
            if (PurchaseOrder.Id > 0 && PurchaseOrder.ReceiptCount == 0 && PurchaseOrder.InvoicesCount == 0 && PurchaseOrder.Status == PurchaseOrderStatus.Approved)
            {
                ShowOptionButton = false;
                ShowSaveButton = false;
                ShowPendingOptionButton = false;
                ShowCompletedButton = false;
                ShowReviseButton = false;
                ShowReviseButtonApproved = true;
                ShowAfterApprovedButton = true;
                ShowCreateInvoiceButton = true;
                ShowCreateDeliveryButton = true;
                ShowCancelButton = true;
                ShowCopyPrintButton = true;
                return;
            }
            if (PurchaseOrder.Id > 0)
            {
                // Receipts exist but no invoices: further goods receiving stays available while
                // invoice creation is hidden.
                if ((PurchaseOrder.ReceiptCount > 0 && PurchaseOrder.InvoicesCount == 0) || (PurchaseOrder.ReceiptCount == 0 && PurchaseOrder.InvoicesCount == 0))
                {
                    if (PurchaseOrder.Status == PurchaseOrderStatus.Approved)
                    {
                        ShowOptionButton = false;
                        ShowSaveButton = false;
                        ShowReviseButtonApproved = true;
                        ShowAfterApprovedButton = true;
                        ShowReviseButton = false;
                        ShowCreateDeliveryButton = true;
                        ShowCancelButton = true;
                        ShowCopyPrintButton = true;
                        ShowCreateInvoiceButton = false;
                        ShowCompletedButton = false;
                        ShowPendingOptionButton = false;
                        return;
                    }
                }
            }
            if (PurchaseOrder.Id > 0)
            {
                // Invoices exist but no receipts: invoice creation stays available while delivery
                // is hidden.
                if ((PurchaseOrder.ReceiptCount == 0 && PurchaseOrder.InvoicesCount > 0) || (PurchaseOrder.ReceiptCount == 0 && PurchaseOrder.InvoicesCount == 0))
                {
                    if (PurchaseOrder.Status == PurchaseOrderStatus.Approved)
                    {
                        ShowOptionButton = false;
                        ShowSaveButton = false;
                        ShowReviseButton = false;
                        ShowReviseButtonApproved = true;
                        ShowAfterApprovedButton = true;
                        ShowCreateInvoiceButton = true;
                        ShowCancelButton = true;
                        ShowCopyPrintButton = true;
                        ShowCreateDeliveryButton = false;
                        ShowCompletedButton = false;
                        ShowPendingOptionButton = false;
                        return;
                    }
                }
            }
            // The same three cases repeat for statuses strictly between Pending and Completed,
            // without the approved-only revise button; with receipts or invoices only below
            // Received, whose cases (offering Completed) follow.
            if (PurchaseOrder.Id > 0 && PurchaseOrder.ReceiptCount == 0 && PurchaseOrder.InvoicesCount == 0 && PurchaseOrder.Status > PurchaseOrderStatus.Pending && PurchaseOrder.Status < PurchaseOrderStatus.Completed)
            {
                ShowOptionButton = false;
                ShowSaveButton = false;
                ShowPendingOptionButton = false;
                ShowCompletedButton = false;
                ShowReviseButton = false;
                ShowAfterApprovedButton = true;
                ShowCreateInvoiceButton = true;
                ShowCreateDeliveryButton = true;
                ShowCancelButton = true;
                ShowCopyPrintButton = true;
                ShowReviseButtonApproved = false;
                return;
            }
            if (PurchaseOrder.Id > 0)
            {
                if ((PurchaseOrder.ReceiptCount > 0 && PurchaseOrder.InvoicesCount == 0) || (PurchaseOrder.ReceiptCount == 0 && PurchaseOrder.InvoicesCount == 0))
                {
                    if (PurchaseOrder.Status > PurchaseOrderStatus.Pending && PurchaseOrder.Status < PurchaseOrderStatus.Received)
                    {
                        ShowOptionButton = false;
                        ShowSaveButton = false;
                        ShowAfterApprovedButton = true;
                        ShowReviseButton = false;
                        ShowCreateDeliveryButton = true;
                        ShowCancelButton = true;
                        ShowCopyPrintButton = true;
                        ShowCreateInvoiceButton = false;
                        ShowCompletedButton = false;
                        ShowPendingOptionButton = false;
                        ShowReviseButtonApproved = false;
                        return;
                    }
                }
            }
            if (PurchaseOrder.Id > 0)
            {
                if ((PurchaseOrder.ReceiptCount == 0 && PurchaseOrder.InvoicesCount > 0) || (PurchaseOrder.ReceiptCount == 0 && PurchaseOrder.InvoicesCount == 0))
                {
                    if (PurchaseOrder.Status > PurchaseOrderStatus.Pending && PurchaseOrder.Status < PurchaseOrderStatus.Received)
                    {
                        ShowOptionButton = false;
                        ShowSaveButton = false;
                        ShowReviseButton = false;
                        ShowAfterApprovedButton = true;
                        ShowCreateInvoiceButton = true;
                        ShowCancelButton = true;
                        ShowCopyPrintButton = true;
                        ShowCreateDeliveryButton = false;
                        ShowCompletedButton = false;
                        ShowPendingOptionButton = false;
                        ShowReviseButtonApproved = false;
                        return;
                    }
                }
            }
            // A Received order with receipts only swaps cancellation for the Completed button and
            // hides the after-approval buttons; delivery can still be created.
            if (PurchaseOrder.Id > 0)
            {
                if ((PurchaseOrder.ReceiptCount > 0 && PurchaseOrder.InvoicesCount == 0) || (PurchaseOrder.ReceiptCount == 0 && PurchaseOrder.InvoicesCount == 0))
                {
                    if (PurchaseOrder.Status > PurchaseOrderStatus.Pending && PurchaseOrder.Status == PurchaseOrderStatus.Received)
                    {
                        ShowOptionButton = false;
                        ShowSaveButton = false;
                        ShowReviseButton = false;
                        ShowAfterApprovedButton = false;
                        ShowCreateDeliveryButton = true;
                        ShowCompletedButton = true;
                        ShowCopyPrintButton = true;
                        ShowCreateInvoiceButton = false;
                        ShowPendingOptionButton = false;
                        ShowReviseButtonApproved = false;
                        ShowCancelButton = false;
                        return;
                    }
                }
            }
            // Received with invoices only: invoice creation and Completed are offered, while
            // delivery and cancel are hidden.
            if (PurchaseOrder.Id > 0)
            {
                if ((PurchaseOrder.ReceiptCount == 0 && PurchaseOrder.InvoicesCount > 0) || (PurchaseOrder.ReceiptCount == 0 && PurchaseOrder.InvoicesCount == 0))
                {
                    if (PurchaseOrder.Status > PurchaseOrderStatus.Pending && PurchaseOrder.Status == PurchaseOrderStatus.Received)
                    {
                        ShowOptionButton = false;
                        ShowSaveButton = false;
                        ShowReviseButton = false;
                        ShowAfterApprovedButton = false;
                        ShowCreateInvoiceButton = true;
                        ShowCompletedButton = true;
                        ShowCopyPrintButton = true;
                        ShowCreateDeliveryButton = false;
                        ShowPendingOptionButton = false;
                        ShowReviseButtonApproved = false;
                        ShowCancelButton = false;
                        return;
                    }
                }
            }
            // Remaining saved statuses between Pending and Cancelled offer both documents but
            // neither cancel nor complete. This includes an order that already has both receipts
            // and invoices, since every earlier block needs one count to be zero.
            if (PurchaseOrder.Id > 0 && PurchaseOrder.Status > PurchaseOrderStatus.Pending && PurchaseOrder.Status < PurchaseOrderStatus.Cancelled)
            {
                ShowOptionButton = false;
                ShowSaveButton = false;
                ShowReviseButton = false;
                ShowAfterApprovedButton = true;
                ShowCreateInvoiceButton = true;
                ShowCreateDeliveryButton = true;
                ShowCopyPrintButton = true;
                ShowCompletedButton = false;
                ShowPendingOptionButton = false;
                ShowReviseButtonApproved = false;
                ShowCancelButton = false;
                return;
            }
            // Cancelled orders keep only copy and print.
            if (PurchaseOrder.Id > 0 && PurchaseOrder.Status == PurchaseOrderStatus.Cancelled)
            {
                ShowOptionButton = false;
                ShowSaveButton = false;
                ShowReviseButton = false;
                ShowAfterApprovedButton = false;
                ShowCompletedButton = false;
                ShowCreateInvoiceButton = false;
                ShowCreateDeliveryButton = false;
                ShowCopyPrintButton = true;
                ShowPendingOptionButton = false;
                ShowReviseButtonApproved = false;
                ShowCancelButton = false;
                return;
            }
            // Saved orders that reach this point at or above Pending are still editable, so save
            // and the options menu return.
            if (PurchaseOrder.Id > 0 && PurchaseOrder.Status >= PurchaseOrderStatus.Pending)
            {
                ShowOptionButton = true;
                ShowSaveButton = true;
                ShowReviseButton = false;
                ShowAfterApprovedButton = false;
                ShowCopyPrintButton = true;
                ShowCompletedButton = false;
                ShowCreateInvoiceButton = false;
                ShowCreateDeliveryButton = false;
                ShowPendingOptionButton = false;
                ShowReviseButtonApproved = false;
                ShowCancelButton = false;
                return;
            }
            // Saved orders below Pending also get the option to mark them pending.
            if (PurchaseOrder.Id > 0)
            {
                ShowOptionButton = true;
                ShowSaveButton = true;
                ShowReviseButton = false;
                ShowAfterApprovedButton = false;
                ShowPendingOptionButton = true;
                ShowCopyPrintButton = true;
                ShowCompletedButton = false;
                ShowCreateInvoiceButton = false;
                ShowCreateDeliveryButton = false;
                ShowReviseButtonApproved = false;
                ShowCancelButton = false;
            }
            else
            {
                // An order whose Id is not above zero shows only Save.
                ShowSaveButton = true;
                ShowOptionButton = false;
                ShowReviseButton = false;
                ShowAfterApprovedButton = false;
                ShowPendingOptionButton = false;
                ShowCopyPrintButton = false;
                ShowCompletedButton = false;
                ShowCreateInvoiceButton = false;
                ShowCreateDeliveryButton = false;
                ShowReviseButtonApproved = false;
                ShowCancelButton = false;
            }
        }

        /// <summary>
        /// Gets and sets ShowExchangeRate
        /// </summary>
        public bool ShowExchangeRate
        {
            get { return showExchangeRate; }
            set { SetProperty(ref showExchangeRate, value); }
        }
        /// <summary>
        /// Gets and sets PurchaseOrderDetailButtonBorderColor
        /// </summary>
        public string PurchaseOrderDetailButtonBorderColor
        {
            get { return purchaseOrderDetailButtonBorderColor; }
            set { SetProperty(ref purchaseOrderDetailButtonBorderColor, value); }
        }
        /// <summary>
        /// Gets and sets VendorList
        /// </summary>
        public ObservableCollection<Vendor> VendorList
        {
            get { return vendorList; }
            set { SetProperty(ref vendorList, value); }
        }
        /// <summary>
        /// Gets and sets SelectedVendor
        /// </summary>
        public Vendor SelectedVendor
        {
            get { return selectedVendor; }
            // Applies the picked vendor to the order. A contact snapshot is stored, the vendor's
            // discount percent is copied unless a saved order is given back its own vendor, and
            // the currency follows the vendor's currency code. Setting null only clears the Vendor
            // snapshot; VendorId and the currency keep their values.
            set
            {
                SetProperty(ref selectedVendor, value);
                var isVendorClear = false;
                // True when a loaded order is given back its own vendor, as InitializeAsync does.
                // This keeps the saved discount percent from being replaced by the vendor default.
                if (PurchaseOrder.Id > 0 && selectedVendor != null && PurchaseOrder.VendorId == selectedVendor.Id)
                {
                    isVendorClear = true;
                }
                if (selectedVendor != null)
                {
                    // Switching from one vendor to another clears lines and attachments and zeroes
                    // the totals. This happens only when the order already had a vendor and a
                    // non-null attachment list, so a new order's first pick leaves its lines
                    // alone.
                    if (PurchaseOrder.VendorId > 0 && PurchaseOrder.VendorId != selectedVendor.Id && PurchaseOrder.Attachments != null)
                    {
                        PurchaseOrder.PurchaseOrderDetails.Clear();
                        PurchaseOrder.Attachments.Clear();
                        PurchaseOrder.GrossAmount = 0;
                        PurchaseOrder.DiscountAmount = 0;
                        PurchaseOrder.DiscountPercent = 0;
                        PurchaseOrder.TaxAmount = 0;
                        PurchaseOrder.NetAmount = 0;
                        PurchaseOrder.NetInForgienCurrency = 0;
                    }
                    if (!isVendorClear)
                    {
                        PurchaseOrder.DiscountPercent = SelectedVendor.DiscountInPercent;
                    }
                    PurchaseOrder.VendorId = selectedVendor != null ? selectedVendor.Id : 0;
                    PurchaseOrder.Vendor = new Contact
                    {
                        Id = selectedVendor.Id,
                        CurrencyId = SelectedVendor.CurrencyId,
                        CurrencyCode = selectedVendor.CurrencyCode,
                        CurrencySymbol = selectedVendor.CurrencySymbol,
                        Name = selectedVendor.Name
                    };
                    // The currency is matched by the vendor's code, and the SelectedCurrency
                    // setter writes it into the order. With no match or no list, the next line
                    // falls back to the settings currency id.
                    SelectedCurrency = CurrencyList?.Find(a => a.Code == selectedVendor?.CurrencyCode);
                    PurchaseOrder.CurrencyId = SelectedCurrency != null ? SelectedCurrency.Id : _settingsService.CurrencyIdSetting;
                    // A CurrencyId of 0 counts as no foreign currency. Example: a settings
                    // currency id of 1 and a vendor currency id of 4 turn the exchange rate field
                    // on.
                    ShowExchangeRate = PurchaseOrder.CurrencyId != 0 && _settingsService.CurrencyIdSetting != PurchaseOrder.CurrencyId;
                    if (ShowExchangeRate)
                    {
                        // With Currency code EUR, ExchangeRate 1.2345 and CurrencyCode USD, this
                        // reads 1 EUR = 1.23 USD; the rate is rounded only for display.
                        PurchaseOrder.ExchangeRateMessage = string.Format("1 {0} = {1} {2}", PurchaseOrder.Currency?.Code,
                                        decimal.Round(PurchaseOrder.ExchangeRate, 2), CurrencyCode);
                    }
                }
                else
                {
                    PurchaseOrder.Vendor = null;
                }
            }
        }
        /// <summary>
        /// Gets and sets CurrencyList
        /// </summary>
        public List<Currency> CurrencyList
        {
            get { return currencyList; }
            set { SetProperty(ref currencyList, value); }
        }
        /// <summary>
        /// Gets and sets SelectedCurrency
        /// </summary>
        public Currency SelectedCurrency
        {
            get { return selectedCurrency; }
            set
            {
                SetProperty(ref selectedCurrency, value);
                // A null currency falls back to the settings currency id while Currency itself
                // becomes null, so code lookups on it return null.
                PurchaseOrder.CurrencyId = selectedCurrency?.Id ?? _settingsService.CurrencyIdSetting;
                PurchaseOrder.Currency = selectedCurrency;
            }
        }

        /// <summary>
        /// Gets and sets SeriesList
        /// </summary>
        public List<string> SeriesList
        {
            get { return seriesList; }
            set { SetProperty(ref seriesList, value); }
        }
        /// <summary>
        /// Gets and sets SelectedSeries
        /// </summary>
        public string SelectedSeries
        {
            get { return selectedSeries; }
            set
            {
                SetProperty(ref selectedSeries, value);
                // Null is allowed; OnSeriesChange passes it when the combo box text is emptied.
                PurchaseOrder.Series = selectedSeries;
            }
        }
        /// <summary>
        /// Gets and sets MasterGroupsList
        /// </summary>
        public List<MasterGroup> MasterGroupsList
        {
            get { return masterGroupsList; }
            set { SetProperty(ref masterGroupsList, value); }
        }
        /// <summary>
        /// Gets and sets SelectedMasterGroup
        /// </summary>
        public MasterGroup SelectedMasterGroup
        {
            get { return selectedMasterGroup; }
            set
            {
                SetProperty(ref selectedMasterGroup, value);
                // Clearing the combo box leaves MasterGroupId null, which OnSave rejects when
                // master groups are enabled and required.
                PurchaseOrder.MasterGroupId = selectedMasterGroup?.Id;
                PurchaseOrder.MasterGroup = selectedMasterGroup;
            }
        }
        #endregion
        #region Commands
        /// <summary>
        /// Each command property builds a new Command on every read. SaveCommand forwards its
        /// string parameter to OnSave, whose recognised values are SaveAndNew, SaveAndClose,
        /// SaveAndContinue, SaveAndApprove and Revise; any other value calls no service.
        /// </summary>
        public ICommand SaveCommand => new Command<string>((parameter) =>
        {
            OnSave(parameter);
        });
        public ICommand CancelCommand => new Command(OnCancelPurchaseOrder);
        public ICommand TakeCommand => new Command(OnPictureTake);
        public ICommand TakeAttachment => new Command(OnTakeAttachment);
        public ICommand AttachmentOptions => new Command(OnAttachmentOptions);
        public ICommand PickCommand => new Command(OnPicturePick);
        public ICommand DeleteAttachmentCommand => new Command<object>(OnDeleteAttachment);
        public ICommand DownloadCommand => new Command<object>(OnDownload);
        public ICommand PurchaseOrderDetailCommand => new Command<Syncfusion.ListView.XForms.ItemTappedEventArgs>(OnPurchaseOrderDetail);
        public ICommand SwipeCommand => new Command<SwipingEventArgs>(OnSwipe);
        public ICommand MasterGroupChangeCommand => new Command<Syncfusion.XForms.ComboBox.SelectionChangedEventArgs>(OnMasterGroupChange);
        public ICommand DeleteCommand => new Command<object>(OnDeletePurchaseOrderDetail);
        public ICommand DisplayActionSheetCommand => new Command<object>(OnDisplayActionSheetCommand);
        /// <summary>
        /// Shows an options sheet chosen by Id, status and receipt and invoice count tests like
        /// those of ShowActionButtons, then dispatches the chosen label to its handler. Labels are
        /// matched as literal strings, so a renamed button text needs its case renamed too. A
        /// dismissal or a label with no case does nothing.
        /// </summary>
        private async void OnDisplayActionSheetCommand(object sender)
        {
            // In revise mode, set by OnOpenRevisePurchaseOrder, the only choice is Revise, which
            // saves through OnSave with the Revise action. This check comes first so that the
            // status tests below are not reached.
            if (ShowReviseButton is true)
            {
                string action = await Application.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Revise");
                if (action == "Cancel")
                {
                    return;
                }
                else if (action == "Revise")
                {
                    OnSave("Revise");
                }
                return;
            }
            // A saved order with no receipts or invoices and a status strictly between Pending and
            // Completed gets the full menu. Here Revise only switches the form into revise mode,
            // and Cancelled marks the order cancelled.
            if (PurchaseOrder.Id > 0 && PurchaseOrder.ReceiptCount == 0 && PurchaseOrder.InvoicesCount == 0
                && PurchaseOrder.Status > PurchaseOrderStatus.Pending && PurchaseOrder.Status < PurchaseOrderStatus.Completed)
            {
                string action = await Application.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Revise", "Create Purchase Invoice", "Create Good Receiving", "Cancelled", "Copy", "Download PDF", "Send");
                switch (action)
                {
                    case "Cancel":
                        return;
                    case "Revise":
                        OnOpenRevisePurchaseOrder();
                        break;
                    case "Create Purchase Invoice":
                        OnCreatePurchaseInvoice();
                        break;
                    case "Create Good Receiving":
                        OnCreatePurchaseReceipt();
                        break;
                    case "Cancelled":
                        OnMarkAsCancelled();
                        break;
                    case "Copy":
                        OnCopyPurchaseOrder();
                        break;
                    case "Download PDF":
                        OnPDFPurchaseOrder();
                        break;
                    case "Send":
                        OnSendPurchaseOrder();
                        break;
                }
                return;
            }
            // Receipts only, before Received: goods receiving and cancellation are offered, but
            // not invoicing.
            if (PurchaseOrder.Id > 0)
            {
                if ((PurchaseOrder.ReceiptCount > 0 && PurchaseOrder.InvoicesCount == 0) || (PurchaseOrder.ReceiptCount == 0 && PurchaseOrder.InvoicesCount == 0))
                {
                    if (PurchaseOrder.Status > PurchaseOrderStatus.Pending && PurchaseOrder.Status < PurchaseOrderStatus.Received)
                    {
                        string action = await Application.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Create Good Receiving", "Cancelled", "Copy", "Download PDF", "Send");
                        switch (action)
                        {
                            case "Cancel":
                                return;
                            case "Create Good Receiving":
                                OnCreatePurchaseReceipt();
                                break;
                            case "Cancelled":
                                OnMarkAsCancelled();
                                break;
                            case "Copy":
                                OnCopyPurchaseOrder();
                                break;
                            case "Download PDF":
                                OnPDFPurchaseOrder();
                                break;
                            case "Send":
                                OnSendPurchaseOrder();
                                break;
                        }
                        return;
                    }
                }
            }
            // Invoices only, before Received: invoicing and cancellation are offered, but not
            // goods receiving.
            if (PurchaseOrder.Id > 0)
            {
                if ((PurchaseOrder.ReceiptCount == 0 && PurchaseOrder.InvoicesCount > 0) || (PurchaseOrder.ReceiptCount == 0 && PurchaseOrder.InvoicesCount == 0))
                {
                    if (PurchaseOrder.Status > PurchaseOrderStatus.Pending && PurchaseOrder.Status < PurchaseOrderStatus.Received)
                    {
                        string action = await Application.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Create Purchase Invoice", "Cancelled", "Copy", "Download PDF", "Send");
                        switch (action)
                        {
                            case "Cancel":
                                return;
                            case "Create Purchase Invoice":
                                OnCreatePurchaseInvoice();
                                break;
                            case "Cancelled":
                                OnMarkAsCancelled();
                                break;
                            case "Copy":
                                OnCopyPurchaseOrder();
                                break;
                            case "Download PDF":
                                OnPDFPurchaseOrder();
                                break;
                            case "Send":
                                OnSendPurchaseOrder();
                                break;
                        }
                        return;
                    }
                }
            }
            // Received with receipts only: Completed replaces Cancelled.
            if (PurchaseOrder.Id > 0)
            {
                if ((PurchaseOrder.ReceiptCount > 0 && PurchaseOrder.InvoicesCount == 0) || (PurchaseOrder.ReceiptCount == 0 && PurchaseOrder.InvoicesCount == 0))
                {
                    if (PurchaseOrder.Status > PurchaseOrderStatus.Pending && PurchaseOrder.Status == PurchaseOrderStatus.Received)
                    {
                        string action = await Application.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Create Good Receiving", "Completed", "Copy", "Download PDF", "Send");
                        switch (action)
                        {
                            case "Cancel":
                                return;
                            case "Create Good Receiving":
                                OnCreatePurchaseReceipt();
                                break;
                            case "Completed":
                                OnMarkAsCompleted();
                                break;
                            case "Copy":
                                OnCopyPurchaseOrder();
                                break;
                            case "Download PDF":
                                OnPDFPurchaseOrder();
                                break;
                            case "Send":
                                OnSendPurchaseOrder();
                                break;
                        }
                        return;
                    }
                }
            }
            // Received with invoices only: invoicing and Completed are offered, listed after the
            // document actions.
            if (PurchaseOrder.Id > 0)
            {
                if ((PurchaseOrder.ReceiptCount == 0 && PurchaseOrder.InvoicesCount > 0) || (PurchaseOrder.ReceiptCount == 0 && PurchaseOrder.InvoicesCount == 0))
                {
                    if (PurchaseOrder.Status > PurchaseOrderStatus.Pending && PurchaseOrder.Status == PurchaseOrderStatus.Received)
                    {
                        string action = await Application.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Copy", "Download PDF", "Send", "Create Purchase Invoice", "Completed");
                        switch (action)
                        {
                            case "Cancel":
                                return;
                            case "Copy":
                                OnCopyPurchaseOrder();
                                break;
                            case "Download PDF":
                                OnPDFPurchaseOrder();
                                break;
                            case "Send":
                                OnSendPurchaseOrder();
                                break;
                            case "Create Purchase Invoice":
                                OnCreatePurchaseInvoice();
                                break;
                            case "Completed":
                                OnMarkAsCompleted();
                                break;
                        }
                        return;
                    }
                }
            }
            // Other statuses between Pending and Cancelled, such as orders with both receipts and
            // invoices, get both documents and no status change.
            if (PurchaseOrder.Id > 0 && PurchaseOrder.Status > PurchaseOrderStatus.Pending && PurchaseOrder.Status < PurchaseOrderStatus.Cancelled)
            {
                string action = await Application.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Create Purchase Invoice", "Create Good Receiving", "Copy", "Download PDF", "Send");
                switch (action)
                {
                    case "Cancel":
                        return;
                    case "Create Purchase Invoice":
                        OnCreatePurchaseInvoice();
                        break;
                    case "Create Good Receiving":
                        OnCreatePurchaseReceipt();
                        break;
                    case "Copy":
                        OnCopyPurchaseOrder();
                        break;
                    case "Download PDF":
                        OnPDFPurchaseOrder();
                        break;
                    case "Send":
                        OnSendPurchaseOrder();
                        break;
                }
                return;
            }
            // Cancelled: only copy, PDF and send are offered.
            if (PurchaseOrder.Id > 0 && PurchaseOrder.Status == PurchaseOrderStatus.Cancelled)
            {
                string action = await Application.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Copy", "Download PDF", "Send");
                switch (action)
                {
                    case "Cancel":
                        return;
                    case "Copy":
                        OnCopyPurchaseOrder();
                        break;
                    case "Download PDF":
                        OnPDFPurchaseOrder();
                        break;
                    case "Send":
                        OnSendPurchaseOrder();
                        break;
                }
                return;
            }
            // Saved orders that are still editable get the save variants, Approve without saving,
            // and the document actions.
            if (PurchaseOrder.Id > 0 && PurchaseOrder.Status >= PurchaseOrderStatus.Pending)
            {
                string action = await Application.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Save And Close", "Save And New", "Save And Continue Edit", "Save And Approve", "Approve", "Copy", "Download PDF", "Send");
                switch (action)
                {
                    case "Cancel":
                        return;
                    case "Save And Close":
                        OnSave("SaveAndClose");
                        break;
                    case "Save And New":
                        OnSave("SaveAndNew");
                        break;
                    case "Save And Continue Edit":
                        OnSave("SaveAndContinue");
                        break;
                    case "Save And Approve":
                        OnSave("SaveAndApprove");
                        break;
                    case "Approve":
                        OnMarkAsApproved();
                        break;
                    case "Copy":
                        OnCopyPurchaseOrder();
                        break;
                    case "Download PDF":
                        OnPDFPurchaseOrder();
                        break;
                    case "Send":
                        OnSendPurchaseOrder();
                        break;
                }
                return;
            }
            // Below Pending: the same menu plus Pending.
            if (PurchaseOrder.Id > 0)
            {
                string action = await Application.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Save And Close", "Save And New", "Save And Continue Edit", "Save And Approve", "Approve", "Pending", "Copy", "Download PDF", "Send");
                switch (action)
                {
                    case "Cancel":
                        return;
                    case "Save And Close":
                        OnSave("SaveAndClose");
                        break;
                    case "Save And New":
                        OnSave("SaveAndNew");
                        break;
                    case "Save And Continue Edit":
                        OnSave("SaveAndContinue");
                        break;
                    case "Save And Approve":
                        OnSave("SaveAndApprove");
                        break;
                    case "Approve":
                        OnMarkAsApproved();
                        break;
                    case "Pending":
                        OnMarkAsPending();
                        break;
                    case "Copy":
                        OnCopyPurchaseOrder();
                        break;
                    case "Download PDF":
                        OnPDFPurchaseOrder();
                        break;
                    case "Send":
                        OnSendPurchaseOrder();
                        break;
                }
            }
            else
            {
                // Unsaved order: only the save variants are offered.
                string action = await Application.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Save And Close", "Save And New", "Save And Continue Edit", "Save And Approve");
                switch (action)
                {
                    case "Cancel":
                        return;
                    case "Save And Close":
                        OnSave("SaveAndClose");
                        break;
                    case "Save And New":
                        OnSave("SaveAndNew");
                        break;
                    case "Save And Continue Edit":
                        OnSave("SaveAndContinue");
                        break;
                    case "Save And Approve":
                        OnSave("SaveAndApprove");
                        break;
                }
            }
        }
        /// <summary>
        /// Deletes the line recorded by the last swipe rather than its argument, so ItemIndex must
        /// be a valid index into PurchaseOrderDetails. Removal is local to the loaded order, and
        /// the totals are rebuilt at once.
        /// </summary>
        private void OnDeletePurchaseOrderDetail(object obj)
        {
            if (ItemIndex != -1 && IsEnabled)
            {
                var purchaseOrderDetail = PurchaseOrder.PurchaseOrderDetails[ItemIndex];
                if (purchaseOrderDetail != null)
                {
                    using (var dlg = _dialogService.Loading("Loading"))
                    {
                        dlg.Show();
                        IsBusy = true;
                        PurchaseOrder.PurchaseOrderDetails.Remove(purchaseOrderDetail);
                        CalculateTotalAmount();
                        _dialogService.ShowToast("Record deleted.");
                        IsBusy = false;
                        dlg.Hide();
                    }
                }
            }
            else
            {
                // Reached when the form is read-only or no swipe is recorded; the message names
                // the status description from GetDescription.
                _dialogService.ShowToast("Product can not be deleted in " + PurchaseOrder.Status.GetDescription() + " transactions");
            }
        }

        /// <summary>
        /// Deletes the attachment on the server first. Only a 204 No Content reply removes it from
        /// the order and shrinks the attachment area through SetHieghtRequest; any other argument
        /// type does nothing.
        /// </summary>
        private async void OnDeleteAttachment(object obj)
        {
            using (var dlg = _dialogService.Loading("Loading"))
            {
                if (obj is Attachment attachment)
                {
                    dlg.Show();
                    var model = await _mediaAttachmentService.DeleteAttachment(attachment.Id);
                    if ((model).StatusCode == HttpStatusCode.NoContent)
                    {
                        PurchaseOrder.Attachments.Remove(attachment);
                        _dialogService.ShowToast("Attachment has been deleted successfully.");
                        Height = SetHieghtRequest(PurchaseOrder.Attachments.Count);
                    }
                    else
                    {
                        _dialogService.ShowToast("Unable to delete, data is in use.");
                    }
                    dlg.Hide();
                }
            }
        }

        /// <summary>
        /// Builds the attachment URL from the server address, active company, branch and attachment
        /// id. For example, company 3, branch 7 and id 42 give api/3/7/attachments/doc/42 after the
        /// server address. The URL is passed with the file name and JWT to the platform downloader;
        /// removing the handler before adding it keeps repeated taps from attaching it twice.
        /// </summary>
        private void OnDownload(object obj)
        {
            using (var dlg = _dialogService.Loading("Loading"))
            {
                if (obj is Attachment attachment)
                {
                    var downloadUrl = _settingsService.ServerAddressSetting + String.Format("api/{0}/{1}/attachments/doc/", _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting) + attachment.Id.ToString();
                    downloader.OnFileDownloaded -= OnFileDownloaded;
                    downloader.OnFileDownloaded += OnFileDownloaded;
                    downloader.DownloadFile(downloadUrl, attachment.Name, _settingsService.JWTTokenSetting);
                }
            }
        }

        /// <summary>
        /// Fetches the rendered PDF, copies it into a MemoryStream and hands it to the platform
        /// ISave service, named from PurchaseOrder, the order Number and the vendor name. A null
        /// stream ends the busy state and saves nothing, and PurchaseOrder.Vendor must be set
        /// because its Name goes into the file name.
        /// </summary>
        private async void OnPDFPurchaseOrder()
        {
            using (var dlg = _dialogService.Loading("Loading"))
            {
                IsBusy = true;
                var stream = await GetPdfStreamAsync();
                if (stream == null)
                {
                    IsBusy = false;
                    return;
                }
                var memoryStream = new MemoryStream();
                StreamToMemoryStream.CopyStream(stream, memoryStream);
                DependencyService.Get<ISave>().Save("PurchaseOrder-" + PurchaseOrder.Number + "-" + PurchaseOrder.Vendor.Name + ".pdf", "application/pdf", memoryStream);
                IsBusy = false;
            }
        }
        /// <summary>
        /// Same flow as OnPDFPurchaseOrder, but the copy is passed to ISave.Send instead of Save.
        /// </summary>
        private async void OnSendPurchaseOrder()
        {
            using (var dlg = _dialogService.Loading("Loading"))
            {
                IsBusy = true;
                var stream = await GetPdfStreamAsync();
                if (stream == null)
                {
                    IsBusy = false;
                    return;
                }
                var memoryStream = new MemoryStream();
                StreamToMemoryStream.CopyStream(stream, memoryStream);
                DependencyService.Get<ISave>().Send("PurchaseOrder-" + PurchaseOrder.Number + "-" + PurchaseOrder.Vendor.Name + ".pdf", "application/pdf", memoryStream);
                IsBusy = false;
            }
        }
        /// <summary>
        /// Requests the PDF rendered with the template id from settings through a relative URI on
        /// the shared client. For example, company 3, branch 7, order 15 and template 2 give
        /// /api/3/7/PurchaseOrders/15/Pdf/2; callers treat a null result as failure.
        /// </summary>
        private async Task<System.IO.Stream> GetPdfStreamAsync()
        {
            var uri = new Uri(String.Format("/api/{0}/{1}/PurchaseOrders/{2}/Pdf/{3}",
                                _settingsService.ActiveCompanySetting,
                                _settingsService.BranchIdSetting,
                                PurchaseOrder.Id,
                                _settingsService.PurchaseOrderPdfTemplateId), UriKind.Relative);
            var httpRequestMessage = new HttpRequestMessage(HttpMethod.Get, uri);
            return await ReadPdfStreamAsync(client.SendAsync(httpRequestMessage));
        }
        /// <summary>
        /// Takes a photo with the front camera, saved to the album at quality 75 and capped at 2000
        /// pixels in width and height, then uploads it as a multipart file linked to this order.
        /// Files over 5 MB (5242880 bytes) are refused with a toast. On success, each returned
        /// attachment is added to the order and the attachment area is resized.
        /// </summary>
        private async void OnPictureTake()
        {
            try
            {
                if (!Plugin.Media.CrossMedia.Current.IsCameraAvailable || !Plugin.Media.CrossMedia.Current.IsTakePhotoSupported)
                {
                    await _dialogService.ShowDialog("No Camera", ":( No camera available.", "OK");
                    return;
                }
                var file = await Plugin.Media.CrossMedia.Current.TakePhotoAsync(new Plugin.Media.Abstractions.StoreCameraMediaOptions
                {
                    Directory = "Ledgerly",
                    SaveToAlbum = true,
                    CompressionQuality = 75,
                    CustomPhotoSize = 50,
                    PhotoSize = Plugin.Media.Abstractions.PhotoSize.MaxWidthHeight,
                    MaxWidthHeight = 2000,
                    DefaultCamera = Plugin.Media.Abstractions.CameraDevice.Front
                });
                if (file == null)
                    return;
                StreamPart streamPart = null;
                var stream = file.GetStream();
                streamPart = new StreamPart(stream, Path.GetFileName(file.Path));
                if (stream != null)
                {
                    using (var dlg = _dialogService.Loading("Loading"))
                    {
                        if (stream.Length <= 5242880)
                        {
                            // An unsaved order uploads with SourceId 0.
                            var attachment = new Attachment
                            {
                                SourceId = PurchaseOrder?.Id ?? 0,
                                Source = "PurchaseOrder",
                                Files = new List<StreamPart> { streamPart }
                            };
                            var model = await _mediaAttachmentService.AddAttachment(attachment);
                            if (model.StatusCode is HttpStatusCode.Created or HttpStatusCode.OK)
                            {
                                // Attachments may be null on an order, so a list is created before
                                // the returned items are added.
                                PurchaseOrder.Attachments = PurchaseOrder.Attachments ?? new ObservableCollection<Attachment>();
                                // The reply can hold several items; each becomes an Attachment
                                // whose Name is the file name part of its Path.
                                foreach (var item in model.ModelList)
                                {
                                    var newAttachment = new Attachment
                                    {
                                        Id = item?.Id ?? 0,
                                        SourceId = PurchaseOrder?.Id,
                                        Source = "PurchaseOrder",
                                        Path = item.Path,
                                        Name = Path.GetFileName(item.Path),
                                    };
                                    PurchaseOrder.Attachments.Add(newAttachment);
                                }
                                Height = SetHieghtRequest(PurchaseOrder.Attachments.Count);
                            }
                        }
                        else
                        {
                            _dialogService.ShowToast("File is too large (max 5 MB).");
                        }
                    }
                }
                file.Dispose();
            }
            catch (Exception ex)
            {
                // Only exceptions whose message contains the storage permission text are shown;
                // any other exception ends the handler silently.
                if (ex.Message.ToLower().Contains("storage permission(s) are required"))
                {
                    _dialogService.ShowToast(ex.Message);
                }
            }
        }

        /// <summary>
        /// Detaches itself first so that each download reports once, then shows success or failure
        /// from e.FileSaved.
        /// </summary>
        private void OnFileDownloaded(object sender, DownloadEventArgs e)
        {
            downloader.OnFileDownloaded -= OnFileDownloaded;
            if (e.FileSaved)
            {
                _dialogService.ShowToast("File downloaded.");
            }
            else
            {
                _dialogService.ShowToast("Error while downloading the file.");
            }
        }

        /// <summary>
        /// Same upload flow as OnPictureTake, but the photo is picked from the gallery at Medium
        /// size and the upload carries the file name; the obj argument is not used.
        /// </summary>
        private async void OnPicturePick(object obj)
        {
            try
            {
                if (!Plugin.Media.CrossMedia.Current.IsPickPhotoSupported)
                {
                    await _dialogService.ShowDialog("Photos Not Supported", ":( Permission not granted to photos.", "OK");
                    return;
                }
                var file = await Plugin.Media.CrossMedia.Current.PickPhotoAsync(new Plugin.Media.Abstractions.PickMediaOptions { PhotoSize = Plugin.Media.Abstractions.PhotoSize.Medium });
                if (file == null)
                    return;
                StreamPart streamPart = null;
                var stream = file.GetStream();
                streamPart = new StreamPart(stream, Path.GetFileName(file.Path));
                if (streamPart != null)
                {
                    using (var dlg = _dialogService.Loading("Loading"))
                    {
                        if (stream.Length <= 5242880)
                        {
                            var attachment = new Attachment
                            {
                                SourceId = PurchaseOrder?.Id ?? 0,
                                Name = Path.GetFileName(file.Path),
                                Source = "PurchaseOrder",
                                Files = new List<StreamPart> { streamPart }
                            };
                            var model = await _mediaAttachmentService.AddAttachment(attachment);
                            if (model.StatusCode is HttpStatusCode.Created or HttpStatusCode.OK)
                            {
                                PurchaseOrder.Attachments = PurchaseOrder.Attachments ?? new ObservableCollection<Attachment>();
                                foreach (var item in model.ModelList)
                                {
                                    var newAttachment = new Attachment
                                    {
                                        Id = item?.Id ?? 0,
                                        SourceId = PurchaseOrder?.Id,
                                        Source = "PurchaseOrder",
                                        Path = item.Path,
                                        Name = Path.GetFileName(item.Path),
                                    };
                                    PurchaseOrder.Attachments.Add(newAttachment);
                                }
                                Height = SetHieghtRequest(PurchaseOrder.Attachments.Count);
                            }
                        }
                        else
                        {
                            _dialogService.ShowToast("File is too large (max 5 MB).");
                        }
                    }
                }
                file.Dispose();
            }
            catch (Exception ex)
            {
                if (ex.Message.ToLower().Contains("storage permission(s) are required"))
                {
                    _dialogService.ShowToast(ex.Message);
                }
            }
        }

        /// <summary>
        /// Remembers which line was swiped so that the delete command can find it. Null args reset
        /// the index to -1, which blocks deletion.
        /// </summary>
        private void OnSwipe(SwipingEventArgs e)
        {
            if (e != null)
                ItemIndex = e.ItemIndex;
            else
                ItemIndex = -1;
        }

        public ICommand PercentChangeCommand => new Xamarin.Forms.Command(PercentChange);
        public ICommand ExchangeRateChangeCommand => new Xamarin.Forms.Command(ExchangeRateChange);
        public ICommand AmountChangeCommand => new Xamarin.Forms.Command(AmountChange);
        public ICommand MarkAsPendingCommand => new Xamarin.Forms.Command(OnMarkAsPending);
        public ICommand MarkAsApprovedCommand => new Xamarin.Forms.Command(OnMarkAsApproved);
        public ICommand MarkAsCompletedCommand => new Xamarin.Forms.Command(OnMarkAsCompleted);
        public ICommand MarkAsCancelledCommand => new Xamarin.Forms.Command(OnMarkAsCancelled);
        public ICommand CopyPurchaseOrderCommand => new Xamarin.Forms.Command(OnCopyPurchaseOrder);
        public ICommand PDFCommand => new Xamarin.Forms.Command(OnPDFPurchaseOrder);
        public ICommand SendCommand => new Xamarin.Forms.Command(OnSendPurchaseOrder);
        public ICommand OpenReviseCommand => new Xamarin.Forms.Command(OnOpenRevisePurchaseOrder);
        public ICommand CreatePurchaseInvoiceCommand => new Xamarin.Forms.Command(OnCreatePurchaseInvoice);
        public ICommand CreatePurchaseReceiptCommand => new Xamarin.Forms.Command(OnCreatePurchaseReceipt);
        /// <summary>
        /// Recomputes the order discount from its percent and the net total from that discount,
        /// unless flag is 1, in which case the call only resets flag to 0. Example: GrossAmount
        /// 250, DiscountPercent 10 and TaxAmount 5 give DiscountAmount 25 and NetAmount 230. With
        /// the exchange rate shown and ExchangeRate 3.5, NetInForgienCurrency is 230 and NetAmount
        /// is 805.
        /// </summary>
        public void PercentChange()
        {
            if (flag == 0)
            {
                // A missing percent counts as 0, which gives a zero discount amount.
                PurchaseOrder.DiscountAmount = (PurchaseOrder.GrossAmount / 100) * (PurchaseOrder.DiscountPercent.HasValue ? (decimal)PurchaseOrder.DiscountPercent : 0);
                if (ShowExchangeRate)
                {
                    PurchaseOrder.NetInForgienCurrency = PurchaseOrder.GrossAmount - (PurchaseOrder.DiscountAmount.HasValue ? (decimal)PurchaseOrder.DiscountAmount : 0) + (PurchaseOrder.TaxAmount.HasValue ? (decimal)PurchaseOrder.TaxAmount : 0);
                    PurchaseOrder.NetAmount = PurchaseOrder.NetInForgienCurrency * PurchaseOrder.ExchangeRate;
                }
                else
                {
                    PurchaseOrder.NetAmount = PurchaseOrder.GrossAmount - (PurchaseOrder.DiscountAmount.HasValue ? (decimal)PurchaseOrder.DiscountAmount : 0) + (PurchaseOrder.TaxAmount.HasValue ? (decimal)PurchaseOrder.TaxAmount : 0);
                }
            }
            if (flag == 1)
            {
                flag = 0;
            }
        }
        /// <summary>
        /// Lets a typed discount amount take precedence over the percent: a non-null percent is
        /// cleared and flag is set to 1, so the next PercentChange does nothing but reset it.
        /// Example: GrossAmount 250, DiscountAmount 30 and TaxAmount 5 give NetAmount 225, or 225
        /// times ExchangeRate when the exchange rate is shown.
        /// </summary>
        public void AmountChange()
        {
            if (PurchaseOrder.DiscountPercent != null)
            {
                flag = 1;
                PurchaseOrder.DiscountPercent = null;
            }
            var discount = PurchaseOrder.DiscountAmount ?? 0;
            if (ShowExchangeRate)
            {
                PurchaseOrder.NetInForgienCurrency = PurchaseOrder.GrossAmount - discount + (PurchaseOrder.TaxAmount ?? 0);
                PurchaseOrder.NetAmount = PurchaseOrder.NetInForgienCurrency * PurchaseOrder.ExchangeRate;
            }
            else
            {
                PurchaseOrder.NetAmount = PurchaseOrder.GrossAmount - discount + (PurchaseOrder.TaxAmount ?? 0);
            }
        }
        /// <summary>
        /// A new rate changes only the conversion, but the whole total is rebuilt so that
        /// NetInForgienCurrency and NetAmount match the lines.
        /// </summary>
        public void ExchangeRateChange()
        {
            CalculateTotalAmount();
        }
        public ICommand VendorChangeCommand => new Command<Syncfusion.SfAutoComplete.XForms.SelectionChangedEventArgs>(OnVendorChange);
        /// <summary>
        /// Only emptied text clears the vendor; the SelectedVendor setter then drops the Vendor
        /// snapshot.
        /// </summary>
        private void OnVendorChange(Syncfusion.SfAutoComplete.XForms.SelectionChangedEventArgs e)
        {
            if (e.Value == "")
            {
                SelectedVendor = null;
            }
        }

        public ICommand SeriesChangeCommand => new Command<Syncfusion.XForms.ComboBox.SelectionChangedEventArgs>(OnSeriesChange);
        /// <summary>
        /// Same rule for the series: only emptied text clears the selection.
        /// </summary>
        private void OnSeriesChange(Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            if (e.Value == "")
            {
                SelectedSeries = null;
            }
        }

        /// <summary>
        /// Same rule for the master group; the cleared id is then caught by OnSave when a group is
        /// required.
        /// </summary>
        private void OnMasterGroupChange(Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            if (e.Value == "")
            {
                SelectedMasterGroup = null;
            }
        }
        /// <summary>
        /// Leaves the form without saving; nothing on the order is reverted or sent.
        /// </summary>
        private async void OnCancelPurchaseOrder()
        {
            using (var dlg = _dialogService.Loading("Loading"))
            {
                await _navigationService.NavigateBackAsync();
            }
        }

        /// <summary>
        /// Opens the line editor with the line and the order's exchange rate, using 1 when the rate
        /// is missing or not positive. No argument (the add button) opens a new line; of taps only
        /// those on data rows count, and only while the form is editable.
        /// </summary>
        private async void OnPurchaseOrderDetail(Syncfusion.ListView.XForms.ItemTappedEventArgs purchaseOrderDetail)
        {
            if ((purchaseOrderDetail == null || purchaseOrderDetail.ItemType.ToString() == "Record") && IsEnabled)
            {
                using (var dlg = _dialogService.Loading("Loading"))
                {
                    dlg.Show();
                    IsBusy = true;
                    await _navigationService.NavigateToAsync<PurchaseOrderDetailFormViewModel>(new Tuple<PurchaseOrderDetail, decimal?>(
                        (PurchaseOrderDetail)purchaseOrderDetail?.ItemData,
                        PurchaseOrder?.ExchangeRate > 0 ?
                        PurchaseOrder?.ExchangeRate :
                        1));
                    // Subscribed after the editor page opens. The callback unsubscribes before
                    // anything else, so one editor session delivers at most one update; it then
                    // closes the editor and merges the returned line.
                    MessagingCenter.Subscribe<PurchaseOrderDetailFormViewModel, PurchaseOrderDetail>(this, MessagingConstants.UpdatePurchaseOrderDetailList, async (sender, arg) =>
                    {
                        MessagingCenter.Unsubscribe<PurchaseOrderDetailFormViewModel, PurchaseOrderDetail>(this, MessagingConstants.UpdatePurchaseOrderDetailList);
                        await _navigationService.NavigateBackAsync();
                        // Lines are matched by PurchaseOrderDetialGUID, so a returned line whose
                        // GUID is not in the list, such as a new one, is simply appended.
                        var item = PurchaseOrder.PurchaseOrderDetails?
                         .ToList()?
                         .Find(a => a.PurchaseOrderDetialGUID == arg.PurchaseOrderDetialGUID);
                        if (item != null)
                        {
                            // The edited line is removed and added again so that the list shows the changes.
                            PurchaseOrder.PurchaseOrderDetails.Remove(item);
                        }
                        // Display text: with FractionalUnit, a Quantity of 3.456 shows as 3.46,
                        // and without it as 3, followed by the product symbol. A null Quantity
                        // shows 0, and arg.Product must be set.
                        arg.MyQuantity = decimal.Round((arg.Quantity != null ? (decimal)arg.Quantity : 0), arg.Product.FractionalUnit ? 2 : 0) + " " + arg.Product.Symbol;

                        PurchaseOrder.PurchaseOrderDetails.Add(arg);
                        PurchaseOrderDetailButtonBorderColor = PurchaseOrder.PurchaseOrderDetails.Any() ? "#4cc4ff" : "Red";

                        CalculateTotalAmount();
                    });
                    IsBusy = false;
                    dlg.Hide();
                }
            }
        }

        /// <summary>
        /// Switches the loaded order into revise mode locally without calling the server. The form
        /// becomes editable with the vendor locked, and ShowReviseButton routes the options sheet
        /// to OnSave with Revise. The loading dialog appears only after a one-second delay.
        /// </summary>
        private async void OnOpenRevisePurchaseOrder()
        {
            var dlg = _dialogService.Loading("Loading");
            await Task.Delay(1000);
            dlg.Show();
            IsBusy = false;
            PageTitle = "Revise Purchase Order";
            IsEnabled = true;
            IsVendorEnabled = false;
            ShowOptionButton = false;
            ShowSaveButton = false;
            ShowCopyPrintButton = false;
            ShowCreateInvoiceButton = false;
            ShowCreateDeliveryButton = false;
            ShowCompletedButton = false;
            ShowReviseButton = true;
            ShowReviseButtonApproved = false;
            ShowCancelButton = false;
            dlg.Hide();
        }

        /// <summary>
        /// Asks the server to build a purchase invoice from this order. On success, the new
        /// document is broadcast as CreatePurchasesReturnFromInvoice and opened in the invoice
        /// form; otherwise ResponseError or the comma-joined Errors are shown.
        /// </summary>
        private async void OnCreatePurchaseInvoice()
        {
            var dlg = _dialogService.Loading("Loading");
            dlg.Show();
            var model = await _purchaseOrderService.CreatePurchaseInvoiceFromOrder(PurchaseOrder.Id);
            if (model.StatusCode is HttpStatusCode.Created or HttpStatusCode.OK)
            {
                MessagingCenter.Send(this, "CreatePurchasesReturnFromInvoice", model?.Model);
                await _navigationService.NavigateToAsync<PurchaseInvoiceFormViewModel>(model?.Model); IsBusy = false;
                dlg.Hide();
            }
            else
            {
                dlg.Hide();
                IsBusy = false;
                if (model.ResponseError != null || model.Errors != null)
                {
                    _dialogService.ShowToast(model.ResponseError ?? string.Join(",", model.Errors?.ToList()));
                }
            }
        }
        /// <summary>
        /// Same as OnCreatePurchaseInvoice, but it creates a goods receipt and opens the receipt
        /// form, broadcasting under the same message name.
        /// </summary>
        private async void OnCreatePurchaseReceipt()
        {
            var dlg = _dialogService.Loading("Loading");
            dlg.Show();
            var model = await _purchaseOrderService.CreatePurchaseReceiptFromOrder(PurchaseOrder.Id);
            if (model.StatusCode is HttpStatusCode.Created or HttpStatusCode.OK)
            {
                MessagingCenter.Send(this, "CreatePurchasesReturnFromInvoice", model?.Model);
                await _navigationService.NavigateToAsync<PurchaseReceiptFormViewModel>(model?.Model);
                IsBusy = false;
                dlg.Hide();
            }
            else
            {
                dlg.Hide();
                IsBusy = false;
                if (model.ResponseError != null || model.Errors != null)
                {
                    _dialogService.ShowToast(model.ResponseError ?? string.Join(",", model.Errors?.ToList()));
                }
            }
        }
        /// <summary>
        /// Validates the header, every line and the master group, then adds, edits, approves or
        /// revises through the service according to action, and finishes with the matching
        /// follow-up. Nothing is sent when validation fails or the order has no lines. On a server
        /// failure the order stays as edited and the error is shown.
        /// </summary>
        private async void OnSave(string action)
        {
            var dlg = _dialogService.Loading("Loading");
            dlg.Show();
            IsBusy = true;
            // Reset before validating so that an earlier missing-master-group mark clears once a
            // value is given.
            MasterGroupValidateToggle = false;
            // Which form of ValidateProperties runs depends on whether the order currency matches
            // CurrencyCode or has no code. The || is evaluated before the ?:, so either comparison
            // selects the first form.
            var isCurrencyValid = CurrencyCode == PurchaseOrder?.Currency?.Code || PurchaseOrder?.Currency?.Code == null
                    ? PurchaseOrder.ValidateProperties<PurchaseOrder>(p => p.ExchangeRate)
                    : PurchaseOrder.ValidateProperties();
            // Runs before the master group check so that invalid lines are already marked red when
            // the save stops for the master group.
            var isPurchaseOrderDetailValid = ValidatePurchaseOrderDetail();
            // With master groups enabled and required, a missing group shows the validation mark
            // and stops the save before the other checks are applied.
            if (MasterGroupEnable && IsMasterGroupRequired)
            {
                if (PurchaseOrder.MasterGroupId == null)
                {
                    MasterGroupValidateToggle = true;
                    dlg.Hide();
                    IsBusy = false;
                    return;
                }
            }
            if (isCurrencyValid && isPurchaseOrderDetailValid && PurchaseOrder.PurchaseOrderDetails.Any())
            {
                // Orders in the settings currency are always sent with rate 1, whatever the entry
                // holds.
                PurchaseOrder.ExchangeRate = !ShowExchangeRate ? 1 : PurchaseOrder.ExchangeRate;
                ResponseModel<PurchaseOrder> model = new();
                // SaveAndNew, SaveAndClose and SaveAndContinue share a plain add or edit, chosen
                // by whether the order has an Id. SaveAndApprove uses the combined
                // save-and-approve calls, and Revise always goes to RevisePurchaseOrder.
                switch (action)
                {
                    case "SaveAndNew":
                    case "SaveAndClose":
                    case "SaveAndContinue":
                        if (PurchaseOrder.Id > 0)
                        {
                            model = await _purchaseOrderService.EditPurchaseOrder(PurchaseOrder);
                        }
                        else
                        {
                            model = await _purchaseOrderService.AddPurchaseOrder(PurchaseOrder);
                        }
                        break;
                    case "SaveAndApprove":
                        if (PurchaseOrder.Id > 0)
                        {
                            model = await _purchaseOrderService.UpdateAndApprovePurchaseOrder(PurchaseOrder);
                        }
                        else
                        {
                            model = await _purchaseOrderService.AddAndApprovePurchaseOrder(PurchaseOrder);
                        }
                        break;
                    case "Revise":
                        model = await _purchaseOrderService.RevisePurchaseOrder(PurchaseOrder);
                        break;
                }
                if (model.StatusCode is HttpStatusCode.Created or HttpStatusCode.OK)
                {
                    IsBusy = false;
                    switch (action)
                    {
                        case "SaveAndClose":
                            // The message name depends on the local order's Id: 0 or less sends
                            // AddPurchaseOrder and anything else UpdatePurchaseOrder, carrying the
                            // saved model.
                            MessagingCenter.Send(this, PurchaseOrder.Id <= 0 ? "AddPurchaseOrder" : "UpdatePurchaseOrder", model?.Model);
                            await _navigationService.NavigateBackAsync();
                            break;
                        case "SaveAndNew":
                            MessagingCenter.Send(this, PurchaseOrder.Id > 0 ? "UpdatePurchaseOrder" : "AddPurchaseOrder", model?.Model);
                            // The initializer below reads PurchaseOrder.PurchaseOrderDetails
                            // before the property is replaced, so the new order reuses this
                            // emptied collection instance.
                            PurchaseOrder.PurchaseOrderDetails.Clear();
                            PurchaseOrder = new PurchaseOrder
                            {
                                Date = DateTime.Now.Date,
                                ReceiptDate = DateTime.Now.Date,
                                CurrencyCode = _settingsService.CurrencyCodeSetting,
                                ExchangeRate = 1,
                                PurchaseOrderDetails = PurchaseOrder.PurchaseOrderDetails ?? new ObservableCollection<PurchaseOrderDetail>()
                            };
                            // Clears the Vendor snapshot on the new order through the setter's
                            // null branch; the exchange rate, currency defaults and attachment
                            // height are then reset for a blank form.
                            SelectedVendor = null;
                            ShowExchangeRate = false;
                            RefreshData();
                            Height = 0;
                            ShowActionButtons();
                            break;
                        case "SaveAndContinue":
                            MessagingCenter.Send(this, PurchaseOrder.Id > 0 ? "UpdatePurchaseOrder" : "AddPurchaseOrder", model?.Model);
                            PageTitle = "Edit Purchase Order";
                            // Dates entered in the form are kept in place of those in the server
                            // reply.
                            var applyingDate = PurchaseOrder.Date;
                            var receiptDate = PurchaseOrder.ReceiptDate;
                            PurchaseOrder = model.Model;
                            PurchaseOrder.PurchaseOrderDetails = model.Model.PurchaseOrderDetails;
                            PurchaseOrder.Date = applyingDate;
                            PurchaseOrder.ReceiptDate = receiptDate;

                            _dialogService.ShowToast("Record has been saved successfully");

                            PurchaseOrder.PurchaseOrderDetails = PurchaseOrder.PurchaseOrderDetails ?? new ObservableCollection<PurchaseOrderDetail>();
                            // Rebuilds each line's quantity text and the totals after the reply
                            // replaces the order. CalculateTotalAmount runs inside the loop, so an
                            // order with no lines keeps the totals from the reply.
                            foreach (var item in PurchaseOrder.PurchaseOrderDetails)
                            {
                                item.MyQuantity = decimal.Round((item.Quantity != null ? (decimal)item.Quantity : 0), item.Product.FractionalUnit ? 2 : 0) + " " + item.Product.Symbol;
                                PurchaseOrderDetailButtonBorderColor = PurchaseOrder.PurchaseOrderDetails.Any() ? "#4cc4ff" : "Red";
                                CalculateTotalAmount();
                            }
                            ShowActionButtons();
                            break;
                        case "SaveAndApprove":
                            MessagingCenter.Send(this, PurchaseOrder.Id > 0 ? "UpdatePurchaseOrder" : "AddPurchaseOrder", model?.Model);
                            await _navigationService.NavigateBackAsync();
                            break;
                        case "Revise":
                            MessagingCenter.Send(this, "RevisePurchaseOrder", model?.Model);
                            // Only the status from the revised reply is copied into the local
                            // order before leaving.
                            PurchaseOrder.Status = model.Model.Status;
                            await _navigationService.NavigateBackAsync();
                            break;
                    }
                    dlg.Hide();
                }
                else
                {
                    dlg.Hide();
                    IsBusy = false;
                    // A failure with neither ResponseError nor Errors shows no message.
                    if (model.ResponseError != null || model.Errors != null)
                    {
                        _dialogService.ShowToast(model.ResponseError ?? string.Join(",", model.Errors?.ToList()));
                    }
                }
            }
            else
            {
                // On failed validation or no lines, the border colour is updated and the busy state
                // ends; per-line errors were already marked by ValidatePurchaseOrderDetail.
                PurchaseOrderDetailButtonBorderColor = PurchaseOrder.PurchaseOrderDetails.Any() ? "#4cc4ff" : "Red";
                dlg.Hide();
                IsBusy = false;
            }
        }
        /// <summary>
        /// Clears every line's mark and validates all lines without stopping at the first failure,
        /// so each invalid line is bordered red; it returns false if any line failed. An empty list
        /// returns true, leaving the empty-order check to OnSave.
        /// </summary>
        private bool ValidatePurchaseOrderDetail()
        {
            var test = true;
            foreach (var purchaseOrderDetail in PurchaseOrder.PurchaseOrderDetails)
            {
                purchaseOrderDetail.BorderColor = "Transparent";
                purchaseOrderDetail.DisplayError = false;
                if (!purchaseOrderDetail.ValidateProperties())
                {
                    purchaseOrderDetail.BorderColor = "Red";
                    purchaseOrderDetail.DisplayError = true;
                    test = false;
                }
            }
            return test;
        }
        /// <summary>
        /// Marks the saved order pending on the server. On success, the local status is updated,
        /// the order is broadcast as MarkAsPendingPurchaseOrder and the form closes. The other
        /// three Mark handlers follow the same pattern with their own status and message name.
        /// </summary>
        private async void OnMarkAsPending()
        {
            var dlg = _dialogService.Loading("Loading");
            dlg.Show();
            var model = await _purchaseOrderService.MarkAsPendingPurchaseOrder(PurchaseOrder.Id);
            if (model.StatusCode is HttpStatusCode.Created or HttpStatusCode.OK)
            {
                IsBusy = false;
                PurchaseOrder.Status = PurchaseOrderStatus.Pending;
                MessagingCenter.Send(this, "MarkAsPendingPurchaseOrder", PurchaseOrder);
                await _navigationService.NavigateBackAsync();
                dlg.Hide();
            }
            else
            {
                dlg.Hide();
                IsBusy = false;
                if (model.ResponseError != null || model.Errors != null)
                {
                    _dialogService.ShowToast(model.ResponseError ?? string.Join(",", model.Errors?.ToList()));
                }
            }
        }

        /// <summary>
        /// Approves the order as stored on the server by its Id only; unlike SaveAndApprove,
        /// unsaved form edits are not sent.
        /// </summary>
        private async void OnMarkAsApproved()
        {
            var dlg = _dialogService.Loading("Loading");
            dlg.Show();
            var model = await _purchaseOrderService.MarkAsApprovedPurchaseOrder(PurchaseOrder.Id);
            if (model.StatusCode is HttpStatusCode.Created or HttpStatusCode.OK)
            {
                IsBusy = false;
                PurchaseOrder.Status = PurchaseOrderStatus.Approved;
                MessagingCenter.Send(this, "MarkAsApprovedPurchaseOrder", PurchaseOrder);
                await _navigationService.NavigateBackAsync();
                dlg.Hide();
            }
            else
            {
                dlg.Hide();
                IsBusy = false;
                if (model.ResponseError != null || model.Errors != null)
                {
                    _dialogService.ShowToast(model.ResponseError ?? string.Join(",", model.Errors?.ToList()));
                }
            }
        }
        /// <summary>
        /// The options sheet offers this only for Received orders; success sets the local status to
        /// Completed before leaving.
        /// </summary>
        private async void OnMarkAsCompleted()
        {
            var dlg = _dialogService.Loading("Loading");
            dlg.Show();
            var model = await _purchaseOrderService.MarkAsCompletedPurchaseOrder(PurchaseOrder.Id);
            if (model.StatusCode is HttpStatusCode.Created or HttpStatusCode.OK)
            {
                IsBusy = false;
                PurchaseOrder.Status = PurchaseOrderStatus.Completed;
                MessagingCenter.Send(this, "MarkAsCompletedPurchaseOrder", PurchaseOrder);
                await _navigationService.NavigateBackAsync();
                dlg.Hide();
            }
            else
            {
                dlg.Hide();
                IsBusy = false;
                if (model.ResponseError != null || model.Errors != null)
                {
                    _dialogService.ShowToast(model.ResponseError ?? string.Join(",", model.Errors?.ToList()));
                }
            }
        }
        /// <summary>
        /// Turns the form into a new order built from the current one. A fresh order with today's
        /// dates and the settings currency code is passed to Populate with the current order and
        /// the product list, then replaces PurchaseOrder, which recomputes the buttons. Editing and
        /// vendor choice are re-enabled, series reloaded, quantities reformatted and totals
        /// rebuilt; this method calls no save.
        /// </summary>
        private async void OnCopyPurchaseOrder()
        {
            var dlg = _dialogService.Loading("Loading");
            await Task.Delay(1000);
            dlg.Show();
            IsBusy = false;
            PageTitle = "Add Purchase Order";
            var newPurchaseOrder = new PurchaseOrder
            {
                Date = DateTime.Now.Date,
                ReceiptDate = DateTime.Now.Date,
                CurrencyCode = _settingsService.CurrencyCodeSetting
            };
            ResponseModel<Product> result = new ResponseModel<Product>();
            // Products are fetched only to be passed to Populate; a null reply yields a null list.
            result = await _productService.GetProducts();

            List<Product> Products = new List<Product>();
            Products = result?.ModelList?.ToList();

            newPurchaseOrder.Populate(PurchaseOrder, Products);
            PurchaseOrder = newPurchaseOrder;

            IsEnabled = true;
            IsVendorEnabled = true;
            var seriesmodel = await _purchaseOrderService.GetSeries();
            SeriesList = seriesmodel?.ModelList;
            // Formatted here regardless of ShowExchangeRate, whereas the vendor setter formats it
            // only for a foreign currency.
            PurchaseOrder.ExchangeRateMessage = string.Format("1 {0} = {1} {2}", PurchaseOrder.Currency?.Code,
                                                decimal.Round(PurchaseOrder.ExchangeRate, 2), CurrencyCode);
            PurchaseOrder.PurchaseOrderDetails = PurchaseOrder.PurchaseOrderDetails ?? new ObservableCollection<PurchaseOrderDetail>();
            foreach (var item in PurchaseOrder.PurchaseOrderDetails)
            {
                item.MyQuantity = decimal.Round((item.Quantity != null ? (decimal)item.Quantity : 0), item.Product.FractionalUnit ? 2 : 0) + " " + item.Product.Symbol;
                PurchaseOrderDetailButtonBorderColor = PurchaseOrder.PurchaseOrderDetails.Any() ? "#4cc4ff" : "Red";
                CalculateTotalAmount();
            }
            // The attachment height is reset as for a blank order.
            Height = 0;
            ShowActionButtons();
            dlg.Hide();
        }
        /// <summary>
        /// Same pattern as OnMarkAsPending, with the status Cancelled and the message
        /// MarkAsCancelledPurchaseOrder.
        /// </summary>
        private async void OnMarkAsCancelled()
        {
            var dlg = _dialogService.Loading("Loading");
            dlg.Show();
            var model = await _purchaseOrderService.MarkAsCancelledPurchaseOrder(PurchaseOrder.Id);
            if (model.StatusCode is HttpStatusCode.Created or HttpStatusCode.OK)
            {
                IsBusy = false;
                PurchaseOrder.Status = PurchaseOrderStatus.Cancelled;
                MessagingCenter.Send(this, "MarkAsCancelledPurchaseOrder", PurchaseOrder);
                await _navigationService.NavigateBackAsync();
                dlg.Hide();
            }
            else
            {
                dlg.Hide();
                IsBusy = false;
                if (model.ResponseError != null || model.Errors != null)
                {
                    _dialogService.ShowToast(model.ResponseError ?? string.Join(",", model.Errors?.ToList()));
                }
            }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Assigns a blank order through the property, which already runs ShowActionButtons and
        /// leaves only Save visible for an order whose Id is not above zero. _settingsService is
        /// usable here because the base constructor has already run. The services are stored
        /// afterwards; nothing on the setter path uses them.
        /// </summary>
        public PurchaseOrderFormViewModel(IConnectionService connectionService, INavigationService navigationService,
           IDialogService dialogService, ISettingsService settingService, 
           IPurchaseOrderService purchaseOrderService, IMasterGroupService masterGroupService,
           IVendorService vendorService, ICurrencyService currencyService, IAttachmentService mediaAttachmentService
           ,IProductService productService)
           : base(connectionService, navigationService, dialogService, settingService)
        {
            PurchaseOrder = new PurchaseOrder
            {
                Date = DateTime.Now.Date,
                ReceiptDate = DateTime.Now.Date,
                CurrencyCode = _settingsService.CurrencyCodeSetting,
                ExchangeRate = 1
            };
            // Makes sure the line collection exists so that the line list and totals can iterate
            // over it.
            PurchaseOrder.PurchaseOrderDetails = PurchaseOrder.PurchaseOrderDetails ?? new ObservableCollection<PurchaseOrderDetail>();
            _purchaseOrderService = purchaseOrderService;
            _masterGroupService = masterGroupService;
            _vendorService = vendorService;
            _currencyService = currencyService;
            _productService = productService;
            _mediaAttachmentService = mediaAttachmentService;
        }

        /// <summary>
        /// Loads the lookup lists first because the vendor, currency and master group selections
        /// below search them. With no data, a blank order gets its default currency. With an order,
        /// the full order is fetched by Id, falling back to the passed object; selections are
        /// restored, editing is locked from Approved on, and line display values are rebuilt.
        /// </summary>
        public override async Task InitializeAsync(object data)
        {
            using (var dlg = _dialogService.Loading("Loading"))
            {
                PageTitle = "Add Purchase Order";
                IsEnabled = true;
                IsVendorEnabled = true;
                Height = 0;
                ResponseModel<Vendor> vendors = await _vendorService.GetAllVendors(null);
                VendorList = vendors?.ModelList?.ToObservableCollection();
                ResponseModel<Currency> currencies = await _currencyService.GetAllCurrency();
                CurrencyList = currencies?.ModelList;
                ResponseModel<string> series = await _purchaseOrderService.GetSeries();
                SeriesList = series?.ModelList;
                if (MasterGroupEnable)
                {
                    ResponseModel<MasterGroup> masterGroups = await _masterGroupService.GetAllMasterGroup();
                    MasterGroupsList = masterGroups?.ModelList;
                }
                if (data != null)
                {
                    PageTitle = "Edit Purchase Order";
                    var purchaseOrder = await _purchaseOrderService.GetPurchaseOrder(((PurchaseOrder)data).Id);
                    PurchaseOrder = purchaseOrder?.Model ?? (PurchaseOrder)data;
                    // A vendor missing from the vendor list is added from the order's Vendor
                    // snapshot so that the selection can show it. The test is true only when the
                    // list exists and lacks that id.
                    if (!VendorList?.Any(a => a.Id == PurchaseOrder?.VendorId) == true)
                    {
                        VendorList.Add(new Vendor
                        {
                            Id = PurchaseOrder.VendorId,
                            CurrencyCode = PurchaseOrder.Vendor.CurrencyCode,
                            CurrencySymbol = PurchaseOrder.Vendor.CurrencySymbol,
                            Name = PurchaseOrder.Vendor.Name
                        });
                    }
                    // Assigning the vendor runs its setter. Because it is the order's own vendor,
                    // the saved discount percent stays and no lines are cleared, but the currency
                    // is derived again from the vendor and ShowExchangeRate is recomputed.
                    SelectedVendor = VendorList?.FirstOrDefault(a => a.Id == PurchaseOrder?.VendorId);
                    if (PurchaseOrder.Status > PurchaseOrderStatus.Pending)
                    {
                        PageTitle = "Purchase Order";
                    }
                    if (PurchaseOrder.Status >= PurchaseOrderStatus.Approved)
                    {
                        IsEnabled = false;
                        IsVendorEnabled = false;
                    }
                    if (PurchaseOrder?.CurrencyId != null)
                    {
                        // The order's own CurrencyId then overrides the currency derived from the
                        // vendor.
                        SelectedCurrency = CurrencyList?.Find(a => a.Id == PurchaseOrder?.CurrencyId);
                    }
                    if (MasterGroupEnable && PurchaseOrder?.MasterGroupId != null)
                    {
                        SelectedMasterGroup = MasterGroupsList.Find(a => a.Id == PurchaseOrder?.MasterGroupId);
                    }
                    // The stored NetAmount is taken as the foreign total and converted: NetAmount
                    // 100 with ExchangeRate 3.5 becomes NetInForgienCurrency 100 and NetAmount
                    // 350.
                    if (ShowExchangeRate)
                    {
                        PurchaseOrder.NetInForgienCurrency = PurchaseOrder.NetAmount;
                        PurchaseOrder.NetAmount = PurchaseOrder.NetInForgienCurrency * PurchaseOrder.ExchangeRate;
                    }
                    foreach (var item in PurchaseOrder.PurchaseOrderDetails)
                    {

                        // Overwritten for each line, so after the loop IsValidForm reflects
                        // whether the last line has a Taxes list; with no lines it keeps its
                        // value.
                        IsValidForm = item.Taxes != null;
                        // A line's discount is the sum of its discounts applied on the gross
                        // amount, or 0 when it has none.
                        item.DiscountAmount = item.Discounts.Count > 0 ? item.Discounts.Where(d => d.AppliedOn == DiscountAppliedOn.GrossAmount).Sum(t => t.DiscountAmount) : 0; ;
                        item.MyQuantity = decimal.Round((item.Quantity != null ? (decimal)item.Quantity : 0), item.Product.FractionalUnit ? 2 : 0) + " " + item.Product.Symbol;
                    }
                    // An order kept from the list has no attachment list, which counts as none.
                    Height = SetHieghtRequest(PurchaseOrder.Attachments?.Count ?? 0);
                }
                else
                {
                    RefreshData();
                }
            }
        }

        private void GetImageStream(Attachment item)
        {
            var uri = new Uri("/api/" + _settingsService.ActiveCompanySetting + "/attachments/doc/" + item.Id.ToString(), UriKind.Relative);
            var httpRequestMessage = new HttpRequestMessage(HttpMethod.Get, uri);
            client.SendAsync(httpRequestMessage);
        }

        /// <summary>
        /// Offers camera or gallery and forwards to OnPictureTake or OnPicturePick; cancelling or
        /// dismissing does nothing.
        /// </summary>
        private async void OnTakeAttachment(object obj)
        {
            var action = await Application.Current.MainPage.DisplayActionSheet("Attachments", "Cancel", null, "Take Photo", "Upload Photo");
            switch (action)
            {
                case "Take Photo":
                    OnPictureTake();
                    break;
                case "Upload Photo":
                    OnPicturePick(obj);
                    break;
                case "Upload Documnet":
                    OnPicturePick(obj);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Routes the tapped attachment to delete or download; both handlers ignore anything that
        /// is not an Attachment.
        /// </summary>
        private async void OnAttachmentOptions(object obj)
        {
            var action = await Application.Current.MainPage.DisplayActionSheet("Attachments", "Cancel", null, "Download", "Delete");
            switch (action)
            {
                case "Delete":
                    OnDeleteAttachment(obj);
                    break;
                case "Download":
                    OnDownload(obj);
                    break;
                default:
                    break;
            }
        }

        #endregion Load Item

        #region Default For New and Reset
        /// <summary>
        /// Sets the default currency for a blank order: CurrencyId 0 becomes the settings currency
        /// id, and the matching currency is selected. Without multi-currency, the base CurrencyId
        /// is forced instead. It also ensures that the line collection exists.
        /// </summary>
        private void RefreshData()
        {
            PurchaseOrder.CurrencyId = PurchaseOrder.CurrencyId == 0 ? _settingsService.CurrencyIdSetting : PurchaseOrder.CurrencyId;
            SelectedCurrency = CurrencyList?.Find(a => a.Id == PurchaseOrder?.CurrencyId);
            if (!MultiCurrencyEnable)
            {
                SelectedCurrency = CurrencyList?.Find(a => a.Id == CurrencyId);
                PurchaseOrder.CurrencyId = CurrencyId;
            }
            PurchaseOrder.PurchaseOrderDetails = PurchaseOrder.PurchaseOrderDetails ?? new ObservableCollection<PurchaseOrderDetail>();
        }
        #endregion Default For New and Reset

        #region Calculations
        /// <summary>
        /// Rebuilds every line's discounts and taxes and the order totals from scratch. Header
        /// totals are zeroed first, so the result depends only on the lines, DiscountPercent,
        /// DiscountAmount and ExchangeRate. It runs after line edits, deletions, rate changes,
        /// saves and copies.
        /// </summary>
        private void CalculateTotalAmount()
        {
            var hundred = 100;
            PurchaseOrder.GrossAmount = 0;
            PurchaseOrder.NetInForgienCurrency = 0;
            PurchaseOrder.NetAmount = 0;
            PurchaseOrder.TaxAmount = 0;

            if (PurchaseOrder.DiscountAmount == null)
            {
                PurchaseOrder.DiscountAmount = 0;
            }
            foreach (var item in PurchaseOrder.PurchaseOrderDetails)
            {
                if (item.Discounts.Count == 0)
                {
                    item.Discounts = new ObservableCollection<PurchaseOrderDetailDiscount>();
                }
                // Percent takes a share of the line gross, Amount is fixed, and Price is the gap
                // between gross and quantity times the discounted unit price: gross 200, quantity
                // 10 and price 18 give 200 - 180 = 20.
                foreach (var discount in item.Discounts)
                {
                    switch (discount.discountType)
                    {
                        case DiscountType.Percent:
                            discount.DiscountAmount = (item.GrossAmount * (decimal)discount.DiscountInPercent / 100);
                            break;
                        case DiscountType.Amount:
                            discount.DiscountAmount = (decimal)discount.DiscountInAmount;
                            break;
                        case DiscountType.Price:
                            discount.DiscountAmount = item.GrossAmount - (item.Quantity * (decimal)discount.DiscountInPrice);
                            break;
                        default:
                            break;
                    }
                }
                // Only discounts applied on the gross amount count toward the line discount.
                item.DiscountAmount = item.Discounts.Where(d => d.AppliedOn == DiscountAppliedOn.GrossAmount).Sum(t => t.DiscountAmount);
                if (item.Taxes != null)
                {
                    // Non-compound taxes are computed first, each on its own base, because the
                    // compound taxes below need their sum.
                    foreach (var tax in item.Taxes.Where(t => t.AppliedOn != PurchaseTaxAppliedOn.Compound))
                    {
                        var price = item.GrossAmount;
                        // The rate is read again from the linked Tax on every pass, so a changed
                        // tax rate reaches the totals.
                        tax.TaxRate = tax?.Tax?.Rate;
                        switch (tax.AppliedOn)
                        {
                            // Purchase price tax is based on quantity times price, or quantity
                            // times DiscountInPrice when the line uses the dp discount type with a
                            // positive price, less the line discount. Example: 10 times 20 is 200,
                            // less a discount of 20, at a rate of 5% gives 9.
                            case PurchaseTaxAppliedOn.PurchasePrice:
                                price = (item.Quantity ?? 0) * (item.Price ?? 0);
                                if (item.discountType == "dp")
                                {
                                    if (item.DiscountInPrice > 0)
                                    {
                                        price = item.DiscountInPrice > 0 ? Convert.ToDecimal(item.DiscountInPrice) * (item.Quantity ?? 0) : 0;
                                    }
                                }
                                tax.TaxAmount = (price - (decimal)item.DiscountAmount) * (decimal)tax.TaxRate / 100;
                                break;
                            // Sale price tax ignores discounts: quantity 10, SalePrice 25 and a
                            // rate of 5% give 12.5.
                            case PurchaseTaxAppliedOn.SalePrice:
                                price = (item.Quantity ?? 0) * (item.SalePrice ?? 0);
                                ;
                                tax.TaxAmount = price * (decimal)tax.TaxRate / 100;
                                break;
                            // MRP tax is added on top when exclusive and extracted when inclusive:
                            // an inclusive total of 118 at 18% gives 118 - 118/1.18 = 18.
                            case PurchaseTaxAppliedOn.MaximumRetailPrice:
                                price = (item.Quantity ?? 0) * item.MaximumRetailPrice;
                                if (item.IsMRPExclusiveTax)
                                {
                                    tax.TaxAmount = price * (decimal)tax.TaxRate / 100;
                                }
                                else
                                {
                                    tax.TaxAmount = price - price / ((decimal)tax.TaxRate / 100 + 1);
                                }
                                break;
                            default:
                                break;
                        }
                    }

                    // Compound taxes apply in Sort order on a base that grows with each one. Gross
                    // 100, no discount and 10 of other taxes give 110; a 5% compound tax adds 5.5,
                    // so a following 2% tax takes 2.31 of 115.5.
                    var gross = item.GrossAmount - (decimal)item.DiscountAmount;
                    var totalTaxPercent = item.Taxes.Where(t => t.AppliedOn != PurchaseTaxAppliedOn.Compound).Sum(t => t.TaxAmount);
                    var taxCompundBase = gross + totalTaxPercent;
                    foreach (var tax in item.Taxes.Where(t => t.AppliedOn == PurchaseTaxAppliedOn.Compound).OrderBy(x => x.Sort))
                    {
                        tax.TaxRate = tax?.Tax?.Rate;
                        tax.TaxAmount = taxCompundBase * (decimal)tax.TaxRate / 100;
                        taxCompundBase = taxCompundBase + tax.TaxAmount; ;
                    }
                    // Null tax amounts count as 0 in the line total.
                    item.TaxAmount = item.Taxes.Sum(t => t.TaxAmount ?? 0);
                }
                // The order's gross sums each line's NetAmount, not its GrossAmount; a null net
                // adds 0.
                PurchaseOrder.GrossAmount += item.NetAmount ?? 0;
            }
            // Lines without a Taxes list keep whatever TaxAmount they already had in this sum.
            PurchaseOrder.TaxAmount = PurchaseOrder.PurchaseOrderDetails.Sum(x => x.TaxAmount);

            // A positive DiscountPercent overrides the amount, so 10 on a gross of 250 gives 25;
            // otherwise the amount entered is kept, or 0 if it was null.
            PurchaseOrder.DiscountAmount = PurchaseOrder.DiscountPercent > 0 ? ((PurchaseOrder.DiscountPercent / hundred) * PurchaseOrder.GrossAmount) : PurchaseOrder.DiscountAmount;
            PurchaseOrder.NetAmount = PurchaseOrder.GrossAmount - (PurchaseOrder.DiscountAmount ?? 0) + (PurchaseOrder.TaxAmount ?? 0);
            // With a foreign currency, NetInForgienCurrency holds the total in the order currency
            // and NetAmount holds that total times ExchangeRate.
            if (ShowExchangeRate)
            {
                PurchaseOrder.NetInForgienCurrency = PurchaseOrder.NetAmount;
                PurchaseOrder.NetAmount = PurchaseOrder.NetInForgienCurrency * PurchaseOrder.ExchangeRate;
            }
        }
        #endregion Calculations
    }
}
