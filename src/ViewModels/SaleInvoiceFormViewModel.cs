/*
 * Runs a screen for creating and editing one sale invoice. On load it fetches customers,
 * currencies, series and, when enabled, master groups. It then keeps one SaleInvoice in step with
 * the picker selections and recalculates its totals whenever details, discount, shipping,
 * round-off or exchange rate change. Save, approve, revise and status calls go to the invoice
 * service, and their results are announced through MessagingCenter string keys so other pages can
 * update. Detail rows are edited on a separate page whose result comes back through a one-shot
 * subscription. Stock and credit-limit refusals reopen a popup whose accept command sets an
 * override flag and repeats the save. Attachments and PDFs go through the attachment service, a
 * platform downloader and ISave.
 */
using Acr.UserDialogs;
using Newtonsoft.Json;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Refit;
using LorroTix.Converters;
using LorroTix.Enumerations;
using LorroTix.Extensions;
using LorroTix.Models;
using LorroTix.Services.Interface;
using LorroTix.ViewModels.Base;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using MessagingConstants = LorroTix.Constants.MessagingConstants;

namespace LorroTix.ViewModels
{
    /// <summary>
    /// Members used here but not declared in the class, such as ShowSaveButton, AllowOutOfStock,
    /// CurrencyCode, MultiCurrencyEnable, _settingsService and client, are inherited from
    /// ViewModelBase.
    /// </summary>
    class SaleInvoiceFormViewModel : ViewModelBase
    {
        #region Fields
        /// <summary>
        /// One-shot switch shared by PercentChange and AmountChange. While it is 1, the next
        /// PercentChange call skips its recalculation and only sets it back to 0. It starts at 1,
        /// so the first PercentChange after construction is skipped. AmountChange sets it to 1
        /// again when it clears DiscountPercent, so that the percent change this causes does not
        /// overwrite the amount just typed.
        /// </summary>
        public int flag { get; set; } = 1;
        private readonly ISaleInvoiceService _saleInvoiceService;
        private readonly IMasterGroupService _masterGroupService;
        private readonly IAttachmentService _mediaAttachmentService;
        private readonly ICurrencyService _currencyService;
        private readonly ICustomerService _customerService;
        private readonly IProductService _productService;
        /// <summary>
        /// Row index of the last swiped detail, written by OnSwipe (-1 when the swipe has no event
        /// args) and used by OnDeleteSaleInvoiceDetail to index SaleInvoiceDetails. It starts at 0
        /// and is not reset after a delete.
        /// </summary>
        public int ItemIndex { get; set; }

        /// <summary>
        /// Resolved once when the view model is built. OnDownload removes and re-adds
        /// OnFileDownloaded before each download, so repeated taps never leave more than one
        /// handler attached.
        /// </summary>
        private IDownloader downloader = DependencyService.Get<IDownloader>();
        
        private SaleInvoice saleInvoice; 
        /// <summary>
        /// Every assignment, whether from the constructor, a load, a copy, Save And New or Save And
        /// Continue, reruns ShowActionButtons. The toolbar therefore always matches the Id, Status
        /// and IsPosInvoice of the invoice now held.
        /// </summary>
        public SaleInvoice SaleInvoice
        {
            get => saleInvoice;
            set
            {
                SetProperty(ref saleInvoice, value);
                ShowActionButtons();
            }
        }

        /// <summary>
        /// Sets the button-visibility flags from the invoice state, tested in a fixed order: POS
        /// invoice first, then saved invoices above Pending and below Void, then saved Void, then
        /// saved at Pending or any status not caught earlier, then saved below Pending, and finally
        /// unsaved (Id 0 or less). For example, Id 12 with Status Pending reaches the fourth case:
        /// Save and Options are shown, the Pending option and Revise are hidden.
        /// </summary>
        private void ShowActionButtons()
        {
            // When the setter receives null, nothing changes and the previous flags stay in place.
            if (saleInvoice == null)
            {
                return;
            }

            // POS invoices get only the after-approval actions and Print, whatever their status.
            if (SaleInvoice.IsPosInvoice)
            {
                ShowSaveButton = false;
                ShowReviseButton = false;
                ShowPendingOptionButton = false;
                ShowOptionButton = false;
                ShowAfterApprovedButton = true;
                ShowAfterApprovedReviseButton = false;
                ShowCopyPrintButton = false;
                ShowPrintButton = true;
            }
            else
            {
                // Saved invoices strictly between Pending and Void are treated as approved:
                // editing buttons are hidden and the after-approval, revise, copy and print
                // buttons are shown.
                if (SaleInvoice.Id > 0 &&
                   (SaleInvoice.Status > SaleInvoiceStatus.Pending && SaleInvoice.Status < SaleInvoiceStatus.Void))
                {
                    ShowOptionButton = false;
                    ShowSaveButton = false;
                    ShowReviseButton = false;
                    ShowAfterApprovedButton = true;
                    ShowAfterApprovedReviseButton = true;
                    ShowCopyPrintButton = true;
                    ShowPrintButton = true;
                    ShowPendingOptionButton = false;
                }
                else
                {
                    // A voided invoice can still be copied or printed, but nothing else.
                    if (SaleInvoice.Id > 0 && SaleInvoice.Status == SaleInvoiceStatus.Void)
                    {
                        ShowOptionButton = false;
                        ShowSaveButton = false;
                        ShowReviseButton = false;
                        ShowAfterApprovedButton = false;
                        ShowAfterApprovedReviseButton = false;
                        ShowCopyPrintButton = true;
                        ShowPrintButton = true;
                        ShowPendingOptionButton = false;
                    }
                    else
                    {
                        // Only Pending and statuses not matched above get here, because the
                        // earlier branches already handled everything above Pending up to Void.
                        // Saving stays allowed, and the "mark pending" option is hidden because
                        // the invoice is already pending or past that point.
                        if (SaleInvoice.Id > 0 && SaleInvoice.Status >= SaleInvoiceStatus.Pending)
                        {
                            ShowOptionButton = true;
                            ShowSaveButton = true;
                            ShowReviseButton = false;
                            ShowAfterApprovedButton = false;
                            ShowAfterApprovedReviseButton = false;
                            ShowCopyPrintButton = true;
                            ShowPrintButton = true;
                            ShowPendingOptionButton = false;
                        }
                        else
                        {
                            // A saved invoice below Pending (for example a draft) is the only case
                            // that offers the Pending option.
                            if (SaleInvoice.Id > 0)
                            {
                                ShowSaveButton = true;
                                ShowReviseButton = false;
                                ShowPendingOptionButton = true;
                                ShowOptionButton = true;
                                ShowAfterApprovedButton = false;
                                ShowAfterApprovedReviseButton = false;
                                ShowCopyPrintButton = true;
                                ShowPrintButton = true;
                            }
                            else
                            {
                                // Unsaved invoices can only be saved; copy and print need a server
                                // Id.
                                ShowOptionButton = false;
                                ShowSaveButton = true;
                                ShowReviseButton = false;
                                ShowAfterApprovedButton = false;
                                ShowAfterApprovedReviseButton = false;
                                ShowCopyPrintButton = false;
                                ShowPrintButton = false;
                                ShowPendingOptionButton = false;
                            }
                        }
                    }
                }
            }
            // Checked after every branch, including POS invoices. The reminder is offered only for
            // statuses strictly between Pending and Paid.
            ShowPaymentReminderButton = false;
            if (SaleInvoice.Status>SaleInvoiceStatus.Pending && SaleInvoice.Status < SaleInvoiceStatus.Paid)
            {
                ShowPaymentReminderButton = true;
            }
        }

        private List<Currency> currencyList;
        /// <summary>
        /// Filled once by InitializeAsync. SelectedCustomer and RefreshData search it by code or
        /// Id, and a null list simply gives a null selection.
        /// </summary>
        public List<Currency> CurrencyList
        {
            get => currencyList;
            set
            {
                SetProperty(ref currencyList, value);
            }
        }
        private Currency selectedCurrency;

        /// <summary>
        /// Writes the choice through to the invoice. When the selection is null, CurrencyId falls
        /// back to the currency id from settings while Currency itself becomes null. SaleInvoice
        /// must already exist, which the constructor ensures.
        /// </summary>
        public Currency SelectedCurrency
        {
            get { return selectedCurrency; }
            set
            {
                SetProperty(ref selectedCurrency, value);
                SaleInvoice.CurrencyId = selectedCurrency?.Id ?? _settingsService.CurrencyIdSetting;
                SaleInvoice.Currency = selectedCurrency;
            }
        }

        private List<string> seriesList;

        /// <summary>
        /// Series values come from the invoice service. A null response leaves the list null.
        /// </summary>
        public List<string> SeriesList
        {
            get { return seriesList; }
            set {
                SetProperty(ref seriesList, value);
            }
        }

        private string selectedSeries;

        /// <summary>
        /// Writes straight into SaleInvoice.Series. OnSeriesChange sets this to null when the combo
        /// box text is emptied.
        /// </summary>
        public string SelectedSeries
        {
            get
            {
                return selectedSeries;
            }
            set
            {
                SetProperty(ref selectedSeries, value);
                SaleInvoice.Series = selectedSeries;
            }
        }

        private ObservableCollection<Customer> customerList;
        /// <summary>
        /// Replaced wholesale by OnCustomerValueChange on each search text change, so it holds only
        /// the latest search results plus any customer injected by InitializeAsync.
        /// </summary>
        public ObservableCollection<Customer> CustomerList
        {
            get => customerList;
            set
            {
                SetProperty(ref this.customerList, value);
            }
        }
        private Customer selectedCustomer;

