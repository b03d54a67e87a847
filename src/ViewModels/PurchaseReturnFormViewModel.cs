/*
 * Backs a mobile form for creating, editing, approving, revising, voiding and copying a purchase
 * return, keeping the whole document in PurchaseReturn and recomputing its amounts on the device.
 * InitializeAsync loads vendors, currencies, series and, when enabled, master groups, then either
 * fetches an existing return or prepares a new one. Every assignment to PurchaseReturn re-derives
 * the visible action buttons from its Id and Status. Line edits happen in a separate detail form
 * that reports back through MessagingCenter, after which CalculateTotalAmount rebuilds line and
 * header totals. The save, approve and revise handlers share one validation sequence, call the
 * purchase return service, broadcast the result through MessagingCenter, and on an out-of-stock
 * reply open a popup whose accept command retries with AllowOutOfStock set.
 */
using Acr.UserDialogs;
using Newtonsoft.Json;
using Refit;
using LorroTix.Constants;
using LorroTix.Enumerations;
using LorroTix.Extensions;
using LorroTix.Models;
using LorroTix.Services;
using LorroTix.Services.Interface;
using LorroTix.ViewModels.Base;
using Syncfusion.ListView.XForms;
using Syncfusion.SfAutoComplete.XForms;
using Syncfusion.XForms.ComboBox;
using Syncfusion.XForms.PopupLayout;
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

namespace LorroTix.ViewModels
{
    /// <summary>
    /// Most form state lives in PurchaseReturn and in flags such as IsEnabled, ShowEntry and the
    /// Show...Button properties, which this class sets but does not declare. Almost every handler
    /// reads PurchaseReturn, and several replace it outright.
    /// </summary>
    internal class PurchaseReturnFormViewModel : ViewModelBase
    {
        #region Properties
        /// <summary>
        /// Row index reported by the list's swipe event, or -1 when the swipe arguments were null.
        /// OnDeletePurchaseReturnDetail uses it to index PurchaseReturnDetails directly, so it must
        /// point at an existing line when delete runs.
        /// </summary>
        public int ItemIndex
        {
            get; set;
        }

        /// <summary>
        /// The platform downloader is resolved once, when the view model is built. OnDownload
        /// subscribes OnFileDownloaded to it, and OnFileDownloaded removes itself after each
        /// result, so each download reports once.
        /// </summary>
        private IDownloader downloader = DependencyService.Get<IDownloader>();

        /// <summary>
        /// Toggle shared by PercentChange and AmountChange. It starts at 1, so the first
        /// PercentChange call only resets it to 0 and does not recompute. AmountChange sets it back
        /// to 1 when it clears DiscountPercent, so the next PercentChange call is again skipped
        /// once.
        /// </summary>
        public int flag { get; set; } = 1;

        private readonly IPurchaseReturnService _purchaseReturnService;
        private readonly IMasterGroupService _masterGroupService;
        private readonly IAttachmentService _mediaAttachmentService;
        private readonly ICurrencyService _currencyService;
        private readonly IVendorService _vendorService;
        private readonly IProductService _productService;
        private PurchaseReturn purchaseReturn;
        /// <summary>
        /// Every assignment, including the one in the constructor, re-runs ShowActionButtons, so
        /// replacing the document is enough to refresh button visibility. Changing Status on the
        /// same object, as the mark-as handlers do, does not run it.
        /// </summary>
        public PurchaseReturn PurchaseReturn
        {
            get => purchaseReturn;
            set
            {
                SetProperty(ref purchaseReturn, value);
                ShowActionButtons();

            }

        }

        /// <summary>
        /// Maps the current Id and Status onto six visibility flags. The branches are tested in
        /// order and the first match wins, so each later branch only sees cases the earlier ones
        /// did not catch.
        /// </summary>
        private void ShowActionButtons()
        {
            // A saved return whose status lies strictly between Pending and Completed is treated
            // as finalised. Options, save and revise are hidden, and the post-approval and
            // copy/print buttons are shown.
            if (this.PurchaseReturn.Id > 0 && this.PurchaseReturn.Status > PurchaseReturnStatus.Pending && this.PurchaseReturn.Status < PurchaseReturnStatus.Completed)
            {
                this.ShowOptionButton = false;
                this.ShowSaveButton = false;
                this.ShowReviseButton = false;
                this.ShowAfterApprovedButton = true;
                this.ShowCopyPrintButton = true;
                this.ShowPendingOptionButton = false;

            }
            else if (this.PurchaseReturn.Id > 0 && this.PurchaseReturn.Status == PurchaseReturnStatus.Void)
            {
                this.ShowOptionButton = false;
                this.ShowSaveButton = false;
                this.ShowReviseButton = false;
                this.ShowAfterApprovedButton = false;
                this.ShowCopyPrintButton = true;
                this.ShowPendingOptionButton = false;

            }
            else if (this.PurchaseReturn.Id > 0 && this.PurchaseReturn.Status >= PurchaseReturnStatus.Pending)
            {
                this.ShowOptionButton = true;
                this.ShowSaveButton = true;
                this.ShowReviseButton = false;
                this.ShowAfterApprovedButton = false;
                this.ShowCopyPrintButton = true;
                this.ShowPendingOptionButton = false;

            }
            else if (this.PurchaseReturn.Id > 0)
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

        }

        private List<Currency> currencyList;
        /// <summary>
        /// Filled by InitializeAsync. SelectedVendor and RefreshData look currencies up here, and
        /// when the list is null those lookups leave SelectedCurrency null.
        /// </summary>
        public List<Currency> CurrencyList
        {
            get => currencyList;
            set => SetProperty(ref currencyList, value);
        }

        private Currency selectedCurrency;
        /// <summary>
        /// Writes through to PurchaseReturn.CurrencyId. Clearing the selection does not keep the
        /// old id: it falls back to the currency id from settings. PurchaseReturn must already
        /// exist, which the constructor ensures by creating it first.
        /// </summary>
        public Currency SelectedCurrency
        {
            get => selectedCurrency;
            set
            {
                SetProperty(ref selectedCurrency, value);
                if (selectedCurrency != null)
                {
                    this.PurchaseReturn.CurrencyId = selectedCurrency.Id;
                }
                else
                {
                    this.PurchaseReturn.CurrencyId = _settingsService.CurrencyIdSetting;
                }


            }
        }
        private ObservableCollection<Vendor> vendorList;
        /// <summary>
        /// An ObservableCollection, so InitializeAsync can add the stored vendor of a loaded return
        /// when the service did not list it.
        /// </summary>
        public ObservableCollection<Vendor> VendorList
        {
            get => vendorList;
            set => SetProperty(ref vendorList, value);
        }
        private Vendor selectedVendor;
        /// <summary>
        /// Selecting a vendor reconfigures the document. It may wipe lines and attachments, copies
        /// the vendor's discount and currency into the return, and decides whether an exchange rate
        /// applies.
        /// </summary>
        public Vendor SelectedVendor
        {
            get => selectedVendor;
            set
            {
                SetProperty(ref selectedVendor, value);

                // val is true only when the vendor already stored on a saved return is selected
                // again, as InitializeAsync does when loading. It keeps the stored discount
                // percent and exchange rate from being overwritten.
                bool val = false;
                if (PurchaseReturn.Id > 0 && selectedVendor != null && PurchaseReturn.VendorId == selectedVendor.Id)
                {
                    val = true;
                }
                if (selectedVendor != null)
                {


                    // Switching from one vendor to a different one clears lines, attachments and
                    // every total, so nothing priced for the previous vendor remains. The clear
                    // only runs when Attachments is non-null; when it is null, existing lines
                    // stay.
                    if (PurchaseReturn.VendorId > 0 && PurchaseReturn.VendorId != selectedVendor.Id && PurchaseReturn?.Attachments != null)
                    {
                        PurchaseReturn.PurchaseReturnDetails.Clear();
                        PurchaseReturn.Attachments.Clear();
                        PurchaseReturn.GrossAmount = 0;
                        PurchaseReturn.DiscountAmount = 0;
                        PurchaseReturn.DiscountPercent = 0;
                        PurchaseReturn.TaxAmount = 0;
                        PurchaseReturn.NetAmount = 0;
                        PurchaseReturn.NetInForgienCurrency = 0;

                    }

                    PurchaseReturn.VendorId = selectedVendor != null ? selectedVendor.Id : 0;

                    // A newly chosen vendor brings its default discount percent; a reloaded return
                    // keeps its own.
                    if (!val)
                    {
                        this.PurchaseReturn.DiscountPercent = SelectedVendor.DiscountInPercent;
                    }
                    // A fresh Contact snapshot replaces PurchaseReturn.Vendor.
                    // OnSendPurchaseReturn later reads its Name for the file name.
                    PurchaseReturn.Vendor = new Contact
                    {
                        Id = selectedVendor.Id,
                        CurrencyId = SelectedVendor.CurrencyId,
                        CurrencyCode = selectedVendor.CurrencyCode,
                        CurrencySymbol = selectedVendor.CurrencySymbol,
                        Name = selectedVendor.Name
                    };
                    // The currency is matched by code, not by id. With no match, SelectedCurrency
                    // becomes null and its setter falls back to the settings currency id, which
                    // the next line also applies.
                    SelectedCurrency = CurrencyList?.Find(a => a.Code == selectedVendor?.CurrencyCode);
                    this.PurchaseReturn.CurrencyId = SelectedCurrency != null ? SelectedCurrency.Id : _settingsService.CurrencyIdSetting;
                    // The exchange rate is shown only when the document currency is known
                    // (non-zero) and differs from the settings currency. For example, with a
                    // settings currency id of 1, a vendor currency id of 3 shows it, while a
                    // vendor currency id of 1 hides it.
                    ShowExchangeRate = this.PurchaseReturn.CurrencyId != 0 && _settingsService.CurrencyIdSetting != this.PurchaseReturn.CurrencyId;

                    if (ShowExchangeRate)
                    {
                        // The message is built from the rate held at this moment, before the rate
                        // may be reset to 1 below. The rate is rounded to two places, giving text
                        // such as "1 USD = 82.35 INR": document currency code first, then the base
                        // CurrencyCode.
                        this.PurchaseReturn.ExchangeRateMessage = string.Format("1 {0} = {1} {2}", PurchaseReturn.Currency?.Code, decimal.Round(PurchaseReturn.ExchangeRate, 2), CurrencyCode);
                        if (!val)
                        {
                            this.PurchaseReturn.ExchangeRate = decimal.One;
                        }

                        // Returns early so the reset to 1 that follows applies only to documents
                        // in the settings currency.
                        return;
                    }
                    // A document in the settings currency always carries a rate of 1, which keeps
                    // the conversion in CalculateTotalAmount neutral.
                    this.PurchaseReturn.ExchangeRate = decimal.One;

                }
                else
                {
                    // Clearing the vendor only resets the rate to 1. VendorId, the discount and
                    // the lines are left as they were.
                    this.PurchaseReturn.ExchangeRate = decimal.One;
                    selectedVendor = null;
                }





            }
        }

