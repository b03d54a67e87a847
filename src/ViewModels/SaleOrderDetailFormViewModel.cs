/*
 * Backs the form for adding or editing one sale order line: the caller passes a detail (or null),
 * an exchange rate, a currency id and a customer id to InitializeAsync, which loads products,
 * group lists, discounts and sale taxes and then opens the Flag and Flags gates so selection
 * handlers start reacting. Picking a product fills price, purchase price, MRP and the product's
 * sale taxes, and CalculateNetAmount then derives gross and net amounts from quantity, price and
 * either the single discount fields or the Discounts list. Discounts come from the inline textbox
 * via getDiscountFromTextbox or from the MultipleDiscountViewModel page through MessagingCenter.
 * Taxes are added, deleted and reordered in a popup, with compound taxes kept in a consecutive
 * Sort order. Save validates the detail and publishes it on UpdateSaleOrderDetailList for the
 * caller.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using LorroTix.Constants;
using LorroTix.Converters;
using LorroTix.Enumerations;
using LorroTix.Extensions;
using LorroTix.Models;
using LorroTix.Services.Interface;
using LorroTix.ViewModels.Base;
using Syncfusion.ListView.XForms;
using Syncfusion.XForms.PopupLayout;
using Xamarin.Forms;
using AutoCompleteSelectionChangedEventArgs = Syncfusion.SfAutoComplete.XForms.SelectionChangedEventArgs;
using AutoCompleteValueChangedEventArgs = Syncfusion.SfAutoComplete.XForms.ValueChangedEventArgs;
using ComboBoxSelectionChangedEventArgs = Syncfusion.XForms.ComboBox.SelectionChangedEventArgs;

namespace LorroTix.ViewModels
{
    /// <summary>
    /// View model for one sale order line. SaleOrderDetail is the object every handler edits in
    /// place, so replacing it (new product cleared, edit mode in InitializeAsync) changes what all
    /// later handlers and setters write into.
    /// </summary>
    internal class SaleOrderDetailFormViewModel : ViewModelBase
    {
        #region Fields
        /// <summary>
        /// Lookup services injected through the constructor; each one is only read from, for
        /// products, groups, discounts and sale taxes.
        /// </summary>
        private readonly IProjectService _projectService;
        private readonly IDetailAGroupService _detailAGroupService;
        private readonly IDetailBGroupService _detailBGroupService;
        private readonly IProductService _productService;
        private readonly IDiscountService _discountService;
        private readonly ITaxesService _taxService;

        List<DetailBGroup> detailGroupBList;
        DetailBGroup selectedDetailGroupB;
        SaleOrderDetail saleOrderDetail;
        List<DetailAGroup> detailGroupAList;
        DetailAGroup selectedDetailGroupA;
        ObservableCollection<Tax> taxList;
        Tax selectedTax;
        /// <summary>
        /// Per-discount amounts rebuilt by CalculateNetAmount; OnDiscountTypeChange later sums
        /// them, so it holds whatever the last calculation produced.
        /// </summary>
        List<decimal> _discountAmt;
        List<EnumItem> taxAppliedOnList;
        EnumItem selectedTaxAppliedOn;
        ObservableCollection<Tax> saleTaxList;
        Tax selectedSaleTax;
        List<Discount> discountList;
        decimal? totalDiscountInPercent;
        decimal? totalDiscountInAmount;
        /// <summary>
        /// Selected index of the discount type combo, kept as the strings "0", "1" and "2" that
        /// DiscountType pairs with "%", "amt" and "dp".
        /// </summary>
        string _DiscountIndexNo;
        ObservableCollection<Product> productList;
        Product selectedProduct;
        /// <summary>
        /// Exchange rate, customer and currency handed in through the InitializeAsync tuple and
        /// used only for product price lookups and conversions.
        /// </summary>
        decimal? _TempExchangeRate;
        int? _TempCustomerId;
        int _TempCurrencyId;
        #endregion
        #region Constructor
        public SaleOrderDetailFormViewModel(IConnectionService connectionService, INavigationService navigationService, IDialogService dialogService, ISettingsService settingService, IProjectService projectService, IDetailAGroupService detailAGroupService, IDetailBGroupService detailBGroupService, IDiscountService discountService, IProductService productService, ITaxesService taxService) : base(connectionService, navigationService, dialogService, settingService)
        {
            // A blank detail exists from construction on, so the group and product setters can
            // write into SaleOrderDetail before InitializeAsync supplies an existing one.
            SaleOrderDetail = new SaleOrderDetail();
            _projectService = projectService;
            _detailAGroupService = detailAGroupService;
            _detailBGroupService = detailBGroupService;
            _taxService = taxService;
            _productService = productService;
            _discountService = discountService;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Shared by two different swipe handlers: OnSwipe stores a list position for discount
        /// deletion, while OnSaleTaxSwipe stores a TaxId for tax deletion and sorting; -1 means
        /// nothing is swiped.
        /// </summary>
        public int ItemIndex
        {
            get;
            set;
        }
        public List<DetailBGroup> DetailGroupBList
        {
            get => detailGroupBList;
            set => SetProperty(ref detailGroupBList, value);
        }
        /// <summary>
        /// The setter mirrors the chosen group into the detail as both id and object, so a null
        /// selection clears both on the detail.
        /// </summary>
        public DetailBGroup SelectedDetailGroupB
        {
            get => selectedDetailGroupB;
            set
            {
                SetProperty(ref selectedDetailGroupB, value);
                SaleOrderDetail.DetailBGroupId = selectedDetailGroupB?.Id;
                SaleOrderDetail.DetailBGroup = selectedDetailGroupB;
            }
        }
        public SaleOrderDetail SaleOrderDetail
        {
            get => saleOrderDetail;
            set => SetProperty(ref saleOrderDetail, value);
        }
        public List<DetailAGroup> DetailGroupAList
        {
            get => detailGroupAList;
            set => SetProperty(ref detailGroupAList, value);
        }
        /// <summary>
        /// Same mirroring as group B: choosing or clearing a group A entry writes its id and object
        /// straight into the current detail.
        /// </summary>
        public DetailAGroup SelectedDetailGroupA
        {
            get => selectedDetailGroupA;
            set
            {
                SetProperty(ref selectedDetailGroupA, value);
                SaleOrderDetail.DetailAGroupId = selectedDetailGroupA?.Id;
                SaleOrderDetail.DetailAGroup = selectedDetailGroupA;
            }
        }
        public ObservableCollection<Tax> TaxList
        {
            get => taxList;
            set => SetProperty(ref taxList, value);
        }
        public Tax SelectedTax
        {
            get => selectedTax;
            set => SetProperty(ref selectedTax, value);
        }
        /// <summary>
        /// Bindable wrapper over _discountAmt; CalculateNetAmount replaces the whole list on each
        /// pass that has discounts.
        /// </summary>
        public List<decimal> discountAmt
        {
            get => _discountAmt;
            set => SetProperty(ref _discountAmt, value);
        }

        public List<EnumItem> TaxAppliedOnList
        {
            get => taxAppliedOnList;
            set => SetProperty(ref taxAppliedOnList, value);
        }
        /// <summary>
        /// A non-null choice hides the "applied on" validation label that OnAddSaleTaxes raises
        /// when nothing is picked.
        /// </summary>
        public EnumItem SelectedTaxAppliedOn
        {
            get => selectedTaxAppliedOn;
            set
            {
                SetProperty(ref selectedTaxAppliedOn, value);
                if (selectedTaxAppliedOn != null)
                    TaxAppliedLabelToggle = false;
            }
        }
        public ObservableCollection<Tax> SaleTaxList
        {
            get => saleTaxList;
            set => SetProperty(ref saleTaxList, value);
        }
        /// <summary>
        /// A non-null choice hides the tax validation label that OnAddSaleTaxes raises when no tax
        /// is picked.
        /// </summary>
        public Tax SelectedSaleTax
        {
            get => selectedSaleTax;
            set
            {
                SetProperty(ref selectedSaleTax, value);
                if (selectedSaleTax != null)
                    TaxLabelToggle = false;
            }
        }
        public List<Discount> DiscountList
        {
            get => discountList;
            set => SetProperty(ref discountList, value);
        }
        /// <summary>
        /// Remaining percentage after discounts, e.g. 100 - 10 = 90 for a 10% discount; passed on
        /// to the multiple-discount page in OnAddDiscount.
        /// </summary>
        public decimal? TotalDiscountInPercent
        {
            get => totalDiscountInPercent;
            set => SetProperty(ref totalDiscountInPercent, value);
        }
        /// <summary>
        /// Net amount left after discounts as computed by CalculateNetAmount; also passed to the
        /// multiple-discount page.
        /// </summary>
        public decimal? TotalDiscountInAmount
        {
            get => totalDiscountInAmount;
            set => SetProperty(ref totalDiscountInAmount, value);
        }
        public string DiscountIndexNo
        {
            get => _DiscountIndexNo;
            set => SetProperty(ref _DiscountIndexNo, value);
        }
        public ObservableCollection<Product> ProductList
        {
            get => productList;
            set => SetProperty(ref productList, value);
        }
        /// <summary>
        /// Only a non-null product is copied into the detail, so setting null leaves the detail's
        /// product id, product and symbol as they were.
        /// </summary>
        public Product SelectedProduct
        {
            get => selectedProduct;
            set
            {
                SetProperty(ref selectedProduct, value);
                if (selectedProduct != null)
                {
                    SaleOrderDetail.ProductId = selectedProduct.Id;
                    SaleOrderDetail.Product = selectedProduct;
                    MySymbol = selectedProduct?.Symbol;
                }
            }
        }
        /// <summary>
        /// Gates for the product and discount-type selection handlers. Both start at 1 so events
        /// raised while the form is being filled are ignored; the first such event or the end of
        /// InitializeAsync sets them to 0.
        /// </summary>
        public int Flag { get; set; } = 1; 
        public int Flags { get; set; } = 1;
        public decimal? TempExchangeRate
        {
            get => _TempExchangeRate;
            set => SetProperty(ref _TempExchangeRate, value);
        }

        public int? TempCustomerId
        {
            get => _TempCustomerId;
            set => SetProperty(ref _TempCustomerId, value);
        }
        public int TempCurrencyId
        {
            get => _TempCurrencyId;
            set => SetProperty(ref _TempCurrencyId, value);
        }
        #endregion
        #region Commands
        /// <summary>
        /// Each command property builds a new Command on every read, since these are
        /// expression-bodied properties.
        /// </summary>
        public ICommand SaveCommand => new Command(OnSaveSaleOrderDetail);
        public ICommand CancelCommand => new Command(OnCancelSaleOrderDetail);
        public ICommand TaxChangeCommand => new Command<ComboBoxSelectionChangedEventArgs>(OnTaxChange);
        public ICommand DetailAGroupChangeCommand => new Command<ComboBoxSelectionChangedEventArgs>(OnDetailAGroupChange);
        public ICommand DetailBGroupChangeCommand => new Command<ComboBoxSelectionChangedEventArgs>(OnDetailBGroupChange);
        public ICommand ProductChangeCommand => new Command<AutoCompleteSelectionChangedEventArgs>(OnProductChangeAsync);
        public ICommand ProductValueCommand => new Command<AutoCompleteValueChangedEventArgs>(OnProductValueChange);
        /// <summary>
        /// Runs the product selection only when Flag is 0. With a product it resets quantity to 1,
        /// looks up a price, converts cost and MRP by the exchange rate, copies the product's sale
        /// taxes with zero amounts and recalculates; an empty value resets the whole line to blank
        /// defaults.
        /// </summary>
        async void OnProductChangeAsync(AutoCompleteSelectionChangedEventArgs e)
        {
            if (Flag == 0)
            {
                if (e.Value != "")
                {
                    SaleOrderDetail.Quantity = 1;

                    // Price comes from the sale price service for this product, currency, current
                    // time and customer; without a usable result it falls back to the product's
                    // sale price divided by the exchange rate, e.g. 100 / 2 = 50. Unlike the lines
                    // below, this division has no fallback of 1, so a null rate gives a null
                    // price.
                    if (SelectedProduct != null)
                    {
                        var result = (await _productService.GetProductsSalePrice(SelectedProduct.Id, TempCurrencyId, DateTime.Now, TempCustomerId));
                        var SalePrice = result?.Model;

                        if (SalePrice != null && SalePrice != null && SalePrice.Price != null)
                            SaleOrderDetail.Price = SalePrice.Price;
                        else
                            SaleOrderDetail.Price = SelectedProduct?.SalePrice / TempExchangeRate;
                    }

                    // Purchase price and MRP are converted with a rate of 1 when none was
                    // supplied, e.g. MRP 120 at rate 1.5 becomes 80.
                    SaleOrderDetail.Description = SelectedProduct.Description;
                    SaleOrderDetail.PurchasePrice = SelectedProduct.PurchasePrice / (TempExchangeRate ?? 1);
                    SaleOrderDetail.MaximumRetailPrice = SelectedProduct.MaximumRetailPrice / (TempExchangeRate ?? 1);
                    SaleOrderDetail.IsMRPExclusiveTax = SelectedProduct.IsMrpExclusiveTax;
                    // Taxes and discounts are replaced, not merged, so changing the product drops
                    // any taxes or discounts entered for the previous product.
                    SaleOrderDetail.Taxes = new ObservableCollection<SaleOrderDetailTax>();
                    SaleOrderDetail.Discounts = new ObservableCollection<SaleOrderDetailDiscount>();
                    // Guarantees the loop below has a collection to walk even when the product
                    // came without sale taxes.
                    SelectedProduct.SaleTaxes = SelectedProduct?.SaleTaxes ?? new ObservableCollection<ProductSaleTax>();
                    foreach (ProductSaleTax st in SelectedProduct.SaleTaxes)
                    {
                        SaleOrderDetail.Taxes.Add(new SaleOrderDetailTax()
                        {
                            TaxId = st.TaxId,
                            Tax = st.Tax,
                            TaxRate = st.Tax?.Rate,
                            TaxAmount = 0,
                            SortIcon = st.SortIcon,
                            AppliedOn = st.AppliedOn,
                            Sort = st.Sort
                        });
                    }
                    // Refreshes the tax button for the copied taxes before the amounts are
                    // recalculated with quantity 1 and the new price.
                    TaxTitleChange();
                    CalculateNetAmount();
                    MySymbol = ((Product)e.Value).Symbol;
                    FractionalUnitDecimalConverter.FractionalUnit = ((Product)e.Value).FractionalUnit;
                }
                else
                {
                    // Clearing the product replaces SaleOrderDetail with a fresh object, so any
                    // group selections previously written into the old detail are no longer on it.
                    SelectedProduct = new Product();
                    SaleOrderDetail = new SaleOrderDetail();
                    SaleOrderDetail.DiscountInPercent = 0;
                    SaleOrderDetail.DiscountInAmount = 0;
                    SaleOrderDetail.DiscountInPrice = 0;
                    SaleOrderDetail.Quantity = 0;
                    SaleOrderDetail.Price = 0;
                    SaleOrderDetail.NetAmount = 0;
                    SelectedTax = null;
                    //Discount Type
                    DiscountIndexNo = "0";
                    SaleOrderDetail.discountType = "%";
                    ShowDiscountRate = true;
                    ShowDiscountAmount = false;
                    ShowDiscountPrice = false;
                    MySymbol = "";
                    SaleOrderDetail.PurchasePrice = 0;
                    SaleOrderDetail.MaximumRetailPrice = 0;
                    SaleOrderDetail.IsMRPExclusiveTax = false;
                    SaleOrderDetail.Taxes = new ObservableCollection<SaleOrderDetailTax>();
                    SaleOrderDetail.Discounts = new ObservableCollection<SaleOrderDetailDiscount>();
                    FractionalUnitDecimalConverter.FractionalUnit = false;
                }
            }
            // Swallows the first event while Flag is still 1 and opens the gate for later
            // selections.
            if (Flag == 1)
                Flag = 0;
        }
        /// <summary>
        /// Re-queries the product list with the text typed into the autocomplete, so the suggestion
        /// list follows the user's input.
        /// </summary>
        async void OnProductValueChange(AutoCompleteValueChangedEventArgs e)
        {
            ProductList = (await _productService.GetProductForSale(Convert.ToString(e?.Value)))?.ModelList.ToObservableCollection();
        }
        public ICommand EntryChangeCommand => new Command(CalculateNetAmount);
        /// <summary>
        /// Derives the line amounts. Gross is quantity × price; the single discount fields then
        /// give a first net, and when Discounts has entries the list result replaces it. Totals of
        /// discount and tax amounts are summed from the lists, and a negative net resets all
        /// discounts. Example: quantity 3, price 50 gives gross 150.
        /// </summary>
        public void CalculateNetAmount()
        {
            int percentDivisor = 100;
            SaleOrderDetail.GrossAmount = (SaleOrderDetail.Quantity ?? 0) * (SaleOrderDetail.Price ?? 0);
            SaleOrderDetail.NetAmount = SaleOrderDetail.GrossAmount;
            // Ensures Discounts is never null past this point, which the Count checks further down
            // rely on, and resets the discount button and list height when there is nothing to
            // show.
            if (SaleOrderDetail.Discounts == null || SaleOrderDetail.Discounts.Count == 0)
            {
                IsDiscountButtonEnable = false;
                DiscButtonTextColor = "Black";
                Height = 0;
                SaleOrderDetail.Discounts = new ObservableCollection<SaleOrderDetailDiscount>();
            }
            // Percent mode: 10% of gross 150 gives result 0.10, net 150 - 15 = 135,
            // TotalDiscountInPercent 90 and TotalDiscountInAmount 135.
            if (SaleOrderDetail.discountType == "%" && SaleOrderDetail.DiscountInPercent > 0)
            {
                IsDiscountButtonEnable = true;
                DiscButtonTextColor = "White";
                var result = (SaleOrderDetail.DiscountInPercent / percentDivisor);
                SaleOrderDetail.NetAmount = SaleOrderDetail.GrossAmount - ((SaleOrderDetail.GrossAmount) * (result ?? 0));
                TotalDiscountInPercent = percentDivisor - SaleOrderDetail.DiscountInPercent;
                TotalDiscountInAmount = SaleOrderDetail.NetAmount;
            }
            // Amount mode subtracts a fixed sum from gross, e.g. 150 - 20 = 130.
            if (SaleOrderDetail.discountType == "amt" && SaleOrderDetail.DiscountInAmount > 0)
            {
                IsDiscountButtonEnable = true;
                DiscButtonTextColor = "White";
                SaleOrderDetail.NetAmount = SaleOrderDetail.DiscountInAmount > 0 ? Convert.ToDecimal(SaleOrderDetail.GrossAmount - SaleOrderDetail.DiscountInAmount) : SaleOrderDetail.GrossAmount;
                TotalDiscountInAmount = SaleOrderDetail.NetAmount;
            }
            // Price mode replaces the unit price rather than subtracting: a discounted price of 40
            // with quantity 3 gives net 120 regardless of gross.
            if (SaleOrderDetail.discountType == "dp" && SaleOrderDetail.DiscountInPrice > 0)
            {
                IsDiscountButtonEnable = true;
                DiscButtonTextColor = "White";
                SaleOrderDetail.NetAmount = SaleOrderDetail.DiscountInPrice > 0 ? (Convert.ToDecimal(SaleOrderDetail.DiscountInPrice)) * (SaleOrderDetail.Quantity ?? 0) : SaleOrderDetail.GrossAmount;
            }
            if (SaleOrderDetail.Discounts.Count > 1)
                IsDiscountListVisible = true;
            // When the list has entries its result overrides the net set by the single-field
            // branches above. Each entry's amount goes into discountAmt; percent entries are taken
            // on gross and written back to the entry, amount entries keep the DiscountAmount they
            // were created with.
            if (SaleOrderDetail.Discounts != null && SaleOrderDetail.Discounts.Count > 0)
            {
                #region check condition if iscountbutton is enable or disable
                IsDiscountButtonEnable = true;
                DiscButtonTextColor = "White";
                #endregion
                discountAmt = new List<decimal>();
                foreach (SaleOrderDetailDiscount sd in SaleOrderDetail.Discounts)
                {
                    if (sd.discountType == Enumerations.DiscountType.Percent && sd.DiscountInPercent > 0)
                    {
                        var result = (sd.DiscountInPercent / percentDivisor);
                        var TotalDiscountAmount = SaleOrderDetail.GrossAmount * (result ?? 0);
                        sd.DiscountAmount = TotalDiscountAmount;
                        discountAmt.Add(TotalDiscountAmount);
                        continue;
                    }
                    if (sd.discountType == Enumerations.DiscountType.Amount && sd.DiscountInAmount > 0)
                    {
                        var TotalDiscountAmount = Convert.ToDecimal(sd.DiscountInAmount);
                        discountAmt.Add(TotalDiscountAmount);
                        continue;
                    }
                    // A price entry also copies its price into the detail's DiscountInPrice field
                    // so the textbox shows it.
                    if (sd.discountType == Enumerations.DiscountType.Price && sd.DiscountInPrice > 0)
                    {
                        SaleOrderDetail.DiscountInPrice = sd.DiscountInPrice;
                        var TotalDiscountAmount = (Convert.ToDecimal(sd.DiscountInPrice)) * (SaleOrderDetail.Quantity ?? 0);
                        sd.DiscountAmount = TotalDiscountAmount;
                        discountAmt.Add(TotalDiscountAmount);
                    }
                }
                // Nulls are skipped by Sum, so only percent entries count, e.g. 10% and 5% leave
                // 85.
                TotalDiscountInPercent = percentDivisor - SaleOrderDetail.Discounts.Sum(o => o.DiscountInPercent);
                // List height grows by 40 per entry plus one header row, e.g. two discounts give
                // 120.
                Height = (SaleOrderDetail.Discounts.Count + 1) * 40;
                // A price discount takes precedence over every other entry; otherwise the
                // discounts are subtracted together, e.g. 15 + 20 from gross 150 leaves 115.
                var totalDiscount = discountAmt.Sum();
                var priceDiscount = SaleOrderDetail.Discounts.FirstOrDefault(x => x.discountType == Enumerations.DiscountType.Price);
                if (priceDiscount != null)
                    SaleOrderDetail.NetAmount = Convert.ToDecimal(priceDiscount.DiscountInPrice) * (SaleOrderDetail.Quantity ?? 0);
                else
                {
                    var sumAmount = SaleOrderDetail.GrossAmount;
                    SaleOrderDetail.NetAmount = sumAmount - totalDiscount;
                    TotalDiscountInAmount = SaleOrderDetail.NetAmount;
                }
            }
            // Totals stored on the detail are rebuilt from the lists, treating a missing discount
            // amount as 0.
            SaleOrderDetail.DiscountAmount = SaleOrderDetail.Discounts != null ? SaleOrderDetail.Discounts.Sum(d => (d.DiscountAmount ?? 0)) : 0;
            SaleOrderDetail.TaxAmount = SaleOrderDetail.Taxes != null ? SaleOrderDetail.Taxes.Sum(t => t.TaxAmount) : 0;
            
            // A discount larger than the gross, e.g. 200 off 150, drops every discount, restores
            // net to gross and tells the user with a toast.
            if (SaleOrderDetail.NetAmount < 0)
            {
                SaleOrderDetail.NetAmount = SaleOrderDetail.GrossAmount;
                SaleOrderDetail.DiscountInPercent = 0;
                SaleOrderDetail.DiscountInAmount = 0;
                SaleOrderDetail.DiscountInPrice = 0;
                SaleOrderDetail.Discounts = new ObservableCollection<SaleOrderDetailDiscount>();
                IsDiscountListVisible = false;
                IsDiscountBoxVisible = true;
                IsDiscountButtonEnable = false;
                DiscButtonTextColor = "Black";
                _dialogService.ShowToast("Net amount should be greater than or equal to 0.");
            }
        }
        /// <summary>
        /// Turns the inline discount textbox into a SaleOrderDetailDiscount tied to the default
        /// entry of DiscountList, and merges it into Discounts. It only acts while the list has at
        /// most one entry, except in price mode; a zero value with one entry removes that entry and
        /// restores net to quantity × price.
        /// </summary>
        public void getDiscountFromTextbox()
        {
            int percentDivisor = 100;
            SaleOrderDetailDiscount discount = new SaleOrderDetailDiscount();
            discount.SaleOrderDetailId = SaleOrderDetail.Id;
            if (SaleOrderDetail.discountType == "%" && SaleOrderDetail.DiscountInPercent > 0)
            {
                discount.DiscountInPercent = SaleOrderDetail.DiscountInPercent;
                discount.discountType = Enumerations.DiscountType.Percent;
                discount.Sort = 0;
                var result = (SaleOrderDetail.DiscountInPercent / percentDivisor);
                discount.DiscountAmount = SaleOrderDetail.GrossAmount * (result ?? 0);
                discount.Discount = DiscountList.Find(x => x.IsDefault == true);
                discount.DiscountId = discount.Discount.Id;
                discount.DiscountInAmount = null;
                discount.DiscountInPrice = null;
                discount.AppliedOn = DiscountAppliedOn.GrossAmount;
                // An empty list first gets the new entry, and then the Count == 1 check below
                // matches it by its own DiscountId and writes it back in place while setting net,
                // e.g. gross 150 at 10% gives 135. A single entry with another DiscountId gets the
                // new one appended instead.
                if (SaleOrderDetail.Discounts.Count == 0)
                    SaleOrderDetail.Discounts.Add(discount);
                if (SaleOrderDetail.Discounts.Count == 1)
                {
                    if (SaleOrderDetail.Discounts.Any(o => o.DiscountId == discount.DiscountId))
                    {
                        SaleOrderDetail.Discounts[0] = discount;
                        SaleOrderDetail.NetAmount = SaleOrderDetail.GrossAmount - ((SaleOrderDetail.GrossAmount) * (result ?? 0));
                    }
                    if (!SaleOrderDetail.Discounts.Any(o => o.DiscountId == discount.DiscountId))
                        SaleOrderDetail.Discounts.Add(discount);
                }
            }
            // Amount mode follows the same add-or-replace steps, with net set to gross minus the
            // amount, e.g. 150 - 20 = 130.
            if (SaleOrderDetail.discountType == "amt" && SaleOrderDetail.DiscountInAmount > 0)
            {
                discount.DiscountInAmount = SaleOrderDetail.DiscountInAmount;
                discount.discountType = Enumerations.DiscountType.Amount;
                discount.DiscountAmount = Convert.ToDecimal(SaleOrderDetail.DiscountInAmount);
                discount.Sort = 0;
                discount.Discount = DiscountList.Find(x => x.IsDefault == true);
                discount.DiscountId = discount.Discount.Id;
                discount.DiscountInPercent = null;
                discount.DiscountInPrice = null;
                discount.AppliedOn = DiscountAppliedOn.GrossAmount;
                if (SaleOrderDetail.Discounts.Count == 0)
                    SaleOrderDetail.Discounts.Add(discount);
                if (SaleOrderDetail.Discounts.Count == 1)
                {
                    if (SaleOrderDetail.Discounts.Any(o => o.DiscountId == discount.DiscountId))
                    {
                        SaleOrderDetail.Discounts[0] = discount;
                        SaleOrderDetail.NetAmount = SaleOrderDetail.DiscountInAmount > 0 ? Convert.ToDecimal(SaleOrderDetail.GrossAmount - SaleOrderDetail.DiscountInAmount) : SaleOrderDetail.GrossAmount;
                    }
                    if (!SaleOrderDetail.Discounts.Any(o => o.DiscountId == discount.DiscountId))
                        SaleOrderDetail.Discounts.Add(discount);
                }
            }
            // A price discount cannot coexist with others, so the list is cleared and only this
            // entry remains; net becomes price × quantity, e.g. 40 × 3 = 120.
            if (SaleOrderDetail.discountType == "dp" && SaleOrderDetail.DiscountInPrice > 0)
            {
                SaleOrderDetail.Discounts.Clear();
                discount.DiscountInPrice = SaleOrderDetail.DiscountInPrice;
                discount.discountType = Enumerations.DiscountType.Price;
                discount.DiscountAmount = (Convert.ToDecimal(SaleOrderDetail.DiscountInPrice)) * (SaleOrderDetail.Quantity ?? 0);
                discount.Sort = 0;
                discount.Discount = DiscountList.Find(x => x.IsDefault == true);
                discount.DiscountId = discount.Discount.Id;
                discount.DiscountInAmount = null;
                discount.DiscountInPercent = null;
                discount.AppliedOn = DiscountAppliedOn.GrossAmount;
                SaleOrderDetail.Discounts.Add(discount);
                SaleOrderDetail.NetAmount = SaleOrderDetail.DiscountInPrice > 0 ? (Convert.ToDecimal(SaleOrderDetail.DiscountInPrice)) * (SaleOrderDetail.Quantity ?? 0) : SaleOrderDetail.GrossAmount;
            }
            // The three blocks below undo a single discount when its textbox field has been set
            // back to zero in the current mode.
            if (SaleOrderDetail.discountType == "%" && SaleOrderDetail.DiscountInPercent == 0 && SaleOrderDetail.Discounts.Count == 1)
            {
                var discount1 = SaleOrderDetail.Discounts[0];
                SaleOrderDetail.Discounts.Remove(discount1);
                IsDiscountButtonEnable = false;
                DiscButtonTextColor = "Black";
                SaleOrderDetail.NetAmount = (SaleOrderDetail.Quantity ?? 0) * (SaleOrderDetail.Price ?? 0);
            }
            if (SaleOrderDetail.discountType == "amt" && SaleOrderDetail.DiscountInAmount == 0 && SaleOrderDetail.Discounts.Count == 1)
            {
                var discount1 = SaleOrderDetail.Discounts[0];
                SaleOrderDetail.Discounts.Remove(discount1);
                IsDiscountButtonEnable = false;
                DiscButtonTextColor = "Black";
                SaleOrderDetail.NetAmount = (SaleOrderDetail.Quantity ?? 0) * (SaleOrderDetail.Price ?? 0);
            }
            if (SaleOrderDetail.discountType == "dp" && SaleOrderDetail.DiscountInPrice == 0 && SaleOrderDetail.Discounts.Count == 1)
            {
                var discount1 = SaleOrderDetail.Discounts[0];
                SaleOrderDetail.Discounts.Remove(discount1);
                IsDiscountButtonEnable = false;
                DiscButtonTextColor = "Black";
                SaleOrderDetail.NetAmount = (SaleOrderDetail.Quantity ?? 0) * (SaleOrderDetail.Price ?? 0);
            }
        }
        public ICommand SwipeCommand => new Command<SwipingEventArgs>(OnSwipe);
        /// <summary>
        /// Stores the swiped row position for OnDeleteDiscount; a null event resets it to -1 so
        /// deletion does nothing.
        /// </summary>
        void OnSwipe(SwipingEventArgs e)
        {
            if (e != null)
                ItemIndex = e.ItemIndex;
            else
                ItemIndex = -1;
        }
        public ICommand DeleteCommand => new Command<object>(OnDeleteDiscount);
        /// <summary>
        /// Removes the swiped discount by position. Removing a price discount wipes the whole list;
        /// otherwise the first remaining entry is copied back into the textbox fields and its mode
        /// is applied, then the visibility flags and net amount are refreshed.
        /// </summary>
        void OnDeleteDiscount(object obj)
        {
            if (ItemIndex != -1)
            {
                // ItemIndex is a position here, as set by OnSwipe; the tax swipe stores a TaxId in
                // the same property.
                SaleOrderDetailDiscount toDeletedSaleOrderDetailDiscount = SaleOrderDetail.Discounts.ElementAt(ItemIndex);
                if (toDeletedSaleOrderDetailDiscount != null)
                {
                    using (var dlg = _dialogService.Loading("Loading"))
                    {
                        dlg.Show();
                        IsBusy = true;
                        SaleOrderDetail.Discounts.Remove(toDeletedSaleOrderDetailDiscount);
                        if (toDeletedSaleOrderDetailDiscount.discountType == Enumerations.DiscountType.Price)
                        {
                            SaleOrderDetail.DiscountInPrice = 0;
                            SaleOrderDetail.Discounts.Clear();
                        }
                        SaleOrderDetail.Discounts = SaleOrderDetail.Discounts ?? new ObservableCollection<SaleOrderDetailDiscount>();
                        if (SaleOrderDetail.Discounts.Count > 0)
                        {
                            Height = SetHieghtRequest(SaleOrderDetail.Discounts.Count);
                            // The first remaining discount becomes the one shown in the inline
                            // textbox, so its values and mode replace whatever the deleted entry
                            // had there.
                            var toUpdatedSaleOrderDetailDiscount = SaleOrderDetail.Discounts.ElementAt(0);
                            SaleOrderDetail.DiscountInPercent = toUpdatedSaleOrderDetailDiscount.DiscountInPercent;
                            SaleOrderDetail.DiscountInAmount = toUpdatedSaleOrderDetailDiscount.DiscountInAmount;
                            SaleOrderDetail.DiscountInPrice = toUpdatedSaleOrderDetailDiscount.DiscountInPrice;
                            if (toUpdatedSaleOrderDetailDiscount.discountType == Enumerations.DiscountType.Amount)
                            {
                                SaleOrderDetail.discountType = "amt";
                                DiscountType();
                            }
                            if (toUpdatedSaleOrderDetailDiscount.discountType == Enumerations.DiscountType.Percent)
                            {
                                SaleOrderDetail.discountType = "%";
                                DiscountType();
                            }
                            if (toUpdatedSaleOrderDetailDiscount.discountType == Enumerations.DiscountType.Price)
                            {
                                SaleOrderDetail.discountType = "dp";
                                DiscountType();
                            }
                        }
                        // One entry is shown in the inline box, none resets the fields and hides
                        // the list; more than one stays as a list.
                        if (SaleOrderDetail.Discounts.Count == 1)
                        {
                            IsDiscountBoxVisible = true;
                            IsDiscountListVisible = false;
                        }
                        if (SaleOrderDetail.Discounts.Count == 0)
                        {
                            SaleOrderDetail.DiscountInPercent = 0;
                            SaleOrderDetail.DiscountInAmount = 0;
                            Height = 0;
                            IsDiscountButtonEnable = false;
                            DiscButtonTextColor = "Black";
                            IsDiscountBoxVisible = true;
                        }
                        CalculateNetAmount();
                        _dialogService.ShowToast("Discount deleted.");
                        IsBusy = false;
                        dlg.Hide();
                    }
                }
            }
        }
        public ICommand DiscountTypeChangeCommand => new Command<ComboBoxSelectionChangedEventArgs>(OnDiscountTypeChange);
        /// <summary>
        /// Switches the discount input shown for "%", "amt" or anything else (price), zeroing the
        /// other inputs. Runs only when Flags is 0; the first event while Flags is 1 only opens the
        /// gate.
        /// </summary>
        void OnDiscountTypeChange(ComboBoxSelectionChangedEventArgs e)
        {
            if (Flags == 0)
            {
                if (e.Value == "%")
                {
                    SaleOrderDetail.DiscountInAmount = 0;
                    SaleOrderDetail.DiscountInPrice = 0;
                    ShowDiscountRate = true;
                    ShowDiscountAmount = false;
                    ShowDiscountPrice = false;
                }
                else if (e.Value == "amt")
                {
                    SaleOrderDetail.DiscountInPercent = 0;
                    SaleOrderDetail.DiscountInPrice = 0;
                    SaleOrderDetail.DiscountAmount = 0;
                    ShowDiscountRate = false;
                    ShowDiscountAmount = true;
                    ShowDiscountPrice = false;
                }
                else
                {
                    SaleOrderDetail.DiscountInPercent = 0;
                    SaleOrderDetail.DiscountInAmount = 0;
                    SaleOrderDetail.DiscountAmount = 0;
                    ShowDiscountRate = false;
                    ShowDiscountAmount = false;
                    ShowDiscountPrice = true;
                }
                // With list discounts present, net is rebuilt from the amounts collected in the
                // last CalculateNetAmount pass, e.g. 3 × 50 - 35 = 115.
                if (SaleOrderDetail.Discounts != null && SaleOrderDetail.Discounts.Count > 0)
                {
                    var totalDiscount = discountAmt.Sum();
                    SaleOrderDetail.NetAmount = ((SaleOrderDetail.Quantity ?? 0) * (SaleOrderDetail.Price ?? 0)) - totalDiscount;
                }
                // The combo's value string becomes the mode that CalculateNetAmount and
                // getDiscountFromTextbox compare against.
                SaleOrderDetail.discountType = (string)e.Value;
            }
            if (Flags == 1)
                Flags = 0;
        }
        public ICommand OnAddDiscountCommand => new Command(OnAddDiscount);
        /// <summary>
        /// Opens the multiple-discount page with the line's id, gross, quantity, price and
        /// remaining percent and amount, then waits for its AddMultipleDiscount message. The busy
        /// flag and loader are cleared right after subscribing, not when the message arrives.
        /// </summary>
        async void OnAddDiscount(object obj)
        {
            using (var dlg = _dialogService.Loading("Loading"))
            {
                dlg.Show();
                IsBusy = true;
                var tuple = new Tuple<string, int, decimal, decimal?, decimal?, decimal?, decimal?>("SaleOrderDetail", SaleOrderDetail.Id, SaleOrderDetail.GrossAmount, SaleOrderDetail.Quantity, SaleOrderDetail.Price, TotalDiscountInPercent, TotalDiscountInAmount);
                await _navigationService.NavigateToAsync<MultipleDiscountViewModel>(tuple);
                // The handler unsubscribes first so one message is handled once, navigates back,
                // then rebuilds Discounts from the selected entries and recalculates the net
                // amount.
                MessagingCenter.Subscribe<MultipleDiscountViewModel, MultipleDiscount>(this, MessagingConstants.AddMultipleDiscount, async (sender, arg) =>
                {
                    int percentDivisor = 100;
                    MessagingCenter.Unsubscribe<MultipleDiscountViewModel, MultipleDiscount>(this, MessagingConstants.AddMultipleDiscount);
                    await _navigationService.NavigateBackAsync();
                    if (arg.SelectedDiscounts.Count != 0)
                    {
                        if (arg.SelectedDiscounts.Count > 0)
                        {
                            SaleOrderDetailDiscount discount = null;
                            // Height is sized for the incoming selections, e.g. three discounts
                            // give 160.
                            Height = (arg.SelectedDiscounts.Count + 1) * 40;
                            foreach (DiscountModel discountModel in arg.SelectedDiscounts)
                            {
                                discount = new SaleOrderDetailDiscount();
                                discount.SaleOrderDetailId = SaleOrderDetail.Id;
                                if (discountModel.DiscountInPercent > 0)
                                {
                                    discount.DiscountInPercent = discountModel.DiscountInPercent;
                                    discount.discountType = Enumerations.DiscountType.Percent;
                                    var result = (discountModel.DiscountInPercent / percentDivisor);
                                    discount.DiscountAmount = SaleOrderDetail.GrossAmount * (result ?? 0);
                                    discount.Sort = 0;
                                    discount.Discount = discountModel.Discount;
                                    discount.DiscountId = discountModel.Discount.Id;
                                    discount.DiscountInAmount = null;
                                    discount.DiscountInPrice = null;
                                    discount.AppliedOn = DiscountAppliedOn.GrossAmount;
                                }
                                if (discountModel.DiscountInAmount > 0)
                                {
                                    discount.DiscountInAmount = discountModel.DiscountInAmount;
                                    discount.discountType = Enumerations.DiscountType.Amount;
                                    discount.DiscountAmount = Convert.ToDecimal(discountModel.DiscountInAmount);
                                    discount.Sort = 0;
                                    discount.Discount = discountModel.Discount;
                                    discount.DiscountId = discountModel.Discount.Id;
                                    discount.DiscountInPercent = null;
                                    discount.DiscountInPrice = null;
                                    discount.AppliedOn = DiscountAppliedOn.GrossAmount;
                                }
                                // A price discount clears the list, switches the inline box to
                                // "dp" mode and becomes the only entry, as in
                                // getDiscountFromTextbox.
                                if (discountModel.DiscountInPrice > 0)
                                {
                                    SaleOrderDetail.Discounts.Clear();
                                    SaleOrderDetail.DiscountInPercent = 0;
                                    SaleOrderDetail.DiscountInAmount = 0;
                                    SaleOrderDetail.DiscountInPrice = discountModel.DiscountInPrice;
                                    SaleOrderDetail.discountType = "dp";
                                    discount = new SaleOrderDetailDiscount();
                                    discount.SaleOrderDetailId = SaleOrderDetail.Id;
                                    discount.DiscountInPrice = discountModel.DiscountInPrice;
                                    discount.DiscountAmount = (Convert.ToDecimal(discountModel.DiscountInPrice)) * (SaleOrderDetail.Quantity ?? 0);
                                    discount.Sort = 0;
                                    discount.discountType = Enumerations.DiscountType.Price;
                                    discount.Discount = discountModel.Discount;
                                    discount.DiscountId = discountModel.Discount.Id;
                                    discount.DiscountInAmount = null;
                                    discount.DiscountInPercent = null;
                                    discount.AppliedOn = DiscountAppliedOn.GrossAmount;
                                    IsDiscountBoxVisible = true;
                                    SaleOrderDetail.Discounts.Add(discount);
                                }
                                // For percent and amount selections the textbox discount is merged
                                // first; if a price entry is present it is overwritten at index 0
                                // by this selection, otherwise the selection is appended.
                                if (discountModel.discountType != Enumerations.DiscountType.Price)
                                {
                                    getDiscountFromTextbox();
                                    if (SaleOrderDetail.Discounts.Any(x => x.discountType == Enumerations.DiscountType.Price))
                                    {
                                        SaleOrderDetail.Discounts[0] = discount;
                                        SaleOrderDetail.DiscountInPercent = discount.DiscountInPercent;
                                        SaleOrderDetail.DiscountInAmount = discount.DiscountInAmount;
                                        DiscountType();
                                    }
                                    else
                                        SaleOrderDetail.Discounts.Add(discount);
                                }
                                // After each selection the inline box is used for a single entry
                                // and the list for more than one.
                                if (SaleOrderDetail.Discounts.Count == 1)
                                {
                                    IsDiscountListVisible = false;
                                    IsDiscountBoxVisible = true;
                                    DiscountType();
                                }
                                if (SaleOrderDetail.Discounts.Count > 1)
                                {
                                    IsDiscountBoxVisible = false;
                                    IsDiscountListVisible = true;
                                }
                            }
                            CalculateNetAmount();
                        }
                        else
                        {
                            Height = 0;
                        }
                    }
                });
                IsBusy = false;
                dlg.Hide();
            }
        }
        /// <summary>
        /// An empty value clears the selected tax; otherwise the tax amount is a rate percentage of
        /// net, e.g. net 135 at rate 5 gives 6.75.
        /// </summary>
        void OnTaxChange(ComboBoxSelectionChangedEventArgs e)
        {
            if (e.Value == "")
            {
                SelectedTax = null;
            }
            else
            {
                SaleOrderDetail.TaxAmount = (SaleOrderDetail.NetAmount / 100) * SelectedTax.Rate.Value;
            }
        }
        void OnDetailAGroupChange(ComboBoxSelectionChangedEventArgs e)
        {
            if (e.Value == "")
            {
                SelectedDetailGroupA = null;
            }
        }
        void OnDetailBGroupChange(ComboBoxSelectionChangedEventArgs e)
        {
            if (e.Value == "")
            {
                SelectedDetailGroupB = null;
            }
        }
        /// <summary>
        /// Leaves the form without publishing anything, so edits made to the passed-in detail
        /// object remain on it.
        /// </summary>
        async void OnCancelSaleOrderDetail()
        {
            using (var dlg = _dialogService.Loading("Loading"))
                await _navigationService.NavigateBackAsync();
        }
        /// <summary>
        /// Validates the line; on success it gives the line a GUID once, so saving the same line
        /// again keeps its identity, folds the textbox discount into Discounts, totals the discount
        /// amounts and sends the detail on UpdateSaleOrderDetailList. Navigation back is left to
        /// whoever handles that message.
        /// </summary>
        void OnSaveSaleOrderDetail()
        {
            var dlg = _dialogService.Loading("Loading");
            dlg.Show();
            IsBusy = true;
            if (SaleOrderDetail.ValidateProperties())
            {
                IsBusy = false;
                SaleOrderDetail.BorderColor = "Transparent";
                SaleOrderDetail.DisplayError = false;
                if (!saleOrderDetail.SaleOrderDetialGUID.HasValue)
                    saleOrderDetail.SaleOrderDetialGUID = Guid.NewGuid();
                getDiscountFromTextbox();
                SaleOrderDetail.DiscountAmount = SaleOrderDetail.Discounts.Count > 0 ? SaleOrderDetail.Discounts.Sum(d => (d.DiscountAmount ?? 0)) : 0;
                MessagingCenter.Send<SaleOrderDetailFormViewModel, SaleOrderDetail>(this, MessagingConstants.UpdateSaleOrderDetailList, saleOrderDetail);
                dlg.Hide();
            }
            else
                dlg.Hide();
        }
        #endregion
        #region AddTaxes
        public ICommand TaxSelectionCommand => new Command<ComboBoxSelectionChangedEventArgs>(OnTaxSelectionChange);
        /// <summary>
        /// Clearing the tax combo clears the selection, which leaves the validation label to
        /// OnAddSaleTaxes.
        /// </summary>
        async void OnTaxSelectionChange(ComboBoxSelectionChangedEventArgs e)
        {
            if (e.Value == "")
            {
                SelectedSaleTax = null;
            }
        }
        public ICommand AppliedOnSelectionCommand => new Command<ComboBoxSelectionChangedEventArgs>(OnAppliedOnSelectionChange);
        async void OnAppliedOnSelectionChange(ComboBoxSelectionChangedEventArgs e)
        {
            if (e.Value == "")
            {
                SelectedTaxAppliedOn = null;
            }
        }
        public ICommand OnAddSaleTaxPopupCommand => new Command(OnAddSaleTaxPopup);
        /// <summary>
        /// Expects the command parameter to be the SfPopupLayout; the list of addable taxes is
        /// refreshed before the popup is shown.
        /// </summary>
        async void OnAddSaleTaxPopup(object obj)
        {
            Acr.UserDialogs.IProgressDialog dialog = _dialogService.Loading("Loading");
            dialog.Show();
            IsBusy = true;
            SfPopupLayout sfPopupLayout = obj as SfPopupLayout;
            TaxesPopupTitle = "Sale Taxes";
            await salesTaxList();
            sfPopupLayout.ClosePopupOnBackButtonPressed = true;
            sfPopupLayout.Show(false);
            dialog.Hide();
            IsBusy = false;
        }
        public ICommand AddSaleTaxesCommand => new Command(OnAddSaleTaxes);
        /// <summary>
        /// Adds the chosen tax with the chosen "applied on" mode. A compound tax gets the next Sort
        /// after the existing compound ones, e.g. two existing give 2; others get 0. The list is
        /// then renumbered and the picker refreshed so the added tax is no longer offered.
        /// </summary>
        async void OnAddSaleTaxes()
        {
            if (SelectedSaleTax == null)
                TaxLabelToggle = true;
            if (SelectedTaxAppliedOn == null)
                TaxAppliedLabelToggle = true;
            if (SelectedSaleTax != null && SelectedTaxAppliedOn != null)
            {
                TaxLabelToggle = false;
                TaxAppliedLabelToggle = false;
                Acr.UserDialogs.IProgressDialog dialog = _dialogService.Loading("Loading");
                dialog.Show();
                IsBusy = true;
                if (SelectedSaleTax != null && SelectedTaxAppliedOn != null)
                {
                    SaleOrderDetail.Taxes = SaleOrderDetail.Taxes ?? new ObservableCollection<SaleOrderDetailTax>();
                    SaleOrderDetail.Taxes.Add(new SaleOrderDetailTax() { TaxId = SelectedSaleTax.Id, Tax = SelectedSaleTax, TaxRate = SelectedSaleTax.Rate, TaxAmount = 0, AppliedOn = (SaleTaxAppliedOn)SelectedTaxAppliedOn.Value, Sort = (SaleTaxAppliedOn)SelectedTaxAppliedOn.Value == SaleTaxAppliedOn.Compound ? SaleOrderDetail.Taxes.Count(x => x.AppliedOn == SaleTaxAppliedOn.Compound) : 0 });
                    ReSortSaleTaxCompound();
                    await salesTaxList();
                }
                dialog.Hide();
                IsBusy = false;
            }
        }
        public ICommand SaleTaxDeleteCommand => new Command<object>(OnSaleTaxDelete);
        /// <summary>
        /// Deletes by TaxId taken from ItemIndex as stored by OnSaleTaxSwipe, then refreshes the
        /// picker so the removed tax can be chosen again. SingleOrDefault throws if two entries
        /// share a TaxId, which the picker avoids by never offering a tax already on the line.
        /// </summary>
        async void OnSaleTaxDelete(object obj)
        {
            if (ItemIndex != -1)
            {
                SaleOrderDetailTax toDeletedSaleOrderDetailTax = SaleOrderDetail.Taxes.SingleOrDefault(x => x.TaxId == ItemIndex);
                if (toDeletedSaleOrderDetailTax != null)
                {
                    using (var dlg = _dialogService.Loading("Loading"))
                    {
                        dlg.Show();
                        IsBusy = true;
                        SaleOrderDetail.Taxes.Remove(toDeletedSaleOrderDetailTax);
                        SaleOrderDetail.Taxes = SaleOrderDetail.Taxes ?? new ObservableCollection<SaleOrderDetailTax>();
                        await salesTaxList();
                        IsBusy = false;
                        dlg.Hide();
                    }
                }
            }
        }
        public ICommand SaleTaxSortCommand => new Command<object>(OnSaleTaxSort);
        /// <summary>
        /// Moves a compound tax one step by swapping Sort with its neighbour: "sortup.png" swaps
        /// with Sort - 1, "sortdown.png" with Sort + 1. Example: compound sorts 0, 1, 2 and up on 2
        /// make the old 1 become 2 and the record 1. Nothing moves with fewer than two compound
        /// taxes.
        /// </summary>
        async void OnSaleTaxSort(object obj)
        {
            if (ItemIndex != -1)
            {
                SaleOrderDetailTax sortRecord = SaleOrderDetail.Taxes.SingleOrDefault(x => x.TaxId == ItemIndex);
                if (sortRecord != null && !string.IsNullOrEmpty(sortRecord.SortIcon) && sortRecord.SortIcon.Trim().Length > 0)
                {
                    if (SaleOrderDetail.Taxes.Count(x => x.AppliedOn == SaleTaxAppliedOn.Compound) > 1)
                    {
                        if (sortRecord.SortIcon == "sortup.png")
                        {
                            SaleOrderDetail.Taxes.FirstOrDefault(t => t.Sort == sortRecord.Sort - 1 && t.AppliedOn == SaleTaxAppliedOn.Compound).Sort = sortRecord.Sort;
                            sortRecord.Sort = sortRecord.Sort - 1;
                        }
                        else if (sortRecord.SortIcon == "sortdown.png")
                        {
                            SaleOrderDetail.Taxes.FirstOrDefault(t => t.Sort == sortRecord.Sort + 1 && t.AppliedOn == SaleTaxAppliedOn.Compound).Sort = sortRecord.Sort;
                            sortRecord.Sort = sortRecord.Sort + 1;
                        }
                        // The icon is set for the new position and then ReSortSaleTaxCompound
                        // renumbers everything, so the first compound tax always gets the down
                        // icon and the rest the up icon.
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
        async void OnSaleTaxSwipe(SwipingEventArgs e)
        {
            if (e != null)
                ItemIndex = ((SaleOrderDetailTax)e.ItemData).TaxId;
            else
                ItemIndex = -1;
        }
        /// <summary>
        /// Rebuilds the tax picker from the sale taxes service, leaving out every tax already on
        /// the line. Selected tax and "applied on" default to the first entries; the add section is
        /// hidden when nothing is left to add.
        /// </summary>
        private async Task salesTaxList()
        {
            SaleOrderDetail.Taxes = SaleOrderDetail.Taxes ?? new ObservableCollection<SaleOrderDetailTax>();
            var result = await _taxService.GetTaxesInForSale();
            ObservableCollection<Tax> taxes = result?.ModelList?.ToObservableCollection() ?? new ObservableCollection<Tax>();
            foreach (SaleOrderDetailTax item in SaleOrderDetail.Taxes)
            {
                taxes = taxes.Where(x => x.Id != item.TaxId).ToObservableCollection();
            }
            TaxList = TaxList ?? new ObservableCollection<Tax>();
            TaxList = taxes;
            if (TaxList.Count == 0)
                ShowAddTaxes = false;
            else
            {
                ShowAddTaxes = true;
                // Setting null before the first entry makes the setter see a change even when the
                // same tax comes first again.
                SelectedSaleTax = null;
                SelectedSaleTax = TaxList.FirstOrDefault();
            }
            if (TaxAppliedOnList == null)
                TaxAppliedOnList = new List<EnumItem>();
            TaxAppliedOnList.Clear();
            // The "applied on" choices are the SaleTaxAppliedOn enum items, replacing the previous
            // list.
            TaxAppliedOnList = EnumHelper.GetItems<SaleTaxAppliedOn>().ToList();
            if (TaxAppliedOnList.Count >= 1)
                SelectedTaxAppliedOn = TaxAppliedOnList.FirstOrDefault();
            ReSortSaleTaxCompound();
        }
        /// <summary>
        /// Orders taxes by AppliedOn then Sort and renumbers only compound taxes 0, 1, 2… so gaps
        /// left by deletes or moves close. Taxes is replaced by the sorted collection, so bindings
        /// receive a new collection instance.
        /// </summary>
        private void ReSortSaleTaxCompound()
        {
            ObservableCollection<SaleOrderDetailTax> SortedTaxes = SaleOrderDetail.Taxes.OrderBy(e => e.AppliedOn).ThenBy(e => e.Sort).ToObservableCollection();
            int sort = 0;
            foreach (SaleOrderDetailTax st in SortedTaxes.Where(t => t.AppliedOn == SaleTaxAppliedOn.Compound).OrderBy(e => e.AppliedOn).ThenBy(e => e.Sort))
            {
                st.SortIcon = sort == 0 ? "sortdown.png" : "sortup.png";
                st.Sort = sort++;
            }
            SaleOrderDetail.Taxes = SortedTaxes;
            TaxTitleChange();
        }
        /// <summary>
        /// Labels and colours the tax button by whether the line carries any tax, and guarantees
        /// Taxes is non-null for callers.
        /// </summary>
        private void TaxTitleChange()
        {
            SaleOrderDetail.Taxes = SaleOrderDetail.Taxes ?? new ObservableCollection<SaleOrderDetailTax>();
            if (SaleOrderDetail.Taxes != null && SaleOrderDetail.Taxes.Count > 0)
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

        /// <summary>
        /// Expects a tuple of detail (null for a new line), exchange rate, currency id and customer
        /// id. New lines start in percent discount mode; existing ones are loaded into the form
        /// with their product, groups and first discount shown, and their amounts recalculated.
        /// Flag and Flags are opened at the end so selection events raised while filling the form
        /// are ignored.
        /// </summary>
        public async override Task InitializeAsync(object data)
        {
            var tuple = (Tuple<SaleOrderDetail, decimal?, int, int?>)data;
            using (var dlg = _dialogService.Loading("Loading"))
            {
                PageTitle = "Add Product Detail";
                TaxTitle = "Add Tax";
                TaxButtonColor = "#4cc4ff";
                DiscButtonTextColor = "Black";
                IsDiscountBoxVisible = true;
                IsDiscountButtonEnable = false;
                IsDiscountListVisible = false;
                FractionalUnitDecimalConverter.FractionalUnit = false;
                ProductList = (await _productService.GetProductForSale(null))?.ModelList.ToObservableCollection();
                if (tuple.Item2 != null)
                    TempExchangeRate = tuple.Item2;
                if (tuple.Item4 != null)
                    TempCustomerId = tuple.Item4;
                // A currency id of 0 or less is ignored, leaving TempCurrencyId at its default.
                if (tuple.Item3 > 0)
                    TempCurrencyId = tuple.Item3;
                if (tuple.Item1 == null)
                {
                    SaleOrderDetail.discountType = "%";
                    ShowDiscountRate = true;
                    ShowDiscountAmount = false;
                    ShowDiscountPrice = false;
                    DiscountIndexNo = "0";
                }
                // Group lists are only fetched when the group feature flags from the base class
                // are on, and the edit branch below checks the same flags before selecting from
                // them.
                if (DetailGroupAEnable)
                {
                    var result = await _detailAGroupService.GetAllDetailAGroup();
                    DetailGroupAList = result?.ModelList;
                }
                if (DetailGroupBEnable)
                {
                    var result = await _detailBGroupService.GetAllDetailBGroup();
                    DetailGroupBList = result?.ModelList;
                }
                var discountsResult = await _discountService.GetAllDiscounts();
                DiscountList = discountsResult?.ModelList;
                var taxesListResult = await _taxService.GetTaxesInForSale();
                TaxList = taxesListResult?.ModelList?.ToObservableCollection();

                if (tuple.Item1 != null)
                {
                    PageTitle = "Edit Product Detail";
                    SaleOrderDetail = tuple.Item1;
                    // A product missing from the sale product list is added from the detail itself
                    // so the autocomplete can show it as selected.
                    if (ProductList != null && !ProductList.Any(a => a.Id == SaleOrderDetail.ProductId))
                        ProductList.Add(SaleOrderDetail.Product);
                    SelectedProduct = ProductList?.FirstOrDefault(a => a.Id == SaleOrderDetail?.ProductId);
                    MySymbol = SelectedProduct.Symbol;
                    if (SaleOrderDetail?.Product != null && SaleOrderDetail.Product.FractionalUnit)
                        FractionalUnitDecimalConverter.FractionalUnit = SaleOrderDetail.Product.FractionalUnit;
                    if (SaleOrderDetail?.DetailBGroupId != null && DetailGroupBEnable)
                        SelectedDetailGroupB = DetailGroupBList.Find(a => a.Id == SaleOrderDetail?.DetailBGroupId);
                    if (SaleOrderDetail?.DetailAGroupId != null && DetailGroupAEnable)
                        SelectedDetailGroupA = DetailGroupAList.Find(a => a.Id == SaleOrderDetail?.DetailAGroupId);
                    // More than one discount is shown as a list instead of the inline box.
                    if (SaleOrderDetail?.Discounts.Count > 1)
                    {
                        IsDiscountListVisible = true;
                        IsDiscountBoxVisible = false;
                    }
                    if (SaleOrderDetail.Discounts != null && SaleOrderDetail.Discounts.Count > 0)
                    {
                        #region check condition if iscountbutton is enable or disable
                        IsDiscountButtonEnable = true;
                        DiscButtonTextColor = "White";
                        #endregion
                        // The first discount feeds the inline textbox fields; a price entry keeps
                        // its mode through DiscountInPrice, which DiscountType picks up below.
                        var existingdiscount = SaleOrderDetail.Discounts.FirstOrDefault();
                        SaleOrderDetail.DiscountInPercent = existingdiscount?.DiscountInPercent;
                        SaleOrderDetail.DiscountInAmount = existingdiscount?.DiscountInAmount;
                        SaleOrderDetail.DiscountInPrice = existingdiscount?.DiscountInPrice;
                        if(existingdiscount != null && existingdiscount.discountType == Enumerations.DiscountType.Percent)
                            SaleOrderDetail.discountType = "%";
                        if (existingdiscount?.discountType == Enumerations.DiscountType.Amount)
                            SaleOrderDetail.discountType = "amt";
                    }
                    DiscountType();
                    CalculateNetAmount();
                }
                TaxTitleChange();
                Flag = 0;
                Flags = 0;
            }
        }
        /// <summary>
        /// Picks the discount mode and its combo index ("0" percent, "1" amount, "2" price) from
        /// the detail's fields. With a discount total above 0 the later checks override earlier
        /// ones, so price beats amount beats percent; otherwise price then amount is checked,
        /// falling back to percent.
        /// </summary>
        void DiscountType()
        {
            if (SaleOrderDetail.DiscountAmount > 0)
            {
                if (SaleOrderDetail.DiscountInPercent > 0)
                {
                    DiscountIndexNo = "0";
                    SaleOrderDetail.discountType = "%";
                    ShowDiscountRate = true;
                    ShowDiscountAmount = false;
                    ShowDiscountPrice = false;
                }
                if (SaleOrderDetail.DiscountInAmount > 0)
                {
                    DiscountIndexNo = "1";
                    SaleOrderDetail.discountType = "amt";
                    ShowDiscountRate = false;
                    ShowDiscountAmount = true;
                    ShowDiscountPrice = false;
                }
                if (SaleOrderDetail.DiscountInPrice > 0)
                {
                    DiscountIndexNo = "2";
                    SaleOrderDetail.discountType = "dp";
                    ShowDiscountRate = false;
                    ShowDiscountAmount = false;
                    ShowDiscountPrice = true;
                }
            }
            else
            {
                // Without a discount total, the first positive field wins and returns immediately;
                // e.g. DiscountInPrice 40 selects "dp" even if an amount is also set.
                if (SaleOrderDetail.DiscountInPrice != null)
                {
                    if (SaleOrderDetail.DiscountInPrice > 0)
                    {
                        DiscountIndexNo = "2";
                        SaleOrderDetail.discountType = "dp";
                        ShowDiscountRate = false;
                        ShowDiscountAmount = false;
                        ShowDiscountPrice = true;
                        return;
                    }
                }
                if (SaleOrderDetail.DiscountInAmount != null)
                {
                    if (SaleOrderDetail.DiscountInAmount > 0)
                    {
                        DiscountIndexNo = "1";
                        SaleOrderDetail.discountType = "amt";
                        ShowDiscountRate = false;
                        ShowDiscountAmount = true;
                        ShowDiscountPrice = false;
                        return;
                    }
                }
                // Default mode when no price or amount discount is set, matching the defaults of a
                // new line.
                DiscountIndexNo = "0";
                ShowDiscountRate = true;
                SaleOrderDetail.discountType = "%";
            }
        }
    }
}