        /// <summary>
        /// Applies a customer to the invoice. sameCustomer is true only when reopening a saved
        /// invoice with the customer it already has; in that case the due date, discount percent
        /// and exchange rate loaded from the server are kept. Picking a different customer resets
        /// them. Setting null clears Customer and resets the rate to 1 but leaves CustomerId as it
        /// was.
        /// </summary>
        public Customer SelectedCustomer
        {
            get { return selectedCustomer; }
            set
            {
                SetProperty(ref selectedCustomer, value);
                bool sameCustomer = false;
                if (SaleInvoice.Id > 0 && selectedCustomer != null && SaleInvoice.CustomerId == selectedCustomer.Id)
                {
                    sameCustomer = true;
                }
                if (selectedCustomer != null)
                {
                    // Switching from one real customer to another discards all detail lines and
                    // attachments and zeros the header totals, because prices and taxes were
                    // worked out for the previous customer. This happens only when the Attachments
                    // collection exists.
                    if (SaleInvoice.CustomerId > 0 && SaleInvoice.CustomerId != selectedCustomer.Id && SaleInvoice.Attachments != null)
                    {
                        SaleInvoice.SaleInvoiceDetails.Clear();
                        SaleInvoice.Attachments.Clear();
                        SaleInvoice.GrossAmount = 0;
                        SaleInvoice.DiscountAmount = 0;
                        SaleInvoice.DiscountPercent = 0;
                        SaleInvoice.TaxAmount = 0;
                        SaleInvoice.NetAmount = 0;
                        SaleInvoice.ShippingCharges = 0;
                        SaleInvoice.NetInForgienCurrency = 0;
                    }
                    // Customer is stored as a new Contact snapshot holding only the fields the
                    // form needs, so later edits to the list entry do not reach the invoice.
                    SaleInvoice.CustomerId = selectedCustomer != null ? selectedCustomer.Id : 0;
                    SaleInvoice.Customer = new Contact
                    {
                        Id = selectedCustomer.Id,
                        CurrencyId = SelectedCustomer.CurrencyId,
                        CurrencyCode = selectedCustomer.CurrencyCode,
                        CurrencySymbol = selectedCustomer.CurrencySymbol,
                        Name = selectedCustomer.Name,
                        CreditLimitDays = selectedCustomer.CreditLimitDays
                    };
                    // The customer's currency is matched by code. When no currency has that code,
                    // SelectedCurrency becomes null and the next line falls back to the settings
                    // currency id.
                    SelectedCurrency = CurrencyList?.Find(a => a.Code == selectedCustomer?.CurrencyCode);
                    SaleInvoice.CurrencyId = SelectedCurrency != null ? SelectedCurrency.Id : _settingsService.CurrencyIdSetting;
                    if (!sameCustomer)
                    {
                        SaleInvoice.DueDate = DateTime.Now.Date.AddDays(selectedCustomer.CreditLimitDays);
                        SaleInvoice.DiscountPercent = SelectedCustomer.DiscountInPercent;
                    }
                    // The exchange-rate row is shown only when the invoice currency is set and
                    // differs from the currency in settings.
                    ShowExchangeRate = SaleInvoice.CurrencyId == 0 || _settingsService.CurrencyIdSetting == SaleInvoice.CurrencyId ? false : true;
                    if (ShowExchangeRate)
                    {
                        // Formats the current rate to two decimals. For example, Code "EUR", rate
                        // 1.0843 and CurrencyCode "USD" give "1 EUR = 1.08 USD". For a new
                        // customer the rate is then set back to 1.
                        SaleInvoice.ExchangeRateMessage = string.Format("1 {0} = {1} {2}", SaleInvoice.Currency?.Code, Math.Round(SaleInvoice.ExchangeRate, 2), CurrencyCode);

                        if (!sameCustomer)
                        {
                            SaleInvoice.ExchangeRate = 1;
                        }
                    }
                    else
                    {
                        SaleInvoice.ExchangeRate = 1;
                    }
                }
                else
                {
                    // Without a customer there is no foreign currency to convert, so the rate is
                    // forced to 1.
                    SaleInvoice.ExchangeRate = 1;
                    SaleInvoice.Customer = null;
                }
            }
        }
        private bool showExchangeRate;
        public bool ShowExchangeRate
        {
            get => showExchangeRate;
            set { SetProperty(ref showExchangeRate, value); }
        }
        private string saleInvoiceDetailButtonBorderColor;
        /// <summary>
        /// Set to "#4cc4ff" when the invoice has detail lines and "Red" when it has none, so an
        /// empty detail list is marked after a failed save.
        /// </summary>
        public string SaleInvoiceDetailButtonBorderColor
        {
            get => saleInvoiceDetailButtonBorderColor;
            set { SetProperty(ref saleInvoiceDetailButtonBorderColor, value); }
        }
        
        private List<MasterGroup> masterGroupsList;
        /// <summary>
        /// Loaded only when MasterGroupEnable is on; otherwise it stays null.
        /// </summary>
        public List<MasterGroup> MasterGroupsList
        {
            get => masterGroupsList;
            set { SetProperty(ref this.masterGroupsList, value); }
        }
        private MasterGroup selectedMasterGroup;

