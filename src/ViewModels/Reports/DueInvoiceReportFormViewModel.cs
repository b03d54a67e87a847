/*
 * Backs a due-invoice report form. It loads branch, master-group and customer lookups, fetches
 * report rows for the filter held in DueInvoiceParams, and appends a home-currency total row.
 * InitializeAsync fills the lookups and shows a first report for today's date. ShowReportCommand
 * later refetches using the user's choices. Customer and master-group setters write straight into
 * DueInvoiceParams, and the PDF and send actions pass that same object to the base-class helpers.
 */
using Acr.UserDialogs;
using Newtonsoft.Json;
using LorroTix.Extensions;
using LorroTix.Models;
using LorroTix.Models.Reports;
using LorroTix.Models.Reports.Parameters;
using LorroTix.Services.Interface;
using LorroTix.ViewModels.Base;
using Syncfusion.SfAutoComplete.XForms;
using Syncfusion.XForms.PopupLayout;
using Syncfusion.XForms.ComboBox;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace LorroTix.ViewModels.Reports
{
    class DueInvoiceReportFormViewModel : ViewModelBase
    {
        #region Properities
        private readonly IDueInvoiceReportService _dueInvoiceReportService;
        private readonly IBranchService _branchService;
        private readonly IMasterGroupService _masterGroupService;
        private readonly ICustomerService _customerService;
        private readonly IDownloader downloader = DependencyService.Get<IDownloader>();
        private ObservableCollection<DueInvoiceReportItem> dueInvoiceReportItems;

        public ObservableCollection<DueInvoiceReportItem> DueInvoiceReportItems
        {
            get { return dueInvoiceReportItems; }
            // Each assignment, including null, also runs ShowActionButtons, which reads
            // DueInvoiceParams.Id, so DueInvoiceParams must already exist before rows are
            // assigned.
            set { SetProperty(ref dueInvoiceReportItems, value); ShowActionButtons(); }
        }

        private DueInvoiceParams dueInvoiceParams;
        public DueInvoiceParams DueInvoiceParams
        {
            get { return dueInvoiceParams; }
            set { SetProperty(ref dueInvoiceParams, value); }
        }

        private ObservableCollection<Customer> customerList;
        public ObservableCollection<Customer> CustomerList
        {
            get { return customerList; }
            set { SetProperty(ref customerList, value); }
        }

        private Customer selectedCustomer;
        public Customer SelectedCustomer
        {
            get { return selectedCustomer; }
            set
            {
                SetProperty(ref selectedCustomer, value);
                // CustomerId is cleared first, so a null selection leaves no earlier customer id
                // in the filter.
                DueInvoiceParams.CustomerId = null;
                if (selectedCustomer != null)
                {
                    DueInvoiceParams.CustomerId = selectedCustomer.Id;
                    // Copies the customer's id, currency fields and name into a Contact on the
                    // filter, so the report parameters carry the currency details of the chosen
                    // customer.
                    DueInvoiceParams.Customer = new Contact()
                    {
                        Id = selectedCustomer.Id,
                        CurrencyId = SelectedCustomer.CurrencyId,
                        CurrencyCode = selectedCustomer.CurrencyCode,
                        CurrencySymbol = selectedCustomer.CurrencySymbol,
                        Name = selectedCustomer.Name
                    };
                }
            }
        }

        private List<int> selectedBranchIndices;
        public List<int> SelectedBranchIndices
        {
            get { return selectedBranchIndices; }
            set { SetProperty(ref selectedBranchIndices, value); }
        }

        private List<Branch> branchList;
        public List<Branch> BranchList
        {
            get { return branchList; }
            set { SetProperty(ref branchList, value); }
        }

        private Branch selectedBranch;
        public Branch SelectedBranch
        {
            get { return selectedBranch; }
            set { SetProperty(ref selectedBranch, value); }
        }

        private List<MasterGroup> masterGroupsList;
        public List<MasterGroup> MasterGroupsList
        {
            get { return masterGroupsList; }
            set { SetProperty(ref masterGroupsList, value); }
        }

        private MasterGroup selectedMasterGroup;
        public MasterGroup SelectedMasterGroup
        {
            get { return selectedMasterGroup; }
            set
            {
                SetProperty(ref selectedMasterGroup, value);
                // A null selection sets MasterGroupId to null, which removes the master-group
                // filter.
                DueInvoiceParams.MasterGroupId = selectedMasterGroup?.Id;
            }
        }
        private void ShowActionButtons()
        {
            if (DueInvoiceParams.Id > 0)
            {
                ShowCopyPrintButton = true; ShowOptionButton = true;
            }
            else
            {
                ShowCopyPrintButton = true; ShowOptionButton = true;
            }
        }
        #endregion
        public DueInvoiceReportFormViewModel(IConnectionService connectionService, INavigationService navigationService,
            ICustomerService customerService, IBranchService branchService, IDialogService dialogService,
            ISettingsService settingService, IDueInvoiceReportService dueInvoiceReportService, IMasterGroupService masterGroupService) : base(connectionService, navigationService, dialogService, settingService)


        {
            // Created here, before any binding can run the selection setters, because those
            // setters dereference DueInvoiceParams; AsOfDate starts as today's date with no time
            // part.
            DueInvoiceParams = new DueInvoiceParams() { AsOfDate = DateTime.Now.Date };
            _dueInvoiceReportService = dueInvoiceReportService;
            _masterGroupService = masterGroupService;
            _customerService = customerService;
            _branchService = branchService;
        }

        /// <summary>
        /// These expression-bodied properties build a new Command object on every read.
        /// </summary>
        public ICommand CustomerChangeCommand => new Command<Syncfusion.SfAutoComplete.XForms.SelectionChangedEventArgs>(OnCustomerChange);
        public ICommand MasterGroupChangeCommand => new Command<Syncfusion.XForms.ComboBox.SelectionChangedEventArgs>(OnMasterGroupChange);

        public ICommand ShowReportCommand => new Command(OnShowReport);
        public ICommand PDFCommand => new Command(OnPDFReport);
        public ICommand SendCommand => new Command(OnSendReport);
        public ICommand OpenFullScreenDialog => new Command(DisplayFullScreenDialog);
        public ICommand DisplayActionSheetCommand => new Command(OnDisplayActionSheetCommand);

        private async void OnDisplayActionSheetCommand(object obj)
        {
            if (DueInvoiceParams.Id > 0 || DueInvoiceParams.Id == 0)
            {
                // DisplayActionSheet returns the text of the tapped button; any other result, such
                // as null when the sheet is dismissed, matches no case and does nothing.
                string action = await App.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Download PDF", "Send");

                switch (action)
                {
                    case "Cancel":
                        break;

                    case "Download PDF":
                        OnPDFReport();
                        break;

                    case "Send":
                        OnSendReport();
                        break;
                }
            }
        }
        private void OnCustomerChange(Syncfusion.SfAutoComplete.XForms.SelectionChangedEventArgs e)
        {
            // Emptied autocomplete text clears the selection, and through the setter also clears
            // CustomerId.
            if (e.Value == "")
                SelectedCustomer = null;
        }
        public ICommand CustomerValueCommand => new Command<Syncfusion.SfAutoComplete.XForms.ValueChangedEventArgs>(OnCustomerValueChange);

        private async void OnCustomerValueChange(Syncfusion.SfAutoComplete.XForms.ValueChangedEventArgs e)
        {
            // Refetches the customer list filtered by the typed text; a null event passes a null
            // search value.
            var result = await _customerService.GetAllCustomers(null, e?.Value);
            CustomerList = result?.ModelList.ToObservableCollection();
        }

        private void OnMasterGroupChange(Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            if (e.Value == "")
                SelectedMasterGroup = null;
        }
        private async void OnShowReport()
        {
            var progress = _dialogService.Loading("Loading");
            progress.Show();
            try
            {
            // Selected indices are positions in BranchList and are turned into branch ids; for
            // example indices [0, 2] over branches with ids 5, 7, 9 give BranchIds [5, 9]. When
            // nothing is selected, BranchIds keeps whatever value it had before.
            if (SelectedBranchIndices != null)
            {
                var BranchSelectedIds = new List<int>();
                foreach (var Branch_Index in SelectedBranchIndices)
                {
                    BranchSelectedIds.Add(BranchList[Branch_Index].Id);
                }
                DueInvoiceParams.BranchIds = BranchSelectedIds.ToArray();
            }
            var result = await _dueInvoiceReportService.DueInvoiceReport(DueInvoiceParams);
            DueInvoiceReportItems = result?.ModelList?.ToObservableCollection();

            if (DueInvoiceReportItems != null)
            {
                foreach (var item in DueInvoiceReportItems)
                {
                    if (BranchList != null && BranchList.Count > 0)
                    {
                        // The branch name is found by id in the loaded list; a row whose branch is
                        // not in the list gets a null name.
                        item.BranchName = BranchList.FirstOrDefault(x => x.Id == item.BranchId)?.Name;
                    }
                }
            }

            // Both flags come from the same check, so exactly one of them is true after each load.
            NoRecordExist = DueInvoiceReportItems == null || DueInvoiceReportItems.Count == 0;
            RecordExist = DueInvoiceReportItems != null && DueInvoiceReportItems.Count > 0;
            // Row balances are computed before the total row is added, so the loop does not
            // overwrite the total's Balance. For example, rows with home net 100 / paid 40 and net
            // 50 / paid 50 give a total with net 150, paid 90 and balance 60.
            SetBalanceColumn();
            if (DueInvoiceReportItems != null && DueInvoiceReportItems.Count > 0)
            {
                // The total sums the home-currency amounts, not the per-row NetAmount and
                // PaidAmount shown above it, and is labelled with the base class CurrencyCode.
                DueInvoiceReportItems.Add(new DueInvoiceReportItem()
                {
                    Number = $"Total ({CurrencyCode})",
                    NetAmount = DueInvoiceReportItems.Sum(x => x.NetAmountHome),
                    PaidAmount = DueInvoiceReportItems.Sum(x => x.PaidAmountHome),
                    Balance = DueInvoiceReportItems.Sum(x => x.NetAmountHome) - DueInvoiceReportItems.Sum(x => x.PaidAmountHome)
                });
            }
            IsBusy = true;
            MasterGroupValidateToggle = false;
            }
            finally
            {
                // Runs even when the report call throws, so the loading dialog is always hidden.
                progress.Hide();
                IsBusy = false;
            }
        }
        private void OnPDFReport()
        {
            var YourPageName = "DueInvoiceReport";
            // Hands the report name and the current filter to the base-class PDF helper, so the
            // PDF uses whatever filters were last set.
            PDFReport("DueInvoiceReport", DueInvoiceParams, YourPageName);
        }
        private void OnSendReport()
        {
            var YourPageName = "DueInvoiceReport";
            // Uses the same report name and filter as the PDF action, but through the base-class
            // send helper.
            SendReport("DueInvoiceReport", DueInvoiceParams, YourPageName);
        }

        private void DisplayFullScreenDialog(object obj)
        {
            // The command parameter is expected to be the popup layout itself; its view is set to
            // size to its content height and not fill the screen before it is shown.
            SfPopupLayout modalPopup = obj as SfPopupLayout;
            modalPopup.PopupView.IsFullScreen = false;
            modalPopup.PopupView.AutoSizeMode = AutoSizeMode.Height;
            modalPopup.Show(false);
        }
        private void SetBalanceColumn()
        {
            if (DueInvoiceReportItems == null)
                return;
            foreach (var item in DueInvoiceReportItems)
            {
                // Balance is recomputed from the row's own NetAmount and PaidAmount, replacing any
                // balance the service returned.
                item.Balance = item.NetAmount - item.PaidAmount;
            }
        }
        public override async Task InitializeAsync(object data)
        {
            var progress = _dialogService.Loading("Loading");
            try
            {
                PageTitle = "Due Invoice Report";
                // Branches load only when branch filtering is enabled. They are fetched before the
                // report so that row branch names can be filled in. A height of 0 hides the branch
                // row in the form.
                if (EnableBranch)
                {
                    var result = await _branchService.GetAllBranches();
                    BranchList = result?.ModelList;
                    BranchHeight = 60;
                }
                if (!EnableBranch)
                {
                    BranchHeight = 0;
                }
                // The first report uses the default filter set in the constructor: today's
                // AsOfDate and no customer, branch or master-group filter.
                var result_Due_Invoice = await _dueInvoiceReportService.DueInvoiceReport(DueInvoiceParams);
                DueInvoiceReportItems = result_Due_Invoice?.ModelList?.ToObservableCollection();
                if (DueInvoiceReportItems != null)
                {
                    foreach (var item in DueInvoiceReportItems)
                    {
                        if (BranchList != null && BranchList.Count > 0)
                        {
                            item.BranchName = BranchList.FirstOrDefault(x => x.Id == item.BranchId)?.Name;
                        }
                    }
                }
                NoRecordExist = DueInvoiceReportItems == null || DueInvoiceReportItems.Count == 0;
                RecordExist = DueInvoiceReportItems != null && DueInvoiceReportItems.Count > 0;
                SetBalanceColumn();
                // The total row is built the same way as in OnShowReport, from the summed
                // home-currency amounts.
                if (DueInvoiceReportItems != null && DueInvoiceReportItems.Count > 0)
                {
                    DueInvoiceReportItems.Add(new DueInvoiceReportItem()
                    {
                        Number = $"Total ({CurrencyCode})",
                        NetAmount = DueInvoiceReportItems.Sum(x => x.NetAmountHome),
                        PaidAmount = DueInvoiceReportItems.Sum(x => x.PaidAmountHome),
                        Balance = DueInvoiceReportItems.Sum(x => x.NetAmountHome) - DueInvoiceReportItems.Sum(x => x.PaidAmountHome)
                    });
                }
                // Loads the customer list with no search text so the autocomplete has entries
                // before the user types.
                var result_customer = await _customerService.GetAllCustomers(null);
                CustomerList = result_customer?.ModelList.ToObservableCollection();
                // As with branches, the master-group list is fetched only when enabled, and its
                // row height is 60 when shown or 0 when hidden.
                if (MasterGroupEnable)
                {
                    var result = await _masterGroupService.GetAllMasterGroup();
                    MasterGroupsList = result?.ModelList;
                    MasterGroupHeight = 60;
                }
                if (!MasterGroupEnable)
                {
                    MasterGroupHeight = 0;
                }
            }
            finally
            {
                // The loading dialog is disposed whether or not any of the loads above fail.
                progress?.Dispose();
            }
        }
    }


}
