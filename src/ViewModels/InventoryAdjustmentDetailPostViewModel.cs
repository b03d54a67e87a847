/*
 * Backs a Xamarin.Forms page that adds or edits one inventory adjustment line: choosing a product,
 * warehouse, batch and optional detail groups, setting quantity and cost, and capturing serial
 * numbers. InitializeAsync loads the pick lists and, when handed an existing line, restores its
 * selections. Every Selected* setter writes its choice straight into the shared
 * InventoryAdjustmentDetail, so that object must exist before any setter runs. Product, warehouse
 * and batch changes from Syncfusion controls refresh the cost, the default warehouse, the default
 * batch and the stock on hand. Save validates the line, gives it a GUID if it lacks one and hands
 * it back through MessagingCenter rather than calling a service.
 */
using Autofac;
using Newtonsoft.Json;
using LorroTix.Constants;
using LorroTix.Models;
using LorroTix.Services;
using LorroTix.Services.Interface;
using LorroTix.ViewModels.Base;
using Syncfusion.Licensing;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;
using static Xamarin.Essentials.Permissions;

namespace LorroTix.ViewModels
{
    class InventoryAdjustmentDetailPostViewModel : ViewModelBase
    {
        private readonly IInventoryAdjustmentService _inventoryAdjustmentService;
        private readonly IProductService _productService;
        private readonly IWarehouseService _warehouseService;
        private readonly IDetailAGroupService _detailAGroupService;
        private readonly IDetailBGroupService _detailBGroupService;
        private readonly IBatchService _batchService;
        /// <summary>
        /// The line being edited, shared by every setter and command; InitializeAsync swaps in the
        /// passed line in edit mode.
        /// </summary>
        private InventoryAdjustmentDetail inventoryAdjustmentDetail;
        public InventoryAdjustmentDetail InventoryAdjustmentDetail
        {
            get => inventoryAdjustmentDetail;
            set => SetProperty(ref inventoryAdjustmentDetail, value);
        }

        private List<Product> productList;
        public List<Product> ProductList
        {
            get => productList;
            set => SetProperty(ref productList, value);
        }

        private Product selectedProduct;
        public Product SelectedProduct
        {
            get => selectedProduct;
            set
            {
                SetProperty(ref selectedProduct, value);
                // A cleared product leaves ProductId at 0, whereas batch and detail groups store
                // null when cleared.
                InventoryAdjustmentDetail.ProductId = selectedProduct != null ? selectedProduct.Id : 0;
                InventoryAdjustmentDetail.Product = selectedProduct;
            }
        }

        private List<Warehouse> warehouseList;
        public List<Warehouse> WarehouseList
        {
            get => warehouseList;
            set => SetProperty(ref warehouseList, value);
        }

        private decimal qtyInHand;
        public decimal QtyInHand
        {
            get => qtyInHand;
            set => SetProperty(ref qtyInHand, value);
        }

        private List<Batch> batchList;
        public List<Batch> BatchList
        {
            get => batchList;
            set => SetProperty(ref batchList, value);
        }

        private Warehouse selectedWarehouse;
        public Warehouse SelectedWarehouse
        {
            get => selectedWarehouse;
            set
            {
                SetProperty(ref selectedWarehouse, value);
                // As with product, a cleared warehouse writes WarehouseId 0. GetStock and the
                // batch lookups read this WarehouseId, so the warehouse must be set before they
                // run.
                InventoryAdjustmentDetail.WarehouseId = selectedWarehouse != null ? selectedWarehouse.Id : 0;
                InventoryAdjustmentDetail.Warehouse = selectedWarehouse;
            }
        }

        private Batch selectedBatch;
        public Batch SelectedBatch
        {
            get => selectedBatch;
            set
            {            
                SetProperty(ref selectedBatch, value);

                // The line's batch always follows the selection; clearing it stores null.
                InventoryAdjustmentDetail.BatchId = selectedBatch?.Id;
                InventoryAdjustmentDetail.Batch = selectedBatch;
            }
        }

        /// <summary>
        /// Becomes true only at the end of an edit load. While it is true, a product change keeps
        /// the line's existing quantity, cost and serial flag instead of resetting them.
        /// </summary>
        public bool IsEdit { get; set; }

        private List<DetailBGroup> detailGroupBList;
        public List<DetailBGroup> DetailGroupBList
        {
            get => detailGroupBList;
            set => SetProperty(ref detailGroupBList, value);
        }

