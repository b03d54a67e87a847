/*
 * Runs the purchase invoice add and edit screen. It loads vendors, currencies, series and, when
 * enabled, master groups. It holds one PurchaseInvoice for the view to bind to and sends it to
 * IPurchaseInvoiceService to add, edit, approve, revise, copy or change its status. The vendor,
 * currency and master group setters search the lists InitializeAsync loads and write the chosen
 * ids back into the invoice. Line items are edited on a separate detail page and come back through
 * a one-shot MessagingCenter subscription, after which CalculateTotalAmount rebuilds line and
 * invoice totals. Each replacement of the invoice goes through its setter, which re-runs
 * ShowActionButtons and so resets which buttons and menu options the screen offers.
 */
using Acr.UserDialogs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Http;
using System.Threading;
using LorroTix.Enumerations;
using LorroTix.Models;
using LorroTix.Services.Interface;
using LorroTix.ViewModels.Base;
using LorroTix.Converters;
using Xamarin.Forms;
using Syncfusion.ListView.XForms;
using System.IO;
using Refit;
using LorroTix.Extensions;
using Plugin.Media;
using Plugin.Media.Abstractions;
using System.Collections.ObjectModel;
using Newtonsoft.Json;
using System.Windows.Input;
using Syncfusion.XForms.PopupLayout;
using Syncfusion.XForms.ComboBox;
using Syncfusion.SfAutoComplete.XForms;
using LorroTix.Constants;
using System.Threading.Tasks;
using System.Net;
using System.Runtime.CompilerServices;
namespace LorroTix.ViewModels
{
    internal class PurchaseInvoiceFormViewModel : ViewModelBase
    {
        /// <summary>
        /// Starts with an unsaved invoice dated today, due today, in the settings' currency code.
        /// The invoice is assigned before the service fields are set; that works because
        /// ShowActionButtons, which the setter runs, reads only the invoice. The details collection
        /// is made non-null here, so the totals loop, the validation loop and the detail list
        /// binding never start from null.
        /// </summary>
        public PurchaseInvoiceFormViewModel(IConnectionService connectionService, INavigationService navigationService, IVendorService vendorService, ICurrencyService currencyService, IDialogService dialogService, ISettingsService settingService, IPurchaseInvoiceService purchaseInvoiceService, IMasterGroupService masterGroupService, IAttachmentService mediaAttachmentService, IProductService productService) : base(connectionService, navigationService, dialogService, settingService)
        {
            this.PurchaseInvoice = new PurchaseInvoice
            {
                Date = DateTime.Now.Date,
                DueDate = DateTime.Now.Date,
                CurrencyCode = this._settingsService.CurrencyCodeSetting
            };
            this.PurchaseInvoice.PurchaseInvoiceDetails = (this.PurchaseInvoice.PurchaseInvoiceDetails ?? new ObservableCollection<PurchaseInvoiceDetail>());
            this._vendorService = vendorService;
            this._purchaseInvoiceService = purchaseInvoiceService;
            this._masterGroupService = masterGroupService;
            this._currencyService = currencyService;
            this._mediaAttachmentService = mediaAttachmentService;
            this._productService = productService;
        }

        /// <summary>
        /// Handles add, edit, approve, revise, status changes, series, PDF-free lookups and
        /// purchase returns for invoices.
        /// </summary>
        private readonly IPurchaseInvoiceService _purchaseInvoiceService;

        private readonly IMasterGroupService _masterGroupService;

        /// <summary>
        /// Uploads and deletes the photo attachments tied to this invoice, with Source set to
        /// "PurchaseInvoice".
        /// </summary>
        private readonly IAttachmentService _mediaAttachmentService;

        private readonly ICurrencyService _currencyService;

        private readonly IVendorService _vendorService;

        /// <summary>
        /// Used only by OnCopyPurchaseInvoice to fetch the product list that the copy is populated
        /// against.
        /// </summary>
        private readonly IProductService _productService;

        /// <summary>
        /// Backing fields for the bindable properties below; each is written only through its
        /// property so SetProperty raises the change notification.
        /// </summary>
        private PurchaseInvoice purchaseInvoice;

        private List<Currency> currencyList;

        private Currency selectedCurrency;

        private List<string> seriesList;

        private string selectedSeries;

        private ObservableCollection<Vendor> vendorList;

        private Vendor selectedVendor;

        private bool showExchangeRate;

        private string purchaseInvoiceDetailButtonBorderColor;

        private List<MasterGroup> masterGroupsList;

        private MasterGroup selectedMasterGroup;

        /// <summary>
        /// Resolved once from DependencyService when the view model is created; OnDownload
        /// subscribes to its completion event and OnFileDownloaded removes that subscription.
        /// </summary>
        private IDownloader downloader = DependencyService.Get<IDownloader>();

        /// <summary>
        /// Index of the line last swiped in the detail list, or -1 after a null swipe;
        /// OnDeletePurchaseInvoiceDetail uses it to pick the line to remove.
        /// </summary>
        public int ItemIndex { get; set; }

        public PurchaseInvoice PurchaseInvoice
        {
            get => this.purchaseInvoice;
            // Every assignment, from InitializeAsync, a save, a copy or Save And New, passes
            // through here, so the visible buttons always follow the new invoice's Id and Status.
            set
            {
                SetProperty<PurchaseInvoice>(ref this.purchaseInvoice, value, "PurchaseInvoice");
                this.ShowActionButtons();
            }
        }

        /// <summary>
        /// Picks one of five button sets from the invoice's Id and Status, relying on the enum
        /// ordering Saved &lt; ... &lt; Void. For example, a stored draft with Id 12 and Status
        /// Saved misses the first two cases and lands in the third: options, save and copy/print
        /// are shown, the pending option is not.
        /// </summary>
        private void ShowActionButtons()
        {
            // Stored invoices past Saved but not Void count as approved; only the after-approval
            // actions and copy/print remain.
            if (this.PurchaseInvoice.Id > 0 && this.PurchaseInvoice.Status > PurchaseInvoiceStatus.Saved && this.PurchaseInvoice.Status < PurchaseInvoiceStatus.Void)
            {
                this.ShowOptionButton = false;
                this.ShowSaveButton = false;
                this.ShowReviseButton = false;
                this.ShowAfterApprovedButton = true;
                this.ShowCopyPrintButton = true;
                this.ShowPendingOptionButton = false;
            }
            else if (this.PurchaseInvoice.Id > 0 && this.PurchaseInvoice.Status == PurchaseInvoiceStatus.Void)
            {
                this.ShowOptionButton = false;
                this.ShowSaveButton = false;
                this.ShowReviseButton = false;
                this.ShowAfterApprovedButton = false;
                this.ShowCopyPrintButton = true;
                this.ShowPendingOptionButton = false;
            }
            else if (this.PurchaseInvoice.Id > 0 && this.PurchaseInvoice.Status >= PurchaseInvoiceStatus.Saved)
            {
                this.ShowOptionButton = true;
                this.ShowSaveButton = true;
                this.ShowReviseButton = false;
                this.ShowAfterApprovedButton = false;
                this.ShowCopyPrintButton = true;
                this.ShowPendingOptionButton = false;
            }
            else if (this.PurchaseInvoice.Id > 0)
            {
                this.ShowSaveButton = true;
                this.ShowReviseButton = false;
                this.ShowPendingOptionButton = true;
                this.ShowOptionButton = true;
                this.ShowAfterApprovedButton = false;
                this.ShowCopyPrintButton = true;
            }
            else
            {
                this.ShowOptionButton = false;
                this.ShowSaveButton = true;
                this.ShowReviseButton = false;
                this.ShowAfterApprovedButton = false;
                this.ShowCopyPrintButton = false;
                this.ShowPendingOptionButton = false;
            }
            // The payment reminder button stays hidden in every case.
            this.ShowPaymentReminderButton = false;
        }

        public List<Currency> CurrencyList
        {
            get => this.currencyList;
            set
            {
                SetProperty<List<Currency>>(ref this.currencyList, value, "CurrencyList");
            }
        }

        public Currency SelectedCurrency
        {
            get => this.selectedCurrency;
            set
            {
                SetProperty<Currency>(ref this.selectedCurrency, value, "SelectedCurrency");
                // A cleared selection falls back to the settings' currency id rather than 0, so
                // the invoice never loses its currency.
                PurchaseInvoice.CurrencyId = ((this.selectedCurrency != null) ? this.selectedCurrency.Id : this._settingsService.CurrencyIdSetting);
            }
        }

        public List<string> SeriesList
        {
            get => this.seriesList;
            set
            {
                SetProperty<List<string>>(ref this.seriesList, value, "SeriesList");
            }
        }

        public string SelectedSeries
        {
            get => this.selectedSeries;
            set
            {
                SetProperty<string>(ref this.selectedSeries, value, "SelectedSeries");
                // Copies the series, including null, straight into the invoice.
                PurchaseInvoice.Series=selectedSeries;
            }
        }

        public ObservableCollection<Vendor> VendorList
        {
            get => this.vendorList;
            set
            {
                SetProperty<ObservableCollection<Vendor>>(ref this.vendorList, value, "VendorList");
            }
        }

        /// <summary>
        /// Besides storing the vendor, this setter reapplies the vendor's currency, due date,
        /// discount and exchange rate to the invoice, and may wipe lines and totals when the vendor
        /// changes.
        /// </summary>
        public Vendor SelectedVendor
        {
            get => this.selectedVendor;
            set
            {
                SetProperty<Vendor>(ref this.selectedVendor, value, "SelectedVendor");
                // flag is true only when an already stored invoice is given back its own vendor,
                // as InitializeAsync does on edit; it keeps the saved due date, discount percent
                // and exchange rate from being overwritten.
                bool flag = false;
                if (this.PurchaseInvoice.Id > 0 && this.selectedVendor != null && this.PurchaseInvoice.VendorId == this.selectedVendor.Id)
                {
                    flag = true;
                }
                if (this.selectedVendor != null)
                {
                    // Switching from one vendor to another wipes the lines, attachments and all
                    // totals, since they belonged to the previous vendor. The wipe needs a
                    // non-null attachment collection; without one, the old lines and totals stay.
                    if (this.PurchaseInvoice.VendorId > 0 && this.PurchaseInvoice.VendorId != this.selectedVendor.Id && this.PurchaseInvoice.Attachments != null)
                    {
                        this.PurchaseInvoice.PurchaseInvoiceDetails.Clear();
                        this.PurchaseInvoice.Attachments.Clear();
                        this.PurchaseInvoice.GrossAmount = decimal.Zero;
                        this.PurchaseInvoice.DiscountAmount = new decimal?(default(decimal));
                        this.PurchaseInvoice.DiscountPercent = new decimal?(default(decimal));
                        this.PurchaseInvoice.TaxAmount = decimal.Zero;
                        this.PurchaseInvoice.NetAmount = decimal.Zero;
                        this.PurchaseInvoice.NetInForgienCurrency = decimal.Zero;
                    }
                    this.PurchaseInvoice.VendorId = ((this.selectedVendor != null) ? this.selectedVendor.Id : 0);
                    // A fresh Contact snapshot of the vendor's id, currency and credit days is
                    // stored on the invoice, replacing any earlier one.
                    this.PurchaseInvoice.Vendor = new Contact
                    {
                        Id = this.selectedVendor.Id,
                        CurrencyId = this.SelectedVendor.CurrencyId,
                        CurrencyCode = this.selectedVendor.CurrencyCode,
                        CurrencySymbol = this.selectedVendor.CurrencySymbol,
                        Name = this.selectedVendor.Name,
                        CreditLimitDays = new int?(this.selectedVendor.CreditLimitDays)
                    };
                    // Finds the currency whose code matches the vendor's; with no list or no match
                    // the result is null, and the SelectedCurrency setter then writes the
                    // settings' currency id.
                    this.SelectedCurrency = ((this.CurrencyList != null) ? this.CurrencyList.Find((Currency a) => a.Code == ((this.selectedVendor != null) ? this.selectedVendor.CurrencyCode : null))  : null);
                    // Writes the same id the SelectedCurrency setter has just stored, with the
                    // same settings fallback.
                    this.PurchaseInvoice.CurrencyId = ((this.SelectedCurrency != null) ? this.SelectedCurrency.Id : this._settingsService.CurrencyIdSetting);
                    if (!flag)
                    {
                        // Due date is today plus the vendor's credit days, e.g. 30 credit days
                        // gives a due date 30 days from today.
                        this.PurchaseInvoice.DueDate = DateTime.Now.Date.AddDays(this.selectedVendor.CreditLimitDays);
                        this.PurchaseInvoice.DiscountPercent = this.SelectedVendor.DiscountInPercent;
                    }
                    // The rate field appears only when the invoice has a currency and it differs
                    // from the home currency id in settings.
                    this.ShowExchangeRate = (this.PurchaseInvoice.CurrencyId != 0 && this._settingsService.CurrencyIdSetting !=   this.PurchaseInvoice.CurrencyId);
                    if (this.ShowExchangeRate)
                    {

                        // The message is built from the rate currently on the invoice, rounded to
                        // two places, before any reset below.
                        PurchaseInvoice.ExchangeRateMessage = $"1 {PurchaseInvoice.Currency?.Code } = {decimal.Round(PurchaseInvoice.ExchangeRate, 2) } {this.CurrencyCode}";
                        if (!flag)
                        {
                            // A newly chosen foreign-currency vendor starts at a rate of 1; when
                            // flag is set, the stored rate is kept.
                            this.PurchaseInvoice.ExchangeRate = decimal.One;
                            return;
                        }
                    }
                    else
                    {
                        // Home-currency invoices always use a rate of 1.
                        this.PurchaseInvoice.ExchangeRate = decimal.One;
                        return;
                    }
                }
                else
                {
                    // Clearing the vendor resets the rate and drops the Contact snapshot; VendorId
                    // itself is left unchanged.
                    this.PurchaseInvoice.ExchangeRate = decimal.One;
                    this.PurchaseInvoice.Vendor = null;
                }
            }
        }

