/*
 * Drives the add and edit form for a customer category. InitializeAsync sets the page title and,
 * in edit mode, loads the category by Id. SaveCommand validates the category, then edits it when
 * Id is above zero or adds it otherwise. After a successful save it broadcasts the returned model
 * over MessagingCenter, passes it to the service's Save and navigates back. CancelCommand
 * navigates back without saving.
 */
using LorroTix.Models;
using LorroTix.Services.Interface;
using LorroTix.ViewModels.Base;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace LorroTix.ViewModels
{
    class CustomerCategoryFormViewModel : ViewModelBase
    {
        #region fields

        private readonly ICustomerCategoryService _customerCategoryService;
        private CustomerCategory customerCategory;
        #endregion

        #region properties
        public CustomerCategory CustomerCategory
        {
            get { return customerCategory; }
            set { _ = SetProperty(ref customerCategory, value, nameof(CustomerCategory)); }
        }
        #endregion

        #region Constructor

        public CustomerCategoryFormViewModel(
            IConnectionService connectionService,
            INavigationService navigationService,
            IDialogService dialogService,
            ISettingsService settingService,
            ICustomerCategoryService customerCategoryService) : base(connectionService, navigationService, dialogService, settingService)
        {
            // The field is still null here, so the form always starts bound to a new, empty
            // category until InitializeAsync replaces it.
            customerCategory = customerCategory ?? new CustomerCategory();
            _customerCategoryService = customerCategoryService;
        }
        #endregion


        #region command

        public ICommand SaveCommand => new Command(OnSaveCustomerCategory);
        public ICommand CancelCommand => new Command(OnCancelCustomerCategory);

        private async void OnCancelCustomerCategory()
        {
            using (var dlg = _dialogService.Loading("Loading"))
            {
                await _navigationService.NavigateBackAsync();
            }
        }

        private async void OnSaveCustomerCategory()
        {
            var dialog = _dialogService.Loading("Loading");
            dialog.Show();
            IsBusy = true;
            if (CustomerCategory.ValidateProperties())
            {
                // An Id of 0 or less means a new category, so AddCustomerCategory is used; for
                // example, Id 5 goes to EditCustomerCategory instead.
                var response = CustomerCategory.Id > 0 ? await _customerCategoryService.EditCustomerCategory(CustomerCategory) :
                    await _customerCategoryService.AddCustomerCategory(CustomerCategory);
                // Both 201 Created and 200 OK count as success.
                if (response.StatusCode == System.Net.HttpStatusCode.Created || response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    IsBusy = false;
                    // The message name comes from the same Id test. Listeners for
                    // UpdateCustomerCategory or AddCustomerCategory receive the model returned by
                    // the server.
                    MessagingCenter.Send(this, CustomerCategory.Id > 0 ? "UpdateCustomerCategory" : "AddCustomerCategory", response?.Model);
                    _customerCategoryService.Save(response?.Model);

                    await _navigationService.NavigateBackAsync();
                    dialog.Hide();
                }
                else
                {
                    dialog.Hide();
                    IsBusy = false;
                    if (response.ResponseError != null || response.Errors != null)
                    {
                        // ResponseError is preferred. Without it, the Errors are joined with
                        // commas into one toast, and with neither nothing is shown.
                        _dialogService.ShowToast(response.ResponseError ?? string.Join(",", response.Errors?.ToList()));
                    }
                }
            }
            else
            {
                // Failed validation only closes the dialog: no request is sent and the page stays
                // open.
                dialog.Hide();
                IsBusy = false;
            }
        }

        public override async Task InitializeAsync(object data)
        {
            using (var dlg = _dialogService.Loading("Loading"))
            {
                PageTitle = "Add Customer Category";
                // data is expected to be a CustomerCategory; null means add mode.
                if (data != null)
                {
                    PageTitle = "Edit Customer Category";
                    var response = await _customerCategoryService.GetCustomerCategory(((CustomerCategory)data).Id);
                    // If the response or its model is missing, the form falls back to the category
                    // that was passed in.
                    CustomerCategory = response?.Model ?? (CustomerCategory)data;
                }

            }
        }
        #endregion
    }
}
