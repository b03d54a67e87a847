/*
 * Backs an add/edit form for one customer payment detail line. InitializeAsync fills the
 * payment-mode list and, when their flags allow, the detail group A and B lists. Given an existing
 * detail, it then selects the matching entries in those lists. Picking a payment mode loads cash
 * or bank accounts and clears or keeps the account and instrument fields to suit that mode. The
 * Selected* account and group setters write the chosen object and its id into
 * CustomerPaymentDetail, so that object must exist before any of them runs. Saving validates the
 * detail and, on success, broadcasts it through MessagingCenter instead of storing it here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

using Xamarin.Forms;
using LorroTix.Services.Interface;
using LorroTix.ViewModels.Base;
using System.Linq.Expressions;
using LorroTix.Constants;
using LorroTix.Models;
using Syncfusion.SfAutoComplete.XForms;
using Syncfusion.XForms.ComboBox;
using LorroTix.Services;

namespace LorroTix.ViewModels
{
    class CustomerPaymentDetailPostViewModel : ViewModelBase
    {
        #region fields
        readonly IProjectService _projectService;
        readonly IDetailAGroupService _detailAGroupService;
        readonly IDetailBGroupService _detailBGroupService;
        readonly IAccountService _accountService;
        readonly ITaxesService _taxService;
        /// <summary>
        /// The detail being edited. The constructor creates a blank one, InitializeAsync replaces
        /// it when editing, and every Selected* setter writes into it.
        /// </summary>
        CustomerPaymentDetail _customerPaymentDetail;
        List<EnumItem> _paymentModeList;
        EnumItem _selectedPaymentMode;
        List<Account> _accountList;
        Account _selectedAccount;
        List<DetailBGroup> _detailGroupBList;
        DetailBGroup _selectedDetailGroupB;
        List<DetailAGroup> _detailGroupAList;
        DetailAGroup _selectedDetailGroupA;
        #endregion

        #region properties
        public CustomerPaymentDetail CustomerPaymentDetail
        {
            get => _customerPaymentDetail;
            set => SetProperty(ref _customerPaymentDetail, value);
        }

        public List<EnumItem> PaymentModeList
        {
            get => _paymentModeList;
            set => SetProperty(ref _paymentModeList, value);
        }

        public EnumItem SelectedPaymentMode
        {
            get => _selectedPaymentMode;
            set => SetProperty(ref _selectedPaymentMode, value);
        }

        public List<Account> AccountList
        {
            get => _accountList;
            set => SetProperty(ref _accountList, value);
        }
        /// <summary>
        /// Setting an account copies its Id into AccountId, or 0 when the account is null, and
        /// stores the object itself. For example, choosing account 7 leaves AccountId 7, and
        /// clearing the choice leaves AccountId 0.
        /// </summary>
        public Account SelectedAccount
        {
            get => _selectedAccount;
            set
            {
                SetProperty(ref _selectedAccount, value);
                CustomerPaymentDetail.AccountId = _selectedAccount != null ? _selectedAccount.Id : 0;
                CustomerPaymentDetail.Account = _selectedAccount;
            }
        }
        public List<DetailBGroup> DetailGroupBList
        {
            get => _detailGroupBList;
            set => SetProperty(ref _detailGroupBList, value);
        }
        /// <summary>
        /// Unlike the account setter, a null group leaves DetailBGroupId null rather than 0,
        /// because the id is taken with ?.Id.
        /// </summary>
        public DetailBGroup SelectedDetailGroupB
        {
            get => _selectedDetailGroupB;
            set
            {
                SetProperty(ref _selectedDetailGroupB, value);
                CustomerPaymentDetail.DetailBGroupId = _selectedDetailGroupB?.Id;
                CustomerPaymentDetail.DetailBGroup = _selectedDetailGroupB;
            }
        }
        public List<DetailAGroup> DetailGroupAList
        {
            get => _detailGroupAList;
            set => SetProperty(ref _detailGroupAList, value);
        }
        public DetailAGroup SelectedDetailGroupA
        {
            get => _selectedDetailGroupA;
            set
            {
                SetProperty(ref _selectedDetailGroupA, value);
                CustomerPaymentDetail.DetailAGroupId = _selectedDetailGroupA?.Id;
                CustomerPaymentDetail.DetailAGroup = _selectedDetailGroupA;
            }
        }
        #endregion
        #region constructor
        public CustomerPaymentDetailPostViewModel(IConnectionService connectionService
            , INavigationService navigationService
            , IDialogService dialogService
            , ISettingsService settingService
            , IProjectService projectService
            , IDetailAGroupService detailAGroupService
            , IDetailBGroupService detailBGroupService
            , IAccountService accountService
            , ITaxesService taxService) : base(connectionService, navigationService, dialogService, settingService)
        {
            // Created before any setter can run, because the Selected* setters dereference
            // CustomerPaymentDetail without a null check. The instrument date starts at today with
            // no time part.
            CustomerPaymentDetail = new CustomerPaymentDetail()
            {
                InstrumentDate = DateTime.Now.Date
            };
            _projectService = projectService;
            _detailAGroupService = detailAGroupService;
            _detailBGroupService = detailBGroupService;
            _taxService = taxService;
            _accountService = accountService;
        }

        #endregion

        #region commands
        /// <summary>
        /// Each of these expression-bodied properties builds a new Command every time it is read.
        /// </summary>
        public ICommand SaveCommand => new Command(OnSaveCustomerPaymentDetail);
        public ICommand CancelCommand => new Command(OnCancelCustomerPaymentDetail);
        /// <summary>
        /// The mode and account pickers use the autocomplete event type and the group pickers use
        /// the combo-box one, so each handler's parameter type must match its control.
        /// </summary>
        public ICommand PaymentModeChangeCommand => new Command<Syncfusion.SfAutoComplete.XForms.SelectionChangedEventArgs>(OnPaymentModeChange);
        public ICommand AccountChangeCommand => new Command<Syncfusion.SfAutoComplete.XForms.SelectionChangedEventArgs>(OnAccountChange);
        public ICommand DetailAGroupChangeCommand => new Command<Syncfusion.XForms.ComboBox.SelectionChangedEventArgs>(OnDetailAGroupChange);
        public ICommand DetailBGroupChangeCommand => new Command<Syncfusion.XForms.ComboBox.SelectionChangedEventArgs>(OnDetailBGroupChange);
        #endregion
        #region methods
        private async void OnPaymentModeChange(Syncfusion.SfAutoComplete.XForms.SelectionChangedEventArgs e)
        {
            // An empty-string value clears the selected mode and returns before the loading dialog
            // and any account lookup.
            if (e.Value == (object)"")
            {
                SelectedPaymentMode = null;
                return;
            }
            using (_dialogService.Loading("Loading"))
            {
                // A null value skips this assignment, so the switch below runs on whichever mode
                // was already selected.
                if (e.Value != null)
                {
                    var value = (EnumItem)e.Value;
                    SelectedPaymentMode = value;
                    // The enum is parsed from the item's Name, so each EnumItem name must match a
                    // PaymentModes member exactly.
                    CustomerPaymentDetail.PaymentMode = (Enumerations.PaymentModes)Enum.Parse(typeof(Enumerations.PaymentModes), value.Name);
                }
                switch (SelectedPaymentMode?.Name)
                {

                    case "Cash":

                        var accountResponse = await _accountService.GetCashAccounts();
                        AccountList = accountResponse?.ModelList;
                        // An existing account, as when editing, is looked up again by Id in the
                        // fresh list. If it is absent, Find gives null and the setter stores
                        // AccountId 0. Otherwise the first account in the list becomes the
                        // default.
                        if (CustomerPaymentDetail?.Account != null)
                        {
                            SelectedAccount = AccountList?.Find(a => a.Id == CustomerPaymentDetail?.Account?.Id);
                        }
                        else if (AccountList != null && AccountList.Count > 0)
                        {
                            SelectedAccount = AccountList?.FirstOrDefault();
                        }

                        // Cash carries no instrument, so bank name, instrument number and date are
                        // cleared, including the date the constructor preset.
                        CustomerPaymentDetail.BankName = null;
                        CustomerPaymentDetail.InstrumentNumber = null;
                        CustomerPaymentDetail.InstrumentDate = null;
                        ShowEntry = true;
                        break;
                    case "Cheque":
                        // The account fields are cleared on the detail directly, not through
                        // SelectedAccount, so _selectedAccount and AccountList keep their previous
                        // values.
                        CustomerPaymentDetail.AccountId = null;
                        CustomerPaymentDetail.Account = null;
                        ShowEntry = false;

                        break;
                    case "Draft":
                        CustomerPaymentDetail.AccountId = null;
                        CustomerPaymentDetail.Account = null;
                        ShowEntry = false;

                        break;
                    // CreditCard has no body of its own and falls through to DirectDeposit, so
                    // both modes load bank accounts and share the same clearing.
                    case "CreditCard":


                    case "DirectDeposit":
                        var bankAccountResponse = await _accountService.GetBankAccounts();
                        AccountList = bankAccountResponse?.ModelList;

                        if (CustomerPaymentDetail?.Account != null)
                        {
                            SelectedAccount = AccountList?.Find(a => a.Id == CustomerPaymentDetail?.Account?.Id);
                        }
                        else if (AccountList != null && AccountList.Count > 0)
                        {
                            SelectedAccount = AccountList?.FirstOrDefault();
                        }
                        CustomerPaymentDetail.BankName = null;
                        CustomerPaymentDetail.InstrumentNumber = null;
                        CustomerPaymentDetail.InstrumentDate = null;
                        ShowEntry = true;
                        break;
                    // A null or unmatched mode only sets ShowEntry false and leaves the account
                    // and instrument fields untouched.
                    default:
                        ShowEntry = false;
                        break;
                }
            }
        }

        private void OnAccountChange(Syncfusion.SfAutoComplete.XForms.SelectionChangedEventArgs e)
        {
            // Only an empty-string value is acted on. Any other value returns without changing
            // anything here.
            if (e.Value == (object)"")
            {
                SelectedAccount = null;
                return;
            }
        }

        private void OnDetailAGroupChange(Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            if (e.Value == (object)"")
            {
                SelectedDetailGroupA = null;
                return;
            }
        }

        private void OnDetailBGroupChange(Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            if (e.Value == (object)"")
            {
                SelectedDetailGroupB = null;
                return;
            }
        }

        private async void OnCancelCustomerPaymentDetail()
        {
            // Cancel navigates back without saving the line, new or edited.
            using (_dialogService.Loading("Loading"))
            {
                await _navigationService.NavigateBackAsync();
            }
        }
        /// <summary>
        /// The loading dialog is shown and hidden by hand rather than through using, so both the
        /// success path and the failure path must call Hide.
        /// </summary>
        private void OnSaveCustomerPaymentDetail()
        {
            var dialogLoading = _dialogService.Loading("Loading");
            dialogLoading.Show();
            IsBusy = true;
            var result = false;
            // Each mode passes its own property selectors to ValidateProperties. Cash, CreditCard and
            // DirectDeposit share one set, Cheque and Draft another, and every other mode
            // gets the plain call.
            switch (CustomerPaymentDetail.PaymentMode)
            {
                case Enumerations.PaymentModes.Cash:
                case Enumerations.PaymentModes.CreditCard:
                case Enumerations.PaymentModes.DirectDeposit:
                    result = this.CustomerPaymentDetail.ValidateProperties(a => a.InstrumentNumber, a => a.InstrumentDate);
                    break;
                case Enumerations.PaymentModes.Cheque:
                case Enumerations.PaymentModes.Draft:
                    result = this.CustomerPaymentDetail.ValidateProperties(a => a.AccountId);
                    break;
                default:
                    result = this.CustomerPaymentDetail.ValidateProperties();
                    break;
            }

            // On success the error styling is reset before the detail is sent on.
            if (result)
            {
                CustomerPaymentDetail.BorderColor = "Transparent";
                CustomerPaymentDetail.DisplayError = false;
                IsBusy = false;
                // A new line gets a Guid on its first save, while an edited line keeps the one it
                // has, so repeated saves of the same detail carry the same Guid.
                if (!_customerPaymentDetail.CustomerPaymentDetailGuid.HasValue)
                {
                    _customerPaymentDetail.CustomerPaymentDetailGuid = Guid.NewGuid();
                }
                // Subscribers to UpdateCustomerPaymentDetailList receive the detail. This method
                // neither navigates back nor stores it.
                MessagingCenter.Send(this, MessagingConstants.UpdateCustomerPaymentDetailList, _customerPaymentDetail);
                dialogLoading.Hide();
                return;
            }
            // On failure nothing is sent and the page stays open.
            IsBusy = false;
            dialogLoading.Hide();
        }

        /// <summary>
        /// The lists are loaded before the passed detail is applied, because the edit branch below
        /// matches against them with Find.
        /// </summary>
        public override async Task InitializeAsync(object data)
        {
            using (_dialogService.Loading("Loading"))
            {
                ShowEntry = false;
                IsEnabled = true;
                PageTitle = "Add Payment Detail";
                #region payment mode
                // Every PaymentModes member becomes an EnumItem, so a mode can later be matched to
                // its item by name.
                PaymentModeList = Models.EnumHelper.GetItems<Enumerations.PaymentModes>().ToList();
                #endregion

                #region detail group A
                // Group lists are fetched only when their flag is on and otherwise stay unset,
                // which is why the edit branch checks the same flag before calling Find on them.
                if (DetailGroupAEnable)
                {
                    var detailGroupA = await _detailAGroupService.GetAllDetailAGroup();
                    DetailGroupAList = detailGroupA?.ModelList;
                }
                #endregion

                #region detail group B
                if (DetailGroupBEnable)
                {
                    var detailGroupB = await _detailBGroupService.GetAllDetailBGroup();
                    DetailGroupBList = detailGroupB?.ModelList;
                }
                #endregion

                if (data != null)
                {
                    PageTitle = "Edit Payment Detail";
                    // The passed object becomes the detail that the Selected* setters write into.
                    CustomerPaymentDetail = (CustomerPaymentDetail)data;
                    if (CustomerPaymentDetail?.PaymentMode != null)
                    {
                        // The mode is mapped to its list item through its ToString name and then
                        // parsed back from that item. When the names match, this round trip leaves
                        // PaymentMode unchanged. Setting SelectedPaymentMode here only updates the
                        // property; accounts are loaded by OnPaymentModeChange, not here.
                        SelectedPaymentMode = PaymentModeList?.Find(a=>a.Name == CustomerPaymentDetail.PaymentMode.ToString());
                        CustomerPaymentDetail.PaymentMode = (Enumerations.PaymentModes)Enum.Parse(typeof(Enumerations.PaymentModes), SelectedPaymentMode.Name);
                    }
                    if (CustomerPaymentDetail?.DetailBGroupId != null && DetailGroupBEnable)
                    {
                        // The match uses the nested DetailBGroup's Id, not DetailBGroupId. The
                        // setter then overwrites both fields with the found item, or with null if
                        // none matches.
                        SelectedDetailGroupB = DetailGroupBList.Find(a => a.Id == CustomerPaymentDetail?.DetailBGroup?.Id);
                    }
                    if (CustomerPaymentDetail?.DetailAGroupId != null && DetailGroupAEnable)
                    {
                        // The same rule applies to group A: matching is by DetailAGroup's Id, and
                        // a miss clears DetailAGroupId and DetailAGroup.
                        SelectedDetailGroupA = DetailGroupAList.Find(a => a.Id == CustomerPaymentDetail?.DetailAGroup?.Id);
                    }

                }
            }


        }
        #endregion
    }
}
