/*
 * Backs a form for adding or editing one vendor refund payment line. InitializeAsync fills the
 * payment-mode list and, when enabled, the two detail-group lists. When handed an existing line,
 * it switches to edit mode and restores the selections. A payment-mode change loads the matching
 * accounts and clears the fields that do not apply to that mode. Save validates the properties for
 * the chosen mode and publishes the line through MessagingCenter, while Cancel only navigates
 * back. The Selected* setters write their choice straight into the shared VendorRefundDetail, so
 * that object must never be null.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using LorroTix.Models;
using LorroTix.Services.Interface;
using LorroTix.ViewModels.Base;
using LorroTix.Constants;
using Syncfusion.SfAutoComplete.XForms;
using Syncfusion.XForms.ComboBox;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Plugin.Settings.Abstractions;
using LorroTix.Enumerations;

namespace LorroTix.ViewModels
{
    /// <summary>
    /// View model for the refund line form; VendorRefundDetail is the one object every setter,
    /// handler and save step reads and changes.
    /// </summary>
    class VendorRefundDetailFormViewModel : ViewModelBase
    {
        #region Private Members   
        /// <summary>
        /// Injected but not used by any shown method.
        /// </summary>
        private readonly IProjectService _projectService;
        private readonly IDetailAGroupService _detailAGroupService;
        private readonly IDetailBGroupService _detailBGroupService;
        /// <summary>
        /// Injected but not used by any shown method.
        /// </summary>
        private readonly ITaxesService _taxService;
        private readonly IAccountService _accountService;
        private VendorRefundDetail _vendorRefundDetail;
        private List<EnumItem> _paymentModeList;
        private EnumItem _selectedPaymentMode;
        private List<Account> _accountList;
        private Account _selectedAccount;
        private List<DetailBGroup> _detailGroupBList;
        private DetailBGroup _selectedDetailGroupB;
        private List<DetailAGroup> _detailGroupAList;
        private DetailAGroup _selectedDetailGroupA;
        #endregion

        #region Public Proprties  
        /// <summary>  
        /// Backing VendorRefundDetail for the Property  
        /// </summary>
        public VendorRefundDetail VendorRefundDetail
        {
            get
            {
                return _vendorRefundDetail;
            }
            set
            {
                // Replacing the object drops the old link between the selections and the model;
                // later Selected* setters write into the new instance.
                SetProperty<VendorRefundDetail>(ref _vendorRefundDetail, value);
            }
        }
        public List<EnumItem> PaymentModeList
        {
            get
            {
                return _paymentModeList;
            }
            set
            {
                SetProperty<List<EnumItem>>(ref _paymentModeList, value);
            }
        }
        public EnumItem SelectedPaymentMode
        {
            get
            {
                return _selectedPaymentMode;
            }
            set
            {
                SetProperty<EnumItem>(ref _selectedPaymentMode, value);
            }
        }
        public List<Account> AccountList
        {
            get
            {
                return _accountList;
            }
            set
            {
                SetProperty<List<Account>>(ref _accountList, value);
            }
        }
        public Account SelectedAccount
        {
            get
            {
                return _selectedAccount;
            }
            set
            {
                SetProperty<Account>(ref _selectedAccount, value);
                // Unlike the two group ids, which fall back to null, a cleared account stores 0 as
                // AccountId.
                VendorRefundDetail.AccountId = _selectedAccount != null ? _selectedAccount.Id : 0;
                VendorRefundDetail.Account = _selectedAccount;
            }
        }
        public List<DetailBGroup> DetailGroupBList
        {
            get
            {
                return _detailGroupBList;
            }
            set
            {
                SetProperty<List<DetailBGroup>>(ref _detailGroupBList, value);
            }
        }
        public DetailBGroup SelectedDetailGroupB
        {
            get
            {
                return _selectedDetailGroupB;
            }
            set
            {
                // Raises the change first, then copies both the id and the object into the model;
                // the null-conditional makes a cleared group leave DetailBGroupId null.
                SetProperty<DetailBGroup>(ref _selectedDetailGroupB, value);
                VendorRefundDetail.DetailBGroupId = _selectedDetailGroupB?.Id;
                VendorRefundDetail.DetailBGroup = _selectedDetailGroupB;
            }
        }
        public List<DetailAGroup> DetailGroupAList
        {
            get
            {
                return _detailGroupAList;
            }
            set
            {
                SetProperty<List<DetailAGroup>>(ref _detailGroupAList, value);
            }
        }
        public DetailAGroup SelectedDetailGroupA
        {
            get
            {
                return _selectedDetailGroupA;
            }
            set
            {
                // Same write-through as group B: null selection leaves DetailAGroupId null and
                // DetailAGroup null.
                SetProperty<DetailAGroup>(ref _selectedDetailGroupA, value);
                VendorRefundDetail.DetailAGroupId = _selectedDetailGroupA?.Id;
                VendorRefundDetail.DetailAGroup = _selectedDetailGroupA;
            }
        }
        #endregion

        #region Constructor  
        public VendorRefundDetailFormViewModel(IConnectionService connectionService,
            INavigationService navigationService,
            IDialogService dialogService,
            ISettingsService settingService,
            IProjectService projectService,
            IDetailAGroupService detailAGroupService,
            IDetailBGroupService detailBGroupService,
            IAccountService accountService,
            ITaxesService taxService) : base(connectionService, navigationService, dialogService, settingService)
        {
            // Created here so the Selected* setters have a target before InitializeAsync runs; a
            // new line starts dated today with no time part.
            VendorRefundDetail = new VendorRefundDetail();
            VendorRefundDetail.InstrumentDate = DateTime.Now.Date;
            _projectService = projectService;
            _detailAGroupService = detailAGroupService;
            _detailBGroupService = detailBGroupService;
            _taxService = taxService;
            _accountService = accountService;
        }
        #endregion

        #region Command     
        /// <summary>  
        /// Save the VendorRefundDetail Command  
        /// </summary>
        public System.Windows.Input.ICommand SaveCommand => new Command(OnSaveVendorRefundDetail);
        /// <summary>  
        /// Cancel the VendorRefundDetail Form Command  
        /// </summary>
        public System.Windows.Input.ICommand CancelCommand => new Command(OnCancelVendorRefundDetail);
        /// <summary>
        /// The payment-mode control passes SfAutoComplete event args, while the other three
        /// controls pass ComboBox event args.
        /// </summary>
        public System.Windows.Input.ICommand PaymentModeChangeCommand => new Command<Syncfusion.SfAutoComplete.XForms.SelectionChangedEventArgs>(OnPaymentModeChange);
        public System.Windows.Input.ICommand AccountChangeCommand => new Command<Syncfusion.XForms.ComboBox.SelectionChangedEventArgs>(OnAccountChange);
        public System.Windows.Input.ICommand DetailAGroupChangeCommand => new Command<Syncfusion.XForms.ComboBox.SelectionChangedEventArgs>(OnDetailAGroupChange);
        public System.Windows.Input.ICommand DetailBGroupChangeCommand => new Command<Syncfusion.XForms.ComboBox.SelectionChangedEventArgs>(OnDetailBGroupChange);

        #endregion

        #region Methods
        /// <summary>
        /// Switches the form to the chosen payment mode, loading the account list that goes with it
        /// and resetting fields the mode does not use.
        /// </summary>
        private async void OnPaymentModeChange(Syncfusion.SfAutoComplete.XForms.SelectionChangedEventArgs e)
        {
            // An empty-string value means the user cleared the box, so only the selection is
            // reset, with no loading dialog and no field changes.
            if (e.Value == "")
            {
                SelectedPaymentMode = null;
                return;
            }
            using (_dialogService.Loading("Loading"))
            {
                // A null value skips the update and re-applies the switch to the mode already
                // selected.
                if (e.Value != null)
                {
                    var enumItem = (EnumItem)e.Value;
                    SelectedPaymentMode = enumItem;
                    // Names in the list come from PaymentModes itself, so the parse maps each one
                    // back to its member, e.g. the item named Cash gives PaymentModes.Cash.
                    VendorRefundDetail.PaymentMode = (PaymentModes)Enum.Parse(typeof(PaymentModes), enumItem.Name);
                }

                switch (SelectedPaymentMode?.Name)
                {
                    case "Cash":
                        {
                            // Cash accounts only; credit card and direct deposit load bank
                            // accounts further down.
                            ResponseModel<Account> responseModel = await _accountService.GetCashAccounts();
                            AccountList = responseModel?.ModelList;
                            // A previously chosen account is kept if its Id is in the new list;
                            // otherwise Find gives null and the setter stores AccountId 0.
                            if (VendorRefundDetail?.Account != null)
                            {
                                SelectedAccount = AccountList?.Find(a => a.Id == VendorRefundDetail?.Account?.Id);
                            }
                            else if (AccountList !=null && AccountList.Count>0)
                            {
                                // With no prior account the first listed one is chosen; an empty
                                // or null list leaves the selection as it was.
                                SelectedAccount = AccountList?.FirstOrDefault();
                            }
                            // Cash carries no bank or instrument data, so these are cleared,
                            // including the date the constructor set.
                            VendorRefundDetail.BankName = null;
                            VendorRefundDetail.InstrumentNumber = null;
                            VendorRefundDetail.InstrumentDate = null;
                            // ShowEntry is true only for modes that pick an account.
                            ShowEntry = true;
                            break;
                        }
                    case "Cheque":
                        {
                            // Cheque and draft keep bank and instrument data but drop any account
                            // left over from an earlier mode.
                            VendorRefundDetail.AccountId = null;
                            VendorRefundDetail.Account = null;
                            ShowEntry = false;
                            break;
                        }
                    case "Draft":
                        {
                            VendorRefundDetail.AccountId = null;
                            VendorRefundDetail.Account = null;
                            ShowEntry = false;
                            break;
                        }
                    case "CreditCard":
                    case "DirectDeposit":
                        {
                            // Same flow as Cash but against bank accounts, so an account chosen
                            // under Cash will not usually be found here and falls to the first
                            // bank account.
                            ResponseModel<Account> responseModel = await _accountService.GetBankAccounts();
                            AccountList = responseModel?.ModelList;
                            if (VendorRefundDetail?.Account != null)
                            {
                                SelectedAccount = AccountList?.Find(a => a.Id == VendorRefundDetail?.Account?.Id);
                            }
                            else if (AccountList != null && AccountList.Count > 0)
                            {
                                SelectedAccount = AccountList?.FirstOrDefault();
                            }
                            VendorRefundDetail.BankName = null;
                            VendorRefundDetail.InstrumentNumber = null;
                            VendorRefundDetail.InstrumentDate = null;
                            ShowEntry = true;
                            break;
                        }
                    default:
                        {
                            // An unmatched or null mode name hides the account entry without
                            // touching the model.
                            ShowEntry = false;
                            break;
                        }
                }
            }
        }
        /// <summary>
        /// Only the cleared case is handled here; a real pick reaches SelectedAccount through the
        /// binding, not through this handler.
        /// </summary>
        private void OnAccountChange(Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            // Clearing goes through the setter so AccountId becomes 0 and Account becomes null as
            // well.
            if (e.Value == "")
            {
                SelectedAccount = null;
                return;
            }
        }
        private void OnDetailAGroupChange(Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            if (e.Value == "")
            {
                SelectedDetailGroupA = null;
                return;
            }
        }
        private void OnDetailBGroupChange(Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            if (e.Value == "")
            {
                // Goes through the setter so DetailBGroupId and DetailBGroup are nulled too.
                SelectedDetailGroupB = null;
                return;
            }
        }
        /// <summary>  
        /// Method for cancel the VendorRefundDetail  
        /// </summary>
        private async void OnCancelVendorRefundDetail()
        {
            // Cancel navigates back without saving the line, new or edited.
            using (_dialogService.Loading("Loading"))
            {
                await _navigationService.NavigateBackAsync();
            }
        }
        /// <summary>  
        /// Method for save the VendorRefundDetail.
        /// </summary>
        private void OnSaveVendorRefundDetail()
        {
            // The dialog is shown and hidden by hand here because it must be closed on both the
            // valid and the invalid path.
            var pd = _dialogService.Loading("Loading");
            pd.Show();
            IsBusy = true;
            var order_validColl = false;
            // The properties given to ValidateProperties depend on the mode. Cash, direct deposit
            // and credit card pass the instrument fields, and cheque and draft pass AccountId.
            if (VendorRefundDetail.PaymentMode == PaymentModes.Cash || VendorRefundDetail.PaymentMode == PaymentModes.DirectDeposit || VendorRefundDetail.PaymentMode == PaymentModes.CreditCard)
            {
                order_validColl = VendorRefundDetail.ValidateProperties(a => a.InstrumentNumber, a => a.InstrumentDate);
            }
            else if (VendorRefundDetail.PaymentMode == PaymentModes.Cheque || VendorRefundDetail.PaymentMode == PaymentModes.Draft)
            {

                order_validColl = VendorRefundDetail.ValidateProperties(a => a.AccountId);
            }
            else
            {
                // Any other mode is validated on all properties.
                order_validColl = VendorRefundDetail.ValidateProperties();
            }

            if (order_validColl)
            {
                IsBusy = false;
                // A new line gets a Guid the first time it is saved. An edited line keeps the one
                // it came with, so repeated saves send the same identifier.
                if (!_vendorRefundDetail.VendorRefundDetailGuid.HasValue)
                {
                    _vendorRefundDetail.VendorRefundDetailGuid = Guid.NewGuid();
                }
                // Subscribers to UpdateVendorRefundDetailList receive the live object, not a copy
                // made here. This method itself does not navigate back.
                MessagingCenter.Send(this, MessagingConstants.UpdateVendorRefundDetailList, _vendorRefundDetail);
                pd.Hide();
            }
            else
            {
                // On failed validation nothing is sent; the errors stay on the model for the form
                // to show.
                IsBusy = false;
                pd.Hide();
                return;
            }
        }

        /// <summary>
        /// Loads the lists first, because the edit branch looks up its selections in them, and the
        /// order matters for the Find calls below.
        /// </summary>
        public override async Task InitializeAsync(object data)
        {
            using (_dialogService.Loading("Loading"))
            {
                // Hidden until a payment mode that uses an account is chosen.
                ShowEntry = false;

                PageTitle = "Add Payment Detail";
                PaymentModeList = EnumHelper.GetItems<PaymentModes>().ToList();

                // Group lists are fetched only when the feature flag is on; otherwise they stay
                // null.
                if (DetailGroupAEnable)
                {
                    var responseDetailAGroup = await _detailAGroupService.GetAllDetailAGroup();
                    DetailGroupAList = responseDetailAGroup?.ModelList;
                }
                if (DetailGroupBEnable)
                {
                    var responseDetailBGroup = await _detailBGroupService.GetAllDetailBGroup();
                    DetailGroupBList = responseDetailBGroup?.ModelList;
                }
                // A non-null argument means editing an existing line; it must be a
                // VendorRefundDetail or the cast throws.
                if (data != null)
                {
                    PageTitle = "Edit Payment Detail";
                    VendorRefundDetail = (VendorRefundDetail)data;
                    if (VendorRefundDetail?.PaymentMode != null)
                    {
                        // Matches on the enum name, e.g. PaymentModes.Draft finds the item named
                        // Draft. Setting the property directly does not run OnPaymentModeChange,
                        // so AccountList is not loaded here.
                        SelectedPaymentMode = PaymentModeList?.Find(a => a.Name == VendorRefundDetail.PaymentMode.ToString());
                        VendorRefundDetail.PaymentMode = (PaymentModes)Enum.Parse(typeof(PaymentModes), SelectedPaymentMode.Name);
                    }

                    if (VendorRefundDetail?.DetailBGroupId != null && DetailGroupBEnable)
                    {
                        // Matches on the nested DetailBGroup's Id rather than DetailBGroupId. If
                        // no item matches, the setter writes null back into both fields.
                        SelectedDetailGroupB = DetailGroupBList.Find(a => a.Id == VendorRefundDetail?.DetailBGroup?.Id);
                    }
                    if (VendorRefundDetail?.DetailAGroupId != null && DetailGroupAEnable)
                    {
                        // Same lookup as group B. The write-back means a group absent from the
                        // loaded list is cleared on the model.
                        SelectedDetailGroupA = DetailGroupAList.Find(a => a.Id == VendorRefundDetail?.DetailAGroup?.Id);
                    }
                }

            }
        }
        #endregion
    }
}
