/*
 * Backs a form for adding or editing one sale-delivery line: the user picks a product, optional
 * detail groups and a batch, sees stock on hand, captures serial numbers and saves.
 * InitializeAsync must run first. It takes the line to edit (or null for a new one) plus a
 * warehouse id, loads the lookup lists and, in edit mode, restores the selections. The selection
 * setters write straight into the shared SaleDeliveryDetail, so the object sent on save already
 * carries the chosen ids and objects. Product and batch changes reload batches and call GetStock
 * for the stored warehouse. Save and serial capture hand data to other pages through
 * MessagingCenter.
 */
using Acr.UserDialogs;
using Syncfusion.SfAutoComplete.XForms;
using Syncfusion.XForms.ComboBox;
using LorroTix.Constants;
using LorroTix.Converters;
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

namespace LorroTix.ViewModels
{
    internal class SaleDeliveryDetailFormViewModel : ViewModelBase
    {
        private readonly IProjectService _projectService;
        private readonly IProductService _productService;
        private readonly IDetailAGroupService _detailAGroupService;
        private readonly IDetailBGroupService _detailBGroupService;
        private readonly IAccountService _accountService;
        private readonly ITaxesService _taxService;
        private readonly IBatchService _batchService;
        /// <summary>
        /// Set only by InitializeAsync, from the tuple's second item. Every batch lookup, stock
        /// query and serial-number page uses it, so it stays 0 until initialization has run.
        /// </summary>
        private int warehouseid = 0;
        private decimal qtyInHand;
        /// <summary>
        /// Stock of the selected product, batch and warehouse, as set by GetStock. It is reset to
        /// zero when the product or batch is cleared.
        /// </summary>
        public decimal QtyInHand
        {
            get => qtyInHand;
            set => SetProperty(ref qtyInHand, value);
        }


        private ObservableCollection<Product> productList;
        public ObservableCollection<Product> ProductList
        {
            get => productList;
            set => SetProperty(ref productList, value);
        }

        private Product selectedProduct;
        /// <summary>
        /// Setting this also writes the id and the object into SaleDeliveryDetail, so
        /// SaleDeliveryDetail must never be null here. Clearing the selection stores ProductId 0.
        /// </summary>
        public Product SelectedProduct
        {
            get => selectedProduct;
            set
            {
                SetProperty(ref selectedProduct, value);
                this.SaleDeliveryDetail.ProductId = selectedProduct != null ? selectedProduct.Id : 0;
                this.SaleDeliveryDetail.Product = selectedProduct;
            }
        }

        private List<DetailBGroup> detailGroupBList;
        public List<DetailBGroup> DetailGroupBList
        {
            get => detailGroupBList;
            set => SetProperty(ref detailGroupBList, value);
        }

        private DetailBGroup selectedDetailGroupB;
        /// <summary>
        /// Clearing this selection stores a null DetailBGroupId rather than 0, unlike the product
        /// id.
        /// </summary>
        public DetailBGroup SelectedDetailGroupB
        {
            get => selectedDetailGroupB;
            set
            {
                SetProperty(ref selectedDetailGroupB, value);
                this.SaleDeliveryDetail.DetailBGroupId = selectedDetailGroupB?.Id;
                this.SaleDeliveryDetail.DetailBGroup = selectedDetailGroupB;
            }
        }

        private SaleDeliveryDetail saleDeliveryDetail;
        public SaleDeliveryDetail SaleDeliveryDetail
        {
            get => saleDeliveryDetail;
            set => SetProperty(ref saleDeliveryDetail, value);
        }

        private List<DetailAGroup> detailGroupAList;
        public List<DetailAGroup> DetailGroupAList
        {
            get => detailGroupAList;
            set => SetProperty(ref detailGroupAList, value);
        }
        private DetailAGroup selectedDetailGroupA;
        /// <summary>
        /// Mirrors SelectedDetailGroupB: the id and the object are copied into SaleDeliveryDetail,
        /// and both become null when the selection is cleared.
        /// </summary>
        public DetailAGroup SelectedDetailGroupA
        {
            get => selectedDetailGroupA;
            set
            {
                SetProperty(ref selectedDetailGroupA, value);
                this.SaleDeliveryDetail.DetailAGroupId = selectedDetailGroupA?.Id;
                this.SaleDeliveryDetail.DetailAGroup = selectedDetailGroupA;
            }
        }

        private List<Batch> batchList;
        public List<Batch> BatchList
        {
            get => batchList;
            set => SetProperty(ref batchList, value);
        }

