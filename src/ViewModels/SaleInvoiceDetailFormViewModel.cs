/*
 * Backs the form that adds or edits one sale invoice line, held in the shared SaleInvoiceDetail
 * instance. InitializeAsync takes a tuple (existing detail or null, exchange rate, customer id,
 * delivery id, currency id), loads warehouses, products, groups, discounts and taxes through the
 * services, and on edit restores every selection from the detail. Selection and text-change
 * commands from the Syncfusion controls write the chosen entities into the detail, and a product
 * change also fetches sale price, batches, stock and the customer's last price. CalculateNetAmount
 * and getDiscountFromTextbox turn the single discount box and the Discounts collection into gross,
 * discount, tax and net amounts. Saving validates the line and sends it back through
 * MessagingCenter, and the serial-number and multiple-discount pages return their results the same
 * way. Flag and Flags start at 1, so the first product or discount-type change event is skipped
 * until InitializeAsync sets both to 0.
 */
using Acr.UserDialogs;
using Newtonsoft.Json;
using LorroTix.Constants;
using LorroTix.Converters;
using LorroTix.Enumerations;
using LorroTix.Extensions;
using LorroTix.Models;
using LorroTix.Services.Interface;
using LorroTix.ViewModels.Base;
using Syncfusion.ListView.XForms;
using Syncfusion.SfAutoComplete.XForms;
using Syncfusion.XForms.ComboBox;
using Syncfusion.XForms.PopupLayout;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Transactions;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace LorroTix.ViewModels
{
    /// <summary>
    /// Every selection setter writes straight into SaleInvoiceDetail, so that instance must exist
    /// before any setter runs; the constructor creates it, and it is replaced when editing starts
    /// or when the product text is cleared.
    /// </summary>
    class SaleInvoiceDetailFormViewModel : ViewModelBase
    {
        #region Private Fields

        /// <summary>
        /// Service handles injected through the constructor; each is used only to load lists,
        /// prices, stock or batches for the form.
        /// </summary>
        private readonly IProjectService _projectService;
        private readonly IProductService _productService;
        private readonly IDetailAGroupService _detailAGroupService;
        private readonly IDetailBGroupService _detailBGroupService;
        private readonly IAccountService _accountService;
        private readonly ITaxesService _taxService;
        private readonly IWarehouseService _warehouseService;
        private readonly IDiscountService _discountService;
        private readonly IBatchService _batchService;
        /// <summary>
        /// Customer taken from the third tuple item in InitializeAsync; 0 means none, which skips
        /// the last-price lookup and is passed as-is to the sale price lookup.
        /// </summary>
        private int customerid
        {
            get; set;
        }
        #endregion

        #region Public Fields

        /// <summary>
        /// Currency or unit symbol copied from the selected product for display next to amounts.
        /// </summary>
        private string mysymbol;
        /// <summary>
        /// Set by the swipe handlers with two meanings: OnSwipe stores a position in the discount
        /// list, while OnSaleTaxSwipe stores a TaxId. The value -1 means no swiped row, and each
        /// delete or sort handler reads it in the matching sense.
        /// </summary>
        public int ItemIndex { get; set; }
        public string MySymbol
        {
            get { return mysymbol; }
            set { SetProperty(ref mysymbol, value); }
        }

        private decimal? lastPrice;
        /// <summary>
        /// Last price this customer paid for the product, filled by GetStockAndLastSalePrice and
        /// reset to 0 when the product, warehouse or batch is cleared.
        /// </summary>
        public decimal? LastPrice
        {
            get { return lastPrice; }
            set { SetProperty(ref lastPrice, value); }
        }

        private decimal qtyInHand;
        /// <summary>
        /// Stock shown for the chosen product, warehouse and batch, already divided by the
        /// product's conversion factor.
        /// </summary>
        public decimal QtyInHand
        {
            get { return qtyInHand; }
            set { SetProperty(ref qtyInHand, value); }
        }

        private ObservableCollection<Tax> taxList;
        /// <summary>
        /// Taxes offered in the add-tax popup; after salesTaxList runs it holds only the taxes not
        /// already attached to the detail.
        /// </summary>
        public ObservableCollection<Tax> TaxList
        {
            get { return taxList; }
            set
            {
                SetProperty(ref taxList, value);
            }
        }

        private Tax selectedTax;
        /// <summary>
        /// Selection read by OnTaxChange to compute a single tax amount from the net amount.
        /// </summary>
        public Tax SelectedTax
        {
            get
            {
                return selectedTax;
            }
            set
            {
                SetProperty(ref selectedTax, value);
            }
        }

        private List<Discount> discountList;
        /// <summary>
        /// All discounts from the discount service; entries built from the single discount box
        /// always use the one marked IsDefault.
        /// </summary>
        public List<Discount> DiscountList
        {
            get { return discountList; }
            set { SetProperty(ref discountList, value); }
        }

        private List<EnumItem> taxAppliedOnList;
        /// <summary>
        /// Items built from the SaleTaxAppliedOn enumeration by salesTaxList, so the popup can
        /// choose how a new tax is applied.
        /// </summary>
        public List<EnumItem> TaxAppliedOnList
        {
            get { return taxAppliedOnList; }
            set
            {
                SetProperty(ref taxAppliedOnList, value);
            }
        }

        private EnumItem selectedTaxAppliedOn;
        /// <summary>
        /// A non-null choice also hides the "applied on" validation label raised by OnAddSaleTaxes.
        /// </summary>
        public EnumItem SelectedTaxAppliedOn
        {
            get
            {
                return selectedTaxAppliedOn;
            }
            set
            {
                SetProperty(ref selectedTaxAppliedOn, value);
                if (selectedTaxAppliedOn != null)
                    TaxAppliedLabelToggle = false;
            }
        }

        private ObservableCollection<Tax> saleTaxList;
        public ObservableCollection<Tax> SaleTaxList
        {
            get { return saleTaxList; }
            set { SetProperty(ref saleTaxList, value); }
        }

        private Tax selectedSaleTax;
        /// <summary>
        /// A non-null choice hides the tax validation label raised by OnAddSaleTaxes.
        /// </summary>
        public Tax SelectedSaleTax
        {
            get { return selectedSaleTax; }
            set
            {
                SetProperty(ref selectedSaleTax, value);
                if (selectedSaleTax != null)
                    TaxLabelToggle = false;
            }
        }

        private List<decimal> _discountAmt;
        /// <summary>
        /// Per-entry discount amounts rebuilt by CalculateNetAmount each time entries exist;
        /// OnDiscountTypeChange sums this list, so it only reflects the last recalculation.
        /// </summary>
        public List<decimal> discountAmt
        {
            get { return _discountAmt; }
            set { SetProperty(ref _discountAmt, value); }
        }
        /// <summary>
        /// Starts at 1 so the first product selection event is ignored; OnProductChange and
        /// InitializeAsync set it to 0.
        /// </summary>
        public int Flag { get; set; } = 1;
        /// <summary>
        /// Same gate for OnDiscountTypeChange: the first discount-type event while it is 1 only
        /// resets it to 0.
        /// </summary>
        public int Flags { get; set; } = 1;
        private decimal? totalDiscountInPercent;
        /// <summary>
        /// Percent still left after discounts, computed as 100 minus the discount percents; for
        /// example 10% and 5% give 85. It is passed to the multiple-discount page.
        /// </summary>
        public decimal? TotalDiscountInPercent
        {
            get { return totalDiscountInPercent; }
            set { SetProperty(ref totalDiscountInPercent, value); }
        }
        private decimal? totalDiscountInAmount;
        /// <summary>
        /// Net amount after discounts, as computed by CalculateNetAmount; passed to the
        /// multiple-discount page.
        /// </summary>
        public decimal? TotalDiscountInAmount
        {
            get { return totalDiscountInAmount; }
            set { SetProperty(ref totalDiscountInAmount, value); }
        }
        private ObservableCollection<Product> productList;
        /// <summary>
        /// Products offered by the autocomplete, reloaded by search text in OnProductValueChange.
        /// </summary>
        public ObservableCollection<Product> ProductList
        {
            get { return productList; }
            set { SetProperty(ref productList, value); }
        }

        private Product selectedProduct;
        /// <summary>
        /// A non-null product copies its id and object into the detail and sets the symbol; null
        /// leaves the detail's product unchanged.
        /// </summary>
        public Product SelectedProduct
        {
            get { return selectedProduct; }
            set
            {
                SetProperty(ref selectedProduct, value);

                if (selectedProduct != null)
                {
                    SaleInvoiceDetail.ProductId = selectedProduct.Id;
                    SaleInvoiceDetail.Product = selectedProduct;
                    MySymbol = selectedProduct?.Symbol;
                }
            }
        }

        private List<DetailBGroup> detailGroupBList;
        public List<DetailBGroup> DetailGroupBList
        {
            get { return detailGroupBList; }
            set { SetProperty(ref detailGroupBList, value); }
        }

        private DetailBGroup selectedDetailGroupB;
        /// <summary>
        /// A null selection leaves the detail's group B id as it was; only a non-null choice is
        /// copied across.
        /// </summary>
        public DetailBGroup SelectedDetailGroupB
        {
            get { return selectedDetailGroupB; }
            set
            {
                SetProperty(ref selectedDetailGroupB, value);
                if (selectedDetailGroupB != null)
                {
                    SaleInvoiceDetail.DetailBGroupId = selectedDetailGroupB?.Id;
                    SaleInvoiceDetail.DetailBGroup = selectedDetailGroupB;
                }
            }
        }

        private List<DetailAGroup> detailGroupAList;
        public List<DetailAGroup> DetailGroupAList
        {
            get { return detailGroupAList; }
            set { SetProperty(ref detailGroupAList, value); }
        }

        private DetailAGroup selectedDetailGroupA;
        /// <summary>
        /// A null selection leaves the detail's group A id as it was; only a non-null choice is
        /// copied across.
        /// </summary>
        public DetailAGroup SelectedDetailGroupA
        {
            get { return selectedDetailGroupA; }
            set
            {
                SetProperty(ref selectedDetailGroupA, value);
                if (selectedDetailGroupA != null)
                {
                    SaleInvoiceDetail.DetailAGroupId = selectedDetailGroupA?.Id;
                    SaleInvoiceDetail.DetailAGroup = selectedDetailGroupA;
                }
            }
        }

        private SaleInvoiceDetail saleInvoiceDetail;
        /// <summary>
        /// The line being built or edited; bound by the form and sent back on save.
        /// </summary>
        public SaleInvoiceDetail SaleInvoiceDetail
        {
            get { return saleInvoiceDetail; }
            set { SetProperty(ref saleInvoiceDetail, value); }
        }
        private string _DiscountIndexNo;
        /// <summary>
        /// Index of the discount type picker: "0" for percent, "1" for amount and "2" for price,
        /// kept in step with discountType by DiscountType.
        /// </summary>
        public string DiscountIndexNo
        {
            get { return _DiscountIndexNo; }
            set { SetProperty(ref _DiscountIndexNo, value); }
        }
        private List<Warehouse> warehouseList;
        /// <summary>
        /// Warehouses from the service; the one marked IsDefault is chosen for new lines and for
        /// each new product.
        /// </summary>
        public List<Warehouse> WarehouseList
        {
            get { return warehouseList; }
            set { SetProperty(ref warehouseList, value); }
        }

        private List<Batch> batchList;
        /// <summary>
        /// Batches for the chosen product and warehouse, loaded only when the product has batches.
        /// </summary>
        public List<Batch> BatchList
        {
            get { return batchList; }
            set { SetProperty(ref batchList, value); }
        }

        private Warehouse selectedWarehouse;
        /// <summary>
        /// Null stores WarehouseId 0 rather than null, which keeps WarehouseId.Value readable in
        /// GetStockAndLastSalePrice and the batch lookups.
        /// </summary>
        public Warehouse SelectedWarehouse
        {
            get { return selectedWarehouse; }
            set
            {
                SetProperty(ref selectedWarehouse, value);
                SaleInvoiceDetail.WarehouseId = selectedWarehouse != null ? selectedWarehouse.Id : 0;
                SaleInvoiceDetail.Warehouse = selectedWarehouse;
            }
        }

        private Batch selectedBatch;
        public Batch SelectedBatch
        {
            get { return selectedBatch; }
            set
            {
                SetProperty(ref selectedBatch, value);

                // The detail's batch always follows the selection; clearing it stores null.
                SaleInvoiceDetail.BatchId = selectedBatch?.Id;
                SaleInvoiceDetail.Batch = selectedBatch;
            }
        }
        int _TempCurrencyId;
        /// <summary>
        /// Currency from the fifth tuple item; passed to GetProductsSalePrice so prices come in the
        /// invoice currency.
        /// </summary>
        public int TempCurrencyId
        {
            get { return _TempCurrencyId; }
            set { SetProperty(ref _TempCurrencyId, value); }
        }

        decimal? _TempExchangeRate;
        /// <summary>
        /// Rate from the second tuple item; product prices are divided by it, so a sale price of
        /// 150 at rate 1.5 becomes 100.
        /// </summary>
        public decimal? TempExchangeRate
        {
            get { return _TempExchangeRate; }
            set { SetProperty(ref _TempExchangeRate, value); }
        }
       int? _TempDeliveryId;
        /// <summary>
        /// Delivery from the fourth tuple item; when it is above 0 on an edited serial-numbered
        /// line, serial editing is disabled.
        /// </summary>
        public int? TempDeliveryId
        {
            get { return _TempDeliveryId; }
            set { SetProperty(ref _TempDeliveryId, value); }
        }
        #endregion

        #region Constructor

        /// <summary>
        /// Creates the empty detail first so any setter that runs before InitializeAsync has an
        /// object to write into.
        /// </summary>
        public SaleInvoiceDetailFormViewModel(IConnectionService connectionService,
            INavigationService navigationService,
            IProductService productService,
            IDialogService dialogService,
            ISettingsService settingService,
            IProjectService projectService,
            IDetailAGroupService detailAGroupService,
            IDetailBGroupService detailBGroupService,
            IWarehouseService warehouseService,
            IBatchService batchService,
             IDiscountService discountService,
            IAccountService accountService,
            ITaxesService taxService) : base(connectionService, navigationService, dialogService, settingService)
        {
            SaleInvoiceDetail = new SaleInvoiceDetail();
            _projectService = projectService;
            _productService = productService;
            _detailAGroupService = detailAGroupService;
            _detailBGroupService = detailBGroupService;
            _taxService = taxService;
            _accountService = accountService;
            _warehouseService = warehouseService;
            _batchService = batchService;
            _discountService = discountService;
             
        }

        #endregion

        #region Commands
       

        /// <summary>
        /// Each expression-bodied command property builds a new Command on every read, so none of
        /// them keep state between bindings.
        /// </summary>
        public ICommand SaveCommand => new Command(OnSaveSaleInvoiceDetail);
        public ICommand AddSerialNumberCommand => new Command<object>(OnAddSerialNumberCommand);
        /// <summary>
        /// Opens the serial-number page with the current serials, owner key "saleinvoice", detail
        /// id, quantity, warehouse and product. The subscription starts after navigation returns,
        /// and its handler unsubscribes first so it runs once per visit; it then goes back, stores
        /// the serial string and colours the button by whether the scanned count equals the
        /// quantity asked for. The loading dialog closes as soon as the subscription is set, not
        /// when the result arrives.
        /// </summary>
        async void OnAddSerialNumberCommand(object obj)
        {
            using (var dlg = _dialogService.Loading("Loading"))
            {
                dlg.Show();
                IsBusy = true;
                var data = new Tuple<string, string, int,decimal?,int?,int>(SaleInvoiceDetail.SerialNumber, "saleinvoice", SaleInvoiceDetail.Id, SaleInvoiceDetail.Quantity, SaleInvoiceDetail.WarehouseId, SaleInvoiceDetail.ProductId);
                await _navigationService.NavigateToAsync<SerialNumberViewModel>(data);
                MessagingCenter.Subscribe<SerialNumberViewModel, SerialNumber>(this, MessagingConstants.ScanSerialNumbersforProduct, async (sender, arg) =>
                {
                     MessagingCenter.Unsubscribe<SerialNumberViewModel, SerialNumber>(this, MessagingConstants.ScanSerialNumbersforProduct);
                    await _navigationService.NavigateBackAsync();
                    SaleInvoiceDetail.SerialNumber = arg.ProductSerialNumber;
                    if (arg.ScannedCount == arg.ScanQuantity)
                        SerialNumberButtonColor = "#2abf95"; else
                        SerialNumberButtonColor = "#fc0f03"; // red color
                });
                IsBusy = false;
                dlg.Hide();
            }
        }

        public ICommand CancelCommand => new Command(OnCancelSaleInvoiceDetail);

        public ICommand DetailAGroupChangeCommand => new Command<Syncfusion.XForms.ComboBox.SelectionChangedEventArgs>(OnDetailAGroupChange);

        public ICommand DetailBGroupChangeCommand => new Command<Syncfusion.XForms.ComboBox.SelectionChangedEventArgs>(OnDetailBGroupChange);
        public ICommand TaxChangeCommand => new Command<Syncfusion.XForms.ComboBox.SelectionChangedEventArgs>(OnTaxChange);

        /// <summary>
        /// Reacts only to cleared text; actual selections arrive through the SelectedDetailGroupA
        /// binding.
        /// </summary>
        private void OnDetailAGroupChange(Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            if (e.Value == "")
            {
                SelectedDetailGroupA = null;
            }
        }

        public ICommand WarehouseChangeCommand => new Command<Syncfusion.XForms.ComboBox.SelectionChangedEventArgs>(OnWarehouseChange);
        /// <summary>
        /// Clearing resets price, stock and warehouse; a real choice refreshes stock and last price
        /// for the base packing when the product has one, otherwise for the product. The refresh
        /// task is started but not awaited, so the handler returns before the values update.
        /// </summary>
        private void OnWarehouseChange(Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            if (e.Value == "")
            {
                lastPrice = 0;
                QtyInHand = decimal.Zero;
                SelectedWarehouse = null;
            } 
            else if(selectedProduct !=null)
            {                
                if (SelectedProduct.BasePackingId != null)
                    GetStockAndLastSalePrice(SelectedProduct.BasePackingId.Value).ConfigureAwait(true);
                else
                    GetStockAndLastSalePrice(SelectedProduct.Id).ConfigureAwait(true);
            }
        }

        public ICommand BatchChangeCommand => new Command<Syncfusion.XForms.ComboBox.SelectionChangedEventArgs>(OnBatchChange);

        /// <summary>
        /// Same pattern as the warehouse handler, but for batches; the refreshed stock then uses
        /// the newly bound batch id.
        /// </summary>
        private void OnBatchChange(Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {

            if (e.Value == "")
            {
                SelectedBatch = null;
                QtyInHand = decimal.Zero;
                LastPrice = 0;
            }
            else if (selectedProduct != null)
            {
                if (SelectedProduct.BasePackingId != null)
                    GetStockAndLastSalePrice(SelectedProduct.BasePackingId.Value).ConfigureAwait(true);
                else
                    GetStockAndLastSalePrice(SelectedProduct.Id).ConfigureAwait(true);
            }
        }

        private void OnDetailBGroupChange(Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            if (e.Value == "")
            {
                SelectedDetailGroupB = null;
            }
        }

        /// <summary>
        /// Tax = net / 100 × rate; for a net of 200 and rate 5 that is 10. CalculateNetAmount later
        /// overwrites TaxAmount with the sum of the Taxes entries.
        /// </summary>
        private void OnTaxChange(Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            if (e.Value == "")
            {
                SelectedTax = null;
            }
            else
            {
                SaleInvoiceDetail.TaxAmount = (SaleInvoiceDetail.NetAmount / 100) * (decimal)SelectedTax.Rate;
            }
        }
        //Discount  code Start
        public ICommand EntryChangeCommand => new Command(CalculateNetAmount);
        /// <summary>
        /// Recomputes gross, net, discount and tax totals and the discount UI state. The single-box
        /// branch runs first; when Discounts holds entries, their amounts override the box result,
        /// and a negative net resets all discounts.
        /// </summary>
        public void CalculateNetAmount()
        {
            int Discounthundered = 100;
            // Gross = quantity × price with nulls as 0; for example 3 × 20 = 60.
            SaleInvoiceDetail.GrossAmount = (SaleInvoiceDetail.Quantity == null ? 0 : SaleInvoiceDetail.Quantity.Value) * SaleInvoiceDetail.Price.GetValueOrDefault();
            // Net starts equal to gross; each branch below may lower it.
            SaleInvoiceDetail.NetAmount = SaleInvoiceDetail.GrossAmount;
            // A missing collection is created and the discount button and list are reset, so later
            // steps can read Discounts.Count safely.
            if (SaleInvoiceDetail.Discounts == null)
            {
                IsDiscountButtonEnable = false;
                DiscButtonTextColor = "Black";
                Height = 0;
                SaleInvoiceDetail.Discounts = new ObservableCollection<SaleInvoiceDetailDiscount>();
            }
            // Percent box: for gross 60 and 10%, amt is 0.1 and net becomes 54;
            // TotalDiscountInPercent becomes 90 and TotalDiscountInAmount 54.
            if (SaleInvoiceDetail.discountType == "%" && SaleInvoiceDetail.DiscountInPercent > 0)
            {
                IsDiscountButtonEnable = true;
                DiscButtonTextColor = "White";
                decimal? amt = SaleInvoiceDetail.DiscountInPercent / Discounthundered;

                SaleInvoiceDetail.NetAmount = SaleInvoiceDetail.GrossAmount - (SaleInvoiceDetail.GrossAmount * (amt.HasValue ? amt.Value : 0));
                TotalDiscountInPercent = Discounthundered - SaleInvoiceDetail.DiscountInPercent;
                TotalDiscountInAmount = SaleInvoiceDetail.NetAmount;
            }
            else if (SaleInvoiceDetail.discountType == "amt" && SaleInvoiceDetail.DiscountInAmount > 0)
            {
                IsDiscountButtonEnable = true;
                DiscButtonTextColor = "White";
                // Amount box: net is gross minus the amount, so 60 − 15 = 45.
                SaleInvoiceDetail.NetAmount = SaleInvoiceDetail.DiscountInAmount > 0 ? Convert.ToDecimal(SaleInvoiceDetail.GrossAmount - SaleInvoiceDetail.DiscountInAmount) : SaleInvoiceDetail.GrossAmount;
                TotalDiscountInAmount = SaleInvoiceDetail.NetAmount;
            }
            else if (SaleInvoiceDetail.discountType == "dp" && SaleInvoiceDetail.DiscountInPrice > 0)
            {
                IsDiscountButtonEnable = true;
                DiscButtonTextColor = "White";
                // Price box: the discount price replaces the unit price, so net is price ×
                // quantity, 18 × 3 = 54, independent of gross; the totals are not updated here.
                SaleInvoiceDetail.NetAmount = SaleInvoiceDetail.DiscountInPrice > 0 ? Convert.ToDecimal(SaleInvoiceDetail.DiscountInPrice) * (SaleInvoiceDetail.Quantity != null ? SaleInvoiceDetail.Quantity.Value : 0) : SaleInvoiceDetail.GrossAmount;
            }
            // More than one entry switches the form from the single box to the list.
            if (SaleInvoiceDetail.Discounts.Count > 1)
                IsDiscountListVisible = true;
            // With any entries, each entry's amount is recomputed and collected, and the net is
            // rebuilt from them rather than from the box.
            if (SaleInvoiceDetail.Discounts != null && SaleInvoiceDetail.Discounts.Count > 0)
            {
                IsDiscountButtonEnable = true;
                DiscButtonTextColor = "White";
                discountAmt = new List<decimal>();
                foreach (var d in SaleInvoiceDetail.Discounts)
                {
                    // Percent entries get their amount from the current gross, for example 10% of
                    // 60 = 6.
                    if (d.discountType == Enumerations.DiscountType.Percent && d.DiscountInPercent > 0)
                    {
                        decimal amt = (decimal)(SaleInvoiceDetail.GrossAmount * (d.DiscountInPercent / Discounthundered));
                        d.DiscountAmount = amt;
                        discountAmt.Add(amt);

                    }
                    else
                        if (d.discountType == Enumerations.DiscountType.Amount && d.DiscountInAmount > 0)
                    {
                        // Amount entries add their fixed value; their stored DiscountAmount is
                        // kept as it was when the entry was built.
                        decimal amt = Convert.ToDecimal(d.DiscountInAmount);
                        discountAmt.Add(amt);
                        
                    }
                    else if (d.discountType == Enumerations.DiscountType.Price && d.DiscountInPrice > 0)
                    {
                        // A price entry also copies its price onto the detail, and its amount is
                        // price × quantity.
                        SaleInvoiceDetail.DiscountInPrice = d.DiscountInPrice;
                        decimal amount = Convert.ToDecimal(d.DiscountInPrice) * (SaleInvoiceDetail.Quantity.HasValue ? SaleInvoiceDetail.Quantity.Value : 0);
                        d.DiscountAmount = amount;
                        discountAmt.Add(amount);
                       
                    }

                }

                // Sum skips null percents, so with 10% and 5% entries plus an amount entry the
                // result is 100 − 15 = 85.
                TotalDiscountInPercent =  Discounthundered - SaleInvoiceDetail.Discounts.Sum(o => o.DiscountInPercent);
                // Row height of 40 per entry plus one header row; two entries give 120.
                Height = (SaleInvoiceDetail.Discounts.Count + 1) * 40;//set height for discount list
                decimal disc = discountAmt.Sum();
                // Any price entry fixes net at price × quantity and ignores the other amounts.
                var dprice = SaleInvoiceDetail.Discounts.Where(x => x.discountType == Enumerations.DiscountType.Price).FirstOrDefault();
                if (dprice != null)
                {
                    SaleInvoiceDetail.NetAmount = Convert.ToDecimal(dprice.DiscountInPrice) * (SaleInvoiceDetail.Quantity.HasValue ? SaleInvoiceDetail.Quantity.Value : 0);
                }
                else
                {
                    // Otherwise net is gross minus the collected amounts, for example 60 − (6 + 5)
                    // = 49.
                    SaleInvoiceDetail.NetAmount = SaleInvoiceDetail.GrossAmount - disc;
                    TotalDiscountInAmount = SaleInvoiceDetail.NetAmount;

                }

            }
            
            // Total discount is the sum of the entries' stored amounts, nulls counting as 0.
            SaleInvoiceDetail.DiscountAmount = (SaleInvoiceDetail.Discounts != null ? SaleInvoiceDetail.Discounts.Sum(d => d.DiscountAmount.HasValue ? d.DiscountAmount.Value : 0) : 0);
            SaleInvoiceDetail.GrossAmount = SaleInvoiceDetail.GrossAmount;
            // Tax total is the sum of the Taxes entries; entries added in this form start at 0.
            SaleInvoiceDetail.TaxAmount = SaleInvoiceDetail.Taxes != null ? SaleInvoiceDetail.Taxes.Sum(t => t.TaxAmount.HasValue ? t.TaxAmount.Value : 0) : 0;
            // A negative net, such as gross 60 with an 80 discount, puts net back to gross, clears
            // every discount field and entry, restores the single box and shows a toast.
            if (SaleInvoiceDetail.NetAmount < 0)
            {
                SaleInvoiceDetail.NetAmount = SaleInvoiceDetail.GrossAmount;
                SaleInvoiceDetail.DiscountInPercent = 0;
                SaleInvoiceDetail.DiscountInAmount = 0;
                SaleInvoiceDetail.DiscountInPrice = 0;
                SaleInvoiceDetail.Discounts = new ObservableCollection<SaleInvoiceDetailDiscount>();
                IsDiscountListVisible = false;
                IsDiscountBoxVisible = true;
                IsDiscountButtonEnable = false;
                DiscButtonTextColor = "Black";
                _dialogService.ShowToast("Net amount should be greater than or equal to 0.");
            }
          
        }
        //Discount  code Start
        public void getDiscountFromTextbox()
        {
            // Turns the single discount box into a SaleInvoiceDetailDiscount entry. It needs a
            // non-null Discounts collection and an IsDefault entry in DiscountList, because
            // discount.Discount.Id is read directly.
            int Discounthundered = 100;
            SaleInvoiceDetailDiscount discount = new SaleInvoiceDetailDiscount();
            discount.SaleInvoiceDetailId = SaleInvoiceDetail.Id;
            // Percent entry: its amount is gross × percent / 100, for example 60 × 0.1 = 6.
            if (SaleInvoiceDetail.discountType == "%" && SaleInvoiceDetail.DiscountInPercent > 0)
            {
                decimal? amt = SaleInvoiceDetail.DiscountInPercent / Discounthundered;
                discount.DiscountInPercent = SaleInvoiceDetail.DiscountInPercent;
                discount.discountType = Enumerations.DiscountType.Percent;
                discount.Sort = 0;
                discount.DiscountAmount = SaleInvoiceDetail.GrossAmount * (amt.HasValue ? amt.Value : 0);
                discount.Discount = DiscountList.Find(x => x.IsDefault == true);
                discount.DiscountId = discount.Discount.Id;
                discount.DiscountInAmount = null;
                discount.DiscountInPrice = null;
                discount.AppliedOn = DiscountAppliedOn.GrossAmount;
                // With no entries the new one is added, so Count becomes 1 and the next check
                // replaces it with itself and sets net. With one entry of the same discount id it
                // is replaced, with one entry of another id the new one is appended, and with two
                // or more entries the box leaves the list alone.
                if (SaleInvoiceDetail.Discounts.Count == 0)
                {
                    SaleInvoiceDetail.Discounts.Add(discount);
                }
                if (SaleInvoiceDetail.Discounts.Count == 1)
                {
                    if (SaleInvoiceDetail.Discounts.Any(o => o.DiscountId == discount.DiscountId))
                    {
                        SaleInvoiceDetail.Discounts[0] = discount;
                        SaleInvoiceDetail.NetAmount = SaleInvoiceDetail.GrossAmount - (SaleInvoiceDetail.GrossAmount * (amt.HasValue ? amt.Value : 0));
                    }

                    if (!SaleInvoiceDetail.Discounts.Any(o => o.DiscountId == discount.DiscountId))
                       SaleInvoiceDetail.Discounts.Add(discount);
                }
            }
            // Amount entry built the same way; its amount is the typed amount and the net becomes
            // gross minus that amount.
            if (SaleInvoiceDetail.discountType == "amt" && SaleInvoiceDetail.DiscountInAmount > 0)
            {
                discount.DiscountInAmount = SaleInvoiceDetail.DiscountInAmount;
                discount.discountType = Enumerations.DiscountType.Amount;
                discount.DiscountAmount = Convert.ToDecimal(SaleInvoiceDetail.DiscountInAmount);
                discount.Sort = 0;
                discount.Discount = DiscountList.Find(x => x.IsDefault == true);
                discount.DiscountId = discount.Discount.Id;
                discount.DiscountInPercent = null;
                discount.DiscountInPrice = null;
                discount.AppliedOn = DiscountAppliedOn.GrossAmount;

                if (SaleInvoiceDetail.Discounts.Count == 0 )
                {
                    SaleInvoiceDetail.Discounts.Add(discount);
                }
                if (SaleInvoiceDetail.Discounts.Count == 1)
                {
                    if (SaleInvoiceDetail.Discounts.Any(o => o.DiscountId == discount.DiscountId))
                    {
                        SaleInvoiceDetail.Discounts[0] = discount;
                        SaleInvoiceDetail.NetAmount = SaleInvoiceDetail.DiscountInAmount > 0 ? Convert.ToDecimal(SaleInvoiceDetail.GrossAmount - SaleInvoiceDetail.DiscountInAmount) : SaleInvoiceDetail.GrossAmount;
                    }

                    if (!SaleInvoiceDetail.Discounts.Any(o => o.DiscountId == discount.DiscountId))
                        SaleInvoiceDetail.Discounts.Add(discount);
                }
              
             
            }
            // A price discount stands alone, so every entry is cleared before the single price
            // entry is added and net becomes price × quantity.
            if (SaleInvoiceDetail.discountType == "dp" && SaleInvoiceDetail.DiscountInPrice > 0)
            {
                SaleInvoiceDetail.Discounts.Clear();
                discount.DiscountInPrice = SaleInvoiceDetail.DiscountInPrice;
                discount.discountType = Enumerations.DiscountType.Price;
                discount.DiscountAmount = Convert.ToDecimal(SaleInvoiceDetail.DiscountInPrice) * (SaleInvoiceDetail.Quantity.HasValue ? SaleInvoiceDetail.Quantity.Value : 0);
                discount.Sort = 0;
                discount.Discount = DiscountList.Find(x => x.IsDefault == true);
                discount.DiscountId = discount.Discount.Id;
                discount.DiscountInAmount = null;
                discount.DiscountInPercent = null;
                discount.AppliedOn = DiscountAppliedOn.GrossAmount;
                SaleInvoiceDetail.Discounts.Add(discount);
                SaleInvoiceDetail.NetAmount = SaleInvoiceDetail.DiscountInPrice > 0 ? Convert.ToDecimal(SaleInvoiceDetail.DiscountInPrice) * (SaleInvoiceDetail.Quantity != null ? SaleInvoiceDetail.Quantity.Value : 0) : SaleInvoiceDetail.GrossAmount;
            }
            // A box set back to 0 while one entry exists removes that entry and restores net to
            // quantity × price.
            if (SaleInvoiceDetail.discountType == "%" && SaleInvoiceDetail.DiscountInPercent == 0 && SaleInvoiceDetail.Discounts.Count == 1)
            {
                var discon = SaleInvoiceDetail.Discounts[0];
                SaleInvoiceDetail.Discounts.Remove(discon);
                IsDiscountButtonEnable = false;
                DiscButtonTextColor = "Black";
                SaleInvoiceDetail.NetAmount = (SaleInvoiceDetail.Quantity != null ? SaleInvoiceDetail.Quantity.Value : 0) * (SaleInvoiceDetail.Price != null ? SaleInvoiceDetail.Price.Value : 0);
            }

            // Same removal for an amount box set back to 0.
            if (SaleInvoiceDetail.discountType == "amt" && SaleInvoiceDetail.DiscountInAmount == 0 && SaleInvoiceDetail.Discounts.Count == 1)
            {
                var discon = SaleInvoiceDetail.Discounts[0];
                SaleInvoiceDetail.Discounts.Remove(discon);
                IsDiscountButtonEnable = false;
                DiscButtonTextColor = "Black";
                SaleInvoiceDetail.NetAmount = (SaleInvoiceDetail.Quantity != null ? SaleInvoiceDetail.Quantity.Value : 0) * (SaleInvoiceDetail.Price != null ? SaleInvoiceDetail.Price.Value : 0);
            }
            // Same removal for a price box set back to 0.
            if (SaleInvoiceDetail.discountType == "dp" && SaleInvoiceDetail.DiscountInPrice == 0 && SaleInvoiceDetail.Discounts.Count == 1)
            {
                var discon = SaleInvoiceDetail.Discounts[0];
                SaleInvoiceDetail.Discounts.Remove(discon);
                IsDiscountButtonEnable = false;
                DiscButtonTextColor = "Black";
                SaleInvoiceDetail.NetAmount = (SaleInvoiceDetail.Quantity != null ? SaleInvoiceDetail.Quantity.Value : 0) * (SaleInvoiceDetail.Price != null ? SaleInvoiceDetail.Price.Value : 0);
            }

        }

        public ICommand SwipeCommand => new Command<SwipingEventArgs>(OnSwipe);
        /// <summary>
        /// Stores the swiped discount row's position for OnDeleteDiscount; a null event stores -1.
        /// </summary>
        void OnSwipe(SwipingEventArgs e)
        {
            if (e != null)
                ItemIndex = e.ItemIndex;
            else
                ItemIndex = -1;
        }



        public ICommand ProductChangeCommand => new Command<Syncfusion.SfAutoComplete.XForms.SelectionChangedEventArgs>(OnProductChange);
        /// <summary>
        /// Skipped entirely while Flag is 1, which only drops it to 0 at the end. Empty text resets
        /// the whole line; a chosen product loads price, defaults, batch, taxes and stock.
        /// </summary>
        async void OnProductChange(Syncfusion.SfAutoComplete.XForms.SelectionChangedEventArgs e)
        {
            ShowLabels = false;
            ShowRetailPriceLabel = false;
            if (Flag == 0)
            {
                if (e.Value == "")
                {
                    // A blank Product, not null, becomes the selection, and the detail is then
                    // replaced so nothing from the previous product remains on it.
                    SelectedProduct = new Product();
                    SaleInvoiceDetail = new SaleInvoiceDetail();
                    SelectedBatch = null;
                    BatchList = null;
                    HasBatch = false;
                    HasSerial = false;
                    SaleInvoiceDetail.Quantity = 0;
                    SaleInvoiceDetail.Price = 0;
                    SaleInvoiceDetail.NetAmount = 0;
                    DiscountIndexNo = "0";
                    ShowLabels = false;
                    ShowRetailPriceLabel = false;
                    ShowDiscountRate = true;
                    ShowDiscountAmount = false;
                    ShowDiscountPrice = false;
                    MySymbol = "";
                    LastPrice = 0;
                    QtyInHand = decimal.Zero;
                    SaleInvoiceDetail.PurchasePrice = 0m;
                    SaleInvoiceDetail.MaximumRetailPrice = 0m;
                    SaleInvoiceDetail.IsMRPExclusiveTax = false;
                    SaleInvoiceDetail.Taxes = new ObservableCollection<SaleInvoiceDetailTax>();
                    SaleInvoiceDetail.Discounts = new ObservableCollection<SaleInvoiceDetailDiscount>();
                    // The converter's fractional-unit switch is static, so it is turned off for
                    // the cleared line.
                    Converters.FractionalUnitDecimalConverter.FractionalUnit = false;
                }
                else
                {
                      // Flags such as serial, batch and base packing are read from the event
                      // value, while price, description, taxes and conversion come from
                      // SelectedProduct.
                      if (((Product)e.Value).HasSerialNumber)
                        HasSerial = true;

                    // Quantity defaults to 1 for a newly chosen product.
                    SaleInvoiceDetail.Quantity = 1;
                    if (SelectedProduct != null)
                    {
                        // Price comes from the product's sale price for this currency, time and
                        // customer when the service returns one.
                        var productsaleprice = await _productService.GetProductsSalePrice(SelectedProduct.Id, TempCurrencyId, DateTime.UtcNow, customerid).ConfigureAwait(true);

                        if (productsaleprice?.Model!=null && productsaleprice.Model != null && productsaleprice.Model.Price!=null)
                        {
                            SaleInvoiceDetail.Price = productsaleprice.Model.Price;
                        }
                        else
                        {
                            // Fallback divides the product sale price by the exchange rate, 150 /
                            // 1.5 = 100; a null rate gives a null price.
                            SaleInvoiceDetail.Price = this.SelectedProduct?.SalePrice / this.TempExchangeRate;
                        }
                    }

                    SaleInvoiceDetail.Description = SelectedProduct.Description;
                    SaleInvoiceDetail.NetAmount = (SaleInvoiceDetail.Quantity.HasValue ? SaleInvoiceDetail.Quantity.Value : 0) * (SaleInvoiceDetail.Price.HasValue ? SaleInvoiceDetail.Price.Value : 0);
                    // Purchase price and maximum retail price are converted the same way, with a
                    // rate of 1 when none was given.
                    SaleInvoiceDetail.PurchasePrice = SelectedProduct.PurchasePrice / (this.TempExchangeRate ?? decimal.One);
                    SaleInvoiceDetail.MaximumRetailPrice = SelectedProduct.MaximumRetailPrice / (this.TempExchangeRate ?? decimal.One);
                    SaleInvoiceDetail.IsMRPExclusiveTax = SelectedProduct.IsMrpExclusiveTax;

                    //set default warehouse for product

                    if (warehouseList.Any(x => x.IsDefault))
                    {
                        saleInvoiceDetail.WarehouseId = warehouseList.Find(x => x.IsDefault == true).Id;
                        saleInvoiceDetail.Warehouse = warehouseList.Find(x => x.IsDefault == true);
                    }
                    SelectedWarehouse = saleInvoiceDetail.Warehouse;
                    // Batches are looked up by the detail's warehouse id, which must have a value,
                    // and by the base packing id when the product has one.
                    if (((Product)e.Value).HasBatch)
                    {
                        HasBatch = true;

                        if (((Product)e.Value).BasePackingId != null)
                        {
                            BatchList = (await _batchService.GetByProductWarehouse(saleInvoiceDetail.WarehouseId.Value, ((Product)e.Value).BasePackingId.Value).ConfigureAwait(true))?.ModelList;
                        }
                        else
                        {
                            BatchList = (await _batchService.GetByProductWarehouse(saleInvoiceDetail.WarehouseId.Value, ((Product)e.Value).Id).ConfigureAwait(true))?.ModelList;
                        }
                        // Only batches expiring now or later are eligible, and the earliest of
                        // them is chosen; with expiries yesterday, next week and next month, next
                        // week wins, and if all have expired nothing is selected.
                        if (BatchList != null && BatchList.Count > 0)
                        {
                            //select batch for having value closest to the expiry date
                            this.SelectedBatch = BatchList.OrderBy(o => o.ExpiryDate).FirstOrDefault(a => a.ExpiryDate >= DateTime.Now);
                        }
                    }
                    else
                    {
                        HasBatch = false;
                    }

                    DiscountIndexNo = "0";
                    ShowLabels = true;
                    // The retail price label is shown only for products without a base packing.
                    if (SelectedProduct.BasePackingId != null)
                        ShowRetailPriceLabel = false;
                    else
                        ShowRetailPriceLabel = true;
                    ShowDiscountRate = true;
                    ShowDiscountAmount = false;
                    ShowDiscountPrice = false;

                    // Taxes and discounts start fresh, and each sale tax of the product is copied
                    // in with its rate, order and a zero amount.
                    SaleInvoiceDetail.Taxes = new ObservableCollection<SaleInvoiceDetailTax>();
                    SaleInvoiceDetail.Discounts = new ObservableCollection<SaleInvoiceDetailDiscount>();

                    SelectedProduct.SaleTaxes = SelectedProduct.SaleTaxes ?? new ObservableCollection<ProductSaleTax>();
                    foreach (var item in SelectedProduct.SaleTaxes)
                        SaleInvoiceDetail.Taxes.Add(new SaleInvoiceDetailTax { TaxId = item.TaxId, Tax = item.Tax, TaxRate = item.Tax?.Rate, TaxAmount = 0, SortIcon = item.SortIcon, AppliedOn = item.AppliedOn, Sort = item.Sort });
                    // The tax button text follows the new tax list before the totals are
                    // recomputed.
                    TaxTitleChange();

                    CalculateNetAmount();
                    MySymbol = ((Product)e.Value).Symbol;

                    // Unlike the warehouse and batch handlers, stock and last price are awaited
                    // here before the fractional-unit switch is set.
                    if (((Product)e.Value).BasePackingId != null)
                        await GetStockAndLastSalePrice(((Product)e.Value).BasePackingId.Value).ConfigureAwait(true);
                    else
                        await GetStockAndLastSalePrice(((Product)e.Value).Id).ConfigureAwait(true);

                    FractionalUnitDecimalConverter.FractionalUnit = ((Product)e.Value).FractionalUnit;
                }
            }

            // Drops the gate after the first event so later product changes are handled.
            if (Flag == 1)
                Flag = 0;
        }

        public ICommand OnAddDiscountCommand => new Command(OnAddDiscount);

        /// <summary>
        /// Opens the multiple-discount page with owner "SaleInvoiceDetail", detail id, gross,
        /// quantity, price, remaining percent and net. The result handler unsubscribes, navigates
        /// back, turns each selected discount into an entry and recalculates once at the end.
        /// </summary>
        private async void OnAddDiscount(object obj)
        {
            using (var dlg = _dialogService.Loading("Loading"))
            {
                dlg.Show();
                IsBusy = true;
                var data = new Tuple<string, int, decimal, decimal?, decimal?, decimal?, decimal?>("SaleInvoiceDetail", SaleInvoiceDetail.Id, SaleInvoiceDetail.GrossAmount, SaleInvoiceDetail.Quantity, SaleInvoiceDetail.Price, TotalDiscountInPercent, TotalDiscountInAmount);
                await _navigationService.NavigateToAsync<MultipleDiscountViewModel>(data);
                MessagingCenter.Subscribe<MultipleDiscountViewModel, MultipleDiscount>(this, MessagingConstants.AddMultipleDiscount, async (sender, arg) =>
                {
                    int Discounthundered = 100;
                    MessagingCenter.Unsubscribe<MultipleDiscountViewModel, MultipleDiscount>(this, MessagingConstants.AddMultipleDiscount);
                    await _navigationService.NavigateBackAsync();
                    if (arg.SelectedDiscounts.Count > 0)
                    {
                        // Same row-height rule as CalculateNetAmount, based on the number of
                        // selected discounts.
                        Height = (arg.SelectedDiscounts.Count + 1) * 40;
                        foreach (var d in arg.SelectedDiscounts)
                        {
                            var discount = new SaleInvoiceDetailDiscount();
                            discount.SaleInvoiceDetailId = SaleInvoiceDetail.Id;
                            // A percent discount's amount is taken from the current gross.
                            if (d.DiscountInPercent > 0)
                            {
                                discount.DiscountInPercent = d.DiscountInPercent;
                                discount.discountType = Enumerations.DiscountType.Percent;
                                decimal? amt = d.DiscountInPercent / Discounthundered;
                                discount.DiscountAmount = SaleInvoiceDetail.GrossAmount * (amt.HasValue ? amt.Value : 0);
                                discount.Sort = 0;
                                discount.Discount = d.Discount;
                                discount.DiscountId = d.Discount.Id;
                                discount.DiscountInAmount = null;
                                discount.DiscountInPrice = null;
                                discount.AppliedOn = DiscountAppliedOn.GrossAmount;
                            }
                            // When a selection has both a percent and an amount above 0, this
                            // block runs last and the entry ends up as an amount discount.
                            if (d.DiscountInAmount > 0)
                            {
                                discount.DiscountInAmount = d.DiscountInAmount;
                                discount.discountType = Enumerations.DiscountType.Amount;
                                discount.DiscountAmount = Convert.ToDecimal(d.DiscountInAmount);
                                discount.Sort = 0;
                                discount.Discount = d.Discount;
                                discount.DiscountId = d.Discount.Id;
                                discount.DiscountInPercent = null;
                                discount.DiscountInPrice = null;
                                discount.AppliedOn = DiscountAppliedOn.GrossAmount;
                            }
                            // A price discount clears all entries and the box values and becomes
                            // the only entry, with amount price × quantity.
                            if (d.DiscountInPrice > 0)
                            {
                                SaleInvoiceDetail.Discounts.Clear();
                                SaleInvoiceDetail.DiscountInPercent = 0;
                                SaleInvoiceDetail.DiscountInAmount = 0;
                                SaleInvoiceDetail.DiscountInPrice = d.DiscountInPrice;
                                SaleInvoiceDetail.discountType = "dp";
                                discount = new SaleInvoiceDetailDiscount();
                                discount.SaleInvoiceDetailId = SaleInvoiceDetail.Id;
                                discount.DiscountInPrice = d.DiscountInPrice;
                                discount.DiscountAmount = Convert.ToDecimal(d.DiscountInPrice) * (SaleInvoiceDetail.Quantity.HasValue ? SaleInvoiceDetail.Quantity.Value : 0);
                                discount.Sort = 0;
                                discount.discountType = Enumerations.DiscountType.Price;
                                discount.Discount = d.Discount;
                                discount.DiscountId = d.Discount.Id;
                                discount.DiscountInAmount = null;
                                discount.DiscountInPercent = null;
                                discount.AppliedOn = DiscountAppliedOn.GrossAmount;
                                IsDiscountBoxVisible = true;
                                SaleInvoiceDetail.Discounts.Add(discount);
                            }
                            // For non-price selections the box is first converted by
                            // getDiscountFromTextbox; if a price entry is then present, the new
                            // discount overwrites the first entry and is loaded into the box,
                            // otherwise it is appended.
                            if (d.discountType != Enumerations.DiscountType.Price)
                            {
                                getDiscountFromTextbox();
                                if (SaleInvoiceDetail.Discounts.Any(x => x.discountType == Enumerations.DiscountType.Price))
                                {
                                    SaleInvoiceDetail.Discounts[0] = discount;
                                    SaleInvoiceDetail.DiscountInPercent = discount.DiscountInPercent;
                                    SaleInvoiceDetail.DiscountInAmount = discount.DiscountInAmount;
                                    DiscountType();
                                }
                                else
                                {
                                    SaleInvoiceDetail.Discounts.Add(discount);
                                }
                            }
                            // One entry keeps the single box visible and synced; more than one
                            // shows the list instead.
                            if (SaleInvoiceDetail.Discounts.Count == 1)
                            {
                                IsDiscountListVisible = false;
                                IsDiscountBoxVisible = true;
                                DiscountType();
                            }
                            if (SaleInvoiceDetail.Discounts.Count > 1)
                            {
                                IsDiscountBoxVisible = false;
                                IsDiscountListVisible = true;
                            }
                        }
                        // Totals are recomputed once after every selected discount has been
                        // merged.
                        CalculateNetAmount();
                    }
                });
                IsBusy = false;
                dlg.Hide();
            }
        }

        /// <summary>
        /// Needs a product id and a warehouse id with a value; a missing product id only shows an
        /// alert.
        /// </summary>
        private async Task GetStockAndLastSalePrice(int? productid)
        {
            if (productid.HasValue) 
            {
                // Batch id 0 stands for no batch selected.
                var batchid = SelectedBatch == null ? 0 : SelectedBatch.Id;
                var data = (await _productService.GetProductStock(productid, saleInvoiceDetail.WarehouseId.Value, batchid).ConfigureAwait(true)).Model;
                if (data != null)
                {
                    // Stock is expressed in the selected product's units; 120 base units with a
                    // conversion factor of 12 show as 10.
                    if (SelectedProduct.ConversionFactor > decimal.Zero)
                        QtyInHand = data.QuantityInHand / SelectedProduct.ConversionFactor;
                    else
                        QtyInHand = data.QuantityInHand;
                }

                // The last selling price is fetched only when a customer was passed in; when none
                // is found the price becomes 0.
                if (customerid != 0)
                {
                    var lastSellingPrice = (await _productService.GetProductLastSellingPrice(SelectedProduct?.Id, customerid).ConfigureAwait(true)).Model;
                    if (lastSellingPrice != null) 
                    {
                        LastPrice = lastSellingPrice.Price;
                    }
                    else
                    {
                        lastPrice = 0;
                    }
                }

            }
            else
                await _dialogService.ShowDialog("Please select any product.", "Alert", "Ok");
        }

        public ICommand ProductValueCommand => new Command<Syncfusion.SfAutoComplete.XForms.ValueChangedEventArgs>(OnProductValueChange);
        /// <summary>
        /// Searches products by the typed text; a null response empties the list by setting it to
        /// null.
        /// </summary>
        async void OnProductValueChange(Syncfusion.SfAutoComplete.XForms.ValueChangedEventArgs e)
        {
            var data = await _productService.GetProductForSale(e?.Value).ConfigureAwait(true);
            ProductList = data != null ? data.ModelList.ToObservableCollection() : null;
        }
      
        public ICommand DiscountTypeChangeCommand => new Command<Syncfusion.XForms.ComboBox.SelectionChangedEventArgs>(OnDiscountTypeChange);

        /// <summary>
        /// Ignored until Flags is 0. Switching type zeroes the other two discount inputs and shows
        /// only the matching field.
        /// </summary>
        private void OnDiscountTypeChange(Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            if (Flags == 0)
            {
                if (e.Value == "%")
                {
                    SaleInvoiceDetail.DiscountInAmount = 0;
                    SaleInvoiceDetail.DiscountInPrice = 0;
                    ShowDiscountRate = true;
                    ShowDiscountAmount = false;
                    ShowDiscountPrice = false;
                }
                else if (e.Value == "amt")
                {
                    SaleInvoiceDetail.DiscountInPercent = 0;
                    SaleInvoiceDetail.DiscountInPrice = 0;
                    SaleInvoiceDetail.DiscountAmount = 0;
                    ShowDiscountRate = false;
                    ShowDiscountAmount = true;
                    ShowDiscountPrice = false;
                }
                else
                {
                    SaleInvoiceDetail.DiscountInPercent = 0;
                    SaleInvoiceDetail.DiscountInAmount = 0;
                    SaleInvoiceDetail.DiscountAmount = 0;
                    ShowDiscountRate = false;
                    ShowDiscountAmount = false;
                    ShowDiscountPrice = true;
                }
                // With entries present, net is quantity × price minus the amounts last collected
                // by CalculateNetAmount, so 3 × 20 − 6 = 54.
                if (SaleInvoiceDetail.Discounts != null && SaleInvoiceDetail.Discounts.Count > 0)
                {
                    var disc = discountAmt.Sum();

                    SaleInvoiceDetail.NetAmount = ((SaleInvoiceDetail.Quantity.HasValue ? SaleInvoiceDetail.Quantity.Value : 0) *
                        (SaleInvoiceDetail.Price.HasValue ? SaleInvoiceDetail.Price.Value : 0)) - disc;
                }
                // The picker value becomes the detail's discount type string.
                SaleInvoiceDetail.discountType = (string)e.Value;
            }
            if (Flags == 1)
            {

                Flags = 0;
            }
           
        }



        /// <summary>
        /// Leaves the page without saving the detail.
        /// </summary>
        async void OnCancelSaleInvoiceDetail()
        {
            // The loading handle is disposed once the back navigation completes.
            using (_dialogService.Loading("Loading"))
            {
                await _navigationService.NavigateBackAsync();
            }
        }

        //add Sales Invoice Detail
        void OnSaveSaleInvoiceDetail()
        {
            // The loading dialog is hidden on both branches below.
            var dlg = _dialogService.Loading("Loading");
            dlg.Show();
            IsBusy = true;

            // Validation runs first, and the error border and message are then cleared whatever
            // the result.
            bool isValidate = SaleInvoiceDetail.ValidateProperties();
            SaleInvoiceDetail.BorderColor = "Transparent";
            SaleInvoiceDetail.DisplayError = false;

            if (isValidate)
            {
                IsBusy = false;
                // A GUID is assigned only once, so saving the same line again keeps its identity
                // in the receiving list.
                if (saleInvoiceDetail.SaleInvoiceDetialGUID == null)
                {
                    saleInvoiceDetail.SaleInvoiceDetialGUID = Guid.NewGuid();
                }
                // The line's account is the sales account of the selected product, which must be
                // set by now.
                saleInvoiceDetail.AccountId = selectedProduct.SalesAccountId;
                if (saleInvoiceDetail.DiscountAmount==null)
                    saleInvoiceDetail.DiscountAmount = 0;

                 //create dissount
                getDiscountFromTextbox();
                // After the box is merged into the entries, the line's total discount is the sum
                // of their amounts.
                SaleInvoiceDetail.DiscountAmount = SaleInvoiceDetail.Discounts.Count > 0 ? SaleInvoiceDetail.Discounts.Sum(d => d.DiscountAmount.HasValue ? d.DiscountAmount.Value : 0) : 0;
                // The subscriber receives the detail; this view model does not navigate back
                // itself.
                MessagingCenter.Send(this, MessagingConstants.UpdateSaleInvoiceDetailList, saleInvoiceDetail);
                dlg.Hide();

            }
            else
            {
                dlg.Hide();
            }
        }


        public ICommand TaxSelectionCommand => new Command<Syncfusion.XForms.ComboBox.SelectionChangedEventArgs>(OnTaxSelectionChange);

        /// <summary>
        /// Only clears the selection when the combo text is emptied.
        /// </summary>
        private void OnTaxSelectionChange(Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            if (e.Value == "")
            {
                SelectedSaleTax = null;
            }
        }

        public ICommand AppliedOnSelectionCommand => new Command<Syncfusion.XForms.ComboBox.SelectionChangedEventArgs>(OnAppliedOnSelectionChange);

        /// <summary>
        /// Only clears the selection when the combo text is emptied.
        /// </summary>
        private void OnAppliedOnSelectionChange(Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            if (e.Value == "")
            {
                SelectedTaxAppliedOn = null;
            }
        }

        public ICommand OnAddSaleTaxPopupCommand => new Command(OnAddSaleTaxPopup);

        /// <summary>
        /// The command parameter must be the popup layout; the tax choices are rebuilt before the
        /// popup opens.
        /// </summary>
        private async void OnAddSaleTaxPopup(object obj)
        {
            var dialog = _dialogService.Loading("Loading");
            dialog.Show();
            IsBusy = true;
            var sfPopupLayout = obj as SfPopupLayout;
            TaxesPopupTitle = "Sale Taxes";
            await salesTaxList();
            sfPopupLayout.ClosePopupOnBackButtonPressed = true;
            sfPopupLayout.Show(false);
            dialog.Hide();
            IsBusy = false;
        }

        public ICommand AddSaleTaxesCommand => new Command(OnAddSaleTaxes);

        /// <summary>
        /// Both a tax and an "applied on" choice are required; each missing one raises its own
        /// label.
        /// </summary>
        private async void OnAddSaleTaxes()
        {
            if (SelectedSaleTax == null)
                TaxLabelToggle = true;
            if (SelectedTaxAppliedOn == null)
                TaxAppliedLabelToggle = true;
            if (SelectedSaleTax != null && SelectedTaxAppliedOn != null)
            {
                TaxLabelToggle = false;
                TaxAppliedLabelToggle = false;
                var dialog = _dialogService.Loading("Loading");
                dialog.Show();
                IsBusy = true;

                if (SelectedSaleTax != null && SelectedTaxAppliedOn != null)
                {
                    SaleInvoiceDetail.Taxes = SaleInvoiceDetail.Taxes ?? new ObservableCollection<SaleInvoiceDetailTax>(); 
                    // A compound tax gets the next sort slot after the existing compound taxes, so
                    // with two already present it gets 2; other kinds get 0.
                    SaleInvoiceDetail.Taxes.Add(new SaleInvoiceDetailTax { TaxId = SelectedSaleTax.Id, Tax = SelectedSaleTax, TaxRate = SelectedSaleTax.Rate, TaxAmount = 0, AppliedOn = (SaleTaxAppliedOn)SelectedTaxAppliedOn.Value, Sort = (SaleTaxAppliedOn)SelectedTaxAppliedOn.Value == SaleTaxAppliedOn.Compound ? SaleInvoiceDetail.Taxes.Count(x => x.AppliedOn == SaleTaxAppliedOn.Compound) : 0 });

                    // Renumbers the compound order, then rebuilds the choices so the tax just
                    // added is no longer offered.
                    ReSortSaleTaxCompound();

                    await salesTaxList();
                }
                dialog.Hide();
                IsBusy = false;
            }

        }

        public ICommand SaleTaxDeleteCommand => new Command<object>(OnSaleTaxDelete);

        /// <summary>
        /// Here ItemIndex holds a TaxId from OnSaleTaxSwipe, and SingleOrDefault requires that
        /// TaxId to appear at most once in the list.
        /// </summary>
        private async void OnSaleTaxDelete(object obj)
        {
            if (ItemIndex != -1)
            {
                var item = SaleInvoiceDetail.Taxes.SingleOrDefault(x => x.TaxId == ItemIndex);
                if (item != null)
                    using (var dlg = _dialogService.Loading("Loading"))
                    {
                        dlg.Show();
                        IsBusy = true;
                        SaleInvoiceDetail.Taxes.Remove(item);
                        SaleInvoiceDetail.Taxes = SaleInvoiceDetail.Taxes ?? new ObservableCollection<SaleInvoiceDetailTax>();

                        // Rebuilding the choices offers the removed tax again.
                        await salesTaxList();
                        IsBusy = false;
                        dlg.Hide();
                    }
            }
        }

        public ICommand DeleteCommand => new Command<object>(OnDeleteDiscount);

        /// <summary>
        /// Here ItemIndex is a list position from OnSwipe, and ElementAt needs it to be inside the
        /// collection.
        /// </summary>
        private void OnDeleteDiscount(object obj)
        {
            if (ItemIndex != -1)
            {
                var item = SaleInvoiceDetail.Discounts.ElementAt(ItemIndex);
                if (item != null)
                    using (var dlg = _dialogService.Loading("Loading"))
                    {
                        dlg.Show();
                        IsBusy = true;

                        SaleInvoiceDetail.Discounts.Remove(item);
                        // Deleting a price discount clears every entry, since a price discount is
                        // kept as the only one.
                        if (item.discountType == Enumerations.DiscountType.Price)
                        {
                            SaleInvoiceDetail.DiscountInPrice = 0;
                            SaleInvoiceDetail.Discounts.Clear();
                        }


                        SaleInvoiceDetail.Discounts = SaleInvoiceDetail.Discounts ?? new ObservableCollection<SaleInvoiceDetailDiscount>();

                        // The first remaining entry is loaded back into the single box, and its
                        // kind sets the box type.
                        if (SaleInvoiceDetail.Discounts.Count > 0)
                        {
                            Height = SetHieghtRequest(SaleInvoiceDetail.Discounts.Count);
                                            var discount = SaleInvoiceDetail.Discounts.ElementAt(0);
                            SaleInvoiceDetail.DiscountInPercent = discount.DiscountInPercent;
                            SaleInvoiceDetail.DiscountInAmount = discount.DiscountInAmount;
                            SaleInvoiceDetail.DiscountInPrice = discount.DiscountInPrice;
                            
                                
                            if (discount.discountType == Enumerations.DiscountType.Amount)
                            {
                                SaleInvoiceDetail.discountType = "amt";
                                DiscountType();
                            }
                            if (discount.discountType == Enumerations.DiscountType.Percent)
                            {
                                SaleInvoiceDetail.discountType = "%";
                                DiscountType();
                            }
                            if (discount.discountType == Enumerations.DiscountType.Price)
                            {
                                SaleInvoiceDetail.discountType = "dp";
                                DiscountType();
                            }
                        }
                        // One remaining entry returns the form to the single box.
                        if (SaleInvoiceDetail.Discounts.Count ==1)
                        {
                           IsDiscountBoxVisible = true;
                            IsDiscountListVisible = false;
                        }

                        // No entries left clears the box values and disables the discount button.
                        if (SaleInvoiceDetail.Discounts.Count == 0)
                        {
                            SaleInvoiceDetail.DiscountInPercent = 0;
                            SaleInvoiceDetail.DiscountInAmount = 0;
                            Height = 0;
                            IsDiscountButtonEnable = false;
                            DiscButtonTextColor = "Black";                          
                            IsDiscountBoxVisible = true;
                        }
                        // Totals are recomputed after the list change.
                        CalculateNetAmount();
                        _dialogService.ShowToast("Discount deleted.");
                        IsBusy = false;
                        dlg.Hide();
                    }
            }
        }

        public ICommand SaleTaxSortCommand => new Command<object>(OnSaleTaxSort);

        /// <summary>
        /// Moves a compound tax up or down by swapping Sort values with its neighbour. It needs
        /// more than one compound tax and a sort icon on the swiped row.
        /// </summary>
        private void OnSaleTaxSort(object obj)
        {
            if (ItemIndex != -1)
            {
                var sortRecord = SaleInvoiceDetail.Taxes.SingleOrDefault(x => x.TaxId == ItemIndex);
                if (sortRecord != null && !string.IsNullOrEmpty(sortRecord.SortIcon) && sortRecord.SortIcon.Trim().Length > 0)
                {
                    if (SaleInvoiceDetail.Taxes.Count(x => x.AppliedOn == SaleTaxAppliedOn.Compound) > 1)
                    {
                        // For sorts 0, 1, 2, moving up the tax at 2 gives the tax at 1 the value 2
                        // and takes 1 itself.
                        if (sortRecord.SortIcon == "sortup.png")
                        {
                            var taxToBeInterchanged = SaleInvoiceDetail.Taxes.FirstOrDefault(t => t.Sort == sortRecord.Sort - 1 && t.AppliedOn == SaleTaxAppliedOn.Compound);
                            taxToBeInterchanged.Sort = sortRecord.Sort;
                            sortRecord.Sort = sortRecord.Sort - 1;
                        }
                        else if (sortRecord.SortIcon == "sortdown.png")
                        {
                            var taxToBeInterchanged = SaleInvoiceDetail.Taxes.FirstOrDefault(t => t.Sort == sortRecord.Sort + 1 && t.AppliedOn == SaleTaxAppliedOn.Compound);
                            taxToBeInterchanged.Sort = sortRecord.Sort;
                            sortRecord.Sort = sortRecord.Sort + 1;
                        }

                        // The first position shows the down icon and every other position the up
                        // icon; ReSortSaleTaxCompound then renumbers and reorders.
                        sortRecord.SortIcon = sortRecord.Sort == 0 ? "sortdown.png" : "sortup.png";
                        ReSortSaleTaxCompound();
                    }
                }
            }
        }

        public ICommand SaleTaxSwipeCommand => new Command<SwipingEventArgs>(OnSaleTaxSwipe);
        /// <summary>
        /// Stores the swiped tax's TaxId, not its position, for the tax delete and sort handlers.
        /// </summary>
        void OnSaleTaxSwipe(SwipingEventArgs e)
        {
            if (e != null)
                ItemIndex = ((SaleInvoiceDetailTax)e.ItemData).TaxId;
            else
                ItemIndex = -1;
        }

        /// <summary>
        /// Rebuilds the popup choices: fetched taxes minus those already on the detail, so fetched
        /// ids 1, 2 and 3 with 2 attached leave 1 and 3.
        /// </summary>
        private async Task salesTaxList()
        {
            SaleInvoiceDetail.Taxes = SaleInvoiceDetail.Taxes ?? new ObservableCollection<SaleInvoiceDetailTax>();

            var taxes = await _taxService.GetTaxesInForSale().ConfigureAwait(true);
            var saleTaxes = taxes?.ModelList?.ToObservableCollection() ?? new ObservableCollection<Tax>();

            foreach (var item in SaleInvoiceDetail.Taxes)
                saleTaxes = saleTaxes.Where(x => x.Id != item.TaxId).ToObservableCollection();

            TaxList = TaxList ?? new ObservableCollection<Tax>();
            TaxList = saleTaxes;
            // With nothing left to add, the add control is hidden.
            if (TaxList.Count == 0)
            {
                ShowAddTaxes = false;
            }
            else
            {
                ShowAddTaxes = true;
                // Setting null before the first item makes the setter raise a change even when the
                // same tax is chosen again.
                SelectedSaleTax = null;
                SelectedSaleTax = TaxList.FirstOrDefault();
            }

            if (TaxAppliedOnList == null)
                TaxAppliedOnList = new List<EnumItem>();
            TaxAppliedOnList.Clear();
            // The "applied on" choices come from the enumeration and the first one is preselected.
            TaxAppliedOnList = EnumHelper.GetItems<SaleTaxAppliedOn>().ToList();
            if (TaxAppliedOnList.Count >= 1)
                SelectedTaxAppliedOn = TaxAppliedOnList.FirstOrDefault();
            ReSortSaleTaxCompound();
        }

        private void ReSortSaleTaxCompound()
        {
            // Orders taxes by how they apply, then by Sort, into a new collection so the bound
            // list refreshes.
            var record = SaleInvoiceDetail.Taxes.OrderBy(e => e.AppliedOn).ThenBy(e => e.Sort).ToObservableCollection();
            int i = 0;
            // Compound taxes are renumbered from 0 without gaps, so sorts 0, 2 and 5 become 0, 1
            // and 2; non-compound taxes keep their Sort.
            foreach (var item in record.Where(t => t.AppliedOn == SaleTaxAppliedOn.Compound))
            {
                item.SortIcon = i == 0 ? "sortdown.png" : "sortup.png";
                item.Sort = i++;
            }

            SaleInvoiceDetail.Taxes = record;

            TaxTitleChange();
        }

        //for Change tax Text
        void TaxTitleChange()
        {
            // A non-empty tax list turns the button into "Change Tax" with a different colour.
            SaleInvoiceDetail.Taxes = SaleInvoiceDetail.Taxes ?? new ObservableCollection<SaleInvoiceDetailTax>();
            if (SaleInvoiceDetail.Taxes != null && SaleInvoiceDetail.Taxes.Count > 0)
            {
                TaxTitle = "Change Tax";
                TaxButtonColor = "#40dcb2";
            }
            else
            {
                TaxTitle = "Add Tax";
                TaxButtonColor = "#4cc4ff";
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Expects a tuple of (detail or null, exchange rate, customer id, delivery id, currency
        /// id); any other type fails the cast. It loads lookups for both new and edited lines,
        /// restores the edit state, and clears Flag and Flags last.
        /// </summary>
        public async override Task InitializeAsync(object data)
        {
            var sdetail = (Tuple<SaleInvoiceDetail,decimal?, int?,int?,int>)data;
            using (var dialog = _dialogService.Loading("Loading"))
            {
                // No customer id keeps customerid at 0.
                if (sdetail.Item3 != null)
                    customerid = sdetail.Item3.Value;

                // UI defaults for a new line, overridden below when editing.
                DiscButtonTextColor = "Black";
                IsDiscountBoxVisible = true;
                IsDiscountButtonEnable = false;
                IsDiscountListVisible = false;
                IsEnabled = true;
                PageTitle = "Add Product Detail";
                TaxTitle = "Add Tax";
                TaxButtonColor = "#4cc4ff";
                SerialNumberButtonColor = "#fc0f03";
                SerialNumberTextColor = "White";
                FractionalUnitDecimalConverter.FractionalUnit = false;
                // The warehouse list must be non-null here because Count is read directly.
                var warehouseResponse = await _warehouseService.GetWarehouses().ConfigureAwait(true);
                WarehouseList = warehouseResponse?.ModelList;

                //select default warehouse
                if (WarehouseList.Count > 0)
                {
                    // Selects the default warehouse, or null, which stores WarehouseId 0; the
                    // picker appears only with more than one warehouse.
                    SelectedWarehouse = this.WarehouseList.Find(x => x.IsDefault == true);
                    ShowWarehouse = WarehouseList.Count > 1;
                }
                // An initial search with no text fills the product list.
                var productData = await _productService.GetProductForSale(null).ConfigureAwait(true);

                ProductList = productData != null ? productData.ModelList.ToObservableCollection() : null;
                // A new line starts on the percent discount type.
                if (sdetail.Item1 == null)
                {
                    SaleInvoiceDetail.discountType = "%";
                    ShowDiscountRate = true;
                    DiscountIndexNo = "0";
                }
                // The exchange rate is kept only when one was passed.
                if (sdetail.Item2!=null)
                {
                    TempExchangeRate = sdetail.Item2;
                }
                // The currency id is kept only when it is above 0.
                if (sdetail.Item5 > 0)
                {
                    //Product based on Currency
                    TempCurrencyId = sdetail.Item5;

                }
                // Group lists load only when the matching group feature is enabled.
                if (DetailGroupAEnable)
                {
                    var detailAGroupResponse = await _detailAGroupService.GetAllDetailAGroup().ConfigureAwait(true);
                    DetailGroupAList = detailAGroupResponse?.ModelList;
                }
                if (DetailGroupBEnable)
                {
                    var detailBGroupResponse = await _detailBGroupService.GetAllDetailBGroup().ConfigureAwait(true);
                    DetailGroupBList = detailBGroupResponse?.ModelList;
                }


                // The discount list must contain an IsDefault discount for the box-to-entry
                // conversion.
                var discount = await _discountService.GetAllDiscounts().ConfigureAwait(true);
                DiscountList = discount?.ModelList;

                var taxData = await _taxService.GetTaxesInForSale().ConfigureAwait(true);
                TaxList = taxData?.ModelList?.ToObservableCollection();

                // On edit the passed detail replaces the empty one, so every setter below writes
                // into it.
                if (sdetail.Item1 != null)
                {
                    PageTitle = "Edit Product Detail";
                    SaleInvoiceDetail = sdetail.Item1;
                    HasBatch = false;
                    if (SaleInvoiceDetail?.Product != null && SaleInvoiceDetail.Product.FractionalUnit)
                        FractionalUnitDecimalConverter.FractionalUnit = SaleInvoiceDetail.Product.FractionalUnit;

                    // The serial button turns green when one item has a serial, or when the
                    // pipe-separated count matches the quantity, as "A|B|C" does for 3; a missing
                    // serial keeps it red.
                    if (SaleInvoiceDetail?.Product != null && SaleInvoiceDetail.Product.HasSerialNumber)
                    {
                        HasSerial = true;
                        if (!string.IsNullOrEmpty(SaleInvoiceDetail.SerialNumber))
                        {
                            if (SaleInvoiceDetail.Quantity == 1 && SaleInvoiceDetail.SerialNumber.Any())
                                SerialNumberButtonColor = "#2abf95";
                            if (SaleInvoiceDetail.SerialNumber.IndexOf("|") > 0 && SaleInvoiceDetail.SerialNumber.Split('|').Count() == Convert.ToInt32(SaleInvoiceDetail.Quantity))
                                SerialNumberButtonColor = "#2abf95";
                            // A delivery id above 0 locks the form and shows the serial button in
                            // its done state.
                            if(sdetail.Item4!=null && sdetail.Item4>0)
                            {
                                 TempDeliveryId = sdetail.Item4;
                            if(TempDeliveryId>0)
                                {
                                    IsEnabled = false;
                                    SerialNumberTextColor = "Black";
                                    if (SaleInvoiceDetail.SerialNumber.Any())
                                        SerialNumberButtonColor = "#2abf95";
                                }
                            }

                        }
                        else
                            SerialNumberButtonColor = "#fc0f03"; // red color
                    }



                    // Batches reload for the stored warehouse; the stored batch is reselected,
                    // otherwise the earliest-expiring batch of this product is taken.
                    if (SaleInvoiceDetail?.Product != null && SaleInvoiceDetail.Product.HasBatch)
                    {
                        HasBatch = true;
                        if (SaleInvoiceDetail.Product.BasePackingId != null)//For Basepacking.
                        {
                            BatchList = (await _batchService.GetByProductWarehouse(saleInvoiceDetail.WarehouseId.Value, SaleInvoiceDetail.Product.BasePackingId.Value).ConfigureAwait(true))?.ModelList;
                            
                        }
                        else
                        {
                            BatchList = (await _batchService.GetByProductWarehouse(saleInvoiceDetail.WarehouseId.Value, SaleInvoiceDetail.Product.Id).ConfigureAwait(true))?.ModelList;//For retail product/And base product
                        }

                        if (BatchList != null && BatchList.Count > 0)
                        {
                            if (SaleInvoiceDetail?.BatchId != null)
                            {
                                this.SelectedBatch = BatchList.Where(a => a.Id == SaleInvoiceDetail?.BatchId).FirstOrDefault();
                            }
                            else if (BatchList != null && BatchList.Count > 0)
                            {
                                this.SelectedBatch = BatchList.OrderBy(x => x.ExpiryDate).Where(a => a.ProductId == SaleInvoiceDetail?.ProductId).FirstOrDefault();
                            }
                        }
                    }

                    // The stored group ids are matched back to list items only when the groups are
                    // enabled.
                    if (SaleInvoiceDetail?.DetailBGroupId != null && DetailGroupBEnable)
                    {
                        SelectedDetailGroupB = DetailGroupBList.Find(a => a.Id == SaleInvoiceDetail?.DetailBGroupId);
                    }

                    if (SaleInvoiceDetail?.DetailAGroupId != null && DetailGroupAEnable)
                    {
                        SelectedDetailGroupA = DetailGroupAList.Find(a => a.Id == SaleInvoiceDetail?.DetailAGroupId);
                    }

                    // The edited product is added when the search list lacks it, so the product
                    // lookup below can find it.
                    if (ProductList?.Any(a => a.Id == SaleInvoiceDetail.ProductId) == false)
                        ProductList.Add(SaleInvoiceDetail.Product);

                    if (ProductList?.Any(a => a.Id == SaleInvoiceDetail.ProductId) == false)
                        ProductList.Add(SaleInvoiceDetail.Product);

                    // Reselects the stored warehouse; an unknown id gives null and stores
                    // WarehouseId 0.
                    if (WarehouseList != null && WarehouseList.Count > 0)
                    {
                        SelectedWarehouse = WarehouseList.Find(a => a.Id == SaleInvoiceDetail?.WarehouseId);
                        ShowWarehouse = WarehouseList.Count > 1;
                    }
                    // More than one stored discount shows the list instead of the box.
                    if (SaleInvoiceDetail?.Discounts.Count > 1)
                    {
                        IsDiscountListVisible = true;
                        IsDiscountBoxVisible = false;
                    }

                    // The first stored discount fills the box; only percent and amount set the
                    // type here, and a price entry is handled by DiscountType.
                    if (SaleInvoiceDetail.Discounts != null && SaleInvoiceDetail.Discounts.Count > 0)
                    {
                        IsDiscountButtonEnable = true;
                        DiscButtonTextColor = "White";
                        var dcount = SaleInvoiceDetail.Discounts.FirstOrDefault();
                        SaleInvoiceDetail.DiscountInPercent = dcount?.DiscountInPercent;
                        SaleInvoiceDetail.DiscountInAmount = dcount?.DiscountInAmount;
                        SaleInvoiceDetail.DiscountInPrice = dcount?.DiscountInPrice;
                        if (dcount != null && dcount.discountType == Enumerations.DiscountType.Percent)
                            SaleInvoiceDetail.discountType = "%";
                        if (dcount?.discountType == Enumerations.DiscountType.Amount)
                            SaleInvoiceDetail.discountType = "amt";
                    }

                    // The selected product must be found here because its symbol and base packing
                    // are read directly.
                    SelectedProduct = this.ProductList?.FirstOrDefault(a => a.Id == SaleInvoiceDetail?.ProductId);
                    MySymbol = this.SelectedProduct.Symbol;
                    // Stock and last price use the base packing for packed products, and the
                    // retail label is shown only without one.
                    if (SelectedProduct.BasePackingId != null)
                    {
                        await GetStockAndLastSalePrice(this.SaleInvoiceDetail.Product.BasePackingId.Value).ConfigureAwait(true);

                        ShowRetailPriceLabel = false;
                    }
                    else
                    {
                        await GetStockAndLastSalePrice(this.SaleInvoiceDetail.ProductId).ConfigureAwait(true);

                        ShowRetailPriceLabel = true;
                    }
                    ShowLabels = true;

                    
                    // The type is chosen from the restored values before the totals are
                    // recomputed.
                    DiscountType();
                    CalculateNetAmount();
                }

                // Opens the product and discount-type handlers now that setup is done.
                Flag = 0;
                Flags = 0;
                TaxTitleChange();
            }

        }

        void DiscountType()
        {
            // With a discount total above 0, percent, amount and price are checked in that order
            // and the last positive one wins; percent 10 with price 18 gives "dp" and index "2".
            if (SaleInvoiceDetail.DiscountAmount > 0)
            {
                if (SaleInvoiceDetail.DiscountInPercent > 0)
                {
                    DiscountIndexNo = "0";
                    SaleInvoiceDetail.discountType = "%";
                    ShowDiscountRate = true;
                    ShowDiscountAmount = false;
                    ShowDiscountPrice = false;
                }
                if (SaleInvoiceDetail.DiscountInAmount > 0)
                {
                    DiscountIndexNo = "1";
                    SaleInvoiceDetail.discountType = "amt";
                    ShowDiscountRate = false;
                    ShowDiscountAmount = true;
                    ShowDiscountPrice = false;
                }
                if (SaleInvoiceDetail.DiscountInPrice > 0)
                {
                    DiscountIndexNo = "2";
                    SaleInvoiceDetail.discountType = "dp";
                    ShowDiscountRate = false;
                    ShowDiscountAmount = false;
                    ShowDiscountPrice = true;
                }
            }
            else
            {
                // Without a total, a positive price is chosen first, then a positive amount, each
                // returning at once.
                if (SaleInvoiceDetail.DiscountInPrice != null)
                {
                    if (SaleInvoiceDetail.DiscountInPrice > 0)
                    {
                        DiscountIndexNo = "2";
                        SaleInvoiceDetail.discountType = "dp";
                        ShowDiscountRate = false;
                        ShowDiscountAmount = false;
                        ShowDiscountPrice = true;
                        return;
                    }
                }
                if (SaleInvoiceDetail.DiscountInAmount != null)
                {
                    if (SaleInvoiceDetail.DiscountInAmount > 0)
                    {
                        DiscountIndexNo = "1";
                        SaleInvoiceDetail.discountType = "amt";
                        ShowDiscountRate = false;
                        ShowDiscountAmount = true;
                        ShowDiscountPrice = false;
                        return;
                    }
                }
                // With no positive price or amount, the type falls back to percent.
                DiscountIndexNo = "0";
                ShowDiscountRate = true;
                SaleInvoiceDetail.discountType = "%";
            }
        }
        #endregion
    }
}
