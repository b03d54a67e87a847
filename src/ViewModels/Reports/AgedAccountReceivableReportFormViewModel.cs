/*
 * Backs an aged accounts receivable report screen: it keeps one shared filter object (as-of date,
 * branch ids, customer category, master group), sends it to the report service, and shows the rows
 * returned with a totals row added at the end. InitializeAsync runs first. It loads branches when
 * branch filtering is on, builds the aging column headers from the receivable column configuration
 * and hides the unused columns, runs the report once with the default filters, then loads the
 * customer category and master group pickers. After that, the show-report command turns the
 * selected branch indices into ids and runs the same query again. The picker setters write their
 * ids straight into the shared filter object, and the PDF and send commands pass that same object
 * on.
 */
using Acr.UserDialogs;
using Refit;
using LorroTix.Enumerations;
using LorroTix.Extensions;
using LorroTix.Models;
using LorroTix.Models.Reports;
using LorroTix.Models.Reports.Parameters;
using LorroTix.Services.Interface;
using LorroTix.ViewModels.Base;
using Syncfusion.XForms.ComboBox;
using Syncfusion.XForms.PopupLayout;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using SelectionChangedEventArgs = Syncfusion.XForms.ComboBox.SelectionChangedEventArgs;

namespace LorroTix.ViewModels.Reports
{
    /// <summary>
    /// The class is not partial, so the members used here but not declared, such as _dialogService,
    /// IsBusy, CurrencyCode, RecordExist, the IsColumnNHidden flags, PDFReport and SendReport, come
    /// from ViewModelBase.
    /// </summary>
    internal class AgedAccountReceivableReportFormViewModel : ViewModelBase
    {
        #region Private Fields
        private readonly IAgedAccountReceivableReportService _agedAccountReceivableReportService;
        private readonly IMasterGroupService _masterGroupService;
        private readonly IDashboardService _dashboardService;
        /// <summary>
        /// Resolved through the Xamarin DependencyService when the field is initialized, not passed
        /// to the constructor like the other services.
        /// </summary>
        private readonly IDownloader downloader = DependencyService.Get<IDownloader>();
        private readonly IBranchService _branchService;
        private readonly ICustomerCategoryService _customerCategoryService;
        /// <summary>
        /// After a non-empty fetch this holds one more item than the service returned, because a
        /// totals row is appended at the end.
        /// </summary>
        private ObservableCollection<AgedAccountReceivableReportItem> agedAccountReceivableReportItems;
        /// <summary>
        /// Shared by the picker setters, the report fetches and the PDF/send commands. It must
        /// exist before any selection setter runs, because those setters write into it without a
        /// null check.
        /// </summary>
        private AgedAccountReceivableParams agedAccountReceivableParams;
        private List<ContactCategory> customerCategoryList;
        private ContactCategory selectedCustomerCategory;
        /// <summary>
        /// Positions in BranchList, not branch ids. For example, indices [0, 2] with BranchList ids
        /// 5, 7, 9 become BranchIds [5, 9] in OnShowReport.
        /// </summary>
        private List<int> selectedBranchIndices;
        private List<Branch> branchList;
        private Branch selectedBranch;
        private List<MasterGroup> masterGroupsList;
        private MasterGroup selectedMasterGroup;
        /// <summary>
        /// Header text for the ten aging columns Column0 to Column9. With one configuration item of
        /// n headers, InitializeAsync leaves it with exactly ten entries, and the last 10 − n of
        /// them are empty.
        /// </summary>
        private List<string> columnNames;

        #endregion

        #region Public Properties
        public ObservableCollection<AgedAccountReceivableReportItem> AgedAccountReceivableReportItems
        {
            get => agedAccountReceivableReportItems;
            set
            {
                SetProperty(ref agedAccountReceivableReportItems, value);

                // Runs on every replacement of the collection, including assignment of null.
                // Adding the totals row later goes through Add, not this setter, so it does not
                // run again for that.
                ShowActionButtons();
            }
        }

