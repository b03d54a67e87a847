/*
 * Backs a form that creates or edits a product category and lets the user pick its parent.
 * InitializeAsync loads every category as the parent choices and, when given a category, switches
 * to edit mode on it. SaveCommand validates, calls edit when the Id is positive and add otherwise,
 * and on an OK or Created status sends the returned category through MessagingCenter and navigates
 * back. Any other status shows the response error, or the joined error list, as a toast.
 */
using Acr.UserDialogs;
using LorroTix.Constants;
using LorroTix.Enumerations;
using LorroTix.Models;
using LorroTix.Services.Interface;
using LorroTix.ViewModels.Base;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace LorroTix.ViewModels
{
    class ProductCategoryFormViewModel : ViewModelBase
    {
        private readonly IProductCategoryService _productCategoryService;
        private ProductCategory productCategory;
        public ProductCategory ProductCategory { get => productCategory; set => SetProperty(ref productCategory, value); }
        private List<ProductCategory> parentCategoryList;
        public List<ProductCategory> ParentCategoryList
        {
            get => parentCategoryList;
            set => SetProperty(ref parentCategoryList, value);
        }

        private ProductCategory selectedParentCategory;
        /// <summary>
        /// Setting it writes the parent's Id into ProductCategory.parentCategoryId, or 0 when
        /// cleared, so the saved category follows the picker.
        /// </summary>
        public ProductCategory SelectedParentCategory
        {
            get => selectedParentCategory;
            set
            {
                SetProperty(ref selectedParentCategory, value);
                ProductCategory.parentCategoryId = selectedParentCategory != null ? selectedParentCategory.Id : 0;
            }
        }

        public ProductCategoryFormViewModel(IConnectionService connectionService,
         INavigationService navigationService, IDialogService dialogService,
         ISettingsService settingService, IProductCategoryService productCategoryService) : base(
         connectionService, navigationService, dialogService, settingService)
        {
            ProductCategory = new ProductCategory();
            _productCategoryService = productCategoryService;
        }

        public ICommand SaveCommand => new Command(OnSaveProductCategory);
        public ICommand CancelCommand => new Command(OnCancelProductCategory);

        private async void OnCancelProductCategory()
        {
            using (_dialogService.Loading("Loading"))
            {
                await _navigationService.NavigateBackAsync();
            }
        }

        /// <summary>
        /// The loading dialog and IsBusy are reset on each of the three outcomes: invalid form,
        /// failed request and success.
        /// </summary>
        private async void OnSaveProductCategory()
        {
            var dialog = _dialogService.Loading("Loading");
            dialog.Show();
            IsBusy = true;
            bool successFlag = ProductCategory.ValidateProperties();

            if (successFlag)
            {
                // A positive Id marks an existing category, so it is edited; otherwise it is
                // added.
                ResponseModel<ProductCategory> Result = ProductCategory.Id > 0 ? await _productCategoryService.EditProductCategory(ProductCategory)
                     : await _productCategoryService.AddProductCategory(ProductCategory);

                if (Result.StatusCode == HttpStatusCode.Created || Result.StatusCode == HttpStatusCode.OK)
                {
                    IsBusy = false;
                    // The message name follows the same Id test, and the category returned by the
                    // service is sent rather than the form's instance.
                    MessagingCenter.Send<ProductCategoryFormViewModel, ProductCategory>(this, ProductCategory.Id > 0 ? "UpdateProductCategory" : "AddProductCategory", Result?.Model);
                    await _navigationService.NavigateBackAsync();
                    dialog.Hide();
                }
                else
                {
                    dialog.Hide();
                    IsBusy = false;
                    _dialogService.ShowToast(Result.ResponseError != null ? Result.ResponseError : string.Join(",", Result.Errors.ToList()));
                }
            }
            else
            {
                dialog.Hide();
                IsBusy = false;
            }
        }
        /// <summary>
        /// data is null for a new category and a ProductCategory to edit an existing one.
        /// </summary>
        public override async Task InitializeAsync(object data)
        {
            using (_dialogService.Loading("Loading"))
            {
                PageTitle = "Add Product Category";
                ResponseModel<ProductCategory> Result = await _productCategoryService.GetProductCategories();
                ParentCategoryList = Result?.ModelList;
                if (data != null)
                {
                    PageTitle = "Edit Product Category";
                    // The form edits the instance from the freshly fetched list, found by Id, not
                    // the object passed in. If it is not in the list the object passed in is used.
                    ProductCategory = ParentCategoryList?.FirstOrDefault(a => a.Id == ((ProductCategory)data).Id) ?? (ProductCategory)data;
                    if (ProductCategory != null)
                    {
                        // The current parent is looked up by parentCategoryId; if it is not in the
                        // list, no parent is selected and the stored id is left as it was.
                        ProductCategory productCategory = ParentCategoryList?.Find(a => a.Id == ProductCategory?.parentCategoryId);
                        // The category is taken out of its own parent choices.
                        ParentCategoryList = ParentCategoryList?.Where(a => a.Id != ProductCategory.Id).ToList();
                        if (productCategory != null)
                        {
                            SelectedParentCategory = productCategory;
                        }
                    }
                }
            }
        }
    }
}
