/*
 * Builds an Account with an attached BankAccount from form input and saves it through the account
 * service, either creating a new record or editing an existing one. InitializeAsync has to run
 * first: it loads the parent accounts and currencies and picks default selections. In edit mode it
 * also replaces Account and BankAccount with the stored record. The SelectedAccount and
 * SelectedCurrency setters copy the chosen ids into whichever Account instance is current at that
 * moment. On save, both objects are validated and sent to the service; on success an
 * "AddBankAccount" or "UpdateBankAccount" message is broadcast through MessagingCenter and the
 * page navigates back.
 */
namespace LorroTix.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.Linq;
    using System.Net;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using Acr.UserDialogs;
    using LorroTix.Enumerations;
    using LorroTix.Models;
    using LorroTix.Services.Interface;
    using LorroTix.Validations;
    using LorroTix.ViewModels.Base;
    using Syncfusion.XForms.ComboBox;
    using Xamarin.Forms;
    using SelectionChangedEventArgs = Syncfusion.XForms.ComboBox.SelectionChangedEventArgs;

    /// <summary>
    /// class to represent bank account form view model
    /// </summary>
    internal class BankAccountFormViewModel : ViewModelBase
    {
        #region Variables
        private readonly IBankAccountService _bankAccountService;
        private readonly ICurrencyService _currencyService;
        private readonly IAccountService _accountService;
        private readonly ISettingsService _settingService;
        #endregion

        #region Properties
        private Account _account;
        public Account Account { get => _account; set => SetProperty(ref _account, value); }

        private BankAccount _bankaccount;
        public BankAccount BankAccount { get => _bankaccount; set => SetProperty(ref _bankaccount, value); }

        private List<Account> _accountList;
        public List<Account> AccountList { get => _accountList; set => SetProperty(ref _accountList, value); }

        private Account _selectedAccount;
        public Account SelectedAccount
        {
            get => _selectedAccount;
            set
            {
                SetProperty(ref _selectedAccount, value);

                // Clearing the selection leaves the ids already on Account unchanged.
                if (_selectedAccount != null)
                {
                    Account.ParentAccountId = _selectedAccount.Id;
                    // Choosing a parent also sets the account type id to the fixed value 112 and
                    // the group to Transactional.
                    Account.AccountTypeId = 112;
                    Account.AccountGroup = (int)AccountGroups.Transactional;
                }
            }
        }
        private List<Currency> _currencyList;
        public List<Currency> CurrencyList { get => _currencyList; set => SetProperty(ref _currencyList, value); }

        private Currency _selectedCurrency;
        public Currency SelectedCurrency
        {
            get => _selectedCurrency;
            set
            {
                SetProperty(ref _selectedCurrency, value);

                // A null currency only clears the selection; Account keeps the CurrencyId it
                // already had.
                if (_selectedCurrency != null)
                {
                    Account.CurrencyId = _selectedCurrency.Id;
                }

            }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor receiving the dependency injections
        /// </summary>
        /// <param name="currencyService">Currency service</param>
        public BankAccountFormViewModel(IConnectionService connectionService, INavigationService navigationService, ICurrencyService currencyService, IDialogService dialogService, ISettingsService settingService, IBankAccountService bankAccountService, IAccountService accountService) : base(connectionService, navigationService, dialogService, settingService)
        {
            // Account and BankAccount start as blank instances so that the selection setters and
            // bindings have objects to write into before InitializeAsync finishes.
            Account = new Account();
            BankAccount = new BankAccount();
            _bankAccountService = bankAccountService;
            _currencyService = currencyService;
            _accountService = accountService;
            _settingService = settingService;
        }
        #endregion

        #region Commands
        /// <summary>
        /// Property to get the cancel command
        /// </summary>
        public ICommand CancelCommand => new Command(OnCancelBankAccount);

        /// <summary>
        /// property to get the save command
        /// </summary>
        public ICommand SaveCommand => new Command(OnSaveBankAccount);

        /// <summary>
        /// Property to get the Currency change command
        /// </summary>
        public ICommand CurrencyChangeCommand => new Command<SelectionChangedEventArgs>(OnCurrencyChange);
        #endregion

        #region Methods
        /// <summary>
        /// Navigates back without saving.
        /// </summary>
        private async void OnCancelBankAccount()
        {
            using (var dlg = _dialogService.Loading("Loading"))
            {
                await _navigationService.NavigateBackAsync();
            }
        }

        /// <summary>
        /// Validates and saves the bank account.
        /// </summary>
        private async void OnSaveBankAccount()
        {

            // The dialog is not wrapped in a using block, so each outcome below hides it
            // explicitly.
            var dialog = _dialogService.Loading("Loading");
            dialog.Show();
            IsBusy = true;
            // On every save, the bank account is attached, and the account class, group and branch
            // list (the current BranchId only) are set, overriding any loaded values.
            Account.BankAccount = BankAccount;
            Account.AccountClass = AccountClasses.Assets;
            Account.AccountGroup = (int)AccountGroups.Transactional;
            Account.BranchIds = new int[] { BranchId };
            // Both validations run before the combined check, so the second object is still
            // validated when the first one fails.
            var accountValid = Account.ValidateProperties();
            var bankAccountValid = Account.BankAccount.ValidateProperties();
            if (accountValid && bankAccountValid)
            {
                ResponseModel<Account> dynamicResponse;
                // A BankAccount Id above zero means an existing record is edited; zero or less
                // means a new one is added.
                if (Account.BankAccount.Id > 0)
                {
                    dynamicResponse = await _accountService.EditAccount(Account);
                }
                else
                {
                    dynamicResponse = await _accountService.AddAccount(Account);
                }

                // The service can report success as either 201 Created or 200 OK.
                if (dynamicResponse.StatusCode == HttpStatusCode.Created || dynamicResponse.StatusCode == HttpStatusCode.OK)
                {
                    IsBusy = false;
                    // The message name is chosen from the Id sent, not the returned one, so a new
                    // record with Id 0 produces "AddBankAccount". The payload is the BankAccount
                    // from the reply.
                    MessagingCenter.Send(this, Account.BankAccount.Id > 0 ? "UpdateBankAccount" : "AddBankAccount", dynamicResponse?.Model.BankAccount);
                    await _navigationService.NavigateBackAsync();
                    dialog.Hide();
                }
                else
                {
                    dialog.Hide();
                    IsBusy = false;
                    // The toast shows ResponseError when it is set; otherwise it shows the Errors
                    // list joined with commas.
                    _dialogService.ShowToast(dynamicResponse.ResponseError != null ? dynamicResponse.ResponseError : string.Join(",", dynamicResponse.Errors.ToList()));
                }
            }
            else
            {
                // When validation fails, no request is sent and the page stays open.
                dialog.Hide();
                IsBusy = false;
            }
        }

        /// <summary>
        /// Clears the selected currency when the combo box text is emptied.
        /// </summary>
        /// <param name="e">Selection changed arguments</param>
        private void OnCurrencyChange(SelectionChangedEventArgs e)
        {
            // Only emptying the combo box text clears the selection; any other change is left to
            // the binding.
            if (e.Value == "")
            {
                SelectedCurrency = null;
            }
        }

        /// <summary>
        /// Loads the parent accounts and currencies, and the bank account to edit if given.
        /// </summary>
        public override async Task InitializeAsync(object data)
        {
            using (var dlg = _dialogService.Loading("Loading"))
            {
                var accntresponse = await _accountService.GetBankParentAccounts();
                AccountList = accntresponse.ModelList;
                // The parent account defaults to the one named "Bank". If none is found, the
                // setter receives null and changes nothing. In edit mode, this runs before Account
                // is replaced, so the values it sets go onto the blank Account.
                SelectedAccount = AccountList?.Find(a => a.Name == "Bank");

                var response = await _currencyService.GetAllCurrency();
                CurrencyList = response?.ModelList;
                // The currency entry is shown only when multi-currency is enabled and a new
                // account is being added.
                ShowEntry = MultiCurrencyEnable && data == null ? true : false;
                PageTitle = "Add Bank Account";
                if (data != null)
                {
                    PageTitle = "Edit Bank Account";
                    // When editing, data is cast to BankAccount, and its AccountId is used to
                    // fetch the full Account.
                    accntresponse = await _accountService.GetAccountById(((BankAccount)data).AccountId);
                    Account = accntresponse?.Model;
                    if (Account != null)
                    {
                        // BankAccount is taken from the loaded Account, so the form edits the same
                        // object that the save reattaches.
                        BankAccount = Account.BankAccount;
                        SelectedCurrency = CurrencyList?.Find(a => a.Id == Account?.CurrencyId);
                    }
                }
                else
                {
                    // When adding, the default CurrencyId is written to the selection, the Account
                    // and the BankAccount.
                    SelectedCurrency = CurrencyList?.Find(a => a.Id == CurrencyId);
                    Account.CurrencyId = CurrencyId;
                    BankAccount.CurrencyId = CurrencyId;
                }
            }
        }
        #endregion
    }
}