        public AgedAccountReceivableParams AgedAccountReceivableParams
        {
            get => agedAccountReceivableParams;
            set => SetProperty(ref agedAccountReceivableParams, value);
        }

        public List<ContactCategory> CustomerCategoryList
        {
            get => customerCategoryList;
            set => SetProperty(ref customerCategoryList, value);
        }

        public ContactCategory SelectedCustomerCategory
        {
            get => selectedCustomerCategory;
            set
            {
                SetProperty(ref selectedCustomerCategory, value);
                // Keeps the filter in step with the picker. A null selection sends a null
                // CustomerCategoryId, which drops that filter.
                AgedAccountReceivableParams.CustomerCategoryId = selectedCustomerCategory?.Id;
            }
        }

        public List<int> SelectedBranchIndices
        {
            get => selectedBranchIndices;
            set => SetProperty(ref selectedBranchIndices, value);
        }

        public List<Branch> BranchList
        {
            get => branchList;
            set => SetProperty(ref branchList, value);
        }

        public Branch SelectedBranch
        {
            get => selectedBranch;
            set => SetProperty(ref selectedBranch, value);
        }

        public List<MasterGroup> MasterGroupsList
        {
            get => masterGroupsList;
            set => SetProperty(ref masterGroupsList, value);
        }

        public MasterGroup SelectedMasterGroup
        {
            get => selectedMasterGroup;
            set
            {
                SetProperty(ref selectedMasterGroup, value);
                // A null selection clears MasterGroupId in the shared filter, just as the customer
                // category setter clears its id.
                AgedAccountReceivableParams.MasterGroupId = selectedMasterGroup?.Id;
            }
        }

