using System;
using System.Windows.Input;
using Xamarin.Forms;
using System.Threading.Tasks;
using LorroTix.Services.Interface;
using LorroTix.ViewModels.Base;
using Acr.UserDialogs;
using LorroTix.Constants;
using System.Collections.Generic;
using Syncfusion.XForms.ComboBox;
using LorroTix.Models;
using SelectionChangedEventArgs = Syncfusion.XForms.ComboBox.SelectionChangedEventArgs;

namespace LorroTix.ViewModels
{
    /// <summary>
    /// Form for adding or editing one product line of a stock movement. The finished line is handed
    /// back to the movement form through MessagingCenter.
    /// </summary>
    class StockMovementDetailFormViewModel : ViewModelBase
    {
        #region private members
        private readonly IProjectService _projectService;
        private readonly IProductService _productService;

        private StockMovementDetail stockMovementDetail;
        public StockMovementDetail StockMovementDetail
        {
            get { return stockMovementDetail; }
            set { SetProperty(ref stockMovementDetail, value); }
        }

        private List<Product> productList;
        public List<Product> ProductList
        {
            get { return productList; }
            set { SetProperty(ref productList, value); }
        }

        private Product selectedProduct;
        public Product SelectedProduct
        {
            get { return selectedProduct; }
            set { SetProperty(ref selectedProduct, value);
                // The setter writes through to StockMovementDetail, so that detail must exist
                // before the picker binds; the constructor creates one. Clearing the product
                // stores ProductId 0.
                StockMovementDetail.ProductId = selectedProduct != null ? selectedProduct.Id : 0;
                StockMovementDetail.Product = selectedProduct;
            }
        }
        public int Flag { get; set; } = 1;
        #endregion

        #region constructor
        public StockMovementDetailFormViewModel(
               IConnectionService connectionService,
               INavigationService navigationService,
               IDialogService dialogService,
               ISettingsService settingService,
               IProjectService projectService,
               IProductService productService) : base(
                   connectionService,
                   navigationService,
                   dialogService,
                   settingService)
        {
            //create an instance of  StockMovementDetail
            StockMovementDetail = new StockMovementDetail();
            _projectService = projectService;
            _productService = productService;
        }
        #endregion

        #region commands
        public ICommand SaveCommand => new Command(OnSaveStockMovementDetail);

        public ICommand CancelCommand => new Command(OnCancelStockMovementDetail);
        public ICommand ProductChangeCommand => new Command<SelectionChangedEventArgs>(OnProductChange);
        void OnProductChange(SelectionChangedEventArgs e)
        {
            var qty = 1;
            // Empty picker text means the selection was cleared, so the product is dropped and the
            // quantity zeroed. Any other change resets the quantity to 1, overwriting what was
            // typed.
            if (e.Value != "")
            {
                StockMovementDetail.Quantity = qty;
                ShowEntry = true;
            }
            else
            {
                SelectedProduct = null;
                StockMovementDetail.Quantity = 0;
                ShowEntry = true;
            }
        }

        #endregion

        #region Functions
        async void OnCancelStockMovementDetail()
        {
            using (var dlg = _dialogService.Loading("Loading"))
                await _navigationService.NavigateBackAsync();
        }

        async void OnSaveStockMovementDetail()
        {
            IProgressDialog progressdialog = _dialogService.Loading("Loading");
            progressdialog.Show();
            IsBusy = true;
            if (StockMovementDetail.ValidateProperties())
            {
                IsBusy = false;
                // A new line is given its GUID on its first save (an opened line has it already).
                // The movement form matches on it to replace an edited line instead of adding a
                // second copy.
                if (!stockMovementDetail.StockMovementDetialGUID.HasValue)
                {
                    stockMovementDetail.StockMovementDetialGUID = Guid.NewGuid();
                }
                MessagingCenter.Send(this, MessagingConstants.UpdateStockMovementDetailList, stockMovementDetail);
                await _navigationService.NavigateBackAsync();
                progressdialog.Hide();
            }
            else
            {
                progressdialog.Hide();
            }
        }
        #endregion

        #region IntializeAsync Override
        public override async Task InitializeAsync(object data)
        {
            using (var dlg = _dialogService.Loading("Loading"))
            {
                //set the title
                PageTitle = (data == null) ? "Add Product Detail" : "Edit Product Detail";
                //set the data
                ResponseModel<LorroTix.Models.Product> productResponse = await _productService.GetProductForSale();

                ProductList = productResponse?.ModelList;

                if (data != null)
                {
                    //set the data
                    // The form edits a copy, so leaving without saving keeps the movement's line
                    // as it was. The line is given its GUID here if it has none, so the movement
                    // form can match the saved copy to it.
                    var line = (StockMovementDetail)data;
                    line.StockMovementDetialGUID = line.StockMovementDetialGUID ?? Guid.NewGuid();
                    StockMovementDetail = new StockMovementDetail { Id = line.Id, Description = line.Description, Product = line.Product, ProductId = line.ProductId, Quantity = line.Quantity, StockMovementDetialGUID = line.StockMovementDetialGUID };
                    // StockMovementDetail is replaced before SelectedProduct is set, so the setter
                    // writes into the copy. The match is by Id, so the instance from
                    // ProductList replaces the line's own Product object. With no match, ProductId
                    // becomes 0.
                    SelectedProduct = ProductList?.Find(a => a.Id == StockMovementDetail?.Product?.Id);
                }
            }
        }
        #endregion
    }
}
