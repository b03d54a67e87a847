/*
 * Drives the form for adding or editing one sale quotation line. Choosing a product fills the
 * quantity, the converted prices and the product's sale taxes, and changes to quantity, price or
 * discounts go through CalculateNetAmount, which derives the gross, net and tax totals on the
 * shared SaleQuotationDetail. Discounts exist in two shapes that are kept in step: an inline entry
 * whose mode string is "%", "amt" or "dp", and the Discounts list, which getDiscountFromTextbox or
 * the reply from the multiple-discount page fills. Sale taxes are added through a popup, filtered
 * against those already on the line, and ReSortSaleTaxCompound renumbers the compound ones.
 * InitializeAsync runs first: it takes a tuple of the detail to edit (or null), the exchange rate,
 * the currency id and the customer id, loads the lookups and clears the Flag and Flags gates.
 * Saving validates the line and publishes it through MessagingCenter rather than calling a
 * service.
 */
using Acr.UserDialogs;
using Syncfusion.ListView.XForms;
using Syncfusion.SfAutoComplete.XForms;
using Syncfusion.XForms.ComboBox;
using Syncfusion.XForms.PopupLayout;
using LorroTix.Constants;
using LorroTix.Enumerations;
using LorroTix.Extensions;
using LorroTix.Models;
using LorroTix.Services.Interface;
using LorroTix.ViewModels.Base;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using SelectionChangedEventArgs = Syncfusion.XForms.ComboBox.SelectionChangedEventArgs;
using ValueChangedEventArgs = Syncfusion.SfAutoComplete.XForms.ValueChangedEventArgs;

namespace LorroTix.ViewModels
{
    /// <summary>
    /// Holds the editing state of a single SaleQuotationDetail together with the lookup lists the
    /// form binds to. Every service arrives through the constructor, and the detail instance is
    /// replaced wholesale on edit or when the product is cleared, so code should read it through
    /// the property rather than cache it.
    /// </summary>
    class SaleQuotationDetailFormViewModel : ViewModelBase
    {
        #region Fields

        /// <summary>
        /// Injected services, each assigned once in the constructor and never reassigned
        /// afterwards.
        /// </summary>
        private readonly IProjectService _projectService;
        private readonly IDetailAGroupService _detailAGroupService;
        private readonly IDetailBGroupService _detailBGroupService;
        private readonly IProductService _productService;
        private readonly IDiscountService _discountService;
        private readonly ITaxesService _taxService;
        /// <summary>
        /// Lookup lists for the two detail groups, filled in InitializeAsync only when the matching
        /// group is enabled; otherwise they stay null.
        /// </summary>
        private List<DetailBGroup> detailGroupBList;
        private DetailBGroup selectedDetailGroupB;
        private SaleQuotationDetail saleQuotationDetail;
        private List<DetailAGroup> detailGroupAList;
        private DetailAGroup selectedDetailGroupA;
        /// <summary>
        /// Sale taxes that can still be picked; salesTaxList rebuilds it without the taxes already
        /// on the line.
        /// </summary>
        private ObservableCollection<Tax> taxList;
        private Tax selectedTax;
        /// <summary>
        /// Choices for how a new tax is applied, rebuilt from the SaleTaxAppliedOn enum each time
        /// salesTaxList runs.
        /// </summary>
        private List<EnumItem> taxAppliedOnList;
        /// <summary>
        /// Per-discount amounts from the latest CalculateNetAmount pass over Discounts.
        /// OnDiscountTypeChange sums them to rebuild NetAmount without recomputing them.
        /// </summary>
        private List<decimal> _discountAmt;
        /// <summary>
        /// Remaining share after the discounts: the percent is 100 minus the applied percentages
        /// and the amount is the resulting net. Both are passed to the multiple-discount page.
        /// </summary>
        private decimal? totalDiscountInPercent;
        private decimal? totalDiscountInAmount;
        private EnumItem selectedTaxAppliedOn;
        private ObservableCollection<Tax> saleTaxList;
        private Tax selectedSaleTax;
        /// <summary>
        /// Customer, currency and exchange rate received from the tuple in InitializeAsync. They
        /// feed the sale-price lookup and the price conversions in OnProductChange.
        /// </summary>
        private int? _TempCustomerId;
        private int _TempCurrencyId;
        /// <summary>
        /// All discounts from the discount service. getDiscountFromTextbox links each inline
        /// discount to the entry marked IsDefault.
        /// </summary>
        private List<Discount> discountList;
        private Discount selectedDiscount;
        /// <summary>
        /// Index of the inline discount mode as set by DiscountType: "0" for percent, "1" for
        /// amount and "2" for unit price.
        /// </summary>
        private string _DiscountIndexNo;
        private ObservableCollection<Product> productList;
        private Product selectedProduct;
        private decimal? _TempExchangeRate;
        #endregion

        #region Properties

        /// <summary>
        /// Set by the swipe handlers. OnSwipe stores the row position in the discount list, while
        /// OnSaleTaxSwipe stores the swiped tax's TaxId. -1 means nothing is swiped, and the delete
        /// and sort handlers then do nothing.
        /// </summary>
        public int ItemIndex { get; set; }

        public List<DetailBGroup> DetailGroupBList
        {
            get { return detailGroupBList; }
            set
            {
                SetProperty(ref this.detailGroupBList, value);

            }
        }

        public DetailBGroup SelectedDetailGroupB
        {
            get { return selectedDetailGroupB; }
            set
            {
                SetProperty(ref this.selectedDetailGroupB, value);
                // Mirrors the selection into the line's id and navigation property, and a null
                // selection clears both. This needs SaleQuotationDetail to be non-null, which the
                // constructor guarantees from the start.
                this.SaleQuotationDetail.DetailBGroupId = this.selectedDetailGroupB == null ? null : this.selectedDetailGroupB.Id;
                this.SaleQuotationDetail.DetailBGroup = this.selectedDetailGroupB == null ? null : selectedDetailGroupB;

            }
        }

        public SaleQuotationDetail SaleQuotationDetail
        {
            get { return this.saleQuotationDetail; }
            set
            {
                SetProperty(ref this.saleQuotationDetail, value);

            }
        }

        public List<DetailAGroup> DetailGroupAList
        {
            get { return detailGroupAList; }
            set
            {
                SetProperty(ref this.detailGroupAList, value);

            }
        }

        public DetailAGroup SelectedDetailGroupA
        {
            get { return selectedDetailGroupA; }
            set
            {

                SetProperty(ref this.selectedDetailGroupA, value);
                // Same mirroring as group B: the id and the object follow the selection, and null
                // clears both on the detail.
                this.SaleQuotationDetail.DetailAGroupId = this.SelectedDetailGroupA == null ? null : this.SelectedDetailGroupA.Id;
                this.SaleQuotationDetail.DetailAGroup = this.SelectedDetailGroupA == null ? null : this.selectedDetailGroupA;



            }
        }

        public ObservableCollection<Tax> TaxList
        {
            get { return taxList; }
            set
            {
                SetProperty(ref this.taxList, value);

            }
        }

        public Tax SelectedTax
        {
            get { return selectedTax; }
            set
            {
                SetProperty(ref this.selectedTax, value);

            }
        }

        public List<EnumItem> TaxAppliedOnList
        {
            get { return taxAppliedOnList; }
            set
            {
                SetProperty(ref this.taxAppliedOnList, value);

            }
        }

        public List<decimal> discountAmt
        {
            get { return _discountAmt; }
            set
            {
                SetProperty(ref this._discountAmt, value);

            }
        }

        public decimal? TotalDiscountInPercent
        {
            get { return totalDiscountInPercent; }
            set
            {
                SetProperty(ref this.totalDiscountInPercent, value);

            }
        }

        public decimal? TotalDiscountInAmount
        {
            get { return totalDiscountInAmount; }
            set
            {
                SetProperty(ref this.totalDiscountInAmount, value);

            }
        }
        public EnumItem SelectedTaxAppliedOn
        {
            get { return selectedTaxAppliedOn; }
            set
            {

                SetProperty(ref this.selectedTaxAppliedOn, value);


                // Clears the flag that OnAddSaleTaxes raises when no applied-on choice was made.
                // Assigning null leaves the flag as it was.
                if (this.selectedTaxAppliedOn != null)
                {
                    TaxAppliedLabelToggle = false;
                }
            }
        }
        public ObservableCollection<Tax> SaleTaxList
        {
            get { return saleTaxList; }
            set
            {
                SetProperty(ref this.saleTaxList, value);

            }
        }

        public Tax SelectedSaleTax
        {
            get { return selectedSaleTax; }
            set
            {
                SetProperty(ref this.selectedSaleTax, value);

                // Clears the missing-tax flag that OnAddSaleTaxes raises. A null value does not
                // set it back.
                if (this.selectedSaleTax != null)
                {
                    TaxLabelToggle = false;
                }

            }
        }

        public int? TempCustomerId
        {
            get { return this._TempCustomerId; }
            set
            {
                SetProperty(ref this._TempCustomerId, value);


            }
        }

        public int TempCurrencyId
        {
            get { return this._TempCurrencyId; }
            set
            {
                SetProperty(ref this._TempCurrencyId, value);


            }
        }

        public List<Discount> DiscountList
        {
            get { return discountList; }
            set
            {
                SetProperty(ref this.discountList, value);
            }
        }
        public Discount SelectedDiscount
        {
            get { return selectedDiscount; }
            set
            {
                SetProperty(ref this.selectedDiscount, value);
            }
        }