        private bool showExchangeRate;
        /// <summary>
        /// Set by SelectedVendor and reset by save-and-new. The amount methods convert NetAmount by
        /// ExchangeRate only when this is true, and every save forces the rate to 1 when it is
        /// false.
        /// </summary>
        public bool ShowExchangeRate
        {
            get => showExchangeRate;
            set => SetProperty(ref showExchangeRate, value);
        }
        private string purchaseReturnDetailButtonBorderColor;
        /// <summary>
        /// Colour of the line-items button: "#4cc4ff" when the return has lines, "Red" when a save
        /// was attempted with none.
        /// </summary>
        public string PurchaseReturnDetailButtonBorderColor
        {
            get => purchaseReturnDetailButtonBorderColor;
            set => SetProperty(ref purchaseReturnDetailButtonBorderColor, value);
        }

        private List<MasterGroup> masterGroupsList;
        /// <summary>
        /// Loaded only when MasterGroupEnable is on; otherwise it stays null.
        /// </summary>
        public List<MasterGroup> MasterGroupsList
        {
            get { return masterGroupsList; }
            set { SetProperty(ref masterGroupsList, value); }
        }

        private MasterGroup selectedMasterGroup;

        /// <summary>
        /// Writes the id through as a nullable value. Clearing the selection sets MasterGroupId to
        /// null, which the save handlers reject when a master group is required.
        /// </summary>
        public MasterGroup SelectedMasterGroup
        {
            get => selectedMasterGroup;
            set
            {
                SetProperty(ref selectedMasterGroup, value);
                PurchaseReturn.MasterGroupId = selectedMasterGroup?.Id;
            }
        }

        private List<string> seriesList;
        /// <summary>
        /// Series names returned by the purchase return service; null when the request gives no
        /// model.
        /// </summary>
        public List<string> SeriesList
        {
            get => seriesList;
            set => SetProperty(ref seriesList, value);
        }
        private string selectedSeries;
        /// <summary>
        /// Writes the chosen series straight into PurchaseReturn.Series. OnSeriesChange sets it to
        /// null when the combo text is emptied.
        /// </summary>
        public string SelectedSeries
        {
            get => selectedSeries;
            set
            {
                SetProperty(ref selectedSeries, value);
                PurchaseReturn.Series = selectedSeries;
            }
        }
        #endregion
        #region Constructor
        /// <summary>
        /// The base constructor runs first, so _settingsService is already available when the blank
        /// return is created. Assigning that return runs ShowActionButtons with Id 0, which shows
        /// only the save button.
        /// </summary>
        public PurchaseReturnFormViewModel(
            IConnectionService connectionService,
            INavigationService navigationService,
            IVendorService vendorService,
            ICurrencyService currencyService,
            IDialogService dialogService,
            ISettingsService settingService,
            IPurchaseReturnService purchaseReturnService,
            IMasterGroupService masterGroupService,
            IAttachmentService mediaAttachmentService,
            IProductService productService
            ) : base(connectionService, navigationService, dialogService, settingService)
        {
            // The new return is dated today, with the time stripped, and uses the currency code
            // from settings.
            PurchaseReturn = new PurchaseReturn()
            {
                Date = DateTime.Now.Date,
                CurrencyCode = _settingsService.CurrencyCodeSetting
            };
            // Guarantees a details collection, so later handlers can enumerate it and add to it
            // without null checks.
            PurchaseReturn.PurchaseReturnDetails = PurchaseReturn.PurchaseReturnDetails ?? new ObservableCollection<PurchaseReturnDetail>();
            _vendorService = vendorService;
            _purchaseReturnService = purchaseReturnService;
            _masterGroupService = masterGroupService;
            _currencyService = currencyService;
            _mediaAttachmentService = mediaAttachmentService;
            _productService = productService;
        }

        /// <summary>
        /// Rebuilds line and header amounts from the lines. For each line it prices every discount,
        /// computes the non-compound taxes on their own bases, then the compound taxes on a running
        /// total. The header gross is the sum of line nets, the header discount is re-derived from
        /// DiscountPercent when positive, and the net adds round-off and tax.
        /// </summary>
        private void CalculateTotalAmount()
        {
            // percentDivisor turns a percent rate into a fraction. inclusiveFactor is the 1 added
            // to that fraction when tax has to be backed out of a tax-inclusive price.
            int percentDivisor = 100;
            int inclusiveFactor = 1;
            // The header totals are zeroed because the loop at the end adds into them.
            PurchaseReturn.GrossAmount = 0;
            PurchaseReturn.NetAmount = 0;
            PurchaseReturn.NetInForgienCurrency = 0;
            PurchaseReturn.TaxAmount = 0;
            // A null header discount becomes 0, so the net formula below always has a value to
            // subtract.
            if (!PurchaseReturn.DiscountAmount.HasValue)
            {
                PurchaseReturn.DiscountAmount = default(decimal);
            }

            foreach (PurchaseReturnDetail purchaseReturnDetail in purchaseReturn.PurchaseReturnDetails)
            {
                // Each line must have a non-null Discounts collection, because Count is read
                // without a null check. An empty collection is swapped for a new empty one, and
                // the loop below then does nothing for that line.
                if (purchaseReturnDetail.Discounts.Count == 0)
                {
                    purchaseReturnDetail.Discounts = new ObservableCollection<PurchaseReturnDetailDiscount>();
                }


                foreach (PurchaseReturnDetailDiscount purchaseReturnDiscount in purchaseReturnDetail.Discounts)
                {
                    // Percent takes that share of the line's stored GrossAmount: gross 200 at 10%
                    // gives 20. Amount is a flat value. Price is a target unit price, so the
                    // discount is the gap: gross 200, quantity 4 and price 45 give 200 − 180 = 20.
                    // GrossAmount here is the value already on the line, not the one recomputed
                    // further down.
                    switch (purchaseReturnDiscount.discountType)
                    {
                        case DiscountType.Percent:
                            purchaseReturnDiscount.DiscountAmount = ((purchaseReturnDetail.GrossAmount * purchaseReturnDiscount.DiscountInPercent.Value) / 100);
                            break;

                        case DiscountType.Amount:
                            purchaseReturnDiscount.DiscountAmount = purchaseReturnDiscount.DiscountInAmount.Value;
                            break;
                        case DiscountType.Price:
                            purchaseReturnDiscount.DiscountAmount = purchaseReturnDetail.GrossAmount - (purchaseReturnDetail.Quantity * purchaseReturnDiscount.DiscountInPrice.Value);
                            break;
                    }
                }
                // Only discounts applied on the gross amount go into this subtotal, which serves
                // as the line's tax base. All discounts are summed again further down to get the
                // line net.
                purchaseReturnDetail.DiscountAmount = purchaseReturnDetail.Discounts.Where((PurchaseReturnDetailDiscount d) => d.AppliedOn == DiscountAppliedOn.GrossAmount).Sum((PurchaseReturnDetailDiscount t) => t.DiscountAmount);

                // Taxes and nets are recomputed only for lines that have a Taxes list. A line with
                // null Taxes keeps its previous GrossAmount, TaxAmount and NetAmount.
                if (purchaseReturnDetail.Taxes != null)
                {
                    purchaseReturnDetail.Taxes = purchaseReturnDetail.Taxes ?? new ObservableCollection<PurchaseReturnDetailTax>();
                    // Quantity and Price must both have values here. Gross is quantity × price,
                    // for example 4 × 50 = 200.
                    decimal grossAmount = purchaseReturnDetail.Quantity.Value * purchaseReturnDetail.Price.Value;
                    // This is a deferred query, so the Sum further down evaluates it again and
                    // sees the tax amounts set in the loop.
                    IEnumerable<PurchaseReturnDetailTax> taxes = purchaseReturnDetail.Taxes.Where((PurchaseReturnDetailTax t) => t.AppliedOn != PurchaseTaxAppliedOn.Compound);
                    foreach (PurchaseReturnDetailTax tax in taxes)
                    {
                        decimal baseAmount = grossAmount;
                        // A tax without a Tax object gets a null rate. decimal? arithmetic then
                        // gives a null amount, which the sums below skip or count as zero.
                        tax.TaxRate = tax?.Tax?.Rate;
                        switch (tax.AppliedOn)
                        {
                            // Purchase-price tax is charged on gross less the gross-applied
                            // discount. Example: 4 × 50 = 200, discount 20, rate 5% gives (200 −
                            // 20) × 5 / 100 = 9. With discount type "dp" and a positive
                            // DiscountInPrice, the base becomes that price × quantity instead.
                            case PurchaseTaxAppliedOn.PurchasePrice:
                                baseAmount = purchaseReturnDetail.Quantity.Value * purchaseReturnDetail.Price.Value;
                                if ((purchaseReturnDetail.discountType == "dp") && (System.Convert.ToDecimal(purchaseReturnDetail.DiscountInPrice) > 0m))
                                {
                                    baseAmount = ((!(Convert.ToDecimal(purchaseReturnDetail.DiscountInPrice) > 0m)) ? decimal.Zero : (Convert.ToDecimal(purchaseReturnDetail.DiscountInPrice) * ((!purchaseReturnDetail.Quantity.HasValue) ? decimal.Zero : purchaseReturnDetail.Quantity.Value)));
                                }

                                tax.TaxAmount = ((baseAmount - purchaseReturnDetail.DiscountAmount) * tax.TaxRate / percentDivisor);
                                break;
                            // Sale-price tax ignores discounts. For example, quantity 4 at a sale
                            // price of 60 and a rate of 5% gives 240 × 5 / 100 = 12. SalePrice
                            // must have a value.
                            case PurchaseTaxAppliedOn.SalePrice:
                                baseAmount = purchaseReturnDetail.Quantity.Value * purchaseReturnDetail.SalePrice.Value;
                                tax.TaxAmount = (baseAmount * tax.TaxRate / percentDivisor);
                                break;
                            // MRP tax is either added on top (exclusive) or extracted from a
                            // tax-inclusive MRP. Inclusive example: quantity 2, MRP 105, rate 5%
                            // gives base 210 and tax 210 − 210 / 1.05 = 10.
                            case PurchaseTaxAppliedOn.MaximumRetailPrice:
                                baseAmount = purchaseReturnDetail.Quantity.Value * purchaseReturnDetail.MaximumRetailPrice;
                                if (purchaseReturnDetail.IsMRPExclusiveTax)
                                {
                                    tax.TaxAmount = (baseAmount * tax.TaxRate / percentDivisor);
                                }
                                else
                                {
                                    tax.TaxAmount = baseAmount - baseAmount / (tax.TaxRate / percentDivisor + inclusiveFactor);
                                }

                                break;
                        }
                    }

                    // Compound taxes start from gross less the gross-applied discount plus all
                    // non-compound taxes. Each compound tax is added to the running amount before
                    // the next is computed, so their order in Taxes matters. Example: 180 + 9 =
                    // 189, and a 2% compound tax gives 3.78, leaving 192.78 for the next one.
                    decimal? runningAmount = (grossAmount - purchaseReturnDetail.DiscountAmount) + taxes.Sum((PurchaseReturnDetailTax t) => t.TaxAmount);
                    taxes = purchaseReturnDetail.Taxes.Where((PurchaseReturnDetailTax t) => t.AppliedOn == PurchaseTaxAppliedOn.Compound);
                    foreach (PurchaseReturnDetailTax tax2 in taxes)
                    {
                        tax2.TaxRate = tax2?.Tax?.Rate;
                        tax2.TaxAmount = (runningAmount * tax2.TaxRate) / percentDivisor;
                        runningAmount = runningAmount + tax2.TaxAmount;
                    }

                    // The line net subtracts every discount, whatever it applies on, and leaves
                    // tax out, because tax is kept in TaxAmount. Example: 200 − 20 = 180. Sum over
                    // nullable decimals yields 0, not null, for an empty list, so Value is safe.
                    decimal? discountAmount = purchaseReturnDetail.Discounts.Sum((PurchaseReturnDetailDiscount x) => x.DiscountAmount);
                    decimal netAmount = grossAmount - discountAmount.Value;
                    purchaseReturnDetail.GrossAmount = grossAmount;
                    // From here on the line DiscountAmount holds every discount, not only the
                    // gross-applied subtotal used as the tax base above.
                    purchaseReturnDetail.DiscountAmount = discountAmount;
                    purchaseReturnDetail.TaxAmount = purchaseReturnDetail.Taxes.Sum((PurchaseReturnDetailTax t) => t.TaxAmount.HasValue ? t.TaxAmount.Value : decimal.Zero);
                    purchaseReturnDetail.NetAmount = netAmount;
                }
            }

            // Header gross is the sum of line nets, which are already after line discounts. Header
            // tax is the sum of line taxes, including any carried over from lines skipped above.
            foreach (PurchaseReturnDetail purchaseReturnDetail2 in PurchaseReturn.PurchaseReturnDetails)
            {
                PurchaseReturn.GrossAmount += purchaseReturnDetail2.NetAmount;
                PurchaseReturn.TaxAmount += purchaseReturnDetail2.TaxAmount;
            }

            // A positive header DiscountPercent overrides any typed amount: 5% of gross 180 gives
            // 9. With no positive percent, the existing amount is kept, so a typed discount
            // survives a recalculation.
            PurchaseReturn.DiscountAmount = PurchaseReturn.DiscountPercent > 0 ? (((PurchaseReturn.DiscountPercent / percentDivisor) * PurchaseReturn.GrossAmount)) : PurchaseReturn.DiscountAmount;
            // Net = gross − header discount + ManualRoundOff + tax. Example: 180 − 9 + 0.05 + 9 =
            // 180.05.
            PurchaseReturn.NetAmount = PurchaseReturn.GrossAmount - (PurchaseReturn.DiscountAmount.HasValue ? (PurchaseReturn.DiscountAmount.Value) : (decimal.Zero)) + PurchaseReturn.ManualRoundOff + PurchaseReturn.TaxAmount;
            // For a foreign-currency document, the computed figure is kept as NetInForgienCurrency
            // and NetAmount becomes its converted value. Example: 180.05 × a rate of 80 = 14404.
            if (ShowExchangeRate)
            {
                PurchaseReturn.NetInForgienCurrency = PurchaseReturn.NetAmount;
                PurchaseReturn.NetAmount = PurchaseReturn.NetInForgienCurrency * PurchaseReturn.ExchangeRate;
            }
        }
        #endregion

