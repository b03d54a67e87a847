/*
 * Drives a form for adding or editing one customer refund payment line. InitializeAsync fills the
 * payment-mode list and, when their flags allow, the detail A and detail B group lists. When it is
 * given an existing CustomerRefundDetail, it restores that detail's selections. Choosing a payment
 * mode loads bank or cash accounts and preselects one. Each Selected* setter writes the choice
 * straight onto the shared CustomerRefundDetail, so that object must exist before any setter runs.
 * Saving validates the detail, gives it a Guid if it has none, sends the same instance through
 * MessagingCenter and navigates back.
 */
using Acr.UserDialogs;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using LorroTix.Models;
using LorroTix.Constants;
using LorroTix.ViewModels.Base;
using System.Collections.Generic;
using LorroTix.Services.Interface;
using Syncfusion.SfAutoComplete.XForms;
using Syncfusion.XForms.ComboBox;
using LorroTix.Enumerations;

namespace LorroTix.ViewModels
{
    class CustomerRefundDetailPostViewModel : ViewModelBase
    {

        #region Private Variable
        private readonly IProjectService _projectService;
        private readonly IDetailAGroupService _detailAGroupService;
        private readonly IDetailBGroupService _detailBGroupService;
        private readonly IAccountService _accountService;
        private readonly ITaxesService _taxService;
        /// <summary>
        /// The detail being built. The constructor creates an empty one, and InitializeAsync
        /// replaces it with the passed-in object in edit mode, so edits then land on the caller's
        /// instance.
        /// </summary>
        private CustomerRefundDetail _customerRefundDetail;
        private List<EnumItem> _paymentModeList;
        private EnumItem _selectedPaymentMode;
        private List<Account> _accountList;
        private Account _selectedAccount;
        private List<DetailBGroup> _detailGroupBList;
        private DetailBGroup _selectedDetailGroupB;
        private List<DetailAGroup> _detailGroupAList;
        private DetailAGroup _selectedDetailGroupA;
        #endregion