        public string DiscountIndexNo
        {
            get { return this._DiscountIndexNo; }
            set
            {
                SetProperty(ref this._DiscountIndexNo, value);


            }
        }
        public ObservableCollection<Product> ProductList
        {
            get { return productList; }
            set
            {
                SetProperty(ref this.productList, value);

            }
        }

        public Product SelectedProduct
        {
            get { return selectedProduct; }

            set
            {
                SetProperty(ref this.selectedProduct, value);
                // Only a non-null product is copied into the line. Assigning null leaves the
                // previous ProductId and Product on the detail unchanged.
                if (this.SelectedProduct != null)
                {
                    this.SaleQuotationDetail.ProductId = this.selectedProduct.Id;
                    this.SaleQuotationDetail.Product = this.selectedProduct;
                }
            }
        }

        public decimal? TempExchangeRate
        {
            get { return this._TempExchangeRate; }
            set
            {
                SetProperty(ref this._TempExchangeRate, value);


            }
        }


        /// <summary>
        /// Gates for OnProductChange (Flag) and OnDiscountTypeChange (Flags). While a gate is 1,
        /// its handler skips all work and only resets the gate to 0. Either the first such event or
        /// the end of InitializeAsync therefore arms the handler.
        /// </summary>
        public int Flag { get; set; } = 1;
        public int Flags { get; set; } = 1;
        #endregion

        #region Constructors
        /// <summary>
        /// Starts with an empty SaleQuotationDetail, so setters that write into it, such as the
        /// group selections, never meet null before InitializeAsync supplies a real line.
        /// </summary>
        public SaleQuotationDetailFormViewModel(IConnectionService connectionService, INavigationService navigationService, IDialogService dialogService, ISettingsService settingService, IProjectService projectService, IDetailAGroupService detailAGroupService, IDetailBGroupService detailBGroupService,IDiscountService discountService, IProductService productService, ITaxesService taxService) : base(connectionService, navigationService, dialogService, settingService)
        {
            this.SaleQuotationDetail = new SaleQuotationDetail();
            _projectService = projectService;
            _detailAGroupService = detailAGroupService;
            _detailBGroupService
                = detailBGroupService;
            _taxService = taxService;
            _productService = productService;
            _discountService = discountService;
        }
        #endregion

        #region Commands

