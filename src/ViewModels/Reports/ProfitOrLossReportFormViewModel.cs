/*
 * Loads a profit-and-loss report for the chosen date range and optional master group, then
 * flattens it into indented rows for display. The constructor sets default parameters.
 * InitializeAsync, which also runs on "Show report", asks IProfitOrLossReportService for the
 * result set. It then walks six fixed sections depth-first through PrepareProfitOrLossReportItem
 * into ProfitOrLossReportItemList and publishes that list through ProfitOrLossReportItem. The
 * action sheet, PDF and send commands all pass the current ProfitOrLossReportParams on, so any
 * master group selection must be made before they run.
 */
using Acr.UserDialogs;
using Syncfusion.XForms.ComboBox;
using Syncfusion.XForms.PopupLayout;
using LorroTix.Enumerations;
using LorroTix.Models;
using LorroTix.Models.Reports;
using LorroTix.Models.Reports.Parameters;
using LorroTix.Services.Interface;
using LorroTix.ViewModels.Base;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace LorroTix.ViewModels.Reports
{
    internal class ProfitOrLossReportFormViewModel : ViewModelBase
    {
        #region Methods

        private readonly IDownloader _downloader = DependencyService.Get<IDownloader>();
        /// <summary>
        /// Both services arrive through the constructor: this one fetches the report, and the
        /// master group service fills the filter list.
        /// </summary>
        private readonly IProfitOrLossReportService _profitOrLossReportService;
        private readonly IMasterGroupService _masterGroupService;
        /// <summary>
        /// Accumulates every flattened row across all six sections. InitializeAsync only appends to
        /// it, so OnShowReport clears it before refetching.
        /// </summary>
        public ObservableCollection<ProfitOrLossReportItem> ProfitOrLossReportItemList = new ObservableCollection<ProfitOrLossReportItem>();

        #region NotifyPropertyChanged

        /// <summary>
        /// ProfitOrLossResultSet
        /// </summary>
        private ProfitOrLossResultSet _profitOrLossResultSet;
        /// <summary>
        /// Holds the last model returned by the report service, or null when the response or its
        /// Model was null.
        /// </summary>
        public ProfitOrLossResultSet ProfitOrLossResultSet
        { get => _profitOrLossResultSet; set => SetProperty(ref _profitOrLossResultSet, value); }

        /// <summary>
        /// Gets or sets the profit or loss report items.
        /// </summary>
        private ObservableCollection<ProfitOrLossReportItem> _profitOrLossReportItem;
        /// <summary>
        /// Bound view of the rows; InitializeAsync assigns it the same collection instance as
        /// ProfitOrLossReportItemList.
        /// </summary>
        public ObservableCollection<ProfitOrLossReportItem> ProfitOrLossReportItem
        {
            get => _profitOrLossReportItem;
            set
            {
                // The value is stored first, then the button flags are refreshed.
                SetProperty(ref _profitOrLossReportItem, value);
                ShowActionButtons();
            }
        }

        /// <summary>
        /// ProfitOrLossReportParams
        /// </summary>
        private ProfitOrLossReportParams _profitOrLossReportParams;
        /// <summary>
        /// Created in the constructor before any other setter can run, because the
        /// SelectedMasterGroup setter and ShowActionButtons both dereference it.
        /// </summary>
        public ProfitOrLossReportParams ProfitOrLossReportParams
        { get => _profitOrLossReportParams; set => SetProperty(ref _profitOrLossReportParams, value); }

        /// <summary>
        /// Gets or sets the master group list.
        /// </summary>
        private List<MasterGroup> _masterGroupsList;
        public List<MasterGroup> MasterGroupsList
        { get => _masterGroupsList; set => SetProperty(ref _masterGroupsList, value); }

        /// <summary>
        /// Gets or sets the master group.
        /// </summary>
        private MasterGroup _selectedMasterGroup;
        /// <summary>
        /// Keeps the selected group and the request parameter in step, so the next fetch, PDF or
        /// send uses the current choice.
        /// </summary>
        public MasterGroup SelectedMasterGroup
        {
            get => _selectedMasterGroup;
            set
            {
                SetProperty(ref _selectedMasterGroup, value);
                // A null selection, as set by OnMasterGroupChange, writes null, which leaves the
                // report unfiltered by master group.
                ProfitOrLossReportParams.MasterGroupId = _selectedMasterGroup?.Id;
            }
        }
        #endregion NotifyPropertyChanged

        /// <summary>
        /// Displays action buttons (needed for UI interactivity)
        /// </summary>
        private void ShowActionButtons()
        {
            // Sets both the copy/print and option flags to true, whatever the value of Id.
            if (ProfitOrLossReportParams.Id > 0)
            {
                ShowCopyPrintButton = true; ShowOptionButton = true;
                return;
            }

            ShowCopyPrintButton = true; ShowOptionButton = true;
        }

        #endregion Methods

        #region CTor

        /// <summary>
        /// Parameters are set before the services are stored. Nothing is fetched here; the data is
        /// loaded in InitializeAsync.
        /// </summary>
        public ProfitOrLossReportFormViewModel(
            IConnectionService connectionService,
            INavigationService navigationService,
            IDialogService dialogService,
            ISettingsService settingService,
            IProfitOrLossReportService profitOrLossReportService,
            IMasterGroupService masterGroupService)
            : base(connectionService, navigationService, dialogService, settingService)
        {
            // The default range runs from one month before today to today, both at midnight.
            // AddMonths clamps to the last day of a shorter month.
            ProfitOrLossReportParams = new ProfitOrLossReportParams { From = DateTime.Now.Date.AddMonths(-1), To = DateTime.Now.Date };
            _masterGroupService = masterGroupService;
            _profitOrLossReportService = profitOrLossReportService;
        }

        #endregion CTor

        #region Commands

        /// <summary>
        /// Gets the command that master group is changed.
        /// </summary>
        public ICommand MasterGroupChangeCommand
        {
            // Each read of a command property builds a new Command instance bound to its handler.
            get { return new Command<Syncfusion.XForms.ComboBox.SelectionChangedEventArgs>(OnMasterGroupChange); }
        }

        /// <summary>
        /// Gets the command that opens the filter dialog.
        /// </summary>
        public ICommand OpenFullScreenDialog
        {
            get { return new Command(DisplayFullScreenDialog); }
        }

        /// <summary>
        /// Gets the show report command.
        /// </summary>
        public ICommand ShowReportCommand
        {
            get { return new Command(OnShowReport); }
        }

        /// <summary>
        /// Gets the PDF report command.
        /// </summary>
        public ICommand PdfCommand
        {
            get { return new Command(OnPdfReport); }
        }

        /// <summary>
        /// Gets the send report command.
        /// </summary>
        public ICommand SendCommand
        {
            get { return new Command(OnSendReport); }
        }

        /// <summary>
        /// Gets the DisplayActionSheet command.
        /// </summary>
        public ICommand DisplayActionSheetCommand
        {
            get { return new Command<object>(OnDisplayActionSheetCommand); }
        }

        /// <summary>
        /// Shows an Options sheet and runs the PDF or send path that matches the chosen button's
        /// text.
        /// </summary>
        private async void OnDisplayActionSheetCommand(object obj)
        {
            if (ProfitOrLossReportParams.Id > 0 || ProfitOrLossReportParams.Id == 0)
            {
                var mode = "Cancel";
                // DisplayActionSheet returns the text of the tapped button, so the case labels
                // below must match these strings exactly.
                mode = await Application.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Download PDF",
                    "Send");

                switch (mode)
                {
                    case "Cancel":
                        break;

                    case "Download PDF":
                        OnPdfReport();
                        break;

                    case "Send":
                        OnSendReport();
                        break;

                    default:
                        // Any other result, such as a dismissed sheet, does nothing.
                        break;
                }
            }
        }

        /// <summary>
        /// PDF report download method.
        /// </summary>
        private void OnPdfReport()
        {
            // Both the report name and the file name are the string "ProfitOrLossReport" produced
            // by nameof.
            var fileFullName = nameof(MenuItemType.ProfitOrLossReport);
            PDFReport(nameof(MenuItemType.ProfitOrLossReport), ProfitOrLossReportParams, fileFullName);
        }

        /// <summary>
        /// Send report mail method.
        /// </summary>
        private void OnSendReport()
        {
            var fileFullName = nameof(MenuItemType.ProfitOrLossReport);
            SendReport(nameof(MenuItemType.ProfitOrLossReport), ProfitOrLossReportParams, fileFullName);
        }

        /// <summary>
        /// Refetches with the current parameters and rebuilds the rows in
        /// ProfitOrLossReportItemList from the new answer, as InitializeAsync builds them.
        /// </summary>
        private async void OnShowReport()
        {
            // Without clearing, the rows from the previous fetch would stay and the new rows would
            // be appended after them.
            ProfitOrLossReportItemList.Clear();
            await InitializeAsync(null);
            IsBusy = true;
            MasterGroupValidateToggle = false;
            IsBusy = false;
        }

        private void DisplayFullScreenDialog(object obj)
        {
            // The command parameter is expected to be the SfPopupLayout itself. The popup is sized
            // to its content height instead of full screen.
            var dialog = obj as SfPopupLayout;
            dialog.PopupView.IsFullScreen = false;
            dialog.PopupView.AutoSizeMode = AutoSizeMode.Height;
            dialog.Show();
        }

        private void OnMasterGroupChange(Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            // Only a cleared combo box value is handled here. It nulls the selection, which in
            // turn clears MasterGroupId.
            if (e.Value == "")
            {
                SelectedMasterGroup = null;
            }
        }

        /// <summary>
        /// Adds one row, then recurses into its children depth-first, so each parent row comes
        /// before all of its descendants in the list. For the Revenue section called with indent 0
        /// and sortOrder 1, the section row gets 0 and 1. Its direct children get indent 1 and
        /// sortOrder 1.001, 1.002, and so on in order. Because indent and sortOrder are value-type
        /// parameters, nothing a recursive call does changes the caller's copies. A null children
        /// list ends the branch.
        /// </summary>
        private void PrepareProfitOrLossReportItem(int indent, Decimal sortOrder,
             string accountCode, string accountName, Decimal total, string groupName, IList<AccountListItem> children)
        {
            var tbRi = new ProfitOrLossReportItem
            {
                AccountCode = accountCode,
                Account = accountName,
                Total = total,
                Indent = indent,
                GroupName = groupName,
                SortOrder = sortOrder
            };
            ProfitOrLossReportItemList.Add(tbRi);

            indent++;
            // Moves past the parent's own sortOrder, so the first child starts one step (0.001)
            // after it.
            sortOrder += 0.001M;
            if (children != null)
            {
                foreach (var accChild in children)
                {
                    PrepareProfitOrLossReportItem(indent, sortOrder,
                        accChild.Account.Code,
                        accChild.Account.Name,
                        accChild.Value,
                        groupName,
                        accChild.Children);
                    // Advances to the next sibling's sortOrder after each child subtree is added.
                    sortOrder += 0.001M;
                }
            }
        }

        /// <summary>
        /// Runs under a loading dialog that is disposed when the using block ends. It fetches with
        /// the current parameters, builds rows for the six sections, publishes them and, if
        /// enabled, loads the master groups.
        /// </summary>
        public override async Task InitializeAsync(object data)
        {
            using (_dialogService.Loading("Loading"))
            {
                PageTitle = "Profit And Loss Report";
                var res = await _profitOrLossReportService.ProfitOrLossReport(ProfitOrLossReportParams);
                // A null response or Model leaves ProfitOrLossResultSet null, and the row building
                // below is skipped.
                ProfitOrLossResultSet = res?.Model;
                if (ProfitOrLossResultSet != null)
                {
                    // Each section starts at indent 0 with its own whole-number sortOrder from 1
                    // to 6. Its numbered group name ("1. Revenue" and so on) groups its rows. Each
                    // section's Account and Children come straight from the result set.
                    PrepareProfitOrLossReportItem(0, 1, ProfitOrLossResultSet.Revenue.Account.Code, ProfitOrLossResultSet.Revenue.Account.Name,
                        ProfitOrLossResultSet.Revenue.Value,
                        "1. Revenue",
                        ProfitOrLossResultSet.Revenue.Children);
                    PrepareProfitOrLossReportItem(0, 2, ProfitOrLossResultSet.DirectCost.Account.Code, ProfitOrLossResultSet.DirectCost.Account.Name,
                        ProfitOrLossResultSet.DirectCost.Value,
                        "2. DirectCost",
                        ProfitOrLossResultSet.DirectCost.Children);
                    PrepareProfitOrLossReportItem(0, 3, ProfitOrLossResultSet.Expense.Account.Code, ProfitOrLossResultSet.Expense.Account.Name,
                        ProfitOrLossResultSet.Expense.Value,
                        "3. Expense",
                        ProfitOrLossResultSet.Expense.Children);
                    PrepareProfitOrLossReportItem(0, 4, ProfitOrLossResultSet.Depreciation.Account.Code, ProfitOrLossResultSet.Depreciation.Account.Name,
                        ProfitOrLossResultSet.Depreciation.Value,
                        "4. Depreciation",
                        ProfitOrLossResultSet.Depreciation.Children);
                    PrepareProfitOrLossReportItem(0, 5, ProfitOrLossResultSet.OtherIncome.Account.Code, ProfitOrLossResultSet.OtherIncome.Account.Name,
                        ProfitOrLossResultSet.OtherIncome.Value,
                        "5. OtherIncome",
                        ProfitOrLossResultSet.OtherIncome.Children);
                    PrepareProfitOrLossReportItem(0, 6, ProfitOrLossResultSet.OtherExpense.Account.Code, ProfitOrLossResultSet.OtherExpense.Account.Name,
                        ProfitOrLossResultSet.OtherExpense.Value,
                        "6. OtherExpense",
                        ProfitOrLossResultSet.OtherExpense.Children);
                }

                NoRecordExist = ProfitOrLossReportItemList == null;
                RecordExist = ProfitOrLossReportItemList != null;
                // Assigning through the property raises the change and runs ShowActionButtons once
                // all rows are built.
                ProfitOrLossReportItem = ProfitOrLossReportItemList;

                // Master groups are requested only when MasterGroupEnable is set; a null response
                // leaves MasterGroupsList null.
                if (MasterGroupEnable)
                {
                    var response = await _masterGroupService.GetAllMasterGroup();
                    MasterGroupsList = response?.ModelList;
                }
            }
        }

        #endregion Commands
    }
}