        #region Commands
        /// <summary>
        /// Each getter builds a new Command on every read, so these properties hold no state of
        /// their own.
        /// </summary>
        public ICommand SaveAndNewCommand => new Command(OnSaveAndNewPurchaseReturn);
        public ICommand SaveAndContinueCommand => new Command(OnSaveAndContinuePurchaseReturn);
        public ICommand SaveAndApproveCommand => new Command<object>(OnSaveAndApprovePurchaseReturn);
        public ICommand ReviseCommand => new Command((obj) => OnRevisePurchaseReturn(obj));
        public ICommand OpenReviseCommand => new Command(OnOpenRevisePurchaseReturn);
        public ICommand MarkAsPendingCommand => new Command(OnMarkAsPending);
        public ICommand MarkAsApprovedCommand => new Command((obj) => OnMarkAsApproved(obj));
        public ICommand MarkAsVoidCommand => new Command(OnMarkAsVoid);
        public ICommand CopyPurchaseReturnCommand => new Command(OnCopyPurchaseReturn);
        public ICommand PDFCommand => new Command(OnPDFPurchaseReturn);
        public ICommand SendCommand => new Command(OnSendPurchaseReturn);
        public ICommand SaveCommand => new Command(OnSavePurchaseReturn);
        public ICommand TakeCommand => new Command(OnPictureTake);
        public ICommand TakeAttachment => new Command(OnTakeAttachment);

        public ICommand AttachmentOptions => new Command(OnAttachmentOptions);
        public ICommand PickCommand => new Command(OnPicturePick);
        public ICommand DeleteAttachmentCommand => new Command<object>(OnDeleteAttachment);

        public ICommand DownloadCommand => new Command<object>(OnDownload);
        public ICommand DisplayActionSheetCommand => new Command<object>(OnDisplayActionSheetCommand);


        public ICommand SeriesChangeCommand => new Command<Syncfusion.XForms.ComboBox.SelectionChangedEventArgs>(OnSeriesChange);
        /// <summary>
        /// Emptying the series combo's text clears the selection, and the SelectedSeries setter
        /// then stores a null Series.
        /// </summary>
        private void OnSeriesChange(Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            if (e.Value == "")
            {
                SelectedSeries = null;
            }
        }

        /// <summary>
        /// Shows an options sheet whose choices follow the same status branches as
        /// ShowActionButtons. obj is passed on to the handlers that may open the out-of-stock
        /// popup, which cast it to SfPopupLayout.
        /// </summary>
        private async void OnDisplayActionSheetCommand(object obj)
        {
            // In revise mode, set by OnOpenRevisePurchaseReturn, only Revise is offered, and it
            // submits the revision instead of reopening it.
            if (ShowReviseButton)
            {
                string action = await Xamarin.Forms.Application.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Revise");
                if (action == "Cancel")
                {

                }
                else if (action == "Revise")
                    OnRevisePurchaseReturn(obj);

            }
            else
            {
                // For a finalised return, Revise only opens revise mode; the revision is submitted
                // later through the options in revise mode.
                if (PurchaseReturn.Id > 0 && PurchaseReturn.Status > PurchaseReturnStatus.Pending && PurchaseReturn.Status < PurchaseReturnStatus.Completed)
                {
                    string action = await Xamarin.Forms.Application.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Revise", "Void", "Copy", "Download PDF", "Send");

                    switch (action)
                    {
                        case "Cancel":
                            break;
                        case "Revise":
                            OnOpenRevisePurchaseReturn();
                            break;
                        case "Void":
                            OnMarkAsVoid();
                            break;
                        case "Copy":
                            OnCopyPurchaseReturn();
                            break;
                        case "Download PDF":
                            OnPDFPurchaseReturn();
                            break;
                        case "Send":
                            OnSendPurchaseReturn();
                            break;


                    }
                }
                else if (PurchaseReturn.Id > 0 && PurchaseReturn.Status == PurchaseReturnStatus.Void)
                {
                    string action = await Xamarin.Forms.Application.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Copy", "Download PDF", "Send");

                    switch (action)
                    {
                        case "Cancel":
                            break;
                        case "Copy":
                            OnCopyPurchaseReturn();
                            break;
                        case "Download PDF":
                            OnPDFPurchaseReturn();
                            break;
                        case "Send":
                            OnSendPurchaseReturn();
                            break;

                    }
                }
                else if (PurchaseReturn.Id > 0 && PurchaseReturn.Status >= PurchaseReturnStatus.Pending)
                {
                    string action = await Xamarin.Forms.Application.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Save And Close", "Save And New", "Save And Continue Edit", "Save And Approve", "Approve", "Copy", "Download PDF", "Send");

                    switch (action)
                    {
                        case "Cancel":
                            break;
                        case "Save And Close":
                            OnSavePurchaseReturn();
                            break;
                        case "Save And New":
                            OnSaveAndNewPurchaseReturn();
                            break;
                        case "Save And Continue Edit":
                            OnSaveAndContinuePurchaseReturn();
                            break;
                        case "Save And Approve":
                            OnSaveAndApprovePurchaseReturn(obj);
                            break;
                        case "Approve":
                            OnMarkAsApproved(obj);
                            break;
                        case "Copy":
                            OnCopyPurchaseReturn();
                            break;
                        case "Download PDF":
                            OnPDFPurchaseReturn();
                            break;
                        case "Send":
                            OnSendPurchaseReturn();
                            break;


                    }
                }
                else if (PurchaseReturn.Id > 0)
                {
                    string action = await Xamarin.Forms.Application.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Save And Close", "Save And New", "Save And Continue Edit", "Save And Approve", "Pending", "Approve", "Copy", "Download PDF", "Send");

                    switch (action)
                    {
                        case "Cancel":
                            break;
                        case "Save And Close":
                            OnSavePurchaseReturn();
                            break;
                        case "Save And New":
                            OnSaveAndNewPurchaseReturn();
                            break;
                        case "Save And Continue Edit":
                            OnSaveAndContinuePurchaseReturn();
                            break;
                        case "Save And Approve":
                            OnSaveAndApprovePurchaseReturn(obj);
                            break;
                        case "Pending":
                            OnMarkAsPending();
                            break;
                        case "Approve":
                            OnMarkAsApproved(obj);
                            break;
                        case "Copy":
                            OnCopyPurchaseReturn();
                            break;
                        case "Download PDF":
                            OnPDFPurchaseReturn();
                            break;
                        case "Send":
                            OnSendPurchaseReturn();
                            break;


                    }
                }
                else
                {
                    string action = await Xamarin.Forms.Application.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Save And Close", "Save And New", "Save And Continue Edit", "Save And Approve");

                    switch (action)
                    {
                        case "Cancel":
                            break;
                        case "Save And Close":
                            OnSavePurchaseReturn();
                            break;
                        case "Save And New":
                            OnSaveAndNewPurchaseReturn();
                            break;
                        case "Save And Continue Edit":
                            OnSaveAndContinuePurchaseReturn();
                            break;
                        case "Save And Approve":
                            OnSaveAndApprovePurchaseReturn(obj);
                            break;


                    }
                }

            }

        }