        /// <summary>
        /// Expression-bodied command properties build a new Command on every read, so each binding
        /// gets its own instance wrapping the same handler.
        /// </summary>
        public ICommand SaveCommand => new Command(OnSaveSaleQuotationDetail);
        public ICommand CancelCommand => new Command(OnCancelSaleQuotationDetail);
        public ICommand TaxChangeCommand => new Command<SelectionChangedEventArgs>(OnTaxChange);
        public ICommand DetailAGroupChangeCommand => new Command<SelectionChangedEventArgs>(OnDetailAGroupChange);
        public ICommand DetailBGroupChangeCommand => new Command<SelectionChangedEventArgs>(OnDetailBGroupChange);
        public ICommand ProductChangeCommand => new Command<Syncfusion.SfAutoComplete.XForms.SelectionChangedEventArgs>(this.OnProductChange);
        public ICommand ProductValueCommand => new Command<ValueChangedEventArgs>(OnProductValueChange);
        /// <summary>
        /// When the gate is open and the selection is not empty, fills the line from the chosen
        /// product: quantity 1, a price from the sale-price service or the converted list price,
        /// the description, the converted purchase price and MRP, and copies of the product's sale
        /// taxes. It then recomputes the amounts. An empty selection resets the line and the
        /// discount inputs to their defaults instead.
        /// </summary>
        async private void OnProductChange(Syncfusion.SfAutoComplete.XForms.SelectionChangedEventArgs e)
        {
            int quantity = 1;
            if (this.Flag == 0)
            {
                if (e.Value != "")
                {
                    this.SaleQuotationDetail.Quantity = quantity;
                    if (this.SelectedProduct != null)
                    {
                        // Looks up a price for this product, currency, customer and the current
                        // UTC time. A returned Model wins over the product's own sale price.
                        var SalePrice = (await _productService.GetProductsSalePrice(this.SelectedProduct.Id, this.TempCurrencyId, DateTime.UtcNow, this.TempCustomerId))?.Model;
                        if (SalePrice != null)
                        {
                            this.SaleQuotationDetail.Price = SalePrice.Price;
                        }
                        else
                        {
                            // Fallback: the product's SalePrice divided by the exchange rate, for
                            // example 50 / 2.5 = 20. With a null rate, lifted nullable division
                            // makes the price null, while the two lines below divide by 1 in that
                            // case.
                            this.SaleQuotationDetail.Price = this.SelectedProduct?.SalePrice / this.TempExchangeRate;
                        }
                    }

                    this.SaleQuotationDetail.Description = this.selectedProduct.Description;
                    // A missing exchange rate counts as 1, so the value passes through unchanged.
                    // For example, a purchase price of 40 at rate 2 becomes 20.
                    this.SaleQuotationDetail.PurchasePrice = SelectedProduct.PurchasePrice / (this.TempExchangeRate == null ? 1 : this.TempExchangeRate.Value);
                    this.SaleQuotationDetail.MaximumRetailPrice = SelectedProduct.MaximumRetailPrice / (this.TempExchangeRate == null ? 1 : this.TempExchangeRate.Value);
                    this.SaleQuotationDetail.IsMRPExclusiveTax = SelectedProduct.IsMrpExclusiveTax;
                    // New tax and discount collections drop whatever the previous product left on
                    // the line before this product's own taxes are copied in.
                    this.SaleQuotationDetail.Taxes = new ObservableCollection<SaleQuotationDetailTax>();
                    this.SaleQuotationDetail.Discounts = new ObservableCollection<SaleQuotationDetailDiscount>();

                    // Replaces a null SaleTaxes on the product object itself with an empty
                    // collection, so the loop below always has something to iterate.
                    SelectedProduct.SaleTaxes = SelectedProduct.SaleTaxes ?? new ObservableCollection<ProductSaleTax>();

                    foreach (var t in SelectedProduct.SaleTaxes)
                    {
                        // Each product sale tax becomes a line tax carrying its rate, applied-on
                        // kind, sort and sort icon. TaxAmount starts at zero.
                        this.SaleQuotationDetail.Taxes.Add(new SaleQuotationDetailTax()
                        {
                            TaxId = t.TaxId,
                            Tax = t.Tax,
                            TaxRate = t.Tax?.Rate,
                            TaxAmount = 0.0m,
                            SortIcon = t.SortIcon,
                            AppliedOn = t.AppliedOn,
                            Sort = t.Sort,

                        });
                    }
                    // The tax button title must reflect the copied taxes. Gross and net are then
                    // recomputed from quantity 1 and the new price, for example 1 × 20 = 20.
                    TaxTitleChange();

                    CalculateNetAmount();

                    // The symbol and fractional-unit setting come from the event value cast to
                    // Product. FractionalUnit is a static field on the converter, so it applies to
                    // every binding that uses that converter.
                    this.MySymbol = (e.Value as Product).Symbol;
                    LorroTix.Converters.FractionalUnitDecimalConverter.FractionalUnit = (e.Value as Product).FractionalUnit;
                }
                else
                {
                    // Empty selection: replaces the whole detail with a new instance, zeroes the
                    // amounts and the purchase and retail prices, and returns the inline discount
                    // to percent mode with index "0" and only the rate input shown.
                    this.SelectedProduct = new Product();
                    this.SaleQuotationDetail = new SaleQuotationDetail();
                    this.SaleQuotationDetail.DiscountInPercent = 0;
                    this.SaleQuotationDetail.DiscountInAmount = 0;
                    this.SaleQuotationDetail.DiscountInPrice = 0;
                    this.SaleQuotationDetail.Quantity = 0;
                    this.SaleQuotationDetail.Price = 0;
                    this.SaleQuotationDetail.NetAmount = 0;
                    this.SelectedTax = null;
                    this.DiscountIndexNo = "0";
                    this.SaleQuotationDetail.discountType = "%";
                    this.ShowDiscountRate = true;
                    this.ShowDiscountAmount = false;
                    this.ShowDiscountPrice = false;
                    this.MySymbol = "";
                    this.SaleQuotationDetail.PurchasePrice = 0;
                    this.SaleQuotationDetail.MaximumRetailPrice = 0;
                    this.SaleQuotationDetail.IsMRPExclusiveTax = false;
                    this.SaleQuotationDetail.Taxes = new ObservableCollection<SaleQuotationDetailTax>();
                    this.SaleQuotationDetail.Discounts = new ObservableCollection<SaleQuotationDetailDiscount>();
                    LorroTix.Converters.FractionalUnitDecimalConverter.FractionalUnit = false;
                }
            }
            // The first event after construction only arms the handler. With Flag at 1, nothing
            // above ran, and the gate now drops to 0 for later events.
            if (this.Flag == 1)
            {
                this.Flag = 0;
            }
        }
        /// <summary>
        /// Refreshes the suggestions by searching with the typed text. A null event searches with
        /// null, as InitializeAsync does, and a failed call leaves ProductList null.
        /// </summary>
        async private void OnProductValueChange(ValueChangedEventArgs e)
        {
            this.ProductList = (await _productService.GetProductForSale(e?.Value))?.ModelList?.ToObservableCollection();

        }
        /// <summary>
        /// Edits in entries bound to this command rerun the full amount calculation below.
        /// </summary>
        public ICommand EntryChangeCommand => new Command(CalculateNetAmount);
        /// <summary>
        /// Recomputes GrossAmount as quantity × price, with null counted as 0. NetAmount first
        /// comes from the inline discount of the current mode. When Discounts has entries, the list
        /// result replaces it. TaxAmount is then the sum of the line taxes. Finally, a negative net
        /// restores the gross, drops every discount and shows a toast.
        /// </summary>
        public void CalculateNetAmount()
        {
            int percent = 100;

            this.SaleQuotationDetail.GrossAmount = (this.SaleQuotationDetail.Quantity == null ? 0.0m : this.SaleQuotationDetail.Quantity.Value) * (this.SaleQuotationDetail.Price == null ? 0.0m : this.SaleQuotationDetail.Price.Value);
            this.SaleQuotationDetail.NetAmount = this.SaleQuotationDetail.GrossAmount;
            // With no list discounts, the button is disabled and the list height collapses to 0.
            // Discounts is also made non-null here, which the Count checks further down rely on.
            if (this.SaleQuotationDetail.Discounts == null || this.SaleQuotationDetail.Discounts.Count == 0)
            {
                this.IsDiscountButtonEnable = false;
                this.DiscButtonTextColor = "Black";
                this.Height = 0;
                this.SaleQuotationDetail.Discounts = new ObservableCollection<SaleQuotationDetailDiscount>();
            }
            if (this.SaleQuotationDetail.discountType == "%")
            {
                // Percent mode, for example gross 200 at 10%: dp = 0.10 and net = 200 − 20 = 180.
                // TotalDiscountInPercent becomes 90 and TotalDiscountInAmount becomes 180.
                if ((this.SaleQuotationDetail.DiscountInPercent > 0) && (this.SaleQuotationDetail.DiscountInPercent != null))
                {
                    this.IsDiscountButtonEnable = true;
                    this.DiscButtonTextColor = "White";
                    decimal? dp = this.SaleQuotationDetail.DiscountInPercent / percent;
                    this.SaleQuotationDetail.NetAmount = this.SaleQuotationDetail.GrossAmount - this.SaleQuotationDetail.GrossAmount * (dp == null ? 0.0m : dp.Value);
                    this.TotalDiscountInPercent = (percent - this.SaleQuotationDetail.DiscountInPercent);
                    this.TotalDiscountInAmount = this.SaleQuotationDetail.NetAmount;
                }
            }
            if (this.SaleQuotationDetail.discountType == "amt")
            {
                // Amount mode subtracts a fixed sum from the gross, for example 200 − 25 = 175.
                // That result is also kept as TotalDiscountInAmount.
                if ((this.SaleQuotationDetail.DiscountInAmount > 0) && (this.SaleQuotationDetail.DiscountInAmount != null))
                {
                    this.IsDiscountButtonEnable = true;
                    this.DiscButtonTextColor = "White";
                    this.SaleQuotationDetail.NetAmount = System.Convert.ToDecimal((this.SaleQuotationDetail.DiscountInAmount <= 0) && (this.SaleQuotationDetail.DiscountInAmount != null) ? this.SaleQuotationDetail.GrossAmount : this.SaleQuotationDetail.GrossAmount - this.SaleQuotationDetail.DiscountInAmount);
                    this.TotalDiscountInAmount = this.SaleQuotationDetail.NetAmount;
                }
            }
            if (this.SaleQuotationDetail.discountType == "dp")
            {
                // Price mode sets a new unit price, so net = DiscountInPrice × quantity. For
                // example, 15 × 4 = 60 instead of the gross 4 × 20 = 80. The total-discount fields
                // are not touched in this mode.
                if ((this.SaleQuotationDetail.DiscountInPrice > 0) && (this.SaleQuotationDetail.DiscountInPrice != null))
                {
                    this.IsDiscountButtonEnable = true;
                    this.DiscButtonTextColor = "White";
                    this.SaleQuotationDetail.NetAmount = (this.SaleQuotationDetail.DiscountInPrice <= 0) && (this.SaleQuotationDetail.DiscountInPrice != null) ? this.SaleQuotationDetail.GrossAmount : (System.Convert.ToDecimal(this.SaleQuotationDetail.DiscountInPrice) * (this.SaleQuotationDetail.Quantity == null ? 0.0m : this.SaleQuotationDetail.Quantity.Value));
                }
            }
            // More than one list discount turns the list view on. This method only hides it again
            // in the negative-net reset below.
            if (this.SaleQuotationDetail.Discounts.Count > 1)
            {
                this.IsDiscountListVisible = true;
            }
            // List discounts take over from the inline result. Each entry is computed against the
            // same GrossAmount, not chained, and the amounts are collected in discountAmt and
            // subtracted together. For example, gross 200 with 10% and a fixed 15 gives 20 + 15 =
            // 35, so net is 165.
            if (this.SaleQuotationDetail.Discounts != null && this.SaleQuotationDetail.Discounts.Count > 0)
            {
                this.IsDiscountButtonEnable = true;
                this.DiscButtonTextColor = "White";
                this.discountAmt = new List<decimal>();
                decimal D;

                foreach (var discount in this.SaleQuotationDetail.Discounts)
                {
                    if (discount.discountType == LorroTix.Enumerations.DiscountType.Percent && discount.DiscountInPercent > 0)
                    {

                        // Percent entry: amount = gross × percent / 100, stored back on the entry.
                        // For example, 200 × 0.05 = 10.
                        decimal? percentValue = discount.DiscountInPercent / percent;

                        D = this.SaleQuotationDetail.GrossAmount * (percentValue == null ? 0.0m : percentValue.Value);
                        discount.DiscountAmount = D;
                        this.discountAmt.Add(D);

                    }

                    // Amount entry: the fixed DiscountInAmount is taken as it is. The entry's own
                    // DiscountAmount keeps whatever value it already had.
                    if (discount.discountType == LorroTix.Enumerations.DiscountType.Amount && discount.DiscountInAmount > 0)
                    {
                        D = System.Convert.ToDecimal((discount.DiscountInAmount <= 0) || (discount.DiscountInAmount == null) ? (this.SaleQuotationDetail.Quantity == null ? 0.0m : this.SaleQuotationDetail.Quantity.Value) * this.SaleQuotationDetail.GrossAmount : discount.DiscountInAmount);
                        this.discountAmt.Add(D);

                    }


                    if (discount.discountType == LorroTix.Enumerations.DiscountType.Price && discount.DiscountInPrice > 0)
                    {
                        // Price entry: its unit price is copied to the line's DiscountInPrice, and
                        // its amount is unit price × quantity, for example 15 × 4 = 60.
                        this.SaleQuotationDetail.DiscountInPrice = discount.DiscountInPrice;
                        D = System.Convert.ToDecimal((discount.DiscountInPrice <= 0) || (discount.DiscountInPrice == null) ? this.SaleQuotationDetail.GrossAmount : System.Convert.ToDecimal(discount.DiscountInPrice) * (this.SaleQuotationDetail.Quantity == null ? 0.0m : this.SaleQuotationDetail.Quantity.Value));
                        discount.DiscountAmount = D;
                        this.discountAmt.Add(D);


                    }

                }
                // The remaining percent is 100 minus the sum of every entry's DiscountInPercent.
                // LINQ Sum over nullable decimals skips nulls, so amount and price entries add
                // nothing. For example, 10% and 5% leave 85.
                this.TotalDiscountInPercent = percent - this.SaleQuotationDetail.Discounts.Sum(o => o.DiscountInPercent);
                // The list is one 40-unit row per entry plus one extra row, so three discounts
                // give 160.
                this.Height = (this.SaleQuotationDetail.Discounts.Count + 1) * 40;
                D = this.discountAmt.Sum();
                var dicountPrice = this.SaleQuotationDetail.Discounts.Where(x => x.discountType == LorroTix.Enumerations.DiscountType.Price).FirstOrDefault();
                // When any price-type discount exists, NetAmount is its DiscountInPrice times the
                // quantity and TotalDiscountInAmount keeps its earlier value. Otherwise net is gross
                // minus the sum of all computed discount amounts.
                if (dicountPrice != null)
                {
                    this.SaleQuotationDetail.NetAmount = System.Convert.ToDecimal(dicountPrice.DiscountInPrice) * (this.SaleQuotationDetail.Quantity == null ? 0.0m : this.SaleQuotationDetail.Quantity.Value);
                }
                else
                {
                    this.SaleQuotationDetail.NetAmount = this.SaleQuotationDetail.GrossAmount - D;
                    this.TotalDiscountInAmount = this.SaleQuotationDetail.NetAmount;
                }


            }

            // The line tax total is the sum of the per-tax amounts. This overwrites any TaxAmount
            // that OnTaxChange wrote earlier, and an empty tax list gives 0.
            this.SaleQuotationDetail.TaxAmount = this.SaleQuotationDetail.Taxes != null ? this.SaleQuotationDetail.Taxes.Sum(t => t.TaxAmount) : 0.0m;
            // Guard against a discount larger than the gross, for example a fixed 250 on gross
            // 200. Net falls back to gross, all three inline inputs are zeroed, the list is
            // emptied, the single box returns and a toast explains why.
            if (this.SaleQuotationDetail.NetAmount < 0)
            {
                this.SaleQuotationDetail.NetAmount = this.SaleQuotationDetail.GrossAmount;
                this.SaleQuotationDetail.DiscountInPercent = 0.0m;
                this.SaleQuotationDetail.DiscountInAmount = 0.0m;
                this.SaleQuotationDetail.DiscountInPrice = 0.0m;
                this.SaleQuotationDetail.Discounts = new ObservableCollection<SaleQuotationDetailDiscount>();
                this.IsDiscountListVisible = false;
                this.IsDiscountBoxVisible = true;
                this.IsDiscountButtonEnable = false;
                this.DiscButtonTextColor = "Black";
                this._dialogService.ShowToast("Net amount should be greater than or equal to 0.");
            }
        }
        /// <summary>
        /// Turns the inline discount of the current mode into a SaleQuotationDetailDiscount tied to
        /// the default discount and merges it into Discounts. It is added when the list is empty.
        /// It replaces entry 0 when the single entry has the same DiscountId, and it is appended
        /// when that entry has another id. For percent and amount, lists of two or more are left as
        /// they are. A zero input with exactly one entry removes that entry.
        /// </summary>
        public void getDiscountFromTextbox()
        {
            int percent = 100;
            SaleQuotationDetailDiscount discounts = new SaleQuotationDetailDiscount();
            discounts.SaleQuotationDetailId = this.SaleQuotationDetail.Id;


            if (this.SaleQuotationDetail.discountType == "%")
            {
                if ((this.SaleQuotationDetail.DiscountInPercent > 0) && (this.SaleQuotationDetail.DiscountInPercent != null))
                {
                    decimal? dp = this.SaleQuotationDetail.DiscountInPercent / percent;
                    discounts.DiscountInPercent = this.SaleQuotationDetail.DiscountInPercent;
                    discounts.discountType = LorroTix.Enumerations.DiscountType.Percent;
                    discounts.Sort = 0;
                    discounts.DiscountAmount = this.SaleQuotationDetail.GrossAmount * (dp == null ? 0.0m : dp.Value);
                    // Picks the discount flagged IsDefault. DiscountList must already be loaded,
                    // as InitializeAsync does, and must contain a default, because its Id is read
                    // on the next line.
                    discounts.Discount = DiscountList.Find(x => x.IsDefault);
                    discounts.DiscountId = discounts.Discount.Id;
                    discounts.DiscountInAmount = null;
                    discounts.DiscountInPrice = null;
                    discounts.AppliedOn = DiscountAppliedOn.GrossAmount;
                    // Adding to an empty list makes Count 1, so the block below then runs too. It
                    // puts the same entry back at position 0 and sets NetAmount, for example 200 −
                    // 20 = 180 at 10%.
                    if (this.SaleQuotationDetail.Discounts.Count == 0)
                    {
                        this.SaleQuotationDetail.Discounts.Add(discounts);
                    }
                    if (this.SaleQuotationDetail.Discounts.Count == 1)
                    {
                        if (this.SaleQuotationDetail.Discounts.Any(o => o.DiscountId == discounts.DiscountId))
                        {
                            this.SaleQuotationDetail.Discounts[0] = discounts;
                            this.SaleQuotationDetail.NetAmount = this.SaleQuotationDetail.GrossAmount - this.SaleQuotationDetail.GrossAmount * (dp == null ? 0.0m : dp.Value);

                        }
                        // A single entry from a different discount stays, and the inline one is
                        // appended after it, which gives two entries.
                        if (!this.SaleQuotationDetail.Discounts.Any(o => o.DiscountId == discounts.DiscountId))
                        {
                            this.SaleQuotationDetail.Discounts.Add(discounts);

                        }
                    }

                }

            }
            if (this.SaleQuotationDetail.discountType == "amt")
            {
                if ((this.SaleQuotationDetail.DiscountInAmount > 0) && (this.SaleQuotationDetail.DiscountInAmount != null))
                {
                    discounts.DiscountInAmount = this.SaleQuotationDetail.DiscountInAmount;
                    discounts.discountType = LorroTix.Enumerations.DiscountType.Amount;
                    // Stores the fixed sum itself as the entry's amount. For example, an inline 25
                    // becomes DiscountAmount 25.
                    discounts.DiscountAmount = System.Convert.ToDecimal((this.SaleQuotationDetail.DiscountInAmount <= 0) && (this.SaleQuotationDetail.DiscountInAmount != null) ? this.SaleQuotationDetail.GrossAmount : this.SaleQuotationDetail.DiscountInAmount);
                    discounts.Sort = 0;
                    discounts.Discount = DiscountList.Find(x => x.IsDefault);
                    discounts.DiscountId = discounts.Discount.Id;
                    discounts.DiscountInPercent = null;
                    discounts.DiscountInPrice = null;
                    discounts.AppliedOn = DiscountAppliedOn.GrossAmount;
                    if (this.SaleQuotationDetail.Discounts.Count == 0)
                    {
                        this.SaleQuotationDetail.Discounts.Add(discounts);
                    }
                    if (this.SaleQuotationDetail.Discounts.Count == 1)
                    {
                        if (this.SaleQuotationDetail.Discounts.Any(o => o.DiscountId == discounts.DiscountId))
                        {
                            this.SaleQuotationDetail.Discounts[0] = discounts;
                            // Net is the gross minus the typed amount, for example 200 − 25 = 175,
                            // with a null amount counted as 0.
                            this.SaleQuotationDetail.NetAmount = (this.SaleQuotationDetail.DiscountInAmount <= 0) && (this.SaleQuotationDetail.DiscountInAmount != null) ? this.SaleQuotationDetail.GrossAmount : this.SaleQuotationDetail.GrossAmount - (this.SaleQuotationDetail.DiscountInAmount == null ? 0.0m : this.SaleQuotationDetail.DiscountInAmount.Value);

                        }
                        if (!this.SaleQuotationDetail.Discounts.Any(o => o.DiscountId == discounts.DiscountId))
                        {
                            this.SaleQuotationDetail.Discounts.Add(discounts);

                        }
                    }
                }

            }


            if (this.SaleQuotationDetail.discountType == "dp")
            {
                if ((this.SaleQuotationDetail.DiscountInPrice > 0) && (this.SaleQuotationDetail.DiscountInPrice != null))
                {
                    // Price mode discards every existing entry, so a unit-price discount always
                    // stands alone in the list.
                    this.SaleQuotationDetail.Discounts.Clear();
                    discounts.DiscountInPrice = this.SaleQuotationDetail.DiscountInPrice;
                    discounts.discountType = LorroTix.Enumerations.DiscountType.Price;
                    // The entry amount here is the new unit price times the quantity, for example
                    // 15 × 4 = 60, which is also what NetAmount becomes.
                    discounts.DiscountAmount = System.Convert.ToDecimal(this.SaleQuotationDetail.DiscountInPrice) * (this.SaleQuotationDetail.Quantity == null ? 0.0m : this.SaleQuotationDetail.Quantity.Value);
                    discounts.Sort = 0;
                    discounts.Discount = DiscountList.Find(x => x.IsDefault);
                    discounts.DiscountId = discounts.Discount.Id;
                    discounts.DiscountInAmount = null;
                    discounts.DiscountInPercent = null;
                    discounts.AppliedOn = DiscountAppliedOn.GrossAmount;
                    this.SaleQuotationDetail.Discounts.Add(discounts);
                    this.SaleQuotationDetail.NetAmount = (this.SaleQuotationDetail.DiscountInPrice <= 0) && (this.SaleQuotationDetail.DiscountInPrice != null) ? this.SaleQuotationDetail.GrossAmount : (System.Convert.ToDecimal(this.SaleQuotationDetail.DiscountInPrice) * (this.SaleQuotationDetail.Quantity == null ? 0.0m : this.SaleQuotationDetail.Quantity.Value));




                }
            }




            // Setting the inline value to zero while exactly one entry exists removes that entry,
            // whatever its kind. Net returns to quantity × price, for example 4 × 20 = 80. A null
            // input does not count as zero here.
            if (this.SaleQuotationDetail.discountType == "%")
            {
                if ((this.SaleQuotationDetail.DiscountInPercent == 0) && (this.SaleQuotationDetail.Discounts.Count == 1))
                {

                    var disp = this.SaleQuotationDetail.Discounts[0];
                    this.SaleQuotationDetail.Discounts.Remove(disp);

                    this.IsDiscountButtonEnable = false;
                    this.DiscButtonTextColor = "Black";
                    this.SaleQuotationDetail.NetAmount = (this.SaleQuotationDetail.Quantity == null ? 0.0m : this.SaleQuotationDetail.Quantity.Value) * (this.SaleQuotationDetail.Price == null ? 0.0m : this.SaleQuotationDetail.Price.Value);
                }
            }

            if (this.SaleQuotationDetail.discountType == "amt")
            {
                if ((this.SaleQuotationDetail.DiscountInAmount == 0) && (this.SaleQuotationDetail.Discounts.Count == 1))
                {
                    var disp = this.SaleQuotationDetail.Discounts[0];
                    this.SaleQuotationDetail.Discounts.Remove(disp);
                    this.IsDiscountButtonEnable = false;
                    this.DiscButtonTextColor = "Black";
                    this.SaleQuotationDetail.NetAmount = (this.SaleQuotationDetail.Quantity == null ? 0.0m : this.SaleQuotationDetail.Quantity.Value) * (this.SaleQuotationDetail.Price == null ? 0.0m : this.SaleQuotationDetail.Price.Value);
                }
            }
            if (this.SaleQuotationDetail.discountType == "dp")
            {
                if ((this.SaleQuotationDetail.DiscountInPrice == 0) && (this.SaleQuotationDetail.Discounts.Count == 1))
                {
                    var disp = this.SaleQuotationDetail.Discounts[0];
                    this.SaleQuotationDetail.Discounts.Remove(disp);

                    this.IsDiscountButtonEnable = false;
                    this.DiscButtonTextColor = "Black";
                    this.SaleQuotationDetail.NetAmount = (this.SaleQuotationDetail.Quantity == null ? 0.0m : this.SaleQuotationDetail.Quantity.Value) * (this.SaleQuotationDetail.Price == null ? 0.0m : this.SaleQuotationDetail.Price.Value);


                }
            }

        }
        /// <summary>
        /// Remembers the swiped row's position in the discount list for DeleteCommand. A null event
        /// resets it to -1.
        /// </summary>
        public ICommand SwipeCommand => new Command<SwipingEventArgs>(OnSwipe);
        private void OnSwipe(SwipingEventArgs e)
        {
            if (e != null)
            {
                this.ItemIndex = e.ItemIndex;
                return;
            }

            this.ItemIndex = -1;
        }
        public ICommand DeleteCommand => new Command<object>(this.OnDeleteDiscount);
        /// <summary>
        /// Deletes the discount at the swiped position and zeroes the matching inline input. The
        /// new first entry then becomes the inline discount shown in the box. Finally the method
        /// recomputes the amounts and reports the deletion with a toast.
        /// </summary>
        private void OnDeleteDiscount(object obj)
        {
            if (this.ItemIndex != -1)
            {

                var discount = this.SaleQuotationDetail.Discounts.ElementAt(ItemIndex);
                if (discount != null)
                {
                    using (var dlg = this._dialogService.Loading("Loading"))
                    {
                        dlg.Show();
                        this.IsBusy = true;
                        // Zeroes the inline input that matches the removed discount's kind, so
                        // that CalculateNetAmount does not apply it again.
                        if (discount.discountType == LorroTix.Enumerations.DiscountType.Percent)
                        {
                            this.SaleQuotationDetail.DiscountInPercent = 0.0m;
                        }
                        if (discount.discountType == LorroTix.Enumerations.DiscountType.Amount)
                        {
                            this.SaleQuotationDetail.DiscountInAmount = 0.0m;
                        }
                        this.SaleQuotationDetail.Discounts.Remove(discount);

                        if (this.SaleQuotationDetail.Discounts.Count > 0)
                        {
                            // The list height follows the remaining count.
                            this.Height = this.SetHieghtRequest(this.SaleQuotationDetail.Discounts.Count);
                            // The remaining first entry's three values and the matching mode
                            // string are copied into the inline fields, and DiscountType then
                            // shows the right input.
                            var discountl = this.SaleQuotationDetail.Discounts.ElementAt(0);
                            this.SaleQuotationDetail.DiscountInPercent = discountl.DiscountInPercent;
                            this.SaleQuotationDetail.DiscountInAmount = discountl.DiscountInAmount;
                            this.SaleQuotationDetail.DiscountInPrice = discountl.DiscountInPrice;
                            if (discountl.discountType == LorroTix.Enumerations.DiscountType.Amount)
                            {
                                this.SaleQuotationDetail.discountType = "amt";
                                DiscountType();
                            }
                            if (discountl.discountType == LorroTix.Enumerations.DiscountType.Percent)
                            {
                                this.SaleQuotationDetail.discountType = "%";
                                DiscountType();
                            }
                            if (discountl.discountType == LorroTix.Enumerations.DiscountType.Price)
                            {
                                this.SaleQuotationDetail.discountType = "dp";
                                DiscountType();
                            }


                        }
                        // One remaining entry is edited through the single box again instead of
                        // the list.
                        if (this.SaleQuotationDetail.Discounts.Count == 1)
                        {
                            this.IsDiscountBoxVisible = true;
                            this.IsDiscountListVisible = false;
                        }
                        // An empty list collapses the list area and disables the discount button.
                        if (this.SaleQuotationDetail.Discounts.Count == 0)
                        {
                            this.Height = 0;
                            this.IsDiscountButtonEnable = false;
                            this.DiscButtonTextColor = "Black";
                            this.IsDiscountBoxVisible = true;
                        }
                        CalculateNetAmount();
                        this._dialogService.ShowToast("Discount deleted.");
                        this.IsBusy = false;
                        dlg.Hide();
                    }
                }
            }


        }