        private Batch selectedBatch;
        public Batch SelectedBatch
        {
            get => selectedBatch;
            set
            {
                SetProperty(ref selectedBatch, value);
                // Clearing the batch also clears BatchId and Batch on SaleDeliveryDetail.
                if (selectedBatch != null)
                {
                    this.SaleDeliveryDetail.BatchId = selectedBatch != null ? selectedBatch.Id : 0;
                    this.SaleDeliveryDetail.Batch = selectedBatch;
                }
                else
                {
                    this.SaleDeliveryDetail.BatchId = null;
                    this.SaleDeliveryDetail.Batch = null;
                }
            }
        }

        /// <summary>
        /// Starts at 1, and OnProductChange does nothing while it is 1 except reset it to 0.
        /// InitializeAsync sets it to 0 when it finishes, so only selection changes made after that
        /// reload batches and stock.
        /// </summary>
        public int Flag { get; set; } = 1;
        public SaleDeliveryDetailFormViewModel(IConnectionService connectionService,
                                                INavigationService navigationService,
                                                IProductService productService,
                                                IDialogService dialogService,
                                                ISettingsService settingService,
                                                IProjectService projectService,
                                                IDetailAGroupService detailAGroupService,
                                                IDetailBGroupService detailBGroupService,
                                                IBatchService batchService,
                                                IAccountService accountService,
                                                ITaxesService taxService) : base(connectionService,navigationService,dialogService,settingService)
        {
            // Created before anything else because every selection setter writes into this object.
            // In edit mode, InitializeAsync replaces it with the line passed in.
            this.SaleDeliveryDetail = new SaleDeliveryDetail();
            _projectService = projectService;
            _productService = productService;
            _detailAGroupService = detailAGroupService;
            _detailBGroupService = detailBGroupService;
            _taxService = taxService;
            _accountService = accountService;
            _batchService = batchService;
        }
        public ICommand SaveCommand => new Command(OnSaveSaleDeliveryDetail);

        public ICommand AddSerialNumberCommand => new Command<object>(OnAddSerialNumberCommand);
        /// <summary>
        /// Opens the serial-number page with a tuple of the current serials, the context tag
        /// "saledelivery", the line id, the quantity, the warehouse id and the product id. It then
        /// waits for that page's reply message.
        /// </summary>
        private async void OnAddSerialNumberCommand(object obj)
        {
            using (IProgressDialog dlg = _dialogService.Loading("Loading"))
            {
                dlg.Show();
                IsBusy = true;
                var viewModelData = new Tuple<String, String, int, decimal?, int?, int>(this.SaleDeliveryDetail.SerialNumber, "saledelivery", this.SaleDeliveryDetail.Id, this.SaleDeliveryDetail.Quantity, this.warehouseid, this.SaleDeliveryDetail.ProductId);
                await this._navigationService.NavigateToAsync<SerialNumberViewModel>(viewModelData);
                // Subscribes after navigation, so the loading dialog closes without waiting for
                // the reply. The handler unsubscribes itself first, so each command run takes at
                // most one reply.
                MessagingCenter.Subscribe<SerialNumberViewModel, SerialNumber>(this, MessagingConstants.ScanSerialNumbersforProduct, async (sender, arg) =>
                {
                    MessagingCenter.Unsubscribe<SerialNumberViewModel, SerialNumber>(this, MessagingConstants.ScanSerialNumbersforProduct);
                    await this._navigationService.NavigateBackAsync();
                    SaleDeliveryDetail.SerialNumber = arg.ProductSerialNumber;
                    // The button shows the complete color only when the scanned count equals the
                    // requested quantity. For example, 3 of 3 scanned is complete, while 2 of 3
                    // keeps the incomplete color.
                    if (arg.ScannedCount == arg.ScanQuantity)
                    {
                        SerialNumberButtonColor = "#2abf95";
                    }
                    else
                    {
                        SerialNumberButtonColor = "#fc0f03";
                    }
                });
                IsBusy = false;
                dlg.Hide();
            }
        }

        public ICommand CancelCommand => new Command(OnCancelSaleDeliveryDetail);

        public ICommand DetailAGroupChangeCommand => new Command<Syncfusion.XForms.ComboBox.SelectionChangedEventArgs>(OnDetailAGroupChange);

        public ICommand DetailBGroupChangeCommand => new Command<Syncfusion.XForms.ComboBox.SelectionChangedEventArgs>(OnDetailBGroupChange);

        private void OnDetailAGroupChange(Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            // An empty combo-box value means the user cleared the box, so the selection and,
            // through its setter, the group id on the line are cleared. Any other value is left to
            // the binding.
            if (e.Value == "")
            {
                SelectedDetailGroupA = null;
            }
        }

