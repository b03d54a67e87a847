/*
 * View model for a form that edits a single vendor payment detail. InitializeAsync loads the
 * payment modes and any enabled detail group lists, and restores the selections when an existing
 * detail is passed in. The selection setters copy each choice into VendorPaymentDetail. A payment
 * mode change loads bank or cash accounts into AccountList. Save validates the detail and
 * broadcasts it through MessagingCenter instead of navigating. The setters dereference
 * VendorPaymentDetail, so it must be non-null whenever a selection is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using LorroTix.Constants;
using LorroTix.Enumerations;
using LorroTix.Models;
using LorroTix.Services.Interface;
using LorroTix.ViewModels.Base;
using Syncfusion.SfAutoComplete.XForms;
using Syncfusion.XForms.ComboBox;
using Xamarin.Forms;
using SelectionChangedEventArgs = Syncfusion.SfAutoComplete.XForms.SelectionChangedEventArgs;
using ComboBoxSelectionChangedEventArgs = Syncfusion.XForms.ComboBox.SelectionChangedEventArgs;
namespace LorroTix.ViewModels
{
    /// <summary>
    /// Holds the detail being edited plus the lists and selections bound to its pickers; the
    /// selections are kept in step with the detail's id and object fields.
    /// </summary>
    internal class VendorPaymentDetailFormViewModel : ViewModelBase
    {
        #region Private Member
        private readonly IProjectService _projectService;
        private readonly IDetailAGroupService _detailAGroupService;
        private readonly IDetailBGroupService _detailBGroupService;
        private readonly IAccountService _accountService;
        private readonly ITaxesService _taxService;

        #endregion

        #region Public member

        private VendorPaymentDetail _vendorPaymentDetail;
        public VendorPaymentDetail VendorPaymentDetail
        {
            get { return _vendorPaymentDetail; }
            set { SetProperty(ref _vendorPaymentDetail, value); }
        }

        private List<EnumItem> _paymentModeList;
        public List<EnumItem> PaymentModeList
        {
            get { return _paymentModeList; }
            set { SetProperty(ref _paymentModeList, value); }
        }

        private EnumItem _selectedPaymentMode;
        public EnumItem SelectedPaymentMode
        {
            get { return _selectedPaymentMode; }
            set { SetProperty(ref _selectedPaymentMode, value); }
        }

        private List<Account> _accountList;
        public List<Account> AccountList
        {
            get { return _accountList; }
            set { SetProperty(ref _accountList, value); }
        }

        private Account _selectedAccount;
        public Account SelectedAccount
        {
            get { return _selectedAccount; }
            // The setter writes to the detail even when SetProperty sees no change, so AccountId
            // and Account always mirror the selection; clearing writes 0 and null.
            set
            {
                SetProperty(ref _selectedAccount, value);
                VendorPaymentDetail.AccountId = _selectedAccount != null ? _selectedAccount.Id : 0;
                VendorPaymentDetail.Account = _selectedAccount;
            }
        }

        private List<DetailBGroup> _detailGroupBList;
        public List<DetailBGroup> DetailGroupBList
        {
            get { return _detailGroupBList; }
            set { SetProperty(ref _detailGroupBList, value); }
        }

        private DetailBGroup _selectedDetailGroupB;
        public DetailBGroup SelectedDetailGroupB
        {
            get { return _selectedDetailGroupB; }
            // A null selection writes a null DetailBGroupId, so clearing the picker removes the
            // group from the detail.
            set
            {
                SetProperty(ref _selectedDetailGroupB, value);
                VendorPaymentDetail.DetailBGroupId = _selectedDetailGroupB?.Id;
                VendorPaymentDetail.DetailBGroup = _selectedDetailGroupB;
            }
        }

        private List<DetailAGroup> _detailGroupAList;
        public List<DetailAGroup> DetailGroupAList
        {
            get { return _detailGroupAList; }
            set { SetProperty(ref _detailGroupAList, value); }
        }

        private DetailAGroup _selectedDetailGroupA;
        public DetailAGroup SelectedDetailGroupA
        {
            get { return _selectedDetailGroupA; }
            // Same pattern as group B: the id comes from the selection with ?., so a cleared
            // selection stores null.
            set
            {
                SetProperty(ref _selectedDetailGroupA, value);
                VendorPaymentDetail.DetailAGroupId = _selectedDetailGroupA?.Id;
                VendorPaymentDetail.DetailAGroup = _selectedDetailGroupA;
            }
        }
        #endregion

        #region Constructor
        public VendorPaymentDetailFormViewModel(IConnectionService connectionService,
            INavigationService navigationService, IDialogService dialogService, ISettingsService settingService,
            IProjectService projectService,
            IDetailAGroupService detailAGroupService, IDetailBGroupService detailBGroupService, IAccountService accountService,
            ITaxesService taxService
            ) : base(connectionService, navigationService, dialogService, settingService)

        {
            // Creates an empty detail so the selection setters can run before InitializeAsync; an
            // edit replaces it with the caller's object.
            VendorPaymentDetail = new VendorPaymentDetail();
            _projectService = projectService;
            _detailAGroupService = detailAGroupService;
            _detailBGroupService = detailBGroupService;
            _taxService = taxService;
            _accountService = accountService;
        }
        #endregion

        #region Command

        /// <summary>
        /// Expression-bodied, so each read of a command property builds a new Command bound to the
        /// same handler.
        /// </summary>
        public ICommand SaveCommand => new Command(OnSaveVendorPaymentDetail);

        public ICommand CancelCommand => new Command(OnCancelVendorPaymentDetail);

        public ICommand PaymentModeChangeCommand => new Command<SelectionChangedEventArgs>(OnPaymentModeChange);

        public ICommand AccountChangeCommand => new Command<ComboBoxSelectionChangedEventArgs>(OnAccountChange);
        public ICommand DetailAGroupChangeCommand => new Command<ComboBoxSelectionChangedEventArgs>(OnDetailAGroupChange);

        public ICommand DetailBGroupChangeCommand => new Command<ComboBoxSelectionChangedEventArgs>(OnDetailBGroupChange);




        #endregion

        #region EventHandler

        /// <summary>
        /// async void because it runs as a command handler; exceptions from the account services
        /// are not returned to any caller.
        /// </summary>
        private async void OnPaymentModeChange(SelectionChangedEventArgs e)
        {
            // A cleared entry drops the mode and returns before any accounts are loaded;
            // AccountList and the detail's PaymentMode keep their previous values.
            if (e.Value == "")
            {
                SelectedPaymentMode = null;
                return;
            }

            using (_dialogService.Loading("Loading"))
            {
                // With a null value the mode stays as it was, and the switch below reloads
                // accounts for the current SelectedPaymentMode.
                if (e.Value != null)
                {
                    EnumItem item = (EnumItem)e.Value;
                    this.SelectedPaymentMode = item;
                    // Converts the item's Name back to the enum; a name that matches no
                    // PaymentModes member makes Enum.Parse throw.
                    this.VendorPaymentDetail.PaymentMode = (PaymentModes)Enum.Parse(typeof(PaymentModes), item.Name);
                }

                // Cheque, Draft and DirectDeposit load bank accounts, Cash loads cash accounts,
                // and any other mode or a null mode only hides the entry.
                switch (this.SelectedPaymentMode?.Name)
                {
                    case nameof(PaymentModes.Cheque):
                        {
                            var response = await this._accountService.GetBankAccounts();
                            AccountList = response?.ModelList;
                            // Keeps an existing account by Id if the new list contains it,
                            // otherwise picks the first one. Example: a detail on account 7
                            // switched to Cash, where 7 is absent, gets null from Find, so
                            // AccountId becomes 0 and Account null. A later switch then picks the
                            // first account.
                            if (VendorPaymentDetail?.Account != null)
                            {
                                SelectedAccount = AccountList?.Find(a => a.Id == VendorPaymentDetail?.Account?.Id);

                            }
                            else if (AccountList != null && AccountList.Count > 0)
                            {
                                SelectedAccount = AccountList?.FirstOrDefault();
                            }
                            // Each account-backed mode clears BankName, so a value typed under an
                            // earlier mode does not carry over.
                            VendorPaymentDetail.BankName = null;
                            ShowEntry = true;
                            break;
                        }
                    case nameof(PaymentModes.Draft):
                        {
                            var response = await this._accountService.GetBankAccounts();
                            AccountList = response?.ModelList;
                            if (VendorPaymentDetail?.Account != null)
                            {
                                SelectedAccount = AccountList?.Find(a => a.Id == VendorPaymentDetail?.Account?.Id);

                            }
                            else if (AccountList != null && AccountList.Count > 0)
                            {
                                SelectedAccount = AccountList?.FirstOrDefault();
                            }
                            VendorPaymentDetail.BankName = null;
                            ShowEntry = true;
                            break;
                        }
                    case nameof(PaymentModes.DirectDeposit):
                        {
                            // Same bank-account load and reselection as Cheque and Draft.
                            var response = await this._accountService.GetBankAccounts();
                            AccountList = response?.ModelList;
                            if (VendorPaymentDetail?.Account != null)
                            {
                                SelectedAccount = AccountList?.Find(a => a.Id == VendorPaymentDetail?.Account?.Id);

                            }
                            else if (AccountList != null && AccountList.Count > 0)
                            {
                                SelectedAccount = AccountList?.FirstOrDefault();
                            }
                            VendorPaymentDetail.BankName = null;
                            ShowEntry = true;
                            break;
                        }

                    case nameof(PaymentModes.Cash):
                        {
                            // Cash is the only mode that draws from GetCashAccounts, so a bank
                            // account kept from a Cheque selection is replaced by the first cash
                            // account unless its Id also appears in this list.
                            var response = await this._accountService.GetCashAccounts();
                            AccountList = response?.ModelList;
                            if (VendorPaymentDetail?.Account != null)
                            {
                                SelectedAccount = AccountList?.Find(a => a.Id == VendorPaymentDetail?.Account?.Id);

                            }
                            else if (AccountList != null && AccountList.Count > 0)
                            {
                                SelectedAccount = AccountList?.FirstOrDefault();
                            }
                            VendorPaymentDetail.BankName = null;
                            ShowEntry = true;
                            break;
                        }

                    default:
                        {
                            // Hides the entry without touching AccountList or the detail's
                            // account, so a previously chosen account stays on the detail.
                            ShowEntry = false;
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// These combo handlers only react to a cleared entry; a real pick reaches the Selected…
        /// properties through binding, not here.
        /// </summary>
        private void OnAccountChange(ComboBoxSelectionChangedEventArgs e)
        {
            if (e.Value == "")
                SelectedAccount = null;
        }

        private void OnDetailAGroupChange(ComboBoxSelectionChangedEventArgs e)
        {
            if (e.Value == "")
                SelectedDetailGroupA = null;
        }

        private void OnDetailBGroupChange(ComboBoxSelectionChangedEventArgs e)
        {
            if (e.Value == "")
                SelectedDetailGroupB = null;
        }


        private async void OnCancelVendorPaymentDetail()
        {
            // Navigates back only when the detail validates; otherwise the page stays open and
            // nothing is saved or discarded.
            if (VendorPaymentDetail.ValidateProperties())
            {
                using (_dialogService.Loading("Loading"))
                    await _navigationService.NavigateBackAsync();
            }
        }

        private void OnSaveVendorPaymentDetail()
        {
            // The progress dialog is shown and hidden by hand rather than with using, so each
            // branch below has to call Hide.
            var progress = _dialogService.Loading("Loading");
            progress.Show();
            IsBusy = true;
            bool isValid = false;
            // Cheque and Draft call the overload that takes the AccountId selector. All other
            // modes, DirectDeposit and Cash included, use the parameterless overload.
            if (this.VendorPaymentDetail.PaymentMode == PaymentModes.Cheque || this.VendorPaymentDetail.PaymentMode == PaymentModes.Draft)
            {
                isValid = this.VendorPaymentDetail.ValidateProperties(a => a.AccountId);
            }
            else
            {
                isValid = this.VendorPaymentDetail.ValidateProperties();
            }


            if (isValid)
            {
                // Resets the detail's error display once it passes, so a detail that failed
                // earlier shows as clean in the list.
                this.VendorPaymentDetail.BorderColor = "Transparent";
                this.VendorPaymentDetail.DisplayError = false;
                IsBusy = false;
                // A new detail gets a Guid here on its first save. A detail that already has one
                // keeps it, so repeated saves of the same entry send the same Guid.
                if (!_vendorPaymentDetail.VendorPaymentDetailGuid.HasValue)
                    this._vendorPaymentDetail.VendorPaymentDetailGuid = Guid.NewGuid();
                // Publishes the detail object itself, with this view model as sender, under
                // UpdateVendorPaymentDetailList. Listening code receives the same reference that
                // this form edits.
                MessagingCenter.Send(this, MessagingConstants.UpdateVendorPaymentDetailList, this._vendorPaymentDetail);
                progress.Hide();
            }
            else
            {
                progress.Hide();
            }
        }


        #endregion

        #region Method
        /// <summary>
        /// Runs once per page open. data is null for a new detail, or the VendorPaymentDetail to
        /// edit.
        /// </summary>
        public override async Task InitializeAsync(object data)
        {
            using (_dialogService.Loading("Loading"))
            {
                ShowEntry = false;
                PageTitle = "Add Payment detail";
                IsEnabled = true;
                // Offers every PaymentModes item except the one described as "Credit Card".
                PaymentModeList = EnumHelper.GetItems<PaymentModes>().Where(a => a.Description != "Credit Card").ToList();


                // Group lists are fetched only when their flag is on; otherwise they stay null,
                // and the restore steps below check the same flags before calling Find on them.
                if (DetailGroupAEnable)
                {
                    var respone = await _detailAGroupService.GetAllDetailAGroup();
                    this.DetailGroupAList = respone?.ModelList;
                }
                if (DetailGroupBEnable)
                {
                    var respone = await _detailBGroupService.GetAllDetailBGroup();
                    this.DetailGroupBList = respone?.ModelList;
                }

                if (data != null)
                {
                    PageTitle = "Edit Payment Detail ";
                    // The cast throws InvalidCastException for any other type. From here on the
                    // setters modify the caller's object directly, not a copy.
                    this.VendorPaymentDetail = (VendorPaymentDetail)data;

                    if (VendorPaymentDetail?.PaymentMode != null)
                    {
                        // Matches the list item by enum name, then parses that name back onto the
                        // detail. Setting SelectedPaymentMode here does not itself load
                        // AccountList, which happens only in OnPaymentModeChange.
                        SelectedPaymentMode = PaymentModeList?.Find(a => a.Name == VendorPaymentDetail?.PaymentMode.ToString());
                        this.VendorPaymentDetail.PaymentMode = (PaymentModes)Enum.Parse(typeof(PaymentModes), SelectedPaymentMode.Name);
                    }
                    if (VendorPaymentDetail?.DetailBGroupId != null && DetailGroupBEnable)
                    {
                        // Finds the group by the Id of the detail's DetailBGroup object rather
                        // than by DetailBGroupId. The setter then rewrites both from the match.
                        // Example: DetailBGroupId 4 with no matching item in the list leaves both
                        // the id and the object null.
                        SelectedDetailGroupB = DetailGroupBList.Find(a => a.Id == VendorPaymentDetail?.DetailBGroup?.Id);
                    }
                    if (VendorPaymentDetail?.DetailAGroupId !=  null && DetailGroupAEnable)
                    {
                        // Same restore as group B: a missing match clears DetailAGroupId and
                        // DetailAGroup on the detail.
                        SelectedDetailGroupA = DetailGroupAList.Find(a => a.Id == VendorPaymentDetail?.DetailAGroup?.Id);
                    }
                }
            }

        }

        #endregion
    }
}
