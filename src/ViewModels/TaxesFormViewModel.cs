/*
 * Backs the add/edit tax form. InitializeAsync loads the account choices and, when it is given a
 * tax, reloads that tax and restores its in and out accounts. After that, the pickers and
 * checkboxes keep Tax's In/Out flags and account fields in step. SaveCommand validates the tax,
 * sends an add or an edit, and on success broadcasts the result and navigates back. Tax is shared
 * state that every selection setter writes into, and two flags decide whether a selection stores
 * an id or null: ShowEntry for the in side and IsValidForm for the out side.
 */
using Acr.UserDialogs;
using LorroTix.Models;
using LorroTix.Services.Interface;
using LorroTix.ViewModels.Base;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.ComboBox;
using SelectionChangedEventArgs = Syncfusion.XForms.ComboBox.SelectionChangedEventArgs;

namespace LorroTix.ViewModels
{
    internal class TaxesFormViewModel : ViewModelBase
    {
        #region fields
        readonly ITaxesService _taxService;
        readonly IAccountService _accountService;
        /// <summary>
        /// The model the form edits. It starts as a blank Tax and is replaced by the loaded tax in
        /// InitializeAsync.
        /// </summary>
        Tax tax;
        /// <summary>
        /// InitializeAsync assigns this list and accountOutList the same list instance, so both
        /// pickers offer identical accounts.
        /// </summary>
        List<Account> accountInList;
        Models.Account selectedAccountIn;
        List<Account> accountOutList;
        Models.Account selectedAccountOut;
        #endregion
        #region properties
        public Tax Tax
        {
            get { return tax; }
            set { SetProperty(ref tax, value); }
        }

        public List<Account> AccountInList
        {
            get { return accountInList; }
            set { SetProperty(ref accountInList, value); }
        }

        /// <summary>
        /// With ShowEntry on, a null selection stores 0 rather than null. With ShowEntry off,
        /// AccountInId becomes null whatever is picked, while AccountIn always mirrors the
        /// selection. For example, picking account 7 while ShowEntry is off leaves AccountInId null
        /// but AccountIn set to account 7.
        /// </summary>
        public Models.Account SelectedAccountIn
        {
            get { return selectedAccountIn; }
            set {
                SetProperty(ref selectedAccountIn, value);
                if (ShowEntry)
                {
                    Tax.AccountInId = selectedAccountIn != null ? selectedAccountIn.Id : 0;
                }
                else
                {
                    Tax.AccountInId = null;
                }
                Tax.AccountIn = selectedAccountIn;
            }
        }

        public List<Account> AccountOutList
        {
            get { return accountOutList; }
            set { SetProperty(ref accountOutList, value); }
        }

        /// <summary>
        /// Follows the same rule as SelectedAccountIn, but gated by IsValidForm: on stores the id
        /// (0 when nothing is selected), off stores null. AccountOut follows the selection in both
        /// branches.
        /// </summary>
        public Models.Account SelectedAccountOut
        {
            get { return selectedAccountOut; }
            set {
                SetProperty(ref selectedAccountOut, value);

                if (IsValidForm) {
                    Tax.AccountOutId = selectedAccountOut != null ? selectedAccountOut.Id : 0;
                    Tax.AccountOut = selectedAccountOut;
                }
                else
                {
                    Tax.AccountOutId = null;
                    Tax.AccountOut = selectedAccountOut;
                }
            }
        }
        #endregion

        #region constructor

        public TaxesFormViewModel(IConnectionService connectionService, ITaxesService taxService,INavigationService navigationService, 
            IAccountService accountService, IDialogService dialogService,ISettingsService settingService) : base(connectionService,navigationService,dialogService,settingService)
        {
            // Created up front because the selection setters dereference Tax, and they can fire
            // before InitializeAsync supplies a loaded tax.
            Tax = new Tax();
            _accountService = accountService;
            _taxService = taxService;
        }
        #endregion

        #region command

        /// <summary>
        /// Each read of the property builds a new Command with no CanExecute predicate.
        /// </summary>
        public ICommand SaveCommand
        {
            get
            {
                return new Xamarin.Forms.Command(OnSaveTax);
            }
        }

        public ICommand CancelCommand
        {
            get
            {
                return new Xamarin.Forms.Command(OnCancelTax);
            }
        }

        #endregion
        #region private method

        private async void OnCancelTax()
        {
            // The loading dialog is disposed only after the back navigation completes.
            using (_dialogService.Loading("Loading"))
            {
                await _navigationService.NavigateBackAsync();
            }
        }

