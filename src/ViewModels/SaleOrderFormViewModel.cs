/*
 * Backs the add, edit, view and revise form for one sale order. It loads the customer, currency,
 * series and master-group pickers, holds the SaleOrder being edited, and recomputes its totals
 * from the line items. InitializeAsync runs first: it fills the lists, then either reloads an
 * existing order by Id or calls RefreshData for a new one. Each assignment of SaleOrder re-runs
 * ShowActionButtons, and OnDisplayActionSheetCommand applies the same Id, Status and invoice or
 * delivery count tests to choose the options it offers. Line items are edited on
 * SaleOrderDetailFormViewModel and come back through MessagingCenter, which triggers
 * CalculateTotalAmount. Successful server actions broadcast a MessagingCenter message and usually
 * navigate back.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Refit;
using LorroTix.Constants;
using LorroTix.Enumerations;
using LorroTix.Extensions;
using LorroTix.Models;
using LorroTix.Services.Interface;
using LorroTix.ViewModels.Base;
using Syncfusion.XForms.PopupLayout;
using Xamarin.Forms;

namespace LorroTix.ViewModels
{
    /// <summary>
    /// State shared by the methods below: the current SaleOrder, the picker selections that write
    /// through to it, the visibility flags set by ShowActionButtons, and ItemIndex from the last
    /// swipe.
    /// </summary>
    class SaleOrderFormViewModel : ViewModelBase
    {
        #region Dependency 

        private readonly ISaleOrderService _saleOrderService;
        private readonly IMasterGroupService _masterGroupService;
        private readonly ICustomerService _customerService;
        private readonly ICurrencyService _currencyService;
        private readonly IAttachmentService _mediaAttachmentService;
        private readonly IProductService _productService;
        /// <summary>
        /// Resolved once, when the view model is built. OnDownload attaches OnFileDownloaded to it
        /// before each download, and the handler detaches itself when the first result arrives.
        /// </summary>
        private IDownloader downloader = DependencyService.Get<IDownloader>();

        #endregion

        #region Properties
        //Picker Items
        public int flag { get; set; } = 1;
        /// <summary>
        /// Row index of the last swiped detail line, written by OnSwipe. A value of -1 makes
        /// OnDeleteSaleOrderDetail show a toast instead of removing a row.
        /// </summary>
        public int ItemIndex { get; set; }

        private SaleOrder saleOrder;
        /// <summary>
        /// The setter re-runs ShowActionButtons, so the button set follows every replacement of the
        /// order: construction, reload, copy and Save And New. ShowActionButtons reads
        /// SaleOrder.Id, so the assigned value must not be null.
        /// </summary>
        public SaleOrder SaleOrder
        {
            get => saleOrder;
            set
            {
                SetProperty(ref saleOrder, value);
                ShowActionButtons();
            }
        }

        /// <summary>
        /// Chooses the visible buttons from Id, Status, InvoicesCount and DeliveriesCount. The
        /// first test that matches sets all ten flags, true or false, and returns, so no flag keeps
        /// a value from an earlier status. The tests run in a fixed order. An order with both
        /// invoices and deliveries takes the invoice branch. Example: an Approved order with
        /// InvoicesCount 2 and DeliveriesCount 1 shows revise-approved, create-invoice, cancel and
        /// copy/print, and hides create-delivery.
        /// </summary>
        private void ShowActionButtons()
        {
            // Completed and PartiallyCancelled orders are read-only, so only copy/print stays
            // visible.
            if (SaleOrder.Id > 0)
            {
                if (SaleOrder.Status == SaleOrderStatus.Completed || SaleOrder.Status == SaleOrderStatus.PartiallyCancelled)
                {
                    #region show buttons
                    ShowCopyPrintButton = true;
                    #endregion

                    #region hide buttons
                    ShowOptionButton = ShowSaveButton = ShowReviseButton = ShowCreateInvoiceButton =
                    ShowCreateDeliveryButton = ShowCompletedButton = ShowPendingOptionButton = ShowReviseButtonApproved = ShowCancelButton = false;
                    #endregion
                    return;
                }
            }

            // For Delivered and PartiallyDelivered orders, a positive invoice count leads to the
            // create-invoice button. The delivery-count branches further down apply only when the
            // invoice count is not positive.
            if (SaleOrder.Id > 0 && SaleOrder.Status == SaleOrderStatus.Delivered && SaleOrder.InvoicesCount > 0)
            {
                #region show buttons

                ShowCreateInvoiceButton = ShowCompletedButton = ShowCopyPrintButton = true;
                #endregion

                #region hide buttons

                ShowOptionButton = ShowSaveButton = ShowReviseButton = ShowCreateDeliveryButton =
                ShowPendingOptionButton = ShowReviseButtonApproved = ShowCancelButton = false;
                #endregion
                return;
            }
            else
            {
                // PartiallyDelivered offers cancel where Delivered offers completed. This matches
                // the Cancelled and Completed options in the action sheet.
                if (SaleOrder.Id > 0 && SaleOrder.Status == SaleOrderStatus.PartiallyDelivered && SaleOrder.InvoicesCount > 0)
                {
                    #region show buttons
                    ShowCreateInvoiceButton = ShowCancelButton = ShowCopyPrintButton = true;
                    #endregion

                    #region hide buttons
                    ShowOptionButton = ShowSaveButton = ShowReviseButton = ShowCreateDeliveryButton =
                     ShowCompletedButton = ShowPendingOptionButton = ShowReviseButtonApproved = false;
                    #endregion
                    return;
                }
                else
                {
                    if (SaleOrder.Id > 0 && SaleOrder.Status == SaleOrderStatus.Delivered && SaleOrder.DeliveriesCount > 0)
                    {
                        #region show buttons
                        ShowCreateDeliveryButton = ShowCompletedButton = ShowCopyPrintButton = true;
                        #endregion

                        #region hide buttons
                        ShowOptionButton = ShowSaveButton = ShowReviseButton = ShowCreateInvoiceButton =
                                 ShowPendingOptionButton = ShowReviseButtonApproved = ShowCancelButton = false;
                        #endregion
                        return;
                    }
                    else
                    {
                        if (SaleOrder.Id > 0 && SaleOrder.Status == SaleOrderStatus.PartiallyDelivered && SaleOrder.DeliveriesCount > 0)
                        {
                            #region show buttons
                            ShowCreateDeliveryButton = ShowCancelButton = ShowCopyPrintButton = true;
                            #endregion

                            #region hide buttons
                            ShowOptionButton = ShowSaveButton = ShowReviseButton = ShowCreateInvoiceButton =
                                ShowCompletedButton = ShowPendingOptionButton = ShowReviseButtonApproved = false;
                            #endregion
                            return;
                        }
                        else
                        {
                            // A saved Pending order can still be saved and has the options menu,
                            // but it has no pending option, because it already has that status.
                            if (SaleOrder.Id > 0 && SaleOrder.Status == SaleOrderStatus.Pending)
                            {
                                #region show buttons
                                ShowOptionButton = ShowCopyPrintButton = ShowSaveButton = true;
                                #endregion

                                #region hide buttons
                                ShowReviseButton = ShowCreateInvoiceButton =
                                              ShowCreateDeliveryButton = ShowCompletedButton = ShowPendingOptionButton = ShowReviseButtonApproved = ShowCancelButton = false;
                                #endregion
                                return;
                            }
                            else
                            {
                                // Cancelled orders keep only copy/print, the same as Completed
                                // ones.
                                if (SaleOrder.Id > 0 && SaleOrder.Status == SaleOrderStatus.Cancelled)
                                {
                                    #region show buttons
                                    ShowCopyPrintButton = true;
                                    #endregion

                                    #region hide buttons
                                    ShowOptionButton = ShowSaveButton = ShowReviseButton = ShowCreateInvoiceButton =
                                           ShowCreateDeliveryButton = ShowCompletedButton = ShowPendingOptionButton = ShowReviseButtonApproved = ShowCancelButton = false;
                                    #endregion
                                    return;
                                }
                                else
                                {
                                    // The three Approved branches differ only in which create
                                    // buttons they show: invoice only, delivery only, or both when
                                    // neither count is positive.
                                    if (SaleOrder.Id > 0 && SaleOrder.Status == SaleOrderStatus.Approved && SaleOrder.InvoicesCount > 0)
                                    {
                                        #region show buttons
                                        ShowReviseButtonApproved = ShowCreateInvoiceButton = ShowCancelButton = ShowCopyPrintButton = true;
                                        #endregion

                                        #region hide buttons
                                        ShowOptionButton = ShowSaveButton = ShowReviseButton = ShowCreateDeliveryButton =
                                           ShowCompletedButton = ShowPendingOptionButton = false;
                                        #endregion
                                        return;
                                    }
                                    else
                                    {
                                        if (SaleOrder.Id > 0 && SaleOrder.Status == SaleOrderStatus.Approved && SaleOrder.DeliveriesCount > 0)
                                        {
                                            #region show buttons
                                            ShowReviseButtonApproved = ShowCreateDeliveryButton = ShowCancelButton = ShowCopyPrintButton = true;
                                            #endregion

                                            #region hide buttons
                                            ShowOptionButton = ShowSaveButton = ShowReviseButton = ShowCreateInvoiceButton =
                                             ShowCompletedButton = ShowPendingOptionButton = false;
                                            #endregion
                                            return;
                                        }
                                        else
                                        {
                                            if (SaleOrder.Id > 0 && SaleOrder.Status == SaleOrderStatus.Approved)
                                            {
                                                #region show buttons

                                                ShowReviseButtonApproved = ShowCreateInvoiceButton = ShowCreateDeliveryButton = ShowCancelButton = ShowCopyPrintButton = true;
                                                #endregion

                                                #region hide buttons
                                                ShowOptionButton = ShowSaveButton = ShowReviseButton =
                                            ShowCompletedButton = ShowPendingOptionButton = false;
                                                #endregion
                                                return;
                                            }
                                            else
                                            {
                                                // A saved order with Default status is the only case
                                                // that shows the pending option next to save and the
                                                // options menu.
                                                if (SaleOrder.Id > 0 && SaleOrder.Status == SaleOrderStatus.Default)
                                                {
                                                    #region show buttons

                                                    ShowSaveButton = ShowPendingOptionButton = ShowOptionButton = ShowCopyPrintButton = true;

                                                    #endregion

                                                    #region hide buttons
                                                    ShowReviseButton = ShowCreateInvoiceButton =
                                                ShowCreateDeliveryButton = ShowCompletedButton = ShowReviseButtonApproved = ShowCancelButton = false;
                                                    #endregion
                                                    return;
                                                }
                                            }
                                        }
                                    }

                                }

                            }

                        }

                    }


                }
            }


            #region Default Options

            // Reached by a new order (Id 0) and by any saved order that no test above matches.
            // Example: a Delivered order with both counts at zero ends here and shows only Save.
            ShowSaveButton = true;
            ShowOptionButton = ShowReviseButton = ShowCopyPrintButton = ShowCreateInvoiceButton = ShowCreateDeliveryButton = ShowCompletedButton = ShowPendingOptionButton = ShowReviseButtonApproved = ShowCancelButton = false;

            #endregion
        }
        /// <summary>
        /// True when the order's currency differs from the currency in settings. While true,
        /// CalculateTotalAmount, PercentChange, AmountChange and InitializeAsync treat the computed
        /// net as foreign and multiply it by ExchangeRate.
        /// </summary>
        private bool showExchangeRate;
        public bool ShowExchangeRate
        {
            get => showExchangeRate;
            set => SetProperty(ref showExchangeRate, value);
        }
        /// <summary>
        /// Set to "Red" when the order has no detail lines and to the other color otherwise. It is
        /// refreshed after each line edit, after a copy and after a save attempt that fails
        /// validation.
        /// </summary>
        private string saleOrderDetailButtonBorderColor;
        public string SaleOrderDetailButtonBorderColor
        {
            get => saleOrderDetailButtonBorderColor;
            set => SetProperty(ref saleOrderDetailButtonBorderColor, value);
        }
        private ObservableCollection<Customer> customerList;
        public ObservableCollection<Customer> CustomerList
        {
            get => customerList;
            set => SetProperty(ref customerList, value);
        }
        private Customer selectedCustomer;
        /// <summary>
        /// Runs while the user types in the customer autocomplete and reloads CustomerList filtered
        /// by the typed value. A null response from the service leaves CustomerList null.
        /// </summary>
        async void OnCustomerValueChange(Syncfusion.SfAutoComplete.XForms.ValueChangedEventArgs e)
        {
            CustomerList = (await _customerService.GetAllCustomers(null, e?.Value))?.ModelList.ToObservableCollection();
        }
        /// <summary>
        /// Choosing a customer writes its id, a Contact snapshot, its default discount percent and
        /// its currency into the order, then decides whether the exchange rate is shown. Clearing
        /// the choice only nulls SaleOrder.Customer. CustomerId keeps its last value.
        /// </summary>
        public Customer SelectedCustomer
        {
            get => selectedCustomer;
            set
            {
                SetProperty(ref selectedCustomer, value);
                bool IsSameCustomer = false;
                // IsSameCustomer is true only for a saved order whose stored customer is picked
                // again, for example when InitializeAsync restores the selection. In that case the
                // stored discount percent is kept rather than replaced by the customer's default.
                if (SaleOrder.Id > 0 && selectedCustomer != null && SaleOrder.CustomerId == selectedCustomer.Id)
                {
                    IsSameCustomer = true;
                }
                if (selectedCustomer != null)
                {
                    // Switching from one customer to a different one clears the lines, the
                    // attachments and every total. This reset runs only when the order's
                    // Attachments list is not null.
                    if (SaleOrder.CustomerId > 0 && SaleOrder.CustomerId != selectedCustomer.Id)
                    {
                        if (SaleOrder.Attachments != null)
                        {
                            SaleOrder.SaleOrderDetails.Clear();
                            SaleOrder.Attachments.Clear();
                            SaleOrder.GrossAmount = Decimal.Zero;
                            SaleOrder.DiscountAmount = Decimal.Zero;
                            SaleOrder.DiscountPercent = Decimal.Zero;
                            SaleOrder.TaxAmount = Decimal.Zero;
                            SaleOrder.NetAmount = Decimal.Zero;
                            SaleOrder.NetInForgienCurrency = Decimal.Zero;
                        }
                    }
                    if (!IsSameCustomer)
                        SaleOrder.DiscountPercent = SelectedCustomer.DiscountInPercent;
                    SaleOrder.CustomerId = selectedCustomer != null ? selectedCustomer.Id : 0;
                    SaleOrder.Customer = new Contact { Id = selectedCustomer.Id, CurrencyId = SelectedCustomer.CurrencyId, CurrencyCode = selectedCustomer.CurrencyCode, CurrencySymbol = selectedCustomer.CurrencySymbol, Name = selectedCustomer.Name };
                    // The currency is found by the customer's currency code. The SelectedCurrency
                    // setter copies the id, object, code and symbol onto the order. When no
                    // currency matches, the next line falls back to the currency id in settings.
                    SelectedCurrency = CurrencyList?.Find(a => a.Code == selectedCustomer?.CurrencyCode);
                    SaleOrder.CurrencyId = SelectedCurrency != null ? SelectedCurrency.Id : _settingsService.CurrencyIdSetting;
                    // Example: settings currency id 1 and customer currency id 3 give true. A
                    // CurrencyId of 0 never turns the exchange rate on.
                    ShowExchangeRate = SaleOrder.CurrencyId != 0 && _settingsService.CurrencyIdSetting != SaleOrder.CurrencyId;
                    if (ShowExchangeRate)
                    {
                        // The rate is rounded to two places for display only. For example, an
                        // ExchangeRate of 3.6725 shows as 3.67, followed by the base CurrencyCode.
                        // The stored rate is not changed.
                        SaleOrder.ExchangeRateMessage = $"1 {SaleOrder.Currency?.Code} = {decimal.Round(SaleOrder.ExchangeRate, 2)} {CurrencyCode}";
                    }
                }
                else
                    SaleOrder.Customer = null;
            }
        }
        private List<Currency> currencyList;
        public List<Currency> CurrencyList
        {
            get => currencyList;
            set => SetProperty(ref currencyList, value);
        }
        private Currency selectedCurrency;
        /// <summary>
        /// A null currency sets the order back to the settings currency id and leaves Currency,
        /// CurrencyCode and CurrencySymbol null. OnSave then treats the null code like the base
        /// currency and skips exchange-rate validation.
        /// </summary>
        public Currency SelectedCurrency
        {
            get => selectedCurrency;
            set
            {
                SetProperty(ref selectedCurrency, value);
                SaleOrder.CurrencyId = selectedCurrency?.Id ?? _settingsService.CurrencyIdSetting;
                SaleOrder.Currency = selectedCurrency;
                SaleOrder.CurrencyCode = selectedCurrency?.Code;
                SaleOrder.CurrencySymbol = selectedCurrency?.Symbol;
            }
        }
        private List<string> seriesList;
        public List<string> SeriesList
        {
            get => seriesList;
            set => SetProperty(ref seriesList, value);
        }
        private string selectedSeries;
        /// <summary>
        /// Writes the chosen series straight onto the order. OnSeriesChange sets it to null when
        /// the picker is emptied.
        /// </summary>
        public string SelectedSeries
        {
            get => selectedSeries;
            set
            {
                SetProperty(ref selectedSeries, value);
                SaleOrder.Series = selectedSeries;
            }
        }

        private List<MasterGroup> masterGroupsList;
        public List<MasterGroup> MasterGroupsList
        {
            get => masterGroupsList;
            set => SetProperty(ref masterGroupsList, value);
        }
        private MasterGroup selectedMasterGroup;
        /// <summary>
        /// A null group clears MasterGroupId. OnSave stops when MasterGroupId is null while master
        /// groups are both enabled and required.
        /// </summary>
        public MasterGroup SelectedMasterGroup
        {
            get => selectedMasterGroup;
            set
            {
                SetProperty(ref selectedMasterGroup, value);
                SaleOrder.MasterGroupId = selectedMasterGroup?.Id;
                SaleOrder.MasterGroup = selectedMasterGroup;
            }
        }

        #endregion

        #region Constructor 

        /// <summary>
        /// The first SaleOrder is assigned before the services are stored. This works because it
        /// needs only the inherited _settingsService, and its setter runs ShowActionButtons, which
        /// finds Id 0 and shows just Save. ExchangeRate starts at 1, so an order in the base
        /// currency converts nothing.
        /// </summary>
        public SaleOrderFormViewModel(IConnectionService connectionService, INavigationService navigationService, IDialogService dialogService, ISettingsService settingService, ISaleOrderService saleOrderService, IMasterGroupService masterGroupService, ICustomerService customerService, ICurrencyService currencyService, IAttachmentService mediaAttachmentService, IProductService productService) : base(connectionService, navigationService, dialogService, settingService)
        {
            SaleOrder = new SaleOrder { Date = DateTime.Now.Date, DeliveryDate = DateTime.Now.Date, CurrencyCode = _settingsService.CurrencyCodeSetting, ExchangeRate = 1 };
            // Totals, validation and saving all enumerate SaleOrderDetails, so the collection is
            // made non-null from the start.
            SaleOrder.SaleOrderDetails = SaleOrder.SaleOrderDetails ?? new ObservableCollection<SaleOrderDetail>();
            _saleOrderService = saleOrderService;
            _masterGroupService = masterGroupService;
            _customerService = customerService;
            _currencyService = currencyService;
            _productService = productService;
            _mediaAttachmentService = mediaAttachmentService;
        }
        #endregion

        #region Private Functions

        /// <summary>
        /// Rebuilds every total from the lines. Order totals are zeroed first. For each line the
        /// method computes each discount's amount, the line discount, the non-compound taxes, then
        /// the compound taxes in Sort order. It adds the line's stored NetAmount to the order
        /// GrossAmount, then applies the order-level discount and tax and converts with the
        /// exchange rate when needed.
        /// </summary>
        private void CalculateTotalAmount()
        {
            int conversionToHundred = 100;
            SaleOrder.GrossAmount = Decimal.Zero;
            SaleOrder.NetAmount = decimal.Zero;
            SaleOrder.NetInForgienCurrency = Decimal.Zero;
            SaleOrder.TaxAmount = Decimal.Zero;
            // A null DiscountAmount becomes zero. When DiscountPercent is not positive, this value
            // is kept as the order discount further down.
            if (SaleOrder.DiscountAmount == null)
                SaleOrder.DiscountAmount = Decimal.Zero;
            foreach (var item in SaleOrder.SaleOrderDetails)
            {
                if (item.Discounts.Count == 0)
                {
                    item.Discounts = new ObservableCollection<SaleOrderDetailDiscount>();
                }
                foreach (var discount in item.Discounts)
                {
                    // Examples with line gross 200 and quantity 4: Percent 10 gives 200*10/100 =
                    // 20. Amount 15 gives 15. Price 45 gives 200 - 4*45 = 20. The Value reads
                    // assume the field matching the type is set.
                    switch (discount.discountType)
                    {
                        case DiscountType.Percent:
                            discount.DiscountAmount = (item.GrossAmount * (discount.DiscountInPercent.Value) / 100);
                            break;
                        case DiscountType.Amount:
                            discount.DiscountAmount = discount.DiscountInAmount.Value;
                            break;
                        case DiscountType.Price:
                            discount.DiscountAmount = item.GrossAmount - (item.Quantity * discount.DiscountInPrice.Value);
                            break;
                    }
                }

                // Only discounts applied on GrossAmount reduce the line. Discounts with any other
                // AppliedOn still get an amount above but are left out of this sum.
                item.DiscountAmount = item.Discounts.Where(d => d.AppliedOn == DiscountAppliedOn.GrossAmount).Sum(t => t.DiscountAmount);

                // Lines with null Taxes keep whatever TaxAmount they already hold. That value
                // still goes into the order's tax sum.
                if (item.Taxes != null)
                {
                    decimal? TaxableAmount;
                    foreach (var tax in item.Taxes.Where(t => t.AppliedOn != SaleTaxAppliedOn.Compound))
                    {
                        if (item.DiscountAmount == null)
                            item.DiscountAmount = 0;
                        var grossAmount = item.GrossAmount;
                        tax.TaxRate = tax?.Tax?.Rate;

                        switch (tax.AppliedOn)
                        {
                            // The tax base is quantity times price, or quantity times
                            // DiscountInPrice when the line's discount type is "dp" with a
                            // positive DiscountInPrice. The line discount is then subtracted.
                            // Example: quantity 4, price 50, line discount 20, rate 5 give
                            // (200-20)*5/100 = 9.
                            case SaleTaxAppliedOn.SalePrice:
                                grossAmount = ((item.Quantity ?? 0) * (item.Price ?? 0));
                                if (item.discountType == "dp")
                                {
                                    if (item.DiscountInPrice > 0)
                                    {
                                        grossAmount = item.DiscountInPrice > 0 ? Convert.ToDecimal(item.DiscountInPrice) * (item.Quantity ?? 0) : 0;
                                    }
                                }
                                tax.TaxAmount = (grossAmount - (decimal)item.DiscountAmount) * (decimal)tax.TaxRate / 100;
                                break;
                            // Purchase-price tax ignores discounts. Example: quantity 4, purchase
                            // price 30, rate 5 give 120*5/100 = 6.
                            case SaleTaxAppliedOn.PurchasePrice:
                                grossAmount = ((item.Quantity ?? 0) * (item.PurchasePrice ?? 0));
                                tax.TaxAmount = grossAmount * (decimal)tax.TaxRate / 100;
                                break;
                            // An exclusive MRP adds tax on top of quantity times MRP. An inclusive
                            // MRP takes the tax out of it. Example: quantity 2, MRP 105, rate 5
                            // give 210, and the inclusive tax is 210 - 210/1.05 = 10.
                            case SaleTaxAppliedOn.MaximumRetailPrice:
                                grossAmount = ((item.Quantity ?? 0) * item.MaximumRetailPrice);
                                if (item.IsMRPExclusiveTax)
                                {

                                    tax.TaxAmount = grossAmount * (decimal)tax.TaxRate / 100;
                                }
                                else
                                {
                                    tax.TaxAmount = grossAmount - (grossAmount / ((decimal)tax.TaxRate / 100 + 1));
                                }
                                break;
                        }
                    }
                    // Each compound tax is charged on the taxable amount plus all non-compound
                    // taxes plus the compound taxes before it in Sort order. Example: taxable 180
                    // and non-compound 9 give 189. A 10% compound tax is 18.9, making 207.9, and a
                    // following 2% tax is 4.158.
                    TaxableAmount = item.GrossAmount - item.DiscountAmount;
                    decimal? TotalBeforeCompound = TaxableAmount + item.Taxes.Where(t => t.AppliedOn != SaleTaxAppliedOn.Compound).Sum(t => t.TaxAmount);
                    var OrderedTaxes = item.Taxes.Where(t => t.AppliedOn == SaleTaxAppliedOn.Compound).OrderBy(x => x.Sort);
                    foreach (var tax in OrderedTaxes)
                    {
                        tax.TaxRate = tax?.Tax?.Rate;
                        tax.TaxAmount = TotalBeforeCompound.Value * ((decimal)tax.TaxRate) / 100;
                        TotalBeforeCompound = TotalBeforeCompound + tax.TaxAmount;
                    }
                    item.TaxAmount = item.Taxes.Sum(t => t.TaxAmount);

                }


                // The order's GrossAmount adds up each line's NetAmount as stored on the line.
                // This method does not recompute the line's NetAmount.
                SaleOrder.GrossAmount = SaleOrder.GrossAmount + item.NetAmount;
            }
            SaleOrder.TaxAmount = SaleOrder.SaleOrderDetails.Sum(x => x.TaxAmount);

            // A positive DiscountPercent overrides any typed amount. Example: 5% of a gross of
            // 1000 gives 50. Otherwise the existing DiscountAmount is kept, which AmountChange
            // relies on after clearing the percent.
            SaleOrder.DiscountAmount = SaleOrder.DiscountPercent > 0 ? (SaleOrder.DiscountPercent / conversionToHundred) * SaleOrder.GrossAmount : SaleOrder.DiscountAmount;

            // Example: gross 1000, discount 50 and tax 60 give a net of 1010.
            SaleOrder.NetAmount = SaleOrder.GrossAmount - (SaleOrder.DiscountAmount ?? decimal.Zero) + SaleOrder.TaxAmount;
            // With a foreign currency, the computed net is kept as the foreign figure and
            // NetAmount becomes its base-currency value. Example: 1010 at rate 3.5 gives 3535.
            if (ShowExchangeRate)
            {
                SaleOrder.NetInForgienCurrency = SaleOrder.NetAmount;
                SaleOrder.NetAmount = SaleOrder.NetInForgienCurrency * SaleOrder.ExchangeRate;
            }
        }

        #endregion

        #region Commands
        /// <summary>
        /// Each read of these expression-bodied properties builds a new Command. The string
        /// parameter is the action key OnSave switches on: SaveAndNew, SaveAndClose,
        /// SaveAndContinue, SaveAndApprove or Revise.
        /// </summary>
        public ICommand SaveCommand => new Command<string>((string parameter) =>
        {
            OnSave(parameter);
        });
        public ICommand CancelCommand => new Command(OnCancelSaleOrder);
        public ICommand SeriesChangeCommand => new Command<Syncfusion.XForms.ComboBox.SelectionChangedEventArgs>(OnSeriesChange);
        public ICommand CustomerChangeCommand => new Command<Syncfusion.SfAutoComplete.XForms.SelectionChangedEventArgs>(OnCustomerChange);

        /// <summary>
        /// Fires as text changes in the customer box. It differs from CustomerChangeCommand, which
        /// fires on selection.
        /// </summary>
        public ICommand CustomerValueCommand => new Command<Syncfusion.SfAutoComplete.XForms.ValueChangedEventArgs>(OnCustomerValueChange);
        public ICommand TakeCommand => new Command(OnPictureTake);
        public ICommand TakeAttachment => new Command(OnTakeAttachment);
        public ICommand AttachmentOptions => new Command(OnAttachmentOptions);

        public ICommand PickCommand => new Command(OnPicturePick);
        public ICommand DeleteAttachmentCommand => new Command<object>(OnDeleteAttachment);
        public ICommand DownloadCommand => new Command<object>(OnDownload);
        public ICommand SaleOrderDetailCommand => new Command<Syncfusion.ListView.XForms.ItemTappedEventArgs>(OnSaleOrderDetail);
        /// <summary>
        /// Records which row was swiped, so that DeleteCommand, whose own parameter is ignored,
        /// knows which line to remove.
        /// </summary>
        public ICommand SwipeCommand => new Command<Syncfusion.ListView.XForms.SwipingEventArgs>(OnSwipe);
        public ICommand MasterGroupChangeCommand => new Command<Syncfusion.XForms.ComboBox.SelectionChangedEventArgs>(OnMasterGroupChange);
        public ICommand DeleteCommand => new Command<object>(OnDeleteSaleOrderDetail);
        public ICommand DisplayActionSheetCommand => new Command<object>(OnDisplayActionSheetCommand);

        /// <summary>
        /// Builds an options sheet for the order's state. Except in revise mode, it runs the same
        /// tests in the same order as ShowActionButtons, so the options offered agree with the
        /// buttons shown. Each label is routed to its handler. A returned string that matches no
        /// case does nothing.
        /// </summary>
        async void OnDisplayActionSheetCommand(object sender)
        {

            // In this class only OnOpenReviseSaleOrder sets ShowReviseButton to true. In revise
            // mode the sheet offers only Revise, which submits through OnSave("Revise").
            if (ShowReviseButton)
            {
                var Action = await Application.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Revise");
                if (Action != "Cancel")
                {
                    switch (Action)
                    {
                        case "Revise":
                            OnSave("Revise");
                            break;
                    }
                }
            }
            else
            {
                // Completed and PartiallyCancelled orders get only the read-only actions: copy,
                // PDF download and send.
                if (SaleOrder.Id > 0 && (SaleOrder.Status == SaleOrderStatus.Completed || SaleOrder.Status == SaleOrderStatus.PartiallyCancelled))
                {
                    var Action = await Application.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Copy", "Download PDF", "Send");
                    if (Action != "Cancel")
                    {
                        switch (Action)
                        {
                            case "Copy":
                                OnCopySaleOrder();
                                break;
                            case "Download PDF":
                                OnPDFSaleOrder();
                                break;
                            case "Send":
                                OnSendSaleOrder();
                                break;
                        }
                    }
                }
                else
                {
                    // Same split as ShowActionButtons: a positive invoice count wins over a
                    // positive delivery count for Delivered and PartiallyDelivered orders.
                    if (SaleOrder.Id > 0 && SaleOrder.Status == SaleOrderStatus.Delivered && SaleOrder.InvoicesCount > 0)
                    {
                        var Action = await Application.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Create Sale Invoice", "Completed", "Copy", "Download PDF", "Send");
                        if (Action != "Cancel")
                        {
                            switch (Action)
                            {
                                case "Create Sale Invoice":
                                    OnCreateSaleInvoice();
                                    break;
                                case "Completed":
                                    OnMarkAsCompleted();
                                    break;
                                case "Copy":
                                    OnCopySaleOrder();
                                    break;
                                case "Download PDF":
                                    OnPDFSaleOrder();
                                    break;
                                case "Send":
                                    OnSendSaleOrder();
                                    break;

                            }
                        }
                    }
                    else
                    {
                        if (SaleOrder.Id > 0 && SaleOrder.Status == SaleOrderStatus.PartiallyDelivered && SaleOrder.InvoicesCount > 0)
                        {
                            var Action = await Application.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Create Sale Invoice", "Cancelled", "Copy", "Download PDF", "Send");
                            if (Action != "Cancel")
                            {
                                switch (Action)
                                {
                                    case "Create Sale Invoice":
                                        OnCreateSaleInvoice();
                                        break;
                                    case "Cancelled":
                                        OnMarkAsCancelled();
                                        break;
                                    case "Copy":
                                        OnCopySaleOrder();
                                        break;
                                    case "Download PDF":
                                        OnPDFSaleOrder();
                                        break;
                                    case "Send":
                                        OnSendSaleOrder();
                                        break;
                                }
                            }
                        }
                        else
                        {
                            if (SaleOrder.Id > 0 && SaleOrder.Status == SaleOrderStatus.Delivered && SaleOrder.DeliveriesCount > 0)
                            {
                                var Action = await Application.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Create Sale Delivery", "Completed", "Copy", "Download PDF", "Send");
                                if (Action != "Cancel")
                                {
                                    switch (Action)
                                    {
                                        case "Create Sale Delivery":
                                            OnCreateSaleDelivery();
                                            break;
                                        case "Completed":
                                            OnMarkAsCompleted();
                                            break;
                                        case "Copy":
                                            OnCopySaleOrder();
                                            break;
                                        case "Download PDF":
                                            OnPDFSaleOrder();
                                            break;
                                        case "Send":
                                            OnSendSaleOrder();
                                            break;
                                    }
                                }
                            }
                            else
                            {
                                if (SaleOrder.Id > 0 && SaleOrder.Status == SaleOrderStatus.PartiallyDelivered && SaleOrder.DeliveriesCount > 0)
                                {
                                    var Action = await Application.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Create Sale Delivery", "Cancelled", "Copy", "Download PDF", "Send");
                                    if (Action != "Cancel")
                                    {
                                        switch (Action)
                                        {
                                            case "Create Sale Delivery":
                                                OnCreateSaleDelivery();
                                                break;
                                            case "Cancelled":
                                                OnMarkAsCancelled();
                                                break;
                                            case "Copy":
                                                OnCopySaleOrder();
                                                break;
                                            case "Download PDF":
                                                OnPDFSaleOrder();
                                                break;
                                            case "Send":
                                                OnSendSaleOrder();
                                                break;
                                        }
                                    }
                                }
                                else
                                {
                                    if (SaleOrder.Id > 0 && SaleOrder.Status == SaleOrderStatus.Pending)
                                    {
                                        // A Pending order can still be saved in all four ways, or
                                        // approved directly without saving.
                                        var Action = await Application.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Save And Close", "Save And New", "Save And Continue Edit", "Save And Approve", "Approve", "Copy", "Download PDF", "Send");
                                        if (Action != "Cancel")
                                        {
                                            switch (Action)
                                            {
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
                                                    OnCopySaleOrder();
                                                    break;
                                                case "Download PDF":
                                                    OnPDFSaleOrder();
                                                    break;
                                                case "Send":
                                                    OnSendSaleOrder();
                                                    break;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if (SaleOrder.Id > 0 && SaleOrder.Status == SaleOrderStatus.Cancelled)
                                        {
                                            var Action = await Application.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Copy", "Download PDF", "Send");
                                            if (Action != "Cancel")
                                            {
                                                switch (Action)
                                                {
                                                    case "Copy":
                                                        OnCopySaleOrder();
                                                        break;
                                                    case "Download PDF":
                                                        OnPDFSaleOrder();
                                                        break;
                                                    case "Send":
                                                        OnSendSaleOrder();
                                                        break;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            if (SaleOrder.Id > 0 && SaleOrder.Status == SaleOrderStatus.Approved && SaleOrder.InvoicesCount > 0)
                                            {
                                                // Here "Revise" only switches the form into revise
                                                // mode. The revised order is submitted later, when
                                                // Revise is chosen again from the sheet in that
                                                // mode.
                                                var Action = await Application.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Revise", "Create Sale Invoice", "Cancelled", "Copy", "Download PDF", "Send");
                                                if (Action != "Cancel")
                                                {
                                                    switch (Action)
                                                    {
                                                        case "Revise":
                                                            OnOpenReviseSaleOrder();
                                                            break;
                                                        case "Create Sale Invoice":
                                                            OnCreateSaleInvoice();
                                                            break;
                                                        case "Cancelled":
                                                            OnMarkAsCancelled();
                                                            break;
                                                        case "Copy":
                                                            OnCopySaleOrder();
                                                            break;
                                                        case "Download PDF":
                                                            OnPDFSaleOrder();
                                                            break;
                                                        case "Send":
                                                            OnSendSaleOrder();
                                                            break;
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                if (SaleOrder.Id > 0 && SaleOrder.Status == SaleOrderStatus.Approved && SaleOrder.DeliveriesCount > 0)
                                                {
                                                    var Action = await Application.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Revise", "Create Sale Delivery", "Cancelled", "Copy", "Download PDF", "Send");
                                                    if (Action != "Cancel")
                                                    {
                                                        switch (Action)
                                                        {
                                                            case "Revise":
                                                                OnOpenReviseSaleOrder();
                                                                break;
                                                            case "Create Sale Delivery":
                                                                OnCreateSaleDelivery();
                                                                break;
                                                            case "Cancelled":
                                                                OnMarkAsCancelled();
                                                                break;
                                                            case "Copy":
                                                                OnCopySaleOrder();
                                                                break;
                                                            case "Download PDF":
                                                                OnPDFSaleOrder();
                                                                break;
                                                            case "Send":
                                                                OnSendSaleOrder();
                                                                break;
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    if (SaleOrder.Id > 0 && SaleOrder.Status == SaleOrderStatus.Approved)
                                                    {
                                                        var Action = await Application.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Revise", "Create Sale Invoice", "Create Sale Delivery", "Cancelled", "Copy", "Download PDF", "Send");
                                                        if (Action != "Cancel")
                                                        {
                                                            switch (Action)
                                                            {
                                                                case "Revise":
                                                                    OnOpenReviseSaleOrder();
                                                                    break;
                                                                case "Create Sale Invoice":
                                                                    OnCreateSaleInvoice();
                                                                    break;
                                                                case "Create Sale Delivery":
                                                                    OnCreateSaleDelivery();
                                                                    break;
                                                                case "Cancelled":
                                                                    OnMarkAsCancelled();
                                                                    break;
                                                                case "Copy":
                                                                    OnCopySaleOrder();
                                                                    break;
                                                                case "Download PDF":
                                                                    OnPDFSaleOrder();
                                                                    break;
                                                                case "Send":
                                                                    OnSendSaleOrder();
                                                                    break;
                                                            }
                                                        }

                                                    }
                                                    else
                                                    {
                                                        if (SaleOrder.Id > 0 && SaleOrder.Status == SaleOrderStatus.Default)
                                                        {
                                                            // Default status is the only case that offers
                                                            // "Pending" as well as "Approve".
                                                            var Action = await Application.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Save And Close", "Save And New", "Save And Continue Edit", "Save And Approve", "Pending", "Approve", "Copy", "Download PDF", "Send");
                                                            if (Action != "Cancel")
                                                            {
                                                                switch (Action)
                                                                {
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
                                                                        OnCopySaleOrder();
                                                                        break;
                                                                    case "Download PDF":
                                                                        OnPDFSaleOrder();
                                                                        break;
                                                                    case "Send":
                                                                        OnSendSaleOrder();
                                                                        break;
                                                                }
                                                            }

                                                        }
                                                        else
                                                        {
                                                            // Reached by unsaved orders (Id 0) and by any saved
                                                            // order no test above matches. Only the four save
                                                            // actions are offered.
                                                            var Action = await Application.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Save And Close", "Save And New", "Save And Continue Edit", "Save And Approve");
                                                            if (Action != "Cancel")
                                                            {
                                                                switch (Action)
                                                                {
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
                                                    }


                                                }
                                            }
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
        /// Removes the line at the last swiped index and recomputes totals. When ItemIndex is -1 or
        /// the form is disabled, a toast names the current status from its enum description. Both
        /// cases show the same message.
        /// </summary>
        private void OnDeleteSaleOrderDetail(object obj)
        {
            if (ItemIndex != -1 && IsEnabled)
            {
                // ItemIndex must be a valid position in SaleOrderDetails, or the indexer throws.
                SaleOrderDetail item = SaleOrder.SaleOrderDetails[ItemIndex];
                if (item != null)
                {
                    using (IProgressDialog dialog = _dialogService.Loading("Loading"))
                    {
                        dialog.Show();
                        IsBusy = true;
                        SaleOrder.SaleOrderDetails.Remove(item);
                        CalculateTotalAmount();
                        _dialogService.ShowToast("Record deleted.");
                        IsBusy = false;
                        dialog.Hide();
                    }

                }
            }
            else
            {
                _dialogService.ShowToast("Product can not be deleted in " + EnumHelper.GetDescription(SaleOrder.Status) + " transactions");
            }

        }
        /// <summary>
        /// Deletes on the server first. Only a 204 NoContent response removes the attachment
        /// locally and resizes the attachment area from the new count. Any other status leaves the
        /// list unchanged. An argument that is not an Attachment does nothing.
        /// </summary>
        private async void OnDeleteAttachment(object obj)
        {
            using (IProgressDialog dialog = _dialogService.Loading("Loading"))
            {
                Attachment item = obj as Attachment;
                if (item != null)
                {
                    dialog.Show();
                    var response = await _mediaAttachmentService.DeleteAttachment(item.Id);
                    if (response.StatusCode == HttpStatusCode.NoContent)
                    {
                        SaleOrder.Attachments.Remove(item);
                        _dialogService.ShowToast("Attachment has been deleted successfully.");
                        Height = SetHieghtRequest(SaleOrder.Attachments.Count);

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
        /// Downloads through the platform downloader, passing the JWT from settings. Removing the
        /// handler before adding it keeps exactly one subscription however many times the user
        /// taps. The URL is the server address followed by company, branch and attachment id.
        /// </summary>
        private void OnDownload(object obj)
        {
            using (IProgressDialog dialog = _dialogService.Loading("Loading"))
            {
                Attachment item = obj as Attachment;
                if (item != null)
                {
                    downloader.OnFileDownloaded -= OnFileDownloaded;
                    downloader.OnFileDownloaded += OnFileDownloaded;
                    downloader.DownloadFile(_settingsService.ServerAddressSetting + $"api/{_settingsService.ActiveCompanySetting}/{_settingsService.BranchIdSetting}/attachments/doc/" + item.Id.ToString(), item.Name, _settingsService.JWTTokenSetting);
                }
            }
        }

        /// <summary>
        /// Saves the order PDF through the platform ISave service. The file name joins the order
        /// number and the customer name. Slashes in the name become hyphens, so "A/B" gives "A-B",
        /// which keeps the name a single path segment. A null stream stops with no file.
        /// SaleOrder.Customer must be set.
        /// </summary>
        private async void OnPDFSaleOrder()
        {
            using (IProgressDialog dialog = _dialogService.Loading("Loading"))
            {

                IsBusy = true;
                var stream = await GetPdfStreamAsync();
                if (stream == null)
                {
                    IsBusy = false;
                    return;
                }
                var ms = new MemoryStream();
                Extensions.StreamToMemoryStream.CopyStream(stream, ms);
                DependencyService.Get<ISave>().Save("SaleOrder-" + SaleOrder.Number + "-" + SaleOrder.Customer.Name.Replace("/", "-") + ".pdf", "application/pdf", ms);
                IsBusy = false;
            }
        }
        /// <summary>
        /// Same steps as the PDF download, but the file goes to ISave.Send instead of Save.
        /// </summary>
        private async void OnSendSaleOrder()
        {
            using (IProgressDialog dialog = _dialogService.Loading("Loading"))
            {
                IsBusy = true;
                var stream = await GetPdfStreamAsync();
                if (stream == null)
                {
                    IsBusy = false;
                    return;
                }
                var ms = new MemoryStream();
                Extensions.StreamToMemoryStream.CopyStream(stream, ms);
                DependencyService.Get<ISave>().Send("SaleOrder-" + SaleOrder.Number + "-" + SaleOrder.Customer.Name.Replace("/", "-") + ".pdf", "application/pdf", ms);
                IsBusy = false;
            }
        }
        /// <summary>
        /// The relative URI takes company, branch, order id and the PDF template id from settings,
        /// so it resolves against the inherited client's base address. Both callers treat a null
        /// result as no PDF.
        /// </summary>
        private async Task<Stream> GetPdfStreamAsync()
        {
            Uri uri = new Uri($"/api/{_settingsService.ActiveCompanySetting}/{_settingsService.BranchIdSetting}/SaleOrders/{SaleOrder.Id}/Pdf/{_settingsService.SaleOrderPdfTemplateId}", UriKind.Relative);
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, uri);
            return await ReadPdfStreamAsync(client.SendAsync(request));
        }
        /// <summary>
        /// Takes a photo and uploads it as an attachment of this order. Media is initialised before
        /// the camera checks. The photo is saved to the album as well, compressed to quality 75,
        /// capped at 2000 px and taken with the front camera by default. A null file means no photo
        /// was taken, and the method returns.
        /// </summary>
        private async void OnPictureTake()
        {
            StreamPart streamPart = null;

            try
            {
                await CrossMedia.Current.Initialize();

                if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
                {
                    await _dialogService.ShowDialog("No Camera", ":( No camera available.", "OK");
                    return;
                }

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

                var stream = file.GetStream();
                streamPart = new StreamPart(stream, Path.GetFileName(file.Path));
                if (stream != null)
                {
                    long length = stream.Length;
                    using (IProgressDialog dialog = _dialogService.Loading("Loading"))
                    {
                        // 5242880 bytes is 5 × 1024 × 1024, the 5 MB limit named in the toast.
                        // Larger files are never sent.
                        if (length <= 5242880)
                        {
                            // An unsaved order uploads with SourceId 0, because its Id is still 0.
                            var response = await _mediaAttachmentService.AddAttachment(new Attachment() { SourceId = SaleOrder?.Id ?? 0, Source = "SaleOrder", Files = new List<StreamPart> { streamPart } });
                            if (response.StatusCode == HttpStatusCode.Created || response.StatusCode == HttpStatusCode.OK)
                            {
                                SaleOrder.Attachments = SaleOrder.Attachments ?? new ObservableCollection<Attachment>();
                                // Each model the server returns becomes a local Attachment. Its
                                // display name is the file-name part of the returned path.
                                foreach (var item in response.ModelList)
                                {
                                    Attachment attachment = new Attachment()
                                    {
                                        Id = item?.Id ?? 0,
                                        SourceId = SaleOrder?.Id,
                                        Source = "SaleOrder",
                                        Path = item.Path,
                                        Name = Path.GetFileName(item.Path)
                                    };
                                    SaleOrder.Attachments.Add(attachment);
                                }
                                Height = SetHieghtRequest(SaleOrder.Attachments.Count);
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


                // Only exceptions whose lower-cased message contains the storage-permission text
                // are shown as a toast. Any other exception ends the command with no message.
                if (ex.Message.ToLower().Contains("storage permission(s) are required"))
                {
                    _dialogService.ShowToast(ex.Message);
                }
            }
        }

        /// <summary>
        /// Detaches itself first, so each download produces one toast. FileSaved decides between
        /// the success and the error message.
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
        /// size and the request carries the file name. The 5 MB check and the handling of the
        /// response match the camera path.
        /// </summary>
        private async void OnPicturePick(object obj)
        {
            StreamPart streamPart = null;

            try
            {
                if (!CrossMedia.Current.IsPickPhotoSupported)
                {
                    await _dialogService.ShowDialog("Photos Not Supported", ":( Permission not granted to photos.", "OK");
                    return;
                }

                var file = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions { PhotoSize = PhotoSize.Medium });


                if (file == null)
                    return;


                var stream = file.GetStream();
                streamPart = new StreamPart(stream, Path.GetFileName(file.Path));
                if (streamPart != null)
                {
                    long length = stream.Length;
                    using (IProgressDialog dialog = _dialogService.Loading("Loading"))
                    {
                        if (length <= 5242880)
                        {
                            var response = await _mediaAttachmentService.AddAttachment(new Attachment() { SourceId = SaleOrder?.Id ?? 0, Name = Path.GetFileName(file.Path), Source = "SaleOrder", Files = new List<StreamPart> { streamPart } });
                            if (response.StatusCode == HttpStatusCode.Created || response.StatusCode == HttpStatusCode.OK)
                            {
                                SaleOrder.Attachments = SaleOrder.Attachments ?? new ObservableCollection<Attachment>();
                                foreach (var item in response.ModelList)
                                {
                                    Attachment attachment = new Attachment()
                                    {
                                        Id = item != null ? item.Id : 0,
                                        SourceId = SaleOrder?.Id,
                                        Source = "SaleOrder",
                                        Path = item.Path,
                                        Name = Path.GetFileName(item.Path)
                                    };
                                    SaleOrder.Attachments.Add(attachment);
                                }
                                Height = SetHieghtRequest(SaleOrder.Attachments.Count);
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
        /// A null argument resets the index to -1, which makes the next delete request show the
        /// toast instead of removing a row.
        /// </summary>
        private void OnSwipe(Syncfusion.ListView.XForms.SwipingEventArgs e)
        {
            if (e is null)
                ItemIndex = -1;
            else
                ItemIndex = e.ItemIndex;
        }

        public ICommand PercentChangeCommand => new Command(PercentChange);
        public ICommand ExchangeRateChangeCommand => new Command(ExchangeRateChange);
        public ICommand AmountChangeCommand => new Command(AmountChange);
        public ICommand MarkAsPendingCommand => new Command(OnMarkAsPending);
        public ICommand MarkAsApprovedCommand => new Command(OnMarkAsApproved);
        public ICommand MarkAsCompletedCommand => new Command(OnMarkAsCompleted);
        public ICommand MarkAsCancelledCommand => new Command(OnMarkAsCancelled);
        public ICommand CopySaleOrderCommand => new Command(OnCopySaleOrder);

        public ICommand PDFCommand => new Command(OnPDFSaleOrder);
        public ICommand SendCommand => new Command(OnSendSaleOrder);
        public ICommand OpenReviseCommand => new Command(OnOpenReviseSaleOrder);
        public ICommand CreateSaleInvoiceCommand => new Command(OnCreateSaleInvoice);
        public ICommand CreateSaleDeliveryCommand => new Command(OnCreateSaleDelivery);

        /// <summary>
        /// Recomputes the discount amount and net from the percent, but only when flag is 0.
        /// AmountChange sets flag to 1 just before it clears DiscountPercent, so the next call here
        /// keeps the typed amount and resets flag to 0. Example: gross 1000, 5%, tax 60 give
        /// discount 50 and net 1010, or 3535 at rate 3.5 with a foreign currency.
        /// </summary>
        public void PercentChange()
        {
            if (flag == 0)
            {
                SaleOrder.DiscountAmount = SaleOrder.GrossAmount / 100 * (SaleOrder.DiscountPercent.HasValue ? SaleOrder.DiscountPercent.Value : decimal.Zero);
                if (ShowExchangeRate)
                {
                    SaleOrder.NetInForgienCurrency = SaleOrder.GrossAmount - (SaleOrder.DiscountAmount.HasValue ? SaleOrder.DiscountAmount.Value : decimal.Zero) + SaleOrder.TaxAmount;
                    SaleOrder.NetAmount = SaleOrder.NetInForgienCurrency * SaleOrder.ExchangeRate;
                }
                else
                    SaleOrder.NetAmount = SaleOrder.GrossAmount - (SaleOrder.DiscountAmount.HasValue ? SaleOrder.DiscountAmount.Value : decimal.Zero) + SaleOrder.TaxAmount;

            }
            if (flag == 1) flag = 0;
        }
        /// <summary>
        /// A typed discount amount clears the percent, because CalculateTotalAmount lets a positive
        /// percent override the amount. The net is then recomputed from the amount, with null taken
        /// as zero, converting with the exchange rate when it is shown.
        /// </summary>
        public void AmountChange()
        {
            var discountAmount = SaleOrder.DiscountPercent;
            if (discountAmount.HasValue)
            {
                flag = 1;
                SaleOrder.DiscountPercent = null;
            }
            discountAmount = SaleOrder.DiscountAmount.HasValue ? SaleOrder.DiscountAmount : decimal.Zero;
            if (ShowExchangeRate)
            {
                SaleOrder.NetInForgienCurrency = SaleOrder.GrossAmount - (discountAmount.HasValue ? discountAmount.Value : decimal.Zero) + SaleOrder.TaxAmount;
                SaleOrder.NetAmount = SaleOrder.NetInForgienCurrency * SaleOrder.ExchangeRate;
            }
            else
                SaleOrder.NetAmount = SaleOrder.GrossAmount - (discountAmount.HasValue ? discountAmount.Value : decimal.Zero) + SaleOrder.TaxAmount;
        }
        /// <summary>
        /// A new rate needs a full recompute, because NetAmount is derived from the foreign net
        /// times ExchangeRate.
        /// </summary>
        public void ExchangeRateChange()
        {
            CalculateTotalAmount();
        }
        /// <summary>
        /// When the control reports an empty value, the customer is cleared. Through the
        /// SelectedCustomer setter, that nulls only SaleOrder.Customer.
        /// </summary>
        private void OnCustomerChange(Syncfusion.SfAutoComplete.XForms.SelectionChangedEventArgs e)
        {
            if (e.Value == (object)"")
                SelectedCustomer = null;
        }
        /// <summary>
        /// Same empty-value rule for the master group. Clearing it sets MasterGroupId to null.
        /// </summary>
        private void OnMasterGroupChange(Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            if (e.Value == (object)"")
                SelectedMasterGroup = null;
        }
        private void OnSeriesChange(Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            if (e.Value == (object)"")
                SelectedSeries = null;
        }
        /// <summary>
        /// Leaves without saving. The loading dialog is disposed once navigation back completes.
        /// </summary>
        private async void OnCancelSaleOrder()
        {

            using (var dlg = _dialogService.Loading("Loading"))
                await _navigationService.NavigateBackAsync();
        }

        /// <summary>
        /// Opens the line editor for a tapped record. Null arguments open it for a new line. Taps
        /// are ignored while the form is disabled. The editor gets the line, the exchange rate (1
        /// when not positive), the currency id, and the customer id or null when none is set.
        /// </summary>
        async void OnSaleOrderDetail(Syncfusion.ListView.XForms.ItemTappedEventArgs saleOrderDetail)
        {
            if ((saleOrderDetail is null || saleOrderDetail.ItemType.ToString() == "Record") && IsEnabled)
            {
                using (IProgressDialog dialog = _dialogService.Loading("Loading"))
                {
                    dialog.Show();
                    IsBusy = true;
                    var detail = (SaleOrderDetail)saleOrderDetail?.ItemData ?? null;
                    await _navigationService.NavigateToAsync<SaleOrderDetailFormViewModel>(new Tuple<SaleOrderDetail, decimal?, int, int?>(detail, SaleOrder?.ExchangeRate > 0 ? SaleOrder?.ExchangeRate : 1, SaleOrder.CurrencyId, SaleOrder?.CustomerId > 0 ? SaleOrder?.CustomerId : null));
                    // Subscribes after navigating, and the handler unsubscribes before doing
                    // anything else, so each opening of the editor applies at most one result. The
                    // returned line replaces the one with the same GUID or is added as new.
                    MessagingCenter.Subscribe<SaleOrderDetailFormViewModel, SaleOrderDetail>(this, MessagingConstants.UpdateSaleOrderDetailList, async (sender, arg) =>
                    {
                        MessagingCenter.Unsubscribe<SaleOrderDetailFormViewModel, SaleOrderDetail>(this, MessagingConstants.UpdateSaleOrderDetailList);
                        await _navigationService.NavigateBackAsync();
                        SaleOrderDetail foundItem = SaleOrder.SaleOrderDetails?.ToList().Find(a => a.SaleOrderDetialGUID == arg.SaleOrderDetialGUID);
                        if (foundItem != null)
                            SaleOrder.SaleOrderDetails.Remove(foundItem);
                        // The quantity label uses two decimals for fractional units and none
                        // otherwise. decimal.Round rounds halves to even, so 2.5 of a whole unit
                        // shows as "2", and 2.5 of a fractional unit shows as "2.50", each
                        // followed by the product symbol.
                        arg.MyQuantity = decimal.Round(arg.Quantity.HasValue ? arg.Quantity.Value : decimal.Zero, arg.Product.FractionalUnit ? 2 : 0).ToString() + " " + arg.Product.Symbol;
                        SaleOrder.SaleOrderDetails.Add(arg);
                        SaleOrderDetailButtonBorderColor = SaleOrder.SaleOrderDetails.Any() ? "#4cc4ff" : "Red";
                        CalculateTotalAmount();
                    });
                    // The busy state is cleared while the editor page is open. The result is
                    // handled later by the subscription.
                    IsBusy = false;
                    dialog.Hide();

                }

            }
        }

        /// <summary>
        /// Validates the lines and the order, checks the master-group rule, then calls the service
        /// method chosen by the action and by whether the order already has an Id. On success it
        /// broadcasts and either navigates back, resets the form or reloads it from the response.
        /// On failure it shows the server error.
        /// </summary>
        async void OnSave(string action)
        {
            var dlg = _dialogService.Loading("Loading");

            dlg.Show();
            IsBusy = true;
            bool IsValidSaleOrderDetail = false;
            MasterGroupValidateToggle = false;
            IsValidSaleOrderDetail = ValidateSaleOrderDetail();
            // The exchange rate is excluded from validation when the order uses the base currency
            // code or has no currency code. Otherwise every property is validated.
            bool IsValidSaleOrder = (CurrencyCode == SaleOrder?.Currency?.Code || SaleOrder?.Currency?.Code == null) ? SaleOrder.ValidateProperties(a => a.ExchangeRate) : SaleOrder.ValidateProperties();
            if (MasterGroupEnable && IsMasterGroupRequired)
            {
                if (SaleOrder.MasterGroupId == null)
                {
                    MasterGroupValidateToggle = true;
                    dlg.Hide();
                    IsBusy = false;
                    return;
                }
            }
            // An order with no lines is never sent, even when every validation passes.
            // ValidateSaleOrderDetail returns true for an empty list.
            if (IsValidSaleOrder && IsValidSaleOrderDetail && SaleOrder.SaleOrderDetails.Any())
            {
                // Orders in the base currency are always sent with rate 1, whatever the rate field
                // holds.
                SaleOrder.ExchangeRate = ShowExchangeRate ? SaleOrder.ExchangeRate : 1;
                var response = new ResponseModel<SaleOrder>();
                switch (action)
                {
                    case "SaveAndNew":
                    case "SaveAndClose":
                    case "SaveAndContinue":
                        response = SaleOrder.Id > 0 ? await _saleOrderService.EditSaleOrder(SaleOrder) : await _saleOrderService.AddSaleOrder(SaleOrder);
                        break;
                    case "SaveAndApprove":
                        response = SaleOrder.Id > 0 ? await _saleOrderService.UpdateAndApproveSaleOrder(SaleOrder) : await _saleOrderService.AddAndApproveSaleOrder(SaleOrder);
                        break;
                    case "Revise":
                        response = await _saleOrderService.ReviseSaleOrder(SaleOrder);
                        break;
                }

                if (response.StatusCode == HttpStatusCode.Created || response.StatusCode == HttpStatusCode.OK)
                {
                    IsBusy = false;
                    switch (action)
                    {
                        case "SaveAndClose":
                            // The message name is chosen from the Id before any reassignment. A
                            // new order still has Id 0 here and sends "AddSaleOrder".
                            MessagingCenter.Send(this, SaleOrder.Id > 0 ? "UpdateSaleOrder" : "AddSaleOrder", response?.Model);
                            await _navigationService.NavigateBackAsync();
                            break;
                        case "SaveAndNew":
                            MessagingCenter.Send(this, SaleOrder.Id > 0 ? "UpdateSaleOrder" : "AddSaleOrder", response?.Model);
                            // The cleared collection is read from the old order inside the
                            // initializer, before SaleOrder is replaced. The new order therefore
                            // starts with that same, now empty, collection.
                            SaleOrder.SaleOrderDetails.Clear();
                            SaleOrder = new SaleOrder { Date = DateTime.Now.Date, DeliveryDate = DateTime.Now.Date, CurrencyCode = _settingsService.CurrencyCodeSetting, ExchangeRate = 1, SaleOrderDetails = SaleOrder.SaleOrderDetails ?? new ObservableCollection<SaleOrderDetail>() };
                            SelectedCustomer = null;
                            CustomerList = (await _customerService.GetAllCustomers(null, null))?.ModelList.ToObservableCollection();
                            ShowExchangeRate = false;
                            RefreshData();
                            Height = 0;
                            ShowActionButtons();
                            break;
                        case "SaveAndContinue":
                            MessagingCenter.Send(this, SaleOrder.Id > 0 ? "UpdateSaleOrder" : "AddSaleOrder", response?.Model);
                            PageTitle = "Edit Sale Order";
                            // The dates typed on this form are kept over those in the server's
                            // copy of the order.
                            DateTime orderDate = SaleOrder.Date, orderDeliveryDate = SaleOrder.DeliveryDate;
                            SaleOrder = response.Model;
                            SaleOrder.SaleOrderDetails = response.Model.SaleOrderDetails;
                            SaleOrder.Date = orderDate;
                            SaleOrder.DeliveryDate = orderDeliveryDate;
                            _dialogService.ShowToast("Record has been saved successfully");
                            SaleOrder.SaleOrderDetails = SaleOrder.SaleOrderDetails ?? new ObservableCollection<SaleOrderDetail>();
                            foreach (var item in SaleOrder.SaleOrderDetails)
                            {
                                item.MyQuantity = decimal.Round(item.Quantity.HasValue ? item.Quantity.Value : decimal.Zero, item.Product.FractionalUnit ? 2 : 0).ToString() + " " + item.Product.Symbol;
                                SaleOrderDetailButtonBorderColor = SaleOrder.SaleOrderDetails.Any() ? "#4cc4ff" : "Red";
                                // The totals are recomputed inside the loop, so a response with no
                                // lines leaves the server's totals as they are.
                                CalculateTotalAmount();
                            }
                            ShowActionButtons();
                            break;
                        case "SaveAndApprove":
                            MessagingCenter.Send(this, SaleOrder.Id > 0 ? "UpdateSaleOrder" : "AddSaleOrder", response?.Model);
                            await _navigationService.NavigateBackAsync();
                            break;
                        case "Revise":
                            MessagingCenter.Send(this, "ReviseSaleOrder", response?.Model);
                            // The status comes from the server response. The client does not set
                            // it.
                            SaleOrder.Status = response.Model.Status;
                            await _navigationService.NavigateBackAsync();
                            break;
                    }

                    dlg.Hide();
                }
                else
                {
                    dlg.Hide();
                    IsBusy = false;
                    if (response.ResponseError != null || response.Errors != null)
                        _dialogService.ShowToast(response.ResponseError ?? string.Join(",", response.Errors?.ToList()));
                }
            }
            else
            {
                SaleOrderDetailButtonBorderColor = SaleOrder.SaleOrderDetails.Any() ? "#4cc4ff" : "Red";
                dlg.Hide();
                IsBusy = false;
            }
        }

        /// <summary>
        /// Checks every line rather than stopping at the first failure, so all invalid lines are
        /// outlined in red together. Lines that pass have their red border and error flag reset.
        /// </summary>
        private bool ValidateSaleOrderDetail()
        {
            bool IsValidSaleOrderDetail = true;
            foreach (var item in SaleOrder.SaleOrderDetails)
            {
                item.BorderColor = "Transparent";
                item.DisplayError = false;
                if (!item.ValidateProperties())
                {
                    item.BorderColor = "Red";
                    item.DisplayError = true;
                    IsValidSaleOrderDetail = false;
                }
            }
            return IsValidSaleOrderDetail;
        }
        /// <summary>
        /// Asks the server to mark the saved order Pending. On 200 or 201, it updates the local
        /// status, broadcasts "MarkAsPendingSaleOrder" with the order and navigates back. Otherwise
        /// it shows ResponseError, or the Errors joined by commas when ResponseError is null.
        /// </summary>
        private async void OnMarkAsPending()
        {
            var dialog = _dialogService.Loading("Loading");
            dialog.Show();
            var response = await _saleOrderService.MarkAsPendingSaleOrder(SaleOrder.Id);
            if (response.StatusCode == HttpStatusCode.Created || response.StatusCode == HttpStatusCode.OK)
            {
                IsBusy = false;
                SaleOrder.Status = SaleOrderStatus.Pending;
                MessagingCenter.Send(this, "MarkAsPendingSaleOrder", SaleOrder);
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
        /// Same flow as OnMarkAsPending, with the Approved status and the "MarkAsApprovedSaleOrder"
        /// message.
        /// </summary>
        private async void OnMarkAsApproved()
        {
            var dialog = _dialogService.Loading("Loading");
            dialog.Show();
            var response = await _saleOrderService.MarkAsApprovedSaleOrder(SaleOrder.Id);
            if (response.StatusCode == HttpStatusCode.Created || response.StatusCode == HttpStatusCode.OK)
            {
                IsBusy = false;
                SaleOrder.Status = SaleOrderStatus.Approved;
                MessagingCenter.Send(this, "MarkAsApprovedSaleOrder", SaleOrder);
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
        /// Same flow as OnMarkAsPending, with the Completed status and the
        /// "MarkAsCompletedSaleOrder" message.
        /// </summary>
        private async void OnMarkAsCompleted()
        {
            var dialog = _dialogService.Loading("Loading");
            dialog.Show();
            var response = await _saleOrderService.MarkAsCompletedSaleOrder(SaleOrder.Id);
            if (response.StatusCode == HttpStatusCode.Created || response.StatusCode == HttpStatusCode.OK)
            {
                IsBusy = false;
                SaleOrder.Status = SaleOrderStatus.Completed;
                MessagingCenter.Send(this, "MarkAsCompletedSaleOrder", SaleOrder);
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
        /// Turns the form into an Add form that is pre-filled from the current order. Populate
        /// fills a fresh order dated today from the current one, using the loaded product list. The
        /// fresh order replaces SaleOrder, which re-runs ShowActionButtons, and editing is enabled
        /// again.
        /// </summary>
        async void OnCopySaleOrder()
        {
            var dialog = _dialogService.Loading("Loading");
            await Task.Delay(1000);
            dialog.Show();
            IsBusy = false;
            PageTitle = "Add Sale Order";
            SaleOrder copiedSaleOrder = new SaleOrder { Date = DateTime.Now.Date, DeliveryDate = DateTime.Now.Date, CurrencyCode = _settingsService.CurrencyCodeSetting };
            List<Product> products = (await _productService.GetProducts())?.ModelList?.ToList();
            SeriesList = (await _saleOrderService.GetSeries())?.ModelList;
            SaleOrderExtensions.Populate(copiedSaleOrder, SaleOrder, products);
            // When the customer has credit days, the delivery date becomes today plus those days,
            // for example today plus 30 days.
            if (SaleOrder.Customer != null && SaleOrder.Customer.CreditLimitDays.HasValue)
                copiedSaleOrder.DeliveryDate = DateTime.Now.Date.AddDays(SaleOrder.Customer.CreditLimitDays.Value);
            SaleOrder = copiedSaleOrder;
            IsEnabled = true;
            IsCustomerEnabled = true;
            SaleOrder.ExchangeRateMessage = $"1 {SaleOrder.Currency?.Code} = {decimal.Round(SaleOrder.ExchangeRate, 2)} {CurrencyCode}";
            SaleOrder.SaleOrderDetails = SaleOrder.SaleOrderDetails ?? new ObservableCollection<SaleOrderDetail>();
            foreach (var item in SaleOrder.SaleOrderDetails)
            {
                item.MyQuantity = decimal.Round(item.Quantity.HasValue ? item.Quantity.Value : decimal.Zero, item.Product.FractionalUnit ? 2 : 0).ToString() + " " + item.Product.Symbol;
                SaleOrderDetailButtonBorderColor = SaleOrder.SaleOrderDetails.Any() ? "#4cc4ff" : "Red";
                CalculateTotalAmount();
            }
            // The attachment area is collapsed for the copy.
            Height = 0;
            ShowActionButtons();
            dialog.Hide();
        }
        /// <summary>
        /// Same flow as OnMarkAsPending, with the Cancelled status and the
        /// "MarkAsCancelledSaleOrder" message.
        /// </summary>
        private async void OnMarkAsCancelled()
        {
            var dialog = _dialogService.Loading("Loading");
            dialog.Show();
            ResponseModel<object> response = await _saleOrderService.MarkAsCancelledSaleOrder(SaleOrder.Id);
            if (response.StatusCode == HttpStatusCode.Created || response.StatusCode == HttpStatusCode.OK)
            {
                IsBusy = false;
                SaleOrder.Status = SaleOrderStatus.Cancelled;
                MessagingCenter.Send(this, "MarkAsCancelledSaleOrder", SaleOrder);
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
        /// Switches the form into revise mode without calling the server. Lines become editable,
        /// but the customer stays locked. Every action button except Revise is hidden, and Revise
        /// sends the order through OnSave("Revise").
        /// </summary>
        private async void OnOpenReviseSaleOrder()
        {
            var dialog = _dialogService.Loading("Loading");
            await Task.Delay(1000);
            dialog.Show();
            IsBusy = false;
            PageTitle = "Revise Sale Order";
            IsEnabled = true;
            IsCustomerEnabled = false;
            ShowOptionButton = ShowSaveButton = false;
            ShowCopyPrintButton = ShowCreateInvoiceButton = ShowCreateDeliveryButton = ShowCompletedButton = ShowReviseButtonApproved = ShowCancelButton = false;
            ShowReviseButton = true;
            dialog.Hide();
        }

        /// <summary>
        /// The server builds the invoice from the saved order. The returned invoice is broadcast
        /// and then opened on the invoice form. On failure, the server's error is shown.
        /// </summary>
        private async void OnCreateSaleInvoice()
        {
            var dialog = _dialogService.Loading("Loading");
            dialog.Show();
            var response = await _saleOrderService.CreateSalesInvoiceFromOrder(SaleOrder.Id);
            if (response.StatusCode == HttpStatusCode.Created || response.StatusCode == HttpStatusCode.OK)
            {
                MessagingCenter.Send(this, "CreateSalesReturnFromInvoice", response?.Model);
                await _navigationService.NavigateToAsync<SaleInvoiceFormViewModel>(response?.Model);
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
        /// Same flow as OnCreateSaleInvoice, but the server builds a delivery and the delivery form
        /// is opened.
        /// </summary>
        private async void OnCreateSaleDelivery()
        {
            var dialog = _dialogService.Loading("Loading");
            dialog.Show();
            ResponseModel<SaleDelivery> response = await _saleOrderService.CreateSalesDeliveryFromOrder(SaleOrder.Id);
            if (response.StatusCode == HttpStatusCode.Created || response.StatusCode == HttpStatusCode.OK)
            {
                MessagingCenter.Send(this, "CreateSalesReturnFromInvoice", response?.Model);
                await _navigationService.NavigateToAsync<SaleDeliveryFormViewModel>(response?.Model);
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
        private void GetImageStream(Attachment item)
        {
            Uri uri = new Uri("/api/" + _settingsService.ActiveCompanySetting + "/attachments/doc/" + item.Id.ToString(), UriKind.Relative);
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, uri);
            client.SendAsync(request);
        }
        /// <summary>
        /// A null destruction label gives a sheet with only Cancel plus the two photo options. The
        /// argument is passed through to OnPicturePick.
        /// </summary>
        async void OnTakeAttachment(object obj)
        {
            var Action = await Application.Current.MainPage.DisplayActionSheet("Attachments", "Cancel", null, "Take Photo", "Upload Photo");
            switch (Action)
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
        /// The argument is the tapped Attachment, passed on unchanged to the delete or download
        /// handler.
        /// </summary>
        async void OnAttachmentOptions(object obj)
        {
            var Action = await Application.Current.MainPage.DisplayActionSheet("Attachments", "Cancel", null, "Download", "Delete");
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

        #endregion

        #region Overrided Methods
        /// <summary>
        /// Loads the pickers first, because the SelectedCustomer setter looks up CurrencyList by
        /// code and the master group is found in MasterGroupsList. With data, the method reloads
        /// the order by Id and restores the selections. Without data, it prepares a new order
        /// through RefreshData.
        /// </summary>
        public override async Task InitializeAsync(object data)
        {
            using (IProgressDialog dialog = _dialogService.Loading("Loading"))
            {
                PageTitle = "Add Sale Order";
                IsEnabled = true;
                IsCustomerEnabled = true;
                Height = 0;
                CustomerList = (await _customerService.GetAllCustomers(null, null))?.ModelList.ToObservableCollection();
                CurrencyList = (await _currencyService.GetAllCurrency())?.ModelList;
                SeriesList = (await _saleOrderService.GetSeries())?.ModelList;
                if (MasterGroupEnable)
                    MasterGroupsList = (await _masterGroupService.GetAllMasterGroup())?.ModelList;

                if (data != null)
                {
                    PageTitle = "Edit Sale Order";
                    // An edited order is reloaded from the server by Id. The object passed in is
                    // kept when the server returns none.
                    SaleOrder = (await _saleOrderService.GetSaleOrder(((SaleOrder)data).Id))?.Model ?? (SaleOrder)data;
                    // The saved customer may be missing from the loaded customer list. It is added
                    // from the order's own Contact so that the picker can select it.
                    if (!CustomerList.Any(a => a.Id == SaleOrder.CustomerId))
                        CustomerList.Add(new Customer { Id = SaleOrder.CustomerId, CurrencyCode = SaleOrder.Customer.CurrencyCode, CurrencySymbol = SaleOrder.Customer.CurrencySymbol, Name = SaleOrder.Customer.Name });
                    // This assignment runs the SelectedCustomer setter. Because the customer is
                    // the same, the stored discount percent is kept. The setter also picks a
                    // currency by code and sets ShowExchangeRate.
                    SelectedCustomer = CustomerList?.FirstOrDefault(a => a.Id == SaleOrder?.CustomerId);
                    // These checks rely on the numeric order of the status enum. Any status after
                    // Pending gets the plain title, and Approved or later makes the form
                    // read-only.
                    if ((int)SaleOrder.Status > (int)SaleOrderStatus.Pending)
                    {
                        PageTitle = "Sale Order";
                    }
                    if ((int)SaleOrder.Status >= (int)SaleOrderStatus.Approved)
                    {
                        IsEnabled = false;
                        IsCustomerEnabled = false;
                    }
                    // The currency is selected again by the order's stored id, so the saved
                    // currency wins over the one picked from the customer's code.
                    if (SaleOrder?.CurrencyId != null)
                        SelectedCurrency = CurrencyList?.Find(a => a.Id == SaleOrder?.CurrencyId);
                    if (MasterGroupEnable)
                        if (SaleOrder?.MasterGroupId != null)
                            SelectedMasterGroup = MasterGroupsList.Find(a => a.Id == SaleOrder?.MasterGroupId);
                    // The server's net is taken as the foreign amount and converted for display.
                    // Example: 1010 at rate 3.5 gives 3535.
                    if (ShowExchangeRate)
                    {
                        SaleOrder.NetInForgienCurrency = SaleOrder.NetAmount;
                        SaleOrder.NetAmount = SaleOrder.NetInForgienCurrency * SaleOrder.ExchangeRate;
                    }


                    // For each line, the method rebuilds the quantity label and the line discount.
                    // The discount is the sum of the discounts applied on GrossAmount, or zero
                    // when the line has none.
                    foreach (var item in SaleOrder?.SaleOrderDetails)
                    {
                        IsValidForm = item.Taxes != null ? true : false;
                        item.MyQuantity = decimal.Round(item.Quantity.HasValue ? item.Quantity.Value : decimal.Zero, item.Product.FractionalUnit ? 2 : 0).ToString() + " " + item.Product.Symbol;
                        item.DiscountAmount = item.Discounts.Count > 0 ? item.Discounts.Where(d => d.AppliedOn == DiscountAppliedOn.GrossAmount).Sum(t => t.DiscountAmount) : 0;
                    }
                    // An order kept from the list has no attachment list, which counts as none.
                    Height = SetHieghtRequest(SaleOrder.Attachments?.Count ?? 0);

                }
                else
                    RefreshData();
            }
        }

        /// <summary>
        /// Prepares a new order's currency and lines. A CurrencyId of 0 takes the settings
        /// currency. When multi-currency is disabled, the currency is forced to the inherited
        /// CurrencyId, replacing the first choice.
        /// </summary>
        void RefreshData()
        {
            SaleOrder.CurrencyId = SaleOrder.CurrencyId == 0 ? _settingsService.CurrencyIdSetting : SaleOrder.CurrencyId;
            SelectedCurrency = CurrencyList?.Find(a => a.Id == SaleOrder?.CurrencyId);

            if (!MultiCurrencyEnable)
            {
                SelectedCurrency = CurrencyList?.Find(a => a.Id == CurrencyId);
                SaleOrder.CurrencyId = CurrencyId;
            }
            SaleOrder.SaleOrderDetails = SaleOrder.SaleOrderDetails ?? new ObservableCollection<SaleOrderDetail>();
        }
        #endregion
    }
}