        private DetailBGroup selectedDetailGroupB;
        public DetailBGroup SelectedDetailGroupB
        {
            get => selectedDetailGroupB;
            set
            {
                SetProperty(ref selectedDetailGroupB, value);
                InventoryAdjustmentDetail.DetailBGroupId = selectedDetailGroupB?.Id;
                InventoryAdjustmentDetail.DetailBGroup = selectedDetailGroupB;
            }
        }

        private List<DetailAGroup> detailGroupAList;
        public List<DetailAGroup> DetailGroupAList
        {
            get => detailGroupAList;
            set => SetProperty(ref detailGroupAList, value);
        }

        private DetailAGroup selectedDetailGroupA;
        public DetailAGroup SelectedDetailGroupA
        {
            get => selectedDetailGroupA;
            set
            {
                SetProperty(ref selectedDetailGroupA, value);
                InventoryAdjustmentDetail.DetailAGroupId = selectedDetailGroupA?.Id;
                InventoryAdjustmentDetail.DetailAGroup = selectedDetailGroupA;
            }
        }
        public InventoryAdjustmentDetailPostViewModel(
            IConnectionService connectionService,
            INavigationService navigationService,
            IDialogService dialogService,
            ISettingsService settingService,
            IProjectService projectService,
            IDetailAGroupService detailAGroupService,
            IDetailBGroupService detailBGroupService,
            IWarehouseService warehouseService,
            IBatchService batchService,
            IProductService productService,
            IInventoryAdjustmentService inventoryAdjustmentService) : base(connectionService, navigationService, dialogService, settingService)
        {
            // Created before anything else because the Selected* setters dereference
            // InventoryAdjustmentDetail. A selection set before InitializeAsync would otherwise
            // hit null.
            InventoryAdjustmentDetail = new InventoryAdjustmentDetail();
            _inventoryAdjustmentService = inventoryAdjustmentService;
            _productService = productService;
            _warehouseService = warehouseService;
            _batchService = batchService;            
            _detailAGroupService = detailAGroupService;
            _detailBGroupService = detailBGroupService;
        }

        /// <summary>
        /// Each read of this property builds a new Command, so a bound control gets a fresh
        /// instance every time it reads it.
        /// </summary>
        public ICommand ProductChangeCommand
        {
            get
            {
                return new Command<Syncfusion.SfAutoComplete.XForms.SelectionChangedEventArgs>(OnProductChangeAsync);
            }
        }
        public ICommand WarehouseChangeCommand
        {
            get
            {
                return new Command<Syncfusion.XForms.ComboBox.SelectionChangedEventArgs>(OnWarehouseChange);
            }
        }
        public ICommand EntryChangeCommand
        {
            get
            {
                return new Command(CalculateNetAmount);
            }
        }
        public ICommand SaveCommand => new Command(OnSaveInventoryAdjustmentDetail);
        public ICommand CancelCommand => new Command(OnCancelInventoryAdjustmentDetail);

        /// <summary>
        /// NetAmount is quantity times cost, with a missing quantity counted as zero. For example,
        /// Quantity 3 and Cost 2.50 give 7.50, while a null Quantity gives 0 whatever the cost.
        /// </summary>
        public void CalculateNetAmount()
        {
            this.InventoryAdjustmentDetail.NetAmount = (InventoryAdjustmentDetail.Quantity.HasValue ? InventoryAdjustmentDetail.Quantity.Value : 0) * this.InventoryAdjustmentDetail.Cost;
        }