        public bool ShowExchangeRate
        {
            get => this.showExchangeRate;
            set
            {
                SetProperty<bool>(ref this.showExchangeRate, value, "ShowExchangeRate");
            }
        }

        public string PurchaseInvoiceDetailButtonBorderColor
        {
            get => this.purchaseInvoiceDetailButtonBorderColor;
            set
            {
                SetProperty<string>(ref this.purchaseInvoiceDetailButtonBorderColor, value, "PurchaseInvoiceDetailButtonBorderColor");
            }
        }

        public List<MasterGroup> MasterGroupsList
        {
            get => this.masterGroupsList;
            set
            {
                SetProperty<List<MasterGroup>>(ref this.masterGroupsList, value, "MasterGroupsList");
            }
        }

        /// <summary>
        /// Null selections are ignored, so clearing the picker leaves the invoice's MasterGroupId
        /// and MasterGroup as they were.
        /// </summary>
        public MasterGroup SelectedMasterGroup
        {
            get => this.selectedMasterGroup;
            set
            {
                SetProperty<MasterGroup>(ref this.selectedMasterGroup, value, "SelectedMasterGroup");
                if (this.selectedMasterGroup != null)
                {
                    this.PurchaseInvoice.MasterGroupId = ((this.selectedMasterGroup != null) ? new int?(this.selectedMasterGroup.Id) : null);
                    this.PurchaseInvoice.MasterGroup = this.selectedMasterGroup;
                }
            }
        }

        /// <summary>
        /// Shared by AmountChange and PercentChange: 1 makes the next PercentChange skip its
        /// recomputation and reset the value to 0. Starting at 1 means the first PercentChange call
        /// only clears it.
        /// </summary>
        public int flag { get; set; } = 1;

        /// <summary>
        /// Loads the lookup lists first, because the selection setters run afterwards and search
        /// those lists. With data null the screen stays in add mode and only RefreshData runs;
        /// otherwise the passed invoice is reloaded and the form is set up for editing.
        /// </summary>
        public override async Task InitializeAsync(object data)
        {

            using (this._dialogService.Loading("Loading"))
            {

                this.PageTitle = "Add Purchase Invoice";
                this.IsEnabled = true;
                this.IsDetailEnabled = true;
                this.IsVendorEnabled = true;
                this.Height = 0;
                // A null response leaves VendorList null; the currency, series and group lists
                // follow the same rule through ?.
                var vendors = await this._vendorService.GetAllVendors(null);
                this.VendorList = ((vendors != null) ? vendors.ModelList.ToObservableCollection() : null);
                var currency = await this._currencyService.GetAllCurrency();
                this.CurrencyList = currency?.ModelList;
                var series = await this._purchaseInvoiceService.GetSeries();
                this.SeriesList = series?.ModelList;
                // Master groups are fetched only when the feature is enabled; otherwise
                // MasterGroupsList stays null.
                if (this.MasterGroupEnable)
                {
                    var groups = await this._masterGroupService.GetAllMasterGroup();
                    this.MasterGroupsList = groups?.ModelList;
                }
                if (data != null)
                {
                    this.PageTitle = "Edit Purchase Invoice";
                    // The full invoice is fetched by the passed one; if the response has no model,
                    // the passed object is used as it is.
                    var invoice = await this._purchaseInvoiceService.GetPurchaseInvoiceById((PurchaseInvoice)data);
                    this.PurchaseInvoice = invoice?.Model ?? (PurchaseInvoice)data;
                    // Invoices past Saved lose the "Edit" wording in the title.
                    if (this.PurchaseInvoice.Status > PurchaseInvoiceStatus.Saved)
                    {
                        this.PageTitle = "Purchase Invoice";
                    }
                    // Any non-null receipt id disables the vendor and the lines, so an invoice
                    // made from a receipt keeps that receipt's vendor and items.
                    if (this.PurchaseInvoice.PurchaseReceiptId > 0 || this.PurchaseInvoice.PurchaseReceiptId != null)
                    {
                        this.IsVendorEnabled = false;
                        this.IsDetailEnabled = false;
                    }
                    // Approved or later locks the header, the vendor and the lines.
                    if (this.PurchaseInvoice.Status >= PurchaseInvoiceStatus.Approved)
                    {
                        this.IsEnabled = false;
                        this.IsVendorEnabled = false;
                        this.IsDetailEnabled = false;
                    }
                    // A vendor that is no longer in the loaded list is added back from the
                    // invoice's Vendor contact, so the picker can still show and select it.
                    if (this.VendorList == null || !this.VendorList.Any((Vendor a) => a.Id == this.PurchaseInvoice?.VendorId))
                    {
                        this.VendorList.Add(new Vendor
                        {
                            Id = this.PurchaseInvoice.VendorId,
                            CurrencyCode = this.PurchaseInvoice.Vendor.CurrencyCode,
                            CurrencySymbol = this.PurchaseInvoice.Vendor.CurrencySymbol,
                            Name = this.PurchaseInvoice.Vendor.Name
                        });
                    }
                    // Selecting the invoice's own vendor sets the setter's flag, so the stored due
                    // date, discount and rate survive. It still reapplies the currency and the
                    // exchange-rate visibility.
                    this.SelectedVendor = this.VendorList?.FirstOrDefault((Vendor a) => a.Id == this.PurchaseInvoice?.VendorId);
                    if (this.MasterGroupEnable)
                    {
                        if (this.PurchaseInvoice?.MasterGroupId != null)
                        {
                            // Restores the stored master group by id; the setter copies it back to
                            // the invoice.
                            this.SelectedMasterGroup = this.MasterGroupsList.Find((MasterGroup a) => a.Id == this.PurchaseInvoice?.MasterGroupId);
                        }
                    }
                    // The currency is reselected by id only when the loaded invoice carries a
                    // Currency object.
                    if (this.PurchaseInvoice?.Currency != null)
                    {
                        this.SelectedCurrency = this.CurrencyList?.Find((Currency a) => a.Id == this.PurchaseInvoice?.CurrencyId);
                    }
                    // The stored NetAmount is taken as the invoice-currency figure and converted
                    // to home currency, e.g. a net of 100 at rate 3.5 gives NetInForgienCurrency
                    // 100 and NetAmount 350.
                    if (this.ShowExchangeRate)
                    {
                        this.PurchaseInvoice.NetInForgienCurrency = this.PurchaseInvoice.NetAmount;
                        this.PurchaseInvoice.NetAmount = this.PurchaseInvoice.NetInForgienCurrency * this.PurchaseInvoice.ExchangeRate;
                    }
                    foreach (PurchaseInvoiceDetail item in this.PurchaseInvoice.PurchaseInvoiceDetails)
                    {
                        // IsValidForm ends up reflecting only the last line's taxes, since each
                        // pass overwrites it.
                        this.IsValidForm = (item.Taxes != null);
                        // Quantity is shown to two places for fractional units and as a whole
                        // number otherwise, e.g. 2.456 kg shows as "2.46 kg" and 4.6 boxes as "5
                        // box"; a null quantity shows as 0.
                        decimal d = decimal.Round((item.Quantity != null) ? item.Quantity.Value : decimal.Zero, item.Product.FractionalUnit ? 2 : 0);
                        item.MyQuantity = d.ToString() + " " + item.Product.Symbol;
                        decimal? discountAmount;
                        // A line without discounts shows zero; otherwise only the discounts
                        // applied on the gross amount are summed.
                        if (item.Discounts.Count <= 0)
                        {
                            d = default(decimal);
                            discountAmount = d;
                        }
                        else
                        {
                            discountAmount = item.Discounts.Where((PurchaseInvoiceDetailDiscount discount) => discount.AppliedOn == DiscountAppliedOn.GrossAmount).Sum((PurchaseInvoiceDetailDiscount t) => t.DiscountAmount);
                        }
                        item.DiscountAmount = discountAmount;
                    }
                    // The attachment list height is sized from the number of attachments.
                    // An invoice kept from the list has no attachment list, which counts as none.
                    this.Height = base.SetHieghtRequest(this.PurchaseInvoice.Attachments?.Count ?? 0);
                }
                else
                {
                    // New invoices only need their currency set and their details collection
                    // ensured.
                    this.RefreshData();
                }
            }
        }

        /// <summary>
        /// Each command property builds a new Command every time it is read; all of them route to
        /// the private handlers below.
        /// </summary>
        public ICommand SaveCommand => new Command(this.OnSavePurchaseInvoice);

        public ICommand SaveAndNewCommand => new Command(this.OnSaveAndNewPurchaseInvoice);

        public ICommand SaveAndContinueCommand => new Command(this.OnSaveAndContinuePurchaseInvoice);

        public ICommand SaveAndApproveCommand => new Command(this.OnSaveAndApprovePurchaseInvoice);

        public ICommand ReviseCommand => new Command(this.OnRevisePurchaseInvoice);

        public ICommand OpenReviseCommand => new Command(this.OnOpenRevisePurchaseInvoice);

        public ICommand MarkAsPendingCommand => new Command(this.OnMarkAsPending);

        public ICommand MarkAsApprovedCommand => new Command(this.OnMarkAsApproved);

        public ICommand MarkAsSentCommand => new Command(this.OnMarkAsSent);

        public ICommand MarkAsVoidCommand => new Command(this.OnMarkAsVoid);

        public ICommand CopyPurchaseInvoiceCommand => new Command(this.OnCopyPurchaseInvoice);

        public ICommand CreatePurchaseReturnCommand => new Command(this.OnCreatePurchaseReturn);

        public ICommand TakeCommand => new Command(this.OnPictureTake);

        public ICommand TakeAttachment => new Command(this.OnTakeAttachment);

        public ICommand AttachmentOptions => new Command(this.OnAttachmentOptions);

        public ICommand PickCommand => new Command(this.OnPicturePick);

        public ICommand DeleteAttachmentCommand => new Command<object>(this.OnDeleteAttachment);

        public ICommand DownloadCommand => new Command<object>(this.OnDownload);

        public ICommand PDFCommand => new Command(this.OnPDFPurchaseInvoiceAsync);

        public ICommand SendCommand => new Command(this.OnSendPurchaseInvoiceAsync);

        public ICommand PaymentReminderCommand => new Command(this.OnPaymentReminderPurchaseInvoice);

        public ICommand CancelCommand => new Command(this.OnCancelPurchaseInvoice);

        public ICommand SwipeCommand => new Command<Syncfusion.ListView.XForms.SwipingEventArgs>(this.OnSwipe);

        public ICommand PurchaseInvoiceDetailCommand => new Command<Syncfusion.ListView.XForms.ItemTappedEventArgs>(this.OnPurchaseInvoiceDetail);

        public ICommand VendorChangeCommand => new Command<Syncfusion.SfAutoComplete.XForms.SelectionChangedEventArgs>(this.OnVendorChange);

        public ICommand DeleteCommand => new Command<object>(this.OnDeletePurchaseInvoiceDetail);

        public ICommand PercentChangeCommand => new Command(this.PercentChange);

        public ICommand RoundOffChangeCommand => new Command(this.RoundOffChange);

        public ICommand ShippingChargesChangeCommand => new Command(this.ShippingChargesChange);

        public ICommand ExchangeRateChangeCommand => new Command(this.ExchangeRateChange);

        public ICommand AmountChangeCommand => new Command(this.AmountChange);