        /// <summary>
        /// Resets each line's error display before validating it, so lines fixed since the last
        /// attempt lose their red border. Every failing line is marked, not just the first. An
        /// empty list returns true, so the callers check Any() separately.
        /// </summary>
        private bool ValidatePurchaseReturnDetail()
        {
            bool flag = true;
            foreach (var item in PurchaseReturn.PurchaseReturnDetails)
            {
                item.BorderColor = "Transparent";
                item.DisplayError = false;
                if (!item.ValidateProperties())
                {
                    item.BorderColor = "Red";
                    item.DisplayError = true;
                    flag = false;
                }
            }

            return flag;
        }

        /// <summary>
        /// Saves with an edit request when Id is positive and an add request otherwise, then
        /// replaces the document with a blank one for the next entry.
        /// </summary>
        private async void OnSaveAndNewPurchaseReturn()
        {
            var dialog = _dialogService.Loading("Loading");
            dialog.Show();
            IsBusy = true;
            // Cleared first so a master-group error from an earlier attempt does not linger when
            // this attempt passes that check.
            MasterGroupValidateToggle = false;
            bool dataValidated = false;
            // Which of the two validation calls runs depends on whether the document currency code
            // is known and differs from the base CurrencyCode, that is, whether an exchange rate
            // is relevant.
            var mainValidated = ((CurrencyCode != PurchaseReturn?.Currency?.Code) && (PurchaseReturn?.Currency?.Code != null)) ?
                PurchaseReturn.ValidateProperties() :
                PurchaseReturn.ValidateProperties<PurchaseReturn>(a => a.ExchangeRate);

            dataValidated = ValidatePurchaseReturnDetail();

            // A required but missing master group stops before any request. Line validation has
            // already run, so line errors are shown as well.
            if (MasterGroupEnable && IsMasterGroupRequired && PurchaseReturn.MasterGroupId == null)
            {
                MasterGroupValidateToggle = true;
                dialog.Hide();
                IsBusy = false;
                return;
            }
            // A request is sent only if the header is valid, every line is valid and there is at
            // least one line.
            if (mainValidated && dataValidated && PurchaseReturn.PurchaseReturnDetails.Any())
            {
                // The stored rate is sent only when the exchange rate is shown; otherwise it is
                // forced to 1.
                PurchaseReturn.ExchangeRate = !ShowExchangeRate ? decimal.One : PurchaseReturn.ExchangeRate;
                var response = PurchaseReturn.Id > 0 ?
                    await _purchaseReturnService.EditPurchaseReturn(PurchaseReturn) :
                    await _purchaseReturnService.AddPurchaseReturn(PurchaseReturn);
                // Both Created and OK count as success.
                if (response.StatusCode == HttpStatusCode.Created || response.StatusCode == HttpStatusCode.OK)
                {
                    IsBusy = false;
                    // Id still holds the value from before the save, so a new return is announced
                    // as AddPurchaseReturn and an existing one as UpdatePurchaseReturn.
                    MessagingCenter.Send(this, PurchaseReturn.Id > 0 ? "UpdatePurchaseReturn" : "AddPurchaseReturn", response?.Model);
                    // Inside the initializer below, PurchaseReturn still refers to the old object.
                    // The new return therefore reuses the old, now cleared, details collection
                    // instead of getting a new one.
                    PurchaseReturn.PurchaseReturnDetails.Clear();
                    PurchaseReturn = new PurchaseReturn()
                    {
                        Date = DateTime.Now.Date,
                        CurrencyCode = _settingsService.CurrencyCodeSetting,
                        PurchaseReturnDetails = PurchaseReturn.PurchaseReturnDetails ?? new ObservableCollection<PurchaseReturnDetail>()
                    };

                    // Clearing the vendor takes the setter's else branch, which sets the new
                    // return's rate to 1.
                    SelectedVendor = null;
                    SelectedMasterGroup = null;
                    ShowExchangeRate = false;
                    // Applies the default currency to the blank return.
                    RefreshData();
                    // Collapses the attachment area, since the new return has no attachments.
                    Height = 0;

                    ShowActionButtons();
                    dialog.Hide();

                }
                else
                {

                    dialog.Hide();
                    IsBusy = false;

                    // Server errors appear as one toast: ResponseError when present, otherwise the
                    // Errors list joined with commas.
                    if (response.ResponseError != null || response.Errors != null)
                    {
                        _dialogService.ShowToast(response.ResponseError == null ? string.Join(",", response.Errors?.ToList()) : response.ResponseError);
                    }

                }

            }
            else
            {
                // On a validation failure the line-items button turns red only when there are no
                // lines; line errors are shown by ValidatePurchaseReturnDetail.
                PurchaseReturnDetailButtonBorderColor = PurchaseReturn.PurchaseReturnDetails.Any() ? "#4cc4ff" : "Red";
                dialog.Hide();
                IsBusy = false;
            }
        }

        /// <summary>
        /// Saves, then keeps the form open on the server's copy of the return in edit mode.
        /// </summary>
        private async void OnSaveAndContinuePurchaseReturn()
        {
            var dialog = _dialogService.Loading("Loading");
            dialog.Show();
            IsBusy = true;
            bool dataValidated = false;
            var mainValidated = ((CurrencyCode != PurchaseReturn?.Currency?.Code) && (PurchaseReturn?.Currency?.Code != null)) ?
                PurchaseReturn.ValidateProperties() :
                PurchaseReturn.ValidateProperties<PurchaseReturn>(a => a.ExchangeRate);

            MasterGroupValidateToggle = false;
            dataValidated = ValidatePurchaseReturnDetail();

            if (MasterGroupEnable && IsMasterGroupRequired && PurchaseReturn.MasterGroupId == null)
            {
                MasterGroupValidateToggle = true;
                dialog.Hide();
                IsBusy = false;
                return;
            }
            if (mainValidated && dataValidated && PurchaseReturn.PurchaseReturnDetails.Any())
            {
                PurchaseReturn.ExchangeRate = !ShowExchangeRate ? decimal.One : PurchaseReturn.ExchangeRate;
                var response = PurchaseReturn.Id > 0 ?
                    await _purchaseReturnService.EditPurchaseReturn(PurchaseReturn) :
                    await _purchaseReturnService.AddPurchaseReturn(PurchaseReturn);
                if (response.StatusCode == HttpStatusCode.Created || response.StatusCode == HttpStatusCode.OK)
                {
                    IsBusy = false;
                    MessagingCenter.Send(this, PurchaseReturn.Id > 0 ? "UpdatePurchaseReturn" : "AddPurchaseReturn", response?.Model);
                    PageTitle = "Edit Purchase Return";
                    // Replacing PurchaseReturn with the server model runs ShowActionButtons for
                    // its new Id and Status. response.Model must be non-null here.
                    PurchaseReturn = response.Model;
                    // The server copy may arrive without a details collection, so one is supplied
                    // before the loop.
                    PurchaseReturn.PurchaseReturnDetails = PurchaseReturn.PurchaseReturnDetails ?? new ObservableCollection<PurchaseReturnDetail>();

                    foreach (var item in PurchaseReturn.PurchaseReturnDetails)
                    {
                        // The display quantity is rounded to 2 places for fractional units and 0
                        // otherwise, then followed by the unit symbol: 2.456 kg becomes "2.46 kg".
                        // Each line's Product must be loaded.
                        item.MyQuantity = decimal.Round((item.Quantity.HasValue ? item.Quantity.Value : decimal.Zero), item.Product.FractionalUnit ? 2 : 0).ToString() + " " + item.Product.Symbol;
                        PurchaseReturnDetailButtonBorderColor = PurchaseReturn.PurchaseReturnDetails.Any() ? "#4cc4ff" : "Red";
                        // The totals are recomputed once per line and once more after the loop.
                        // Each run rebuilds everything, so the last call sets the final figures.
                        CalculateTotalAmount();

                    }
                    // Rebuilds the rate message from the saved rate.
                    PurchaseReturn.ExchangeRateMessage = string.Format("1 {0} = {1} {2}", PurchaseReturn.Currency?.Code, decimal.Round(PurchaseReturn.ExchangeRate, 2), CurrencyCode);
                    ShowActionButtons();
                    CalculateTotalAmount();
                    dialog.Hide();
                    _dialogService.ShowToast("Record has been saved successfully");
                }
                else
                {

                    dialog.Hide();
                    IsBusy = false;
                    if (response.ResponseError != null || response.Errors != null)
                    {
                        _dialogService.ShowToast(response.ResponseError == null ? string.Join(",", response.Errors?.ToList()) : response.ResponseError);
                    }

                }

            }
            else
            {
                PurchaseReturnDetailButtonBorderColor = PurchaseReturn.PurchaseReturnDetails.Any() ? "#4cc4ff" : "Red";
                dialog.Hide();
                IsBusy = false;
            }
        }