        /// <summary>
        /// An empty-string Value means the autocomplete was cleared, which resets the product, the
        /// serial and batch state and the stock on hand. Any other Value is cast to Product.
        /// </summary>
        private async void OnProductChangeAsync(Syncfusion.SfAutoComplete.XForms.SelectionChangedEventArgs e)
        {
            int quantity = 1;
            if (e.Value == "")
            {
                SelectedProduct = null;
                HasSerial = false;
                SelectedBatch = null;
                BatchList = null;
                HasBatch = false;
                QtyInHand = 0;
            }
            else
            {
                // In add mode, a new product resets the line to quantity 1 at the product's cost.
                // In edit mode, the stored quantity and cost are kept.
                if (!IsEdit)
                {
                    if (((Product)e.Value).HasSerialNumber)
                    {
                        HasSerial = true;
                    }
                    InventoryAdjustmentDetail.Quantity = quantity;
                    // Reads SelectedProduct, so it relies on SelectedProduct already holding the
                    // new product when this command runs. Cost falls back to PurchasePrice when
                    // AverageCost is zero: AverageCost 0 and PurchasePrice 12 give Cost 12, and
                    // with quantity 1 the NetAmount is 12.
                    this.InventoryAdjustmentDetail.Cost = SelectedProduct.AverageCost == 0 ? selectedProduct.PurchasePrice : selectedProduct.AverageCost;                    
                    this.InventoryAdjustmentDetail.NetAmount = (InventoryAdjustmentDetail.Quantity.HasValue ? InventoryAdjustmentDetail.Quantity.Value : 0) * this.InventoryAdjustmentDetail.Cost;
                }

                // Prefers the first warehouse flagged IsDefault and otherwise takes the first one
                // in the list. This runs on every product change, so a warehouse picked earlier is
                // replaced.
                if (warehouseList.Any(x => x.IsDefault))
                {
                    InventoryAdjustmentDetail.WarehouseId = warehouseList.Find(x => x.IsDefault).Id;
                    InventoryAdjustmentDetail.Warehouse = warehouseList.Find(x => x.IsDefault);
                }
                else
                {
                    InventoryAdjustmentDetail.WarehouseId = warehouseList.FirstOrDefault().Id;
                    InventoryAdjustmentDetail.Warehouse = warehouseList.FirstOrDefault();
                }

                // Keeps the combo box in step with the chosen default; the setter writes the same
                // Id back into the line.
                SelectedWarehouse = InventoryAdjustmentDetail.Warehouse;
                // Clearing the batch here means a batch from the previous product never stays on
                // the line.
                SelectedBatch = null;

                if (((Product)e.Value).HasBatch)
                {
                    HasBatch = true;
                    // Batches are fetched for the warehouse chosen just above, so the warehouse
                    // assignment has to come first.
                    var batchListR = await _batchService.GetByProductWarehouse(InventoryAdjustmentDetail.WarehouseId, ((Product)e.Value).Id, null);
                    BatchList = batchListR?.ModelList;

                    if ((BatchList != null) && (BatchList.Count > 0))
                    {
                        // Picks the batch with the earliest expiry that has not yet passed. If
                        // every batch has expired, FirstOrDefault yields null and no batch is
                        // selected. For example, batches expiring last month, next week and next
                        // year select next week's batch.
                        SelectedBatch = BatchList.OrderBy(o => o.ExpiryDate).Where(a => a.ExpiryDate >= DateTime.Now).FirstOrDefault();
                    }
                }
                else
                {
                    HasBatch = false;
                }
            }
        }

        /// <summary>
        /// Clearing the combo clears the warehouse and zeroes the stock on hand. Any other value
        /// refreshes stock, but only when a product is chosen. GetStock is started without being
        /// awaited, so QtyInHand updates whenever its request completes.
        /// </summary>
        private void OnWarehouseChange(Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            if(e.Value == "")
            {                
                SelectedWarehouse = null;
                QtyInHand = 0;
            }
            else
            {
                if (selectedProduct != null)
                {
                    GetStock(SelectedProduct.Id).ConfigureAwait(true);
                }
            }
        }
        public ICommand BatchChangeCommand
        {
            get
            {
                return new Command<Syncfusion.XForms.ComboBox.SelectionChangedEventArgs>(OnBatchChange);
            }
        }

        /// <summary>
        /// Mirrors the warehouse handler but clears the batch instead. Because GetStock reads
        /// SelectedBatch, the refreshed stock is for the newly chosen batch.
        /// </summary>
        private void OnBatchChange(Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            if (e.Value == "")
            {                
                SelectedBatch = null;
                QtyInHand = 0;
            }
            else
            {
                if (selectedProduct != null)
                {
                    GetStock(SelectedProduct.Id).ConfigureAwait(true);
                }
            }
        }