        /// <summary>
        /// A null selection is ignored, so clearing the picker does not clear
        /// SaleInvoice.MasterGroupId.
        /// </summary>
        public MasterGroup SelectedMasterGroup
        {
            get => selectedMasterGroup;
            set
            {
                SetProperty(ref selectedMasterGroup, value);
                if (selectedMasterGroup != null)
                {
                    SaleInvoice.MasterGroupId = selectedMasterGroup?.Id;
                    SaleInvoice.MasterGroup = selectedMasterGroup;
                }
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// SaleInvoice is assigned before the services are stored. Its setter runs
        /// ShowActionButtons with Id 0, so a new form starts with only Save visible.
        /// _settingsService is read after the base constructor has run.
        /// </summary>
        public SaleInvoiceFormViewModel(IConnectionService connectionService, INavigationService navigationService,
            ICustomerService customerService, ICurrencyService currencyService, IDialogService dialogService,
               ISettingsService settingService, ISaleInvoiceService saleInvoiceService, IMasterGroupService masterGroupService, IAttachmentService mediaAttachmentService, IProductService productService) : base(connectionService, navigationService, dialogService, settingService)
        {
            SaleInvoice = new SaleInvoice
            {
                Date = DateTime.Now.Date,
                DueDate = DateTime.Now.Date,
                CurrencyCode = _settingsService.CurrencyCodeSetting
            };
            // Makes sure the detail collection exists before any command adds to it or totals are
            // summed.
            SaleInvoice.SaleInvoiceDetails = SaleInvoice.SaleInvoiceDetails ?? new ObservableCollection<SaleInvoiceDetail>();
            _customerService = customerService;
            _saleInvoiceService = saleInvoiceService;
            _masterGroupService = masterGroupService;
            _currencyService = currencyService;
            _mediaAttachmentService = mediaAttachmentService;
            _productService= productService;
        }

        #endregion


        #region Services Overrided Methods
        /// <summary>
        /// With null data the form is prepared for a new invoice. Otherwise data must be a
        /// SaleInvoice; it is used to fetch the full record, and the passed object is used when the
        /// fetch returns nothing. After loading, editability flags are set, the customer, master
        /// group and currency selections are restored, and each detail's display fields are
        /// rebuilt.
        /// </summary>
        public override async Task InitializeAsync(object data)
        {
            using (IProgressDialog dialog = _dialogService.Loading("Loading"))
            {
                PageTitle = "Add Sale Invoice";
                IsEnabled = true;
                IsDetailEnabled = true;
                IsCustomerEnabled = true;
                Height = 0;
                // Every lookup uses null-conditional access, so a failed call leaves its list null
                // instead of throwing.
                CustomerList = (await _customerService.GetAllCustomers(null))?.ModelList?.ToObservableCollection();
                CurrencyList = (await _currencyService.GetAllCurrency())?.ModelList;
                SeriesList = (await _saleInvoiceService.GetSeries())?.ModelList;
                if (MasterGroupEnable)
                {
                    MasterGroupsList = (await _masterGroupService.GetAllMasterGroup())?.ModelList;
                }
                // When a record was passed in, the title changes to "Edit Sale Invoice", or to
                // "Sale Invoice" once the status is past Pending.
                if (data != null)
                {
                    PageTitle = "Edit Sale Invoice";
                    // The cast throws InvalidCastException if data is anything other than a
                    // SaleInvoice.
                    SaleInvoice = (await _saleInvoiceService.GetSaleInvoiceById((SaleInvoice)data))?.Model ?? (SaleInvoice)data;
                    if (SaleInvoice.Status > SaleInvoiceStatus.Pending)
                    {
                        PageTitle = "Sale Invoice";
                    }
                    // This expects SaleDeliveries to be non-null. Once any delivery exists, the
                    // customer and the detail lines are locked, but header fields stay editable
                    // until approval.
                    if (SaleInvoice.SaleDeliveries.Any())
                    {
                        IsCustomerEnabled = false;
                        IsDetailEnabled = false;
                    }
                    // From Approved onward the whole form is read-only.
                    if (SaleInvoice.Status >= SaleInvoiceStatus.Approved)
                    {
                        IsEnabled = false;
                        IsDetailEnabled = false;
                        IsCustomerEnabled = false;
                    }
                    // When CustomerList is null, the expression becomes !null ?? true, which is
                    // true, so a list is created and the invoice's own customer is added. The same
                    // happens when the list exists but lacks that Id. The picker can then always
                    // show the saved customer.
                    if (!CustomerList?.Any(a => a.Id == SaleInvoice?.CustomerId) ?? true)
                    {
                        CustomerList = CustomerList ?? new ObservableCollection<Customer>();
                        CustomerList.Add(new Customer { Id = SaleInvoice.CustomerId, CurrencyCode = SaleInvoice.Customer.CurrencyCode, CurrencySymbol = SaleInvoice.Customer.CurrencySymbol, Name = SaleInvoice.Customer.Name });
                    }
                    // Runs the SelectedCustomer setter with sameCustomer true, because the Ids
                    // match on a saved invoice. The server's due date, discount percent and
                    // exchange rate are therefore kept.
                    SelectedCustomer = CustomerList?.FirstOrDefault(a => a.Id == SaleInvoice?.CustomerId);
                    if (MasterGroupEnable)
                    {
                        if (SaleInvoice?.MasterGroupId != null)
                        {
                            SelectedMasterGroup = MasterGroupsList.Find(a => a.Id == SaleInvoice?.MasterGroupId);
                        }
                    }
                    // The currency is re-selected by Id only when the invoice carries a Currency
                    // object. This overrides the code-based match made by SelectedCustomer.
                    if (SaleInvoice?.Currency != null)
                    {
                        SelectedCurrency = CurrencyList?.Find(a => a.Id == SaleInvoice?.CurrencyId);
                    }
                    // NetAmount as loaded is treated as the foreign-currency figure and converted.
                    // For example, NetAmount 100 with rate 3 gives NetInForgienCurrency 100 and
                    // NetAmount 300.
                    if (ShowExchangeRate)
                    {
                        SaleInvoice.NetInForgienCurrency = SaleInvoice.NetAmount;
                        SaleInvoice.NetAmount = SaleInvoice.NetInForgienCurrency * SaleInvoice.ExchangeRate;
                    }
                    foreach (SaleInvoiceDetail detail in SaleInvoice.SaleInvoiceDetails)
                    {
                        IsValidForm = detail.Taxes == null ? false : true;
                        // Builds the display quantity with the product symbol. It keeps 2 decimals
                        // for fractional units and none otherwise, using Decimal.Round's default
                        // banker's rounding. For example, 2.456 kg gives "2.46 kg", and 2.5 with a
                        // non-fractional unit gives "2".
                        detail.MyQuantity = Decimal.Round(detail.Quantity ?? 0, detail.Product.FractionalUnit ? 2 : 0) + " " + detail.Product.Symbol;
                        // IsValidForm is overwritten on every pass, so after the loop it reflects
                        // only the last detail. The detail's discount counts only discounts
                        // applied on the gross amount.
                        detail.DiscountAmount = detail.Discounts.Count > 0 ? detail.Discounts.Where(d => d.AppliedOn == DiscountAppliedOn.GrossAmount).Sum(t => t.DiscountAmount) : 0;
                    }
                    // Sizes the attachment area from the attachment count, using 0 when
                    // Attachments is null.
                    Height = SetHieghtRequest(SaleInvoice.Attachments?.Count ?? 0);
                }
                else
                {
                    // New invoices get their default currency and comments here, after
                    // CurrencyList has been loaded above.
                    RefreshData();
                }
            }
        }
        #endregion

        #region ICommand
        /// <summary>
        /// Accepts either a plain action string or a Tuple&lt;string, object&gt; carrying the
        /// action and the popup used for confirmation prompts. Any other parameter type makes the
        /// cast throw.
        /// </summary>
        public ICommand SaveCommand => new Command<object>((obj) => {
            if (obj is string) { OnSave(obj as string);
            }
            else
            {
                var tuple = (Tuple<string, object>)obj;
                OnSave(tuple.Item1, tuple.Item2);
            }
            }) ;
        /// <summary>
        /// Each of these expression-bodied properties builds a new Command every time it is read.
        /// </summary>
        public ICommand OpenReviseCommand => new Command(OnOpenReviseSaleInvoice);
        public ICommand MarkAsPendingCommand => new Command(OnMarkAsPending);
        public ICommand MarkAsApprovedCommand => new Command((obj) => OnMarkAsApproved(obj));
        public ICommand MarkAsSentCommand => new Command(OnMarkAsSent);
        public ICommand MarkAsVoidCommand => new Command(OnMarkAsVoid);
        public ICommand CopySaleInvoiceCommand => new Command(OnCopySaleInvoice);
        public ICommand CreateSaleReturnCommand => new Command(OnCreateSaleReturn);

        public ICommand TakeCommand => new Command(OnPictureTake);
        public ICommand TakeAttachment => new Command(OnTakeAttachment);
        public ICommand AttachmentOptions => new Command(OnAttachmentOptions);
        public ICommand PickCommand => new Command(OnPicturePick);
        public ICommand DeleteAttachmentCommand => new Command<object>(OnDeleteAttachment);
        public ICommand DownloadCommand => new Command<object>(OnDownload);
        public ICommand PDFCommand => new Command(OnPDFSaleInvoiceAsync);
        public ICommand SendCommand => new Command(OnSendSaleInvoiceAsync);
        public ICommand PaymentReminderCommand => new Command(OnPaymentReminderSaleInvoice);

        public ICommand CancelCommand => new Command(OnCancelSaleInvoice);

        public ICommand SwipeCommand => new Command<Syncfusion.ListView.XForms.SwipingEventArgs>(OnSwipe);
        public ICommand SaleInvoiceDetailCommand => new Command<Syncfusion.ListView.XForms.ItemTappedEventArgs>(OnSaleInvoiceDetail);
        public ICommand CustomerChangeCommand => new Command<Syncfusion.SfAutoComplete.XForms.SelectionChangedEventArgs>(OnCustomerChange);
        public ICommand DeleteCommand => new Command<object>(OnDeleteSaleInvoiceDetail);
        public ICommand PercentChangeCommand => new Command(PercentChange);
        public ICommand RoundOffChangeCommand => new Command(RoundOffChange);
        public ICommand ShippingChargesChangeCommand => new Command(ShippingChargesChange);
        public ICommand ExchangeRateChangeCommand => new Command(ExchangeRateChange);

        public ICommand AmountChangeCommand => new Command(AmountChange);
        public ICommand DisplayActionSheetCommand => new Command<object>(OnDisplayActionSheetCommand);
        public ICommand SeriesChangeCommand => new Command<Syncfusion.XForms.ComboBox.SelectionChangedEventArgs>(OnSeriesChange);
        /// <summary>
        /// Only an emptied combo box is handled here, by clearing the series. Other values change
        /// nothing in this handler.
        /// </summary>
        private void OnSeriesChange(Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            if(e.Value=="")
            {
                SelectedSeries = null;
            }
        }
        /// <summary>
        /// Shows the Options sheet for the current state and runs the chosen action. Cancelling or
        /// dismissing the sheet matches no case and does nothing. obj, the popup, is passed on to
        /// OnSave and OnMarkAsApproved so stock and credit prompts can be shown.
        /// </summary>
        private async void OnDisplayActionSheetCommand(object obj)
        {
            // Revise mode, entered through OnOpenReviseSaleInvoice, takes precedence over every
            // status check and offers only Revise.
            if (ShowReviseButton)
            {
                string Action = await Application.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Revise");
                switch (Action)
                {
                    case "Cancel":
                        break;
                    case "Revise":
                        OnSave("Revise", obj);
                        break;
                }
            }
            else
            {
                // Paid is tested before IsPosInvoice, so a paid POS invoice also gets the full
                // menu, including Revise and Copy.
                if (SaleInvoice.Id > 0 && SaleInvoice.Status == SaleInvoiceStatus.Paid)
                {
                    string Action = await Application.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Revise", "Void", "Create Sale Return", "Copy", "Download PDF", "Send");
                    switch (Action)
                    {
                        case "Cancel":
                            break;
                        case "Revise":
                            OnOpenReviseSaleInvoice();
                            break;
                        case "Void":
                            OnMarkAsVoid();
                            break;
                        case "Create Sale Return":
                            OnCreateSaleReturn();
                            break;
                        case "Copy":
                            OnCopySaleInvoice();
                            break;
                        case "Download PDF":
                            OnPDFSaleInvoiceAsync();
                            break;
                        case "Send":
                            OnSendSaleInvoiceAsync();
                            break;
                    }
                }
                else
                {
                    // POS invoices that are not Paid cannot be revised or copied from this menu.
                    if (SaleInvoice.IsPosInvoice)
                    {
                        string Action = await Application.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Void", "Create Sale Return", "Download PDF", "Send");
                        switch (Action)
                        {
                            case "Cancel":
                                break;
                            case "Void":
                                OnMarkAsVoid();
                                break;
                            case "Create Sale Return":
                                OnCreateSaleReturn();
                                break;
                            case "Download PDF":
                                OnPDFSaleInvoiceAsync();
                                break;
                            case "Send":
                                OnSendSaleInvoiceAsync();
                                break;
                        }
                    }
                    else
                    {
                        // Covers the same statuses as the approved case in ShowActionButtons,
                        // except that Paid and everything from Paid up to Void are excluded here.
                        if (SaleInvoice.Id > 0 &&
                       (SaleInvoice.Status > SaleInvoiceStatus.Pending && SaleInvoice.Status < SaleInvoiceStatus.Paid))
                        {
                            string Action = await Application.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Revise", "Void", "Create Sale Return", "Copy", "Download PDF", "Send");
                            switch (Action)
                            {
                                case "Cancel":
                                    break;
                                case "Revise":
                                    OnOpenReviseSaleInvoice();
                                    break;
                                case "Void":
                                    OnMarkAsVoid();
                                    break;
                                case "Create Sale Return":
                                    OnCreateSaleReturn();
                                    break;
                                case "Copy":
                                    OnCopySaleInvoice();
                                    break;
                                case "Download PDF":
                                    OnPDFSaleInvoiceAsync();
                                    break;
                                case "Send":
                                    OnSendSaleInvoiceAsync();
                                    break;
                            }
                        }
                        else
                        {
                            // Voided invoices can only be copied or output as a PDF.
                            if (SaleInvoice.Id > 0 && SaleInvoice.Status == SaleInvoiceStatus.Void)
                            {
                                string Action = await Application.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Copy", "Download PDF", "Send");
                                switch (Action)
                                {
                                    case "Cancel":
                                        break;
                                    case "Copy":
                                        OnCopySaleInvoice();
                                        break;
                                    case "Download PDF":
                                        OnPDFSaleInvoiceAsync();
                                        break;
                                    case "Send":
                                        OnSendSaleInvoiceAsync();
                                        break;
                                }
                            }
                            else
                            {
                                // Pending, and any saved status not matched above, gets the save
                                // variants plus Approve, but not Pending.
                                if (SaleInvoice.Id > 0 && SaleInvoice.Status >= SaleInvoiceStatus.Pending)
                                {
                                    string Action = await Application.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Save And Close", "Save And New", "Save And Continue Edit", "Save And Approve", "Approve", "Copy", "Download PDF", "Send");
                                    switch (Action)
                                    {
                                        case "Cancel":
                                            break;
                                        case "Save And Close":
                                            OnSave("SaveAndClose", obj);
                                            break;
                                        case "Save And New":
                                            OnSave("SaveAndNew", obj);
                                            break;
                                        case "Save And Continue Edit":
                                            OnSave("SaveAndContinue", obj);
                                            break;
                                        case "Save And Approve":
                                            OnSave("SaveAndApprove", obj);
                                            break;
                                        case "Approve":
                                            OnMarkAsApproved(obj);
                                            break;
                                        case "Copy":
                                            OnCopySaleInvoice();
                                            break;
                                        case "Download PDF":
                                            OnPDFSaleInvoiceAsync();
                                            break;
                                        case "Send":
                                            OnSendSaleInvoiceAsync();
                                            break;
                                    }
                                }
                                else
                                {
                                    // A saved invoice below Pending is the only case offering
                                    // "Pending", which calls OnMarkAsPending.
                                    if (SaleInvoice.Id > 0)
                                    {
                                        string Action = await Application.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Save And Close", "Save And New", "Save And Continue Edit", "Save And Approve", "Pending", "Approve", "Copy", "Download PDF", "Send");
                                        switch (Action)
                                        {
                                            case "Cancel":
                                                break;
                                            case "Save And Close":
                                                OnSave("SaveAndClose", obj);
                                                break;
                                            case "Pending":
                                                OnMarkAsPending();
                                                break;
                                            case "Approve":
                                                OnMarkAsApproved(obj);
                                                break;
                                            case "Save And New":
                                                OnSave("SaveAndNew", obj);
                                                break;
                                            case "Save And Continue Edit":
                                                OnSave("SaveAndContinue", obj);
                                                break;
                                            case "Save And Approve":
                                                OnSave("SaveAndApprove", obj);
                                                break;
                                            case "Copy":
                                                OnCopySaleInvoice();
                                                break;
                                            case "Download PDF":
                                                OnPDFSaleInvoiceAsync();
                                                break;
                                            case "Send":
                                                OnSendSaleInvoiceAsync();
                                                break;
                                        }
                                    }
                                    else
                                    {
                                        // Unsaved invoices have no server Id yet, so only the save
                                        // variants are offered.
                                        string Action = await Application.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Save And Close", "Save And New", "Save And Continue Edit", "Save And Approve");
                                        switch (Action)
                                        {
                                            case "Cancel":
                                                break;
                                            case "Save And Close":
                                                OnSave("SaveAndClose", obj);
                                                break;
                                            case "Save And New":
                                                OnSave("SaveAndNew", obj);
                                                break;
                                            case "Save And Continue Edit":
                                                OnSave("SaveAndContinue", obj);
                                                break;
                                            case "Save And Approve":
                                                OnSave("SaveAndApprove", obj);
                                                break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Opens the detail editor for a tapped row, or for a new line when Detail is null. Taps on
        /// non-record rows such as headers, and taps on a read-only form, are ignored. The edited
        /// line comes back through a one-shot MessagingCenter subscription made after navigation.
        /// </summary>
        private async void OnSaleInvoiceDetail(Syncfusion.ListView.XForms.ItemTappedEventArgs Detail)
        {
            if (Detail != null && Detail.ItemType.ToString() != "Record")
            {
                return;
            }
            if (!IsEnabled)
            {
                return;
            }
            using (IProgressDialog dialog = _dialogService.Loading("Loading"))
            {
                dialog.Show();
                IsBusy = true;
                // Gives the Id of a delivery linked to this invoice, 0 when none matches
                // (FirstOrDefault over ints), or null when SaleDeliveries is null.
                int? saleDeliveryId = SaleInvoice?.SaleDeliveries?.Where(x => x.SaleInvoiceId == SaleInvoice.Id).Select(x => x.Id).FirstOrDefault();
                var detail = Detail?.ItemData as SaleInvoiceDetail ?? null;
                // A null or non-positive rate is replaced by 1, so the detail page never receives
                // an unusable rate.
                var Exchange = SaleInvoice?.ExchangeRate > 0 ? SaleInvoice?.ExchangeRate : 1;
                // Order of the tuple items: detail (null for a new line), exchange rate, customer
                // Id, delivery Id, currency Id.
                var tupleObj = new Tuple<SaleInvoiceDetail,decimal?, int?, int?, int>(detail, Exchange, selectedCustomer?.Id, saleDeliveryId, SaleInvoice.CurrencyId);
                await _navigationService.NavigateToAsync<SaleInvoiceDetailFormViewModel>(tupleObj) ;
                // Subscribes to the detail page's reply.
                MessagingCenter.Subscribe<SaleInvoiceDetailFormViewModel, SaleInvoiceDetail>(this, MessagingConstants.UpdateSaleInvoiceDetailList, async (sender, arg) =>
                {
                    // Unsubscribes as the handler's first step, so the subscription handles
                    // exactly one reply.
                    MessagingCenter.Unsubscribe<SaleInvoiceDetailFormViewModel, SaleInvoiceDetail>(this, MessagingConstants.UpdateSaleInvoiceDetailList);
                    await _navigationService.NavigateBackAsync();
                    // A line with the same GUID is removed and the returned one appended. An
                    // edited line therefore moves to the end of the list, and a new line is just
                    // added.
                    var item = SaleInvoice.SaleInvoiceDetails?.ToList().Find(a => a.SaleInvoiceDetialGUID == arg.SaleInvoiceDetialGUID);
                    if (item != null)
                    {
                        SaleInvoice.SaleInvoiceDetails.Remove(item);
                    }
                    arg.MyQuantity = Decimal.Round(arg.Quantity ?? 0, arg.Product.FractionalUnit ? 2 : 0) + " " + arg.Product.Symbol;
                    SaleInvoice.SaleInvoiceDetails.Add(arg);
                    // Refreshes the empty-list marker and recalculates the invoice totals after
                    // the change.
                    SaleInvoiceDetailButtonBorderColor = SaleInvoice.SaleInvoiceDetails.Any() ? "#4cc4ff" : "Red";
                    CalculateTotalAmount();
                });
                IsBusy = false;
                dialog.Hide();
            }
        }
        /// <summary>
        /// Remembers which row was swiped so that DeleteCommand knows what to remove.
        /// </summary>
        private void OnSwipe(Syncfusion.ListView.XForms.SwipingEventArgs e)
        {
            if (e != null)
            {
                ItemIndex = e.ItemIndex;
            }
            else
            {
                ItemIndex = -1;
            }
        }
        /// <summary>
        /// Validates the detail lines, the header and the master group, then calls the service that
        /// matches the action. On success it announces the result, resets the override flags and
        /// either navigates back, resets the form or reloads the saved record. On failure it
        /// recognises out-of-stock and credit-limit refusals, shows a confirmation popup whose
        /// accept command retries with an override, and shows any other error as a toast.
        /// </summary>
        private async void OnSave(string action, object obj = null)
        {
            IProgressDialog dialog = _dialogService.Loading("Loading");
            dialog.Show();
            IsBusy = true;
            bool validateDetailItems = false;
            MasterGroupValidateToggle = false;
            bool validate = false;
            // Run first so that every invalid row gets its red border, even when a later check
            // stops the save.
            validateDetailItems = ValidateSaleOrderDetail();
            // When the invoice currency matches the base code, or none is set, ExchangeRate is
            // left out of validation because it will be forced to 1 anyway.
            if (CurrencyCode == SaleInvoice?.Currency?.Code || SaleInvoice?.Currency?.Code == null)
            {
                validate = SaleInvoice.ValidateProperties(a => a.ExchangeRate);
            }
            else
            {
                validate = SaleInvoice.ValidateProperties();
            }
            // A required master group that is missing stops the save and sets
            // MasterGroupValidateToggle, which the screen can use to flag the picker.
            if (MasterGroupEnable && IsMasterGroupRequired)
            {
                if (SaleInvoice.MasterGroupId == null)
                {
                    MasterGroupValidateToggle = true;
                    dialog.Hide();
                    IsBusy = false;
                    return;
                }
            }

            // A save needs a valid header, all detail lines valid and at least one detail line. An
            // empty list falls to the else branch, which turns the detail button border red.
            if (validate && validateDetailItems && SaleInvoice.SaleInvoiceDetails.Any())
            {
                // Without a foreign currency the rate sent to the server is always 1.
                SaleInvoice.ExchangeRate = !ShowExchangeRate ? 1 : SaleInvoice.ExchangeRate;
                var response = new ResponseModel<SaleInvoice>();
                switch (action)
                {
                    case "SaveAndApprove":
                        if (SaleInvoice.Id <= 0)
                        {
                            response = await _saleInvoiceService.AddAndApproveSaleInvoice(SaleInvoice,AllowOutOfStock,AllowCreditLimit);
                        }
                        else
                        {
                            response = await _saleInvoiceService.UpdateAndApproveSaleInvoice(SaleInvoice,AllowOutOfStock, AllowCreditLimit);
                        }
                        break;
                    case "Revise":
                            response = await _saleInvoiceService.ReviseSaleInvoice(SaleInvoice, AllowOutOfStock , AllowCreditLimit);
                            break;
                    case "SaveAndNew":
                    case "SaveAndClose":
                    case "SaveAndContinue":
                        if (SaleInvoice.Id <= 0)
                        {
                            response = await _saleInvoiceService.AddSaleInvoice(SaleInvoice);
                        }
                        else
                        {
                            response = await _saleInvoiceService.EditSaleInvoice(SaleInvoice);
                        }
                        break;
                }
                // Only 201 Created and 200 OK count as success.
                if (response.StatusCode == HttpStatusCode.Created || response.StatusCode == HttpStatusCode.OK)
                {
                    IsBusy = false;
                    // Both overrides are cleared after a successful call, so approval from a popup
                    // applies to one save only.
                    AllowOutOfStock = false;
                    AllowCreditLimit = false;
                    switch (action)
                    {
                        case "SaveAndClose":
                            // The message key depends on the Id held before the response: an
                            // invoice with Id 0 is announced as "AddSaleInvoice", otherwise
                            // "UpdateSaleInvoice".
                            MessagingCenter.Send(this, SaleInvoice.Id <= 0 ? "AddSaleInvoice" : "UpdateSaleInvoice", response?.Model);
                            await _navigationService.NavigateBackAsync();
                            break;
                        case "SaveAndNew":
                            MessagingCenter.Send(this, SaleInvoice.Id <= 0 ? "AddSaleInvoice" : "UpdateSaleInvoice", response?.Model);
                            // The list is emptied in place. The object initializer below reads
                            // SaleInvoice.SaleInvoiceDetails from the old invoice before the
                            // assignment, so the new invoice reuses that same, now empty,
                            // collection.
                            SaleInvoice.SaleInvoiceDetails.Clear();
                            SaleInvoice = new SaleInvoice
                            {
                                Id = 0,
                                Date = DateTime.Now.Date,
                                DueDate = DateTime.Now.Date,
                                CurrencyCode = _settingsService.CurrencyCodeSetting,
                                SaleInvoiceDetails = SaleInvoice.SaleInvoiceDetails ?? new ObservableCollection<SaleInvoiceDetail>()
                            };
                            // Clearing the customer resets the new invoice's rate to 1.
                            // RefreshData then applies the default currency and comments, as for a
                            // fresh form.
                            SelectedCustomer = null;
                            SelectedMasterGroup = null;
                            ShowExchangeRate = false;
                            RefreshData();
                            Height = 0;
                            ShowActionButtons();
                            break;
                        case "SaveAndContinue":
                            MessagingCenter.Send(this, SaleInvoice.Id <= 0 ? "AddSaleInvoice" : "UpdateSaleInvoice", response?.Model);
                            PageTitle = "Edit Sale Invoice";
                            // Keeps the dates the user had on screen instead of the ones in the
                            // response.
                            var saleInvoiceDate = SaleInvoice.Date;
                            var dueDate = SaleInvoice.DueDate;
                            SaleInvoice = response.Model;
                            SaleInvoice.Date = saleInvoiceDate;
                            SaleInvoice.DueDate = dueDate;
                            _dialogService.ShowToast("Record has been saved successfully");
                            // This message is rebuilt after the totals are recalculated, using two
                            // decimals, so that later string is the one left on the invoice.
                            SaleInvoice.ExchangeRateMessage = string.Format("1 {0} = {1} {2}", SaleInvoice.Currency?.Code, Math.Round(SaleInvoice.ExchangeRate, 0), CurrencyCode);
                            SaleInvoice.SaleInvoiceDetails = SaleInvoice.SaleInvoiceDetails ?? new ObservableCollection<SaleInvoiceDetail>();
                            // The detail button border is set only inside this loop, so it changes
                            // only when the saved invoice has lines.
                            foreach (SaleInvoiceDetail detail in SaleInvoice.SaleInvoiceDetails)
                            {
                                detail.MyQuantity = Decimal.Round(detail.Quantity ?? 0, detail.Product.FractionalUnit ? 2 : 0) + " " + detail.Product.Symbol;
                                SaleInvoiceDetailButtonBorderColor = SaleInvoice.SaleInvoiceDetails.Any() ? "#4cc4ff" : "Red";
                            }
                            CalculateTotalAmount();
                            SaleInvoice.ExchangeRateMessage = string.Format("1 {0} = {1} {2}", SaleInvoice.Currency?.Code, Math.Round(SaleInvoice.ExchangeRate, 2), CurrencyCode);
                            ShowActionButtons();
                            break;
                        case "SaveAndApprove":
                            MessagingCenter.Send(this, SaleInvoice.Id <= 0 ? "AddSaleInvoice" : "UpdateSaleInvoice", response?.Model);
                            // The new status is copied onto the invoice held here before the page
                            // closes.
                            SaleInvoice.Status = response.Model.Status;
                            await _navigationService.NavigateBackAsync();
                            break;
                        case "Revise":
                            MessagingCenter.Send(this, "ReviseSaleInvoice", response?.Model);
                            SaleInvoice.Status = response.Model.Status;
                            await _navigationService.NavigateBackAsync();
                            break;
                    }
                    dialog.Hide();
                }
                else
                {
                    dialog.Hide();
                    IsBusy = false;
                    // The refusal is recognised by a substring of the raw error body. The body is
                    // then parsed as OutOfStockErrorModel to list the affected products.
                    if (response.ResponseError != null && response.ResponseError.Contains("\"message\":\"Out of stock"))
                    {
                        var outOfStock = JsonConvert.DeserializeObject<OutOfStockErrorModel>(response.ResponseError);
                        ConfirmationPopupTitle = "Quantity is out of stock";
                        ShowConfirmationPopupGrid = true;
                        ShowConfirmationPopupContent = false;
                        ConfirmationPopupContent = "Are you sure to allow negative inventory?";
                        OutOfStockItems = outOfStock.List.ToList();
                        
                        foreach(var item in OutOfStockItems)
                        {
                            // Strips the fixed sentence so that only the quantity remains. For
                            // example, "Out of stock, Widget available quantity is 3" becomes "3".
                            item.Message= item.Message.Replace($"Out of stock, {item.ProductName} available quantity is ", "");
                        }
                        // The popup comes from the command parameter. Without one, only a toast
                        // appears and the save is not retried.
                        var popup = obj as Syncfusion.XForms.PopupLayout.SfPopupLayout;
                        if (popup == null)
                        {
                            _dialogService.ShowToast(ConfirmationPopupTitle);
                            return;
                        }
                        // A revise action, or an invoice already Approved, retries through Revise;
                        // otherwise the retry is Save And Approve.
                        if (action == "Revise" || SaleInvoice.Status == SaleInvoiceStatus.Approved)
                        {
                            popup.PopupView.AcceptCommand = new Xamarin.Forms.Command(OnConfirmReviseAllowStock);
                        }
                        else
                        {
                            popup.PopupView.AcceptCommand = new Xamarin.Forms.Command(OnConfirmSaveAndApproveAllowStock);
                        }
                        popup.PopupView.IsFullScreen = true;
                        popup.Show();
                    }
                    else
                    {
                        // Credit-limit refusals are also recognised by text, and the server's
                        // message is shown in the popup together with the question.
                        if (response.ResponseError != null && response.ResponseError.Contains("greater than customer credit limit"))
                        {
                            ConfirmationPopupTitle = "Out Of Credit Limit";
                            ConfirmationPopupContent = response.ResponseError + " Are you sure to continue?";
                            ShowConfirmationPopupGrid = false;
                            ShowConfirmationPopupContent = true;
                            var popup = obj as Syncfusion.XForms.PopupLayout.SfPopupLayout;
                            if (popup == null)
                            {
                                _dialogService.ShowToast(ConfirmationPopupTitle);
                                return;
                            }
                            if (action == "Revise" || SaleInvoice.Status == SaleInvoiceStatus.Approved)
                            {
                                popup.PopupView.AcceptCommand = new Xamarin.Forms.Command(OnConfirmReviseAllowCreditLimit);
                            }
                            else
                            {
                                popup.PopupView.AcceptCommand = new Xamarin.Forms.Command(OnConfirmSaveAndApproveAllowCreditLimit);
                            }
                            popup.PopupView.IsFullScreen = true;
                            popup.Show();
                        }
                        else
                        {
                            // Other failures show ResponseError, or Errors joined with commas when
                            // ResponseError is null.
                            if (response.ResponseError != null || response.Errors != null)
                                _dialogService.ShowToast(response.ResponseError ?? string.Join(",", response.Errors?.ToList()));
                        }
                    }
                }
            }
            else
            {
                // Validation failed or there are no lines: the detail button border turns red when
                // the list is empty.
                SaleInvoiceDetailButtonBorderColor = SaleInvoice.SaleInvoiceDetails.Any() ? "#4cc4ff" : "Red";
                dialog.Hide();
                IsBusy = false;
            }
        }

        /// <summary>
        /// Checks every detail line without stopping at the first failure. Each row is first reset
        /// to Transparent and no error, then invalid rows are set to Red with their error shown. An
        /// empty list returns true.
        /// </summary>
        private bool ValidateSaleOrderDetail()
        {
            var validateDetailItems = true;
            foreach (var saleInvoiceDetail in SaleInvoice.SaleInvoiceDetails)
            {
                saleInvoiceDetail.BorderColor = "Transparent";
                saleInvoiceDetail.DisplayError = false;
                if (!saleInvoiceDetail.ValidateProperties())
                {
                    saleInvoiceDetail.BorderColor = "Red";
                    saleInvoiceDetail.DisplayError = true;
                    validateDetailItems = false;
                }
            }
            return validateDetailItems;
        }
        /// <summary>
        /// Turns the form into a new invoice filled from the current one via Populate, using a
        /// freshly fetched product list. Dates are set to today, and editing is re-enabled.
        /// </summary>
        private async void OnCopySaleInvoice()
        {
            IProgressDialog dialog = _dialogService.Loading("Loading");
            await Task.Delay(1000);
            dialog.Show();
            IsBusy = false;
            PageTitle = "Add Sale Invoice";
            var copiedSaleInvoice = new SaleInvoice
            {
                Date = DateTime.Now.Date,
                DueDate = DateTime.Now.Date,
                CurrencyCode = _settingsService.CurrencyCodeSetting
            };
            var productList = new List<Product>();
            var products = await _productService.GetProducts();
            productList = products?.ModelList?.ToList();
            copiedSaleInvoice.Populate(SaleInvoice, productList);
            // When the customer has credit days, the copy keeps the original gap between date and
            // due date. For example, due 30 days after the invoice date gives a copy due today
            // plus 30 days.
            if (SaleInvoice.Customer != null)
            {
                if (SaleInvoice.Customer.CreditLimitDays.HasValue)
                {
                    copiedSaleInvoice.DueDate = DateTime.Now.Date.AddDays((SaleInvoice.DueDate.Subtract(SaleInvoice.Date)).Days);
                }
            }
            // Assigning the copy reruns ShowActionButtons for its state.
            SaleInvoice = copiedSaleInvoice;
            IsEnabled = true;
            IsCustomerEnabled = true;
            SaleInvoice.ExchangeRateMessage = string.Format("1 {0} = {1} {2}", SaleInvoice.Currency?.Code, Math.Round(SaleInvoice.ExchangeRate, 2), CurrencyCode);
            SaleInvoice.SaleInvoiceDetails = SaleInvoice.SaleInvoiceDetails ?? new ObservableCollection<SaleInvoiceDetail>();
            // CalculateTotalAmount runs once per line. When there are no lines it does not run,
            // and the totals stay as Populate left them.
            foreach (SaleInvoiceDetail detail in SaleInvoice.SaleInvoiceDetails)
            {
                detail.MyQuantity = Decimal.Round(detail.Quantity ?? 0, detail.Product.FractionalUnit ? 2 : 0) + " " + detail.Product.Symbol;
                SaleInvoiceDetailButtonBorderColor = SaleInvoice.SaleInvoiceDetails.Any() ? "#4cc4ff" : "Red";
                CalculateTotalAmount();
            }
            // Resets the attachment area height to 0.
            Height = 0;
            ShowActionButtons();
            dialog.Hide();
        }

        /// <summary>
        /// Puts an approved invoice back into edit mode without calling the server. Setting
        /// ShowReviseButton makes the Options sheet offer only Revise, which sends the changes
        /// through OnSave("Revise"). The customer stays locked, and the details are locked when
        /// deliveries exist.
        /// </summary>
        private async void OnOpenReviseSaleInvoice()
        {
            IProgressDialog dialog = _dialogService.Loading("Loading");
            await Task.Delay(1000);
            dialog.Show();
            IsBusy = false;
            PageTitle = "Revise Sale Invoice";
            IsEnabled = true;
            if (SaleInvoice.SaleDeliveries.Any())
            {
                IsDetailEnabled = false;
            }
            else
            {
                IsDetailEnabled = true;
            }
            IsCustomerEnabled = false;
            ShowAfterApprovedButton = false;
            ShowAfterApprovedReviseButton = false;
            ShowCopyPrintButton = false;
            ShowPrintButton = false;
            ShowReviseButton = true;
            ShowPaymentReminderButton = false;
            dialog.Hide();
        }

        /// <summary>
        /// Approval is a save with the SaveAndApprove action, so unsaved edits are sent along with
        /// it.
        /// </summary>
        private void OnMarkAsApproved(object obj)
        {
            OnSave("SaveAndApprove", obj);
        }

        /// <summary>
        /// Popup accept command after an out-of-stock refusal. It allows both negative stock and
        /// exceeding the credit limit before retrying.
        /// </summary>
        private void OnConfirmSaveAndApproveAllowStock(object obj)
        {
            AllowOutOfStock = true;
            AllowCreditLimit = true;
            OnSave("SaveAndApprove", obj);
        }

        /// <summary>
        /// Popup accept command after a credit-limit refusal. Only the credit override is set, so a
        /// stock problem would still be refused.
        /// </summary>
        private void OnConfirmSaveAndApproveAllowCreditLimit(object obj)
        {
            AllowCreditLimit = true;
            OnSave("SaveAndApprove", obj);
        }

        /// <summary>
        /// Same as above, but the retry goes through Revise.
        /// </summary>
        private void OnConfirmReviseAllowCreditLimit(object obj)
        {
            AllowCreditLimit = true;
            OnSave("Revise", obj);
        }

        /// <summary>
        /// Revise retry after an out-of-stock refusal, with both overrides set.
        /// </summary>
        private void OnConfirmReviseAllowStock(object obj)
        {
            AllowOutOfStock = true;
            AllowCreditLimit = true;
            OnSave("Revise", obj);
        }
        /// <summary>
        /// Asks the server to mark the invoice Pending by Id. On success it sets the status
        /// locally, announces the local invoice as "MarkAsPendingSaleInvoice" and closes the page.
        /// On failure it shows the error as a toast.
        /// </summary>
        private async void OnMarkAsPending()
        {
            IProgressDialog dialog = _dialogService.Loading("Loading");
            dialog.Show();
            var response = await _saleInvoiceService.MarkAsPendingSaleInvoice(SaleInvoice.Id);
            if (response.StatusCode == HttpStatusCode.Created || response.StatusCode == HttpStatusCode.OK)
            {
                IsBusy = false;
                SaleInvoice.Status = SaleInvoiceStatus.Pending;
                MessagingCenter.Send(this, "MarkAsPendingSaleInvoice", SaleInvoice);
                await _navigationService.NavigateBackAsync();
                dialog.Hide();
            }
            else
            {
                dialog.Hide();
                IsBusy = false;
                if (response.ResponseError != null || response.Errors != null)
                    _dialogService.ShowToast(response.ResponseError ?? string.Join(",", response.Errors?.ToList()));
            }
        }
        /// <summary>
        /// Unlike the pending and void calls, this announces the server's returned model rather
        /// than the local invoice.
        /// </summary>
        private async void OnMarkAsSent()
        {
            IProgressDialog dialog = _dialogService.Loading("Loading");
            dialog.Show();
            var response = await _saleInvoiceService.MarkAsSentSaleInvoice(SaleInvoice.Id);
            if (response.StatusCode == HttpStatusCode.Created || response.StatusCode == HttpStatusCode.OK)
            {
                IsBusy = false;
                MessagingCenter.Send(this, "MarkAsSentSaleInvoice", response?.Model);
                await _navigationService.NavigateBackAsync();
                dialog.Hide();
            }
            else
            {
                dialog.Hide();
                IsBusy = false;
                if (response.ResponseError != null || response.Errors != null)
                    _dialogService.ShowToast(response.ResponseError ?? string.Join(",", response.Errors?.ToList()));
            }
        }
        /// <summary>
        /// On success the local status becomes Void and the local invoice is announced as
        /// "MarkAsVoidSaleInvoice" before the page closes.
        /// </summary>
        private async void OnMarkAsVoid()
        {
            IProgressDialog dialog = _dialogService.Loading("Loading");
            dialog.Show();
            var response = await _saleInvoiceService.MarkAsVoidSaleInvoice(SaleInvoice.Id);
            if (response.StatusCode == HttpStatusCode.Created || response.StatusCode == HttpStatusCode.OK)
            {
                IsBusy = false;
                SaleInvoice.Status = SaleInvoiceStatus.Void;
                MessagingCenter.Send(this, "MarkAsVoidSaleInvoice", SaleInvoice);
                await _navigationService.NavigateBackAsync();
                dialog.Hide();
            }
            else
            {
                dialog.Hide();
                IsBusy = false;
                if (response.ResponseError != null || response.Errors != null)
                    _dialogService.ShowToast(response.ResponseError ?? string.Join(",", response.Errors?.ToList()));
            }
        }

        /// <summary>
        /// Asks the server to build a sales return from this invoice and opens the returned record
        /// in SaleReturnFormViewModel. This page stays underneath it.
        /// </summary>
        private async void OnCreateSaleReturn()
        {
            IProgressDialog dialog = _dialogService.Loading("Loading");
            dialog.Show();
            var response = await _saleInvoiceService.CreateSalesReturnFromInvoice(SaleInvoice.Id);
            if (response.StatusCode == HttpStatusCode.Created || response.StatusCode == HttpStatusCode.OK)
            {
                MessagingCenter.Send(this, "CreateSalesReturnFromInvoice", response?.Model);
                await _navigationService.NavigateToAsync<SaleReturnFormViewModel>(response?.Model);
                IsBusy = false;
                dialog.Hide();
            }
            else
            {
                dialog.Hide();
                IsBusy = false;
                if (response.ResponseError != null || response.Errors != null)
                    _dialogService.ShowToast(response.ResponseError ?? string.Join(",", response.Errors?.ToList()));
            }
        }

        /// <summary>
        /// An emptied auto-complete clears the customer, which resets the exchange rate and
        /// Customer through the SelectedCustomer setter.
        /// </summary>
        private void OnCustomerChange(Syncfusion.SfAutoComplete.XForms.SelectionChangedEventArgs e)
        {
            if (e.Value == "")
            {
                SelectedCustomer = null;
            }
        }

        public ICommand CustomerValueCommand => new Command<Syncfusion.SfAutoComplete.XForms.ValueChangedEventArgs>(OnCustomerValueChange);
        /// <summary>
        /// Re-queries customers using the typed text and replaces the whole list. A null response
        /// leaves the list null.
        /// </summary>
        private async void OnCustomerValueChange(Syncfusion.SfAutoComplete.XForms.ValueChangedEventArgs e)
        {
            var response = (await _customerService.GetAllCustomers(null, e?.Value));
            CustomerList = response?.ModelList?.ToObservableCollection();
        }

        /// <summary>
        /// Deletes the swiped line and recalculates totals. This needs a swipe index other than -1
        /// and an editable form; otherwise a toast names the current status. ItemIndex must be
        /// within the list.
        /// </summary>
        private void OnDeleteSaleInvoiceDetail(object obj)
        {
            if (ItemIndex!=-1 && IsEnabled)
            {
                var saleInvoiceDetail = SaleInvoice.SaleInvoiceDetails[ItemIndex];
                if (saleInvoiceDetail != null)
                {
                    using (IProgressDialog dialog = _dialogService.Loading("Loading"))
                    {
                        dialog.Show();
                        IsBusy = true;
                        SaleInvoice.SaleInvoiceDetails.Remove(saleInvoiceDetail);
                        CalculateTotalAmount();
                        _dialogService.ShowToast("Record deleted.");
                        IsBusy = false;
                        dialog.Hide();
                    }
                }
            }
            else
            {
                _dialogService.ShowToast("Product can not be deleted in " + SaleInvoice.Status.GetDescription() + " transactions");
            }
        }

        /// <summary>
        /// Deletes on the server first. Only 204 NoContent removes the attachment locally and
        /// resizes the area; any other code shows a toast and keeps the item.
        /// </summary>
        private async void OnDeleteAttachment(object obj)
        {
            using (IProgressDialog dlg = _dialogService.Loading("Loading"))
            {
                Attachment attachment = obj as Attachment;
                if (attachment != null)
                {
                    dlg.Show();
                    var response = await _mediaAttachmentService.DeleteAttachment(attachment.Id);
                    if (response.StatusCode == HttpStatusCode.NoContent)
                    {
                        SaleInvoice.Attachments.Remove(attachment);
                        _dialogService.ShowToast("Attachment has been deleted successfully.");
                        Height = SetHieghtRequest(SaleInvoice.Attachments.Count);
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
        /// Starts a download through the platform downloader. The URL is built from the server
        /// address, company, branch and attachment Id, and the JWT token is passed for
        /// authorisation. The result arrives later in OnFileDownloaded.
        /// </summary>
        private void OnDownload(object obj)
        {
            using (IProgressDialog dlg = _dialogService.Loading("Loading"))
            {
                Attachment attachment = obj as Attachment;
                if (attachment != null)
                {
                    downloader.OnFileDownloaded -= OnFileDownloaded;
                    downloader.OnFileDownloaded += OnFileDownloaded;
                    downloader.DownloadFile(_settingsService.ServerAddressSetting + string.Format("api/{0}/{1}/attachments/doc/", _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting) + attachment.Id.ToString(), attachment.Name, _settingsService.JWTTokenSetting);
                }
            }
        }
        /// <summary>
        /// Fetches the invoice PDF, copies it into memory and passes it to ISave.Save. A null
        /// stream ends quietly with only IsBusy reset.
        /// </summary>
        private async void OnPDFSaleInvoiceAsync()
        {
            using (IProgressDialog dialog = _dialogService.Loading("Loading"))
            {
                IsBusy = true;
                Stream streamToDownload = await GetPdfStreamAsync();
                if (streamToDownload == null)
                {
                    IsBusy = false;
                    return;
                }
                MemoryStream ms = new MemoryStream();
                streamToDownload.CopyStream(ms);
                // Builds the file name from the number and customer name, with "/" replaced by
                // "-". For example, number "INV-7" and customer "A/B Traders" give
                // "SaleInvoice-INV-7-A-B Traders.pdf". Customer must be non-null.
                DependencyService.Get<ISave>().Save("SaleInvoice-" + SaleInvoice.Number + "-" + SaleInvoice.Customer.Name.Replace("/", "-") + ".pdf", "application/pdf", ms);
                IsBusy = false;
            }
        }
        /// <summary>
        /// Same as the PDF download, except that the file is handed to ISave.Send for sharing
        /// instead of being saved.
        /// </summary>
        private async void OnSendSaleInvoiceAsync()
        {
            using (IProgressDialog dialog = _dialogService.Loading("Loading"))
            {
                IsBusy = true;
                Stream streamToDownload = await GetPdfStreamAsync();
                if (streamToDownload == null)
                {
                    IsBusy = false;
                    return;
                }
                MemoryStream ms = new MemoryStream();
                streamToDownload.CopyStream(ms);
                DependencyService.Get<ISave>().Send("SaleInvoice-" + SaleInvoice.Number + "-" + SaleInvoice.Customer.Name.Replace("/", "-") + ".pdf", "application/pdf", ms);
                IsBusy = false;
            }
        }

        /// <summary>
        /// Builds a reminder text from the customer name, currency code, formatted balance, invoice
        /// number and company name, then sends it with the PDF through ISave. It needs Customer and
        /// Currency to be non-null.
        /// </summary>
        private async void OnPaymentReminderSaleInvoice()
        {
            if (SaleInvoice != null)
            {
                using (IProgressDialog dlg = _dialogService.Loading("Loading"))
                {
                    dlg.Show();
                    IsBusy = true;
                    var message = "Dear " + SaleInvoice.Customer.Name + ",\nYou have owed the amount of " + SaleInvoice.Currency.Code + " "
                        + SaleInvoice.BalanceAmount.ToString(DecimalStringFormat.DecimalFormat) + " against the invoice number " + SaleInvoice.Number
                        + ".\nPlease clear your outstandings at earliest.\n" + _settingsService.CompanyNameSetting + ".";
                    Stream streamToSend = await GetPdfStreamAsync();
                    if (streamToSend == null)
                    {
                        IsBusy = false;
                        return;
                    }
                    MemoryStream ms = new MemoryStream();
                    streamToSend.CopyStream(ms);
                    DependencyService.Get<ISave>().SendPaymentReminder("SaleInvoice-" + SaleInvoice.Number + "-" + SaleInvoice.Customer.Name.Replace("/", "-") + ".pdf", "application/pdf", ms, "Payment reminder for Invoice " + SaleInvoice.Number + ".", message);
                    IsBusy = false;
                    dlg.Hide();
                }
            }
        }
       
        /// <summary>
        /// Takes a photo and uploads it as an attachment of this invoice. Photos of more than 5 MB
        /// are refused. Each uploaded item is added to the local list, and exceptions are swallowed
        /// except storage-permission messages, which are shown as a toast.
        /// </summary>
        private async void OnPictureTake()
        {
            try
            {
                if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
                {
                    await _dialogService.ShowDialog("No Camera", ":( No camera available.", "OK");
                    return;
                }
                // The photo is also saved to the album, compressed at quality 75 and scaled to at
                // most 2000 px on its longer side, with the front camera as the default.
                var file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
                {
                    Directory = "DordaRen",
                    SaveToAlbum = true,
                    CompressionQuality = 75,
                    CustomPhotoSize = 50,
                    PhotoSize = PhotoSize.MaxWidthHeight,
                    MaxWidthHeight = 2000,
                    DefaultCamera = CameraDevice.Front
                });

                if (file == null)
                    return;
                StreamPart streamPart = null;
                var stream = file.GetStream();
                streamPart = new StreamPart(stream, System.IO.Path.GetFileName(file.Path));
                if (stream != null)
                {
                    using (IProgressDialog dlg = _dialogService.Loading("Loading"))
                    {
                        // 5242880 is 5 × 1024 × 1024 bytes. For example, a 6,000,000-byte photo is
                        // refused with a toast and not uploaded.
                        if (stream.Length <= 5242880)//5MB
                        {
                            // An unsaved invoice uploads with SourceId 0.
                            var ResponseModelAttachments = await _mediaAttachmentService.AddAttachment(new Attachment { SourceId = SaleInvoice?.Id ?? 0, Source = "SaleInvoice", Files = new List<StreamPart> { streamPart } });
                            if (ResponseModelAttachments.StatusCode == HttpStatusCode.Created || ResponseModelAttachments.StatusCode == HttpStatusCode.OK)
                            {
                                SaleInvoice.Attachments = SaleInvoice.Attachments ?? new ObservableCollection<Attachment>();
                                // Every item the server returns becomes a local Attachment, named
                                // after the file part of its path.
                                foreach (var item in ResponseModelAttachments.ModelList)
                                {
                                    var attach = new Attachment
                                    {
                                        Id = item?.Id ?? 0,
                                        SourceId = SaleInvoice?.Id,
                                        Source = nameof(SaleInvoice),
                                        Path = item.Path,
                                        Name = System.IO.Path.GetFileName(item.Path)
                                    };
                                    SaleInvoice.Attachments.Add(attach);
                                }
                                Height = SetHieghtRequest(SaleInvoice.Attachments.Count);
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
                    _dialogService.ShowToast(ex.Message);
            }
        }
        /// <summary>
        /// Reports the download result as a toast.
        /// </summary>
        private void OnFileDownloaded(object sender, DownloadEventArgs e)
        {
            // Detaches itself so that each started download is reported once.
            downloader.OnFileDownloaded -= OnFileDownloaded;
            if (e.FileSaved)
            {
                _dialogService.ShowToast("File downloaded.");
            } else
            {
                _dialogService.ShowToast("Error while downloading the file.");
            }
        }
        /// <summary>
        /// Picks an existing photo at Medium size and uploads it in the same way as OnPictureTake,
        /// with the same 5 MB limit. This upload also sends the file name.
        /// </summary>
        private async void OnPicturePick(object obj)
        {
            try
            {
                if (!CrossMedia.Current.IsPickPhotoSupported)
                {
                    await _dialogService.ShowDialog("Photos Not Supported", ":( Permission not granted to photos.", "OK");
                    return;
                }
                var file = await CrossMedia.Current.PickPhotoAsync(new Plugin.Media.Abstractions.PickMediaOptions { PhotoSize = Plugin.Media.Abstractions.PhotoSize.Medium });
                if (file == null)
                    return;
                StreamPart streamPart = null;
                var stream = file.GetStream();
                streamPart = new StreamPart(stream, System.IO.Path.GetFileName(file.Path));
                if (streamPart != null)
                {
                    using (IProgressDialog dlg = _dialogService.Loading("Loading"))
                    {
                        if (stream.Length <= 5242880)//5MB
                        {
                            var ResponseModelAttachments = await _mediaAttachmentService.AddAttachment(new Attachment { SourceId = SaleInvoice?.Id??0, Name = System.IO.Path.GetFileName(file.Path), Source = "SaleInvoice", Files = new List<StreamPart> { streamPart } });
                            
                            if (ResponseModelAttachments.StatusCode == HttpStatusCode.Created || ResponseModelAttachments.StatusCode == HttpStatusCode.OK)
                            {
                                SaleInvoice.Attachments = SaleInvoice.Attachments ?? new ObservableCollection<Attachment>();
                                foreach (var item in ResponseModelAttachments.ModelList)
                                {
                                    var attach = new Attachment
                                    {
                                        Id = item?.Id ?? 0,
                                        SourceId = SaleInvoice?.Id,
                                        Source = nameof(SaleInvoice),
                                        Path = item.Path,
                                        Name = System.IO.Path.GetFileName(item.Path)
                                    };
                                    SaleInvoice.Attachments.Add(attach);
                                }
                                Height = SetHieghtRequest(SaleInvoice.Attachments.Count);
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
                    _dialogService.ShowToast(ex.Message);
            }
        }
        #endregion
        #region Private Functions
        /// <summary>
        /// Recalculates from the discount percent. Example: gross 200, 10%, tax 18, shipping 5 and
        /// round-off -0.5 give discount 20 and net 202.5. With a foreign rate of 3,
        /// NetInForgienCurrency is 202.5 and NetAmount 607.5.
        /// </summary>
        public void PercentChange()
        {
            if (flag == 0)
            {
                SaleInvoice.DiscountAmount = SaleInvoice?.GrossAmount / 100 * (SaleInvoice.DiscountPercent ?? 0);
                SaleInvoice.NetAmount = SaleInvoice.GrossAmount - (SaleInvoice.DiscountAmount ?? 0)
                                                   + SaleInvoice.TaxAmount + SaleInvoice.ShippingCharges + SaleInvoice.ManualRoundOff;
                if (ShowExchangeRate)
                {
                    SaleInvoice.NetInForgienCurrency = SaleInvoice.NetAmount;
                    SaleInvoice.NetAmount = SaleInvoice.NetInForgienCurrency * SaleInvoice.ExchangeRate;
                }
            }
            // After a call made while flag is 0 this test fails, so flag 1 suppresses exactly one
            // call.
            if (flag == 1)
                flag = 0;
        }
        /// <summary>
        /// Recalculates from a typed discount amount. Example: gross 200, discount 15, tax 18,
        /// shipping 5 and round-off 0 give net 208.
        /// </summary>
        public void AmountChange()
        {
            // Typing an amount cancels the percent. Setting flag first makes the PercentChange
            // that follows the cleared percent do nothing.
            if (SaleInvoice.DiscountPercent != null)
            {
                flag = 1;
                SaleInvoice.DiscountPercent = null;
            }
            var amount = SaleInvoice.DiscountAmount ?? 0;
            SaleInvoice.NetAmount = SaleInvoice.GrossAmount - (amount) + SaleInvoice.TaxAmount + SaleInvoice.ShippingCharges + SaleInvoice.ManualRoundOff;
            if (ShowExchangeRate)
            {
                SaleInvoice.NetInForgienCurrency = SaleInvoice.NetAmount;
                SaleInvoice.NetAmount = SaleInvoice.NetInForgienCurrency * SaleInvoice.ExchangeRate;
            }
        }
        /// <summary>
        /// Uses the same net formula as AmountChange without touching the detail lines or the
        /// discount.
        /// </summary>
        public void RoundOffChange()
        {
            var amount = SaleInvoice.DiscountAmount ?? 0;
            SaleInvoice.NetAmount = SaleInvoice.GrossAmount - (amount) + SaleInvoice.TaxAmount + SaleInvoice.ShippingCharges + SaleInvoice.ManualRoundOff;
            if (ShowExchangeRate)
            {
            SaleInvoice.NetInForgienCurrency = SaleInvoice.NetAmount; 
            SaleInvoice.NetAmount = SaleInvoice.NetInForgienCurrency * SaleInvoice.ExchangeRate;
            }
        }
        /// <summary>
        /// Shipping changes use the same header-only net formula.
        /// </summary>
        public void ShippingChargesChange()
        {
            var amount = SaleInvoice.DiscountAmount ?? 0;
            SaleInvoice.NetAmount = SaleInvoice.GrossAmount - (amount) + SaleInvoice.TaxAmount + SaleInvoice.ShippingCharges + SaleInvoice.ManualRoundOff;
            if (ShowExchangeRate)
            {
                SaleInvoice.NetInForgienCurrency = SaleInvoice.NetAmount;
                SaleInvoice.NetAmount = SaleInvoice.NetInForgienCurrency * SaleInvoice.ExchangeRate;
            }
        }
        /// <summary>
        /// Runs the full recalculation, because the rate feeds NetAmount through the conversion at
        /// its end.
        /// </summary>
        public void ExchangeRateChange()
        {
            CalculateTotalAmount();
        }

        /// <summary>
        /// Applies the default currency and comments to a new or reset invoice. It must run after
        /// CurrencyList is loaded, or the currency selection resolves to null.
        /// </summary>
        private void RefreshData()
        {
            // A CurrencyId of 0 means unset and is replaced by the currency id from settings.
            SaleInvoice.CurrencyId = SaleInvoice.CurrencyId == 0 ? _settingsService.CurrencyIdSetting : SaleInvoice.CurrencyId;
            SelectedCurrency = CurrencyList?.Find(a => a.Id == SaleInvoice?.CurrencyId);
            // With multi-currency off, the base CurrencyId is forced whatever was chosen above.
            if (!MultiCurrencyEnable) {
                SelectedCurrency = CurrencyList?.Find(a => a.Id == CurrencyId);
                SaleInvoice.CurrencyId = CurrencyId;
            }
            // Fills the comments from the SaleInvoiceComments setting.
            SaleInvoice.Comments = SaleInvoiceComments;
            SaleInvoice.SaleInvoiceDetails = SaleInvoice.SaleInvoiceDetails ?? new ObservableCollection<SaleInvoiceDetail>();
        }

        /// <summary>
        /// Lets the user choose between taking a new photo and picking an existing one. Cancelling
        /// does nothing.
        /// </summary>
        private async void OnTakeAttachment(object obj)
        {
            string Action = await Application.Current.MainPage.DisplayActionSheet("Attachments", "Cancel", null, "Take Photo", "Upload Photo");
            switch (Action)
            {
                case "Take Photo":
                    OnPictureTake();
                    break;
                case "Upload Photo":
                    OnPicturePick(obj);
                    break;
                case "Upload Document":
                    OnPicturePick(obj);
                    break;
            }
        }
        /// <summary>
        /// Routes the attachment options to delete or download. The tapped attachment is passed
        /// through as obj.
        /// </summary>
        private async void OnAttachmentOptions(object obj)
        {
            string Action = await Application.Current.MainPage.DisplayActionSheet("Attachments", "Cancel", null, "Download", "Delete");
            switch (Action)
            {
                case "Delete":
                    OnDeleteAttachment(obj);
                    break;
                case "Download":
                    OnDownload(obj);
                    break;
            }
        }
        /// <summary>
        /// Leaves the page without saving and without sending any message.
        /// </summary>
        private async void OnCancelSaleInvoice()
        {
            using (IProgressDialog dialog = _dialogService.Loading("Loading"))
            {
                await _navigationService.NavigateBackAsync();
            }
        }

        /// <summary>
        /// Recomputes every line and the header from scratch. Each line's discounts are valued
        /// first, then its ordinary taxes and compound taxes. Line NetAmounts are added into the
        /// invoice GrossAmount. The header discount, net amount and, for a foreign currency, the
        /// converted amount follow.
        /// </summary>
        private void CalculateTotalAmount()
        {
            // decimalPoint is the divisor 100 that turns percentages into fractions, and quantity
            // is the constant 1 used in the tax-inclusive formula.
            int decimalPoint = 100;
            int quantity = 1;
            SaleInvoice.GrossAmount = 0;
            SaleInvoice.NetAmount = 0;
            SaleInvoice.NetInForgienCurrency = 0;
            SaleInvoice.TaxAmount = 0;
            if (SaleInvoice.DiscountAmount == null) SaleInvoice.DiscountAmount = 0;
            foreach (var saleInvoiceDetail in SaleInvoice.SaleInvoiceDetails)
            {
                // Discounts must be non-null here; an empty collection is swapped for a fresh one.
                if (saleInvoiceDetail.Discounts.Count == 0) { saleInvoiceDetail.Discounts = new ObservableCollection<SaleInvoiceDetailDiscount>(); }
                foreach (var detailDiscount in saleInvoiceDetail.Discounts)
                {
                    // Each discount type needs its matching value, because .Value throws on null.
                    switch (detailDiscount.discountType)
                    {
                        // Example: line gross 100 with a 10% discount gives 10.
                        case DiscountType.Percent: detailDiscount.DiscountAmount = saleInvoiceDetail.GrossAmount * detailDiscount.DiscountInPercent.Value / 100; break;
                        case DiscountType.Amount: detailDiscount.DiscountAmount = detailDiscount.DiscountInAmount.Value; break;
                        // A price discount is the difference from charging the discount price per
                        // unit. For example, gross 100, quantity 4 and price 22 give 100 - 88 =
                        // 12.
                        case DiscountType.Price:
                                detailDiscount.DiscountAmount = saleInvoiceDetail.GrossAmount - (saleInvoiceDetail?.Quantity * detailDiscount.DiscountInPrice.Value); break;
                    }
                }
                // Only discounts applied on the gross amount reduce the line for tax purposes.
                saleInvoiceDetail.DiscountAmount = saleInvoiceDetail.Discounts.Where(d => d.AppliedOn == DiscountAppliedOn.GrossAmount).Sum(t => t.DiscountAmount);
                if (saleInvoiceDetail.Taxes != null)
                {
                    decimal? remainingTaxBalace;
                    // Ordinary taxes are valued first, because compound taxes below use their sum.
                    foreach (var saleInvoiceDetailTax in saleInvoiceDetail.Taxes.Where(t => t.AppliedOn != SaleTaxAppliedOn.Compound))
                    {
                        decimal netAmount = saleInvoiceDetail.GrossAmount;
                        // The rate is refreshed from the linked Tax on every run. A null Tax gives
                        // a null rate and so a null TaxAmount, which the line sum later counts as
                        // 0.
                        saleInvoiceDetailTax.TaxRate = saleInvoiceDetailTax?.Tax?.Rate;
                        switch (saleInvoiceDetailTax.AppliedOn)
                        {
                            // Sale-price tax is charged on quantity × price less the line
                            // discount. For example, 3 × 50 with discount 10 at 18% gives 25.2.
                            case SaleTaxAppliedOn.SalePrice:
                                netAmount = ((saleInvoiceDetail.Quantity ?? 0) * (saleInvoiceDetail.Price ?? 0));
                                saleInvoiceDetailTax.TaxAmount = (((netAmount) - (saleInvoiceDetail.DiscountAmount ?? 0))
                                                                     * (saleInvoiceDetailTax.TaxRate)) / decimalPoint;
                                break;
                            // Purchase-price tax ignores the line discount.
                            case SaleTaxAppliedOn.PurchasePrice:
                                netAmount = ((saleInvoiceDetail.Quantity ?? 0) * (saleInvoiceDetail.PurchasePrice ?? 0));
                                saleInvoiceDetailTax.TaxAmount = ((netAmount)
                                                                     * (saleInvoiceDetailTax.TaxRate)) / decimalPoint;
                                break;
                            // MRP tax is added on top when the MRP excludes tax.
                            case SaleTaxAppliedOn.MaximumRetailPrice:
                                netAmount = ((saleInvoiceDetail.Quantity ?? 0) * saleInvoiceDetail.MaximumRetailPrice);
                                if (saleInvoiceDetail.IsMRPExclusiveTax)
                                {
                                    saleInvoiceDetailTax.TaxAmount = ((netAmount)
                                                                     * (saleInvoiceDetailTax.TaxRate)) / decimalPoint;
                                }
                                else
                                {
                                    // When the MRP includes tax, the tax is taken out of the
                                    // total. For example, 2 × 59 = 118 at 18% gives 118 - 118/1.18
                                    // = 18.
                                    saleInvoiceDetailTax.TaxAmount = (netAmount)
                                                                    - ((netAmount) / (((saleInvoiceDetailTax.TaxRate) / decimalPoint) + quantity));
                                }
                                break;
                        }
                    }
                    // The compound base starts as line gross less line discount.
                    remainingTaxBalace = saleInvoiceDetail.GrossAmount - saleInvoiceDetail.DiscountAmount;
                    var totalTax = remainingTaxBalace + saleInvoiceDetail.Taxes.Where(t => t.AppliedOn != SaleTaxAppliedOn.Compound).Sum(t => t.TaxAmount);
                    // Each compound tax is charged on the running total, including earlier
                    // compound taxes, in Sort order. For example, base 100 plus 10 of ordinary tax
                    // gives 110: 5% adds 5.5 to make 115.5, then 2% adds 2.31.
                    foreach (var compoundTax in saleInvoiceDetail.Taxes.Where(t => t.AppliedOn == SaleTaxAppliedOn.Compound).OrderBy(e => e.AppliedOn).ThenBy(e => e.Sort))
                    {
                        compoundTax.TaxRate = compoundTax?.Tax?.Rate;
                        compoundTax.TaxAmount = ((totalTax) * (compoundTax.TaxRate)) / decimalPoint;
                        totalTax = totalTax + compoundTax.TaxAmount;
                    }
                    // Null tax amounts count as 0. Lines whose Taxes is null keep whatever
                    // TaxAmount they already had.
                    saleInvoiceDetail.TaxAmount = saleInvoiceDetail.Taxes.Sum(t => t.TaxAmount ?? 0);
                }
                // The invoice gross is built from each line's NetAmount.
                SaleInvoice.GrossAmount = SaleInvoice.GrossAmount + (saleInvoiceDetail.NetAmount);
            }
            SaleInvoice.TaxAmount = SaleInvoice.SaleInvoiceDetails.Sum(x => x.TaxAmount);
            // A positive percent always recomputes the header discount. For example, 10% of gross
            // 500 gives 50. Otherwise the existing amount, defaulted to 0 above, is kept.
            SaleInvoice.DiscountAmount = SaleInvoice.DiscountPercent > 0 ? SaleInvoice.DiscountPercent / decimalPoint * SaleInvoice.GrossAmount : SaleInvoice.DiscountAmount;
            // Net is gross less discount plus tax, shipping and round-off.
            SaleInvoice.NetAmount = (SaleInvoice.GrossAmount - (SaleInvoice.DiscountAmount ?? 0)
                                            + SaleInvoice.TaxAmount) + SaleInvoice.ShippingCharges + SaleInvoice.ManualRoundOff;
            // For a foreign currency, the computed total is kept in NetInForgienCurrency and
            // NetAmount becomes that total × ExchangeRate.
            if (ShowExchangeRate)
            {
                SaleInvoice.NetInForgienCurrency = SaleInvoice.NetAmount;
                SaleInvoice.NetAmount = SaleInvoice.NetInForgienCurrency * SaleInvoice.ExchangeRate;
            }
        }

        /// <summary>
        /// Requests the invoice PDF and returns its stream, or null when reading fails. The callers
        /// above stop when they get null.
        /// </summary>
        private async Task<Stream> GetPdfStreamAsync()
        {
            // The bool values format as "True" and "False" and the page size as its enum name,
            // giving a path such as
            // /api/{company}/{branch}/SaleInvoices/{id}/Pdf/True/{template}/False/A4.
            Uri feedUrl = new Uri(string.Format("/api/{0}/{1}/SaleInvoices/{2}/Pdf/{3}/{4}/{5}/{6}",
                _settingsService.ActiveCompanySetting,
                _settingsService.BranchIdSetting,
                SaleInvoice.Id,
                true,
                _settingsService.SaleInvoicePdfTemplateId, 
                false, 
                PageSize.A4), UriKind.Relative);
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, feedUrl);
            // Sends the request through the inherited client and hands the pending response to
            // ReadPdfStreamAsync to turn into a stream.
            return await ReadPdfStreamAsync(client.SendAsync(request));
        }
    }
    #endregion
}