        /// <summary>
        /// Builds a new return from the current one through Populate, dated today and in the
        /// settings currency code, then makes it the document. The title switches to Add, and
        /// editing and the vendor picker are re-enabled.
        /// </summary>
        private async void OnCopyPurchaseReturn()
        {
            var dialog = _dialogService.Loading("Loading");
            await Task.Delay(1000);
            dialog.Show();
            IsBusy = false;
            PageTitle = "Add Purchase Return";
            PurchaseReturn purchaseReturn = new PurchaseReturn
            {
                Date = DateTime.Now.Date,
                CurrencyCode = _settingsService.CurrencyCodeSetting
            };
            var productList = new List<Product>();
            // The product list is fetched and handed to Populate; a null response gives it a null
            // list.
            var responseModel = await _productService.GetProducts();
            productList = responseModel?.ModelList?.ToList<Product>();
            purchaseReturn.Populate(PurchaseReturn, productList);
            PurchaseReturn = purchaseReturn;
            IsEnabled = true;
            IsVendorEnabled = true;
            // The rate message is rebuilt for the copy.
            PurchaseReturn.ExchangeRateMessage = string.Format("1 {0} = {1} {2}", PurchaseReturn.Currency?.Code, decimal.Round(PurchaseReturn.ExchangeRate, 2), CurrencyCode);
            PurchaseReturn.PurchaseReturnDetails = PurchaseReturn.PurchaseReturnDetails ?? new ObservableCollection<PurchaseReturnDetail>();
            foreach (var item in PurchaseReturn.PurchaseReturnDetails)
            {
                item.MyQuantity = decimal.Round((item.Quantity.HasValue ? item.Quantity.Value : decimal.Zero), item.Product.FractionalUnit ? 2 : 0).ToString() + " " + item.Product.Symbol;
                PurchaseReturnDetailButtonBorderColor = PurchaseReturn.PurchaseReturnDetails.Any() ? "#4cc4ff" : "Red";
                CalculateTotalAmount();

            }
            // Collapses the attachment area and sets the buttons for the copy.
            Height = 0; ShowActionButtons();
            dialog.Hide();
        }
        /// <summary>
        /// Enters revise mode. It reloads the return from the server and allows editing, but keeps
        /// the vendor locked.
        /// </summary>
        private async void OnOpenRevisePurchaseReturn()
        {
            var dialog = _dialogService.Loading("Loading");
            await Task.Delay(1000);
            dialog.Show();
            IsBusy = false;
            IsEnabled = true;
            IsVendorEnabled = false;
            PageTitle = "Revise Purchase Return";
            var responseModel = await _purchaseReturnService.GetPurchaseReturnById(PurchaseReturn);
            // The fetched model replaces the document; a null result would break the lines below.
            PurchaseReturn = responseModel?.Model;
            // These flags are set after PurchaseReturn is assigned, because the setter's
            // ShowActionButtons would otherwise overwrite them. ShowReviseButton is what switches
            // the options sheet to Revise only.
            ShowAfterApprovedButton = false;
            ShowCopyPrintButton = false;
            ShowReviseButton = true;
            foreach (var item in PurchaseReturn.PurchaseReturnDetails)
            {
                // Each iteration overwrites IsValidForm, so it ends up reflecting only the last
                // line's Taxes.
                IsValidForm = item.Taxes != null;
                item.MyQuantity = decimal.Round((item.Quantity.HasValue ? item.Quantity.Value : decimal.Zero), item.Product.FractionalUnit ? 2 : 0).ToString() + " " + item.Product.Symbol;
                // Sets the line discount to the gross-applied subtotal, the tax base
                // CalculateTotalAmount also uses. Lines without discounts get 0.
                item.DiscountAmount = item.Discounts.Count > 0 ? item.Discounts.Where((PurchaseReturnDetailDiscount d) => d.AppliedOn == DiscountAppliedOn.GrossAmount).Sum((PurchaseReturnDetailDiscount t) => t.DiscountAmount) : decimal.Zero;

            }
            PurchaseReturn.ExchangeRateMessage = string.Format("1 {0} = {1} {2}", PurchaseReturn.Currency?.Code, decimal.Round(PurchaseReturn.ExchangeRate, 2), CurrencyCode);
            dialog.Hide();

        }
        /// <summary>
        /// Asks the server to approve the saved return, passing AllowOutOfStock. On success it
        /// marks the return Approved locally, notifies listeners and navigates back. obj must be
        /// the SfPopupLayout for the out-of-stock path.
        /// </summary>
        private async void OnMarkAsApproved(object obj)
        {

            
                SfPopupLayout sfPopupLayout = obj as SfPopupLayout;
                
                var dialog = _dialogService.Loading("Loading");
                dialog.Show();
                var response = await _purchaseReturnService.MarkAsApprovedPurchaseReturn(PurchaseReturn.Id, AllowOutOfStock);
                if (response.StatusCode == HttpStatusCode.Created || response.StatusCode == HttpStatusCode.OK)
                {
                    IsBusy = false;
                    PurchaseReturn.Status = PurchaseReturnStatus.Approved;
                    MessagingCenter.Send(this, "MarkAsApprovedPurchaseReturn", PurchaseReturn);
                    await _navigationService.NavigateBackAsync();
                    dialog.Hide();
                }
                else
                {
                    dialog.Hide();
                    IsBusy = false;
                    // Out of stock is detected by the raw error text containing a JSON message
                    // that starts with "Out of stock". The same text is then parsed into
                    // OutOfStockErrorModel for per-product detail.
                    if (response.ResponseError != null && response.ResponseError.Contains("\"message\":\"Out of stock"))
                    {
                        OutOfStockErrorModel errors = JsonConvert.DeserializeObject<OutOfStockErrorModel>(response.ResponseError);
                        ConfirmationPopupTitle = "Quantity is out of stock";
                        ShowConfirmationPopupGrid = true;
                        ShowConfirmationPopupContent = false;
                        ConfirmationPopupContent = "Are you sure to allow negative inventory?";
                        OutOfStockItems = errors.List.ToList();

                        foreach (var item in OutOfStockItems)
                        {
                            // Cuts each message down to what follows the fixed prefix that names
                            // the product, so the popup shows only the available-quantity part.
                            item.Message = item.Message.Replace("Out of stock, " + item.ProductName + " available quantity is ", "");
                        }

                        // Accepting the popup retries through OnConfirmMarkAsApprovedAllowStock,
                        // which sets AllowOutOfStock first.
                        sfPopupLayout.PopupView.AcceptCommand = new Command(OnConfirmMarkAsApprovedAllowStock);
                        sfPopupLayout.PopupView.IsFullScreen = true;
                        sfPopupLayout.Show(false);
                    }
                    else if (response.ResponseError != null || response.Errors != null)
                    {
                        _dialogService.ShowToast(response.ResponseError == null ? string.Join(",", response.Errors?.ToList()) : response.ResponseError);
                    }
                }
            
            

        }
        /// <summary>
        /// Uses the same validation as the other saves, then one request that saves and approves:
        /// an update for a saved return, an add for a new one. Both carry AllowOutOfStock.
        /// </summary>
        private async void OnSaveAndApprovePurchaseReturn(object obj)
        {

          
                SfPopupLayout sfPopupLayout = obj as SfPopupLayout;
                var dialog = _dialogService.Loading("Loading");
                dialog.Show();
                IsBusy = true;
                bool dataValidated = false;
                var mainValidated = ((CurrencyCode != PurchaseReturn?.Currency?.Code) && (PurchaseReturn?.Currency?.Code != null)) ?
                    PurchaseReturn.ValidateProperties() :
                    PurchaseReturn.ValidateProperties<PurchaseReturn>(a => a.ExchangeRate);

                MasterGroupValidateToggle = false;
                dataValidated = ValidatePurchaseReturnDetail();

                if (MasterGroupEnable && IsMasterGroupRequired && PurchaseReturn.MasterGroupId == null)
                {
                    MasterGroupValidateToggle = true;
                    dialog.Hide();
                    IsBusy = false;
                    return;
                }
                if (mainValidated && dataValidated && PurchaseReturn.PurchaseReturnDetails.Any())
                {
                    PurchaseReturn.ExchangeRate = !ShowExchangeRate ? decimal.One : PurchaseReturn.ExchangeRate;
                    var response = PurchaseReturn.Id > 0 ?
                        await _purchaseReturnService.UpdateAndApprovePurchaseReturn(PurchaseReturn, AllowOutOfStock) :
                        await _purchaseReturnService.AddAndApprovePurchaseReturn(PurchaseReturn, AllowOutOfStock);
                    if (response.StatusCode == HttpStatusCode.Created || response.StatusCode == HttpStatusCode.OK)
                    {
                        IsBusy = false;
                        MessagingCenter.Send(this, PurchaseReturn.Id > 0 ? "UpdatePurchaseReturn" : "AddPurchaseReturn", response?.Model);
                        // The local status is taken from the server's reply, not assumed to be
                        // Approved.
                        PurchaseReturn.Status = response.Model.Status;
                        await _navigationService.NavigateBackAsync();
                        dialog.Hide();
                    }
                    else
                    {
                        dialog.Hide();
                        IsBusy = false;
                        if (response.ResponseError != null && response.ResponseError.Contains("\"message\":\"Out of stock"))
                        {
                            OutOfStockErrorModel errors = JsonConvert.DeserializeObject<OutOfStockErrorModel>(response.ResponseError);
                            ConfirmationPopupTitle = "Quantity is out of stock";
                            ShowConfirmationPopupGrid = true;
                            ShowConfirmationPopupContent = false;
                            ConfirmationPopupContent = "Are you sure to allow negative inventory?";
                            OutOfStockItems = errors.List.ToList();

                            foreach (var item in OutOfStockItems)
                            {
                                item.Message = item.Message.Replace("Out of stock, " + item.ProductName + " available quantity is ", "");
                            }

                            // Accepting the popup repeats the whole save-and-approve, validation
                            // included, with AllowOutOfStock set.
                            sfPopupLayout.PopupView.AcceptCommand = new Command(OnConfirmSaveAndApproveAllowStock);
                            sfPopupLayout.PopupView.IsFullScreen = true;
                            sfPopupLayout.Show(false);
                        }
                        else if (response.ResponseError != null || response.Errors != null)
                        {
                            _dialogService.ShowToast(response.ResponseError == null ? string.Join(",", response.Errors?.ToList()) : response.ResponseError);
                        }
                    }

                }
                else
                {
                    PurchaseReturnDetailButtonBorderColor = PurchaseReturn.PurchaseReturnDetails.Any() ? "#4cc4ff" : "Red";
                    dialog.Hide();
                    IsBusy = false;
                }
            
        }
        /// <summary>
        /// Each popup accept handler sets AllowOutOfStock and then repeats its original action with
        /// the command parameter it received. Nothing in this class sets AllowOutOfStock back to
        /// false afterwards.
        /// </summary>
        private void OnConfirmSaveAndApproveAllowStock(object obj)
        {
            AllowOutOfStock = true;
            OnSaveAndApprovePurchaseReturn(obj);
        }
        private void OnConfirmReviseAllowStock(object obj)
        {
            AllowOutOfStock = true;
            OnRevisePurchaseReturn(obj);
        }
        private void OnConfirmMarkAsApprovedAllowStock(object obj)
        {
            AllowOutOfStock = true;
            OnMarkAsApproved(obj);
        }
        /// <summary>
        /// Submits the edited return as a revision with AllowOutOfStock, always through
        /// RevisePurchaseReturn whatever the Id.
        /// </summary>
        private async void OnRevisePurchaseReturn(object obj)
        {
            
                SfPopupLayout sfPopupLayout = obj as SfPopupLayout;
                var dialog = _dialogService.Loading("Loading");
                dialog.Show();
                IsBusy = true;
                bool dataValidated = false;

                var mainValidated = ((CurrencyCode != PurchaseReturn?.Currency?.Code) && (PurchaseReturn?.Currency?.Code != null)) ?
                    PurchaseReturn.ValidateProperties() :
                    PurchaseReturn.ValidateProperties<PurchaseReturn>(a => a.ExchangeRate);

                MasterGroupValidateToggle = false;
                dataValidated = ValidatePurchaseReturnDetail();

                if (MasterGroupEnable && IsMasterGroupRequired && PurchaseReturn.MasterGroupId == null)
                {
                    MasterGroupValidateToggle = true;
                    dialog.Hide();
                    IsBusy = false;
                    return;
                }
                if (mainValidated && dataValidated && PurchaseReturn.PurchaseReturnDetails.Any())
                {
                    PurchaseReturn.ExchangeRate = !ShowExchangeRate ? decimal.One : PurchaseReturn.ExchangeRate;
                    var response = await _purchaseReturnService.RevisePurchaseReturn(PurchaseReturn, AllowOutOfStock);
                    if (response.StatusCode == HttpStatusCode.Created || response.StatusCode == HttpStatusCode.OK)
                    {
                        IsBusy = false;
                        // Listeners receive RevisePurchaseReturn along with the server's model,
                        // then the form closes.
                        MessagingCenter.Send(this, "RevisePurchaseReturn", response?.Model);

                        await _navigationService.NavigateBackAsync();
                        dialog.Hide();
                    }
                    else
                    {
                        dialog.Hide();
                        IsBusy = false;
                        if (response.ResponseError != null && response.ResponseError.Contains("\"message\":\"Out of stock"))
                        {
                            OutOfStockErrorModel errors = JsonConvert.DeserializeObject<OutOfStockErrorModel>(response.ResponseError);
                            ConfirmationPopupTitle = "Quantity is out of stock";
                            ShowConfirmationPopupGrid = true;
                            ShowConfirmationPopupContent = false;
                            ConfirmationPopupContent = "Are you sure to allow negative inventory?";
                            OutOfStockItems = errors.List.ToList();

                            foreach (var item in OutOfStockItems)
                            {
                                item.Message = item.Message.Replace("Out of stock, " + item.ProductName + " available quantity is ", "");
                            }

                            sfPopupLayout.PopupView.AcceptCommand = new Command(OnConfirmReviseAllowStock);
                            sfPopupLayout.PopupView.IsFullScreen = true;
                            sfPopupLayout.Show(false);
                        }
                        else if (response.ResponseError != null || response.Errors != null)
                        {
                            _dialogService.ShowToast(response.ResponseError == null ? string.Join(",", response.Errors?.ToList()) : response.ResponseError);
                        }
                    }

                }
                else
                {
                    PurchaseReturnDetailButtonBorderColor = PurchaseReturn.PurchaseReturnDetails.Any() ? "#4cc4ff" : "Red";
                    dialog.Hide();
                    IsBusy = false;
                }
            

        }