        /// <summary>
        /// Loads the product and warehouse lists, and each detail group list only when its enable
        /// flag is on. A null data means a new line; otherwise data must be the
        /// InventoryAdjustmentDetail to edit. All loading happens under one dialog that is disposed
        /// when the block ends.
        /// </summary>
        public override async Task InitializeAsync(object data)
        {
            using (var dlg = _dialogService.Loading("Loading"))
            {
                this.ShowEntry = false;
                this.PageTitle = "Add Product Detail";
                this.SerialNumberButtonColor = "#fc0f03";
                var productResponse = await _productService.GetProductsForInventory();
                ProductList = productResponse?.ModelList;
                var response = await _warehouseService.GetWarehouses();
                WarehouseList = response?.ModelList;

                if (DetailGroupAEnable)
                {
                    var detailAReponse = await _detailAGroupService.GetAllDetailAGroup();
                    DetailGroupAList = detailAReponse?.ModelList;
                }

                if (DetailGroupBEnable)
                {
                    var detailBReponse = await _detailBGroupService.GetAllDetailBGroup();
                    DetailGroupBList = detailBReponse?.ModelList;
                }

                // The passed object replaces the line before any selection is restored, so the
                // setters below write into the edited line and not into the blank one made by the
                // constructor.
                if (data != null)
                {
                    PageTitle = "Edit Stock Adjustment Detail";
                    InventoryAdjustmentDetail = (InventoryAdjustmentDetail)data;
                    HasBatch = false;

                    if (InventoryAdjustmentDetail?.Product != null)
                    {
                        if (InventoryAdjustmentDetail.Product.HasSerialNumber)
                        {
                            HasSerial = true;
                            if (!string.IsNullOrEmpty(InventoryAdjustmentDetail.SerialNumber))
                            {
                                // Serials count as complete for a quantity of 1 with any text, or
                                // when the pipe-split list has as many entries as the quantity.
                                // For example, "A|B|C" with Quantity 3 splits into 3 entries and
                                // matches. IndexOf > 0 requires a pipe that is not the first
                                // character.
                                if (InventoryAdjustmentDetail.Quantity == 1 && InventoryAdjustmentDetail.SerialNumber.Any())
                                {
                                    SerialNumberButtonColor = "#2abf95";
                                }
                                if (InventoryAdjustmentDetail.SerialNumber.IndexOf("|") > 0 && InventoryAdjustmentDetail.SerialNumber.Split('|').Count() == Convert.ToInt32(InventoryAdjustmentDetail.Quantity))
                                {
                                    SerialNumberButtonColor = "#2abf95";
                                }
                            }
                            else
                            {
                                SerialNumberButtonColor = "#fc0f03";
                            }
                        }
                    }

                    if (InventoryAdjustmentDetail?.Product != null && InventoryAdjustmentDetail.Product.HasBatch)
                    {
                        HasBatch = true;
                        var batchListR = await _batchService.GetByProductWarehouse(InventoryAdjustmentDetail.WarehouseId, InventoryAdjustmentDetail.Product.Id, null);
                        BatchList = batchListR?.ModelList;

                        if (BatchList != null && BatchList.Count > 0)
                        {
                            // A stored BatchId selects that batch. Without one, the
                            // earliest-expiring batch for the product is chosen, and here, unlike
                            // the product-change path, expired batches are not filtered out.
                            if (InventoryAdjustmentDetail?.BatchId != null)
                            {
                                SelectedBatch = BatchList.Where(a => a.Id == InventoryAdjustmentDetail?.BatchId).FirstOrDefault();
                            }
                            else
                            {
                                if (BatchList != null && BatchList.Count > 0)
                                {
                                    SelectedBatch = BatchList.OrderBy(x => x.ExpiryDate).Where(a => a.ProductId == InventoryAdjustmentDetail?.ProductId).FirstOrDefault();
                                }
                            }
                        }
                    }

                    // Selections are looked up by Id in the loaded lists, so the controls hold
                    // instances they actually display. A product or warehouse missing from its
                    // list leaves the selection null, and through the setters writes Id 0 to the
                    // line.
                    SelectedProduct = ProductList?.Find(a => a.Id == InventoryAdjustmentDetail?.Product?.Id);
                    SelectedWarehouse = WarehouseList?.Find(a => a.Id == InventoryAdjustmentDetail?.Warehouse?.Id);
                    IsEdit = true;

                    // Detail groups are restored only when enabled, because their lists are loaded
                    // only then.
                    if (InventoryAdjustmentDetail?.DetailBGroupId != null && DetailGroupBEnable)
                    {
                        SelectedDetailGroupB = DetailGroupBList.Find(a => a.Id == InventoryAdjustmentDetail?.DetailBGroup?.Id);
                    }

                    if (InventoryAdjustmentDetail?.DetailAGroupId != null && DetailGroupAEnable)
                    {
                        SelectedDetailGroupA = DetailGroupAList.Find(a => a.Id == InventoryAdjustmentDetail?.DetailAGroup?.Id);
                    }
                }
            }
        }

        /// <summary>
        /// Only clearing is handled here: an empty Value resets the group, and through the setter
        /// the line's DetailAGroupId becomes null.
        /// </summary>
        private void OnDetailAGroupChange(Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            if (e.Value == "")
            {
                SelectedDetailGroupA = null;                
            }
        }

        private void OnDetailBGroupChange(Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            if (e.Value == "")
            {
                SelectedDetailGroupB = null;                
            }
        }

        public ICommand DetailAGroupChangeCommand
        {
            get
            {
                return new Command<Syncfusion.XForms.ComboBox.SelectionChangedEventArgs>(OnDetailAGroupChange);
            }
        }

