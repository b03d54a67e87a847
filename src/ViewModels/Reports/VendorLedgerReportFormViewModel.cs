/*
 * Drives the vendor ledger report screen. The constructor seeds the filter parameters with a range
 * from one month back to today, InitializeAsync loads vendors plus branches and master groups when
 * their flags are on, and the selection setters and checkbox handlers copy the user's picks into
 * VendorLedgerParams or local flags. Running the report sends those parameters to the report
 * service, fills branch names, computes running balances and can drop zero rows. The PDF and send
 * actions hand the same parameter object to base-class helpers, and every command property builds
 * a new Command each time it is read.
 */
using Syncfusion.SfDataGrid.XForms;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LorroTix.ViewModels.Base;
using Autofac;
using Syncfusion.SfAutoComplete.XForms;
using LorroTix.Services.Interface;
using LorroTix.Models.Reports;
using System.Collections.ObjectModel;
using Syncfusion.XForms.ComboBox;
using System.Windows.Input;
using Xamarin.Forms;
using LorroTix.Models;
using System.Linq;
using Acr.UserDialogs;
using LorroTix.Models.Reports.Parameters;
using LorroTix.Extensions;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.PopupLayout;
using System.Net.Http;

namespace LorroTix.ViewModels.Reports
{
    internal class VendorLedgerReportFormViewModel : ViewModelBase
    {
        readonly IVendorLedgerReportService _vendorLedgerReportService;
        readonly IMasterGroupService _masterGroupService;
        readonly IBranchService _branchService;
        readonly IVendorService _vendorService;

        /// <summary>
        /// Replaced by OnShowReport on each run, and again after the zero-row filter, while
        /// SetupGridColumn edits the items in place.
        /// </summary>
        private ObservableCollection<VendorLedgerReportItem> vendorLedgerReportItems;
        private VendorLedgerParams vendorLedgerParams;
        /// <summary>
        /// Resolved from the Xamarin DependencyService when the view model is created, not through
        /// the constructor like the other services.
        /// </summary>
        private readonly IDownloader downloader = DependencyService.Get<IDownloader>();

        /// <summary>
        /// VendorLedgerReportItems ObservableCollection
        /// </summary>
        public ObservableCollection<VendorLedgerReportItem> VendorLedgerReportItems
        {
            get { return vendorLedgerReportItems; }
            // ShowActionButtons runs on every assignment, including when SetProperty found the
            // value unchanged.
            set { SetProperty(ref vendorLedgerReportItems, value); ShowActionButtons(); }
        }

        /// <summary>
        /// VendorLedgerParams class properties
        /// </summary>
        public VendorLedgerParams VendorLedgerParams
        {
            get { return vendorLedgerParams; }
            set { SetProperty(ref vendorLedgerParams, value); }
        }


        private ObservableCollection<Vendor> vendorList;

        /// <summary>
        /// Vendor List
        /// </summary>
        public ObservableCollection<Vendor> VendorList
        {
            get { return vendorList; }
            set { SetProperty(ref vendorList, value); }
        }

        private Vendor selectedVendor;

        /// <summary>
        /// Selected Vendor List
        /// </summary>
        public Vendor SelectedVendor
        {
            get { return selectedVendor; }
            set
            {
                SetProperty(ref selectedVendor, value);
                // A chosen vendor is copied into the parameters as a Contact carrying its
                // currency, and the grid headers take its currency code, e.g. code EUR gives
                // "Debit(EUR)". Clearing the selection only nulls the parameter's Vendor; VendorId
                // and the headers keep their old values, and OnVendorChange zeroes VendorId
                // separately.
                if (selectedVendor != null)
                {
                    VendorLedgerParams.VendorId = selectedVendor != null ? selectedVendor.Id : 0;
                    VendorLedgerParams.Vendor = new Contact() { Id = selectedVendor.Id, CurrencyId = SelectedVendor.CurrencyId, CurrencyCode = selectedVendor.CurrencyCode, CurrencySymbol = selectedVendor.CurrencySymbol, Name = selectedVendor.Name };
                    DebitHeader = "Debit(" + selectedVendor.CurrencyCode + ")";
                    CreditHeader = "Credit(" + selectedVendor.CurrencyCode + ")";
                    BalanceHeader = "Balance(" + selectedVendor.CurrencyCode + ")";
                }
                else VendorLedgerParams.Vendor = null;
            }
        }


        /// <summary>
        /// Positions into BranchList, not branch ids; OnShowReport maps each position to a branch
        /// Id.
        /// </summary>
        private List<int> selectedBranchIndices;

