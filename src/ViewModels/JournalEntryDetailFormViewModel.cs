/*
 * Backs a form that adds or edits one journal entry detail line. InitializeAsync loads the account
 * list and, when enabled, the two detail-group lists. It also switches to edit mode when it is
 * handed an existing detail. Each Selected* setter copies its choice, both the id and the object,
 * into JournalEntryDetail. Saving validates that detail, broadcasts it through MessagingCenter and
 * navigates back, so the page that opened the form receives the line through that message.
 */
using Acr.UserDialogs;
using LorroTix.Constants;
using LorroTix.Models;
using LorroTix.Services.Interface;
using LorroTix.ViewModels.Base;
using Syncfusion.XForms.ComboBox;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using SelectionChangedEventArgs = Syncfusion.XForms.ComboBox.SelectionChangedEventArgs;

namespace LorroTix.ViewModels
{
    internal class JournalEntryDetailFormViewModel : ViewModelBase
    {
        readonly IContactService _contactService;
        readonly IDetailAGroupService _detailAGroupService;
        readonly IDetailBGroupService _detailBGroupService;
        readonly IAccountService _accountService;
        public JournalEntryDetailFormViewModel(IConnectionService connectionService, INavigationService navigationService, IDialogService dialogService, ISettingsService settingService,
            IDetailAGroupService detailAGroupService, IDetailBGroupService detailBGroupService, IContactService contactService,
            IAccountService accountService) : base(connectionService, navigationService, dialogService, settingService)
        {
            // Gives the selection setters an object to write into in add mode. They dereference
            // JournalEntryDetail without a null check. In edit mode InitializeAsync replaces this
            // instance with the one passed in.
            JournalEntryDetail = new JournalEntryDetail();
            _detailAGroupService = detailAGroupService;
            _detailBGroupService = detailBGroupService;
            _accountService = accountService;
            _contactService = contactService;

        }

        JournalEntryDetail journalEntryDetail;
        public JournalEntryDetail JournalEntryDetail
        {
            get { return journalEntryDetail; }
            set { SetProperty(ref journalEntryDetail, value); }
        }

        List<Account> accountList;
        public List<Account> AccountList
        {
            get { return accountList; }
            set { SetProperty(ref accountList, value); }
        }

        Account selectedAccount;
        public Account SelectedAccount
        {
            get { return selectedAccount; }
            set
            {
                // The detail is updated after SetProperty on every assignment, whether or not the
                // value changed, because SetProperty's result is not checked.
                SetProperty(ref selectedAccount, value);

                // Clearing the account stores 0 as its id, while the contact and group setters
                // store null when cleared.
                JournalEntryDetail.AccountId = selectedAccount?.Id ?? 0;
                JournalEntryDetail.Account = selectedAccount;
            }
        }

        List<DetailBGroup> detailGroupBList;
        public List<DetailBGroup> DetailGroupBList
        {
            get { return detailGroupBList; }
            set { SetProperty(ref detailGroupBList, value); }
        }

        DetailBGroup selectedDetailGroupB;
        public DetailBGroup SelectedDetailGroupB
        {
            get { return selectedDetailGroupB; }
            set
            {
                SetProperty(ref selectedDetailGroupB, value);

                // The id and the navigation object are written together, so both stay in step with
                // the combo-box choice.
                JournalEntryDetail.DetailBGroupId = selectedDetailGroupB?.Id;
                JournalEntryDetail.DetailBGroup = selectedDetailGroupB;

            }
        }

        List<Contact> contactList;
        public List<Contact> ContactList
        {
            get => contactList;
            set { SetProperty(ref contactList, value); }
        }

        Contact selectedContact;
        public Contact SelectedContact
        {
            get { return selectedContact; }
            set
            {
                SetProperty(ref selectedContact, value);

                JournalEntryDetail.ContactId = selectedContact?.Id;
                JournalEntryDetail.Contact = selectedContact;
            }
        }

        List<DetailAGroup> detailGroupAList;
        public List<DetailAGroup> DetailGroupAList
        {
            get { return detailGroupAList; }
            set { SetProperty(ref detailGroupAList, value); }
        }

        DetailAGroup selectedDetailGroupA;
        public DetailAGroup SelectedDetailGroupA
        {
            get { return selectedDetailGroupA; }
            set
            {
                SetProperty(ref selectedDetailGroupA, value);

                JournalEntryDetail.DetailAGroupId = selectedDetailGroupA?.Id;
                JournalEntryDetail.DetailAGroup = selectedDetailGroupA;

            }
        }

        /// <summary>
        /// Each read of a command property builds a new Command instance.
        /// </summary>
        public ICommand SaveCommand => new Command(OnSaveDeliveryDetail);