        public ICommand DiscountTypeChangeCommand => new Command<SelectionChangedEventArgs>(OnDiscountTypeChange);

        /// <summary>
        /// Switching among "%", "amt" and "dp" zeroes the inline inputs of the other modes and
        /// shows only the chosen input. When list discounts exist, net is reset to quantity × price
        /// minus the stored discountAmt sum. The selection is then kept as the new mode.
        /// </summary>
        private void OnDiscountTypeChange(SelectionChangedEventArgs e)
        {
            if (this.Flags == 0)
            {
                if (e.Value == "%")
                {
                    this.SaleQuotationDetail.DiscountInAmount = 0.0m;
                    this.SaleQuotationDetail.DiscountInPrice = 0.0m;
                    this.ShowDiscountRate = true;
                    this.ShowDiscountAmount = false;
                    this.ShowDiscountPrice = false;
                }
                else if (e.Value == "amt")
                {
                    this.SaleQuotationDetail.DiscountInPercent = 0.0m;
                    this.SaleQuotationDetail.DiscountInPrice = 0.0m;
                    this.SaleQuotationDetail.DiscountAmount = 0.0m;
                    this.ShowDiscountRate = false;
                    this.ShowDiscountAmount = true;
                    this.ShowDiscountPrice = false;
                }
                else
                {
                    this.SaleQuotationDetail.DiscountInPercent = 0.0m;
                    this.SaleQuotationDetail.DiscountInAmount = 0.0m;
                    this.SaleQuotationDetail.DiscountAmount = 0.0m;
                    this.ShowDiscountRate = false;
                    this.ShowDiscountAmount = false;
                    this.ShowDiscountPrice = true;
                }
                if (this.SaleQuotationDetail.Discounts != null && this.SaleQuotationDetail.Discounts.Count > 0)
                {
                    // Uses the amounts from the most recent CalculateNetAmount without recomputing
                    // them for the new mode. For example, 4 × 50 = 200 minus a stored 35 gives
                    // 165.
                    var D = this.discountAmt.Sum();
                    this.SaleQuotationDetail.NetAmount = ((this.SaleQuotationDetail.Quantity == null ? 0.0m : this.SaleQuotationDetail.Quantity.Value) * (this.SaleQuotationDetail.Price == null ? 0.0m : this.SaleQuotationDetail.Price.Value)) - D;
                }
                // Stored as the raw selected value. CalculateNetAmount and getDiscountFromTextbox
                // compare it against "%", "amt" and "dp".
                this.SaleQuotationDetail.discountType = (string)e.Value;
            }
            // Same gate as Flag in OnProductChange: the first event only arms the handler.
            if (this.Flags == 1)
            {
                this.Flags = 0;
            }
        }

