/*
 * Backs a form that adds a new vendor category or edits an existing one. InitializeAsync sets the
 * page title and, when navigation data is passed, replaces the blank VendorCategory that the
 * constructor created. Save validates the model, then calls edit when Id is above zero and add
 * otherwise. On an OK or Created status it broadcasts the returned model through MessagingCenter
 * and navigates back; on failure it shows the service's error text as a toast. Cancel only
 * navigates back.
 */
using Acr.UserDialogs;
using LorroTix.Models;
using LorroTix.Services.Interface;
using LorroTix.ViewModels.Base;
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace LorroTix.ViewModels
{
    class VendorCategoryFormViewModel : ViewModelBase
    {
        private readonly IVendorCategoryService _vendorCategoryService;
        /// <summary>
        /// Starts as a new VendorCategory from the constructor, so form bindings have an object
        /// before InitializeAsync runs.
        /// </summary>
        VendorCategory vendorCategory;
        public VendorCategory VendorCategory
        {
            get { return vendorCategory; }
            set { SetProperty(ref vendorCategory, value); }
        }

        public VendorCategoryFormViewModel(IConnectionService connectionService
            , INavigationService navigationService
            , IDialogService dialogService
            , ISettingsService settingService
            , IVendorCategoryService vendorCategoryService) : base(connectionService, navigationService, dialogService, settingService)
        {
            VendorCategory = new VendorCategory();
            _vendorCategoryService = vendorCategoryService;
        }

        #region Command

        /// <summary>
        /// Expression-bodied, so every read of the property builds a new Command.
        /// </summary>
        public ICommand SaveCommand => new Command(OnSaveVendorCategory);

        public ICommand CancelCommand => new Command(OnCancelVendorCategory);


        #endregion

        #region Private Method
        private async void OnCancelVendorCategory()
        {
            using (var dlg = _dialogService.Loading("Loading"))
            {
                await _navigationService.NavigateBackAsync();
            }
        }

        private async void OnSaveVendorCategory()
        {
            var dialog = _dialogService.Loading("Loading");
            dialog.Show();
            IsBusy = true;

            // If validation fails, the method only hides the dialog and clears IsBusy; this method
            // shows no message.
            if (VendorCategory.ValidateProperties())
            {

                ResponseModel<VendorCategory> response = null;
                // An Id above zero marks a stored record. For example, Id 7 goes to
                // EditVendorCategory, while an Id of 0 or less goes to AddVendorCategory.
                if (VendorCategory.Id > 0)
                {
                    response = await _vendorCategoryService.EditVendorCategory(VendorCategory);
                }
                else
                {
                    response = await _vendorCategoryService.AddVendorCategory(VendorCategory);
                }
                if (response.StatusCode == HttpStatusCode.Created || response.StatusCode == HttpStatusCode.OK)
                {
                    IsBusy = false;
                    // The message name uses the same Id test. The list view model in this document
                    // reloads its first page on either message.
                    MessagingCenter.Send(this, VendorCategory.Id > 0 ? "UpdateVendorCategory" : "AddVendorCategory", response?.Model);

                    // Navigation back is awaited before the loading dialog is hidden.
                    await _navigationService.NavigateBackAsync();
                    dialog.Hide();
                }
                else
                {
                    dialog.Hide();
                    IsBusy = false;
                    if (response.ResponseError != null || response.Errors != null)
                    {
                        // ResponseError wins when present. Otherwise the Errors entries are joined
                        // with commas, so errors "a" and "b" show as "a,b".
                        _dialogService.ShowToast(response.ResponseError == null ? string.Join(",", response.Errors?.ToList()) : response.ResponseError);
                    }
                }
            }
            else
            {
                dialog.Hide();
                IsBusy = false;
                return;
            }
        }
        #endregion

        #region Overrides
        public override async Task InitializeAsync(object data)
        {
            using (var dlg = _dialogService.Loading("Loading"))
            {
                PageTitle = "Add Vendor Category";
                if (data != null)
                {
                    PageTitle = "Edit Vendor Category";
                    // Edits are made directly on the passed instance, because the data is cast
                    // rather than copied.
                    VendorCategory = (VendorCategory)data;
                }
            }
        }
        #endregion

    }

}