        /// <summary>
        /// Changes only the status, by Id. Local edits are neither validated nor saved first.
        /// </summary>
        private async void OnMarkAsPending()
        {
            var dialog = _dialogService.Loading("Loading");
            dialog.Show();
            var response = await _purchaseReturnService.MarkAsPendingPurchaseReturn(PurchaseReturn.Id);

            if (response.StatusCode == HttpStatusCode.Created || response.StatusCode == HttpStatusCode.OK)
            {
                IsBusy = false;
                // The status is updated on the same object, so ShowActionButtons does not run; the
                // page closes right after.
                PurchaseReturn.Status = PurchaseReturnStatus.Pending;
                MessagingCenter.Send(this, "MarkAsPendingPurchaseReturn", PurchaseReturn);
                await _navigationService.NavigateBackAsync();
                dialog.Hide();

            }
            else
            {

                dialog.Hide();
                IsBusy = false;
                if (response.ResponseError != null || response.Errors != null)
                {
                    _dialogService.ShowToast(response.ResponseError == null ? string.Join(",", response.Errors?.ToList()) : response.ResponseError);
                }
            }
        }
        /// <summary>
        /// Changes only the status, by Id, to Void. Unsaved local edits are not sent.
        /// </summary>
        private async void OnMarkAsVoid()
        {
            var dialog = _dialogService.Loading("Loading");
            dialog.Show();
            var response = await _purchaseReturnService.MarkAsVoidPurchaseReturn(PurchaseReturn.Id);

            if (response.StatusCode == HttpStatusCode.Created || response.StatusCode == HttpStatusCode.OK)
            {
                IsBusy = false;
                PurchaseReturn.Status = PurchaseReturnStatus.Void;
                MessagingCenter.Send(this, "MarkAsVoidPurchaseReturn", PurchaseReturn);
                await _navigationService.NavigateBackAsync();
                dialog.Hide();
            }
            else
            {

                dialog.Hide();
                IsBusy = false;
                if (response.ResponseError != null || response.Errors != null)
                {
                    _dialogService.ShowToast(response.ResponseError == null ? string.Join(",", response.Errors?.ToList()) : response.ResponseError);
                }

            }
        }

        public ICommand PurchaseReturnDetailCommand => new Command<Syncfusion.ListView.XForms.ItemTappedEventArgs>(OnPurchaseReturnDetail);
        /// <summary>
        /// Opens the line editor for a tapped row, or for a new line when Detail is null. It passes
        /// the line together with the exchange rate, which is 1 when the rate is missing or not
        /// positive.
        /// </summary>
        private async void OnPurchaseReturnDetail(Syncfusion.ListView.XForms.ItemTappedEventArgs Detail)
        {
            // Taps on non-record items, such as headers, are ignored, and so is every tap while
            // the form is read-only.
            if ((Detail != null && Detail.ItemType.ToString() != "Record") || !IsEnabled)
                return;
            using (var dlg = _dialogService.Loading("Loading"))
            {
                dlg.Show();
                IsBusy = true;
                await _navigationService.NavigateToAsync<PurchaseReturnDetailFormViewModel>(new Tuple<PurchaseReturnDetail, decimal?>((PurchaseReturnDetail)Detail?.ItemData,
                    this.PurchaseReturn?.ExchangeRate > 0 ? this.PurchaseReturn?.ExchangeRate : 1));
                // Subscribes, after navigation, for the editor's single result. The handler
                // unsubscribes itself first, so only one update is handled per opening.
                MessagingCenter.Subscribe<PurchaseReturnDetailFormViewModel, PurchaseReturnDetail>(this, MessagingConstants.UpdatePurchaseReturnDetailList, async (sender, arg) =>
                {
                    MessagingCenter.Unsubscribe<PurchaseReturnDetailFormViewModel, PurchaseReturnDetail>(this, MessagingConstants.UpdatePurchaseReturnDetailList);
                    await _navigationService.NavigateBackAsync();
                    // Lines are matched by PurchaseReturnDetialGUID. An edited line replaces its
                    // old entry and moves to the end of the list; a new line is simply added.
                    var purchaseReturnDetail = PurchaseReturn.PurchaseReturnDetails?
                    .ToList()
                    .Find(a => a.PurchaseReturnDetialGUID == arg.PurchaseReturnDetialGUID);

                    if (purchaseReturnDetail != null)
                        PurchaseReturn.PurchaseReturnDetails.Remove(purchaseReturnDetail);

                    arg.MyQuantity = decimal.Round((arg.Quantity.HasValue ? arg.Quantity.Value : decimal.Zero), arg.Product.FractionalUnit ? 2 : 0).ToString() + " " + arg.Product.Symbol;
                    PurchaseReturn.PurchaseReturnDetails.Add(arg);
                    PurchaseReturnDetailButtonBorderColor = PurchaseReturn.PurchaseReturnDetails.Any() ? "#4cc4ff" : "Red";
                    // Recomputes every total after the line change.
                    CalculateTotalAmount();
                });
                IsBusy = false;
                dlg.Hide();
            }
        }

        public ICommand CancelCommand => new Command(OnCancelPurchaseReturn);
        /// <summary>
        /// Leaves without saving; unsaved edits to PurchaseReturn are discarded with the page.
        /// </summary>
        private async void OnCancelPurchaseReturn()
        {

            using (var dlg = _dialogService.Loading("Loading"))
            {
                await _navigationService.NavigateBackAsync();
            }

        }

        public ICommand SwipeCommand => new Command<Syncfusion.ListView.XForms.SwipingEventArgs>(OnSwipe);
        /// <summary>
        /// Records which row is being swiped, for the delete command; null arguments set -1, which
        /// blocks deletion.
        /// </summary>
        private async void OnSwipe(Syncfusion.ListView.XForms.SwipingEventArgs e)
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
        /// Save-and-close: the same validation and add-or-edit request, then navigation to the list
        /// page instead of going back.
        /// </summary>
        private async void OnSavePurchaseReturn()
        {
     
                var dialog = _dialogService.Loading("Loading");
                dialog.Show();
                IsBusy = true;
                bool dataValidated = false;

                var mainValidated = ((CurrencyCode != PurchaseReturn?.Currency?.Code) && (PurchaseReturn?.Currency?.Code != null)) ?
                    PurchaseReturn.ValidateProperties() :
                    PurchaseReturn.ValidateProperties<PurchaseReturn>(a => a.ExchangeRate);

                MasterGroupValidateToggle = false;
                dataValidated = ValidatePurchaseReturnDetail();

                if (MasterGroupEnable && IsMasterGroupRequired && PurchaseReturn.MasterGroupId == null)
                {
                    MasterGroupValidateToggle = true;
                    dialog.Hide();
                    IsBusy = false;
                    return;
                }
                if (mainValidated && dataValidated && PurchaseReturn.PurchaseReturnDetails.Any())
                {
                    PurchaseReturn.ExchangeRate = !ShowExchangeRate ? decimal.One : PurchaseReturn.ExchangeRate;
                    var response = PurchaseReturn.Id > 0 ?
                        await _purchaseReturnService.EditPurchaseReturn(PurchaseReturn) :
                        await _purchaseReturnService.AddPurchaseReturn(PurchaseReturn);
                    if (response.StatusCode == HttpStatusCode.Created || response.StatusCode == HttpStatusCode.OK)
                    {
                        IsBusy = false;
                        // Id still holds its value from before the save, so the message name tells
                        // listeners whether the return was added or updated.
                        MessagingCenter.Send(this, PurchaseReturn.Id > 0 ? "UpdatePurchaseReturn" : "AddPurchaseReturn", response?.Model);
                        await _navigationService.NavigateToAsync<PurchaseReturnListViewModel>();
                        dialog.Hide();
                    }
                    else
                    {

                        dialog.Hide();
                        IsBusy = false;
                        if (response.ResponseError != null || response.Errors != null)
                        {
                            _dialogService.ShowToast(response.ResponseError != null ? response.ResponseError : string.Join(",", response.Errors.ToList()));
                        }

                    }

                }
                else
                {
                    PurchaseReturnDetailButtonBorderColor = PurchaseReturn.PurchaseReturnDetails.Any() ? "#4cc4ff" : "Red";
                    dialog.Hide();
                    IsBusy = false;
                }
            
        }