        /// <summary>
        /// Bound to the options button; the popup layout passed as the parameter is handed on to
        /// approve and revise so they can show the confirmation popup.
        /// </summary>
        public ICommand DisplayActionSheetCommand => new Command<object>(this.OnDisplayActionSheetCommand);

        public ICommand SeriesChangeCommand => new Command<Syncfusion.XForms.ComboBox.SelectionChangedEventArgs>(this.OnSeriesChange);

        /// <summary>
        /// Only empty text is handled: it clears the series, which the setter also writes to the
        /// invoice as null.
        /// </summary>
        private void OnSeriesChange(Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            if (e.Value == "")
            {
                this.SelectedSeries = null;
            }
        }

        /// <summary>
        /// Shows a menu whose choices follow the same status cases as ShowActionButtons, so the
        /// menu matches the visible buttons. Choices not listed in a switch, such as "Cancel", do
        /// nothing.
        /// </summary>
        private async void OnDisplayActionSheetCommand(object obj)
        {
            // In revise mode a Revise-only sheet comes first. Control then continues to the
            // status-based sheets below after it closes.
            if (this.ShowReviseButton)
            {
              
                switch (await Application.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Revise", Array.Empty<string>()))
                {
                case "Cancel":
                    break;
                case "Revise":
                    this.OnRevisePurchaseInvoice(obj);
                    break;
                }
            }
            // Approved-range invoices can be revised, voided, turned into a purchase return,
            // copied, exported or sent.
            if (this.PurchaseInvoice.Id > 0 && this.PurchaseInvoice.Status > PurchaseInvoiceStatus.Saved && this.PurchaseInvoice.Status < PurchaseInvoiceStatus.Void)
            {
                switch (await Application.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Revise", new string[]
                {
                    "Void",
                    "Create Purchase Return",
                    "Copy",
                    "Download PDF",
                    "Send"
                }))
                {
                    case "Cancel":
                        break;
                    case "Revise":
                        // Choosing Revise here only unlocks the form; the actual revise request is
                        // sent later from the Revise-only sheet or ReviseCommand.
                        this.OnOpenRevisePurchaseInvoice();
                        break;
                    case "Void":
                        this.OnMarkAsVoid();
                        break;
                    case "Create Purchase Return":
                        this.OnCreatePurchaseReturn();
                        break;
                    case "Copy":
                        this.OnCopyPurchaseInvoice();
                        break;
                    case "Download PDF":
                        this.OnPDFPurchaseInvoiceAsync();
                        break;
                    case "Send":
                        this.OnSendPurchaseInvoiceAsync();
                        break;
                }
            }
            else if (this.PurchaseInvoice.Id > 0 && this.PurchaseInvoice.Status == PurchaseInvoiceStatus.Void)
            {
                switch (await Application.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Copy", new string[]
                {
                    "Download PDF",
                    "Send"
                }))
                {
                    case "Cancel":
                        break;
                    case "Copy":
                        this.OnCopyPurchaseInvoice();
                        break;
                    case "Download PDF":
                        this.OnPDFPurchaseInvoiceAsync();
                        break;
                    case "Send":
                        this.OnSendPurchaseInvoiceAsync();
                        break;
                }
            }
            else if (this.PurchaseInvoice.Id > 0 && this.PurchaseInvoice.Status >= PurchaseInvoiceStatus.Saved)
            {
                switch (await Application.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Save And Close", new string[]
                {
                    "Save And New",
                    "Save And Continue Edit",
                    "Save And Approve",
                    "Approve",
                    "Copy",
                    "Download PDF",
                    "Send"
                }))
                {
                    case "Cancel":
                        break;
                    case "Save And Close":
                        this.OnSavePurchaseInvoice();
                        break;
                    case "Save And New":
                        this.OnSaveAndNewPurchaseInvoice();
                        break;
                    case "Save And Continue Edit":
                        this.OnSaveAndContinuePurchaseInvoice();
                        break;
                    case "Save And Approve":
                        // The popup layout is passed on so approval can ask about stock or credit
                        // limit.
                        this.OnSaveAndApprovePurchaseInvoice(obj);
                        break;
                    case "Approve":
                        // Approve goes through the same save-and-approve path, so current edits
                        // are saved with it.
                        this.OnMarkAsApproved(obj);
                        break;
                    case "Copy":
                        this.OnCopyPurchaseInvoice();
                        break;
                    case "Download PDF":
                        this.OnPDFPurchaseInvoiceAsync();
                        break;
                    case "Send":
                        this.OnSendPurchaseInvoiceAsync();
                        break;
                }
            }
            else
            {
                // A stored invoice below Saved also gets the Pending option.
                if (this.PurchaseInvoice.Id > 0)
                {
                    switch (await Application.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Save And Close", new string[]
                    {
                        "Save And New",
                        "Save And Continue Edit",
                        "Save And Approve",
                        "Approve",
                        "Pending",
                        "Copy",
                        "Download PDF",
                        "Send"
                    }))
                    {
                        case "Cancel":
                            break;
                        case "Save And Close":
                            this.OnSavePurchaseInvoice();
                            break;
                        case "Save And New":
                            this.OnSaveAndNewPurchaseInvoice();
                            break;
                        case "Save And Continue Edit":
                            this.OnSaveAndContinuePurchaseInvoice();
                            break;
                        case "Save And Approve":
                            this.OnSaveAndApprovePurchaseInvoice(obj);
                            break;
                        case "Approve":
                            this.OnMarkAsApproved(obj);
                            break;
                        case "Pending":
                            this.OnMarkAsPending();
                            break;
                        case "Copy":
                            this.OnCopyPurchaseInvoice();
                            break;
                        case "Download PDF":
                            this.OnPDFPurchaseInvoiceAsync();
                            break;
                        case "Send":
                            this.OnSendPurchaseInvoiceAsync();
                            break;
                    }
                }
                else
                {
                    switch (await Application.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Save And Close", new string[]
                    {
                        "Save And New",
                        "Save And Continue Edit",
                        "Save And Approve"
                    }))
                    {
                        case "Save And Close":
                            this.OnSavePurchaseInvoice();
                            break;
                        case "Save And New":
                            this.OnSaveAndNewPurchaseInvoice();
                            break;
                        case "Save And Continue Edit":
                            this.OnSaveAndContinuePurchaseInvoice();
                            break;
                        case "Save And Approve":
                            this.OnSaveAndApprovePurchaseInvoice(obj);
                            break;
                        case "Cancel":
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Opens the detail page for a new or tapped line and waits for the edited line to come
        /// back through MessagingCenter.
        /// </summary>
        private async void OnPurchaseInvoiceDetail(Syncfusion.ListView.XForms.ItemTappedEventArgs Detail)
        {
            // A tap with no argument (the add-line button) opens a new line; of the list's taps only
            // those on record items are handled, and only while the form is editable.
            if ((Detail == null || Detail.ItemType.ToString() == "Record") && this.IsEnabled)
            {
                using (this._dialogService.Loading("Loading"))
                {
                    this.IsBusy = true;
                    // The detail page receives the tapped line (null for a new one), the invoice's
                    // exchange rate, with 1 used when it is not positive, and the receipt id.
                    Tuple<PurchaseInvoiceDetail, decimal?, int?> d = new Tuple<PurchaseInvoiceDetail, decimal?, int?>(
                        Detail?.ItemData as PurchaseInvoiceDetail,
                        (this.PurchaseInvoice != null && this.PurchaseInvoice.ExchangeRate > 0m) ? (this.PurchaseInvoice?.ExchangeRate) : new decimal?(1),
                        this.PurchaseInvoice?.PurchaseReceiptId);
                    await this._navigationService.NavigateToAsync<PurchaseInvoiceDetailFormViewModel>(d);
                    // The subscription is made only after navigation returns, and its handler
                    // removes itself first, so each opening of the detail page updates the list at
                    // most once.
                    MessagingCenter.Subscribe<PurchaseInvoiceDetailFormViewModel, PurchaseInvoiceDetail>(this, MessagingConstants.UpdatePurchaseInvoiceDetailList, async delegate (PurchaseInvoiceDetailFormViewModel sender, PurchaseInvoiceDetail arg)
                    {
                        MessagingCenter.Unsubscribe<PurchaseInvoiceDetailFormViewModel, PurchaseInvoiceDetail>(this, MessagingConstants.UpdatePurchaseInvoiceDetailList);
                        await this._navigationService.NavigateBackAsync();
                        // Lines are matched by their GUID; the old copy is removed and the edited
                        // one appended, so an edited line moves to the end of the list.
                        var item = this.PurchaseInvoice.PurchaseInvoiceDetails.ToList()?.Find((PurchaseInvoiceDetail a) => a.PurchaseInvoiceDetialGUID == arg.PurchaseInvoiceDetialGUID);
                        if (item != null)
                        {
                            this.PurchaseInvoice.PurchaseInvoiceDetails.Remove(item);
                        }
                        decimal roundedQuantity = decimal.Round((arg.Quantity != null) ? arg.Quantity.Value : decimal.Zero, arg.Product.FractionalUnit ? 2 : 0);
                        arg.MyQuantity = roundedQuantity.ToString() + " " + arg.Product.Symbol;
                        this.PurchaseInvoice.PurchaseInvoiceDetails.Add(arg);
                        // The add-line button border turns red when no lines are left and back to
                        // the normal color otherwise.
                        this.PurchaseInvoiceDetailButtonBorderColor = (this.PurchaseInvoice.PurchaseInvoiceDetails.Any<PurchaseInvoiceDetail>() ? "#4cc4ff" : "Red");
                        // Totals are rebuilt from every line after each change.
                        this.CalculateTotalAmount();
                    }, null);
                    this.IsBusy = false;
                }
            }
        }

        /// <summary>
        /// A null swipe resets the index to -1, which makes a following delete show the "cannot be
        /// deleted" toast instead of removing a line.
        /// </summary>
        private void OnSwipe(Syncfusion.ListView.XForms.SwipingEventArgs e)
        {
            if (e != null)
            {
                this.ItemIndex = e.ItemIndex;
                return;
            }
            this.ItemIndex = -1;
        }

        /// <summary>
        /// Validates the header, every line and the optional master group, then adds or edits the
        /// invoice on the server and returns to the previous page on success.
        /// </summary>
        private async void OnSavePurchaseInvoice()
        {
            IProgressDialog dialog = this._dialogService.Loading("Loading");
            dialog.Show();

             IsBusy = true;
            bool isValidMasterForm = false;
            this.MasterGroupValidateToggle = false;
         
            // Full validation, exchange rate included, runs only when the invoice currency is set
            // and differs from the home CurrencyCode. Otherwise the call with the ExchangeRate
            // selector is used, which is the case where the rate does not apply.
            bool isValidPurchaseInvoice = (this.CurrencyCode != this.PurchaseInvoice?.Currency?.Code && this.PurchaseInvoice?.Currency?.Code != null) ? this.PurchaseInvoice.ValidateProperties<PurchaseInvoice>() : this.PurchaseInvoice.ValidateProperties<PurchaseInvoice>(new Expression<Func<PurchaseInvoice, object>>[]
            {
                (PurchaseInvoice a) => a.ExchangeRate
            });
            // Line validation runs before the master group check, so invalid lines are marked even
            // when the method then stops on a missing group.
            isValidMasterForm = this.ValidatePurchaseInvoiceDetail();
            // When the group is required and missing, the validation toggle is raised and nothing
            // is sent.
            if (this.MasterGroupEnable && this.IsMasterGroupRequired)
            {
                if (!(this.PurchaseInvoice.MasterGroupId != null))
                {
                    this.MasterGroupValidateToggle = true;
                    dialog.Hide();
                    this.IsBusy = false;
                    return;
                }
            }
            // Saving also needs at least one line; an empty list fails and turns the add-line
            // border red in the else branch.
            if (isValidPurchaseInvoice && isValidMasterForm && this.PurchaseInvoice.PurchaseInvoiceDetails.Any<PurchaseInvoiceDetail>())
            {
                // A rate hidden from the user is forced to 1 so a stale foreign rate is not stored
                // for a home-currency invoice.
                this.PurchaseInvoice.ExchangeRate = (this.ShowExchangeRate ? this.PurchaseInvoice.ExchangeRate : decimal.One);
           
                // A positive Id means the invoice exists and is edited; Id 0 sends an add.
                ResponseModel<PurchaseInvoice> response = (this.PurchaseInvoice.Id > 0) ? await this._purchaseInvoiceService.EditPurchaseInvoice(this.PurchaseInvoice) : await this._purchaseInvoiceService.AddPurchaseInvoice(this.PurchaseInvoice);
                // Only 201 Created and 200 OK count as success.
                if (response.StatusCode == HttpStatusCode.Created || response.StatusCode == HttpStatusCode.OK)
                {
                    IsBusy = false;
                    // Listeners are told whether this was an update or an add, judged by this
                    // invoice's Id, and receive the server's model.
                    MessagingCenter.Send<PurchaseInvoiceFormViewModel, PurchaseInvoice>(this, (this.PurchaseInvoice.Id > 0) ? "UpdatePurchaseInvoice" : "AddPurchaseInvoice", response?.Model);
                    await this._navigationService.NavigateBackAsync();
                    dialog.Hide();
                }
                else
                {
                    dialog.Hide();
                    IsBusy = false;
                    // The server's error text wins; otherwise the field errors are joined with
                    // commas into one toast.
                    if ((response.ResponseError != null) || (response.Errors != null))
                    {
                        this._dialogService.ShowToast(response.ResponseError ?? string.Join(",", response.Errors?.ToList()));
                    }
                }
            }
            else
            {
                this.PurchaseInvoiceDetailButtonBorderColor = (this.PurchaseInvoice.PurchaseInvoiceDetails.Any<PurchaseInvoiceDetail>() ? "#4cc4ff" : "Red");
                dialog.Hide();
                IsBusy = false;
            }
        }

        /// <summary>
        /// Clears every line's error highlight, then re-validates each one without stopping early,
        /// so all invalid lines are marked red at once. An empty list returns true; the callers
        /// check for empty lists themselves.
        /// </summary>
        private bool ValidatePurchaseInvoiceDetail()
        {
            bool isValid = true;
            foreach (PurchaseInvoiceDetail purchaseDetail in this.PurchaseInvoice.PurchaseInvoiceDetails)
            {
                purchaseDetail.BorderColor = "Transparent";
                purchaseDetail.DisplayError = false;
                if (!purchaseDetail.ValidateProperties<PurchaseInvoiceDetail>())
                {
                    purchaseDetail.BorderColor = "Red";
                    purchaseDetail.DisplayError = true;
                    isValid = false;
                }
            }
            return isValid;
        }

        /// <summary>
        /// Same validation and add/edit call as OnSavePurchaseInvoice, but on success the screen
        /// stays open with a blank invoice for the next entry.
        /// </summary>
        private async void OnSaveAndNewPurchaseInvoice()
        {
            IProgressDialog dialog = this._dialogService.Loading("Loading");
            dialog.Show();

            IsBusy = true;
            bool isValidMasterForm = false;
            this.MasterGroupValidateToggle = false;
         
            bool isValidPurchaseInvoice = (this.CurrencyCode != this.PurchaseInvoice?.Currency?.Code && this.PurchaseInvoice?.Currency?.Code != null) ? this.PurchaseInvoice.ValidateProperties<PurchaseInvoice>() : PurchaseInvoice.ValidateProperties<PurchaseInvoice>(new Expression<Func<PurchaseInvoice, object>>[]
            {
                (PurchaseInvoice a) => a.ExchangeRate
            });
            isValidMasterForm = this.ValidatePurchaseInvoiceDetail();
            if (this.MasterGroupEnable && this.IsMasterGroupRequired)
            {
                if (!(this.PurchaseInvoice.MasterGroupId != null))
                {
                    this.MasterGroupValidateToggle = true;
                    dialog.Hide();
                    this.IsBusy = false;
                    return;
                }
            }
            if (isValidPurchaseInvoice && isValidMasterForm && this.PurchaseInvoice.PurchaseInvoiceDetails.Any<PurchaseInvoiceDetail>())
            {

                this.PurchaseInvoice.ExchangeRate = (this.ShowExchangeRate ? this.PurchaseInvoice.ExchangeRate : decimal.One);
                ResponseModel<PurchaseInvoice> response = (this.PurchaseInvoice.Id > 0) ? await this._purchaseInvoiceService.EditPurchaseInvoice(this.PurchaseInvoice) : await this._purchaseInvoiceService.AddPurchaseInvoice(this.PurchaseInvoice);
                if (response.StatusCode == HttpStatusCode.Created || response.StatusCode == HttpStatusCode.OK)
                {
                    IsBusy = false;
                    MessagingCenter.Send<PurchaseInvoiceFormViewModel, PurchaseInvoice>(this, (this.PurchaseInvoice.Id > 0) ? "UpdatePurchaseInvoice" : "AddPurchaseInvoice", response?.Model);
                    // The old details are cleared first; the new invoice is then given that same,
                    // now empty, collection instance, since the initializer reads the old invoice.
                    this.PurchaseInvoice.PurchaseInvoiceDetails.Clear();
                    this.PurchaseInvoice = new PurchaseInvoice
                    {
                        Date = DateTime.Now.Date,
                        DueDate = DateTime.Now.Date,
                        CurrencyCode = this._settingsService.CurrencyCodeSetting,
                        PurchaseInvoiceDetails = (this.PurchaseInvoice.PurchaseInvoiceDetails ?? new ObservableCollection<PurchaseInvoiceDetail>())
                    };
                    // Clearing the vendor resets the rate to 1 and drops the Contact; clearing the
                    // master group does nothing because its setter ignores null.
                    this.SelectedVendor = null;
                    this.SelectedMasterGroup = null;
                    this.ShowExchangeRate = false;
                    // Sets the currency for the new invoice and, when multi-currency is off,
                    // forces the home currency.
                    this.RefreshData();
                    this.Height = 0;
                    this.ShowActionButtons();
                    dialog.Hide();
                }
                else
                {
                    dialog.Hide();
                    IsBusy = false;
                    if ((response.ResponseError != null) || (response.Errors != null))
                    {
                        this._dialogService.ShowToast(response.ResponseError ?? string.Join(",", response.Errors?.ToList()));
                    }
                }
            }
            else
            {
                this.PurchaseInvoiceDetailButtonBorderColor = (this.PurchaseInvoice.PurchaseInvoiceDetails.Any<PurchaseInvoiceDetail>() ? "#4cc4ff" : "Red");
                dialog.Hide();
                IsBusy = false;
            }
        }

        /// <summary>
        /// Same validation and add/edit call as OnSavePurchaseInvoice, but on success the screen
        /// reloads the server's copy and stays open in edit mode.
        /// </summary>
        private async void OnSaveAndContinuePurchaseInvoice()
        {
            IProgressDialog dialog = this._dialogService.Loading("Loading");
            dialog.Show();
             IsBusy = true;
            this.MasterGroupValidateToggle = false;
            bool isValidMasterForm = false;
         
            bool isValidPurchaseInvoice = (this.CurrencyCode != this.PurchaseInvoice?.Currency?.Code && this.PurchaseInvoice?.Currency?.Code != null) ? this.PurchaseInvoice.ValidateProperties<PurchaseInvoice>() : this.PurchaseInvoice.ValidateProperties<PurchaseInvoice>(new Expression<Func<PurchaseInvoice, object>>[]
            {
                (PurchaseInvoice a) => a.ExchangeRate
            });
            isValidMasterForm = this.ValidatePurchaseInvoiceDetail();
            if (this.MasterGroupEnable &&  this.IsMasterGroupRequired)
            {
                if (!(this.PurchaseInvoice.MasterGroupId != null))
                {
                    this.MasterGroupValidateToggle = true;
                    dialog.Hide();
                    this.IsBusy = false;
                    return;
                }
            }
            if (isValidPurchaseInvoice && isValidMasterForm && this.PurchaseInvoice.PurchaseInvoiceDetails.Any<PurchaseInvoiceDetail>())
            {

                this.PurchaseInvoice.ExchangeRate = (this.ShowExchangeRate ? this.PurchaseInvoice.ExchangeRate : decimal.One);
                ResponseModel<PurchaseInvoice> response = (this.PurchaseInvoice.Id > 0) ? await this._purchaseInvoiceService.EditPurchaseInvoice(this.PurchaseInvoice) : await this._purchaseInvoiceService.AddPurchaseInvoice(this.PurchaseInvoice);
                if (response.StatusCode == HttpStatusCode.Created || response.StatusCode == HttpStatusCode.OK)
                {
                    IsBusy = false;
                    MessagingCenter.Send<PurchaseInvoiceFormViewModel, PurchaseInvoice>(this, (this.PurchaseInvoice.Id > 0) ? "UpdatePurchaseInvoice" : "AddPurchaseInvoice", response?.Model);
                    this.PageTitle = "Edit Purchase Invoice";
                    // The dates typed on the form are kept and written back over the server's
                    // values once the model is swapped in.
                    DateTime date = this.PurchaseInvoice.Date;
                    DateTime dueDate = this.PurchaseInvoice.DueDate;
                    // Replacing the invoice through its setter gives it the server's Id and status
                    // and re-runs ShowActionButtons.
                    this.PurchaseInvoice = response.Model;
                    this.PurchaseInvoice.Date = date;
                    this.PurchaseInvoice.DueDate = dueDate;
                    this._dialogService.ShowToast("Record has been saved successfully");
                    // This message, rounded to whole numbers, is overwritten further down by the
                    // two-place version, which is the one that remains.
                    PurchaseInvoice.ExchangeRateMessage = $"1 {PurchaseInvoice.Currency?.Code} = {  decimal.Round(PurchaseInvoice.ExchangeRate, 0) } {CurrencyCode}";
                    this.PurchaseInvoice.PurchaseInvoiceDetails = (this.PurchaseInvoice.PurchaseInvoiceDetails ?? new ObservableCollection<PurchaseInvoiceDetail>());
                    // CalculateTotalAmount runs once per line and rebuilds the whole invoice each
                    // time, so the result after the loop is the same as one run. With no lines,
                    // neither the border nor the totals are touched.
                    foreach (PurchaseInvoiceDetail item in this.PurchaseInvoice.PurchaseInvoiceDetails)
                    {
                        item.MyQuantity = decimal.Round((item.Quantity != null) ? item.Quantity.Value : decimal.Zero, item.Product.FractionalUnit ? 2 : 0).ToString() + " " + item.Product.Symbol;
                        this.PurchaseInvoiceDetailButtonBorderColor = (this.PurchaseInvoice.PurchaseInvoiceDetails.Any<PurchaseInvoiceDetail>() ? "#4cc4ff" : "Red");
                        this.CalculateTotalAmount();
                    }
                    PurchaseInvoice.ExchangeRateMessage = $"1 {PurchaseInvoice.Currency?.Code} = { Math.Round(PurchaseInvoice.ExchangeRate, 2) } {CurrencyCode}";
                    this.ShowActionButtons();
                    dialog.Hide();
                }
                else
                {
                    dialog.Hide();
                    IsBusy = false;
                    if ((response.ResponseError != null) || (response.Errors != null))
                    {
                        this._dialogService.ShowToast(response.ResponseError ?? string.Join(",", response.Errors?.ToList()));
                    }
                }
            }
            else
            {
                this.PurchaseInvoiceDetailButtonBorderColor = (this.PurchaseInvoice.PurchaseInvoiceDetails.Any<PurchaseInvoiceDetail>() ? "#4cc4ff" : "Red");
                dialog.Hide();
                IsBusy = false;
            }
        }

        /// <summary>
        /// Builds a new unsaved invoice from the current one and shows it in add mode; nothing is
        /// sent to the server until the user saves.
        /// </summary>
        private async void OnCopyPurchaseInvoice()
        {
            using (this._dialogService.Loading("Loading"))
            {
                // The one-second pause happens while the loading dialog is up, before any state
                // changes.
                await Task.Delay(1000);
                this.IsBusy = true;
                PageTitle = "Add Purchase Invoice";
                PurchaseInvoice copy = new PurchaseInvoice
                {
                    Date = DateTime.Now.Date,
                    DueDate = DateTime.Now.Date,
                    CurrencyCode = this._settingsService.CurrencyCodeSetting
                };
                // A failed product fetch gives an empty list rather than null, so Populate always
                // receives a list.
                ResponseModel<Product> product = await _productService.GetProducts();
                List<Product> list = product?.ModelList?.ToList() ?? new List<Product>();
                // Populate fills the copy from the current invoice, using the product list.
                PurchaseInvoiceExtensions.Populate(copy, this.PurchaseInvoice, list);
                if (copy.Vendor != null)
                {
                    // When the vendor has credit days, the copy keeps the original gap between
                    // date and due date, e.g. an invoice dated on the 1st and due on the 31st
                    // gives a copy due 30 days from today.
                    if (copy.Vendor.CreditLimitDays != null)
                    {
                        copy.DueDate = DateTime.Now.Date.AddDays(this.PurchaseInvoice.DueDate.Subtract(this.PurchaseInvoice.Date).Days);
                    }
                }
                // Assigning through the setter re-runs ShowActionButtons for the copy.
                this.PurchaseInvoice = copy;
                this.IsEnabled = true;
                this.IsVendorEnabled = true;
                this.PurchaseInvoice.ExchangeRateMessage = $"1 {this.PurchaseInvoice.Currency?.Code} = { decimal.Round(this.PurchaseInvoice.ExchangeRate, 2) } { this.CurrencyCode}";
                this.PurchaseInvoice.PurchaseInvoiceDetails = (this.PurchaseInvoice.PurchaseInvoiceDetails ?? new ObservableCollection<PurchaseInvoiceDetail>());
                foreach (PurchaseInvoiceDetail item in this.PurchaseInvoice.PurchaseInvoiceDetails)
                {
                    item.MyQuantity = decimal.Round((item.Quantity != null) ? item.Quantity.Value : decimal.Zero, item.Product.FractionalUnit ? 2 : 0).ToString() + " " + item.Product.Symbol;
                    this.PurchaseInvoiceDetailButtonBorderColor = (this.PurchaseInvoice.PurchaseInvoiceDetails.Any<PurchaseInvoiceDetail>() ? "#4cc4ff" : "Red");
                    this.CalculateTotalAmount();
                }
                // The attachment list height is reset to zero.
                this.Height = 0;
                this.ShowActionButtons();
                this.IsBusy = false;
            }
        }

        /// <summary>
        /// Unlocks an approved invoice for revision on the client only; the server is contacted
        /// when the revise itself is sent.
        /// </summary>
        private async void OnOpenRevisePurchaseInvoice()
        {
            using (IProgressDialog dialog = this._dialogService.Loading("Loading"))
            {
                 await Task.Delay(1000);
               
                dialog.Show();
                // IsBusy is cleared here, not set.
                IsBusy = false;
                this.PageTitle = "Revise Purchase Invoice";
                this.IsEnabled = true;
                // Lines stay locked when the invoice is tied to a receipt, matching
                // InitializeAsync.
                bool flag = this.PurchaseInvoice.PurchaseReceiptId > 0 || this.PurchaseInvoice.PurchaseReceiptId != null;
                if (flag)
                {
                    this.IsDetailEnabled = false;
                }
                else
                {
                    this.IsDetailEnabled = true;
                }
                // The vendor remains locked during revision.
                this.IsVendorEnabled = false;
                this.ShowAfterApprovedButton = false;
                this.ShowCopyPrintButton = false;
                // Turns on the Revise-only sheet in OnDisplayActionSheetCommand and hides the
                // approved and copy/print buttons.
                this.ShowReviseButton = true;
                this.ShowPaymentReminderButton = false;
                dialog.Hide();
            }
        }

        /// <summary>
        /// Approving uses the full save-and-approve path, so pending edits are saved in the same
        /// request.
        /// </summary>
        private void OnMarkAsApproved(object obj)
        {
            this.OnSaveAndApprovePurchaseInvoice(obj);
        }

        /// <summary>
        /// Accepting the out-of-stock popup retries with both overrides, so one confirmation also
        /// covers a credit-limit error.
        /// </summary>
        private void OnConfirmSaveAndApproveAllowStock(object obj)
        {
            this.AllowOutOfStock = true;
            this.AllowCreditLimit = true;
            this.OnSaveAndApprovePurchaseInvoice(obj);
        }

        /// <summary>
        /// Only the credit-limit check is overridden here. An out-of-stock error on the retry,
        /// which carries no popup, is shown as a toast.
        /// </summary>
        private void OnConfirmSaveAndApproveAllowCreditLimit(object obj)
        {
            this.AllowCreditLimit = true;
            this.OnSaveAndApprovePurchaseInvoice(obj);
        }

        /// <summary>
        /// Retries the revise with only the credit-limit override set.
        /// </summary>
        private void OnConfirmReviseAllowCreditLimit(object obj)
        {
            this.AllowCreditLimit = true;
            this.OnRevisePurchaseInvoice(obj);
        }

        /// <summary>
        /// Retries the revise with both overrides, as OnConfirmSaveAndApproveAllowStock does for
        /// approval.
        /// </summary>
        private void OnConfirmReviseAllowStock(object obj)
        {
            this.AllowOutOfStock = true;
            this.AllowCreditLimit = true;
            this.OnRevisePurchaseInvoice(obj);
        }

        /// <summary>
        /// Validates like OnSavePurchaseInvoice, then adds or updates and approves in one request,
        /// passing the out-of-stock and credit-limit overrides. Stock or credit-limit refusals open
        /// a confirmation popup whose accept command retries with the override set.
        /// </summary>
        private async void OnSaveAndApprovePurchaseInvoice(object obj)
        {
            // The parameter is the confirmation popup when called from the options menu; any other
            // object gives null here.
            SfPopupLayout sfPopupLayout = obj as SfPopupLayout;
            IProgressDialog dialog = this._dialogService.Loading("Loading");
            dialog.Show();
            IsBusy = true;
            bool isValidMasterForm = false;
            this.MasterGroupValidateToggle = false;
           
            bool isValidPurchaseInvoice = (this.CurrencyCode != this.PurchaseInvoice?.Currency?.Code && this.PurchaseInvoice?.Currency?.Code != null) ? this.PurchaseInvoice.ValidateProperties<PurchaseInvoice>() : this.PurchaseInvoice.ValidateProperties<PurchaseInvoice>(new Expression<Func<PurchaseInvoice, object>>[]
            {
                (PurchaseInvoice a) => a.ExchangeRate
            });
            isValidMasterForm = this.ValidatePurchaseInvoiceDetail();
            if (this.MasterGroupEnable && IsMasterGroupRequired)
            {
                if (this.PurchaseInvoice.MasterGroupId == null)
                {
                    this.MasterGroupValidateToggle = true;
                    dialog.Hide();
                    this.IsBusy = false;
                    return;
                }
            }
            if (isValidPurchaseInvoice && isValidMasterForm && this.PurchaseInvoice.PurchaseInvoiceDetails.Any<PurchaseInvoiceDetail>())
            {
                this.PurchaseInvoice.ExchangeRate = (this.ShowExchangeRate ? this.PurchaseInvoice.ExchangeRate : decimal.One);
                
                // Id > 0 updates and approves the stored invoice; Id 0 adds and approves a new
                // one.
                ResponseModel<PurchaseInvoice> response = (this.PurchaseInvoice.Id > 0) ? await this._purchaseInvoiceService.UpdateAndApprovePurchaseInvoice(this.PurchaseInvoice, this.AllowOutOfStock, this.AllowCreditLimit) : await this._purchaseInvoiceService.AddAndApprovePurchaseInvoice(this.PurchaseInvoice, this.AllowOutOfStock, this.AllowCreditLimit);
                if (response.StatusCode == HttpStatusCode.Created || response.StatusCode == HttpStatusCode.OK)
                {
                    // Both overrides are cleared after success, so the next approval asks again.
                    this.AllowOutOfStock = (this.AllowCreditLimit = false);
                    IsBusy = false;
                    MessagingCenter.Send<PurchaseInvoiceFormViewModel, PurchaseInvoice>(this, (this.PurchaseInvoice.Id > 0) ? "UpdatePurchaseInvoice" : "AddPurchaseInvoice", response?.Model);
                    // The local status is updated from the server before leaving the page.
                    this.PurchaseInvoice.Status = response.Model.Status;
                    await this._navigationService.NavigateBackAsync();
                    dialog.Hide();
                }
                else
                {
                    dialog.Hide();
                    IsBusy = false;
                    // An out-of-stock refusal is recognized by a fragment of its JSON text and
                    // then deserialized for the item list.
                    if (response.ResponseError != null && response.ResponseError.Contains("\"message\":\"Out of stock"))
                    {
                        OutOfStockErrorModel errors = JsonConvert.DeserializeObject<OutOfStockErrorModel>(response.ResponseError);
                        this.ConfirmationPopupTitle = "Quantity is out of stock";
                        this.ShowConfirmationPopupGrid = true;
                        this.ShowConfirmationPopupContent = false;
                        this.ConfirmationPopupContent = "Are you sure to allow negative inventory?";
                        this.OutOfStockItems = errors.List.ToList<OutOfStockItem>();
                        foreach (OutOfStockItem item in this.OutOfStockItems)
                        {
                            // Strips the fixed prefix so only the remaining text shows, e.g. "Out
                            // of stock, Rice available quantity is 4" becomes "4".
                            item.Message = item.Message.Replace("Out of stock, " + item.ProductName + " available quantity is ", "");
                        }
                        // Without a popup to show, the title is shown as a toast and no retry is
                        // offered.
                        if (sfPopupLayout == null)
                        {
                            this._dialogService.ShowToast(this.ConfirmationPopupTitle);
                            return;
                        }
                        // Accepting the popup calls the stock confirm handler, which sets both
                        // overrides and runs this method again.
                        sfPopupLayout.PopupView.AcceptCommand = new Command(this.OnConfirmSaveAndApproveAllowStock);
                        sfPopupLayout.PopupView.IsFullScreen = true;
                        sfPopupLayout.Show(false);
                    }
                    else if (response.ResponseError != null && response.ResponseError.Contains("greater than vendor credit limit"))
                    {
                        this.ConfirmationPopupTitle = "Out Of Credit Limit";
                        this.ConfirmationPopupContent = response.ResponseError + " Are you sure to continue?";
                        this.ShowConfirmationPopupGrid = false;
                        this.ShowConfirmationPopupContent = true;
                        sfPopupLayout.PopupView.AcceptCommand = new Command(this.OnConfirmSaveAndApproveAllowCreditLimit);
                        sfPopupLayout.PopupView.IsFullScreen = true;
                        sfPopupLayout.Show(false);
                    }
                    else if ((response.ResponseError != null) || (response.Errors != null))
                    {
                        this._dialogService.ShowToast(response.ResponseError ?? string.Join(",", response.Errors?.ToList()));
                    }
                }
            }
            else
            {
                this.PurchaseInvoiceDetailButtonBorderColor = (this.PurchaseInvoice.PurchaseInvoiceDetails.Any<PurchaseInvoiceDetail>() ? "#4cc4ff" : "Red");
                dialog.Hide();
                IsBusy = false;
            }
        }

        /// <summary>
        /// Sends the edited approved invoice as a revision, with the same validation and the same
        /// stock and credit-limit popups as approval.
        /// </summary>
        private async void OnRevisePurchaseInvoice(object obj)
        {
            SfPopupLayout sfPopupLayout = obj as SfPopupLayout;

            IProgressDialog dialog = this._dialogService.Loading("Loading");
            dialog.Show();
            IsBusy = true;
            bool isValidMasterForm = false;
            this.MasterGroupValidateToggle = false;
            bool isValidPurchaseInvoice = (this.CurrencyCode != this.PurchaseInvoice?.Currency?.Code && this.PurchaseInvoice?.Currency?.Code != null) ? this.PurchaseInvoice.ValidateProperties<PurchaseInvoice>() : this.PurchaseInvoice.ValidateProperties<PurchaseInvoice>(new Expression<Func<PurchaseInvoice, object>>[]
            {
                (PurchaseInvoice a) => a.ExchangeRate
            });
            isValidMasterForm = this.ValidatePurchaseInvoiceDetail();
            if (this.MasterGroupEnable && IsMasterGroupRequired)
            {
                if (this.PurchaseInvoice.MasterGroupId == null)
                {
                    this.MasterGroupValidateToggle = true;
                    dialog.Hide();
                    this.IsBusy = false;
                    return;
                }
            }
            if (isValidPurchaseInvoice && isValidMasterForm && this.PurchaseInvoice.PurchaseInvoiceDetails.Any<PurchaseInvoiceDetail>())
            {
                this.PurchaseInvoice.ExchangeRate = (this.ShowExchangeRate ? this.PurchaseInvoice.ExchangeRate : decimal.One);
                // Revision always targets the stored invoice, so there is no add branch.
                ResponseModel<PurchaseInvoice> response = await this._purchaseInvoiceService.RevisePurchaseInvoice(this.PurchaseInvoice, this.AllowOutOfStock, this.AllowCreditLimit);
                if (response.StatusCode == HttpStatusCode.Created || response.StatusCode == HttpStatusCode.OK)
                {
                    IsBusy = false;
                    // Listeners get a distinct "RevisePurchaseInvoice" message with the server's
                    // model.
                    MessagingCenter.Send<PurchaseInvoiceFormViewModel, PurchaseInvoice>(this, "RevisePurchaseInvoice", response?.Model);
                    this.PurchaseInvoice.Status = response.Model.Status;
                    await this._navigationService.NavigateBackAsync();
                    dialog.Hide();
                }
                else
                {
                    dialog.Hide();
                    IsBusy = false;
                    if (response.ResponseError != null && response.ResponseError.Contains("\"message\":\"Out of stock"))
                    {
                        OutOfStockErrorModel responseModel = JsonConvert.DeserializeObject<OutOfStockErrorModel>(response.ResponseError);
                        this.ConfirmationPopupTitle = "Quantity is out of stock";
                        this.ConfirmationPopupContent = "Are you sure to allow negative inventory?";
                        this.ShowConfirmationPopupContent = false;
                        this.ShowConfirmationPopupGrid = true;
                        this.OutOfStockItems = responseModel.List.ToList<OutOfStockItem>();
                        foreach (OutOfStockItem item in this.OutOfStockItems)
                        {
                            item.Message = item.Message.Replace("Out of stock, " + item.ProductName + " available quantity is ", "");
                        }
                        if (sfPopupLayout == null)
                        {
                            this._dialogService.ShowToast(this.ConfirmationPopupTitle);
                            return;
                        }
                        // The accept command retries the revise with both overrides.
                        sfPopupLayout.PopupView.AcceptCommand = new Command(this.OnConfirmReviseAllowStock);
                        sfPopupLayout.PopupView.IsFullScreen = true;
                        sfPopupLayout.Show(false);
                    }
                    else if (response.ResponseError != null && response.ResponseError.Contains("greater than vendor credit limit"))
                    {
                        this.ConfirmationPopupTitle = "Out Of Credit Limit";
                        this.ConfirmationPopupContent = response.ResponseError + " Are you sure to continue?";
                        this.ShowConfirmationPopupContent = true;
                        this.ShowConfirmationPopupGrid = false;
                        // The accept command retries the revise with only the credit-limit
                        // override.
                        sfPopupLayout.PopupView.AcceptCommand = new Command(this.OnConfirmReviseAllowCreditLimit);
                        sfPopupLayout.PopupView.IsFullScreen = true;
                        sfPopupLayout.Show(false);
                    }
                    else if ((response.ResponseError != null) || (response.Errors != null))
                    {
                        this._dialogService.ShowToast(response.ResponseError ?? string.Join(",", response.Errors?.ToList()));
                    }
                }
            }
            else
            {
                this.PurchaseInvoiceDetailButtonBorderColor = (this.PurchaseInvoice.PurchaseInvoiceDetails.Any<PurchaseInvoiceDetail>() ? "#4cc4ff" : "Red");
                dialog.Hide();
                IsBusy = false;
            }
        }

        /// <summary>
        /// Marks the stored invoice as pending on the server. On success the status is set locally,
        /// and listeners receive this local invoice, not a server model.
        /// </summary>
        private async void OnMarkAsPending()
        {
            IProgressDialog dialog = this._dialogService.Loading("Loading");
            dialog.Show();
            ResponseModel<object> response = await this._purchaseInvoiceService.MarkAsPendingPurchaseInvoice(this.PurchaseInvoice.Id);
            if (response.StatusCode == HttpStatusCode.Created || response.StatusCode == HttpStatusCode.OK)
            {
                IsBusy = false;
                this.PurchaseInvoice.Status = PurchaseInvoiceStatus.Pending;
                MessagingCenter.Send<PurchaseInvoiceFormViewModel, PurchaseInvoice>(this, "MarkAsPendingPurchaseInvoice", this.PurchaseInvoice);
                await this._navigationService.NavigateBackAsync();
                dialog.Hide();
            }
            else
            {
                dialog.Hide();
                IsBusy = false;
                if ((response.ResponseError != null) || (response.Errors != null))
                {
                    this._dialogService.ShowToast(response.ResponseError ?? string.Join(",", response.Errors?.ToList()));
                }
            }
        }

        /// <summary>
        /// Marks the invoice as sent; unlike pending and void, listeners receive the server's
        /// returned model.
        /// </summary>
        private async void OnMarkAsSent()
        {
            IProgressDialog dialog = this._dialogService.Loading("Loading");
            dialog.Show();
            ResponseModel<PurchaseInvoice> response = await this._purchaseInvoiceService.MarkAsSentPurchaseInvoice(this.PurchaseInvoice.Id);
            if (response.StatusCode == HttpStatusCode.Created || response.StatusCode == HttpStatusCode.OK)
            {
                IsBusy = false;
                MessagingCenter.Send<PurchaseInvoiceFormViewModel, PurchaseInvoice>(this, "MarkAsSentPurchaseInvoice", response?.Model);
                await this._navigationService.NavigateBackAsync();
                dialog.Hide();
            }
            else
            {
                dialog.Hide();
                IsBusy = false;
                if ((response.ResponseError != null) || (response.Errors != null))
                {
                    this._dialogService.ShowToast(response.ResponseError ?? string.Join(",", response.Errors?.ToList()));
                }
            }
        }

        /// <summary>
        /// Voids the invoice on the server, then sets Void locally and broadcasts the local invoice
        /// before leaving.
        /// </summary>
        private async void OnMarkAsVoid()
        {
            IProgressDialog dialog = this._dialogService.Loading("Loading");
            dialog.Show();
            ResponseModel<object> response = await this._purchaseInvoiceService.MarkAsVoidPurchaseInvoice(this.PurchaseInvoice.Id);
            if (response.StatusCode == HttpStatusCode.Created || response.StatusCode == HttpStatusCode.OK)
            {
                IsBusy = false;
                this.PurchaseInvoice.Status = PurchaseInvoiceStatus.Void;
                MessagingCenter.Send<PurchaseInvoiceFormViewModel, PurchaseInvoice>(this, "MarkAsVoidPurchaseInvoice", this.PurchaseInvoice);
                await this._navigationService.NavigateBackAsync();
                dialog.Hide();
            }
            else
            {
                dialog.Hide();
                IsBusy = false;
                if ((response.ResponseError != null) || (response.Errors != null))
                {
                    this._dialogService.ShowToast(response.ResponseError ?? string.Join(",", response.Errors?.ToList()));
                }
            }
        }

        /// <summary>
        /// Creates a purchase return from this invoice and, on success, opens the return form on it
        /// instead of going back.
        /// </summary>
        private async void OnCreatePurchaseReturn()
        {
            IProgressDialog dialog = this._dialogService.Loading("Loading");
            dialog.Show();
            ResponseModel<PurchaseReturn> response = await this._purchaseInvoiceService.CreatePurchasesReturnFromInvoice(this.PurchaseInvoice.Id);
            if (response.StatusCode == HttpStatusCode.Created || response.StatusCode == HttpStatusCode.OK)
            {
                MessagingCenter.Send<PurchaseInvoiceFormViewModel, PurchaseReturn>(this, "CreatePurchasesReturnFromInvoice", response?.Model);
                await this._navigationService.NavigateToAsync<PurchaseReturnFormViewModel>(response?.Model);
                IsBusy = false;
                dialog.Hide();
            }
            else
            {
                dialog.Hide();
                IsBusy = false;
                if ((response.ResponseError != null) || (response.Errors != null))
                {
                    this._dialogService.ShowToast(response.ResponseError ?? string.Join(",", response.Errors?.ToList()));
                }
            }
        }

        /// <summary>
        /// Clearing the vendor text clears the selection, which resets the rate and the vendor
        /// contact through the setter.
        /// </summary>
        private void OnVendorChange(Syncfusion.SfAutoComplete.XForms.SelectionChangedEventArgs e)
        {
            if (e.Value == "")
            {
                this.SelectedVendor = null;
            }
        }

        /// <summary>
        /// The parameter is not used; the line comes from ItemIndex, set by the last swipe.
        /// </summary>
        private void OnDeletePurchaseInvoiceDetail(object obj)
        {
            if ((this.ItemIndex != -1) && this.IsEnabled)
            {
                PurchaseInvoiceDetail item = this.PurchaseInvoice.PurchaseInvoiceDetails[this.ItemIndex];
                if (item != null)
                {
                    using (IProgressDialog dialog = this._dialogService.Loading("Loading"))
                    {
                        dialog.Show();
                        this.IsBusy = true;
                        // Totals are rebuilt after the removal so the header reflects the
                        // remaining lines.
                        this.PurchaseInvoice.PurchaseInvoiceDetails.Remove(item);
                        this.CalculateTotalAmount();
                        this._dialogService.ShowToast("Record deleted.");
                        this.IsBusy = false;
                        dialog.Hide();
                    }
                }
            }
            else
            {
                // This toast appears whenever the index is -1 or the form is locked, naming the
                // status through its enum description.
                this._dialogService.ShowToast("Product can not be deleted in " + EnumHelper.GetDescription(this.PurchaseInvoice.Status) + " transactions");
            }
        }

        /// <summary>
        /// Deletes the tapped attachment on the server and removes it from the list only when the
        /// server answers 204 No Content.
        /// </summary>
        private async void OnDeleteAttachment(object obj)
        {
            using (IProgressDialog dlg = this._dialogService.Loading("Loading"))
            {
                Attachment attachment = obj as Attachment;
                if (attachment != null)
                {
                    dlg.Show();
                    ResponseModel<Attachment> response = await this._mediaAttachmentService.DeleteAttachment(attachment.Id);
                    if (response.StatusCode == HttpStatusCode.NoContent)
                    {
                        this.PurchaseInvoice.Attachments.Remove(attachment);
                        this._dialogService.ShowToast("Attachment has been deleted successfully.");

                        // The attachment list is resized to the new count.
                        this.Height = base.SetHieghtRequest(this.PurchaseInvoice.Attachments.Count);
                    }
                    else
                    {
                        this._dialogService.ShowToast("Unable to delete, data is in use.");
                    }
                    dlg.Hide();
                }
            }
        }

        private void OnDownload(object obj)
        {
            using (this._dialogService.Loading("Loading"))
            {
                Attachment attachment = obj as Attachment;
                if (attachment != null)
                {
                    // Removing before adding keeps at most one subscription from this view model,
                    // so repeated downloads don't raise duplicate toasts.
                    this.downloader.OnFileDownloaded -= this.OnFileDownloaded;
                    this.downloader.OnFileDownloaded += this.OnFileDownloaded;
                    // The download needs the active company, the branch and the JWT token.
                    // Completion is reported through OnFileDownloaded, which is subscribed for
                    // this download only.
                    this.downloader.DownloadFile(this._settingsService.ServerAddressSetting + string.Format("api/{0}/{1}/attachments/doc/", this._settingsService.ActiveCompanySetting, this._settingsService.BranchIdSetting) + attachment.Id.ToString(), attachment.Name, this._settingsService.JWTTokenSetting);
                }
            }
        }

        /// <summary>
        /// Downloads the invoice PDF and saves it on the device under
        /// "PurchaseInvoice-{Number}-{vendor name}.pdf".
        /// </summary>
        private async void OnPDFPurchaseInvoiceAsync()
        {
            using (this._dialogService.Loading("Loading"))
            {
                this.IsBusy = true;
                
                Stream inStream = await this.GetPdfStreamAsync();
                // A null stream ends the action with no file and no message.
                if (inStream == null)
                {
                    this.IsBusy = false;
                    return;
                }
                MemoryStream outNSStream = new MemoryStream();
                // The response stream is copied into memory before being handed to the platform
                // save service.
                StreamToMemoryStream.CopyStream(inStream, outNSStream);
                DependencyService.Get<ISave>().Save("PurchaseInvoice-" + this.PurchaseInvoice.Number + "-" + this.PurchaseInvoice.Vendor.Name + ".pdf", "application/pdf", outNSStream);
                this.IsBusy = false;
            }
        }

        /// <summary>
        /// Same download as the PDF action, but hands the file to the platform's send routine
        /// instead of saving it.
        /// </summary>
        private async void OnSendPurchaseInvoiceAsync()
        {
            using (this._dialogService.Loading("Loading"))
            {
                this.IsBusy = true;
                Stream inStream = await this.GetPdfStreamAsync();
                if (inStream == null)
                {
                    this.IsBusy = false;
                    return;
                }
                MemoryStream outNSStream = new MemoryStream();
                StreamToMemoryStream.CopyStream(inStream, outNSStream);
                DependencyService.Get<ISave>().Send("PurchaseInvoice-" + this.PurchaseInvoice.Number + "-" + this.PurchaseInvoice.Vendor.Name + ".pdf", "application/pdf", outNSStream);
                this.IsBusy = false;
            }
        }

        /// <summary>
        /// Builds a reminder text with the vendor name, currency code, balance and invoice number,
        /// attaches the invoice PDF and passes both to the platform's payment reminder routine.
        /// </summary>
        private async void OnPaymentReminderPurchaseInvoice()
        {
            if (this.PurchaseInvoice != null)
            {
                using (IProgressDialog dlg = this._dialogService.Loading("Loading"))
                {
                    dlg.Show();
                    this.IsBusy = true;
                    // The balance is formatted with DecimalStringFormat.DecimalFormat, and the
                    // company name from settings signs the message.
                    string message = "Dear " + this.PurchaseInvoice.Vendor.Name + ",\nYou have owed the amount of " + this.PurchaseInvoice.Currency.Code + " " + this.PurchaseInvoice.BalanceAmount.ToString(DecimalStringFormat.DecimalFormat) + " against the invoice number " + this.PurchaseInvoice.Number + ".\nPlease clear your outstandings at earliest." + "\n" + this._settingsService.CompanyNameSetting + ".";
                    Stream inStream = await this.GetPdfStreamAsync();
                    if (inStream == null)
                    {
                        this.IsBusy = false;
                        return;
                    }
                    MemoryStream outNSStream = new MemoryStream();
                    StreamToMemoryStream.CopyStream(inStream, outNSStream);
                    DependencyService.Get<ISave>().SendPaymentReminder("PurchaseInvoice-" + this.PurchaseInvoice.Number + "-" + this.PurchaseInvoice.Vendor.Name + ".pdf", "application/pdf", outNSStream, "Payment reminder for Invoice " + this.PurchaseInvoice.Number + ".", message);
                    this.IsBusy = false;
                    dlg.Hide();
                }
            }
        }

        /// <summary>
        /// Takes a photo and uploads it as an attachment of this invoice. Photos are resized to at
        /// most 2000 px on a side at quality 75, and saved to the album too.
        /// </summary>
        private async void OnPictureTake()
        {
            try
            {
                if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
                {
                    await this._dialogService.ShowDialog("No Camera", ":( No camera available.", "OK");
                    return;
                }
                MediaFile file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
                {
                    Directory = "DordaRen",
                    SaveToAlbum = true,
                    CompressionQuality = 75,
                    CustomPhotoSize = 50,
                    PhotoSize = Plugin.Media.Abstractions.PhotoSize.MaxWidthHeight,
                    MaxWidthHeight = new int?(2000),
                    DefaultCamera = Plugin.Media.Abstractions.CameraDevice.Front
                }, default(CancellationToken));
                // A cancelled capture returns null and ends the action quietly.
                if (file == null)
                {
                    return;
                }
                StreamPart item = null;
                Stream stream = file.GetStream();
                item = new StreamPart(stream, Path.GetFileName(file.Path), null);
                if (stream != null)
                {
                    using (this._dialogService.Loading("Loading"))
                    {
                        // 5242880 bytes is 5 × 1024 × 1024, the 5 MB limit named in the toast
                        // below.
                        if (stream.Length <= 5242880L)
                        {
                            ResponseModel<Models.Attachment> response = await this._mediaAttachmentService.AddAttachment(new Models.Attachment
                            {
                                SourceId = new int?((this.PurchaseInvoice != null) ? this.PurchaseInvoice.Id : 0),
                                Source = "PurchaseInvoice",
                                Files = new List<StreamPart>
                                {
                                 item
                                }
                            });
                            if (response.StatusCode == HttpStatusCode.Created || response.StatusCode == HttpStatusCode.OK)
                            {
                                this.PurchaseInvoice.Attachments = (this.PurchaseInvoice.Attachments ?? new ObservableCollection<Models.Attachment>());
                                // Each returned attachment becomes a local entry named after the
                                // file part of its server path.
                                foreach (Models.Attachment attachment in response.ModelList)
                                {
                                    Models.Attachment model = new Models.Attachment
                                    {
                                        Id = ((attachment != null) ? attachment.Id : 0),
                                        SourceId = this.PurchaseInvoice?.Id,
                                        Source = "PurchaseInvoice",
                                        Path = attachment.Path,
                                        Name = Path.GetFileName(attachment.Path)
                                    };
                                    this.PurchaseInvoice.Attachments.Add(model);
                                }
                                this.Height = base.SetHieghtRequest(this.PurchaseInvoice.Attachments.Count);
                            }
                        }
                        else
                        {
                            this._dialogService.ShowToast("File is too large (max 5 MB).");
                        }
                    }
                }
                // The media file is disposed only when no exception was thrown.
                file.Dispose();
            }
            catch (Exception ex)
            {
                // Only storage-permission errors are reported; any other exception ends the action
                // silently.
                if (ex.Message.ToLower().Contains("storage permission(s) are required"))
                {
                    this._dialogService.ShowToast(ex.Message);
                }
            }
        }

