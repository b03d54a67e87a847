/*
 * Backs a form for adding or editing an adjustment type that is tied to an account.
 * InitializeAsync loads the accounts and prefixes each name with its code. When data is passed in,
 * it fetches the existing record and selects its account. Save validates the model, then calls
 * edit or add depending on the Id. On success it broadcasts the result through MessagingCenter and
 * navigates back; on failure it shows the API error as a toast.
 */
using Acr.UserDialogs;
using LorroTix.Models;
using LorroTix.Services.Interface;
using LorroTix.ViewModels.Base;
using Syncfusion.XForms.ComboBox;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using SelectionChangedEventArgs = Syncfusion.XForms.ComboBox.SelectionChangedEventArgs;

namespace LorroTix.ViewModels
{
    class AdjustmentTypesFormViewModel : ViewModelBase
    {
        private readonly IAdjustmentTypesService _adjustmentTypesService;
        private readonly IAccountService _accountService;

        /// <summary>
        /// Populate data from object
        /// </summary>
        private AdjustmentTypes adjustmentTypes;
        /// <summary>
        /// Populate Property Object
        /// </summary>
        public AdjustmentTypes AdjustmentTypes
        {
            get => adjustmentTypes;
            set => SetProperty(ref adjustmentTypes, value);
        }

        private List<Account> accountList;
        public List<Account> AccountList
        {
            get => accountList;
            set => SetProperty(ref accountList, value);
        }
        private Account selectedAccount;
        public Account SelectedAccount
        {
            get => selectedAccount;
            set
            {
                SetProperty(ref selectedAccount, value);
                // Keeps the model's foreign key in step with the combo box, and clearing the
                // selection writes 0; this relies on AdjustmentTypes already being non-null.
                AdjustmentTypes.AccountId = selectedAccount != null ? selectedAccount.Id : 0;
                AdjustmentTypes.Account = selectedAccount;
            }
        }

        public AdjustmentTypesFormViewModel(IConnectionService connectionService, INavigationService navigationService,IAccountService accountService, 
            IDialogService dialogService, ISettingsService settingService, IAdjustmentTypesService adjustmentTypesService)
            : base(connectionService, navigationService, dialogService, settingService)
        {
            // Starts with an empty model so the SelectedAccount setter and validation have an
            // object to write to in add mode.
            AdjustmentTypes = new AdjustmentTypes();
            _adjustmentTypesService = adjustmentTypesService;
            _accountService = accountService;
        }
        /// <summary>
        /// Save command
        /// </summary>
        public ICommand SaveCommand => new Command(OnSaveAdjustmentTypes);
        /// <summary>
        /// Cancel command
        /// </summary>
        public ICommand CancelCommand => new Command(OnCancelAdjustmentTypes);
        /// <summary>
        /// Account Change Command
        /// </summary>
        public ICommand AccountChangeCommand => new Command<SelectionChangedEventArgs>(OnAccountChange);

        private void OnAccountChange(SelectionChangedEventArgs e)
        {
            // An empty text value from the combo box clears the selection, which resets AccountId
            // to 0 through the SelectedAccount setter.
            if (e.Value == "")
            {
                SelectedAccount = null;
            }
        }

        /// <summary>
        /// On Cancel Button Click
        /// </summary>
        private async void OnCancelAdjustmentTypes()
        {
            // The loading indicator is disposed when the using block ends, after navigation has
            // completed.
            using (_dialogService.Loading("Loading"))
            {
                await _navigationService.NavigateBackAsync();
            }
        }

        /// <summary>
        /// On Save Button Click
        /// </summary>
        private async void OnSaveAdjustmentTypes()
        {
            var dialog = _dialogService.Loading("Loading");
            dialog.Show();
            IsBusy = true;
            if (AdjustmentTypes.ValidateProperties())
            {
                ResponseModel<AdjustmentTypes> response;
                // An Id greater than zero means the record already exists, so Id 0 goes to
                // AddAdjustmentTypes and Id 12 goes to EditAdjustmentTypes.
                if (AdjustmentTypes.Id > 0) // Check for Edit or Add
                {
                    response = await _adjustmentTypesService.EditAdjustmentTypes(AdjustmentTypes);
                }
                else
                {
                    response = await _adjustmentTypesService.AddAdjustmentTypes(AdjustmentTypes);
                }

                // Both 201 Created and 200 OK count as success.
                if (response.StatusCode == HttpStatusCode.Created || response.StatusCode == HttpStatusCode.OK)
                {
                    IsBusy = false;
                    // Update UI
                    MessagingCenter.Send(this, AdjustmentTypes.Id > 0 ? "UpdateAdjustmentTypes" : "AddAdjustmentTypes", response?.Model);
                    await _navigationService.NavigateBackAsync();
                    dialog.Hide();
                }
                else
                {
                    dialog.Hide();
                    IsBusy = false;
                    if (response.ResponseError != null || response.Errors != null)
                    {
                        // ResponseError takes precedence; otherwise the error list is joined with
                        // commas, so errors "A" and "B" show as "A,B".
                        _dialogService.ShowToast(response.ResponseError != null ? response.ResponseError : string.Join(",", response.Errors?.ToList())); // If API send error in response
                    }
                }
            }
            else
            {
                // Validation failed, so no service call is made and only the busy state is
                // cleared.
                dialog.Hide();
                IsBusy = false;
            }
        }

        /// <summary>
        /// Initializer
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public override async Task InitializeAsync(object data)
        {
            using (_dialogService.Loading("Loading"))
            {
                // fetch all account data
                var accountResponse = await _accountService.GetAccountsForAdjustmentTypes();
                AccountList = accountResponse?.ModelList;
                foreach (Account account in AccountList)
                {
                    // Rewrites each account object in the list, so code 400 with name Sales
                    // displays as "400 - Sales".
                    account.Name = account.Code + " - " + account.Name;
                }
                // When page initialize is for add new
                PageTitle = "Add Adjustment Type";
                if (data != null)
                {
                    // In edit mode the passed object is only used to re-fetch the full record from
                    // the service.
                    var response = await _adjustmentTypesService.GetAdjustmentTypeById((AdjustmentTypes)data);
                    AdjustmentTypes = response?.Model;
                    if (AdjustmentTypes?.AccountId != null)
                    {
                        SelectedAccount = AdjustmentTypes.Account;
                        // The selected account is the record's own Account object rather than a
                        // list item, so it gets the same code prefix separately.
                        SelectedAccount.Name = SelectedAccount.Code + " - " + SelectedAccount.Name;
                        // In edit mode ShowEntry follows the record's AddToInventory flag, while
                        // add mode sets it to true.
                        ShowEntry = AdjustmentTypes.AddToInventory;
                    }
                    PageTitle = "Edit Adjustment Type";
                }
                else
                {
                    ShowEntry = true;
                }
            }
        }
    }
}