        /// <summary>
        /// Every branch hides the progress dialog and clears IsBusy itself, because the dialog is
        /// not wrapped in a using block.
        /// </summary>
        private async void OnSaveTax()
        {
            IProgressDialog dialog = _dialogService.Loading("Loading");
            dialog.Show();
            IsBusy = true;
            // When validation fails, the method only hides the dialog; it shows no toast.
            if (Tax.ValidateProperties())
            {
                // At least one direction flag must be set. The picker handlers set these flags,
                // not the checkboxes.
                if(Tax.In == true || Tax.Out == true)
                {
                    // An Id above 0 marks an existing tax, so the whole Tax is sent as an edit.
                    // Otherwise the fields are copied into a new AddTaxModel. Rate must hold a
                    // value at this point, since .Value on an empty nullable throws.
                    var response = Tax.Id > 0 ? await _taxService.EditTax(Tax) : await _taxService.AddTax(new Models.AddTaxModel { Name = Tax.Name, Abbreviation = Tax.Abbreviation, rate = Tax.Rate.Value, In = Tax.In, Out = Tax.Out, accountInId = Tax.AccountInId, accountOutId = Tax.AccountOutId });
                    
                    // Both 201 Created and 200 OK count as success.
                    if ((response.StatusCode == HttpStatusCode.Created) || (response.StatusCode == HttpStatusCode.OK))
                    {
                        IsBusy = false;
                        // The message name comes from Id, and TaxesListViewModel reloads its list
                        // for either name. The message is sent before navigating back.
                        MessagingCenter.Send(this, (Tax.Id > 0 ? "UpdateTax" : "AddTax"), response?.Model);

                        _taxService.Save(response?.Model);
                        await _navigationService.NavigateBackAsync();
                        dialog.Hide();
                    }
                    else
                    {
                        dialog.Hide();
                        IsBusy = false;
                        // ResponseError takes precedence. Otherwise the Errors are joined with
                        // commas, so ["Name required","Rate invalid"] becomes "Name required,Rate
                        // invalid".
                        _dialogService.ShowToast(response.ResponseError != null ? response.ResponseError : string.Join(",", response.Errors.ToList()));

                    }
                }
                else
                {
                    dialog.Hide();
                    IsBusy = false;
                    _dialogService.ShowToast("Please select at least 1 account.");
                }
            }
            else
            {
                dialog.Hide();
                IsBusy = false;
            }
        }

        public ICommand AccountInChangeCommand
        {
            get { return new Command<SelectionChangedEventArgs>(OnAccountInChange); }
        }

        /// <summary>
        /// An empty Value means the picker was cleared: In is turned off and the selection is
        /// cleared, and the SelectedAccountIn setter then stores 0 or null depending on ShowEntry.
        /// Any other value only sets In, because the selection itself arrives through
        /// SelectedAccountIn.
        /// </summary>
        private void OnAccountInChange(SelectionChangedEventArgs e)
        {
            if(e.Value == "")
            {
                Tax.In = false;
                SelectedAccountIn = null;
            }
            else
            {
                Tax.In = true;
            }
        }

        public ICommand AccountOutChangeCommand
        {
            get { return new Command<SelectionChangedEventArgs>(OnAccountOutChange); }
        }

        /// <summary>
        /// Mirrors OnAccountInChange for the out picker, working on Out and SelectedAccountOut.
        /// </summary>
        private void OnAccountOutChange(SelectionChangedEventArgs e)
        {
            if (e.Value == "")
            {
                Tax.Out = false;
                SelectedAccountOut = null;
            }
            else
            {
                Tax.Out = true;
            }
        }

        public ICommand CheckBoxStateChange
        {
            get { return new Command<StateChangedEventArgs>(OnCheckBoxStateChange); }
        }

        /// <summary>
        /// The order matters here. ShowEntry is set to false before SelectedAccountIn is cleared,
        /// so the setter writes null to AccountInId rather than 0.
        /// </summary>
        private void OnCheckBoxStateChange(StateChangedEventArgs e)
        {
            if (e.IsChecked == true)
            {
                ShowEntry = true;
            }
            else
            {
                ShowEntry = false;
                SelectedAccountIn = null;
            }
        }

        public ICommand CheckBoxStateChange2
        {
            get { return new Command<StateChangedEventArgs>(OnCheckBoxStateChange2); }
        }

        /// <summary>
        /// Applies the same ordering as OnCheckBoxStateChange: IsValidForm goes false first, so
        /// clearing SelectedAccountOut stores a null AccountOutId.
        /// </summary>
        private void OnCheckBoxStateChange2(StateChangedEventArgs e)
        {
            if (e.IsChecked == true)
            {
                IsValidForm = true;
            }
            else
            {
                IsValidForm = false;
                SelectedAccountOut = null;
            }
        }

        #endregion

        #region virtual method

        public override async Task InitializeAsync(Object data)
        {
            using (_dialogService.Loading("Loading"))
            {
                PageTitle = "Add Tax";
                // If the service returns null, both lists stay null.
                var accounts = (await _accountService.GetAccountsForTaxes())?.ModelList;
                AccountOutList = accounts;
                AccountInList = accounts;
                // A non-null argument is the tax tapped in the list. It is reloaded by Id, so the
                // form edits the server copy (the tapped tax when no copy comes back).
                if (data != null)
                {
                    PageTitle = "Edit Tax";
                    var tax = await _taxService.GetTaxes(((Models.Tax)data).Id);
                    Tax = tax?.Model ?? (Models.Tax)data;
                    // ShowEntry is set before the selection so the setter keeps the id instead of
                    // nulling it. If the id is not in AccountInList, FirstOrDefault yields null
                    // and the setter stores 0.
                    if (Tax?.AccountInId != null)
                    {
                        ShowEntry = true;
                        SelectedAccountIn = AccountInList.FirstOrDefault(x => x.Id == Tax.AccountInId);
                    }
                    // Uses the same ordering for the out side: IsValidForm first, then the lookup,
                    // and an unmatched id ends up as 0.
                    if (Tax?.AccountOutId != null)
                    {
                        IsValidForm = true;
                        SelectedAccountOut = AccountOutList.FirstOrDefault(x => x.Id == Tax.AccountOutId);
                    }

                }
            }
        }
        #endregion
    }
}