        /// <summary>
        /// Selected Branch List
        /// </summary>
        public List<int> SelectedBranchIndices
        {
            get { return selectedBranchIndices; }
            set { SetProperty(ref selectedBranchIndices, value); }
        }

        private List<Branch> branchList;

        /// <summary>
        /// Branch List
        /// </summary>
        public List<Branch> BranchList
        {
            get { return branchList; }
            set { SetProperty(ref branchList, value); }
        }

        private Branch selectedBranch;

        /// <summary>
        /// Selected Branch List
        /// </summary>
        public Branch SelectedBranch
        {
            get { return selectedBranch; }
            set { SetProperty(ref selectedBranch, value); }
        }

        private List<MasterGroup> masterGroupsList;

        /// <summary>
        /// Master Group List
        /// </summary>
        public List<MasterGroup> MasterGroupsList
        {
            get { return masterGroupsList; }
            set { SetProperty(ref masterGroupsList, value); }
        }

        private MasterGroup selectedMasterGroup;

        /// <summary>
        /// Selected Master Group List
        /// </summary>
        public MasterGroup SelectedMasterGroup
        {
            get { return selectedMasterGroup; }
            set
            {
                SetProperty(ref selectedMasterGroup, value);
                // A cleared group sends a null MasterGroupId.
                VendorLedgerParams.MasterGroupId = selectedMasterGroup?.Id;
            }
        }

        /// <summary>
        /// Plain header text stays until a vendor is picked.
        /// </summary>
        private string debitHeader = "Debit";

        public string DebitHeader
        {
            get { return debitHeader; }
            set { SetProperty(ref debitHeader, value); }
        }

        private string creditHeader = "Credit";

        public string CreditHeader
        {
            get { return creditHeader; }
            set { SetProperty(ref creditHeader, value); }
        }

        private string balanceHeader = "Balance";

        public string BalanceHeader
        {
            get { return balanceHeader; }
            set { SetProperty(ref balanceHeader, value); }
        }

        private bool isShowDetailNarration;

        public bool IsShowDetailNarration
        {
            get { return isShowDetailNarration; }
            set { SetProperty(ref isShowDetailNarration, value); }
        }

        private bool isShowZero;

        public bool IsShowZero
        {
            get { return isShowZero; }
            set { SetProperty(ref isShowZero, value); }
        }
        private bool isShowVoid;

        public bool IsShowVoid
        {
            get { return isShowVoid; }
            set { SetProperty(ref isShowVoid, value); }
        }
        private void SetupGridColumn()
        {
            // Running balance over the rows in list order, starting at zero and using the
            // guest-currency amounts: credit 100 then debit 30 give balances 100 and 70.
            decimal balanceAmount = 0;
            foreach (var item in VendorLedgerReportItems)
            {
                // Detailed narration is appended on a new line only when it has text and
                // IsShowDetailNarration is on; Narration itself is changed, so this relies on the
                // items having just been loaded.
                var newLine = !String.IsNullOrWhiteSpace(item.DetailedNarration) ? "\n" : "";
                item.Narration = IsShowDetailNarration ? item.Narration + newLine + item.DetailedNarration : item.Narration;
                item.Balance = balanceAmount + item.CreditGuest - item.DebitGuest;
                balanceAmount = item.Balance;
            }
        }

        private void ShowActionButtons()
        {
            if (VendorLedgerParams.Id > 0)
            {
                ShowCopyPrintButton = true;
                ShowOptionButton = true;
            }
            else
            {
                ShowCopyPrintButton = true;
                ShowOptionButton = true;
            }
        }

        /// <summary>
        /// Initialize Constructor
        /// </summary>
        /// <param name="connectionService"></param>
        /// <param name="navigationService"></param>
        /// <param name="vendorService"></param>
        /// <param name="branchService"></param>
        /// <param name="dialogService"></param>
        /// <param name="settingService"></param>
        /// <param name="vendorLedgerReportService"></param>
        /// <param name="masterGroupService"></param>
        public VendorLedgerReportFormViewModel(IConnectionService connectionService, INavigationService navigationService, IVendorService vendorService, IBranchService branchService, IDialogService dialogService, ISettingsService settingService, IVendorLedgerReportService vendorLedgerReportService, IMasterGroupService masterGroupService) : base(connectionService, navigationService, dialogService, settingService)
        {
            // The parameters object must exist before any selection setter runs, because
            // SelectedVendor and SelectedMasterGroup write into it without a null check. The
            // currency comes from the settings service held by the base class.
            VendorLedgerParams = new VendorLedgerParams() { From = DateTime.Now.Date.AddMonths(-1), To = DateTime.Now.Date, CurrencyCode = _settingsService.CurrencyCodeSetting };
            _vendorLedgerReportService = vendorLedgerReportService;
            _masterGroupService = masterGroupService;
            _branchService = branchService;
            _vendorService = vendorService;
        }



