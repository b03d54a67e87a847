/*
 * Drives the sale quotation form. It loads customers, currencies, series and master groups, edits
 * the single quotation held in the SaleQuotation property, and rebuilds its totals from the detail
 * lines. Lines are edited on a separate detail page that reports back through MessagingCenter, and
 * CalculateTotalAmount then recomputes discounts, taxes and net amounts. The quotation's Id,
 * Status and ExpiryDate decide which buttons ShowActionButtons shows and which choices the options
 * sheet offers, and those choices lead to save, status-change, conversion, copy, revise, PDF and
 * attachment handlers. Saves and status changes go to the sale quotation service, announce their
 * result by message, then navigate or reset the form.
 */
using Syncfusion.ListView.XForms;
using Acr.UserDialogs;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Refit;
using LorroTix.Enumerations;
using LorroTix.Extensions;
using LorroTix.Models;
using LorroTix.Services.Interface;
using Syncfusion.SfAutoComplete.XForms;
using Syncfusion.XForms.ComboBox;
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
using SelectionChangedEventArgs = Syncfusion.XForms.ComboBox.SelectionChangedEventArgs;
using MessagingConstants= LorroTix.Constants.MessagingConstants;
using LorroTix.ViewModels.Base;

namespace LorroTix.ViewModels
{
    /// <summary>
    /// Holds one quotation and exposes bound selections, commands and visibility flags for it. Each
    /// selection setter writes straight into SaleQuotation, so the quotation model follows the
    /// pickers without a separate copy step before saving.
    /// </summary>
    class SaleQuotationFormViewModel : ViewModelBase
    {
        #region Fields

        private readonly ISaleQuotationService _saleQuotationService;
        private readonly IMasterGroupService _masterGroupService;
        private readonly ICustomerService _customerService;
        private readonly ICurrencyService _currencyService;
        private readonly IAttachmentService _mediaAttachmentService;
        /// <summary>
        /// Resolved through DependencyService when the view model is built. OnDownload attaches
        /// OnFileDownloaded to its event for one download at a time.
        /// </summary>
        private IDownloader downloader = DependencyService.Get<IDownloader>();
        private readonly IProductService _productService;
        /// <summary>
        /// Row index last reached by a swipe, set by OnSwipe. A value of -1 means no row, and
        /// OnDeleteSaleQuotationDetail uses any other value as a direct index into
        /// SaleQuotationDetails.
        /// </summary>
        public int ItemIndex { get; set; }
        /// <summary>
        /// Starts at 1, so the first PercentChange call only sets it to 0 and leaves the amounts
        /// alone. Every later call recomputes the discount while it stays 0. It is public, so other
        /// code can set it back to 1 to skip one more call.
        /// </summary>
        public int flag { get; set; } = 1;
        #endregion

        #region Properties

        private SaleQuotation saleQuotation;
        /// <summary>
        /// Setting a new quotation reruns ShowActionButtons at once, and that method reads Id,
        /// Status and ExpiryDate of the new value. Each assignment therefore expects a non-null
        /// quotation, and any button flag set before the assignment is overwritten.
        /// </summary>
        public SaleQuotation SaleQuotation
        {
            get { return saleQuotation; }
            set
            {
                SetProperty(ref saleQuotation, value);
               ShowActionButtons();
            }
        }
        /// <summary>
        /// Sets every button flag from the quotation's Id, Status and ExpiryDate. Branches are
        /// tried top to bottom, so a Sent quotation whose ExpiryDate is before today matches the
        /// first branch and never reaches the later Approved-or-Sent branch. Each branch assigns
        /// all eleven flags, so no value from a previous status survives a change of quotation.
        /// </summary>
        private void ShowActionButtons()
        {
            // The comparison uses today's date without time, so a quotation that expires today is
            // not yet treated as expired. Expired Sent quotations can only be accepted, declined,
            // copied or printed.
            if (SaleQuotation.Id > 0 && SaleQuotation.Status == SaleQuotationStatus.Sent && SaleQuotation.ExpiryDate < DateTime.Now.Date)
            {
                ShowAcceptedButton = true;
                ShowDeclinedButton = true;
                ShowCopyPrintButton = true;

                ShowOptionButton = false;
                ShowSaveButton = false;
                ShowReviseButton = false;
                ShowCreateInvoiceButton = false;
                ShowCreateOrderButton = false;
                ShowCreateDeliveryButton = false;
                ShowOpenReviseButton = false;
                ShowPendingOptionButton = false;
            }
            else if (SaleQuotation.Id > 0 && (SaleQuotation.Status == SaleQuotationStatus.Declined || SaleQuotation.Status == SaleQuotationStatus.Void))
            {
                ShowCopyPrintButton = true;

                ShowAcceptedButton = false;
                ShowDeclinedButton = false;
                ShowOptionButton = false;
                ShowSaveButton = false;
                ShowReviseButton = false;
                ShowCreateInvoiceButton = false;
                ShowCreateOrderButton = false;
                ShowCreateDeliveryButton = false;
                ShowOpenReviseButton = false;
                ShowPendingOptionButton = false;
            }
            else if (SaleQuotation.Id > 0 && (SaleQuotation.Status == SaleQuotationStatus.Accepted || SaleQuotation.Status == SaleQuotationStatus.Ordered))
            {
                ShowCreateInvoiceButton = true;
                ShowCreateOrderButton = true;
                ShowCreateDeliveryButton = true;
                ShowCopyPrintButton = true;

                ShowAcceptedButton = false;
                ShowDeclinedButton = false;
                ShowOptionButton = false;
                ShowSaveButton = false;
                ShowReviseButton = false;
                ShowOpenReviseButton = false;
                ShowPendingOptionButton = false;
            }
            else if (SaleQuotation.Id > 0 && SaleQuotation.Status == SaleQuotationStatus.Pending)
            {
                ShowOptionButton = true;
                ShowCopyPrintButton = true;
                ShowSaveButton = true;


                ShowAcceptedButton = false;
                ShowDeclinedButton = false;
                ShowReviseButton = false;
                ShowCreateInvoiceButton = false;
                ShowCreateOrderButton = false;
                ShowCreateDeliveryButton = false;
                ShowOpenReviseButton = false;
                ShowPendingOptionButton = false;
            }
            else if (SaleQuotation.Id > 0 && SaleQuotation.Status == SaleQuotationStatus.Approved && SaleQuotation.ExpiryDate < DateTime.Now.Date)
            {
                ShowAcceptedButton = true;
                ShowDeclinedButton = true;
                ShowCopyPrintButton = true;

                ShowOpenReviseButton = false;
                ShowCreateInvoiceButton = false;
                ShowCreateOrderButton = false;
                ShowCreateDeliveryButton = false;

                ShowOptionButton = false;
                ShowSaveButton = false;
                ShowReviseButton = false;
                ShowPendingOptionButton = false;
            }           
            else if (SaleQuotation.Id > 0 && (SaleQuotation.Status == SaleQuotationStatus.Approved || SaleQuotation.Status == SaleQuotationStatus.Sent))
            {
                ShowOpenReviseButton = true;
                ShowAcceptedButton = true;
                ShowDeclinedButton = true;

                ShowCreateInvoiceButton = true;
                ShowCreateOrderButton = true;
                ShowCreateDeliveryButton = true;
                ShowCopyPrintButton = true;

                ShowOptionButton = false;
                ShowSaveButton = false;
                ShowReviseButton = false;
                ShowPendingOptionButton = false;
            }
            else if (SaleQuotation.Id > 0 && SaleQuotation.Status == SaleQuotationStatus.Draft)
            {
                ShowSaveButton = true;
                ShowPendingOptionButton = true;
                ShowOptionButton = true;
                ShowCopyPrintButton = true;

                ShowOpenReviseButton = false;
                ShowAcceptedButton = false;
                ShowDeclinedButton = false;
                ShowCreateInvoiceButton = false;
                ShowCreateOrderButton = false;
                ShowCreateDeliveryButton = false;
                ShowReviseButton = false;
            }
            else
            {
                ShowSaveButton = true;
                ShowPendingOptionButton = false;
                ShowOptionButton = false;
                ShowCopyPrintButton = false;
                ShowOpenReviseButton = false;

                ShowAcceptedButton = false;
                ShowDeclinedButton = false;
                ShowCreateInvoiceButton = false;
                ShowCreateOrderButton = false;
                ShowCreateDeliveryButton = false;
                ShowReviseButton = false;
            }
        }
        private bool showExchangeRate;
        /// <summary>
        /// True when the quotation's currency differs from the home currency in settings.
        /// CalculateTotalAmount, PercentChange and AmountChange then treat the computed net as a
        /// foreign amount and convert it with ExchangeRate.
        /// </summary>
        public bool ShowExchangeRate
        {
            get { return showExchangeRate; }
            set { SetProperty(ref showExchangeRate, value); }
        }
        private string saleQuotationDetailButtonBorderColor;
        /// <summary>
        /// Colour string for the detail-list button. OnSave and the detail callback set it to "Red"
        /// when there are no lines and to a blue hex value when there are.
        /// </summary>
        public string SaleQuotationDetailButtonBorderColor
        {
            get { return saleQuotationDetailButtonBorderColor; }
            set { SetProperty(ref saleQuotationDetailButtonBorderColor, value); }
        }

        private ObservableCollection<Customer> customerList;
        public ObservableCollection<Customer> CustomerList
        {
            get { return customerList; }
            set { SetProperty(ref customerList, value); }
        }