        public ICommand OnAddDiscountCommand => new Command(OnAddDiscount);

        /// <summary>
        /// Opens the multiple-discount page, then subscribes for its AddMultipleDiscount reply. The
        /// loading dialog closes once navigation finishes, not when the reply arrives. The reply
        /// handler rebuilds Discounts from the selected entries and then recomputes the amounts.
        /// </summary>
        async private void OnAddDiscount(object obj)
        {

            using (var dlg = this._dialogService.Loading("Loading"))
            {
                dlg.Show();
                this.IsBusy = true;

                 // Carries the source name, the line id, the gross, quantity and price, and the
                 // two remaining totals from CalculateNetAmount to the opened page, in this order.
                 Tuple<string, int, decimal,decimal?, decimal?, decimal?, decimal?> data = new Tuple<string, int, decimal, decimal?, decimal?, decimal?, decimal?>("SaleQuotationDetail", this.SaleQuotationDetail.Id, this.SaleQuotationDetail.GrossAmount, this.SaleQuotationDetail.Quantity, this.SaleQuotationDetail.Price, this.TotalDiscountInPercent, this.TotalDiscountInAmount);

                await _navigationService.NavigateToAsync<MultipleDiscountViewModel>(data);
                // The subscription is made after navigation returns and is dropped at the first
                // reply, so each opening handles one reply. A null source argument accepts the
                // message from any sender.
                MessagingCenter.Subscribe<MultipleDiscountViewModel, MultipleDiscount>(this, MessagingConstants.AddMultipleDiscount, async (sender, arg) =>
                {

                    int percent = 100;
                    MessagingCenter.Unsubscribe<MultipleDiscountViewModel, MultipleDiscount>(this, MessagingConstants.AddMultipleDiscount);
                    await _navigationService.NavigateBackAsync();

                    if (arg.SelectedDiscounts.Count != 0)
                    {

                        if (arg.SelectedDiscounts.Count > 0)
                        {


                            // Sized for the selected entries plus one row, so two selections give
                            // 120. CalculateNetAmount later resets it from the final list.
                            this.Height = (arg.SelectedDiscounts.Count + 1) * 40;
                            foreach (var element in arg.SelectedDiscounts)
                            {

                                SaleQuotationDetailDiscount discounts = new SaleQuotationDetailDiscount();
                                discounts.SaleQuotationDetailId = this.SaleQuotationDetail.Id;
                                // Each selection is mapped by which of its three values is
                                // positive. A percent entry's amount is gross × percent / 100, for
                                // example 200 × 5% = 10.
                                if ((element.DiscountInPercent > 0) && (element.DiscountInPercent != null))
                                {
                                    discounts.DiscountInPercent = element.DiscountInPercent;
                                    discounts.discountType = LorroTix.Enumerations.DiscountType.Percent;
                                    decimal? dp = element.DiscountInPercent / percent;
                                    discounts.DiscountAmount = this.SaleQuotationDetail.GrossAmount * (dp == null ? 0.0m : dp.Value);
                                    discounts.Sort = 0;
                                    discounts.Discount = element.Discount;
                                    discounts.DiscountId = element.Discount.Id;
                                    discounts.DiscountInAmount = null;
                                    discounts.DiscountInPrice = null;
                                    discounts.AppliedOn = DiscountAppliedOn.GrossAmount;

                                }
                                // An amount selection keeps its fixed sum as the entry amount.
                                if ((element.DiscountInAmount > 0) && (element.DiscountInAmount != null))
                                {

                                    discounts.DiscountInAmount = element.DiscountInAmount;
                                    discounts.discountType = LorroTix.Enumerations.DiscountType.Amount;
                                    discounts.DiscountAmount = Convert.ToDecimal(element.DiscountInAmount);
                                    discounts.Sort = 0;
                                    discounts.Discount = element.Discount;
                                    discounts.DiscountId = element.Discount.Id;
                                    discounts.DiscountInPercent = null;
                                    discounts.DiscountInPrice = null;
                                    discounts.AppliedOn = DiscountAppliedOn.GrossAmount;


                                }

                                // A price selection discards the entries gathered so far and the
                                // inline inputs, then becomes the only entry, with amount unit
                                // price × quantity.
                                if ((element.DiscountInPrice > 0) && (element.DiscountInPrice != null))
                                {

                                    this.SaleQuotationDetail.Discounts.Clear();
                                    this.SaleQuotationDetail.DiscountInPercent = 0.0m;
                                    this.SaleQuotationDetail.DiscountInAmount = 0.0m;
                                    this.SaleQuotationDetail.DiscountInPrice = element.DiscountInPrice;
                                    this.SaleQuotationDetail.discountType = "dp";
                                    discounts = new SaleQuotationDetailDiscount();
                                    discounts.SaleQuotationDetailId = this.SaleQuotationDetail.Id;
                                    discounts.DiscountInPrice = element.DiscountInPrice;
                                    discounts.DiscountAmount = Convert.ToDecimal(element.DiscountInPrice) * (this.SaleQuotationDetail.Quantity == null ? 0.0m : this.SaleQuotationDetail.Quantity.Value);
                                    discounts.Sort = 0;
                                    discounts.discountType = LorroTix.Enumerations.DiscountType.Price;
                                    discounts.Discount = element.Discount;
                                    discounts.DiscountId = element.Discount.Id;
                                    discounts.DiscountInAmount = null;
                                    discounts.DiscountInPercent = null;
                                    discounts.AppliedOn = DiscountAppliedOn.GrossAmount;
                                    this.IsDiscountBoxVisible = true;
                                    this.SaleQuotationDetail.Discounts.Add(discounts);
                                }

                                // For a non-price selection, getDiscountFromTextbox first merges
                                // the current inline value. If a price entry is then present, this
                                // selection overwrites position 0 and its values go back to the
                                // inline fields. Otherwise it is appended.
                                if (element.discountType != LorroTix.Enumerations.DiscountType.Price)
                                {
                                    getDiscountFromTextbox();
                                    if (this.SaleQuotationDetail.Discounts.Any(x => x.discountType == LorroTix.Enumerations.DiscountType.Price))
                                    {
                                        this.SaleQuotationDetail.Discounts[0] = discounts;
                                        this.SaleQuotationDetail.DiscountInPercent = discounts.DiscountInPercent;
                                        this.SaleQuotationDetail.DiscountInAmount = discounts.DiscountInAmount;
                                        DiscountType();
                                    }
                                    else
                                    {
                                        this.SaleQuotationDetail.Discounts.Add(discounts);
                                    }
                                }

                                // A single entry is shown in the box and sets the matching inline
                                // mode, while two or more switch to the list view.
                                if (this.SaleQuotationDetail.Discounts.Count == 1)
                                {
                                    this.IsDiscountListVisible = false;
                                    this.IsDiscountBoxVisible = true;
                                    DiscountType();
                                }
                                if (this.SaleQuotationDetail.Discounts.Count > 1)
                                {
                                    this.IsDiscountListVisible = true;
                                    this.IsDiscountBoxVisible = false;

                                }
                            }
                            // Recomputes the amounts once, after every selection has been merged.
                            CalculateNetAmount();
                        }

                        else
                        {
                            this.Height = 0;
                        }
                    }
                }, null);

                this.IsBusy = false;
                dlg.Hide();
            }

        }

