/*
 * Backs a page that creates or edits one expense detail line. InitializeAsync loads expense
 * accounts, optional A and B detail groups and expense taxes from the services, and the selection
 * setters copy each choice onto the ExpenseDetail being edited. Taxes are attached through a popup
 * whose choice list is refetched and filtered so that taxes already on the line are left out. A
 * swipe records which applied tax a later delete removes. Saving validates the line, publishes it
 * through MessagingCenter and navigates back, while cancelling only navigates back.
 */
using Acr.UserDialogs;
using Syncfusion.ListView.XForms;
using Syncfusion.XForms.ComboBox;
using Syncfusion.XForms.PopupLayout;
using System;
using System.Linq;
using LorroTix.Constants;
using LorroTix.Extensions;
using LorroTix.Models;
using LorroTix.Services.Interface;
using LorroTix.ViewModels.Base;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using SelectionChangedEventArgs = Syncfusion.XForms.ComboBox.SelectionChangedEventArgs;

namespace LorroTix.ViewModels
{
    /// <summary>
    /// Owns the ExpenseDetail under edit, and every Selected* setter except SelectedTax and
    /// SelectedAccountTax writes straight into it, so it must stay non-null while bindings are
    /// live.
    /// </summary>
    internal class ExpenseDetailPostViewModel : ViewModelBase
    {
        readonly IProjectService _projectService;
        readonly IDetailAGroupService _detailAGroupService;
        readonly IDetailBGroupService _detailBGroupService;
        readonly IAccountService _accountService;
        readonly ITaxesService _taxService;

        /// <summary>
        /// Holds the TaxId of the last swiped applied tax, not a list position, and is -1 when the
        /// swipe arguments were null. OnAccountTaxDelete matches this value against TaxId.
        /// </summary>
        public int ItemIndex { get; set; }

        List<DetailBGroup> detailGroupBList;
        public List<DetailBGroup> DetailGroupBList
        {
            get => detailGroupBList;

            set => SetProperty(ref detailGroupBList, value);
        }

        DetailBGroup selectedDetailGroupB;
        public DetailBGroup SelectedDetailGroupB
        {
            get => selectedDetailGroupB;

            // Keeps the id and the object on ExpenseDetail in step. Assigning null clears both,
            // leaving DetailBGroupId null.
            set
            {
                SetProperty(ref selectedDetailGroupB, value);
                ExpenseDetail.DetailBGroupId = selectedDetailGroupB?.Id;
                ExpenseDetail.DetailBGroup = selectedDetailGroupB;
            }


        }

        ExpenseDetail expenseDetail;
        public ExpenseDetail ExpenseDetail
        {
            get => expenseDetail;

            set => SetProperty(ref expenseDetail, value);
        }

        List<DetailAGroup> detailGroupAList;
        public List<DetailAGroup> DetailGroupAList
        {
            get => detailGroupAList;

            set => SetProperty(ref detailGroupAList, value);
        }

        DetailAGroup selectedDetailGroupA;
        public DetailAGroup SelectedDetailGroupA
        {
            get => selectedDetailGroupA;

            // Same pattern as group B: a null selection sets DetailAGroupId to null and drops the
            // object.
            set
            {
                SetProperty(ref selectedDetailGroupA, value); ;
                ExpenseDetail.DetailAGroupId = selectedDetailGroupA?.Id;
                ExpenseDetail.DetailAGroup = selectedDetailGroupA;
            }
        }

        ObservableCollection<Tax> taxList;
        public ObservableCollection<Tax> TaxList
        {
            get => taxList;

            set => SetProperty(ref taxList, value);
        }

        Tax selectedTax;
        public Tax SelectedTax
        {
            get => selectedTax;

            set => SetProperty(ref selectedTax, value);
            
        }

        Tax selectedAccountTax;
        public Tax SelectedAccountTax
        {
            get => selectedAccountTax;
            // A non-null choice hides the "choose a tax" warning that OnAddAccountTaxes shows when
            // nothing is selected.
            set
            {
                SetProperty(ref selectedAccountTax, value);
                if (selectedAccountTax != null)
                {
                    TaxLabelToggle = false;
                }
            }
        }

        List<Account> accountList;
        public List<Account> AccountList
        {
            get => accountList;
            set => SetProperty(ref accountList, value);
        }