        public ICommand VendorChangeCommand => new Command<Syncfusion.SfAutoComplete.XForms.SelectionChangedEventArgs>(OnVendorChange);
        /// <summary>
        /// Emptying the vendor text clears the selection, which takes the setter's else branch and
        /// resets the rate to 1.
        /// </summary>
        private void OnVendorChange(Syncfusion.SfAutoComplete.XForms.SelectionChangedEventArgs e)
        {
            if (e.Value == "")
            {
                SelectedVendor = null;
            }


        }

        public ICommand DeleteCommand => new Command<object>(OnDeletePurchaseReturnDetail);

        /// <summary>
        /// Removes the swiped line and recomputes totals, but only while editing is allowed. The
        /// else message, which names the current status, appears both when editing is disabled and
        /// when ItemIndex is -1.
        /// </summary>
        private void OnDeletePurchaseReturnDetail(object obj)
        {
            if (ItemIndex != -1 && IsEnabled)
            {
                var purchaseReturnDetail = PurchaseReturn.PurchaseReturnDetails[ItemIndex];
                if (purchaseReturnDetail != null)
                {
                    using (var dlg = _dialogService.Loading("Loading"))
                    {
                        dlg.Show();
                        IsBusy = true;
                        PurchaseReturn.PurchaseReturnDetails.Remove(purchaseReturnDetail);
                        CalculateTotalAmount();
                        _dialogService.ShowToast("Record deleted.");
                        IsBusy = false;
                        dlg.Hide();
                    }
                }
            }
            else
            {
                _dialogService.ShowToast("Product can not be deleted in " + EnumHelper.GetDescription(this.PurchaseReturn.Status) + " transactions");
            }
        }