        #region Tax And Group
        /// <summary>
        /// An empty selection clears SelectedTax. Otherwise TaxAmount becomes net / 100 × the
        /// selected rate, for example 180 / 100 × 5 = 9, until the next CalculateNetAmount replaces
        /// it with the sum of the line taxes.
        /// </summary>
        private void OnTaxChange(SelectionChangedEventArgs e)
        {
            if (e.Value == "")
            {
                this.SelectedTax = null;
            }
            else
            {
                this.SaleQuotationDetail.TaxAmount = (((this.SaleQuotationDetail.NetAmount / new decimal(100)) * this.SelectedTax.Rate)).Value;

            }
        }
        /// <summary>
        /// An empty combo value clears the selection, and the property setter then also clears the
        /// group id and object on the line.
        /// </summary>
        private void OnDetailAGroupChange(SelectionChangedEventArgs e)
        {
            if (e.Value == "")
            {
                this.SelectedDetailGroupA = null;
            }
        }
        /// <summary>
        /// Same clearing as group A, applied to group B.
        /// </summary>
        private void OnDetailBGroupChange(SelectionChangedEventArgs e)
        {
            if (e.Value == "")
            {
                this.SelectedDetailGroupB = null;
            }

        }
        #endregion

        async private void OnCancelSaleQuotationDetail()
        {
            // Navigation back happens without saving the line.
            using (var dlg = this._dialogService.Loading("Loading"))
            {
                await _navigationService.NavigateBackAsync();
            }
        }
        /// <summary>
        /// Validates the model. On success it assigns a GUID if none exists, merges the inline
        /// discount into Discounts, sets DiscountAmount to the sum of the entry amounts (null
        /// counted as 0) and sends the line through MessagingCenter under
        /// UpdateSaleQuotationDetailList. This method does not navigate back itself.
        /// </summary>
        async private void OnSaveSaleQuotationDetail()
        {
            var loadingDialog = this._dialogService.Loading("Loading");
            loadingDialog.Show();
            this.IsBusy = true;
            if (this.SaleQuotationDetail.ValidateProperties())
            {
                this.SaleQuotationDetail.BorderColor = "Transparent";
                this.SaleQuotationDetail.DisplayError = false;
                this.IsBusy = false;
                // The GUID is created only once, so saving an edited line again keeps its
                // identity.
                if (!this.saleQuotationDetail.SaleQuotationDetialGUID.HasValue)
                {
                    this.saleQuotationDetail.SaleQuotationDetialGUID = Guid.NewGuid();
                }
                // Must run before the sum below, so a value typed in the inline box but not yet in
                // the list is counted. For example, entries of 20 and 15 give DiscountAmount 35.
                this.getDiscountFromTextbox();
                this.SaleQuotationDetail.DiscountAmount = this.SaleQuotationDetail.Discounts.Count > 0 ? this.SaleQuotationDetail.Discounts.Sum(d => d.DiscountAmount == null ? 0.0M : d.DiscountAmount.Value) : 0.0m;

                MessagingCenter.Send<SaleQuotationDetailFormViewModel, SaleQuotationDetail>(this, MessagingConstants.UpdateSaleQuotationDetailList, this.saleQuotationDetail);
                loadingDialog.Hide();
            }
            else
            {
                loadingDialog.Hide();
            }
        }

        public ICommand TaxSelectionCommand => new Command<SelectionChangedEventArgs>(OnTaxSelectionChange);
        /// <summary>
        /// An empty combo value clears the chosen sale tax.
        /// </summary>
        async private void OnTaxSelectionChange(SelectionChangedEventArgs e)
        {

            if (e.Value == "")
            {
                this.SelectedSaleTax = null;
            }

        }
        public ICommand AppliedOnSelectionCommand => new Command<SelectionChangedEventArgs>(OnAppliedOnSelectionChange);
        /// <summary>
        /// An empty combo value clears the applied-on choice.
        /// </summary>
        async private void OnAppliedOnSelectionChange(SelectionChangedEventArgs e)
        {

            if (e.Value == "")
            {
                this.SelectedTaxAppliedOn = null;
            }

        }
        public ICommand OnAddSaleTaxPopupCommand => new Command(OnAddSaleTaxPopup);