        /// <summary>
        /// View Model Initialization
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public override async Task InitializeAsync(object data)
        {
            // The loading dialog is disposed when the block ends, after every lookup has finished.
            using (var _loadingDialog = _dialogService.Loading("Loading"))
            {
                PageTitle = "Vendor Ledger Report";
                // No report has run yet here, so NoRecordExist starts true and RecordExist false.
                NoRecordExist = VendorLedgerReportItems == null || VendorLedgerReportItems.Count == 0;
                RecordExist = VendorLedgerReportItems != null && VendorLedgerReportItems.Count > 0;
                var response = await _vendorService.GetAllVendors(null);
                VendorList = response?.ModelList?.ToObservableCollection();
                // Branch and master group lists are fetched only when their flags are on;
                // otherwise their row height is set to 0, and 60 when loaded.
                if (EnableBranch)
                {
                    var branches = await _branchService.GetAllBranches();
                    BranchList = branches?.ModelList;
                    BranchHeight = 60;
                }
                else
                {
                    if (!EnableBranch)
                        BranchHeight = 0;
                }

                if (MasterGroupEnable)
                {
                    var masterGroup = await _masterGroupService.GetAllMasterGroup();
                    MasterGroupsList = masterGroup?.ModelList;
                    MasterGroupHeight = 60;

                }
                else
                {
                    if (!MasterGroupEnable)
                        MasterGroupHeight = 0;

                }

            }

        }

        /// <summary>
        /// OnShow Report
        /// </summary>

        private async void OnShowReport()
        {
            using (var _loadingDialog = _dialogService.Loading("Loading"))
            {
                _loadingDialog.Show();
                // Checkbox states are copied into the parameters just before the request, so
                // toggles made since the last run take effect.
                VendorLedgerParams.ShowZero = IsShowZero;
                VendorLedgerParams.ShowVoid = IsShowVoid;
                // With indices [0, 2] and branch ids 5, 7, 9, BranchIds becomes [5, 9]. When
                // nothing was ever selected, BranchIds keeps whatever it held before.
                if (SelectedBranchIndices != null)
                {
                    var ids = new List<int>();
                    foreach (var index in SelectedBranchIndices)
                        ids.Add(BranchList[index].Id);
                    VendorLedgerParams.BranchIds = ids.ToArray();
                }
                var reportResponse = await _vendorLedgerReportService.VendorLedgerReport(VendorLedgerParams);

                // A missing response or list yields an empty collection, so the loops below never
                // see null.
                VendorLedgerReportItems = reportResponse?.ModelList?.ToObservableCollection() ?? new ObservableCollection<VendorLedgerReportItem>();
                foreach (var item in VendorLedgerReportItems)
                {
                    // Rows whose BranchId matches no loaded branch get a null BranchName.
                    if (BranchList != null && BranchList.Count > 0)
                        item.BranchName = BranchList.FirstOrDefault(x => x.Id == item.BranchId)?.Name;
                }
                // Balances are computed before the zero filter, so each remaining row's balance
                // still counts every earlier row, shown or not.
                SetupGridColumn();
                if (!IsShowZero)
                {
                    // A row is kept when it has a nonzero debit or credit in its own terms: base
                    // amounts when its CurrencyCode equals the CurrencyCode property, guest
                    // amounts otherwise.
                    VendorLedgerReportItems = VendorLedgerReportItems.Where(x => (x.CurrencyCode == CurrencyCode && (x.Debit != 0 || x.Credit != 0)) ||
                                                                (x.CurrencyCode != CurrencyCode && (x.DebitGuest != 0 || x.CreditGuest != 0))).ToObservableCollection();
                }
                NoRecordExist = VendorLedgerReportItems == null || VendorLedgerReportItems.Count == 0;
                RecordExist = VendorLedgerReportItems != null && VendorLedgerReportItems.Count > 0;
                IsBusy = true;
                MasterGroupValidateToggle = false;
                _loadingDialog.Hide();
            }
            IsBusy = false;
        }

        /// <summary>
        /// Download the report as PDF
        /// </summary>
        private void OnPDFReport()
        {
            // The same report name is passed as both the name and the url argument of the
            // base-class helper.
            string url = "VendorLedgerReport";
            PDFReport("VendorLedgerReport", VendorLedgerParams, url);

        }

