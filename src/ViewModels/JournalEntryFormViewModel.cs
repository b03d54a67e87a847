/*
 * Backs the form for adding or editing one journal entry. InitializeAsync fills the currency list,
 * the master group list when MasterGroupEnable is set, and a proposed number. For an edit it swaps
 * in the entry fetched by id; for a new entry it preselects the default currency. Detail lines
 * saved on JournalEntryDetailFormViewModel come back through MessagingCenter and are appended to
 * the entry. Saving validates the entry, then edits or adds it through the service. On success it
 * broadcasts an update or add message, which the list view model reloads on, and navigates back.
 */
using Acr.UserDialogs;
using Syncfusion.ListView.XForms;
using LorroTix.Constants;
using LorroTix.Models;
using LorroTix.Services.Interface;
using LorroTix.ViewModels.Base;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using ItemTappedEventArgs = Syncfusion.ListView.XForms.ItemTappedEventArgs;

namespace LorroTix.ViewModels
{
    class JournalEntryFormViewModel : ViewModelBase
    {
        /// <summary>
        /// Services come from the constructor; only the journal entry, master group and currency
        /// services are called in this class.
        /// </summary>
        private readonly IJournalEntryService _JournalEntryService;
        private readonly IWarehouseService _warehouseService;
        private readonly IMasterGroupService _masterGroupService;
        private readonly ICurrencyService _currencyService;
        private readonly ICustomerService _customerService;
        /// <summary>
        /// Contructor
        /// </summary>
        /// <param name="connectionService"></param>
        /// <param name="navigationService"></param>
        /// <param name="warehouseService"></param>
        /// <param name="customerService"></param>
        /// <param name="dialogService"></param>
        /// <param name="settingService"></param>
        /// <param name="JournalEntryService"></param>
        /// <param name="masterGroupService"></param>
        public JournalEntryFormViewModel(IConnectionService connectionService, INavigationService navigationService,
            IWarehouseService warehouseService, ICustomerService customerService, IDialogService dialogService,
            ISettingsService settingService, IJournalEntryService JournalEntryService,
            IMasterGroupService masterGroupService,ICurrencyService currencyService) : base(connectionService, navigationService, dialogService, settingService)
        {
            // The entry exists from construction so the message handler and the selection setters
            // always have a target; InitializeAsync may later replace it.
            JournalEntry = new JournalEntry();

            // Method to Add journal entry Details
            JournalEntry.JournalEntryDetails = JournalEntry.JournalEntryDetails ?? new List<JournalEntryDetail>();
            // Unsubscribing first leaves this instance with at most one handler for the message,
            // so a detail is never appended twice.
            MessagingCenter.Unsubscribe<JournalEntryDetailFormViewModel, JournalEntryDetail>(this, MessagingConstants.UpdateJournalEntryDetailList);
            MessagingCenter.Subscribe<JournalEntryDetailFormViewModel, JournalEntryDetail>(this, MessagingConstants.UpdateJournalEntryDetailList, async (sender, arg) =>
            {
                // The handler reads the JournalEntry property when the message arrives, so after
                // an edit swaps in the fetched entry, the detail goes into that entry.
                JournalEntry.JournalEntryDetails.Add(arg);

            });

            _JournalEntryService = JournalEntryService;
            _masterGroupService = masterGroupService;
            _warehouseService = warehouseService;
            _customerService = customerService;
            _currencyService = currencyService;
        }
        #region properties
        private JournalEntry journalEntry;
        public JournalEntry JournalEntry
        {
            get => journalEntry;
            set => SetProperty(ref journalEntry, value);
        }



        private System.Collections.Generic.List<Currency> _currencyList;
        public System.Collections.Generic.List<Currency> CurrencyList
        {
            get => _currencyList;
            set => SetProperty(ref _currencyList, value);
        }

        private Currency selectedCurrency;
        public Currency SelectedCurrency
        {
            get => selectedCurrency;
            set
            {
                SetProperty(ref selectedCurrency, value);
                // A null selection leaves the entry's earlier CurrencyId and Currency untouched.
                if (selectedCurrency != null)
                {
                    JournalEntry.CurrencyId = selectedCurrency.Id;
                    JournalEntry.Currency = selectedCurrency;
                }
            }
        }

        private List<MasterGroup> masterGroupsList;
        public List<MasterGroup> MasterGroupsList
        {
            get => masterGroupsList;
            set => SetProperty(ref masterGroupsList, value);
        }

        private MasterGroup selectedMasterGroup;

        public MasterGroup SelectedMasterGroup
        {
            get => selectedMasterGroup;
            set
            {
                SetProperty(ref selectedMasterGroup, value);
                // Unlike the currency setter, a null selection also clears MasterGroupId and
                // MasterGroup.
                JournalEntry.MasterGroupId = selectedMasterGroup?.Id;
                JournalEntry.MasterGroup = selectedMasterGroup;
            }
        }
        #endregion

        #region methods
        /// <summary>
        /// Command to add and edit the data
        /// </summary>
        public ICommand SaveCommand => new Command(OnSaveJournalEntry);
        /// <summary>
        /// Command to Add and Edit the Item Data
        /// </summary>
        public ICommand JournalEntryDetailCommand => new Command<ItemTappedEventArgs>(OnJournalEntryDetail);

