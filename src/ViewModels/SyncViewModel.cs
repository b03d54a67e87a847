/*
 * Builds the list of data areas the user can sync, and lets them pull fresh data for one area,
 * pull every area, or clear local tables and pull everything again. Each row's "Last Sync Date"
 * text comes from the sync setting returned by _syncservice, and the extra rows depend on feature
 * flags in the base class. Each sync action shows a progress dialog, checks connectivity, calls
 * _helper.Synchronization in pull mode and then rebuilds the list through RenderItems. The reset
 * path first deletes rows through the static SQLite connection and resets the stored sync dates,
 * then pulls everything and navigates to this view model again.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Input;
using LorroTix.Enumerations;
using LorroTix.Extensions;
using LorroTix.Services.Interface;
using LorroTix.SQLLIteDB;
using LorroTix.SQLLIteDB.Entity;
using Acr.UserDialogs;
using Syncfusion.SfPullToRefresh.XForms;
using LorroTix.ViewModels.Base;
using Xamarin.Forms;
using SQLite;
using SQLiteNetExtensions.Extensions;
using static LorroTix.Models.EnumHelper;
using Region = LorroTix.SQLLIteDB.Entity.Region;

namespace LorroTix.ViewModels
{
    public class SyncViewModel : ViewModelBase
    {
        private readonly ISyncService _syncservice;
        private readonly ISQLLiteHelper _helper;
        private readonly ICompanyService _companyService;
        /// <summary>
        /// Static, so every instance shares one connection; each constructor replaces it with
        /// whatever GetConnection returns.
        /// </summary>
        private static SQLiteConnection _db;

        private ObservableCollection<SyncMenu> menuitem;

        public ICommand SyncCommand { get; private set; }

        /// <summary>
        /// Bound list of sync rows. The setter raises PropertyChanged, so the view rebinds when
        /// RenderItems swaps in a new collection. Later Add calls on the same collection show up
        /// through the ObservableCollection's own change events.
        /// </summary>
        public ObservableCollection<SyncMenu> SyncModification
        {
            get { return this.menuitem; }
            set
            {
                this.menuitem = value;
                OnPropertyChanged("SyncModification");
            }
        }

        /// <summary>
        /// Prefix put in front of every row's date. When no date is stored, the row shows only this
        /// prefix.
        /// </summary>
        private readonly string ExecutedText = "Last Sync Date: ";

        /// <summary>
        /// Services and _db are assigned before RenderItems runs, because RenderItems reads the
        /// setting through _syncservice. The commands are created after the first render.
        /// </summary>
        public SyncViewModel(IConnectionService connectionService, INavigationService navigationService, ICompanyService companyService, IDialogService dialogService, ISettingsService settingService, ISyncService syncservice, ISQLLiteHelper helper) : base(connectionService, navigationService, dialogService, settingService)
        {
            _db = DependencyService.Get<ISQLConnection>().GetConnection();
            _syncservice = syncservice;
            _helper = helper;
            _companyService = companyService;
            RenderItems();
            // The bound item passes the tapped SyncMenu as the command parameter, and SyncAction
            // uses its PageValue to choose what to pull.
            SyncCommand = new Xamarin.Forms.Command<SyncMenu>(async (model) => await SyncAction(model));
            RefreshCommand = new Command<object>(OnRefreshCommand);
        }

        public Command<object> RefreshCommand { get; set; }

        /// <summary>
        /// The pull-to-refresh control arrives as the command parameter. After a one-second wait,
        /// RenderItems runs synchronously between setting IsRefreshing on and off, so the list is
        /// rebuilt from the current setting without any network call.
        /// </summary>
        private async void OnRefreshCommand(object obj)
        {
            SfPullToRefresh sfpulltorefresh = obj as SfPullToRefresh;
            await Task.Delay(1000);
            sfpulltorefresh.IsRefreshing = true;
            RenderItems();
            sfpulltorefresh.IsRefreshing = false;
        }

        /// <summary>
        /// Reads the sync setting once, then builds eight fixed rows in order: country, customers,
        /// vendors, taxes, account, warehouse, units and products. After those come up to six
        /// optional rows, chosen by base-class flags. Each date is blank when the setting or that
        /// field is null. Otherwise it is converted with Convert.ToDateTime and formatted as
        /// two-digit day, abbreviated month name from the current culture, two-digit year and
        /// 24-hour time.
        /// </summary>
        private void RenderItems()
        {

            SyncSetting setting = _syncservice.GetSetting();
            ObservableCollection<SyncMenu> syncmodificationlist = new ObservableCollection<SyncMenu>();

            syncmodificationlist.Add(new SyncMenu()
            {
                PageValue = LorroTix.Enumerations.Pages.Country,
                PageName = Pages.Country.GetDescription(),
                LastModifiedDate = ExecutedText + (setting == null || setting?.CountryLMDate == null ? string.Empty : Convert.ToDateTime(setting?.CountryLMDate).ToString("dd-MMM-yy HH:mm:ss")),
            });
            syncmodificationlist.Add(
                  new SyncMenu()
                  {
                      PageValue = LorroTix.Enumerations.Pages.Customers,
                      PageName = Pages.Customers.GetDescription(),
                      LastModifiedDate = ExecutedText + (setting == null || setting?.CustomerLMDate == null ? string.Empty : Convert.ToDateTime(setting?.CustomerLMDate).ToString("dd-MMM-yy HH:mm:ss")),
                  });
            syncmodificationlist.Add(
                 new SyncMenu()
                 {
                     PageValue = Pages.Vendors,
                     PageName = Pages.Vendors.GetDescription(),
                     LastModifiedDate = ExecutedText + (setting == null || setting?.VendorLMDate == null ? string.Empty : Convert.ToDateTime(setting?.VendorLMDate).ToLocalTime().ToString("dd-MMM-yy HH:mm:ss")),
                 });
            syncmodificationlist.Add(
              new SyncMenu()
              {
                  PageValue = Pages.Taxes,
                  PageName = Pages.Taxes.GetDescription(),
                  LastModifiedDate = ExecutedText + (setting == null || setting?.TaxLMDate == null ? string.Empty : Convert.ToDateTime(setting?.TaxLMDate).ToString("dd-MMM-yy HH:mm:ss")),
              });
            syncmodificationlist.Add(
             new SyncMenu()
             {
                 PageValue = Pages.Account,
                 PageName = Pages.Account.GetDescription(),
                 LastModifiedDate = ExecutedText + (setting == null || setting?.AccountLMDate == null ? string.Empty : Convert.ToDateTime(setting?.AccountLMDate).ToString("dd-MMM-yy HH:mm:ss")),
             });
            syncmodificationlist.Add(
                new SyncMenu()
                {
                    PageValue = Pages.Warehouse,
                    PageName = Pages.Warehouse.GetDescription(),
                    LastModifiedDate = ExecutedText + (setting == null || setting?.WarehouseLMDate == null ? string.Empty : Convert.ToDateTime(setting?.WarehouseLMDate).ToString("dd-MMM-yy HH:mm:ss")),
                });
            syncmodificationlist.Add(
                   new SyncMenu()
                   {
                       PageValue = Pages.Units,
                       PageName = Pages.Units.GetDescription(),
                       LastModifiedDate = ExecutedText + (setting == null || setting?.UnitLMDate == null ? string.Empty : Convert.ToDateTime(setting?.UnitLMDate).ToString("dd-MMM-yy HH:mm:ss")),
                   });
            syncmodificationlist.Add(
                  new SyncMenu()
                  {
                      PageValue = LorroTix.Enumerations.Pages.Products,
                      PageName = Pages.Products.GetDescription(),
                      LastModifiedDate = ExecutedText + (setting == null || setting?.ProductLMDate == null ? string.Empty : Convert.ToDateTime(setting?.ProductLMDate).ToString("dd-MMM-yy HH:mm:ss")),
                  });

            // Assigning through the property raises PropertyChanged. The optional rows below are
            // then added to this same collection.
            this.SyncModification = syncmodificationlist;

            if (MasterGroupEnable)
            {
                // The master group row takes its label from the base class's MasterGroupCaption,
                // not from the enum description as the other rows do.
                this.SyncModification.Add(new SyncMenu()
                {
                    PageValue = Pages.MasterGroup,
                    PageName = this.MasterGroupCaption,
                    LastModifiedDate = ExecutedText + (setting == null || setting?.MasterGroupLMDate == null ? string.Empty : Convert.ToDateTime(setting?.MasterGroupLMDate).ToString("dd-MMM-yy HH:mm:ss")),
                });
            }

            if (DetailGroupAEnable)
            {
                this.SyncModification.Add(new SyncMenu()
                {
                    PageValue = Pages.DetailAGroup,
                    PageName = Pages.DetailAGroup.GetDescription(),
                    LastModifiedDate = ExecutedText + (setting == null || setting?.DetailGroupALMDate == null ? string.Empty : Convert.ToDateTime(setting?.DetailGroupALMDate).ToString("dd-MMM-yy HH:mm:ss")),
                });
            }
            if (DetailGroupBEnable)
            {
                this.SyncModification.Add(new SyncMenu()
                {
                    PageValue = Pages.DetailBGroup,
                    PageName = Pages.DetailBGroup.GetDescription(),
                    LastModifiedDate = ExecutedText + (setting == null || setting?.DetailGroupBLMDate == null ? string.Empty : Convert.ToDateTime(setting?.DetailGroupBLMDate).ToString("dd-MMM-yy HH:mm:ss")),
                });
            }

            if (SalesmansOnOrderEnable)
            {
                this.SyncModification.Add(new SyncMenu()
                {
                    PageValue = LorroTix.Enumerations.Pages.Salesman,
                    PageName = Pages.Salesman.GetDescription(),
                    LastModifiedDate = ExecutedText + (setting == null || setting?.SalesmanLMDate == null ? string.Empty : Convert.ToDateTime(setting?.SalesmanLMDate).ToString("dd-MMM-yy HH:mm:ss")),
                });
            }

            if (OrderBookersOnOrderEnable)
            {
                this.SyncModification.Add(new SyncMenu()
                {
                    PageValue = LorroTix.Enumerations.Pages.OrderBooker,
                    PageName = Pages.OrderBooker.GetDescription(),
                    LastModifiedDate = ExecutedText + (setting == null || setting?.OrderBookerLMDate == null ? string.Empty : Convert.ToDateTime(setting?.OrderBookerLMDate).ToString("dd-MMM-yy HH:mm:ss")),
                });
            }

            if (DeliveryPersonsOnOrderEnable)
            {
                this.SyncModification.Add(new SyncMenu()
                {
                    PageValue = Pages.DeliveryPerson,
                    PageName = Pages.DeliveryPerson.GetDescription(),
                    LastModifiedDate = ExecutedText + (setting == null || setting?.DeliveryPersonLMDate == null ? string.Empty : Convert.ToDateTime(setting?.DeliveryPersonLMDate).ToString("dd-MMM-yy HH:mm:ss")),
                });
            }

            // Raised again after the optional rows have been added, so a binding that only watches
            // the property still sees the final list.
            OnPropertyChanged("SyncModification");
        }

        /// <summary>
        /// Expression-bodied, so each read of this property creates a new Command. The same holds
        /// for the two commands below.
        /// </summary>
        public ICommand SyncProcess => new Command(SyncAll);

        public ICommand ResetSyncALl => new Command(ResetSyncALlAction);

        public ICommand DisplayActionSheetCommand => new Command<object>(OnDisplayActionSheetCommand);

        /// <summary>
        /// The action sheet returns the text of the tapped button, and the switch matches it
        /// against the same literals. Renaming a button label means changing its case too. Any
        /// other result, including null, matches no case and does nothing. SyncAll and
        /// ResetSyncALlAction are async void, so they run without being awaited here.
        /// </summary>
        private async void OnDisplayActionSheetCommand(object sender)
        {
            string action = await Application.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Sync all", "Reset & sync all");
            switch (action)
            {
                case "Sync all":
                    SyncAll(sender);
                    break;
                case "Reset & sync all":
                    ResetSyncALlAction(sender);
                    break;
                case "Cancel":
                    break;
            }

        }

        /// <summary>
        /// Pulls a single data area. When offline, only the toast is shown and the dialog is still
        /// hidden below. Any exception from the connectivity check, the synchronization or the
        /// re-render is shown as a toast, and the dialog is hidden and IsBusy cleared.
        /// </summary>
        private async Task SyncAction(SyncMenu obj)
        {
            IProgressDialog dialog = _dialogService.Loading("Please wait, your data is downloading.");

            try
            {
                dialog.Show();
                IsBusy = true;
                if (!(await _syncservice.IsConnected())) { _dialogService.ShowToast("No internet available"); }
                else
                {
                    // The dialog's title is cleared before the dialog is handed to
                    // Synchronization.
                    dialog.Title = "";
                    // The enum value's description string is the name passed to Synchronization.
                    // Changing a Pages description therefore changes what gets pulled for that
                    // row.
                    var pages = obj.PageValue.GetDescription();
                    await _helper.Synchronization(new List<string> { pages }, Sync.Pull, dialog);

                    //Recall Whole Syncvertion setting
                    SyncModification.Clear();
                    RenderItems();

                    _dialogService.ShowToast("Synchronization Completed");
                }
                dialog.Hide();
                IsBusy = false;
            }
            catch (Exception e)
            {
                _dialogService.ShowToast("Synchronization failed: " + e.Message);
                dialog.Hide();
                IsBusy = false;
            }
        }

        /// <summary>
        /// Same flow as SyncAction, but it passes the single entry Tables.All instead of one area's
        /// name.
        /// </summary>
        private async void SyncAll(Object obj)
        {
            IProgressDialog dialog = _dialogService.Loading("Please wait, your data is downloading.");

            try
            {
                dialog.Show();
                IsBusy = true;
                if (!(await _syncservice.IsConnected())) { _dialogService.ShowToast("No internet available"); }
                else
                {
                    await _helper.Synchronization(new List<string> { Tables.All }, Sync.Pull, dialog);

                    //Recall Whole Syncvertion setting
                    SyncModification.Clear();
                    RenderItems();

                    _dialogService.ShowToast("Synchronization Completed");
                }

                dialog.Hide();
                IsBusy = false;
            }
            catch (Exception e)
            {
                _dialogService.ShowToast("Synchronization failed: " + e.Message);
                dialog.Hide();
                IsBusy = false;
            }
        }

        /// <summary>
        /// Clears local data and resets sync dates before pulling everything. The pull therefore
        /// runs against the reset setting instead of the previous last-sync dates. The success
        /// toast is shown before navigation, and the dialog is hidden only after NavigateToAsync
        /// returns.
        /// </summary>
        private async void ResetSyncALlAction(Object obj)
        {
            IProgressDialog dialog = _dialogService.Loading("Please wait, your data is downloading.");

            try
            {
                dialog.Show();
                IsBusy = true;
                if (!(await _syncservice.IsConnected())) { _dialogService.ShowToast("No internet available"); }
                else
                {
                    //To Reset Last Modification and Delete all local Data
                    await DeteleTablesData();
                    // The dialog passed here is the same one shown at the start, so
                    // Synchronization reports into it while the tables are repopulated.
                    await _helper.Synchronization(new List<string> { Tables.All }, Sync.Pull, dialog);
                    RenderItems();

                    _dialogService.ShowToast("Synchronization completed");


                    //Refresh the page
                    await _navigationService.NavigateToAsync<SyncViewModel>();
                }

                dialog.Hide();
                IsBusy = false;
            }
            catch (Exception e)
            {
                _dialogService.ShowToast("Synchronization failed: " + e.Message);
                dialog.Hide();
                IsBusy = false;
            }
        }


        /// <summary>
        /// Empties eighteen local tables through the shared static connection. Each DeleteAll call
        /// is given the table's query as its set of objects and runs synchronously. The only
        /// awaited work is the final reset of the sync dates, which runs after every delete has
        /// finished.
        /// </summary>
        public async Task DeteleTablesData()
        {
            _db.DeleteAll(_db.Table<Vendor>());
            _db.DeleteAll(_db.Table<VendorCategory>());
            _db.DeleteAll(_db.Table<Warehouse>());
            _db.DeleteAll(_db.Table<User>());
            _db.DeleteAll(_db.Table<Country>());
            _db.DeleteAll(_db.Table<Tax>());
            _db.DeleteAll(_db.Table<Currency>());
            _db.DeleteAll(_db.Table<MasterGroup>());
            _db.DeleteAll(_db.Table<DetailAGroup>());
            _db.DeleteAll(_db.Table<DetailBGroup>());
            _db.DeleteAll(_db.Table<SalesPerson>());
            _db.DeleteAll(_db.Table<SubArea>());
            _db.DeleteAll(_db.Table<Area>());
            _db.DeleteAll(_db.Table<Territory>());
            _db.DeleteAll(_db.Table<Zone>());
            // Region resolves through the using alias to the local database entity type.
            _db.DeleteAll(_db.Table<Region>());
            _db.DeleteAll(_db.Table<Unit>());
            _db.DeleteAll(_db.Table<Account>());
            await ResetSyncDates();
        }

        /// <summary>
        /// Delegates to the helper's ResetSetting. DeteleTablesData calls it only after all its
        /// deletes.
        /// </summary>
        public async Task ResetSyncDates()
        {
            await _helper.ResetSetting();
        }
    }

    /// <summary>
    /// One row of the sync list. PageName is the label shown. LastModifiedDate is the ready-to-show
    /// text, already prefixed with "Last Sync Date: ". PageValue identifies the area that
    /// SyncAction pulls when the row's command fires.
    /// </summary>
    public class SyncMenu
    {
        public string PageName { get; set; }
        public string LastModifiedDate { get; set; }
        public Pages PageValue { get; set; }
    }
}