        public ICommand BatchChangeCommand => new Command<Syncfusion.XForms.ComboBox.SelectionChangedEventArgs>(OnBatchChange);
        private void OnBatchChange(Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            // A cleared batch also zeroes the stock shown, because stock is reported per batch and
            // the last figure would no longer apply.
            if (e.Value == "")
            {
                SelectedBatch = null;
                QtyInHand = decimal.Zero;
                return;
            }
            // Stock is asked for under the base packing id when the product has one, otherwise
            // under its own id, the same rule used in OnProductChange and InitializeAsync. The
            // call is not awaited, so this handler returns before QtyInHand updates.
            if (SelectedProduct!=null)
            {
                if (SelectedProduct.BasePackingId.HasValue)
                {
                    GetStock(this.SelectedProduct.BasePackingId.Value).ConfigureAwait(true);
                }
                else
                {
                    GetStock(this.SelectedProduct.Id).ConfigureAwait(true);
                }
            }
        }

        private void OnDetailBGroupChange(Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            if (e.Value == "")
            {
                SelectedDetailGroupB = null;
            }
        }

        private async void OnCancelSaleDeliveryDetail()
        {
            // Leaves the page without saving the line.
            using (var dlg = this._dialogService.Loading("Loading"))
            {
                await this._navigationService.NavigateBackAsync();
            }
        }

        private void OnSaveSaleDeliveryDetail()
        {
            IProgressDialog dlg = this._dialogService.Loading("Loading");
            dlg.Show();
            IsBusy = true;
            // On failure, the dialog is only hidden. Error display is left to the validation on
            // the detail itself.
            if (this.SaleDeliveryDetail.ValidateProperties())
            {
                IsBusy = false;
                SaleDeliveryDetail.BorderColor = "Transparent";
                SaleDeliveryDetail.DisplayError = false;

                // A new line gets a Guid once. An edited line keeps its existing one, so the
                // receiver of the message can tell an update from a new line.
                if (!saleDeliveryDetail.SaleDeliveryDetialGuid.HasValue)
                {
                    saleDeliveryDetail.SaleDeliveryDetialGuid = Guid.NewGuid();
                }

                // The page does not navigate back here. The detail is only broadcast to whatever
                // list page subscribed to this message.
                MessagingCenter.Send(this, Constants.MessagingConstants.UpdateSaleDeliveryDetailList, saleDeliveryDetail);
                dlg.Hide();
            }
            else
            {
                dlg.Hide();
            }
        }