        public ICommand CancelCommand => new Command(OnCancelExpenseDetail);

        /// <summary>
        /// These handlers take the Syncfusion ComboBox selection arguments and read only e.Value.
        /// </summary>
        public ICommand DetailAGroupChangeCommand => new Command<SelectionChangedEventArgs>(OnDetailAGroupChange);
        public ICommand DetailBGroupChangeCommand => new Command<SelectionChangedEventArgs>(OnDetailBGroupChange);
        public ICommand ContactChangeCommand => new Command<SelectionChangedEventArgs>(OnContactChange);
        public ICommand AccountChangeCommand => new Command<SelectionChangedEventArgs>(OnAccountChange);

        void OnAccountChange(SelectionChangedEventArgs e)
        {
            // An empty value clears the selection. Through the setter this also clears the account
            // id and object on the detail. Any other value leaves the selection to the binding.
            if (e.Value == "")
            {
                SelectedAccount = null;
            }
        }

        async void OnContactChange(SelectionChangedEventArgs e)
        {
            // Reloads the contact list on each change, using the current value's text as the
            // filter. A null response leaves ContactList null.
            var contactListResponse = await _contactService.GetAllContactsByFilter(true, e.Value?.ToString());
            ContactList = contactListResponse?.ModelList;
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
        /// Leaves the page without saving the line.
        /// </summary>
        async void OnCancelExpenseDetail()
        {
            // The loading dialog stays up until navigation back finishes and is disposed when the
            // using block ends.
            using (_dialogService.Loading("Loading"))
            {
                await _navigationService.NavigateBackAsync();
            }
        }


        private async void OnSaveDeliveryDetail()
        {
            Acr.UserDialogs.IProgressDialog dialog;
            // The dialog is shown and hidden by hand rather than with a using block, so each
            // branch below must hide it.
            dialog = _dialogService.Loading("Loading");
            dialog.Show();
            IsBusy = true;

            // Only a detail that passes ValidateProperties is published. Otherwise the dialog
            // closes and the form stays open.
            if (JournalEntryDetail.ValidateProperties())
            {
                IsBusy = false;
                // Sends the same JournalEntryDetail instance. In edit mode this is the object
                // passed to InitializeAsync, which the setters have already modified.
                MessagingCenter.Send(this, MessagingConstants.UpdateJournalEntryDetailList, JournalEntryDetail);

                await _navigationService.NavigateBackAsync();
                // The dialog is hidden only after the navigation back completes.
                dialog.Hide();
            }
            else
            {
                IsBusy = false;
                dialog.Hide();
            }
        }

        public override async Task InitializeAsync(object data)
        {
            using (_dialogService.Loading("Loading"))
            {
                // Accounts are loaded in both add and edit mode, with the arguments null, true,
                // true passed as they stand.
                var accountListResponse = await _accountService.GetDefaultAccounts(null, true, true);
                AccountList = accountListResponse?.ModelList;

                PageTitle = "Add Journal Entry Detail";

                // The group lists are fetched only when the base class enables them. Otherwise
                // they stay null and their combo boxes have no items.
                if (DetailGroupAEnable)
                {
                    var detailGroupAListResponse = await _detailAGroupService.GetAllDetailAGroup();
                    DetailGroupAList = detailGroupAListResponse?.ModelList;
                }

                if (DetailGroupBEnable)
                {
                    var detailGroupBListResponse = await _detailBGroupService.GetAllDetailBGroup();
                    DetailGroupBList = detailGroupBListResponse?.ModelList;
                }


                // A non-null argument means edit mode. The cast throws InvalidCastException if it
                // is not a JournalEntryDetail.
                if (data != null)
                {
                    PageTitle = "Edit Journal Entry Detail";

                    JournalEntryDetail = (JournalEntryDetail)data;

                    // Group B is looked up by id in the freshly loaded list, so the selection is
                    // an item from that list. If no id matches, Find returns null, and the setter
                    // then writes null into DetailBGroupId.
                    if (JournalEntryDetail?.DetailBGroupId != null && DetailGroupBEnable)
                        SelectedDetailGroupB = DetailGroupBList.Find(a => a.Id == JournalEntryDetail?.DetailBGroupId);

                    // Group A reuses the detail's own DetailAGroup object instead of looking it
                    // up. The setter then rewrites DetailAGroupId from that object's Id, which
                    // becomes null if the object is null.
                    if (JournalEntryDetail?.DetailAGroupId != null && DetailGroupAEnable)
                        SelectedDetailGroupA = JournalEntryDetail.DetailAGroup;

                }
            }
        }
    }
}