        /// <summary>
        /// Unsubscribes first so each download reports once, then toasts success or failure from
        /// FileSaved.
        /// </summary>
        private void OnFileDownloaded(object sender, DownloadEventArgs e)
        {
            this.downloader.OnFileDownloaded -= this.OnFileDownloaded;
            if (e.FileSaved)
            {
                this._dialogService.ShowToast("File downloaded.");
                return;
            }
            this._dialogService.ShowToast("Error while downloading the file.");
        }

        /// <summary>
        /// Same upload path as OnPictureTake, but the image comes from the gallery at medium size,
        /// and its file name is sent with the upload.
        /// </summary>
        private async void OnPicturePick(object obj)
        {
            try
            {
                if (!CrossMedia.Current.IsPickPhotoSupported)
                {
                    await this._dialogService.ShowDialog("Photos Not Supported", ":( Permission not granted to photos.", "OK");
                    return;
                }
                MediaFile file = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions
                {
                    PhotoSize = Plugin.Media.Abstractions.PhotoSize.Medium
                }, default(CancellationToken));
                if (file == null)
                {
                    return;
                }
                StreamPart item = null;
                Stream stream = file.GetStream();
                item = new StreamPart(stream, Path.GetFileName(file.Path), null);
                if (item != null)
                {
                    using (this._dialogService.Loading("Loading"))
                    {
                        if (stream.Length <= 5242880L)
                        {
                            ResponseModel<Models.Attachment> response = await this._mediaAttachmentService.AddAttachment(new Models.Attachment
                            {
                                SourceId = new int?((this.PurchaseInvoice != null) ? this.PurchaseInvoice.Id : 0),
                                Name = Path.GetFileName(file.Path),
                                Source = "PurchaseInvoice",
                                Files = new List<StreamPart>
                                {
                                 item
                                }
                            });
                            if (response.StatusCode == HttpStatusCode.Created || response.StatusCode == HttpStatusCode.OK)
                            {
                                this.PurchaseInvoice.Attachments = (this.PurchaseInvoice.Attachments ?? new ObservableCollection<Models.Attachment>());
                                foreach (Models.Attachment attachment in response.ModelList)
                                {
                                    Models.Attachment model = new Models.Attachment
                                    {
                                        Id = ((attachment != null) ? attachment.Id : 0),
                                        SourceId = this.PurchaseInvoice?.Id,
                                        Source = "PurchaseInvoice",
                                        Path = attachment.Path,
                                        Name = Path.GetFileName(attachment.Path)
                                    };
                                    this.PurchaseInvoice.Attachments.Add(model);
                                }
                                this.Height = base.SetHieghtRequest(this.PurchaseInvoice.Attachments.Count);
                            }
                        }
                        else
                        {
                            this._dialogService.ShowToast("File is too large (max 5 MB).");
                        }
                    }
                }
                file.Dispose();
            }
            catch (Exception ex)
            {
                if (ex.Message.ToLower().Contains("storage permission(s) are required"))
                {
                    this._dialogService.ShowToast(ex.Message);
                }
            }
        }

        /// <summary>
        /// Recomputes the invoice discount from the percent and then the net. Example: gross 200 at
        /// 5 % gives a discount of 10 and a net of 190 plus tax and manual round-off. With flag at
        /// 1 the recomputation is skipped and flag drops to 0.
        /// </summary>
        public void PercentChange()
        {
            if (this.flag == 0)
            {
                this.PurchaseInvoice.DiscountAmount = new decimal?(this.PurchaseInvoice.GrossAmount / new decimal(100) * ((this.PurchaseInvoice.DiscountPercent != null) ? this.PurchaseInvoice.DiscountPercent.Value : decimal.Zero));
                this.PurchaseInvoice.NetAmount = this.PurchaseInvoice.GrossAmount - ((this.PurchaseInvoice.DiscountAmount != null) ? this.PurchaseInvoice.DiscountAmount.Value : decimal.Zero) + this.PurchaseInvoice.TaxAmount + this.PurchaseInvoice.ManualRoundOff;
                // When a foreign rate applies, the net just computed is the invoice-currency
                // figure; NetAmount becomes its home-currency value, e.g. 190 at rate 2 gives 380.
                if (this.ShowExchangeRate)
                {
                    this.PurchaseInvoice.NetInForgienCurrency = this.PurchaseInvoice.NetAmount;
                    this.PurchaseInvoice.NetAmount = this.PurchaseInvoice.NetInForgienCurrency * this.PurchaseInvoice.ExchangeRate;
                }
            }
            if (this.flag == 1)
            {
                this.flag = 0;
            }
        }

        /// <summary>
        /// A typed discount amount overrides the percent: the percent is cleared, and flag is set
        /// so the PercentChange call that may follow does not recompute the amount from it.
        /// </summary>
        public void AmountChange()
        {
            if (this.PurchaseInvoice.DiscountPercent != null)
            {
                this.flag = 1;
                this.PurchaseInvoice.DiscountPercent = null;
            }
            decimal? discountAmount = this.PurchaseInvoice.DiscountAmount;
            // Net is gross minus discount plus tax plus manual round-off, with a null discount
            // counted as zero.
            this.PurchaseInvoice.NetAmount = this.PurchaseInvoice.GrossAmount - ((discountAmount != null) ? discountAmount.GetValueOrDefault() : decimal.Zero) + this.PurchaseInvoice.TaxAmount + this.PurchaseInvoice.ManualRoundOff;
            if (this.ShowExchangeRate)
            {
                this.PurchaseInvoice.NetInForgienCurrency = this.PurchaseInvoice.NetAmount;
                this.PurchaseInvoice.NetAmount = this.PurchaseInvoice.NetInForgienCurrency * this.PurchaseInvoice.ExchangeRate;
            }
        }

        /// <summary>
        /// Recomputes the net from the current gross, discount, tax and round-off without touching
        /// the lines, converting when a foreign rate applies.
        /// </summary>
        public void RoundOffChange()
        {
            decimal? discountAmount = (this.PurchaseInvoice.DiscountAmount != null) ? this.PurchaseInvoice.DiscountAmount : new decimal?(default(decimal));
            this.PurchaseInvoice.NetAmount = this.PurchaseInvoice.GrossAmount - ((discountAmount != null) ? discountAmount.GetValueOrDefault() : decimal.Zero) + this.PurchaseInvoice.TaxAmount + this.PurchaseInvoice.ManualRoundOff;
            if (this.ShowExchangeRate)
            {
                this.PurchaseInvoice.NetInForgienCurrency = this.PurchaseInvoice.NetAmount;
                this.PurchaseInvoice.NetAmount = this.PurchaseInvoice.NetInForgienCurrency * this.PurchaseInvoice.ExchangeRate;
            }
        }

        /// <summary>
        /// Uses the same net formula as RoundOffChange; the lines are not recalculated.
        /// </summary>
        public void ShippingChargesChange()
        {
            decimal? discountAmount = (this.PurchaseInvoice.DiscountAmount != null) ? this.PurchaseInvoice.DiscountAmount : new decimal?(default(decimal));
            this.PurchaseInvoice.NetAmount = this.PurchaseInvoice.GrossAmount - ((discountAmount != null) ? discountAmount.GetValueOrDefault() : decimal.Zero) + this.PurchaseInvoice.TaxAmount + this.PurchaseInvoice.ManualRoundOff;
            if (this.ShowExchangeRate)
            {
                this.PurchaseInvoice.NetInForgienCurrency = this.PurchaseInvoice.NetAmount;
                this.PurchaseInvoice.NetAmount = this.PurchaseInvoice.NetInForgienCurrency * this.PurchaseInvoice.ExchangeRate;
            }
        }

        /// <summary>
        /// A rate change rebuilds every total from the lines, so conversion starts again from the
        /// invoice-currency net.
        /// </summary>
        public void ExchangeRateChange()
        {
            this.CalculateTotalAmount();
        }

        /// <summary>
        /// Used for a new invoice: a zero CurrencyId becomes the settings' currency id, and the
        /// currency picker is matched to it.
        /// </summary>
        private void RefreshData()
        {
            this.PurchaseInvoice.CurrencyId = ((this.PurchaseInvoice.CurrencyId == 0) ? this._settingsService.CurrencyIdSetting : this.PurchaseInvoice.CurrencyId);
            this.SelectedCurrency = this.CurrencyList?.Find((Currency a) => a.Id == ((this.PurchaseInvoice != null) ? new int?(this.PurchaseInvoice.CurrencyId) : null));
            // With multi-currency off, the home CurrencyId replaces whatever currency was chosen
            // above.
            if (!this.MultiCurrencyEnable)
            {
                this.SelectedCurrency = this.CurrencyList?.Find((Currency a) => a.Id == this.CurrencyId);
                this.PurchaseInvoice.CurrencyId = this.CurrencyId;
            }
            this.PurchaseInvoice.PurchaseInvoiceDetails = (this.PurchaseInvoice.PurchaseInvoiceDetails ?? new ObservableCollection<PurchaseInvoiceDetail>());
        }

        private void GetImageStream(Attachment item)
        {
            Uri requestUri = new Uri("/api/" + this._settingsService.ActiveCompanySetting + "/attachments/doc/" + item.Id.ToString(), UriKind.Relative);
            HttpRequestMessage requestMessage = new HttpRequestMessage(HttpMethod.Get, requestUri);
            this.client.SendAsync(requestMessage);
        }

        /// <summary>
        /// Lets the user add an attachment by taking a photo or picking one from the gallery.
        /// </summary>
        private async void OnTakeAttachment(object obj)
        {
            switch (await Application.Current.MainPage.DisplayActionSheet("Attachments", "Cancel", null, new string[]
            {
                "Take Photo",
                "Upload Photo"
            }))
            {
                case "Take Photo":
                    this.OnPictureTake();
                    break;
                case "Upload Photo":
                    this.OnPicturePick(obj);
                    break;
                case "Upload Document":
                    this.OnPicturePick(obj);
                    break;
            }
        }

        /// <summary>
        /// Offers download or delete for the tapped attachment; the parameter is passed on
        /// unchanged.
        /// </summary>
        private async void OnAttachmentOptions(object obj)
        {
            switch (await Application.Current.MainPage.DisplayActionSheet("Attachments", "Cancel", null, new string[]
            {
                "Download",
                "Delete"
            }))
            {
                case "Delete":
                    this.OnDeleteAttachment(obj);
                    break;
                case "Download":
                    this.OnDownload(obj);
                    break;
            }
        }

        /// <summary>
        /// Goes back without saving.
        /// </summary>
        private async void OnCancelPurchaseInvoice()
        {
            using (this._dialogService.Loading("Loading"))
            {
                await this._navigationService.NavigateBackAsync();
            }
        }

        /// <summary>
        /// Rebuilds every line's discounts, taxes and net, then the invoice totals. Example: 10 × 5
        /// gives gross 50; a 10 % discount gives 5; an 18 % purchase-price tax gives (50 − 5) × 18
        /// / 100 = 8.1; a 2 % compound tax on 45 + 8.1 = 53.1 gives 1.062. The line net is 45, and
        /// the invoice gross is the sum of line nets.
        /// </summary>
        private void CalculateTotalAmount()
        {
            int percentDivisor = 100;
            int inclusiveFactor = 1;
            // Invoice totals are zeroed first because they are rebuilt purely by summing below.
            this.PurchaseInvoice.GrossAmount = decimal.Zero;
            this.PurchaseInvoice.NetAmount = decimal.Zero;
            this.PurchaseInvoice.NetInForgienCurrency = decimal.Zero;
            this.PurchaseInvoice.TaxAmount = decimal.Zero;
            // A null invoice discount becomes 0, so the later arithmetic never meets null.
            if (this.PurchaseInvoice.DiscountAmount == null)
            {
                this.PurchaseInvoice.DiscountAmount = new decimal?(default(decimal));
            }
            foreach (PurchaseInvoiceDetail item in this.purchaseInvoice.PurchaseInvoiceDetails)
            {
                // An empty discount list is replaced with a new empty collection; the loop below
                // then does nothing for that line.
                if (item.Discounts.Count == 0)
                {
                    item.Discounts = new ObservableCollection<PurchaseInvoiceDetailDiscount>();
                }
                foreach (PurchaseInvoiceDetailDiscount purchaseInvoiceDetailDiscount in item.Discounts)
                {
                    switch (purchaseInvoiceDetailDiscount.discountType)
                    {
                        case LorroTix.Enumerations.DiscountType.Percent:
                            // Percent discounts use the line's GrossAmount as stored before this
                            // pass updates it.
                            purchaseInvoiceDetailDiscount.DiscountAmount = new decimal?(item.GrossAmount * purchaseInvoiceDetailDiscount.DiscountInPercent.Value / 100);
                            break;
                        case LorroTix.Enumerations.DiscountType.Amount:
                            purchaseInvoiceDetailDiscount.DiscountAmount = new decimal?(purchaseInvoiceDetailDiscount.DiscountInAmount.Value);
                            break;
                        case LorroTix.Enumerations.DiscountType.Price:
                            // A price discount is the gap to the discounted price, e.g. gross 50
                            // for 10 units at a discounted price of 4 gives 50 − 40 = 10.
                            purchaseInvoiceDetailDiscount.DiscountAmount = item.GrossAmount - item.Quantity * purchaseInvoiceDetailDiscount.DiscountInPrice.Value;
                            break;
                    }
                }
                // Only discounts applied on the gross amount reduce the taxable base; the line's
                // DiscountAmount is set to all discounts further down.
                item.DiscountAmount = item.Discounts.Where((PurchaseInvoiceDetailDiscount d) => d.AppliedOn == DiscountAppliedOn.GrossAmount).Sum((PurchaseInvoiceDetailDiscount t) => t.DiscountAmount);
                // Lines without a tax collection keep their previous gross, net and tax values,
                // since all of the updates below sit inside this block.
                if (item.Taxes != null)
                {
                    item.Taxes = (item.Taxes ?? new ObservableCollection<PurchaseInvoiceDetailTax>());
                    decimal grossAmount = item.Quantity.Value * item.Price.Value;
                    decimal baseAmount = default(decimal);
                    // Non-compound taxes are computed first, each from its own base; compound
                    // taxes come after, because they are charged on these results.
                    foreach (PurchaseInvoiceDetailTax tax in item.Taxes.Where((PurchaseInvoiceDetailTax t) => t.AppliedOn != LorroTix.Enumerations.PurchaseTaxAppliedOn.Compound))
                    {
                        baseAmount = grossAmount;
                        tax.TaxRate = tax?.Tax?.Rate;
                        switch (tax.AppliedOn)
                        {
                            case LorroTix.Enumerations.PurchaseTaxAppliedOn.PurchasePrice:
                                baseAmount = item.Quantity.Value * item.Price.Value;
                                
                                // For discountType "dp" with a positive DiscountInPrice, the base
                                // becomes DiscountInPrice × quantity instead of price × quantity.
                                if (item.discountType == "dp")
                                {
                                    
                                    decimal? DiscountInPrice = item.DiscountInPrice;
                                    if (DiscountInPrice.GetValueOrDefault() > decimal.Zero & DiscountInPrice.HasValue)
                                    {
                                        DiscountInPrice = item.DiscountInPrice;
                                        baseAmount = (DiscountInPrice.GetValueOrDefault() > decimal.Zero & DiscountInPrice.HasValue) ? (Convert.ToDecimal(item.DiscountInPrice) * (item.Quantity ?? decimal.Zero)) : decimal.Zero;
                                    }
                                }
                                
                                // Purchase-price tax is charged on the base less the gross-level
                                // discount.
                                tax.TaxAmount = ((baseAmount - item.DiscountAmount.Value) * tax.TaxRate) / percentDivisor;
                                break;
                            case LorroTix.Enumerations.PurchaseTaxAppliedOn.SalePrice:
                                
                                // Sale-price tax is charged on quantity × sale price with no
                                // discount.
                                baseAmount = item.Quantity.Value * item.SalePrice.Value;
                                tax.TaxAmount = baseAmount * tax.TaxRate / percentDivisor;
                                break;
                            case LorroTix.Enumerations.PurchaseTaxAppliedOn.MaximumRetailPrice:
                               
                                baseAmount = item.Quantity.Value * item.MaximumRetailPrice;
                                if (item.IsMRPExclusiveTax)
                                {
                                    tax.TaxAmount = baseAmount * tax.TaxRate / percentDivisor;
                                }
                                else {
                                    // Tax included in the MRP is taken out of it, e.g. a base of
                                    // 118 at 18 % gives 118 − 118 / 1.18 = 18.
                                    tax.TaxAmount = baseAmount - baseAmount / (tax.TaxRate / percentDivisor + inclusiveFactor);
                                }
                                break;
                        }
                    }
                    // The compound base is the discounted gross plus every non-compound tax.
                    decimal? taxableAmount = (grossAmount - item.DiscountAmount) + item.Taxes.Where((PurchaseInvoiceDetailTax t) => t.AppliedOn != LorroTix.Enumerations.PurchaseTaxAppliedOn.Compound).Sum((PurchaseInvoiceDetailTax t) => t.TaxAmount);
                    foreach (PurchaseInvoiceDetailTax purchaseInvoiceDetailTax in item.Taxes.Where((PurchaseInvoiceDetailTax t) => t.AppliedOn == LorroTix.Enumerations.PurchaseTaxAppliedOn.Compound))
                    {
                        purchaseInvoiceDetailTax.TaxRate = purchaseInvoiceDetailTax?.Tax?.Rate;
                        purchaseInvoiceDetailTax.TaxAmount = ((taxableAmount * purchaseInvoiceDetailTax.TaxRate) / percentDivisor);
                        // Each compound tax adds to the base for the next one, so their order in
                        // the list changes the result.
                        taxableAmount += purchaseInvoiceDetailTax.TaxAmount;
                    }
                    decimal discountAmount = item.DiscountAmount.GetValueOrDefault();
                    // The line net excludes tax; taxes are added once, at invoice level.
                    decimal netAmount = grossAmount - discountAmount;
                    item.GrossAmount = grossAmount;
                    // From here the line's DiscountAmount counts all its discounts, not only those
                    // applied on the gross amount.
                    item.DiscountAmount = item.Discounts.Sum((PurchaseInvoiceDetailDiscount x) => x.DiscountAmount);
                    item.TaxAmount = item.Taxes.Sum(t => t.TaxAmount ?? decimal.Zero);
                    item.NetAmount = netAmount;
                }
            }
            foreach (PurchaseInvoiceDetail detail in this.PurchaseInvoice.PurchaseInvoiceDetails)
            {
                // The invoice gross is the sum of line nets, already after line discounts; a null
                // line net counts as zero.
                this.PurchaseInvoice.GrossAmount += detail.NetAmount ?? 0;
            }
            this.PurchaseInvoice.TaxAmount = this.PurchaseInvoice.PurchaseInvoiceDetails.Sum((PurchaseInvoiceDetail x) => x.TaxAmount);
            // A positive invoice percent recomputes the header discount, e.g. 5 % of 45 gives
            // 2.25; otherwise the stored amount is kept.
            this.PurchaseInvoice.DiscountAmount = (this.PurchaseInvoice.DiscountPercent > new decimal(0)) ? (this.PurchaseInvoice.DiscountPercent / new decimal(percentDivisor)) * this.PurchaseInvoice.GrossAmount : this.PurchaseInvoice.DiscountAmount;
            // Net is gross minus header discount plus total tax plus manual round-off.
            this.PurchaseInvoice.NetAmount = this.PurchaseInvoice.GrossAmount - (this.PurchaseInvoice.DiscountAmount ?? decimal.Zero) + this.PurchaseInvoice.TaxAmount + this.PurchaseInvoice.ManualRoundOff;
            if (this.ShowExchangeRate)
            {
                this.PurchaseInvoice.NetInForgienCurrency = this.PurchaseInvoice.NetAmount;
                this.PurchaseInvoice.NetAmount = this.PurchaseInvoice.NetInForgienCurrency * this.PurchaseInvoice.ExchangeRate;
            }
        }

        /// <summary>
        /// Requests the invoice PDF for the active company and branch with the template id from
        /// settings, e.g. company 3, branch 1, invoice 42, template 5 gives
        /// "/api/3/1/PurchaseInvoices/42/Pdf?templateid=5". Callers treat a null result as failure
        /// and stop.
        /// </summary>
        private async Task<Stream> GetPdfStreamAsync()
        {
            Uri requestUri = new Uri(string.Format("/api/{0}/{1}/PurchaseInvoices/{2}/Pdf?templateid=", this._settingsService.ActiveCompanySetting, this._settingsService.BranchIdSetting, this.PurchaseInvoice.Id) + this._settingsService.PurchaseInvoicePdfTemplateId.ToString(), UriKind.Relative);
            HttpRequestMessage requestMessage = new HttpRequestMessage(HttpMethod.Get, requestUri);
            return await this.ReadPdfStreamAsync(this.client.SendAsync(requestMessage));
        }
    }
}