        public CustomerRefundDetail CustomerRefundDetail
        {
            get => _customerRefundDetail;
            set => SetProperty(ref _customerRefundDetail, value);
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
        public Account SelectedAccount
        {
            get => _selectedAccount;
            // Keeps the account object and its id in step on the detail. This dereferences
            // CustomerRefundDetail, so it must not be null when the setter runs.
            set
            {
                SetProperty(ref _selectedAccount, value);
                // A cleared account leaves AccountId at 0 rather than null, unlike the group ids
                // below. For example, setting null gives AccountId 0 and Account null.
                CustomerRefundDetail.AccountId = _selectedAccount != null ? _selectedAccount.Id : 0;
                CustomerRefundDetail.Account = _selectedAccount;
            }
        }
        public List<DetailBGroup> DetailGroupBList
        {
            get => _detailGroupBList;
            set => SetProperty(ref _detailGroupBList, value);
        }
        public DetailBGroup SelectedDetailGroupB
        {
            get => _selectedDetailGroupB;
            set
            {
                SetProperty(ref _selectedDetailGroupB, value);
                // DetailBGroupId is nullable here, so clearing the selection writes null instead
                // of 0.
                CustomerRefundDetail.DetailBGroupId = _selectedDetailGroupB?.Id;
                CustomerRefundDetail.DetailBGroup = _selectedDetailGroupB;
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
                // As with group B, a null selection clears both the id and the navigation object
                // on the detail.
                CustomerRefundDetail.DetailAGroupId = _selectedDetailGroupA?.Id;
                CustomerRefundDetail.DetailAGroup = _selectedDetailGroupA;
            }
        }



        #region Constructor
        public CustomerRefundDetailPostViewModel(IConnectionService connectionService, INavigationService navigationService, IDialogService dialogService, ISettingsService settingService, IProjectService projectService, IDetailAGroupService detailAGroupService, IDetailBGroupService detailBGroupService, IAccountService accountService, ITaxesService taxService)
            : base(connectionService, navigationService, dialogService, settingService)
        {
            // Created before any setter can run, because the Selected* setters write into it.
            CustomerRefundDetail = new CustomerRefundDetail();
            _projectService = projectService;
            _detailAGroupService = detailAGroupService;
            _detailBGroupService = detailBGroupService;
            _taxService = taxService;
            _accountService = accountService;
        }
        #endregion

        #region Commands
        /// <summary>
        /// Each of these getters returns a new Command instance every time it is read.
        /// </summary>
        public ICommand SaveCommand => new Command(OnSaveCustomerRefundDetail);
        public ICommand CancelCommand => new Command(OnCancelCustomerRefundDetail);
        public ICommand PaymentModeChangeCommand => new Command<Syncfusion.SfAutoComplete.XForms.SelectionChangedEventArgs>(OnPaymentModeChange);
        public ICommand AccountChangeCommand => new Command<Syncfusion.XForms.ComboBox.SelectionChangedEventArgs>(OnAccountChange);
        public ICommand DetailAGroupChangeCommand => new Command<Syncfusion.XForms.ComboBox.SelectionChangedEventArgs>(OnDetailAGroupChange);
        public ICommand DetailBGroupChangeCommand => new Command<Syncfusion.XForms.ComboBox.SelectionChangedEventArgs>(OnDetailBGroupChange);



        private async void OnPaymentModeChange(Syncfusion.SfAutoComplete.XForms.SelectionChangedEventArgs e)
        {
            // An empty value clears only the selected mode. CustomerRefundDetail.PaymentMode, the
            // account list and ShowEntry keep their previous values.
            if (e.Value == "")
            {
                SelectedPaymentMode = null;

            }
            else
            {
                using (var loading = _dialogService.Loading("Loading"))
                {

                    // A null value skips the update, so the switch below runs on whatever mode was
                    // selected before.
                    if (e.Value != null)
                    {

                        var selectedItem = (EnumItem)e.Value;
                        SelectedPaymentMode = selectedItem;
                        // Enum.Parse maps the item's Name to a PaymentModes member and throws if
                        // the Name matches none.
                        CustomerRefundDetail.PaymentMode = (PaymentModes)Enum.Parse(typeof(PaymentModes), selectedItem.Name);
                    }

                    // Cheque, Draft and DirectDeposit load bank accounts, while Cash loads cash
                    // accounts. Each of these four restores the detail's current account by Id,
                    // otherwise picks the first entry, then clears BankName and shows the entry
                    // fields.
                    switch (SelectedPaymentMode?.Name)
                    {
                        case "Cheque":
                            {
                                var result = await _accountService.GetBankAccounts();
                                AccountList = result?.ModelList;
                                // If the detail's existing account is not in the newly loaded
                                // list, Find returns null and the setter resets AccountId to 0.
                                // For example, a bank account with Id 7 followed by a switch to
                                // Cash with no Id 7 leaves no account selected.
                                if (CustomerRefundDetail?.Account != null)
                                    SelectedAccount = AccountList?.Find(a => a.Id == CustomerRefundDetail?.Account?.Id);
                                else if (AccountList != null && AccountList.Count > 0)
                                    SelectedAccount = AccountList?.FirstOrDefault();

                                // BankName is reset on every mode change, so a value typed under
                                // one mode does not carry over to the next.
                                CustomerRefundDetail.BankName = null;
                                ShowEntry = true;
                                break;
                            }
                        case "Draft":
                            {
                                var result = await _accountService.GetBankAccounts();
                                AccountList = result?.ModelList;
                                if (CustomerRefundDetail?.Account != null)
                                    SelectedAccount = AccountList?.Find(a => a.Id == CustomerRefundDetail?.Account?.Id);
                                else if (AccountList != null && AccountList.Count > 0)
                                    SelectedAccount = AccountList?.FirstOrDefault();

                                CustomerRefundDetail.BankName = null;
                                ShowEntry = true;
                                break;
                            }
                        case "DirectDeposit":
                            {
                                var result = await _accountService.GetBankAccounts();
                                AccountList = result?.ModelList;
                                if (CustomerRefundDetail?.Account != null)
                                    SelectedAccount = AccountList?.Find(a => a.Id == CustomerRefundDetail?.Account?.Id);
                                else if (AccountList != null && AccountList.Count > 0)
                                    SelectedAccount = AccountList?.FirstOrDefault();
                                CustomerRefundDetail.BankName = null;
                                ShowEntry = true;
                                break;
                            }
                        case "Cash":
                            {

                                var result = await _accountService.GetCashAccounts();
                                AccountList = result?.ModelList;
                                if (CustomerRefundDetail?.Account != null)
                                    SelectedAccount = AccountList?.Find(a => a.Id == CustomerRefundDetail?.Account?.Id);
                                else if (AccountList != null && AccountList.Count > 0)
                                    SelectedAccount = AccountList?.FirstOrDefault();

                                CustomerRefundDetail.BankName = null;
                                ShowEntry = true;
                                break;
                            }
                        default:
                            // Reached when no mode is selected or the name matches none of the
                            // four cases. The account list and selection are left as they were.
                            ShowEntry = false;
                            break;
                    }
                }
            }
        }
        private void OnAccountChange(Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            // Only a cleared combo box is handled here. A non-empty value changes nothing in this
            // method.
            if (e.Value == "")
                SelectedAccount = null;
        }
        private void OnDetailAGroupChange(Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            if (e.Value == "")
                SelectedDetailGroupA = null;
        }

        private void OnDetailBGroupChange(Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            if (e.Value == "")
                SelectedDetailGroupB = null;
        }


        private async void OnCancelCustomerRefundDetail()
        {
            // The loading indicator stays up until back navigation finishes, then it is disposed.
            using (var loading = _dialogService.Loading("Loading"))
                await _navigationService.NavigateBackAsync();
        }
        private async void OnSaveCustomerRefundDetail()
        {
            // Unlike the other handlers, this dialog is shown and hidden by hand, so each branch
            // below must hide it.
            var dialog = _dialogService.Loading("Loading");
            dialog.Show();
            IsBusy = true;
            bool result = false;
            // Cheque and Draft pass an AccountId selector to ValidateProperties, while every other
            // mode calls it without one.
            if (CustomerRefundDetail.PaymentMode == PaymentModes.Cheque || CustomerRefundDetail.PaymentMode == PaymentModes.Draft)
            {
                result = CustomerRefundDetail.ValidateProperties(a => a.AccountId);
            }
            else
            {
                result = CustomerRefundDetail.ValidateProperties();
            }
            if (result)
            {
                // Clears the error styling on the detail once validation passes.
                CustomerRefundDetail.BorderColor = "Transparent";
                CustomerRefundDetail.DisplayError = false;
                IsBusy = false;
                // An existing Guid is kept, so a detail that is edited and saved again carries the
                // same Guid in its message.
                if (!_customerRefundDetail.CustomerRefundDetialGuid.HasValue)
                {
                    _customerRefundDetail.CustomerRefundDetialGuid = Guid.NewGuid();
                }
                // The message goes out before navigating back, and it carries the detail instance
                // itself.
                MessagingCenter.Send<CustomerRefundDetailPostViewModel, CustomerRefundDetail>(this, MessagingConstants.UpdateCustomerRefundDetailList, _customerRefundDetail);
                await _navigationService.NavigateBackAsync();

                    // The dialog is hidden only after navigation completes.
                    dialog.Hide();
            }
            else
            {
                    // On failed validation the page stays open and only the busy state and dialog
                    // are cleared.
                    IsBusy = false;
                    dialog.Hide();
            }
        }
            #endregion

            #region Base Override

            /// <summary>
            /// A null data argument means add mode. Any other value is cast to
            /// CustomerRefundDetail, which throws InvalidCastException for other types.
            /// </summary>
            public override async Task InitializeAsync(object data)
        {
            using (var loading = _dialogService.Loading("Loading"))
            {
                // ShowEntry starts hidden and turns on only once a recognised payment mode is
                // chosen.
                ShowEntry = false;
                PageTitle = "Add Payment detail";
                // Credit Card is removed by its Description, so it can never be chosen on this
                // form.
                PaymentModeList = EnumHelper.GetItems<PaymentModes>().Where(a => a.Description != "Credit Card").ToList();

                // Group lists load only when their flags are on. Otherwise they stay null, and the
                // restore steps below check the same flags before using them.
                if (DetailGroupAEnable)
                {
                    var detailGroupAData = await _detailAGroupService.GetAllDetailAGroup();
                    DetailGroupAList = detailGroupAData?.ModelList;
                }

                if (DetailGroupBEnable)
                {
                    var detailGroupBData = await _detailBGroupService.GetAllDetailBGroup();
                    DetailGroupBList = detailGroupBData?.ModelList;
                }

                if (data != null)
                {
                    PageTitle = "Edit Payment Detail ";
                    // Replaces the constructor's empty object, so every later setter writes to the
                    // passed-in detail.
                    CustomerRefundDetail = (CustomerRefundDetail)data;
                    if (CustomerRefundDetail?.PaymentMode != null)
                    {
                        // The match is by enum member name, and the parsed result is written back
                        // onto the detail. Setting SelectedPaymentMode directly does not run
                        // OnPaymentModeChange, so the account list is not loaded here.
                        SelectedPaymentMode = PaymentModeList?.Find(a => a.Name == CustomerRefundDetail.PaymentMode.ToString());
                        CustomerRefundDetail.PaymentMode = (PaymentModes)Enum.Parse(typeof(PaymentModes), SelectedPaymentMode.Name);
                    }
                    if (CustomerRefundDetail?.DetailBGroupId != null && DetailGroupBEnable)
                    {
                        // The lookup uses the detail's DetailBGroup object Id, not DetailBGroupId.
                        // This step is guarded only on DetailBGroupId being non-null.
                        SelectedDetailGroupB = DetailGroupBList.Find(a => a.Id == CustomerRefundDetail?.DetailBGroup?.Id);
                    }
                    if (CustomerRefundDetail?.DetailAGroupId != null && DetailGroupAEnable)
                    {
                        // Same restore as group B. If no list item matches, the setter overwrites
                        // DetailAGroupId and DetailAGroup with null.
                        SelectedDetailGroupA = DetailGroupAList.Find(a => a.Id == CustomerRefundDetail?.DetailAGroup?.Id);
                    }
                }

            }
        }
        #endregion 
    }
}