        public ICommand DetailBGroupChangeCommand
        {
            get
            {
                return new Command<Syncfusion.XForms.ComboBox.SelectionChangedEventArgs>(OnDetailBGroupChange);
            }
        }
        /// <summary>
        /// Asks the product service for stock of this product in the line's warehouse and selected
        /// batch, passing batch 0 when none is chosen. A null Model leaves QtyInHand at its
        /// previous value.
        /// </summary>
        private async Task GetStock(int productid)
        {
            int? batchid = SelectedBatch == null ? 0 : SelectedBatch.Id;
            var response = await _productService.GetProductStock(productid, InventoryAdjustmentDetail.WarehouseId, batchid);
            var productstock = response.Model;

            if (productstock != null)
            {
                QtyInHand = productstock.QuantityInHand;
            }
        }

        public ICommand AddSerialNumberCommand
        {
            get
            {
                return new Command<object>(OnAddSerialNumberCommand);
            }
        }

        /// <summary>
        /// Opens the serial number page with a tuple holding the current serials, the
        /// "inventoryadjustment" context, and the line's Id, quantity, warehouse and product. It
        /// then listens for a ScanSerialNumbersforProduct message.
        /// </summary>
        private async void OnAddSerialNumberCommand(object obj)
        {
            using (var dlg = _dialogService.Loading("Loading"))
            {
                dlg.Show();
                this.IsBusy = true;
                var tuple = new Tuple<string, string, int, decimal?, int?, int>(this.InventoryAdjustmentDetail.SerialNumber,
                      "inventoryadjustment", this.InventoryAdjustmentDetail.Id, this.InventoryAdjustmentDetail.Quantity, this.InventoryAdjustmentDetail.WarehouseId, this.InventoryAdjustmentDetail.ProductId);
                await this._navigationService.NavigateToAsync<SerialNumberViewModel>(tuple);
                Xamarin.Forms.MessagingCenter.Subscribe<SerialNumberViewModel, SerialNumber>(this, MessagingConstants.ScanSerialNumbersforProduct, async (sender, arg) =>
                {
                    // The handler unsubscribes on its first message, so it runs once per opening.
                    // It navigates back, stores the returned serial string and marks serials
                    // complete only when ScannedCount equals ScanQuantity, such as 3 of 3.
                    Xamarin.Forms.MessagingCenter.Unsubscribe<SerialNumberViewModel, SerialNumber>(this, MessagingConstants.ScanSerialNumbersforProduct);
                    await _navigationService.NavigateBackAsync();
                    this.InventoryAdjustmentDetail.SerialNumber = arg.ProductSerialNumber;
                    if (arg.ScannedCount == arg.ScanQuantity)
                    {
                        SerialNumberButtonColor = "#2abf95";
                    }
                    else
                    {
                        SerialNumberButtonColor = "#fc0f03";
                    }
                });
                this.IsBusy = false;
                dlg.Hide();
            }
        }

        private async void OnCancelInventoryAdjustmentDetail()
        {
            // The page closes without saving the line.
            using (var dlg = _dialogService.Loading("Loading"))
            {
                await _navigationService.NavigateBackAsync();
            }
        }

        private void OnSaveInventoryAdjustmentDetail()
        {
            var dlg = this._dialogService.Loading("Loading");
            dlg.Show();
            this.IsBusy = true;

            // The validation result alone decides whether the line is sent. The border and error
            // flags below are reset whichever way validation went.
            bool isformValid = this.InventoryAdjustmentDetail.ValidateProperties();
            this.InventoryAdjustmentDetail.BorderColor = "Transparent";
            this.InventoryAdjustmentDetail.DisplayError = false;
            if (isformValid)
            {
                this.IsBusy = false;
                // A GUID is assigned only when missing, so a line saved again keeps the key it
                // received on its first save.
                if (!inventoryAdjustmentDetail.InventoryAdjustmentDetialGUID.HasValue)
                {
                    inventoryAdjustmentDetail.InventoryAdjustmentDetialGUID = Guid.NewGuid();
                }
                // Sends the line to whatever subscribes to UpdateInventoryAdjustmentDetailList.
                // This method neither calls a service nor navigates away.
                Xamarin.Forms.MessagingCenter.Send<InventoryAdjustmentDetailPostViewModel, InventoryAdjustmentDetail>(this, MessagingConstants.UpdateInventoryAdjustmentDetailList, inventoryAdjustmentDetail);
                dlg.Hide();
            }
            else
            {
                dlg.Hide();
            }
        }
    }
}