        /// <summary>
        /// Send the report
        /// </summary>
        private void OnSendReport()
        {
            string url = "VendorLedgerReport";
            SendReport("VendorLedgerReport", VendorLedgerParams, url);

        }
        /// <summary>
        /// On Change Vendor
        /// </summary>
        /// <param name="e"></param>
        private void OnVendorChange(Syncfusion.SfAutoComplete.XForms.SelectionChangedEventArgs e)
        {

            // Only an empty value clears the vendor; VendorId is zeroed here because the
            // SelectedVendor setter leaves it untouched on null.
            if (e.Value == "")
            {
                SelectedVendor = null;
                VendorLedgerParams.VendorId = 0;
            }
        }

        /// <summary>
        /// On Master Group Changed
        /// </summary>
        /// <param name="e"></param>
        private void OnMasterGroupChange(Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {

            // Only an empty value clears the group, which through the setter also nulls
            // MasterGroupId.
            if (e.Value == "")
            {
                SelectedMasterGroup = null;
            }
        }

        /// <summary>
        /// Show Detailed Narration
        /// </summary>
        /// <param name="e"></param>
        private void OnShowDetailNarrarionCommand(StateChangedEventArgs e)
        {
            // A null IsChecked counts as unchecked. The flag only matters on the next report run,
            // when SetupGridColumn reads it.
            if (e.IsChecked == true)
                IsShowDetailNarration = true;
            else IsShowDetailNarration = false;
        }


        /// <summary>
        /// Show Zero Command
        /// </summary>
        /// <param name="e"></param>
        private void OnShowZeroChange(StateChangedEventArgs e)
        {
            // Read by OnShowReport both for the parameter sent and for the local zero-row filter.
            if (e.IsChecked == true)
                IsShowZero = true;
            else IsShowZero = false;
        }

        /// <summary>
        /// Show Void Command
        /// </summary>
        /// <param name="e"></param>
        private void OnShowVoidCommand(StateChangedEventArgs e)
        {
            // Sent to the service as ShowVoid on the next report run.
            if (e.IsChecked == true)
                IsShowVoid = true;
            else IsShowVoid = false;
        }


        /// <summary>
        /// Display Full Screen
        /// </summary>
        /// <param name="obj"></param>
        private void DisplayFullScreenDialog(object obj)
        {
            // Expects an SfPopupLayout as the command parameter, and shows it sized to its content
            // rather than full screen.
            var sfPopUpView = obj as SfPopupLayout;
            sfPopUpView.PopupView.IsFullScreen = false;
            sfPopUpView.PopupView.AutoSizeMode = AutoSizeMode.Both;
            sfPopUpView.Show(false);
        }

        /// <summary>
        /// Open Other Options
        /// </summary>
        /// <param name="obj"></param>
        private async void OnDisplayActionSheetCommand(object obj)
        {
            // DisplayActionSheet returns the text of the tapped button; an answer matching no case
            // does nothing.
            if (VendorLedgerParams.Id >= 0)
            {
                var action = await Application.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Download PDF", "Send");
                switch (action)
                {
                    case "Cancel": break;
                    case "Download PDF":
                        OnPDFReport(); break;
                    case "Send":
                        OnSendReport(); break;

                }
            }
        }


        /// <summary>
        /// Expression-bodied, so each read of a command property creates a new Command instance.
        /// </summary>
        public ICommand VendorChangeCommand => new Command<Syncfusion.SfAutoComplete.XForms.SelectionChangedEventArgs>(OnVendorChange);


        public ICommand MasterGroupChangeCommand => new Command<Syncfusion.XForms.ComboBox.SelectionChangedEventArgs>(OnMasterGroupChange);

        public ICommand ShowDetailNarrarionCommand => new Command<StateChangedEventArgs>(OnShowDetailNarrarionCommand);

        public ICommand ShowVoidCommand => new Command<StateChangedEventArgs>(OnShowVoidCommand);

        public ICommand ShowZeroChangeCommand => new Command<StateChangedEventArgs>(OnShowZeroChange);

        /// <summary>
        /// The command reports itself executable only while VendorLedgerParams.ValidateProperties
        /// returns true.
        /// </summary>
        public ICommand ShowReportCommand => new Command(OnShowReport, () => VendorLedgerParams.ValidateProperties());

        public ICommand PDFCommand => new Command(OnPDFReport);

        public ICommand SendCommand => new Command(OnSendReport);

        public ICommand OpenFullScreenDialog => new Command(DisplayFullScreenDialog);

        public ICommand DisplayActionSheetCommand => new Command<object>(OnDisplayActionSheetCommand);
    }
}