        private Customer selectedCustomer;
        /// <summary>
        /// Writes the chosen customer into the quotation and derives the discount percent, currency
        /// and exchange-rate display from it. A null value is stored in the property but leaves the
        /// quotation untouched.
        /// </summary>
        public Customer SelectedCustomer
        {
            get { return selectedCustomer; }
            set
            {
                SetProperty(ref selectedCustomer, value);
                // editItem marks the re-selection of the customer already saved on an existing
                // quotation, as InitializeAsync does. In that case the stored discount percent is
                // kept instead of being replaced by the customer's default.
                var editItem = false;
                if (SaleQuotation.Id > 0 && selectedCustomer != null && SaleQuotation.CustomerId == selectedCustomer.Id)
                {
                    editItem = true;
                }
                if (selectedCustomer != null)
                {
                    // Changing from one customer to another drops all lines, attachments and
                    // totals, so nothing from the earlier customer remains. The first choice on a
                    // new quotation has CustomerId 0 and clears nothing. The clearing also needs a
                    // non-null Attachments list.
                    if (SaleQuotation.CustomerId > 0 && SaleQuotation.CustomerId != selectedCustomer.Id && SaleQuotation.Attachments != null)
                    {
                        SaleQuotation.SaleQuotationDetails.Clear();
                        SaleQuotation.Attachments.Clear();
                        SaleQuotation.GrossAmount = 0;
                        SaleQuotation.DiscountAmount = 0;
                        SaleQuotation.DiscountPercent = 0;
                        SaleQuotation.TaxAmount = 0;
                        SaleQuotation.NetAmount = 0;
                        SaleQuotation.NetInForgienCurrency = 0;
                    }
                    SaleQuotation.CustomerId = selectedCustomer != null ? selectedCustomer.Id : 0;
                    if (!editItem)
                    {
                        // A new customer or a new quotation takes the customer's default discount.
                        // For example, DiscountInPercent 5 sets DiscountPercent to 5, and totals
                        // pick it up on the next CalculateTotalAmount call.
                        SaleQuotation.DiscountPercent = SelectedCustomer.DiscountInPercent;
                    }
                    // Currency follows the customer's CurrencyCode. With no match,
                    // SelectedCurrency becomes null, and both its setter and the next line fall
                    // back to the settings currency id.
                    SelectedCurrency = CurrencyList?.Find(a => a.Code == selectedCustomer?.CurrencyCode);
                    SaleQuotation.CurrencyId = SelectedCurrency != null ? SelectedCurrency.Id : _settingsService.CurrencyIdSetting;
                    // The exchange rate is shown only for a real currency id that differs from the
                    // home one.
                    ShowExchangeRate = SaleQuotation.CurrencyId != 0 && _settingsService.CurrencyIdSetting != SaleQuotation.CurrencyId;
                    if (ShowExchangeRate)
                    {
                        // The message shows one unit of the quotation currency against the rate
                        // rounded to two places and the home CurrencyCode. For example, a rate of
                        // 1.2345 is shown as 1.23.
                        SaleQuotation.ExchangeRateMessage = $"1 {SaleQuotation.Currency?.Code} = {decimal.Round(SaleQuotation.ExchangeRate, 2)} {CurrencyCode}";
                    }
                }
            }
        }

        private List<Currency> currencyList;
        public List<Currency> CurrencyList
        {
            get { return currencyList; }
            set { SetProperty(ref currencyList, value); }
        }

        private Currency selectedCurrency;
        /// <summary>
        /// Keeps CurrencyId and the Currency object on the quotation in step with the picker.
        /// Clearing the picker sets Currency to null while CurrencyId falls back to the settings
        /// currency id.
        /// </summary>
        public Currency SelectedCurrency
        {
            get { return selectedCurrency; }
            set
            {
                SetProperty(ref selectedCurrency, value);
                SaleQuotation.CurrencyId = selectedCurrency?.Id ?? _settingsService.CurrencyIdSetting;
                SaleQuotation.Currency = selectedCurrency;
            }
        }

        private List<string> seriesList;
        public List<string> SeriesList
        {
            get { return seriesList; }
            set { SetProperty(ref seriesList, value); }
        }
        private string selectedSeries;
        /// <summary>
        /// Copies the chosen series string onto the quotation. OnSeriesChange sets it to null when
        /// the combo text is emptied.
        /// </summary>
        public string SelectedSeries
        {
            get { return selectedSeries; }
            set
            {
                SetProperty(ref selectedSeries, value);
                SaleQuotation.Series = selectedSeries;
            }
        }

        private List<MasterGroup> masterGroupsList;
        public List<MasterGroup> MasterGroupsList
        {
            get { return masterGroupsList; }
            set { SetProperty(ref masterGroupsList, value); }
        }