        /// <summary>
        /// Deletes on the server first. Only a 204 No Content reply removes the attachment locally
        /// and resizes the attachment area; any other status is reported as data in use.
        /// </summary>
        private async void OnDeleteAttachment(object obj)
        {
            using (var dlg = _dialogService.Loading("Loading"))
            {
                var attachment = obj as Attachment;
                if (attachment != null)
                {
                    dlg.Show();
                    var responseModel = await _mediaAttachmentService.DeleteAttachment(attachment.Id);
                    if (responseModel.StatusCode == HttpStatusCode.NoContent)
                    {
                        this.PurchaseReturn.Attachments.Remove(attachment);
                        _dialogService.ShowToast("Attachment has been deleted successfully.");
                        Height = SetHieghtRequest(PurchaseReturn.Attachments.Count);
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
        /// Detaching before attaching keeps exactly one subscription, even after repeated taps. The
        /// URL is the server address, then api/{company}/{branch}/attachments/doc/, then the
        /// attachment id, and it is sent with the JWT from settings.
        /// </summary>
        private void OnDownload(object obj)
        {
            using (var dlg = _dialogService.Loading("Loading"))
            {
                var attachment = obj as Attachment;
                if (attachment != null)
                {
                    downloader.OnFileDownloaded -= OnFileDownloaded;
                    downloader.OnFileDownloaded += OnFileDownloaded;
                    downloader.DownloadFile(_settingsService.ServerAddressSetting + string.Format("api/{0}/{1}/attachments/doc/", _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting) + attachment.Id, attachment.Name, _settingsService.JWTTokenSetting);
                }
            }
        }
        /// <summary>
        /// Fetches the PDF of the saved return, copies it into memory and hands it to the platform
        /// ISave service as "PurchaseReturn-{Number}.pdf". A null stream just ends the handler.
        /// </summary>
        private async void OnPDFPurchaseReturn()
        {
            using (var dlg = _dialogService.Loading("Loading"))
            {
                IsBusy = true;
                Stream stream = await GetPdfStreamAsync();
                if (stream == null)
                {
                    IsBusy = false;
                    return;
                }
                MemoryStream ms = new MemoryStream();
                stream.CopyStream(ms);

                DependencyService.Get<ISave>().Save("PurchaseReturn-" + this.PurchaseReturn.Number + ".pdf", "application/pdf", ms);
                IsBusy = false;
            }


        }

        /// <summary>
        /// Same as the PDF download, but hands the file to ISave.Send. The file name adds the
        /// vendor name, so PurchaseReturn.Vendor must be set.
        /// </summary>
        private async void OnSendPurchaseReturn()
        {
            using (var dlg = _dialogService.Loading("Loading"))
            {
                IsBusy = true;
                Stream stream = await GetPdfStreamAsync();
                if (stream == null)
                {
                    IsBusy = false;
                    return;
                }
                MemoryStream ms = new MemoryStream();
                stream.CopyStream(ms);
                DependencyService.Get<ISave>().Send("PurchaseReturn-" + this.PurchaseReturn.Number + "-" + this.PurchaseReturn.Vendor.Name + ".pdf", "application/pdf", ms);
                IsBusy = false;
            }
        }
        /// <summary>
        /// Builds a relative URI on the base client's address for the return's PDF, so the return
        /// needs a saved Id. It returns the stream that ReadPdfStreamAsync produces from the
        /// pending request.
        /// </summary>
        private async Task<Stream> GetPdfStreamAsync()
        {
            var endpoint = new Uri(string.Format("/api/{0}/{1}/PurchaseReturns/{2}/Pdf", _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, PurchaseReturn.Id), UriKind.Relative);
            var request = new HttpRequestMessage(HttpMethod.Get, endpoint);
            return await ReadPdfStreamAsync(client.SendAsync(request));
        }
        /// <summary>
        /// Captures a photo and uploads it as an attachment with Source "PurchaseReturn" and the
        /// current return's Id, or 0 when there is no return. It then appends the attachments the
        /// server returns.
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
                    Directory = "DorleFens",
                    SaveToAlbum = true,
                    CompressionQuality = 75,
                    CustomPhotoSize = 50,
                    PhotoSize = Plugin.Media.Abstractions.PhotoSize.MaxWidthHeight,
                    MaxWidthHeight = 2000,
                    DefaultCamera = Plugin.Media.Abstractions.CameraDevice.Front
                });

                // A cancelled capture returns null and ends the handler.
                if (file == null)
                    return;
                StreamPart fileStreamPart = null;
                Stream fileStream = file.GetStream();
                fileStreamPart = new StreamPart(fileStream, Path.GetFileName(file.Path));

                if (fileStream != null)
                {
                    using (var dlg = _dialogService.Loading("Loading"))
                    {
                        // 5242880 bytes is 5 × 1024 × 1024, the 5 MB limit named in the toast.
                        // Larger files are never uploaded.
                        if (fileStream.Length <= 5242880)
                        {
                            var response = await _mediaAttachmentService.AddAttachment(new Attachment
                            {
                                SourceId = this.PurchaseReturn != null ? this.PurchaseReturn.Id : 0,
                                Source = "PurchaseReturn",
                                Files = new List<StreamPart>() { fileStreamPart }
                            });
                            if (response.StatusCode == HttpStatusCode.Created || response.StatusCode == HttpStatusCode.OK)
                            {
                                // The list is created on first use, because a return can arrive
                                // without one.
                                PurchaseReturn.Attachments = PurchaseReturn.Attachments ?? new ObservableCollection<Attachment>();

                                // The server may return several attachments. Each one is rebuilt
                                // locally, with its Name taken from the file-name part of its
                                // Path.
                                foreach (var item in response.ModelList)
                                {
                                    Attachment attachment = new Attachment
                                    {
                                        Id = item != null ? item.Id : 0,
                                        SourceId = this.PurchaseReturn?.Id,
                                        Source = "PurchaseReturn",
                                        Path = item.Path,
                                        Name = Path.GetFileName(item.Path)
                                    };
                                    this.PurchaseReturn.Attachments.Add(attachment);
                                }
                                // The attachment area is resized to the new count.
                                Height = SetHieghtRequest(PurchaseReturn.Attachments.Count);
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
                // Only storage-permission errors are shown to the user; other exceptions end the
                // handler silently.
                if (ex.Message.ToLower().Contains("storage permission(s) are required"))
                {
                    _dialogService.ShowToast(ex.Message);
                }
            }
        }
        /// <summary>
        /// A one-shot handler: it detaches itself before reporting success or failure, so the next
        /// download must subscribe again.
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
        /// Same upload flow as OnPictureTake, but picks a medium-sized image from the gallery and
        /// also sends its file name.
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
                var file = await Plugin.Media.CrossMedia.Current.PickPhotoAsync(new Plugin.Media.Abstractions.PickMediaOptions
                {
                    PhotoSize = Plugin.Media.Abstractions.PhotoSize.Medium,
                });

                if (file == null)
                    return;
                StreamPart fileStreamPart = null;
                Stream fileStream = file.GetStream();
                fileStreamPart = new StreamPart(fileStream, Path.GetFileName(file.Path));

                if (fileStreamPart != null)
                {
                    using (var dlg = _dialogService.Loading("Loading"))
                    {
                        if (fileStream.Length <= 5242880)
                        {
                            var response = await _mediaAttachmentService.AddAttachment(new Attachment
                            {
                                SourceId = this.PurchaseReturn != null ? this.PurchaseReturn.Id : 0,
                                Name = Path.GetFileName(file.Path),
                                Source = "PurchaseReturn",
                                Files = new List<StreamPart>() { fileStreamPart }

                            });
                            if (response.StatusCode == HttpStatusCode.Created || response.StatusCode == HttpStatusCode.OK)
                            {
                                PurchaseReturn.Attachments = PurchaseReturn.Attachments ?? new ObservableCollection<Attachment>();

                                foreach (var item in response.ModelList)
                                {
                                    Attachment attachment = new Attachment
                                    {
                                        Id = item != null ? item.Id : 0,
                                        SourceId = this.PurchaseReturn?.Id,
                                        Source = "PurchaseReturn",
                                        Path = item.Path,
                                        Name = Path.GetFileName(item.Path)
                                    };
                                    this.PurchaseReturn.Attachments.Add(attachment);
                                }
                                Height = SetHieghtRequest(PurchaseReturn.Attachments.Count);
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


        public ICommand PercentChangeCommand => new Command(PercentChange);
        public ICommand RoundOffChangeCommand => new Command(RoundOffChange);
        public ICommand ExchangeRateChangeCommand => new Command(ExchangeRateChange);
        public ICommand AmountChangeCommand => new Command(AmountChange);

        /// <summary>
        /// Applies the header percent to the current gross without a full recalculation. Gross 180
        /// at 5% gives a discount of 9, and the net becomes 180 − 9 + round-off + tax. It computes
        /// only when flag is 0; when flag is 1 it just resets it, skipping that one call.
        /// </summary>
        public void PercentChange()
        {
            if (flag == 0)
            {
                PurchaseReturn.DiscountAmount = (PurchaseReturn.GrossAmount / 100) * (PurchaseReturn.DiscountPercent.HasValue ? PurchaseReturn.DiscountPercent.Value : decimal.Zero);
                PurchaseReturn.NetAmount = PurchaseReturn.GrossAmount - (PurchaseReturn.DiscountAmount.HasValue ? PurchaseReturn.DiscountAmount.Value : decimal.Zero) + PurchaseReturn.ManualRoundOff + PurchaseReturn.TaxAmount;
                if (this.ShowExchangeRate)
                {
                    this.PurchaseReturn.NetInForgienCurrency = this.PurchaseReturn.NetAmount;
                    this.PurchaseReturn.NetAmount = this.PurchaseReturn.NetInForgienCurrency * this.PurchaseReturn.ExchangeRate;
                }
            }
            if (flag == 1)
            {
                flag = 0;
            }
        }
        /// <summary>
        /// A typed discount amount takes priority over the percent. The percent is cleared, with
        /// flag set to 1 so the following PercentChange is skipped, and the net is recomputed from
        /// the amount.
        /// </summary>
        public void AmountChange()
        {
            if (PurchaseReturn.DiscountPercent != null)
            {
                flag = 1;
                PurchaseReturn.DiscountPercent = null;
            }
            // A null discount counts as 0. Gross and tax are used as last computed.
            var DiscountAmount = PurchaseReturn.DiscountAmount != null ? PurchaseReturn.DiscountAmount : 0;
            PurchaseReturn.NetAmount = PurchaseReturn.GrossAmount - (DiscountAmount.HasValue ? DiscountAmount.Value : decimal.Zero) + PurchaseReturn.ManualRoundOff + PurchaseReturn.TaxAmount;

            if (this.ShowExchangeRate)
            {
                this.PurchaseReturn.NetInForgienCurrency = this.PurchaseReturn.NetAmount;
                this.PurchaseReturn.NetAmount = this.PurchaseReturn.NetInForgienCurrency * this.PurchaseReturn.ExchangeRate;
            }
        }
        /// <summary>
        /// Recomputes the net only; gross, discount and tax stay as last calculated, so a round-off
        /// of 0.05 on 180 − 9 + 9 gives 180.05.
        /// </summary>
        public void RoundOffChange()
        {

            var discountAmount = PurchaseReturn.DiscountAmount.HasValue ? PurchaseReturn.DiscountAmount : 0;
            PurchaseReturn.NetAmount = PurchaseReturn.GrossAmount - (discountAmount.HasValue ? discountAmount.Value : decimal.Zero) + PurchaseReturn.TaxAmount + PurchaseReturn.ManualRoundOff;

            // The net recomputed above is in the document currency, so it is stored as the foreign
            // figure and converted again by the current rate.
            if (this.ShowExchangeRate)
            {
                this.PurchaseReturn.NetInForgienCurrency = this.PurchaseReturn.NetAmount;
                this.PurchaseReturn.NetAmount = this.PurchaseReturn.NetInForgienCurrency * this.PurchaseReturn.ExchangeRate;
            }
        }


        /// <summary>
        /// Runs the full recalculation, so the converted net uses the new rate and
        /// NetInForgienCurrency is rebuilt from the lines.
        /// </summary>
        public void ExchangeRateChange()
        {
            CalculateTotalAmount();
        }


        #endregion
        /// <summary>
        /// Loads the lookup lists, then configures the form. When data holds a return, it fetches
        /// the full record and sets up the form for its status; when data is null, it prepares a
        /// new return through RefreshData.
        /// </summary>
        public override async Task InitializeAsync(object data)
        {
            using (var dialog = _dialogService.Loading("Loading"))
            {
                PageTitle = "Add Purchase Return";
                ShowEntry = true;
                IsEnabled = true;
                IsVendorEnabled = true;
                Height = 0;

                var vendorResponse = await _vendorService.GetAllVendors(null);
                // A null vendor response leaves VendorList null, and the vendor lookups below then
                // find nothing.
                VendorList = vendorResponse != null ? vendorResponse.ModelList.ToObservableCollection() : null;
                var currencyResponse = await _currencyService.GetAllCurrencyAPI();
                CurrencyList = currencyResponse?.ModelList;
                var seriesResponse = await _purchaseReturnService.GetSeries();
                SeriesList = seriesResponse?.ModelList;
                // Master groups are fetched only when the feature is enabled, so MasterGroupsList
                // stays null otherwise.
                if (MasterGroupEnable)
                {
                    var masterGroupResponse = await _masterGroupService.GetAllMasterGroup();
                    MasterGroupsList = masterGroupResponse?.ModelList;
                }

                if (data != null)
                {
                    PageTitle = "Edit Purchase Return";
                    var responseModel = await _purchaseReturnService.GetPurchaseReturnById((PurchaseReturn)data);
                    // Falls back to the object that was passed in when the fetch returns no model.
                    PurchaseReturn = responseModel?.Model ?? (PurchaseReturn)data;
                    // Approved or later hides the entry fields; further down it also disables
                    // editing and vendor changes.
                    if (PurchaseReturn.Status >= PurchaseReturnStatus.Approved)
                    {
                        ShowEntry = false;
                    }

                    // A vendor missing from the list is added from the return's own vendor
                    // snapshot, so the picker can still select and show it. PurchaseReturn.Vendor
                    // must be present.
                    bool vendorExists = VendorList != null && VendorList.Any(a => a.Id == PurchaseReturn?.VendorId);
                    if (!vendorExists)
                    {
                        VendorList.Add(new Vendor
                        {
                            Id = PurchaseReturn.VendorId,
                            CurrencyCode = PurchaseReturn.Vendor.CurrencyCode,
                            CurrencySymbol = PurchaseReturn.Vendor.CurrencySymbol,
                            Name = PurchaseReturn.Vendor.Name
                        });
                    }
                    // Selecting the stored vendor takes the setter's val path. The stored discount
                    // percent and rate are kept, and because the vendor id does not change, the
                    // lines are not cleared.
                    SelectedVendor = VendorList?.FirstOrDefault(a => a.Id == PurchaseReturn?.VendorId);

                    if (MasterGroupEnable && PurchaseReturn?.MasterGroupId != null)
                    {
                        SelectedMasterGroup = MasterGroupsList.Find(a => a.Id == PurchaseReturn?.MasterGroupId);
                    }
                    // Any status past Pending gets the plain read title.
                    if (PurchaseReturn.Status > PurchaseReturnStatus.Pending)
                    {
                        PageTitle = "Purchase Return";
                    }
                    if (PurchaseReturn.Status >= PurchaseReturnStatus.Approved)
                    {
                        IsEnabled = false;
                        IsVendorEnabled = false;
                    }
                    if (PurchaseReturn?.Currency != null)
                    {
                        // The currency is matched here by id, not by code as in the vendor setter.
                        SelectedCurrency = CurrencyList?.Find(a => a.Id == PurchaseReturn?.CurrencyId);
                    }
                    // ShowExchangeRate was set by the vendor selection. The stored NetAmount is
                    // treated as the foreign net and converted: 100 at a rate of 80 gives 8000.
                    if (ShowExchangeRate)
                    {
                        PurchaseReturn.NetInForgienCurrency = PurchaseReturn.NetAmount;
                        PurchaseReturn.NetAmount = PurchaseReturn.NetInForgienCurrency * PurchaseReturn.ExchangeRate;
                    }
                    foreach (var item in PurchaseReturn.PurchaseReturnDetails)
                    {
                        // As in revise mode, IsValidForm ends up reflecting only the last line's
                        // Taxes.
                        IsValidForm = item.Taxes != null;
                        item.MyQuantity = decimal.Round((item.Quantity.HasValue ? item.Quantity.Value : decimal.Zero), item.Product.FractionalUnit ? 2 : 0).ToString() + " " + item.Product.Symbol;
                        item.DiscountAmount = item.Discounts.Count > 0 ? item.Discounts.Where((PurchaseReturnDetailDiscount d) => d.AppliedOn == DiscountAppliedOn.GrossAmount).Sum((PurchaseReturnDetailDiscount t) => t.DiscountAmount) : decimal.Zero;
                    }
                    // A return kept from the list has no attachment list, which counts as none.
                    Height = SetHieghtRequest(PurchaseReturn.Attachments?.Count ?? 0);
                }
                else
                {
                    // A new return gets its currency defaults and a details collection.
                    RefreshData();
                }
            }
        }

        /// <summary>
        /// Gives a zero CurrencyId the settings currency and selects it. When multi-currency is
        /// off, it then forces the document onto the base CurrencyId, whatever was chosen.
        /// </summary>
        private void RefreshData()
        {
            PurchaseReturn.CurrencyId = PurchaseReturn.CurrencyId == 0 ? _settingsService.CurrencyIdSetting : PurchaseReturn.CurrencyId;
            SelectedCurrency = CurrencyList?.Find(a => a.Id == PurchaseReturn?.CurrencyId);
            if (!MultiCurrencyEnable)
            {
                SelectedCurrency = CurrencyList?.Find(a => a.Id == CurrencyId);
                PurchaseReturn.CurrencyId = CurrencyId;
            }
            // Guarantees a details collection for the handlers that add lines.
            PurchaseReturn.PurchaseReturnDetails = PurchaseReturn.PurchaseReturnDetails ?? new ObservableCollection<PurchaseReturnDetail>();
        }

        private void GetImageStream(Attachment item)
        {
            var endpoint = new Uri("/api/" + _settingsService.ActiveCompanySetting + "/attachments/doc/" + item.Id.ToString(), UriKind.Relative);
            var request = new HttpRequestMessage(HttpMethod.Get, endpoint);
            var response = client.SendAsync(request);
        }
        /// <summary>
        /// Offers camera or gallery. Take Photo starts the camera flow, and Upload Photo starts the
        /// gallery flow, receiving obj.
        /// </summary>
        private async void OnTakeAttachment(object obj)
        {
            var result = await Xamarin.Forms.Application.Current.MainPage.DisplayActionSheet("Attachments", "Cancel", null, "Take Photo", "Upload Photo");

            switch (result)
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
        /// obj is the tapped Attachment, passed on to delete or download; Cancel and a dismissed
        /// sheet do nothing.
        /// </summary>
        private async void OnAttachmentOptions(object obj)
        {
            var result = await Xamarin.Forms.Application.Current.MainPage.DisplayActionSheet("Attachments", "Cancel", null, "Download", "Delete");

            switch (result)
            {
                case "Delete":
                    OnDeleteAttachment(obj);
                    break;
                case "Download":
                    OnDownload(obj);
                    break;
            }

        }



    }
}