        Account selectedAccount;
        public Account SelectedAccount
        {
            get => selectedAccount;
            // AccountId falls back to 0 rather than null when the account is cleared, so 0 means
            // no account on the line.
            set
            {
                SetProperty(ref selectedAccount, value);
                ExpenseDetail.AccountId = selectedAccount != null ? selectedAccount.Id : 0;
                ExpenseDetail.Account = selectedAccount;
            }
        }

        public ExpenseDetailPostViewModel(IConnectionService connectionService
            , INavigationService navigationService
            , IDialogService dialogService
            , ISettingsService settingService
            , IProjectService projectService
            , IDetailAGroupService detailAGroupService
            , IDetailBGroupService detailBGroupService
            , IAccountService accountService
            , ITaxesService taxService
            ) : base(connectionService, navigationService, dialogService, settingService)
        {
            // Starts with an empty detail so that setters bound before InitializeAsync runs have
            // an object to write into.
            ExpenseDetail = new ExpenseDetail();
            _projectService = projectService;
            _detailAGroupService = detailAGroupService;
            _detailBGroupService = detailBGroupService;
            _taxService = taxService;
            _accountService = accountService;
        }
        /// <summary>
        /// Each read of a command property builds a new Command instance.
        /// </summary>
        public ICommand SaveCommand => new Command(OnSaveExpenseDetail);
        public ICommand CancelCommand => new Command(OnCancelExpenseDetail);

        public ICommand ExpenseAccountChangeCommand => new Command<SelectionChangedEventArgs>(OnExpenseAccountChange);
        public ICommand TaxChangeCommand => new Command<SelectionChangedEventArgs>(OnTaxChange);

        public ICommand DetailAGroupChangeCommand => new Command<SelectionChangedEventArgs>(OnDetailAGroupChange);
        public ICommand DetailBGroupChangeCommand => new Command<SelectionChangedEventArgs>(OnDetailBGroupChange);


        /// <summary>
        /// An empty combo value means the user cleared the box, so the selection is reset here.
        /// Other values are left to the SelectedItem binding. The three handlers below follow the
        /// same rule.
        /// </summary>
        void OnExpenseAccountChange(SelectionChangedEventArgs e)
        {
            if (e.Value == "")
            {
                SelectedAccount = null;
            }
        }
        void OnTaxChange(SelectionChangedEventArgs e)
        {
            if (e.Value == "")
            {
                SelectedTax = null;
            }
        }

        void OnDetailAGroupChange(SelectionChangedEventArgs e)
        {
            if (e.Value == "")
            {
                SelectedDetailGroupA = null;
            }
        }

        void OnDetailBGroupChange(SelectionChangedEventArgs e)
        {
            if (e.Value == "")
            {
                SelectedDetailGroupB = null;
            }
        }

        /// <summary>
        /// Whatever was changed on ExpenseDetail stays on that object. Nothing is published, so a
        /// list holding the same instance may still see the edits.
        /// </summary>
        async void OnCancelExpenseDetail()
        {
            // A line, new or edited, is left without saving.
            using (var dlg = _dialogService.Loading("Loading"))
            {
                await _navigationService.NavigateBackAsync();
            }


        }

        /// <summary>
        /// Order matters: validate, ensure a GUID, publish, then navigate back. A failed validation
        /// only hides the dialog and keeps the page open.
        /// </summary>
        async void OnSaveExpenseDetail()
        {
            IProgressDialog dialog = _dialogService.Loading("Loading");
            dialog.Show();
            IsBusy = true;
            #region DataLogic
            if (ExpenseDetail.ValidateProperties())
            {
                IsBusy = false;
                // A line that already has a GUID, such as one opened for editing, keeps it. Only a
                // new line gets a fresh one.
                if (!expenseDetail.ExpenseDetialGUID.HasValue)
                {
                    expenseDetail.ExpenseDetialGUID = Guid.NewGuid();
                }
                // Waits one second with the loading dialog still showing before the message is
                // sent.
                await Task.Delay(1000);
                MessagingCenter.Send(this, MessagingConstants.UpdateExpenseDetailList, expenseDetail);
                await _navigationService.NavigateBackAsync();
                dialog.Hide();
            }
            else
            {
                IsBusy = false;
                dialog.Hide();
            }

            #endregion
        }
        public ICommand TaxSelectionCommand => new Command<SelectionChangedEventArgs>(OnTaxSelectionChange);
        async void OnTaxSelectionChange(SelectionChangedEventArgs e)
        {
            if (e.Value == "")
            {
                SelectedAccountTax = null;
            }

        }
        public ICommand OnAddAccountTaxPopupCommand => new Command(OnAddAccountTaxPopup);