        public ICommand ProductChangeCommand => new Command<Syncfusion.SfAutoComplete.XForms.SelectionChangedEventArgs>(OnProductChange);
        private async void OnProductChange(Syncfusion.SfAutoComplete.XForms.SelectionChangedEventArgs e)
        {
            Decimal defaultQuantity = 1;
            if (Flag == 0)
            {
                if (e.Value != "")
                {
                    if (((Product)e.Value).HasSerialNumber)
                    {
                        this.HasSerial = true;
                    }
                    // An existing positive quantity is kept. A zero or negative one becomes 1.
                    SaleDeliveryDetail.Quantity = SaleDeliveryDetail.Quantity > 0 ? SaleDeliveryDetail.Quantity : defaultQuantity;
                    this.MySymbol = ((Product)e.Value).Symbol;
                    // The description comes from SelectedProduct rather than e.Value, so it relies
                    // on the binding having already set SelectedProduct.
                    this.saleDeliveryDetail.Description = this.SelectedProduct.Description;
                    // FractionalUnit is a static setting, so it affects every binding that uses
                    // this converter, not just this form.
                    FractionalUnitDecimalConverter.FractionalUnit = ((Product)e.Value).FractionalUnit;
                    if (((Product)e.Value).HasBatch)
                    {
                        HasBatch = true;
                        if (((Product)e.Value).BasePackingId.HasValue)
                        {
                            // Batches are looked up by the base packing id when there is one,
                            // otherwise by the product id, within the stored warehouse.
                            var baton = await this._batchService.GetByProductWarehouse(this.warehouseid, ((Product)e.Value).BasePackingId.Value);
                            this.BatchList = baton?.ModelList;
                        }
                        else
                        {
                            var baton = await this._batchService.GetByProductWarehouse(this.warehouseid, ((Product)e.Value).Id);
                            this.BatchList = baton?.ModelList;
                        }
                        // The default batch is the one with the earliest expiry date not yet past.
                        // If every batch has expired, FirstOrDefault leaves SelectedBatch null.
                        if (this.BatchList != null && this.BatchList.Count > 0)
                            this.SelectedBatch = this.BatchList.OrderBy(x => x.ExpiryDate).Where(a => a.ExpiryDate >= DateTime.Now).FirstOrDefault();
                    }
                    else
                    {
                        HasBatch = false;
                        SelectedBatch = null;
                        BatchList = null;
                    }
                    // Runs after the batch is chosen, because GetStock reads SelectedBatch to
                    // build its query.
                    if (((Product)e.Value).BasePackingId.HasValue)
                    {
                        await this.GetStock(((Product)e.Value).BasePackingId.Value);
                    }
                    else
                    {
                        await this.GetStock(((Product)e.Value).Id);
                    }
                }
                else
                {
                    // An empty value means the product was cleared, so every product-dependent
                    // field is reset. This includes the static fractional-unit flag and a zero
                    // quantity.
                    SelectedProduct = null;
                    SelectedBatch = null;
                    HasSerial = false;
                    BatchList = null;
                    SaleDeliveryDetail.Quantity = decimal.Zero;
                    MySymbol = "";
                    QtyInHand = decimal.Zero;
                    HasBatch = false;
                    FractionalUnitDecimalConverter.FractionalUnit = false;
                }
            }
            if (Flag == 1)
            {
                Flag = 0;
            }
        }
        private async Task GetStock(int productid)
        {
            // With no batch selected, 0 is sent as the batch id rather than null.
            int? batchid = SelectedBatch == null ? 0 : SelectedBatch.Id;
            var porductstock = await _productService.GetProductStock(productid, this.warehouseid, batchid);
            // When the service returns no model, QtyInHand keeps its previous value.
            if (porductstock.Model != null)
            {
                // The stock quantity is converted by dividing by the product's conversion factor.
                // For example, 120 in hand with a factor of 12 shows 10. A zero or negative factor
                // leaves the quantity unscaled, which also avoids dividing by zero.
                if (this.SelectedProduct.ConversionFactor > decimal.Zero)
                {
                    this.QtyInHand = porductstock.Model.QuantityInHand / this.SelectedProduct.ConversionFactor;
                }
                else
                {
                    this.QtyInHand = porductstock.Model.QuantityInHand;
                }
            }
        }

        public ICommand ProductValueCommand => new Command<Syncfusion.SfAutoComplete.XForms.ValueChangedEventArgs>(OnProductValueChange);
        private async void OnProductValueChange(Syncfusion.SfAutoComplete.XForms.ValueChangedEventArgs e)
        {
            // Replaces the suggestion list with the service's search result for the typed text.
            // The list becomes null when the response or its model list is null.
            this.ProductList = (await this._productService.GetProductForSale(e?.Value))?.ModelList?.ToObservableCollection();
        }