        /// <summary>
        /// Both branches set the copy/print and option buttons visible, so they appear after every
        /// result assignment whatever Id holds.
        /// </summary>
        void ShowActionButtons()
        {
            if (AgedAccountReceivableParams.Id > 0)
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

        public List<string> ColumnNames
        {
            get => columnNames;
            set => SetProperty(ref columnNames, value);
        }
        #endregion

        #region Constructor
        public AgedAccountReceivableReportFormViewModel(
                IConnectionService connectionService,
                INavigationService navigationService,
                IBranchService branchService,
                IDashboardService dashboardService,
                IDialogService dialogService,
                ISettingsService settingService,
                IAgedAccountReceivableReportService agedAccountReceivableReportService,
                IMasterGroupService masterGroupService,
                ICustomerCategoryService customerCategoryService) : base(connectionService, navigationService, dialogService, settingService)
        {
            // AsOfDate defaults to today with the time part removed. The object is created before
            // anything else, because the selection setters dereference it.
            AgedAccountReceivableParams = new AgedAccountReceivableParams
            {
                AsOfDate = DateTime.Now.Date,
            };
            _agedAccountReceivableReportService = agedAccountReceivableReportService;
            _masterGroupService = masterGroupService;
            _dashboardService = dashboardService;
            _customerCategoryService = customerCategoryService;
            _branchService = branchService;
            // Starts empty so InitializeAsync can append the configured headers to it.
            ColumnNames = new List<string>();
        }
        #endregion

        #region Command Bindings
        /// <summary>
        /// Each of these expression-bodied properties builds a new Command every time it is read,
        /// so each binding gets its own instance.
        /// </summary>
        public ICommand CustomerCategoryChangeCommand
           => new Command<SelectionChangedEventArgs>(OnCustomerCategoryChange);
        public ICommand MasterGroupChangeCommand
           => new Command<SelectionChangedEventArgs>(OnMasterGroupChange);
        public ICommand ShowReportCommand => new Command(OnShowReport);
        public ICommand PDFCommand => new Command(OnPDFReport);
        public ICommand SendCommand => new Command(OnSendReport);
        public ICommand OpenFullScreenDialog => new Command(DisplayFullScreenDialog);
        public ICommand DisplayActionSheetCommand => new Command<object>(OnDisplayActionSheetCommand);
        #endregion

        #region Command Methods
        /// <summary>
        /// The sheet shows only when Id is zero or positive. DisplayActionSheet returns the text of
        /// the tapped button, so the case labels must match the button strings exactly. A dismissal
        /// or Cancel falls through with no action.
        /// </summary>
        private async void OnDisplayActionSheetCommand(object obj)
        {
            if (AgedAccountReceivableParams.Id > 0 || AgedAccountReceivableParams.Id == 0)
            {
                var action = await Application.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Download PDF", "Send");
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
        void OnCustomerCategoryChange(SelectionChangedEventArgs e)
        {
            // The combo box reports an empty Value when its text is cleared. Resetting the
            // selection to null also clears the category id in the filter through the setter.
            if (e.Value == "")
            {
                SelectedCustomerCategory = null;
            }
        }
        void OnMasterGroupChange(SelectionChangedEventArgs e)
        {
            // Same reset as for the customer category, so clearing the master group text removes
            // MasterGroupId from the query.
            if (e.Value == "")
            {
                SelectedMasterGroup = null;
            }
        }
        private async void OnShowReport()
        {
            // The loading dialog stays up until the end of the method, after the totals row has
            // been built.
            IProgressDialog progressDialog = _dialogService.Loading("Loading");
            progressDialog.Show();

            // BranchIds is rebuilt only here and in InitializeAsync. With no selection an empty
            // array is sent, not null.
            if (SelectedBranchIndices != null)
            {
                List<int> branchIdList = new List<int>();
                foreach (int i in SelectedBranchIndices)
                {
                    // Indexes BranchList directly, so the indices must refer to the list currently
                    // loaded.
                    branchIdList.Add(BranchList[i].Id);
                }
                AgedAccountReceivableParams.BranchIds = branchIdList.ToArray();
            }
            else
            {
                AgedAccountReceivableParams.BranchIds = new List<int>().ToArray();
            }

            ResponseModel<AgedAccountReceivableReportItem> response = await _agedAccountReceivableReportService.AgedAccountReceivableReport(AgedAccountReceivableParams);
            // If the response or its ModelList is null, the collection becomes null and the
            // no-record state below is set.
            AgedAccountReceivableReportItems = response?.ModelList?.ToObservableCollection();

            // Fills BranchName by matching BranchId against the loaded branches. When BranchList
            // is null or empty, for example with branch filtering off, the names stay as returned.
            foreach (var item in AgedAccountReceivableReportItems ?? Enumerable.Empty<AgedAccountReceivableReportItem>())
            {
                if (BranchList != null && BranchList.Count > 0)
                    item.BranchName = BranchList.Where(x => x.Id.Equals(item.BranchId)).FirstOrDefault()?.Name;
            }
            // The two flags are always set as opposites.
            NoRecordExist = AgedAccountReceivableReportItems == null || AgedAccountReceivableReportItems.Count == 0;
            RecordExist = AgedAccountReceivableReportItems != null && AgedAccountReceivableReportItems.Count > 0;
            if (AgedAccountReceivableReportItems != null && AgedAccountReceivableReportItems.Count > 0)
            {


                // Each Sum in the object initializer is evaluated before Add runs, so the totals
                // row is not counted in itself. Null cells count as zero: Column0 values 100, null
                // and 50 give a total of 150. The currency code goes into the name cell.
                AgedAccountReceivableReportItems.Add(new AgedAccountReceivableReportItem
                {
                    CustomerName = $"Amount ({this.CurrencyCode})",
                    Column0 = AgedAccountReceivableReportItems.Sum(x => x.Column0 != null ? x.Column0.Value : 0),
                    Column1 = AgedAccountReceivableReportItems.Sum(x => x.Column1 != null ? x.Column1.Value : 0),
                    Column2 = AgedAccountReceivableReportItems.Sum(x => x.Column2 != null ? x.Column2.Value : 0),
                    Column3 = AgedAccountReceivableReportItems.Sum(x => x.Column3 != null ? x.Column3.Value : 0),
                    Column4 = AgedAccountReceivableReportItems.Sum(x => x.Column4 != null ? x.Column4.Value : 0),
                    Column5 = AgedAccountReceivableReportItems.Sum(x => x.Column5 != null ? x.Column5.Value : 0),
                    Column6 = AgedAccountReceivableReportItems.Sum(x => x.Column6 != null ? x.Column6.Value : 0),
                    Column7 = AgedAccountReceivableReportItems.Sum(x => x.Column7 != null ? x.Column7.Value : 0),
                    Column8 = AgedAccountReceivableReportItems.Sum(x => x.Column8 != null ? x.Column8.Value : 0),
                    Column9 = AgedAccountReceivableReportItems.Sum(x => x.Column9 != null ? x.Column9.Value : 0),

                });
            }
           
            IsBusy = true;
            MasterGroupValidateToggle = false;
            progressDialog.Hide();
            IsBusy = false;
        }
        private void OnPDFReport()
        {
            var reportName = "AgedAccountReceivableReport";
            // The current shared filter is passed as it is. BranchIds reflects the branch
            // selection as of the last report run, not any picker change made since.
            PDFReport("AgedAccountReceivableReport", AgedAccountReceivableParams, reportName);
        }
        private void OnSendReport()
        {
            var reportName = "AgedAccountReceivableReport";
            // Sends the same report name and shared filter as the PDF command, so both use
            // whatever filter values were last applied.
            SendReport("AgedAccountReceivableReport", AgedAccountReceivableParams, reportName);
        }
        private void DisplayFullScreenDialog(object obj)
        {
            // Expects the bound SfPopupLayout as the command parameter. The popup opens
            // non-full-screen, sized to its width.
            var popupLayout = obj as SfPopupLayout;
            popupLayout.PopupView.IsFullScreen = false;
            popupLayout.PopupView.AutoSizeMode = Syncfusion.XForms.PopupLayout.AutoSizeMode.Width;
            popupLayout.Show();
        }
        #endregion

        #region Overridden Methods
        /// <summary>
        /// Order matters: branches load before the report so branch names can be filled in, and the
        /// column headers and visibility are set before rows arrive. The progress dialog is created
        /// but never shown here. It is disposed in finally, even when a service call throws.
        /// </summary>
        public override async Task InitializeAsync(object data)
        {
            IProgressDialog progressDialog = _dialogService.Loading("Loading");
            try
            {





                PageTitle = "Aged Account Receivable Report";
                // A height of 60 shows the branch picker row and 0 collapses it. Branches are
                // fetched only when branch filtering is enabled.
                if (EnableBranch)
                {
                    ResponseModel<Branch> branchResponse = await _branchService.GetAllBranches();
                    BranchList = branchResponse?.ModelList;
                    BranchHeight = 60;
                }
                else
                {
                    if (!EnableBranch)
                        BranchHeight = 0;
                }


                // Requests the aging bucket configuration for the receivable side, which sets how
                // many columns are used and what their headers say.
                ResponseModel<AgedARColumnConfigItem> configResponse = await _dashboardService.GetAgedARColumnConfiguration(AgingType.Receivable);
                List<AgedARColumnConfigItem> AgedARColumnConfigItems = configResponse?.ModelList;                
                int ctr = 0;
                if(AgedARColumnConfigItems?.Count>0)
                {
                    foreach (var item in AgedARColumnConfigItems)
                    {
                        // Turns a bracketed, comma-separated list into headers. For example,
                        // "[0to30],[31to60]" becomes "0-30,31-60", which splits into two headers.
                        // ctr is overwritten for each item, so it ends up holding the last item's
                        // header count.
                        var headers = item.ColumnNames.Replace("[", "").Replace("]", "").Replace("to", "-").Split(',');
                        ctr = headers.Length;
                        foreach (var header in headers)
                        {
                            ColumnNames.Add(header);
                        }
                    }                    
                }
                // Adds 10 − ctr empty headers. With ctr = 4, x runs from 5 to 10 and adds six
                // blanks, so each of Column0 to Column9 has a header slot.
                for (int x = ctr + 1; x <= 10; x++)
                {
                    ColumnNames.Add("");
                }
                // Needed because Add on a List raises no change notification and the property
                // still refers to the same list.
                OnPropertyChanged(nameof(ColumnNames));
                // All columns are hidden first, then the switch shows the first ctr of them. For
                // example, ctr = 3 shows Column0 to Column2. A ctr of 0 or above 10 leaves every
                // column hidden.
                IsColumn0Hidden = true;
                IsColumn1Hidden = true;
                IsColumn2Hidden = true;
                IsColumn3Hidden = true;
                IsColumn4Hidden = true;
                IsColumn5Hidden = true;
                IsColumn6Hidden = true;
                IsColumn7Hidden = true;
                IsColumn8Hidden = true;
                IsColumn9Hidden = true;
                switch (ctr)
                {
                    case 1:
                        IsColumn0Hidden = false;
                        break;
                    case 2:
                        IsColumn0Hidden = false;
                        IsColumn1Hidden = false;
                        break;
                    case 3:
                        IsColumn0Hidden = false;
                        IsColumn1Hidden = false;
                        IsColumn2Hidden = false;
                        break;
                    case 4:
                        IsColumn0Hidden = false;
                        IsColumn1Hidden = false;
                        IsColumn2Hidden = false;
                        IsColumn3Hidden = false;
                        break;
                    case 5:
                        IsColumn0Hidden = false;
                        IsColumn1Hidden = false;
                        IsColumn2Hidden = false;
                        IsColumn3Hidden = false;
                        IsColumn4Hidden = false;
                        break;
                    case 6:
                        IsColumn0Hidden = false;
                        IsColumn1Hidden = false;
                        IsColumn2Hidden = false;
                        IsColumn3Hidden = false;
                        IsColumn4Hidden = false;
                        IsColumn5Hidden = false;
                        break;
                    case 7:
                        IsColumn0Hidden = false;
                        IsColumn1Hidden = false;
                        IsColumn2Hidden = false;
                        IsColumn3Hidden = false;
                        IsColumn4Hidden = false;
                        IsColumn5Hidden = false;
                        IsColumn6Hidden = false;
                        break;
                    case 8:
                        IsColumn0Hidden = false;
                        IsColumn1Hidden = false;
                        IsColumn2Hidden = false;
                        IsColumn3Hidden = false;
                        IsColumn4Hidden = false;
                        IsColumn5Hidden = false;
                        IsColumn6Hidden = false;
                        IsColumn7Hidden = false;
                        break;
                    case 9:
                        IsColumn0Hidden = false;
                        IsColumn1Hidden = false;
                        IsColumn2Hidden = false;
                        IsColumn3Hidden = false;
                        IsColumn4Hidden = false;
                        IsColumn5Hidden = false;
                        IsColumn6Hidden = false;
                        IsColumn7Hidden = false;
                        IsColumn8Hidden = false;
                        break;
                    case 10:
                        IsColumn0Hidden = false;
                        IsColumn1Hidden = false;
                        IsColumn2Hidden = false;
                        IsColumn3Hidden = false;
                        IsColumn4Hidden = false;
                        IsColumn5Hidden = false;
                        IsColumn6Hidden = false;
                        IsColumn7Hidden = false;
                        IsColumn8Hidden = false;
                        IsColumn9Hidden = false;
                        break;
                }
                // On the first load, with no branch chosen, an empty id array is sent so the first
                // query is not filtered by branch.
                if (SelectedBranchIndices == null)
                {
                    AgedAccountReceivableParams.BranchIds = new List<int>().ToArray();
                }

                // Same service call as OnShowReport, run with the default filter: today's date and
                // no category or master group.
                ResponseModel<AgedAccountReceivableReportItem> response = await _agedAccountReceivableReportService.AgedAccountReceivableReport(AgedAccountReceivableParams);
                // An explicit null check, which gives the same result as the null-conditional form
                // in OnShowReport.
                AgedAccountReceivableReportItems = response?.ModelList != null ? response.ModelList.ToObservableCollection() : null;

                foreach (var item in AgedAccountReceivableReportItems ?? Enumerable.Empty<AgedAccountReceivableReportItem>())
                {
                    if (BranchList != null && BranchList.Count > 0)
                        item.BranchName = BranchList.Where(x => x.Id.Equals(item.BranchId)).FirstOrDefault()?.Name;
                }

                RecordExist = AgedAccountReceivableReportItems != null && AgedAccountReceivableReportItems.Count > 0;
                NoRecordExist = AgedAccountReceivableReportItems == null || AgedAccountReceivableReportItems.Count == 0;
                if (AgedAccountReceivableReportItems != null && AgedAccountReceivableReportItems.Count > 0)
                {
                    // Same totals row as in OnShowReport: null cells count as zero, and the row is
                    // built before it is added.
                    AgedAccountReceivableReportItems.Add(new AgedAccountReceivableReportItem
                    {
                        CustomerName = $"Amount ({this.CurrencyCode})",
                        Column0 = AgedAccountReceivableReportItems.Sum(x => x.Column0 != null ? x.Column0.Value : 0),
                        Column1 = AgedAccountReceivableReportItems.Sum(x => x.Column1 != null ? x.Column1.Value : 0),
                        Column2 = AgedAccountReceivableReportItems.Sum(x => x.Column2 != null ? x.Column2.Value : 0),
                        Column3 = AgedAccountReceivableReportItems.Sum(x => x.Column3 != null ? x.Column3.Value : 0),
                        Column4 = AgedAccountReceivableReportItems.Sum(x => x.Column4 != null ? x.Column4.Value : 0),
                        Column5 = AgedAccountReceivableReportItems.Sum(x => x.Column5 != null ? x.Column5.Value : 0),
                        Column6 = AgedAccountReceivableReportItems.Sum(x => x.Column6 != null ? x.Column6.Value : 0),
                        Column7 = AgedAccountReceivableReportItems.Sum(x => x.Column7 != null ? x.Column7.Value : 0),
                        Column8 = AgedAccountReceivableReportItems.Sum(x => x.Column8 != null ? x.Column8.Value : 0),
                        Column9 = AgedAccountReceivableReportItems.Sum(x => x.Column9 != null ? x.Column9.Value : 0),

                    });
                }
                

                // The pickers are loaded after the first report, so the report shows up before the
                // filter lists are ready.
                ResponseModel<ContactCategory> customerCategoryResponse = await _customerCategoryService.GetCustomerCategory();
                CustomerCategoryList = customerCategoryResponse?.ModelList;

                if (MasterGroupEnable)
                {
                    ResponseModel<MasterGroup> masterGroupResponse = await _masterGroupService.GetAllMasterGroup();
                    MasterGroupsList = masterGroupResponse?.ModelList;
                    // Matches the branch handling: 60 shows the master group row and 0 collapses
                    // it, and groups are fetched only when the feature is enabled.
                    MasterGroupHeight = 60;
                }
                else
                {
                    if (!MasterGroupEnable)
                        MasterGroupHeight = 0;
                }
            }
            finally
            {
                // The null-conditional call is harmless here, since Loading assigned the dialog
                // before the try block.
                progressDialog?.Dispose();
            }
        }
        #endregion
    }
}