        /// <summary>
        /// The command parameter is cast to SfPopupLayout. The tax choices are rebuilt before the
        /// popup is shown, so it never lists taxes already on the line.
        /// </summary>
        async private void OnAddSaleTaxPopup(object obj)
        {
            var dialog = _dialogService.Loading("Loading");
            dialog.Show();
            this.IsBusy = true;

            var sfPopupLayout = obj as SfPopupLayout;
            this.TaxesPopupTitle = "Sale Taxes";


            await salesTaxList();

            sfPopupLayout.ClosePopupOnBackButtonPressed = true;
            sfPopupLayout.Show(false);
            dialog.Hide();
            this.IsBusy = false;
        }


        public ICommand AddSaleTaxesCommand => new Command(OnAddSaleTaxes);

        /// <summary>
        /// Raises a validation flag for each missing choice and adds the tax only when both a tax
        /// and an applied-on kind are chosen. ReSortSaleTaxCompound then renumbers the taxes, and
        /// salesTaxList removes the added tax from the choices.
        /// </summary>
        async private void OnAddSaleTaxes()
        {
            if (this.selectedSaleTax == null)
            {
                TaxLabelToggle = true;
            }

            if (this.selectedTaxAppliedOn == null)
            {
                TaxAppliedLabelToggle = true;
            }

            if (this.selectedSaleTax != null && this.selectedTaxAppliedOn != null)
            {
                TaxLabelToggle = false;
                TaxAppliedLabelToggle = false;
                var dialog = this._dialogService.Loading("Loading");
                dialog.Show();
                this.IsBusy = true;
                if (this.SelectedSaleTax != null && this.SelectedTaxAppliedOn != null)
                {
                    this.SaleQuotationDetail.Taxes = this.SaleQuotationDetail.Taxes ?? new ObservableCollection<SaleQuotationDetailTax>();

                    this.SaleQuotationDetail.Taxes.Add(new SaleQuotationDetailTax()
                    {
                        TaxId = this.SelectedSaleTax.Id,
                        Tax = this.SelectedSaleTax,
                        TaxRate = this.SelectedSaleTax.Rate,
                        TaxAmount = 0.0m,
                        AppliedOn = (SaleTaxAppliedOn)this.SelectedTaxAppliedOn.Value,
                        Sort = (SaleTaxAppliedOn)this.SelectedTaxAppliedOn.Value == SaleTaxAppliedOn.Compound ? this.SaleQuotationDetail.Taxes.Count(x => x.AppliedOn == SaleTaxAppliedOn.Compound) : 0,
                    });
                    this.ReSortSaleTaxCompound();
                    // Awaited so the added tax leaves the picker and the next free tax is
                    // preselected before the dialog closes.
                    await salesTaxList();
                }

                dialog.Hide();
                this.IsBusy = false;

            }
        }
        public ICommand SaleTaxDeleteCommand => new Command<object>(this.OnSaleTaxDelete);
        /// <summary>
        /// ItemIndex here holds a TaxId from OnSaleTaxSwipe, not a row position. SingleOrDefault
        /// expects at most one line tax per TaxId and throws on a duplicate. The removed tax
        /// becomes pickable again once the choices are rebuilt.
        /// </summary>
        async private void OnSaleTaxDelete(object obj)
        {
            if (this.ItemIndex != -1)
            {

                var tex = this.SaleQuotationDetail.Taxes.SingleOrDefault(x => x.TaxId == this.ItemIndex);
                if (tex != null)
                {
                    using (var dlg = this._dialogService.Loading("Loading"))
                    {
                        dlg.Show();
                        this.IsBusy = true;



                        this.SaleQuotationDetail.Taxes.Remove(tex);


                        this.SaleQuotationDetail.Taxes = this.SaleQuotationDetail.Taxes ?? new ObservableCollection<SaleQuotationDetailTax>();
                        await salesTaxList();


                        this.IsBusy = false;
                        dlg.Hide();
                    }
                }
            }


        }
        public ICommand SaleTaxSortCommand => new Command<object>(this.OnSaleTaxSort);
        /// <summary>
        /// Moves a compound tax one place by swapping Sort values with its neighbour. "sortup.png"
        /// swaps with the compound tax one above and "sortdown.png" with the one below. For
        /// example, with Sorts 0, 1 and 2, moving up the tax at 2 gives the former 1 the value 2
        /// and itself 1.
        /// </summary>
        async private void OnSaleTaxSort(object obj)
        {
            if (this.ItemIndex != -1)
            {
                var sortRecord = this.SaleQuotationDetail.Taxes.SingleOrDefault(x => x.TaxId == this.ItemIndex);
                // Rows without a non-blank icon are ignored, and so is every request while fewer
                // than two compound taxes exist.
                if (sortRecord != null && !string.IsNullOrEmpty(sortRecord.SortIcon) && sortRecord.SortIcon.Trim().Length > 0)
                {
                    if (this.SaleQuotationDetail.Taxes.Count(x => x.AppliedOn == SaleTaxAppliedOn.Compound) > 1)
                    {
                        if (sortRecord.SortIcon == "sortup.png")
                        {
                            this.SaleQuotationDetail.Taxes.FirstOrDefault(t => t.Sort == sortRecord.Sort - 1 && t.AppliedOn == SaleTaxAppliedOn.Compound).Sort = sortRecord.Sort;
                            sortRecord.Sort = sortRecord.Sort - 1;
                        }
                        else if (sortRecord.SortIcon == "sortdown.png")
                        {
                            this.SaleQuotationDetail.Taxes.FirstOrDefault(t => t.Sort == sortRecord.Sort + 1 && t.AppliedOn == SaleTaxAppliedOn.Compound).Sort = sortRecord.Sort;
                            sortRecord.Sort = sortRecord.Sort + 1;
                        }

                        // Row 0 points down and every other row points up, which matches what
                        // ReSortSaleTaxCompound assigns when it renumbers right after.
                        sortRecord.SortIcon = sortRecord.Sort == 0 ? "sortdown.png" : "sortup.png";
                        this.ReSortSaleTaxCompound();
                    }
                }
            }


        }
        public ICommand SaleTaxSwipeCommand => new Command<SwipingEventArgs>(OnSaleTaxSwipe);
        /// <summary>
        /// Stores the swiped tax's TaxId in ItemIndex, unlike OnSwipe, which stores a position.
        /// ItemData must be a SaleQuotationDetailTax.
        /// </summary>
        async private void OnSaleTaxSwipe(SwipingEventArgs e)
        {
            if (e != null)
            {
                this.ItemIndex = (e.ItemData as SaleQuotationDetailTax).TaxId;
                return;
            }

            this.ItemIndex = -1;
        }

        /// <summary>
        /// Rebuilds the tax picker. It loads the sale taxes, removes those already on the line and
        /// preselects the first remaining one, and it hides the add option when none remain. It
        /// then reloads the applied-on choices from the SaleTaxAppliedOn enum with the first one
        /// selected, and finally re-sorts the line taxes.
        /// </summary>
        async private Task salesTaxList()
        {
            this.SaleQuotationDetail.Taxes = this.SaleQuotationDetail.Taxes ?? new ObservableCollection<SaleQuotationDetailTax>();
            var TaxValues = (await _taxService.GetTaxesInForSale())?.ModelList;
            this.TaxList = (TaxValues?.ToObservableCollection());
            foreach (var item in this.SaleQuotationDetail.Taxes)
            {
                // Each pass filters out one TaxId already on the line, so five available taxes
                // with two on the line leave three.
                this.TaxList = this.TaxList.Where(x => x.Id != item.TaxId).ToObservableCollection();
            }
            this.TaxList = this.TaxList ?? new ObservableCollection<Tax>();

            if (this.TaxList.Count == 0)
            {
                this.ShowAddTaxes = false;
            }
            else
            {
                this.ShowAddTaxes = true;
                // Cleared and then set to the first remaining tax. The setter clears
                // TaxLabelToggle when the result is non-null.
                this.SelectedSaleTax = null;
                this.SelectedSaleTax = this.TaxList?.FirstOrDefault();
            }
            if (this.TaxAppliedOnList == null)
            {
                this.TaxAppliedOnList = new List<EnumItem>(); ;
            }
            this.TaxAppliedOnList.Clear();
            this.TaxAppliedOnList = EnumHelper.GetItems<SaleTaxAppliedOn>().ToList();
            if (this.TaxAppliedOnList.Count >= 1)
            {
                this.SelectedTaxAppliedOn = this.TaxAppliedOnList?.FirstOrDefault();
            }
            // Sorting the taxes
            this.ReSortSaleTaxCompound();
        }

        /// <summary>
        /// Orders the line taxes by AppliedOn and then Sort, and renumbers only the compound ones
        /// 0, 1, 2 in that order. The first gets "sortdown.png" and the rest "sortup.png", so Sorts
        /// 0, 2 and 5 become 0, 1 and 2. Taxes is replaced by the new collection, and the title is
        /// refreshed afterwards.
        /// </summary>
        private void ReSortSaleTaxCompound()
        {
            var salesTaxListTemp = this.SaleQuotationDetail.Taxes.OrderBy(e => e.AppliedOn).ThenBy(e => e.Sort).ToObservableCollection();
            int sortValue = 0;
            foreach (var item in salesTaxListTemp.Where(t => t.AppliedOn == SaleTaxAppliedOn.Compound).OrderBy(e => e.AppliedOn).ThenBy(e => e.Sort))
            {
                item.SortIcon = sortValue == 0 ? "sortdown.png" : "sortup.png";
                item.Sort = sortValue++;
            }

            this.SaleQuotationDetail.Taxes = salesTaxListTemp;
            this.TaxTitleChange();
        }