        public override async Task InitializeAsync(object data)
        {
            // The data must be a Tuple of the line to edit (null for a new line) and a warehouse
            // id. The id must have a value, because .Value throws on null.
            var viewModelData = (Tuple<SaleDeliveryDetail, int?>)data;
            this.warehouseid = viewModelData.Item2.Value;
            using (var dlg = this._dialogService.Loading("Loading"))
            {
                this.PageTitle = "Add Product Detail";
                this.SerialNumberButtonColor = "#fc0f03";
                // Resets the static converter flag so a previous form's product setting does not
                // carry over into a new line.
                FractionalUnitDecimalConverter.FractionalUnit = false;
                //Products List
                this.ProductList = (await this._productService.GetProductForSale(null))?.ModelList.ToObservableCollection();


                // Group lists are loaded only when their groups are enabled. The edit-mode lookups
                // below check the same flags before searching these lists.
                if (this.DetailGroupAEnable)
                {
                    var detailAGrpResponse = await this._detailAGroupService.GetAllDetailAGroup();
                    this.DetailGroupAList = detailAGrpResponse?.ModelList;
                }
                if (this.DetailGroupBEnable)
                {
                    var detailBGrpResponse = await this._detailBGroupService.GetAllDetailBGroup();
                    this.DetailGroupBList = detailBGrpResponse?.ModelList;
                }

                // A non-null line means edit mode. The form adopts that object, so changes made
                // here act on the caller's instance.
                if (viewModelData.Item1 != null)
                {
                    this.PageTitle = "Edit Product Detail";
                    this.SaleDeliveryDetail = viewModelData.Item1;
                    HasBatch = false;
                    if (this.SaleDeliveryDetail?.Product != null && this.SaleDeliveryDetail.Product.FractionalUnit)
                    {
                        FractionalUnitDecimalConverter.FractionalUnit = this.SaleDeliveryDetail.Product.FractionalUnit;
                    }
                    if (this.SaleDeliveryDetail?.Product != null && this.SaleDeliveryDetail.Product.HasSerialNumber)
                    {
                        this.HasSerial = true;
                        if (!string.IsNullOrEmpty(this.SaleDeliveryDetail.SerialNumber))
                        {
                            // A quantity of 1 with any serial text counts as complete, since a
                            // single serial needs no separator.
                            if (this.SaleDeliveryDetail.Quantity == 1 && this.SaleDeliveryDetail.SerialNumber.Any())
                            {
                                SerialNumberButtonColor = "#2abf95";
                            }
                            // Several serials are stored joined by '|'. For example, "A|B|C"
                            // splits into 3 parts and is complete only when the quantity converts
                            // to 3. IndexOf > 0 ignores a string that starts with '|'.
                            if (this.SaleDeliveryDetail.SerialNumber.IndexOf("|") > 0)
                            {
                                var allSerial = this.SaleDeliveryDetail.SerialNumber.Split('|');
                                if (allSerial.Count() == Convert.ToInt32(this.SaleDeliveryDetail.Quantity))
                                {
                                    SerialNumberButtonColor = "#2abf95";
                                }
                            }
                        }
                        else
                        {
                            SerialNumberButtonColor = "#fc0f03";
                        }

                    }

                    // The stored group ids are matched against the freshly loaded lists. If no
                    // entry matches, FirstOrDefault gives null, and the setter then also clears
                    // the id on the line.
                    if (this.SaleDeliveryDetail?.DetailBGroupId != null && this.DetailGroupBEnable)
                    {
                        this.SelectedDetailGroupB = this.DetailGroupBList.Where(a => a.Id == this.SaleDeliveryDetail?.DetailBGroupId).FirstOrDefault();
                    }
                    if (this.SaleDeliveryDetail?.DetailAGroupId != null && this.DetailGroupAEnable)
                    {
                        this.SelectedDetailGroupA = this.DetailGroupAList.Where(a => a.Id == this.SaleDeliveryDetail?.DetailAGroupId).FirstOrDefault();
                    }

                    if (this.SaleDeliveryDetail?.Product != null && this.SaleDeliveryDetail.Product.HasBatch)
                    {
                        HasBatch = true;
                        if (this.SaleDeliveryDetail?.Product.BasePackingId != null)
                        {
                            var baton = await this._batchService.GetByProductWarehouse(this.warehouseid, this.SaleDeliveryDetail.Product.BasePackingId.Value);
                            this.BatchList = baton?.ModelList;
                        }
                        else
                        {
                            var baton = await this._batchService.GetByProductWarehouse(this.warehouseid, this.SaleDeliveryDetail.Product.Id);
                            this.BatchList = baton?.ModelList;
                        }
                        if (this.BatchList != null && this.BatchList.Count > 0)
                        {
                            // A saved batch id is restored as it is. Otherwise the
                            // earliest-expiring batch for the product is chosen, without the
                            // not-expired filter used in OnProductChange.
                            if (this.SaleDeliveryDetail?.BatchId != null)
                            {
                                this.SelectedBatch = this.BatchList.Where(a => a.Id == this.SaleDeliveryDetail?.BatchId).FirstOrDefault();
                            }
                            else
                                this.SelectedBatch = this.BatchList.OrderBy(x => x.ExpiryDate).Where(a => a.ProductId == this.SaleDeliveryDetail?.ProductId).FirstOrDefault();
                        }
                    }
                    // The loaded product list may not include the edited line's product. Adding it
                    // lets the lookup below find it, so SelectedProduct is restored.
                    if (!this.ProductList?.Any(a => a.Id == this.SaleDeliveryDetail?.ProductId) ?? false)
                    {
                        this.ProductList.Add(this.SaleDeliveryDetail?.Product);
                    }

                    // SelectedProduct must be set before GetStock, which reads its
                    // ConversionFactor. Its setter also writes the product back into the line.
                    this.SelectedProduct = this.ProductList?.Where(a => a.Id == this.SaleDeliveryDetail?.ProductId).FirstOrDefault();
                    // Uses the base packing id when present, otherwise the line's ProductId.
                    // SelectedBatch was set above, so the stock is for the restored batch.
                    await this.GetStock(this.SaleDeliveryDetail.Product?.BasePackingId ?? this.SaleDeliveryDetail.ProductId);
                }
                // Enables OnProductChange for the user's later selections. Any change raised while
                // loading has already been skipped by the Flag check.
                this.Flag = 0;
            }
        }
    }
}