        /// <summary>
        /// Expects the popup layout as the command parameter. The tax list is refreshed before the
        /// popup opens so that it offers only taxes not yet applied.
        /// </summary>
        async void OnAddAccountTaxPopup(object obj)
        {
            IProgressDialog dialog = _dialogService.Loading("Loading");
            dialog.Show();
            IsBusy = true;
            SfPopupLayout popupLayout = obj as SfPopupLayout;
            TaxesPopupTitle = "Account Taxes";
            await accountsTaxList();
            popupLayout.ClosePopupOnBackButtonPressed = true;
            popupLayout.Show(false);
            dialog.Hide();
            IsBusy = false;
        }
        public ICommand AddAccountTaxesCommand => new Command(OnAddAccountTaxes);

        /// <summary>
        /// With no tax chosen, the warning label is shown and nothing is added.
        /// </summary>
        async void OnAddAccountTaxes()
        {
            if(SelectedAccountTax == null)
            {
                TaxLabelToggle = true;
                return;
            }
            else
            {
                TaxLabelToggle = false;
            }
            TaxAppliedLabelToggle = false;
            IProgressDialog dialog = _dialogService.Loading("Loading");
            dialog.Show();
            IsBusy = true;
            if (SelectedAccountTax != null)
            {
                ExpenseDetail.Taxes = ExpenseDetail.Taxes ?? new ObservableCollection<ExpenseDetailTax>();
                // The rate is copied from the chosen tax at the time of adding, and the amount
                // starts at 0.
                ExpenseDetail.Taxes.Add(new ExpenseDetailTax() { TaxId = SelectedAccountTax.Id, Tax = SelectedAccountTax, TaxRate = SelectedAccountTax.Rate, TaxAmount = 0.0m });
                // The refresh removes the tax just added from the choices and preselects the next
                // one that is available.
                await accountsTaxList();
            }
            dialog.Hide();
            IsBusy = false;
        }

        public ICommand AccountTaxDeleteCommand => new Command<object>(OnAccountTaxDelete);
        /// <summary>
        /// Deletes the applied tax whose TaxId matches the last swipe. SingleOrDefault throws if
        /// two applied taxes share that TaxId, and nothing happens when none matches.
        /// </summary>
        async void OnAccountTaxDelete(object obj)
        {
            if (ItemIndex != -1 )
            {
                var item = ExpenseDetail.Taxes.SingleOrDefault(x => x.TaxId == ItemIndex);
                if (item != null)
                {
                    using (var dlg = _dialogService.Loading("Loading"))
                    {
                        dlg.Show();
                        IsBusy = true;
                        ExpenseDetail.Taxes.Remove(item);
                        ExpenseDetail.Taxes = ExpenseDetail.Taxes ?? new ObservableCollection<ExpenseDetailTax>();
                        // Refreshing after removal puts the deleted tax back into the choice list.
                        await accountsTaxList();
                        IsBusy = false;
                        dlg.Hide();
                    }
                }
            }

        }

        public ICommand AccountTaxSwipeCommand => new Command<SwipingEventArgs>(OnAccountTaxSwipe);
        /// <summary>
        /// Runs on swipe so that the delete command knows which row to act on. A null argument
        /// resets the marker to -1.
        /// </summary>
        async void OnAccountTaxSwipe(SwipingEventArgs e)
        {
            if (e != null)
            {
                ItemIndex = ((ExpenseDetailTax)e.ItemData).TaxId;
            }
            else
            {
                ItemIndex = -1;
            }
        }

        