        /// <summary>
        /// Chooses the tax button's title and colour from whether the line has any tax. A null
        /// Taxes is first replaced with an empty collection.
        /// </summary>
        private void TaxTitleChange()
        {
            this.SaleQuotationDetail.Taxes = this.SaleQuotationDetail.Taxes ?? new ObservableCollection<SaleQuotationDetailTax>();
            if (this.SaleQuotationDetail.Taxes != null && this.SaleQuotationDetail.Taxes.Count > 0)
            {
                this.TaxTitle = "Change Tax";
                this.TaxButtonColor = "#40dcb2";
            }
            else
            {
                this.TaxTitle = "Add Tax";
                this.TaxButtonColor = "#4cc4ff";
            }
        }

        #endregion

        #region Methods
        /// <summary>
        /// Expects a tuple of (detail to edit or null, exchange rate, currency id, customer id). It
        /// resets the discount UI and loads products, the enabled groups, discounts and taxes. For
        /// an edit, it adopts the passed detail, makes its product selectable, restores the group
        /// and discount state and recomputes the amounts. The Flag and Flags gates are cleared at
        /// the end.
        /// </summary>
        async override public Task InitializeAsync(object data)
        {
            var productData = (Tuple<SaleQuotationDetail, decimal?, int, int?>)data;
            var dialog = _dialogService.Loading("Loading");
            try
            {
                this.PageTitle = $"Add Product Detail";
                this.TaxTitle = "Add Tax";
                this.TaxButtonColor = "#4cc4ff";
                this.DiscButtonTextColor = "Black";
                this.IsDiscountBoxVisible = true;
                this.IsDiscountButtonEnable = false;
                this.IsDiscountListVisible = false;
                LorroTix.Converters.FractionalUnitDecimalConverter.FractionalUnit = false;

                this.ProductList = (await _productService.GetProductForSale(null))?.ModelList?.ToObservableCollection();
                if (productData.Item1 == null)
                {
                    // New line: percent mode with only the rate input visible, written into the
                    // instance the constructor created.
                    this.SaleQuotationDetail.discountType = "%";
                    this.ShowDiscountRate = true;
                    this.ShowDiscountAmount = false;
                    this.ShowDiscountPrice = false;
                    this.DiscountIndexNo = "0";

                }
                if (productData.Item2 != null)
                {
                    this.TempExchangeRate = productData.Item2;
                }
                // A currency id of 0 or less leaves TempCurrencyId at its default of 0.
                if (productData.Item3 > 0)
                {
                    this.TempCurrencyId = productData.Item3;
                }
                if (productData.Item4 != null)
                {

                    this.TempCustomerId = productData.Item4;
                }
                if (this.DetailGroupAEnable)
                {
                    var detailGroupA = await _detailAGroupService.GetAllDetailAGroup();
                    this.DetailGroupAList = detailGroupA?.ModelList;
                }
                if (this.DetailGroupBEnable)
                {
                    var detailGroupB = await _detailBGroupService.GetAllDetailBGroup();
                    this.DetailGroupBList = detailGroupB?.ModelList;
                }
                var discounts = await _discountService.GetAllDiscounts();
                this.DiscountList = discounts?.ModelList;

                this.TaxList = (await _taxService.GetTaxesInForSale())?.ModelList?.ToObservableCollection();

                if (productData.Item1 != null)
                {
                    this.PageTitle = $"Edit Product Detail";

                    this.SaleQuotationDetail = productData.Item1;
                    // When the loaded suggestions lack the edited product, the detail's own
                    // Product is added so that the lookup below finds it. A null ProductList makes
                    // the test false, so nothing is added.
                    if (!this.ProductList?.Any(a => a.Id == this.SaleQuotationDetail.ProductId) == true)
                    {

                        this.ProductList.Add(this.SaleQuotationDetail.Product);

                    }
                    // Setting SelectedProduct also writes the product and its id back into the
                    // adopted detail.
                    this.SelectedProduct = this.ProductList?.FirstOrDefault(a => a.Id == this.SaleQuotationDetail?.ProductId);
                    this.MySymbol = this.SelectedProduct.Symbol;


                    // Only switches the static converter flag on, because it was already reset to
                    // false at the top of this method.
                    if (this.SaleQuotationDetail?.Product != null&&this.SaleQuotationDetail.Product.FractionalUnit)
                    {
                        LorroTix.Converters.FractionalUnitDecimalConverter.FractionalUnit = this.SaleQuotationDetail.Product.FractionalUnit;
                    }

                    if (this.SaleQuotationDetail?.DetailBGroupId != null && this.DetailGroupBEnable)
                    {
                        this.SelectedDetailGroupB = (this.DetailGroupBList).Find(a => a.Id == this.SaleQuotationDetail?.DetailBGroupId);
                    }
                    if (this.SaleQuotationDetail?.DetailAGroupId != null && this.DetailGroupAEnable)
                    {
                        this.SelectedDetailGroupA = (this.DetailGroupAList).Find(a => a.Id == this.SaleQuotationDetail?.DetailAGroupId);
                    }
                    // More than one stored discount shows the list instead of the single box.
                    if (this.SaleQuotationDetail?.Discounts.Count > 1)
                    {
                        this.IsDiscountListVisible = true;
                        this.IsDiscountBoxVisible = false;
                    }
                    if (this.SaleQuotationDetail.Discounts != null && this.SaleQuotationDetail.Discounts.Count > 0)
                    {
                        this.IsDiscountButtonEnable = true;
                        this.DiscButtonTextColor = "White";
                        // The first discount seeds the inline inputs and the mode. A price entry
                        // keeps the mode the detail already had, and DiscountType below picks "dp"
                        // whenever DiscountInPrice is positive.
                        var disc = this.SaleQuotationDetail.Discounts.FirstOrDefault();
                        this.SaleQuotationDetail.DiscountInPercent = disc?.DiscountInPercent;
                        this.SaleQuotationDetail.DiscountInAmount = disc?.DiscountInAmount;
                        this.SaleQuotationDetail.DiscountInPrice = disc?.DiscountInPrice;
                        if ((disc != null && disc.discountType == LorroTix.Enumerations.DiscountType.Percent))
                        {
                            this.SaleQuotationDetail.discountType = "%";
                        }
                        if (disc?.discountType == LorroTix.Enumerations.DiscountType.Amount)
                        {
                            this.SaleQuotationDetail.discountType = "amt";
                        }
                    }
                    DiscountType();
                    CalculateNetAmount();

                }

                TaxTitleChange();
                // From here on, OnProductChange and OnDiscountTypeChange act on every event.
                // Before this, the first such event only cleared its gate.
                this.Flag = 0;
                this.Flags = 0;
            }
            finally
            {
                if (dialog != null)
                {
                    dialog.Dispose();

                }
            }
        }

       

        /// <summary>
        /// Picks the inline discount mode and visible input from the model's values. With a
        /// positive DiscountAmount, the checks run percent, amount, then price, and the last
        /// positive one wins; for example, percent 10 and price 15 give "dp" with index "2". If
        /// none is positive there, nothing changes. Without a positive DiscountAmount, price wins
        /// over amount, and percent is the default.
        /// </summary>
        private void DiscountType()
        {
            if (this.SaleQuotationDetail.DiscountAmount > 0)
            {
                if (this.SaleQuotationDetail.DiscountInPercent > 0)
                {
                    this.DiscountIndexNo = "0";
                    this.SaleQuotationDetail.discountType = "%";
                    this.ShowDiscountRate = true;
                    this.ShowDiscountAmount = false;
                    this.ShowDiscountPrice = false;

                }
                if (this.SaleQuotationDetail.DiscountInAmount > 0)
                {
                    this.DiscountIndexNo = "1";
                    this.SaleQuotationDetail.discountType = "amt";
                    this.ShowDiscountRate = false;
                    this.ShowDiscountAmount = true;
                    this.ShowDiscountPrice = false;
                }
                if (this.SaleQuotationDetail.DiscountInPrice > 0)
                {
                    this.DiscountIndexNo = "2";
                    this.SaleQuotationDetail.discountType = "dp";
                    this.ShowDiscountRate = false;
                    this.ShowDiscountAmount = false;
                    this.ShowDiscountPrice = true;

                }
            }
            else
            {
                // Checked before the amount, so a positive unit price decides the mode even when
                // an amount is also set.
                if (this.SaleQuotationDetail.DiscountInPrice != null)
                {
                    if (this.SaleQuotationDetail.DiscountInPrice > 0)
                    {
                        this.DiscountIndexNo = "2";
                        this.SaleQuotationDetail.discountType = "dp";
                        this.ShowDiscountRate = false;
                        this.ShowDiscountAmount = false;
                        this.ShowDiscountPrice = true;
                        return;
                    }
                }
                if (this.SaleQuotationDetail.DiscountInAmount != null)
                {
                    if (this.SaleQuotationDetail.DiscountInAmount > 0)
                    {
                        this.DiscountIndexNo = "1";
                        this.SaleQuotationDetail.discountType = "amt";
                        this.ShowDiscountRate = false;
                        this.ShowDiscountAmount = true;
                        this.ShowDiscountPrice = false;
                        return;
                    }
                }

                // Fallback to percent mode. Only the rate input's visibility is set here.
                this.DiscountIndexNo = "0";
                this.ShowDiscountRate = true;
                this.SaleQuotationDetail.discountType = "%";
            }
        }
        #endregion
    }
}