        /// <summary>
        /// Method to Add and Edit the Item Data
        /// </summary>
        /// <param name="journalEntryDetail"></param>
        private async void OnJournalEntryDetail(ItemTappedEventArgs journalEntryDetail)
        {
            // A null argument passes null to the detail form to start a new line. Among taps, only
            // rows whose ItemType is Record open a detail, so other row kinds are ignored.
            if (journalEntryDetail == null || journalEntryDetail.ItemType.ToString() == "Record")
            {
                using (var dlg = _dialogService.Loading("Loading"))
                {
                    dlg.Show();
                    IsBusy = true;
                    // A tapped record passes its ItemData; if that is not a JournalEntryDetail,
                    // the cast yields null.
                    await _navigationService.NavigateToAsync<JournalEntryDetailFormViewModel>(journalEntryDetail?.ItemData as JournalEntryDetail);
                    IsBusy = false;
                    dlg.Hide();
                }
            }
        }

        /// <summary>
        /// Command to bind with cancel button
        /// </summary>
        public ICommand CancelCommand => new Command(OnCancelJournalEntry);
        /// <summary>
        /// Method to cancel the Add and Edit page
        /// </summary>
        private async void OnCancelJournalEntry()
        {
            using (_dialogService.Loading("Loading"))
            {
                await _navigationService.NavigateBackAsync();
            }
        }
        /// <summary>
        /// Method to navigate on Add and Edit page and also used to validate the Add data
        /// </summary>
        private async void OnSaveJournalEntry()
        {
            // The dialog is hidden on each of the three exits: success, service failure and failed
            // validation.
            var dialog = _dialogService.Loading("Loading");
            dialog.Show();
            IsBusy = true;
            // If validation fails, nothing is sent and the page stays open.
            if (JournalEntry.ValidateProperties())
            {
                // An Id above zero means an existing record and is edited; zero or less is added.
                var model = JournalEntry.Id > 0
                    ? await _JournalEntryService.EditJournalEntry(JournalEntry)
                    : await _JournalEntryService.AddJournalEntry(JournalEntry);
                // Both Created and OK count as success; any other status takes the error branch.
                if (model.StatusCode == HttpStatusCode.Created || model.StatusCode == HttpStatusCode.OK)
                {
                    IsBusy = false;
                    // The message is chosen by the local entry's Id: above zero sends
                    // UpdateJournalEntry, otherwise AddJournalEntry. The list view model reloads
                    // page one on either.
                    MessagingCenter.Send(this, JournalEntry.Id > 0 ? MessagingConstants.UpdateJournalEntry : MessagingConstants.AddJournalEntry, model?.Model);
                    await _navigationService.NavigateBackAsync();
                    dialog.Hide();
                }
                else
                {
                    dialog.Hide();
                    IsBusy = false;
                    if (model.ResponseError != null || model.Errors != null)
                    {
                        // ResponseError is preferred; otherwise Errors are joined with commas, so
                        // ["Date required","Number required"] shows "Date required,Number
                        // required". With both null, no toast appears.
                        _dialogService.ShowToast(model.ResponseError == null ? string.Join(",", model.Errors?.ToList()) : model.ResponseError);
                    }
                }
            }
            else
            {
                dialog.Hide();
                IsBusy = false;
            }
        }

        #endregion

        #region  Init Method
        public override async Task InitializeAsync(object data)
        {
            // Currencies load before the dialog is opened; a null response leaves CurrencyList
            // null.
            CurrencyList = (await _currencyService.GetAllCurrency())?.ModelList;
            using (var dlg = _dialogService.Loading("Loading"))
            {
                PageTitle = "Add Journal Entry";
                // The master group list is only fetched when MasterGroupEnable is set, and the
                // lookup further down uses the same check before calling Find on it.
                if (MasterGroupEnable)
                {
                    var masterGroup = await _masterGroupService.GetAllMasterGroup();
                    MasterGroupsList = masterGroup?.ModelList;
                }

                
                // The proposed number goes onto the fresh entry; in edit mode that entry is
                // replaced, so the number is discarded.
                JournalEntry.Number = (await _JournalEntryService.GetProposedNumber())?.JsonResult;
                if (data != null)
                {
                    PageTitle = "Edit Journal Entry";
                    // If the service returns no model, the passed entry is used as is.
                    var model = await _JournalEntryService.GetJournalEntryById((JournalEntry)data);
                    JournalEntry = model?.Model ?? (JournalEntry)data;
                    if (MasterGroupEnable && JournalEntry?.MasterGroupId != null)
                    {
                       SelectedMasterGroup = MasterGroupsList.Find(a => a.Id == JournalEntry?.MasterGroupId);
                    }
                }
                else
                {
                    // For a new entry, the default CurrencyId selects the matching currency. If
                    // none matches, Find gives null and the setter skips. CurrencyId is still
                    // written next.
                    SelectedCurrency = CurrencyList?.Find(a => a.Id == CurrencyId);
                    JournalEntry.CurrencyId = CurrencyId;
                }
            }
        }
        #endregion
    }
}