        private MasterGroup selectedMasterGroup;
        /// <summary>
        /// Copies the chosen master group and its id onto the quotation. Null clears both, which
        /// OnSave reports as missing when a master group is required.
        /// </summary>
        public MasterGroup SelectedMasterGroup
        {
            get { return selectedMasterGroup; }
            set
            {
                SetProperty(ref selectedMasterGroup, value);
                SaleQuotation.MasterGroupId = selectedMasterGroup?.Id;
                SaleQuotation.MasterGroup = selectedMasterGroup;
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// _settingsService is already usable here because the base constructor runs before this
        /// body, while the services of this class are stored only after the initial quotation is
        /// built.
        /// </summary>
        public SaleQuotationFormViewModel(
            IConnectionService connectionService,
            INavigationService navigationService,
            IDialogService dialogService,
            ISettingsService settingService,
            ISaleQuotationService saleQuotationService,
            IMasterGroupService masterGroupService,
            ICustomerService customerService,
            ICurrencyService currencyService,
            IAttachmentService mediaAttachmentService,
            IProductService productService) : base(connectionService, navigationService, dialogService, settingService)
        {
            // The starting quotation is dated today, expires in 30 days, and uses the home
            // currency code at rate 1. Assigning through the property also runs ShowActionButtons,
            // which with Id 0 shows only Save.
            this.SaleQuotation = new SaleQuotation { Date = DateTime.Now.Date, ExpiryDate = DateTime.Now.Date.AddDays(30), CurrencyCode = _settingsService.CurrencyCodeSetting, ExchangeRate = 1 };
            // Ensures a details collection exists, so adding lines and CalculateTotalAmount can
            // enumerate it from the start.
            this.SaleQuotation.SaleQuotationDetails = this.SaleQuotation.SaleQuotationDetails ?? new ObservableCollection<SaleQuotationDetail>();
            
            _saleQuotationService = saleQuotationService;
            _masterGroupService = masterGroupService;
            _customerService = customerService;
            _currencyService = currencyService;
            _productService = productService;
            _mediaAttachmentService = mediaAttachmentService;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Rebuilds every money total from the detail lines. For each line it prices each discount,
        /// sums the gross-level discounts, prices non-compound and then compound taxes, and adds
        /// the line's NetAmount to the quotation gross. The header discount, tax and net follow,
        /// and last comes the foreign-currency conversion. It is called after line,
        /// customer-triggered, rate and copy changes.
        /// </summary>
        private void CalculateTotalAmount()
        {
            // Divisor that turns DiscountPercent into a fraction. For example, 5 percent of a 1000
            // gross gives 5 / 100 * 1000 = 50.
            int RoundingDivisibilityAmount = 100;
            // Totals restart from zero on each call, so repeated calls do not accumulate. A null
            // header DiscountAmount becomes 0, but an existing amount is kept for the fixed-amount
            // case further down.
            SaleQuotation.GrossAmount = 0;
            SaleQuotation.NetAmount = 0;
            SaleQuotation.NetInForgienCurrency = 0;
            SaleQuotation.TaxAmount = 0;
            SaleQuotation.DiscountAmount ??= 0;

            foreach (var SaleQuotationDetailItem in SaleQuotation.SaleQuotationDetails)
            {
                if (SaleQuotationDetailItem.Discounts.Count == 0) { SaleQuotationDetailItem.Discounts = new ObservableCollection<SaleQuotationDetailDiscount>(); }
                foreach (var discount in SaleQuotationDetailItem.Discounts)
                {
                    // Each discount's amount is derived per line. Percent 10 on a gross of 200
                    // gives 20. Amount takes DiscountInAmount as it is. Price 45 for 4 units on a
                    // gross of 200 gives 200 - 180 = 20.
                    switch (discount.discountType)
                    {
                        case DiscountType.Percent:
                            discount.DiscountAmount = SaleQuotationDetailItem.GrossAmount * discount.DiscountInPercent.Value / 100;
                            break;
                        case DiscountType.Amount:
                            discount.DiscountAmount = (discount.DiscountInAmount.Value);
                            break;
                        case DiscountType.Price:
                            discount.DiscountAmount = SaleQuotationDetailItem.GrossAmount - (SaleQuotationDetailItem.Quantity * discount.DiscountInPrice.Value);
                            break;
                    }
                }
                // Only discounts applied on the gross amount count toward the line's
                // DiscountAmount. Discounts with other AppliedOn values are priced above but left
                // out of this sum, and a line with no discounts gets 0.
                SaleQuotationDetailItem.DiscountAmount = SaleQuotationDetailItem.Discounts.Count > 0 ? SaleQuotationDetailItem.Discounts.Where(d => d.AppliedOn == DiscountAppliedOn.GrossAmount).Sum(t => t.DiscountAmount) : 0;

                if (SaleQuotationDetailItem.Taxes != null)
                {
                    // Non-compound taxes are priced first, each on its own base, because the
                    // compound taxes below are computed on top of their total.
                    foreach (var tax in SaleQuotationDetailItem.Taxes.Where(t => t.AppliedOn != SaleTaxAppliedOn.Compound))
                    {
                        decimal taxableAmount = SaleQuotationDetailItem.GrossAmount;
                        tax.TaxRate = tax?.Tax?.Rate;
                        switch (tax.AppliedOn)
                        {
                            // Sale-price tax example: 4 units at 50 with a discount of 20 and a 5
                            // percent rate give (200 - 20) * 5 / 100 = 9. For discountType "dp"
                            // with a positive DiscountInPrice, the base becomes that price times
                            // the quantity.
                            case SaleTaxAppliedOn.SalePrice:
                                taxableAmount = (SaleQuotationDetailItem.Quantity ?? 0) * (SaleQuotationDetailItem.Price ?? 0);
                                if (SaleQuotationDetailItem.discountType == "dp")
                                {
                                    if (SaleQuotationDetailItem.DiscountInPrice > 0 & SaleQuotationDetailItem.DiscountInPrice > 0)
                                    {
                                        taxableAmount = Convert.ToDecimal(SaleQuotationDetailItem.DiscountInPrice) * (SaleQuotationDetailItem.Quantity ?? 0);
                                    }
                                }
                                tax.TaxAmount = (taxableAmount - SaleQuotationDetailItem.DiscountAmount.Value) * tax.TaxRate.Value / 100;
                                break;
                            // Purchase-price tax ignores discounts. For example, 4 units at a
                            // purchase price of 30 with a 5 percent rate give 6.
                            case SaleTaxAppliedOn.PurchasePrice:
                                taxableAmount = (SaleQuotationDetailItem.Quantity ?? 0) * (SaleQuotationDetailItem.PurchasePrice ?? 0);
                                tax.TaxAmount = taxableAmount * tax.TaxRate.Value / 100;
                                break;
                            // Retail-price tax is added on top when the price is marked exclusive
                            // and extracted from the price otherwise. For example, an inclusive
                            // base of 105 at 5 percent holds 105 - 105 / 1.05 = 5.
                            case SaleTaxAppliedOn.MaximumRetailPrice:
                                taxableAmount = (SaleQuotationDetailItem.Quantity ?? 0) * (SaleQuotationDetailItem.MaximumRetailPrice);
                                if (SaleQuotationDetailItem.IsMRPExclusiveTax)
                                {
                                    tax.TaxAmount = taxableAmount * tax.TaxRate.Value / 100;
                                }
                                else
                                {
                                    tax.TaxAmount = taxableAmount - (taxableAmount / (tax.TaxRate.Value / 100 + 1));
                                }
                                break;
                        }
                    }
                    // The compound base is the discounted gross plus all non-compound taxes. For
                    // example, 200 - 20 + 9 = 189.
                    var TaxableAmountWithoutCompound = (SaleQuotationDetailItem.GrossAmount - SaleQuotationDetailItem.DiscountAmount) + SaleQuotationDetailItem.Taxes.Where(t => t.AppliedOn != SaleTaxAppliedOn.Compound).Sum(t => t.TaxAmount);
                    decimal? TaxRate = TaxableAmountWithoutCompound;
                    // Compound taxes apply in Sort order on a running base that grows by each tax.
                    // For example, 10 percent on 189 is 18.9, which makes the base 207.9, so a
                    // following 5 percent is 10.395. The variable named TaxRate holds this base,
                    // not a rate.
                    foreach (var tax in SaleQuotationDetailItem.Taxes.Where(t => t.AppliedOn == SaleTaxAppliedOn.Compound).OrderBy(x => x.Sort))
                    {
                        tax.TaxRate = tax?.Tax?.Rate;
                        tax.TaxAmount = TaxRate.Value * tax.TaxRate.Value / 100;
                        TaxRate = TaxRate + tax.TaxAmount;
                    }
                    // Line tax is the sum of all its taxes. A line with a null Taxes list skips
                    // this block and keeps whatever TaxAmount it already had.
                    SaleQuotationDetailItem.TaxAmount = SaleQuotationDetailItem.Taxes.Sum(t => t.TaxAmount);
                }
                // The quotation's GrossAmount accumulates each line's NetAmount, a value this loop
                // reads but does not set.
                SaleQuotation.GrossAmount = SaleQuotation.GrossAmount + SaleQuotationDetailItem.NetAmount;
            }
            // Header tax sums every line's TaxAmount, including lines whose Taxes list is null.
            SaleQuotation.TaxAmount = SaleQuotation.SaleQuotationDetails.Sum(x => x.TaxAmount);
            // A positive DiscountPercent overrides any typed DiscountAmount. With a percent of 0
            // or null, the amount stays as entered or as 0.
            SaleQuotation.DiscountAmount = (SaleQuotation.DiscountPercent > 0) ? (SaleQuotation.DiscountPercent / RoundingDivisibilityAmount) * SaleQuotation.GrossAmount : SaleQuotation.DiscountAmount;
            // Net is gross minus discount plus tax. For example, 1000 - 50 + 90 = 1040.
            SaleQuotation.NetAmount = SaleQuotation.GrossAmount - (SaleQuotation.DiscountAmount ?? 0) + SaleQuotation.TaxAmount;
            // In a foreign currency the figure above is the foreign net, and NetAmount becomes its
            // home value. For example, 1040 at rate 1.5 gives 1560.
            if (ShowExchangeRate)
            {
                SaleQuotation.NetInForgienCurrency = SaleQuotation.NetAmount;
                SaleQuotation.NetAmount = SaleQuotation.NetInForgienCurrency * SaleQuotation.ExchangeRate;
            }
        }

        #endregion

        #region Commands

        /// <summary>
        /// Each read of these command properties builds a new Command. SaveCommand passes its
        /// string parameter to OnSave as the action name, such as "SaveAndClose" or "Revise".
        /// </summary>
        public ICommand SaveCommand => new Command<string>((parameter) =>
        {
            OnSave(parameter);
        }
        );

        public ICommand CancelCommand => new Command(OnCancelSaleQuotation);

        public ICommand TakeCommand => new Command(OnPictureTake);

        public ICommand PickCommand => new Command(OnPicturePick);

        public ICommand DeleteAttachmentCommand => new Command<object>(OnDeleteAttachment);

        public ICommand DownloadCommand => new Command<object>(OnDownload);

        /// <summary>
        /// A tapped list row arrives as ItemTappedEventArgs. Calling the command with null opens a
        /// blank detail line instead.
        /// </summary>
        public ICommand SaleQuotationDetailCommand => new Command<Syncfusion.ListView.XForms.ItemTappedEventArgs>(OnSaleQuotationDetail);

        /// <summary>
        /// A swipe only records the row index for the later delete command.
        /// </summary>
        public ICommand SwipeCommand => new Command<Syncfusion.ListView.XForms.SwipingEventArgs>(OnSwipe);

        public ICommand MasterGroupChangeCommand => new Command<SelectionChangedEventArgs>(OnMasterGroupChange);

        public ICommand SeriesChangeCommand => new Command<SelectionChangedEventArgs>(OnSeriesChange);
        
        public ICommand DeleteCommand => new Command<object>(OnDeleteSaleQuotationDetail);

        public ICommand DisplayActionSheetCommand => new Command<object>(OnDisplayActionSheetCommand);

        public ICommand OpenReviseCommand => new Command(OnOpenReviseSaleQuotation);

        public ICommand TakeAttachment => new Command(OnTakeAttachment);

        public ICommand AttachmentOptions => new Command(OnAttachmentOptions);

        public ICommand MarkAsPendingCommand => new Command(OnMarkAsPending);

        public ICommand MarkAsApprovedCommand => new Command(OnMarkAsApproved);

        public ICommand MarkAsAcceptedCommand => new Command(OnMarkAsAccepted);

        public ICommand MarkAsDeclinedCommand => new Command(OnMarkAsDeclined);

        public ICommand MarkAsVoidCommand => new Command(OnMarkAsVoid);

        public ICommand CreateSaleOrderCommand => new Command(OnCreateSaleOrder);

        public ICommand CreateSaleInvoiceCommand => new Command(OnCreateSaleInvoice);

        public ICommand CreateSaleDeliveryCommand => new Command(OnCreateSaleDelivery);

        public ICommand CopySaleQuotationCommand => new Command(OnCopySaleQuotation);

        public ICommand PDFCommand => new Command(OnPDFSaleQuotation);

        public ICommand SendCommand => new Command(OnSendSaleQuotation);

        /// <summary>
        /// Shows an options sheet whose choices follow the same Id, Status and expiry tests as
        /// ShowActionButtons, in the same order, and routes the tapped label to its handler. A
        /// result that matches no case does nothing.
        /// </summary>
        private async void OnDisplayActionSheetCommand(object sender)
        {
            // Revise mode, set by OnOpenReviseSaleQuotation, takes precedence over every status
            // branch and offers only the revise save.
            if (ShowReviseButton)
            {
                var result = await Application.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Revise");
                switch (result)
                {
                    case "Cancel":
                        break;
                    case "Revise":
                        OnSave("Revise");
                        break;
                }
            }
            else if (SaleQuotation.Id > 0 && SaleQuotation.Status == SaleQuotationStatus.Sent && SaleQuotation.ExpiryDate < DateTime.Now.Date)
            {
                // Expired Sent quotation: the choices match its buttons, plus Download PDF and
                // Send.
                var action = await Application.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Accepted", "Declined", "Copy", "Download PDF", "Send");
                switch (action)
                {
                    case "Cancel":
                        break;
                    case "Accepted":
                        OnMarkAsAccepted();
                        break;
                    case "Declined":
                        OnMarkAsDeclined();
                        break;
                    case "Copy":
                        OnCopySaleQuotation();
                        break;
                    case "Download PDF":
                        OnPDFSaleQuotation();
                        break;
                    case "Send":
                        OnSendSaleQuotation();
                        break;
                }
            }
            else if (SaleQuotation.Id > 0 && (SaleQuotation.Status == SaleQuotationStatus.Declined || SaleQuotation.Status == SaleQuotationStatus.Void))
            {
                // Declined or Void: only copy and the PDF actions remain.
                var action = await Application.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Copy", "Download PDF", "Send");
                switch (action)
                {
                    case "Cancel":
                        break;
                    case "Copy":
                        OnCopySaleQuotation();
                        break;
                    case "Download PDF":
                        OnPDFSaleQuotation();
                        break;
                    case "Send":
                        OnSendSaleQuotation();
                        break;
                }
            }
            else if (SaleQuotation.Id > 0 && (SaleQuotation.Status == SaleQuotationStatus.Accepted || SaleQuotation.Status == SaleQuotationStatus.Ordered))
            {
                // Accepted or Ordered: the three conversions plus copy and the PDF actions.
                var action = await Application.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Create Invoice", "Create Order", "Create Delivery", "Copy", "Download PDF", "Send");
                switch (action)
                {
                    case "Cancel":
                        break;
                    case "Create Invoice":
                        OnCreateSaleInvoice();
                        break;
                    case "Create Order":
                        OnCreateSaleOrder();
                        break;
                    case "Create Delivery":
                        OnCreateSaleDelivery();
                        break;
                    case "Copy":
                        OnCopySaleQuotation();
                        break;
                    case "Download PDF":
                        OnPDFSaleQuotation();
                        break;
                    case "Send":
                        OnSendSaleQuotation();
                        break;
                }
            }
            else if (SaleQuotation.Id > 0 && SaleQuotation.Status == SaleQuotationStatus.Pending)
            {
                // Pending: all four save variants plus Approve. Each save label maps to the OnSave
                // action string written without spaces.
                var action = await Application.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Save And Close", "Save And New", "Save And Continue Edit", "Save And Approve", "Approve", "Copy", "Download PDF", "Send");
                switch (action)
                {
                    case "Cancel":
                        break;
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
                        OnCopySaleQuotation();
                        break;
                    case "Download PDF":
                        OnPDFSaleQuotation();
                        break;
                    case "Send":
                        OnSendSaleQuotation();
                        break;
                }
            }
            else if (SaleQuotation.Id > 0 && SaleQuotation.Status == SaleQuotationStatus.Approved && SaleQuotation.ExpiryDate < DateTime.Now.Date)
            {
                // Expired Approved quotation gets the same choices as an expired Sent one.
                var action = await Application.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Accepted", "Declined", "Copy", "Download PDF", "Send");
                switch (action)
                {
                    case "Cancel":
                        break;
                    case "Accepted":
                        OnMarkAsAccepted();
                        break;
                    case "Declined":
                        OnMarkAsDeclined();
                        break;
                    case "Copy":
                        OnCopySaleQuotation();
                        break;
                    case "Download PDF":
                        OnPDFSaleQuotation();
                        break;
                    case "Send":
                        OnSendSaleQuotation();
                        break;
                }
            }
            else if (SaleQuotation.Id > 0 && (SaleQuotation.Status == SaleQuotationStatus.Approved || SaleQuotation.Status == SaleQuotationStatus.Sent))
            {
                // Revise here opens revise mode instead of saving. The actual revise save happens
                // later, through the revise-mode check at the start of this method.
                var action = await Application.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Revise", "Accepted", "Declined", "Create Invoice", "Create Order", "Create Delivery", "Copy", "Download PDF", "Send");
                switch (action)
                {
                    case "Cancel":
                        break;
                    case "Revise":
                        OnOpenReviseSaleQuotation();
                        break;
                    case "Accepted":
                        OnMarkAsAccepted();
                        break;
                    case "Declined":
                        OnMarkAsDeclined();
                        break;
                    case "Create Invoice":
                        OnCreateSaleInvoice();
                        break;
                    case "Create Order":
                        OnCreateSaleOrder();
                        break;
                    case "Create Delivery":
                        OnCreateSaleDelivery();
                        break;
                    case "Copy":
                        OnCopySaleQuotation();
                        break;
                    case "Download PDF":
                        OnPDFSaleQuotation();
                        break;
                    case "Send":
                        OnSendSaleQuotation();
                        break;
                }
            }
            else if (SaleQuotation.Id > 0 && SaleQuotation.Status == SaleQuotationStatus.Draft)
            {
                // Draft: the Pending choices plus Pending.
                var action = await Application.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Save And Close", "Save And New", "Save And Continue Edit", "Save And Approve", "Pending", "Approve", "Copy", "Download PDF", "Send");
                switch (action)
                {
                    case "Cancel":
                        break;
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
                    case "Pending":
                        OnMarkAsPending();
                        break;
                    case "Approve":
                        OnMarkAsApproved();
                        break;
                    case "Copy":
                        OnCopySaleQuotation();
                        break;
                    case "Download PDF":
                        OnPDFSaleQuotation();
                        break;
                    case "Send":
                        OnSendSaleQuotation();
                        break;
                }
            }
            else
            {
                // New quotations can only be saved, because status changes and document actions
                // need a server Id.
                var action = await Application.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Save And Close", "Save And New", "Save And Continue Edit", "Save And Approve");
                switch (action)
                {
                    case "Cancel":
                        break;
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
        /// Removes the swiped line and recomputes totals. It needs a recorded swipe index and an
        /// editable form, and IsEnabled is false for Approved or later quotations loaded by
        /// InitializeAsync. If either condition fails, a toast names the quotation's status.
        /// </summary>
        private void OnDeleteSaleQuotationDetail(object obj)
        {
            if (ItemIndex != -1 && IsEnabled)
            {
                // ItemIndex comes from OnSwipe and indexes SaleQuotationDetails directly, so the
                // list shown must keep the same order as the collection.
                var record = SaleQuotation.SaleQuotationDetails[ItemIndex];
                if (record != null)
                {
                    using (var dlg = _dialogService.Loading("Loading"))
                    {
                
                        dlg.Show();
                        IsBusy = true;
                        SaleQuotation.SaleQuotationDetails.Remove(record);
                        // Totals must follow the removal, or the header amounts would still
                        // include the deleted line.
                        CalculateTotalAmount();
                        _dialogService.ShowToast("Record deleted.");
                        IsBusy = false;
                        dlg.Hide();
                    }
                }
            }
            else
            {
                _dialogService.ShowToast($"Product can not be deleted in {SaleQuotation.Status.GetDescription()} transactions");
            }
        }
        /// <summary>
        /// Deletes an attachment on the server, and removes it from the local list only on 204 No
        /// Content. Any other status is reported as data in use. Arguments that are not Attachment
        /// objects are ignored.
        /// </summary>
        private async void OnDeleteAttachment(object obj)
        {
            using (var dialog = _dialogService.Loading("Loading"))
            {
                if (obj is Attachment attachment)
                {
                    dialog.Show();
                    var response = await _mediaAttachmentService.DeleteAttachment(attachment.Id);
                    if (response.StatusCode == HttpStatusCode.NoContent)
                    {
                        SaleQuotation.Attachments.Remove(attachment);
                        _dialogService.ShowToast("Attachment has been deleted successfully.");
                        // The attachment panel height follows the remaining count.
                        Height = SetHieghtRequest(SaleQuotation.Attachments.Count);
                    }
                    else
                    {
                        _dialogService.ShowToast("Unable to delete, data is in use.");
                    }
                    dialog.Hide();
                }
            }
        }
        /// <summary>
        /// Starts a platform download of the attachment document. The handler is removed before
        /// being added, so repeated taps leave at most one handler attached, and OnFileDownloaded
        /// removes itself after one event.
        /// </summary>
        private void OnDownload(object obj)
        {
            using (var dialog = _dialogService.Loading("Loading"))
            {
                if (obj is Attachment attachment)
                {
                    downloader.OnFileDownloaded -= OnFileDownloaded;
                    downloader.OnFileDownloaded += OnFileDownloaded;
                    // The URL is the server address, then api/{company}/{branch}/attachments/doc/,
                    // then the attachment id. The JWT from settings goes to the downloader along
                    // with the attachment's Name for the saved file.
                    downloader.DownloadFile(_settingsService.ServerAddressSetting + string.Format("api/{0}/{1}/attachments/doc/", _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting) + attachment.Id.ToString(), attachment.Name, _settingsService.JWTTokenSetting);
                }
            }
        }

        /// <summary>
        /// Downloads the quotation PDF, copies it into memory and hands it to the platform ISave
        /// service as "SaleQuotation-{Number}-{customer name}.pdf". A null stream only clears
        /// IsBusy.
        /// </summary>
        private async void OnPDFSaleQuotation()
        {
            using (var dialog = _dialogService.Loading("Loading"))
            {
           
                IsBusy = true;
                var Stream = await GetPdfStreamAsync();
                if (Stream == null)
                {
                    IsBusy = false;
                    return;
                }
                var memoryStream = new MemoryStream();
                StreamToMemoryStream.CopyStream(Stream, memoryStream);
                // Slashes in the customer name become hyphens, so "A/B" gives "A-B" and the name
                // cannot read as a folder path. SaleQuotation.Customer must be loaded for this
                // line.
                DependencyService.Get<ISave>().Save("SaleQuotation-" + SaleQuotation.Number + "-" + SaleQuotation.Customer.Name.Replace("/", "-") + ".pdf", "application/pdf", memoryStream);
                IsBusy = false;
            }
        }
        
        /// <summary>
        /// Builds the same PDF and file name as OnPDFSaleQuotation, but hands them to ISave.Send
        /// instead of Save.
        /// </summary>
        private async void OnSendSaleQuotation()
        {
            using (var dialog = _dialogService.Loading("Loading"))
            {
           
                IsBusy = true;
                var Stream = await GetPdfStreamAsync();
                if (Stream == null)
                {
                    IsBusy = false;
                    return;
                }
                var memoryStream = new MemoryStream();
                StreamToMemoryStream.CopyStream(Stream, memoryStream);
                DependencyService.Get<ISave>().Send("SaleQuotation-" + SaleQuotation.Number + "-" + SaleQuotation.Customer.Name.Replace("/", "-") + ".pdf", "application/pdf", memoryStream);
                IsBusy = false;
            }
        }
        
        /// <summary>
        /// Requests the PDF for the current Id, with the template id from settings appended to the
        /// query string. The relative URI is resolved against the shared client's base address, and
        /// ReadPdfStreamAsync turns the response into a stream or null.
        /// </summary>
        private async Task<Stream> GetPdfStreamAsync()
        {
            var Uri = new Uri(string.Format("/api/{0}/{1}/SaleQuotations/{2}/Pdf?templateId=", _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, SaleQuotation.Id) + _settingsService.SaleQuotationPdfTemplateId.ToString(), UriKind.Relative);
            var RequestMessage = new HttpRequestMessage(HttpMethod.Get, Uri);
            return await ReadPdfStreamAsync(client.SendAsync(RequestMessage));
        }
        /// <summary>
        /// Captures a photo, uploads it as an attachment of this quotation, and adds every
        /// attachment the server returns to the local list. A null file ends the method without an
        /// upload, and any exception becomes a toast.
        /// </summary>
        private async void OnPictureTake()
        {
            try
            {
                // Both a camera and photo-capture support are required before capturing.
                if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
                {
                    await _dialogService.ShowDialog("No Camera", ":( No camera available.", "OK");
                    return;
                }
                // The photo is saved to the album under the named directory, compressed to quality
                // 75 and limited to 2000 on its width and height. Capture starts with the front
                // camera.
                var file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
                {
                    Directory = "DorleFens",
                    SaveToAlbum = true,
                    CompressionQuality = 75,
                    CustomPhotoSize = 50,
                    PhotoSize = PhotoSize.MaxWidthHeight,
                    MaxWidthHeight = 2000,
                    DefaultCamera = CameraDevice.Front
                });

                if (file == null)
                    return;
                // The multipart part uses the bare file name taken from the local path.
                StreamPart streamPart = null;
                Stream fileStream = file.GetStream();
                streamPart = new StreamPart(fileStream, Path.GetFileName(file.Path));
                if (fileStream != null)
                {
                    using (var dialog = _dialogService.Loading("Loading"))
                    {
                        // Uploads are limited to 5242880 bytes, which is 5 x 1024 x 1024 and
                        // matches the 5 MB toast.
                        if (fileStream.Length <= 5242880)
                        {
                            // SourceId falls back to 0 when there is no quotation.
                            var response = await _mediaAttachmentService.AddAttachment(new Attachment { SourceId = SaleQuotation?.Id ?? 0, Source = "SaleQuotation", Files = new List<StreamPart> { streamPart } });
                            // Both Created and OK count as a successful upload.
                            if (response.StatusCode == HttpStatusCode.Created || response.StatusCode == HttpStatusCode.OK)
                            {

                                // Attachments can be null on a quotation that has none yet.
                                SaleQuotation.Attachments = SaleQuotation.Attachments ?? new ObservableCollection<Attachment>();
                                foreach (var responseItem in response.ModelList)
                                {
                                    // Each returned item becomes a local attachment named after
                                    // the last segment of its server Path.
                                    var attachment = new Attachment { Id = responseItem?.Id ?? 0, SourceId = SaleQuotation?.Id ?? null, Source = "SaleQuotation", Path = responseItem.Path, Name = Path.GetFileName(responseItem.Path) };
                                    SaleQuotation.Attachments.Add(attachment);
                                }
                                Height = SetHieghtRequest(SaleQuotation.Attachments.Count);
                            }
                        }
                        else
                        {
                            _dialogService.ShowToast("File is too large (max 5 MB).");
                        }
                    }
                }
                // Dispose of the Media Streams. It's a good practice and helps manage memory.
                // See this StackOverflow question: https://stackoverflow.com/questions/31528235/do-i-need-to-dispose-the-stream-in-this-scenario.
                file.Dispose();
            }
            catch (Exception ex)
            {
                // A storage-permission exception keeps its own message, so the user sees what to
                // grant. Any other error gets a generic toast.
                if (ex.Message.ToLower().Contains("storage permission(s) are required"))
                {
                    _dialogService.ShowToast(ex.Message);
                }
                else
                {
                    _dialogService.ShowToast("Unable to add the attachment.");
                }
            }          
        }

        /// <summary>
        /// Runs once per download: it first unsubscribes itself, then reports e.FileSaved as
        /// success or failure.
        /// </summary>
        private void OnFileDownloaded(object sender, DownloadEventArgs e)
        {
            downloader.OnFileDownloaded -= OnFileDownloaded;
            if (e.FileSaved)
                _dialogService.ShowToast("File downloaded.");
            else
                _dialogService.ShowToast("Error while downloading the file.");
        }

        /// <summary>
        /// Picks an existing photo at medium size and uploads it as OnPictureTake does. Here the
        /// file name is also sent as the attachment Name.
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
                var file = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions
                {
                    PhotoSize = PhotoSize.Medium
                });

                if (file == null)
                    return;
                StreamPart streamPart = null;
                Stream fileStream = file.GetStream();
                streamPart = new StreamPart(fileStream, Path.GetFileName(file.Path), null);
                if (streamPart != null)
                {
                    using (var dialog = _dialogService.Loading("Loading"))
                    {
                        // Same 5 MB limit as a captured photo.
                        if (fileStream.Length <= 5242880)
                        {
                            var response = await _mediaAttachmentService.AddAttachment(new Attachment { SourceId = SaleQuotation?.Id ?? 0, Name = Path.GetFileName(file.Path), Source = "SaleQuotation", Files = new List<StreamPart> { streamPart } });
                            if (response.StatusCode == HttpStatusCode.Created || response.StatusCode == HttpStatusCode.OK)
                            {
                                SaleQuotation.Attachments = SaleQuotation.Attachments ?? new ObservableCollection<Attachment>();
                                foreach (var responseItem in response.ModelList)
                                {
                                    var attachment = new Attachment { Id = responseItem?.Id ?? 0, SourceId = SaleQuotation?.Id ?? null, Source = "SaleQuotation", Path = responseItem.Path, Name = Path.GetFileName(responseItem.Path) };
                                    SaleQuotation.Attachments.Add(attachment);
                                }
                                Height = SetHieghtRequest(SaleQuotation.Attachments.Count);
                            }
                        }
                        else
                        {
                            _dialogService.ShowToast("File is too large (max 5 MB).");
                        }
                    }
                }
                // Dispose of the Media Streams. It's a good practice and helps manage memory.
                // See this StackOverflow question: https://stackoverflow.com/questions/31528235/do-i-need-to-dispose-the-stream-in-this-scenario.
                file.Dispose();
            }
            catch (Exception ex)
            {
                if (ex.Message.ToLower().Contains("storage permission(s) are required"))
                {
                    _dialogService.ShowToast(ex.Message);
                }
                else
                {
                    _dialogService.ShowToast("Unable to add the attachment.");
                }
            }          
        }

        /// <summary>
        /// Records which row was swiped so the delete command knows its target. A null argument
        /// resets the index to -1, which the delete refuses.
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

        public ICommand PercentChangeCommand => new Command(PercentChange);
        public ICommand ExchangeRateChangeCommand => new Command(ExchangeRateChange);
        public ICommand AmountChangeCommand => new Command(AmountChange);

        /// <summary>
        /// Recomputes the header discount and net from DiscountPercent without repricing line
        /// taxes. For example, a gross of 800 at 12.5 percent gives 800 / 100 * 12.5 = 100, and
        /// with a tax of 40 the net is 740. The first call after construction only clears flag.
        /// </summary>
        public void PercentChange()
        {
            if (flag == 0)
            {
                SaleQuotation.DiscountAmount = SaleQuotation.GrossAmount/ 100 * (SaleQuotation.DiscountPercent.HasValue ? SaleQuotation.DiscountPercent.Value : 0);
                if (ShowExchangeRate)
                {
                    SaleQuotation.NetInForgienCurrency = SaleQuotation.GrossAmount - (SaleQuotation.DiscountAmount.HasValue ? SaleQuotation.DiscountAmount.Value : 0) + SaleQuotation.TaxAmount;
                    SaleQuotation.NetAmount = SaleQuotation.NetInForgienCurrency * SaleQuotation.ExchangeRate;
                }
                else
                {
                    SaleQuotation.NetAmount = SaleQuotation.GrossAmount - (SaleQuotation.DiscountAmount.HasValue ? SaleQuotation.DiscountAmount.Value : 0) + SaleQuotation.TaxAmount;
                }
            }
            // Placed after the calculation, so the call that clears flag does not itself
            // recompute.
            if (flag == 1)
            {
                flag = 0;
            }
        }

        /// <summary>
        /// Recomputes the net from a typed DiscountAmount, reading null as 0, and leaves
        /// DiscountPercent unchanged. For example, gross 800, discount 60 and tax 40 give 780,
        /// which is then multiplied by ExchangeRate in a foreign currency.
        /// </summary>
        public void AmountChange()
        {
            decimal? discountAmount = (SaleQuotation.DiscountAmount.HasValue ? SaleQuotation.DiscountAmount.Value : 0);

            if (ShowExchangeRate)
            {
                SaleQuotation.NetInForgienCurrency = SaleQuotation.GrossAmount - (discountAmount.HasValue ? discountAmount.Value : 0) + SaleQuotation.TaxAmount;
                SaleQuotation.NetAmount = SaleQuotation.NetInForgienCurrency * SaleQuotation.ExchangeRate;
            }
            else
            {
                SaleQuotation.NetAmount = SaleQuotation.GrossAmount - (discountAmount.HasValue ? discountAmount.Value : 0) + SaleQuotation.TaxAmount;
            }
        }

        /// <summary>
        /// A new rate changes the home net, so every total is recomputed.
        /// </summary>
        public void ExchangeRateChange()
        {
            CalculateTotalAmount();
        }

        public ICommand CustomerChangeCommand => new Command<Syncfusion.SfAutoComplete.XForms.SelectionChangedEventArgs>(OnCustomerChange);
        /// <summary>
        /// Empty autocomplete text clears the customer. The SelectedCustomer setter then leaves the
        /// quotation's customer id, lines and discount as they were.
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
        /// Each typed value re-queries customers filtered by that text and replaces the suggestion
        /// list. A null response leaves CustomerList null.
        /// </summary>
        private async void OnCustomerValueChange(Syncfusion.SfAutoComplete.XForms.ValueChangedEventArgs e)
        {
            var response = await _customerService.GetAllCustomers(null, e?.Value);
            CustomerList = response?.ModelList.ToObservableCollection();
        }

        /// <summary>
        /// Clearing the combo text clears the master group and its id on the quotation.
        /// </summary>
        private void OnMasterGroupChange(Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            if (e.Value == "")
            {
                SelectedMasterGroup = null;
            }
        }

        /// <summary>
        /// Clearing the combo text clears the series on the quotation.
        /// </summary>
        private void OnSeriesChange(Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            if (e.Value == "")
            {
                SelectedSeries = null;
            }
        }

        /// <summary>
        /// Leaves the form without saving anything.
        /// </summary>
        private async void OnCancelSaleQuotation()
        {
            using (var dialog = _dialogService.Loading("Loading"))
            {
                await _navigationService.NavigateBackAsync();
            }
        }

        /// <summary>
        /// Opens the detail page for a tapped line, or for a new line when called with null, and
        /// waits for that page to send the edited line back. Only rows whose ItemType text is
        /// "Record" react, and only while the form is editable.
        /// </summary>
        private async void OnSaleQuotationDetail(Syncfusion.ListView.XForms.ItemTappedEventArgs saleQuotationDetail)
        {
            if ((saleQuotationDetail == null || saleQuotationDetail.ItemType.ToString() == "Record") && IsEnabled)
            {
                using (var dialog = _dialogService.Loading("Loading"))
                {
                
                    dialog.Show();

                    IsBusy = true;
                    SaleQuotationDetail selectedProduct = (SaleQuotationDetail)saleQuotationDetail?.ItemData;
                    selectedProduct = selectedProduct == null ? null : selectedProduct;
                    // The detail page receives the line (null for a new one), the exchange rate
                    // with any value not above 0 replaced by 1, the currency id, and the customer
                    // id, which is null until a customer is chosen.
                    var OtherData = new Tuple<SaleQuotationDetail, decimal?, int, int?>(selectedProduct, SaleQuotation?.ExchangeRate > 0 ? SaleQuotation?.ExchangeRate : 1, SaleQuotation.CurrencyId, SaleQuotation?.CustomerId > 0 ? SaleQuotation?.CustomerId : null);
                    await _navigationService.NavigateToAsync<SaleQuotationDetailFormViewModel>(OtherData);
                    // The subscription is made after navigation completes. The handler
                    // unsubscribes on its first message, so one opened page delivers at most one
                    // line.
                    MessagingCenter.Subscribe<SaleQuotationDetailFormViewModel, SaleQuotationDetail>(this, MessagingConstants.UpdateSaleQuotationDetailList, async (sender, arg) =>
                    {
                        MessagingCenter.Unsubscribe<SaleQuotationDetailFormViewModel, SaleQuotationDetail>(this, MessagingConstants.UpdateSaleQuotationDetailList);
                        await _navigationService.NavigateBackAsync();
                        // Lines are matched by GUID, so an edited line replaces its old copy,
                        // while a new line is added at the end.
                        var saleDetail = SaleQuotation.SaleQuotationDetails?.ToList()?.Find(a => a.SaleQuotationDetialGUID == arg.SaleQuotationDetialGUID);
                        if (saleDetail != null)
                        {
                            SaleQuotation.SaleQuotationDetails.Remove(saleDetail);
                        }
                        // The display quantity uses 2 decimals for fractional units and none
                        // otherwise. For example, 2.456 with symbol kg gives "2.46 kg", and 3 with
                        // pcs gives "3 pcs".
                        arg.MyQuantity = decimal.Round(arg.Quantity.HasValue ? arg.Quantity.Value: 0, arg.Product.FractionalUnit ? 2:0).ToString() +" "+arg.Product.Symbol;
                        SaleQuotation.SaleQuotationDetails.Add(arg);
                        SaleQuotationDetailButtonBorderColor = SaleQuotation.SaleQuotationDetails.Any() ? "#4cc4ff" : "Red";
                        // Totals follow the changed line list.
                        CalculateTotalAmount();
                    });
                    IsBusy = false;
                    dialog.Hide();
                }
            }
        }
        /// <summary>
        /// Validates the master group, the form and the lines, then sends the quotation with the
        /// service call chosen by the action and the Id, and on success runs the after-save step
        /// for that action. A missing required master group sets MasterGroupValidateToggle and
        /// stops. Invalid data or an empty line list only updates the detail button colour. Server
        /// failures show ResponseError or the joined Errors.
        /// </summary>
        private async void OnSave(string action)
        {

            using (var dialog = _dialogService.Loading("Loading"))
            {
                dialog.Show();
                IsBusy = true;
                bool isValidDetail = false;
                // Reset here so the master-group warning shows only when this attempt fails it.
                MasterGroupValidateToggle = false;
                // Runs before the form check, so every invalid line is marked even when the header
                // also fails.
                isValidDetail = ValidateSaleQuotationDetail();
                // When the currency matches the home code or is unset, the ExchangeRate selector
                // is passed to ValidateProperties. A foreign currency validates the full set.
                bool isValidForm = (CurrencyCode == SaleQuotation?.Currency?.Code || SaleQuotation?.Currency?.Code == null) ? SaleQuotation.ValidateProperties(x => x.ExchangeRate) : SaleQuotation.ValidateProperties();
                if (MasterGroupEnable && IsMasterGroupRequired && !SaleQuotation.MasterGroupId.HasValue)
                {
                    MasterGroupValidateToggle = true;
                    dialog.Hide();
                    IsBusy = false;
                }
                else if (isValidForm && isValidDetail && SaleQuotation.SaleQuotationDetails.Any())
                {
                    // Home-currency quotations are always sent with rate 1.
                    SaleQuotation.ExchangeRate = ShowExchangeRate ? SaleQuotation.ExchangeRate : 1;
                    ResponseModel<SaleQuotation> response = new ResponseModel<SaleQuotation>();
                    // The three plain save actions send the same request, edit for an existing Id
                    // and add otherwise. They differ only in what follows a successful save.
                    switch (action)
                    {
						case "SaveAndClose":
							if (SaleQuotation.Id > 0)
							{
								response = await _saleQuotationService.EditSaleQuotation(SaleQuotation);
							}
							else
							{
								response = await _saleQuotationService.AddSaleQuotation(SaleQuotation);
							}
							break;

						case "SaveAndNew":
							if (SaleQuotation.Id > 0)
							{
								response = await _saleQuotationService.EditSaleQuotation(SaleQuotation);
							}
							else
							{
								response = await _saleQuotationService.AddSaleQuotation(SaleQuotation);
							}
							break;

						case "SaveAndContinue":
							if (SaleQuotation.Id > 0)
							{
								response = await _saleQuotationService.EditSaleQuotation(SaleQuotation);
							}
							else
							{
								response = await _saleQuotationService.AddSaleQuotation(SaleQuotation);
							}
							break;

						// SaveAndApprove uses the approve variants of edit and add.
						case "SaveAndApprove":
                        if (SaleQuotation.Id > 0)
                        {
                            response = await _saleQuotationService.UpdateAndApproveSaleQuotation(SaleQuotation);
                        }
                        else
                        {
                            response = await _saleQuotationService.AddAndApproveSaleQuotation(SaleQuotation);
                        }
                       break;

                    // Revise always sends the existing quotation to the revise call.
                    case "Revise":
                        response = await _saleQuotationService.ReviseSaleQuotation(SaleQuotation);
                        break;
                    }
                    if (response.StatusCode == HttpStatusCode.Created || response.StatusCode == HttpStatusCode.OK)
                    {
                       
                        IsBusy = false;
						switch (action)
						{
							case "SaveAndClose":
								// The message name uses the Id from before the save, so a new
								// quotation is announced as added, carrying the server's model.
								MessagingCenter.Send(this, (SaleQuotation.Id <= 0 ? "AddSaleQuotation" : "UpdateSaleQuotation"), response?.Model);
								await _navigationService.NavigateBackAsync();
								break;

							case "SaveAndNew":
                                MessagingCenter.Send(this, (SaleQuotation.Id <= 0 ? "AddSaleQuotation" : "UpdateSaleQuotation"), response?.Model);
                                // The old details collection is cleared and then passed into the
                                // new quotation, because the initializer reads SaleQuotation
                                // before the property is replaced. The form continues with the
                                // same collection, now empty.
                                SaleQuotation.SaleQuotationDetails.Clear();
                                SaleQuotation = new SaleQuotation { Date = DateTime.Now.Date, ExpiryDate = DateTime.Now.Date.AddDays(30), CurrencyCode = _settingsService.CurrencyCodeSetting, ExchangeRate = 1, SaleQuotationDetails = SaleQuotation.SaleQuotationDetails ?? new ObservableCollection<SaleQuotationDetail>() };
                                // Clearing the selections here changes no quotation data: a null
                                // customer skips the setter's work, and a null master group only
                                // nulls the id.
                                SelectedCustomer = null;
                                SelectedMasterGroup = null;
                                ShowExchangeRate = false;
                                // RefreshData sets the default currency and terms on the fresh
                                // quotation.
                                RefreshData();
								Height = 0;
                                ShowActionButtons();
                                break;

                            case "SaveAndContinue":
								MessagingCenter.Send(this, (SaleQuotation.Id <= 0 ? "AddSaleQuotation" : "UpdateSaleQuotation"), response?.Model);
								// The form stays open in edit mode on the server's copy, but keeps
								// the Date and ExpiryDate shown before saving.
								PageTitle = "Edit Sale Quotation";
								var date = SaleQuotation.Date;
								var expirydate = SaleQuotation.ExpiryDate;
								SaleQuotation = response.Model;
								SaleQuotation.Date = date;
								SaleQuotation.ExpiryDate = expirydate;
								foreach (var saleQuotationDetailItem in SaleQuotation.SaleQuotationDetails)
								{
									// Each pass overwrites IsValidForm, so after the loop it
									// reflects the last line, true when that line's Taxes list
									// exists.
									IsValidForm = saleQuotationDetailItem.Taxes == null ? false : true;
									saleQuotationDetailItem.MyQuantity = decimal.Round(saleQuotationDetailItem.Quantity.HasValue ? saleQuotationDetailItem.Quantity.Value : 0, saleQuotationDetailItem.Product.FractionalUnit ? 2 : 0).ToString() + " " + saleQuotationDetailItem.Product.Symbol;
								}
								SaleQuotation.ExchangeRateMessage = $"1 {SaleQuotation.Currency?.Code} = {Math.Round(SaleQuotation.ExchangeRate, 2)} {CurrencyCode}";
								// Server totals are recomputed locally, and the buttons follow the
								// status of the saved quotation.
								CalculateTotalAmount();
								ShowActionButtons();
								break;
							case "SaveAndApprove":
								MessagingCenter.Send(this, (SaleQuotation.Id <= 0 ? "AddSaleQuotation" : "UpdateSaleQuotation"), response?.Model);
								await _navigationService.NavigateBackAsync();
								break;

                            case "Revise":
                                // Revise announces the server model under its own message name
                                // before returning.
                                MessagingCenter.Send(this, "ReviseSaleQuotation", response == null ? null : response.Model);
                                await _navigationService.NavigateBackAsync();
                                break;
                        }

                        dialog.Hide();
                    }
                    else
                    {
                        dialog.Hide();
                        IsBusy = false;
                        if (response.ResponseError != null || response.Errors != null)
                            _dialogService.ShowToast(response.ResponseError ?? String.Join(",", response.Errors?.ToList()));
                    }
                }
                else
                {
                    // A red border when the list is empty signals that lines are missing.
                    SaleQuotationDetailButtonBorderColor = SaleQuotation.SaleQuotationDetails.Any() ? "#4cc4ff" : "Red";
                    dialog.Hide();
                    IsBusy = false;
                }
            }
        }

        /// <summary>
        /// Marks every invalid line instead of stopping at the first. All markers are reset first,
        /// so lines fixed since the last attempt lose their red border. An empty list counts as
        /// valid here, and OnSave checks emptiness separately.
        /// </summary>
        bool ValidateSaleQuotationDetail()
        {

            bool result = true;
            foreach (var item in SaleQuotation.SaleQuotationDetails)
            {
                item.BorderColor = "Transparent";
                item.DisplayError = false;

                if (!item.ValidateProperties())
                {
                    item.BorderColor = "Red";
                    item.DisplayError = true;
                    result = false;
                }
            }
            return result;
        }

        /// <summary>
        /// Turns the form into a new, unsaved quotation filled from the current one, after a
        /// one-second wait before the loading dialog shows. The copy gets today's date, a 30-day
        /// expiry, the home currency code and rate 1, and Populate copies the rest using the
        /// product list. The form becomes editable with a changeable customer, the series list is
        /// reloaded, and totals and buttons are recomputed.
        /// </summary>
        private async void OnCopySaleQuotation()
        {
            Acr.UserDialogs.IProgressDialog dialog = _dialogService.Loading("Loading");
            await Task.Delay(1000);
            dialog.Show();
            IsBusy = false;
            PageTitle = "Add Sale Quotation";
            
            SaleQuotation saleQuotation = new SaleQuotation();
            saleQuotation.Date = DateTime.Now.Date;
            saleQuotation.ExpiryDate = DateTime.Now.Date.AddDays(30);
            saleQuotation.CurrencyCode = _settingsService.CurrencyCodeSetting;
            saleQuotation.ExchangeRate = 1;

            var productResponseModel = new List<Product>();
            var productResponse = await _productService.GetProducts();
            productResponseModel = productResponse?.ModelList?.ToList();
            // Populate receives the current quotation as its source along with the product list. A
            // failed product request passes null.
            saleQuotation.Populate(SaleQuotation, productResponseModel);
            // Assigning the copy runs ShowActionButtons for it.
            SaleQuotation = saleQuotation;
            
            IsEnabled = true;
            
            IsCustomerEnabled = true;
            SaleQuotation.ExchangeRateMessage = $"1 {SaleQuotation.Currency?.Code} = {decimal.Round(SaleQuotation.ExchangeRate, 2)} {CurrencyCode}";
            var series = await _saleQuotationService.GetSeries();
            SeriesList = series?.ModelList;
            SaleQuotation.SaleQuotationDetails = SaleQuotation.SaleQuotationDetails ?? new ObservableCollection<SaleQuotationDetail>();
            foreach (var SaleQuotationDetailItem in SaleQuotation.SaleQuotationDetails)
            {
                IsValidForm = SaleQuotationDetailItem.Taxes == null ? false : true;
                SaleQuotationDetailItem.MyQuantity = decimal.Round(SaleQuotationDetailItem.Quantity.HasValue ? SaleQuotationDetailItem.Quantity.Value : 0, SaleQuotationDetailItem.Product.FractionalUnit ? 2 : 0).ToString() + " " + SaleQuotationDetailItem.Product.Symbol;
            }
            // The copy starts with no attachment panel height.
            Height = 0;
            CalculateTotalAmount();
            ShowActionButtons();
            dialog.Hide();
        }

		/// <summary>
		/// Reloads the quotation from the server and switches the form into revise mode: lines are
		/// editable, the customer is locked, and only the revise action stays visible. The
		/// one-second wait comes before the loading dialog shows.
		/// </summary>
		private async void OnOpenReviseSaleQuotation()
		{
			Acr.UserDialogs.IProgressDialog dialog = _dialogService.Loading("Loading");
			await Task.Delay(1000);
			dialog.Show();
			IsBusy = false;
            PageTitle = "Revise Sale Quotation";
            IsEnabled = true;
            IsCustomerEnabled = false;
            var response = await _saleQuotationService.GetSaleQuotation(SaleQuotation.Id);
            // The assignment runs ShowActionButtons, so the flags below must follow it to override
            // what the status alone would show.
            SaleQuotation = response?.Model;
            ShowSaveButton = false;
            ShowPendingOptionButton = false;
            ShowOptionButton = false;
            ShowCopyPrintButton = false;
            ShowOpenReviseButton = false;
            ShowAcceptedButton = false;
            ShowDeclinedButton = false;
            ShowCreateInvoiceButton = false;
            ShowCreateOrderButton = false;
            ShowCreateDeliveryButton = false;
            // ShowReviseButton makes OnDisplayActionSheetCommand offer only Revise, which saves
            // through OnSave("Revise").
            ShowReviseButton = true;
            foreach (var SaleQuotationDetailItem in SaleQuotation.SaleQuotationDetails)
            {
                IsValidForm = SaleQuotationDetailItem.Taxes == null ? false : true;
                SaleQuotationDetailItem.MyQuantity = decimal.Round(SaleQuotationDetailItem.Quantity.HasValue ? SaleQuotationDetailItem.Quantity.Value : 0, SaleQuotationDetailItem.Product.FractionalUnit ? 2 : 0).ToString() + " " + SaleQuotationDetailItem.Product.Symbol;
                // Each line's DiscountAmount is rebuilt from its gross-level discounts, as
                // CalculateTotalAmount would do, without recomputing the header totals.
                SaleQuotationDetailItem.DiscountAmount = SaleQuotationDetailItem.Discounts.Count > 0 ? SaleQuotationDetailItem.Discounts.Where(d => d.AppliedOn == DiscountAppliedOn.GrossAmount).Sum(t => t.DiscountAmount) : 0;

            }
            SaleQuotation.ExchangeRateMessage = $"1 {SaleQuotation.Currency?.Code} = {Math.Round(SaleQuotation.ExchangeRate, 2)} {CurrencyCode}";
            dialog.Hide();
        }

        /// <summary>
        /// Asks the server to approve this quotation by Id. On Created or OK it sets the local
        /// status, announces the quotation and navigates back. Otherwise it shows the error text.
        /// </summary>
        private async void OnMarkAsApproved()
        {
            Acr.UserDialogs.IProgressDialog dialog = _dialogService.Loading("Loading");
            dialog.Show();
            var responseModel = await _saleQuotationService.MarkAsApprovedSaleQuotation(SaleQuotation.Id);
            if (responseModel.StatusCode == HttpStatusCode.Created || responseModel.StatusCode == HttpStatusCode.OK)
            {

                IsBusy = false;
                SaleQuotation.Status = SaleQuotationStatus.Approved;
                // Approved, Pending, Accepted and Declined all send the message name
                // "MarkAsPendingSaleQuotation". Only Void uses its own name.
                MessagingCenter.Send(this, "MarkAsPendingSaleQuotation", SaleQuotation);
                await _navigationService.NavigateBackAsync();
                dialog.Hide();
            }
            else
            {
                dialog.Hide();
                IsBusy = false;
                if (responseModel.ResponseError != null || responseModel.Errors != null)
                    _dialogService.ShowToast(responseModel.ResponseError ?? String.Join(",", responseModel.Errors?.ToList()));
            }
        }

        /// <summary>
        /// Works like OnMarkAsApproved, but calls the pending endpoint and sets the status to
        /// Pending.
        /// </summary>
        private async void OnMarkAsPending()
        {
            Acr.UserDialogs.IProgressDialog dialog = _dialogService.Loading("Loading");
            dialog.Show();
            var responseModel = await _saleQuotationService.MarkAsPendingSaleQuotation(SaleQuotation.Id);
            if (responseModel.StatusCode == HttpStatusCode.Created || responseModel.StatusCode == HttpStatusCode.OK)
            {

                IsBusy = false;
                SaleQuotation.Status = SaleQuotationStatus.Pending;
                MessagingCenter.Send(this, "MarkAsPendingSaleQuotation", SaleQuotation);
                await _navigationService.NavigateBackAsync();
                dialog.Hide();
            }
            else
            {
                dialog.Hide();
                IsBusy = false;
                if (responseModel.ResponseError != null || responseModel.Errors != null)
                    _dialogService.ShowToast(responseModel.ResponseError ?? String.Join(",", responseModel.Errors?.ToList()));
            }
        }

        /// <summary>
        /// Works like OnMarkAsApproved, but calls the accepted endpoint and sets the status to
        /// Accepted.
        /// </summary>
        private async void OnMarkAsAccepted()
        {
            Acr.UserDialogs.IProgressDialog dialog = _dialogService.Loading("Loading");
            dialog.Show();
            var responseModel = await _saleQuotationService.MarkAsAcceptedSaleQuotation(SaleQuotation.Id);
            if (responseModel.StatusCode == HttpStatusCode.Created || responseModel.StatusCode == HttpStatusCode.OK)
            {

                IsBusy = false;
                SaleQuotation.Status = SaleQuotationStatus.Accepted;
                MessagingCenter.Send(this, "MarkAsPendingSaleQuotation", SaleQuotation);
                await _navigationService.NavigateBackAsync();
                dialog.Hide();
            }
            else
            {
                dialog.Hide();
                IsBusy = false;
                if (responseModel.ResponseError != null || responseModel.Errors != null)
                    _dialogService.ShowToast(responseModel.ResponseError ?? String.Join(",", responseModel.Errors?.ToList()));
            }
        }

        /// <summary>
        /// Works like OnMarkAsApproved, but calls the declined endpoint and sets the status to
        /// Declined.
        /// </summary>
        private async void OnMarkAsDeclined()
        {
            Acr.UserDialogs.IProgressDialog dialog = _dialogService.Loading("Loading");
            dialog.Show();
            var responseModel = await _saleQuotationService.MarkAsDeclinedSaleQuotation(SaleQuotation.Id);
            if (responseModel.StatusCode == HttpStatusCode.Created || responseModel.StatusCode == HttpStatusCode.OK)
            {

                IsBusy = false;
                SaleQuotation.Status = SaleQuotationStatus.Declined;
                MessagingCenter.Send(this, "MarkAsPendingSaleQuotation", SaleQuotation);
                await _navigationService.NavigateBackAsync();
                dialog.Hide();
            }
            else
            {
                dialog.Hide();
                IsBusy = false;
                if (responseModel.ResponseError != null || responseModel.Errors != null)
                    _dialogService.ShowToast(responseModel.ResponseError ?? String.Join(",", responseModel.Errors?.ToList()));
            }
        }

        /// <summary>
        /// Works like OnMarkAsApproved, but calls the void endpoint, sets the status to Void, and
        /// announces under the void message name.
        /// </summary>
        private async void OnMarkAsVoid()
        {
            Acr.UserDialogs.IProgressDialog dialog = _dialogService.Loading("Loading");
            dialog.Show();
            var responseModel = await _saleQuotationService.MarkAsVoidSaleQuotation(SaleQuotation.Id);
            if (responseModel.StatusCode == HttpStatusCode.Created || responseModel.StatusCode == HttpStatusCode.OK)
            {

                IsBusy = false;
                SaleQuotation.Status = SaleQuotationStatus.Void;
                MessagingCenter.Send(this, "MarkAsVoidSaleQuotation", SaleQuotation);
                await _navigationService.NavigateBackAsync();
                dialog.Hide();
            }
            else
            {
                dialog.Hide();
                IsBusy = false;
                if (responseModel.ResponseError != null || responseModel.Errors != null)
                    _dialogService.ShowToast(responseModel.ResponseError ?? String.Join(",", responseModel.Errors?.ToList()));
            }
        }

        /// <summary>
        /// Has the server build a sale order from this quotation, announces the new order, and
        /// opens the order form with it. The local quotation status is not changed here.
        /// </summary>
        private async void OnCreateSaleOrder()
        {
            Acr.UserDialogs.IProgressDialog dialog = _dialogService.Loading("Loading");
            dialog.Show();
            var responseModel = await _saleQuotationService.CreateSalesOrderFromQuotation(SaleQuotation.Id);
            if (responseModel.StatusCode == HttpStatusCode.Created || responseModel.StatusCode == HttpStatusCode.OK)
            {
                MessagingCenter.Send(this, "CreateSalesOrderFromQuotation", responseModel?.Model);
                await _navigationService.NavigateToAsync<SaleOrderFormViewModel>(responseModel?.Model);
                IsBusy = false;
                dialog.Hide();
            }
            else
            {
                dialog.Hide();
                IsBusy = false;
                if (responseModel.ResponseError != null || responseModel.Errors != null)
                    _dialogService.ShowToast(responseModel.ResponseError ?? String.Join(",", responseModel.Errors?.ToList()));
            }
        }
        /// <summary>
        /// Same flow as OnCreateSaleOrder, but for a sale invoice and its form.
        /// </summary>
        private async void OnCreateSaleInvoice()
        {
            Acr.UserDialogs.IProgressDialog dialog = _dialogService.Loading("Loading");
            dialog.Show();
            var responseModel = await _saleQuotationService.CreateSalesInvoiceFromQuotation(SaleQuotation.Id);
            if (responseModel.StatusCode == HttpStatusCode.Created || responseModel.StatusCode == HttpStatusCode.OK)
            {
                MessagingCenter.Send(this, "CreateSalesInvoiceFromQuotation", responseModel?.Model);
                await _navigationService.NavigateToAsync<SaleInvoiceFormViewModel>(responseModel?.Model);
                IsBusy = false;
                dialog.Hide();
            }
            else
            {
                dialog.Hide();
                IsBusy = false;
                if (responseModel.ResponseError != null || responseModel.Errors != null)
                    _dialogService.ShowToast(responseModel.ResponseError ?? String.Join(",", responseModel.Errors?.ToList()));
            }
        }
        /// <summary>
        /// Same flow as OnCreateSaleOrder, but for a sale delivery and its form.
        /// </summary>
        private async void OnCreateSaleDelivery()
        {
            Acr.UserDialogs.IProgressDialog dialog = _dialogService.Loading("Loading");
            dialog.Show();
            var responseModel = await _saleQuotationService.CreateSalesDeliveryFromQuotation(SaleQuotation.Id);
            if (responseModel.StatusCode == HttpStatusCode.Created || responseModel.StatusCode == HttpStatusCode.OK)
            {
                MessagingCenter.Send(this, "CreateSalesDeliveryFromQuotation", responseModel?.Model);
                await _navigationService.NavigateToAsync<SaleDeliveryFormViewModel>(responseModel?.Model);
                IsBusy = false;
                dialog.Hide();
            }
            else
            {
                dialog.Hide();
                IsBusy = false;
                if (responseModel.ResponseError != null || responseModel.Errors != null)
                    _dialogService.ShowToast(responseModel.ResponseError ?? String.Join(",", responseModel.Errors?.ToList()));
            }
        }
        /// <summary>
        /// Loads customers, currencies, series and, when enabled, master groups. It then either
        /// opens an existing quotation passed in data or prepares the new one built in the
        /// constructor. Editing refetches the quotation by Id, falls back to the passed object when
        /// the request returns nothing, and restores the pickers, the read-only state and the
        /// display values.
        /// </summary>
        public override async Task InitializeAsync(object data)
        {
            using (var dialog = _dialogService.Loading("Loading"))
            {
                PageTitle = "Add Sale Quotation";
                IsEnabled = true;
                IsCustomerEnabled = true;
                Height = 0;
                var customersResponse = await _customerService.GetAllCustomers(null, null);
                CustomerList = customersResponse?.ModelList.ToObservableCollection();
                var currencyResponse = await _currencyService.GetAllCurrency();
                CurrencyList = currencyResponse?.ModelList;
                var series = await _saleQuotationService.GetSeries();
                SeriesList = series?.ModelList;
                if (MasterGroupEnable)
                {
                    var masterGroupsResponse = await _masterGroupService.GetAllMasterGroup();
                    MasterGroupsList = masterGroupsResponse?.ModelList;
                }
                if (data != null)
                {
                    PageTitle = "Edit Sale Quotation";
                    var response = await _saleQuotationService.GetSaleQuotation(((SaleQuotation)data).Id);
                    SaleQuotation = response?.Model ?? (SaleQuotation)data;
                    // A customer missing from the loaded list is added as a stub built from the
                    // quotation's own customer, so the picker can show it.
                    if (CustomerList?.Any(a => a.Id == SaleQuotation?.CustomerId) != true)
                    {
                        CustomerList.Add(new Customer { Id = SaleQuotation.CustomerId, CurrencyCode = SaleQuotation.Customer.CurrencyCode, CurrencySymbol = SaleQuotation.Customer.CurrencySymbol, Name = SaleQuotation.Customer.Name });
                    }
                    // Because CustomerId already matches, the setter keeps the stored discount and
                    // clears nothing, but it still re-picks the currency and the exchange display.
                    SelectedCustomer = CustomerList?.FirstOrDefault(a => a.Id == SaleQuotation?.CustomerId);
                    // These status checks rely on enum order: any status after Pending gets the
                    // plain view title, and Approved or later is read-only.
                    if (SaleQuotation.Status > SaleQuotationStatus.Pending)
                    {
                        PageTitle = "Sale Quotation";
                    }
                    if (SaleQuotation.Status >= SaleQuotationStatus.Approved)
                    {
                        IsEnabled = false;
                        IsCustomerEnabled = false;
                    }
                    if (SaleQuotation?.CurrencyId != null)
                    {
                        // The currency is re-selected by id, which overrides the customer-code
                        // match made by the SelectedCustomer setter.
                        SelectedCurrency = CurrencyList?.Find(a => a.Id == SaleQuotation?.CurrencyId);
                    }
                    if (MasterGroupEnable && SaleQuotation?.MasterGroupId != null)
                    {
                        // Searched only when master groups were loaded above.
                        SelectedMasterGroup = MasterGroupsList.Find(a => a.Id == SaleQuotation?.MasterGroupId);
                    }
                    // A foreign quotation's stored NetAmount is treated as the foreign figure and
                    // converted to the home value, as CalculateTotalAmount would do.
                    if (ShowExchangeRate)
                    {
                        SaleQuotation.NetInForgienCurrency = SaleQuotation.NetAmount;
                        SaleQuotation.NetAmount = SaleQuotation.NetInForgienCurrency * SaleQuotation.ExchangeRate;
                    }
                    // Line display values are rebuilt as after SaveAndContinue, and each line's
                    // DiscountAmount is rebuilt from its gross-level discounts.
                    foreach (var SaleQuotationDetailItem in SaleQuotation.SaleQuotationDetails)
                    {
                        IsValidForm = SaleQuotationDetailItem.Taxes == null ? false : true;
                        SaleQuotationDetailItem.MyQuantity = decimal.Round(SaleQuotationDetailItem.Quantity.HasValue ? SaleQuotationDetailItem.Quantity.Value : 0, SaleQuotationDetailItem.Product.FractionalUnit ? 2 : 0).ToString() + " " + SaleQuotationDetailItem.Product.Symbol;
                        SaleQuotationDetailItem.DiscountAmount = SaleQuotationDetailItem.Discounts.Count > 0 ? SaleQuotationDetailItem.Discounts.Where(d => d.AppliedOn == DiscountAppliedOn.GrossAmount).Sum(t => t.DiscountAmount) : 0;
                    }
                    // A quotation kept from the list has no attachment list, which counts as none.
                    Height = SetHieghtRequest(SaleQuotation.Attachments?.Count ?? 0);
                }
                else
                {
                    // For a new quotation, only the default currency and terms are applied.
                    RefreshData();
                }
            }
        }

        /// <summary>
        /// Fills defaults on the current quotation. A currency id of 0 becomes the settings
        /// currency, and with multi-currency off both the picker and the id are forced to
        /// CurrencyId. Terms are replaced with SaleQuotationsTerms, and a details collection is
        /// ensured.
        /// </summary>
        private void RefreshData()
		{
			SaleQuotation.CurrencyId = SaleQuotation.CurrencyId == 0 ? _settingsService.CurrencyIdSetting : SaleQuotation.CurrencyId;
			SelectedCurrency = CurrencyList?.Find(a => a.Id == SaleQuotation?.CurrencyId);
            if (MultiCurrencyEnable == false)
            {
                SelectedCurrency = CurrencyList?.Find(a => a.Id == CurrencyId);
                SaleQuotation.CurrencyId = CurrencyId;
            }
			SaleQuotation.Terms = SaleQuotationsTerms;
			SaleQuotation.SaleQuotationDetails = SaleQuotation.SaleQuotationDetails ?? new ObservableCollection<SaleQuotationDetail>();
		}

		/// <summary>
		/// Builds a relative GET for the attachment document under
		/// api/{company}/{branch}/attachments/doc/{id} and starts it on the shared client.
		/// </summary>
		private void GetImageStream(Attachment item)
        {
            var Uri = new Uri(string.Format("/api/{0}/{1}/attachments/doc/", _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting) + item.Id.ToString(), UriKind.Relative);
            var RequestMessage = new HttpRequestMessage(HttpMethod.Get, Uri);
            var responsestream = client.SendAsync(RequestMessage);
        }

        /// <summary>
        /// Lets the user choose between taking a photo and picking an existing one. The chosen
        /// handler is async void, so it runs on without being awaited here.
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
            }
        }
        /// <summary>
        /// Offers download or delete for the tapped attachment. Both handlers act only when obj is
        /// an Attachment.
        /// </summary>
        private async void OnAttachmentOptions(object obj)
        {
            var action = await Application.Current.MainPage.DisplayActionSheet("Attachments", "Cancel", null, "Download", "Delete");
            switch (action)
            {
                case "Download":
                    OnDownload(obj);
                    break;
                case "Delete":
                    OnDeleteAttachment(obj);
                    break;
            }
        }
        #endregion
    }
}