        /// <summary>
        /// Worked example: the service returns taxes with Ids 1, 2 and 3, and the line already has
        /// tax 2. TaxList becomes 1 and 3, ShowAddTaxes is true and SelectedAccountTax becomes tax
        /// 1. When every tax is applied, TaxList is empty, ShowAddTaxes is false and the selection
        /// is left as it was.
        /// </summary>
        async Task accountsTaxList()
        {
            ExpenseDetail.Taxes = ExpenseDetail.Taxes ?? new ObservableCollection<ExpenseDetailTax>();
            var taxService = await _taxService.GetTaxesExpense();
            ObservableCollection<Tax> finalSupplierTaxList = taxService?.ModelList?.ToObservableCollection();

            // Each applied tax narrows the list by one Id, so the loop performs one filtering pass
            // per applied tax.
            foreach (var item in ExpenseDetail.Taxes)
            {
                finalSupplierTaxList = finalSupplierTaxList.Where(x => x.Id != item.TaxId).ToObservableCollection();
            }
            TaxList = TaxList ?? new ObservableCollection<Tax>();
            TaxList = finalSupplierTaxList;
            ExpenseDetail.Taxes.OrderBy(e => e.AppliedOn).ThenBy(e => e.Sort).ToObservableCollection();

            if (TaxList.Count == 0)
            {
                ShowAddTaxes = false;
            }
            else
            {
                ShowAddTaxes = true;
                SelectedAccountTax = null;
                SelectedAccountTax = TaxList.FirstOrDefault();
            }
            // Keeps the button caption and colour in line with the updated Taxes collection.
            TaxTitleChange();
        }
       
        /// <summary>
        /// Shows "Change Tax" with the green colour when at least one tax is applied, and "Add Tax"
        /// with the blue colour otherwise. An empty collection is created when Taxes was null.
        /// </summary>
        void TaxTitleChange()
        {
            ExpenseDetail.Taxes = ExpenseDetail.Taxes ?? new ObservableCollection<ExpenseDetailTax>();
            if (ExpenseDetail.Taxes != null && ExpenseDetail.Taxes.Count > 0)
            {
                TaxTitle = "Change Tax";
                TaxButtonColor = "#40dcb2";
            }
            else
            {
                TaxTitle = "Add Tax";
                TaxButtonColor = "#4cc4ff";
            }
        }

        /// <summary>
        /// A null data argument means add mode with the empty detail from the constructor.
        /// Otherwise data must be an ExpenseDetail, or the cast throws, and the page switches to
        /// edit mode.
        /// </summary>
        public override async Task InitializeAsync(object data)
        {
            IProgressDialog dialog = _dialogService.Loading("Loading");

            try
            {
                PageTitle = "Add Expense Detail";
                IsEnabled = true;
                var accountList = await _accountService.GetAllExpenseAccounts();
                AccountList = accountList?.ModelList;
                // Group lists are loaded only when their flags are on, and the edit branch below
                // checks the same flags before it searches those lists.
                if (DetailGroupAEnable)
                {
                    var detailGroupAList = await _detailAGroupService.GetAllDetailAGroup();
                    DetailGroupAList = detailGroupAList?.ModelList;
                }
                if (DetailGroupBEnable)
                {
                    var detailGroupBList = await _detailBGroupService.GetAllDetailBGroup();
                    DetailGroupBList = detailGroupBList?.ModelList;
                }
                var taxService = await _taxService.GetTaxesExpense();
                TaxList = taxService?.ModelList.ToObservableCollection();
                if (data != null)
                {
                    PageTitle = "Edit Expense Detail";
                    ExpenseDetail = (ExpenseDetail)data;
                    // Goes through the setter, so AccountId is rewritten from the Account object
                    // and becomes 0 if the stored detail has no Account.
                    SelectedAccount = ExpenseDetail.Account;
                    if (ExpenseDetail?.DetailBGroupId != null && DetailGroupBEnable)
                    {
                        // The selection is looked up by Id in the loaded list. If it is not found,
                        // Find returns null and the setter clears DetailBGroupId on the detail.
                        SelectedDetailGroupB = DetailGroupBList.Find(a => a.Id == ExpenseDetail?.DetailBGroup?.Id);
                    }
                    if (ExpenseDetail?.DetailAGroupId != null && DetailGroupAEnable)
                    {
                        // Same lookup for group A. A missing match likewise clears DetailAGroupId.
                        SelectedDetailGroupA = DetailGroupAList.Find(a => a.Id == ExpenseDetail?.DetailAGroup?.Id);
                    }
                }
                TaxTitleChange();

            }
            finally
            {
                // The loading dialog is disposed even when a service call throws.
                dialog?.Dispose();
            }
        }
    }
}
