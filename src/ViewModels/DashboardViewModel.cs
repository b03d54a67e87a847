/*
 * Loads the dashboard. InitializeAsync starts an app version check and decides whether to offer
 * the intro video. It then fills sales KPIs, money in hand, an income chart, top products, top
 * customers, receivables aging and expenses from IDashboardService. The KPI and money-in-hand
 * sections share one try block and each later section has its own, so an exception stops only its
 * own block. The chart collections are ObservableCollections set through SetProperty, so replacing
 * one notifies the view. CheckAppVersionAsync compares the installed version with one read from
 * the App Store or Play Store and offers to open the store when the store's version is higher.
 */
using Acr.UserDialogs;
using LorroTix.Enumerations;
using LorroTix.Extensions;
using LorroTix.Models;
using LorroTix.Services.Interface;
using LorroTix.SQLLIteDB;
using LorroTix.ViewModels.Base;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace LorroTix.ViewModels
{
    public class DashboardViewModel : ViewModelBase
    {
        #region Fields

        private readonly IDashboardService _dashboardService;

        /// <summary>
        /// Last version read from the App Store lookup; it persists between calls, so
        /// GetAppStoreVersion returns the previous value, or null, when a lookup finds none.
        /// </summary>
        private string appStoreAppVersion;
        private readonly ISQLLiteHelper _syncProcess;


        /// <summary>
        /// Counter for KPI icon names; it is never reset, so a second InitializeAsync continues
        /// numbering where the first one stopped.
        /// </summary>
        private int i = 1;


        private ObservableCollection<SaleInvoiceKpiItem> saleInvoiceKpiItem;
        private ObservableCollection<MoneyInHandItem> moneyInHandItem;
        private ObservableCollection<ChartDataModel> _incomeDecimalItem;
        private ObservableCollection<TopProductsItem> _topProductsItem;
        private ObservableCollection<TopCustomersItem> _topCustomersItem;
        private ObservableCollection<ExpensesItem> _expensesItem;
        private ObservableCollection<RevenueAndExpenseItem> _revenueAndExpenseItem;
        private ObservableCollection<ARAgingModel> _accountReceivableItem;
        /// <summary>
        /// Aging bucket labels parsed from the server's column configuration; because this is a
        /// List, adding items raises no change notification.
        /// </summary>
        private List<string> columnNames;
        #endregion


        public ObservableCollection<SaleInvoiceKpiItem> SaleInvoiceKpiItem
        {
            get { return saleInvoiceKpiItem; }
            set { SetProperty(ref saleInvoiceKpiItem, value); }
        }

        public ObservableCollection<MoneyInHandItem> MoneyInHandItem
        {
            get { return moneyInHandItem; }
            set { SetProperty(ref moneyInHandItem, value); }
        }

        public ObservableCollection<ChartDataModel> IncomeDecimalItem
        {
            get { return _incomeDecimalItem; }
            set { SetProperty(ref _incomeDecimalItem, value); }
        }

        public ObservableCollection<TopProductsItem> TopProductsItem
        {
            get { return _topProductsItem; }
            set { SetProperty(ref _topProductsItem, value); }
        }

        public ObservableCollection<TopCustomersItem> TopCustomersItem
        {
            get { return _topCustomersItem; }
            set { SetProperty(ref _topCustomersItem, value); }
        }

        public ObservableCollection<ExpensesItem> ExpensesItem
        {
            get { return _expensesItem; }
            set { SetProperty(ref _expensesItem, value); }
        }

        public ObservableCollection<RevenueAndExpenseItem> RevenueAndExpenseItem
        {
            get { return _revenueAndExpenseItem; }
            set { SetProperty(ref _revenueAndExpenseItem, value); }
        }

        public ObservableCollection<ARAgingModel> AccountReceivableItem
        {
            get { return _accountReceivableItem; }
            set { SetProperty(ref _accountReceivableItem, value); }
        }

        public List<string> ColumnNames
        {
            get { return columnNames; }
            set { SetProperty(ref columnNames, value); }
        }

        public DashboardViewModel(
            IConnectionService connectionService,
            IDashboardService dashboardService,
            INavigationService navigationService,
            IDialogService dialogService,
            ISettingsService settingService,
            ISQLLiteHelper syncProcess
            ) : base(connectionService, navigationService, dialogService, settingService)
        {
            _dashboardService = dashboardService;
            _syncProcess = syncProcess;
            // RevenueAndExpenseItem is not created here, unlike the other collections.
            SaleInvoiceKpiItem = new ObservableCollection<SaleInvoiceKpiItem>();
            MoneyInHandItem = new ObservableCollection<MoneyInHandItem>();
            IncomeDecimalItem = new ObservableCollection<ChartDataModel>();
            TopProductsItem = new ObservableCollection<TopProductsItem>();
            ExpensesItem = new ObservableCollection<ExpensesItem>();
            TopCustomersItem = new ObservableCollection<TopCustomersItem>();
            AccountReceivableItem = new ObservableCollection<ARAgingModel>();
            ColumnNames = new List<string>();
        }
        private bool _canShowIntroVideo;
        public bool CanShowIntroVideo
        {
            get { return _canShowIntroVideo; }
            set { SetProperty(ref _canShowIntroVideo, value); }
        }
        public override async Task InitializeAsync(object data)
        {
            try
            {
                // Not awaited: the version check runs alongside the loads below, and its
                // exceptions never reach this try block.
                CheckAppVersionAsync();

                if (await _syncProcess.IsInternetConnectedAsync())
                {
                    // The intro video is offered only when online and while the stored
                    // AppUsageCounter is 5 or less, so 3 gives true and 6 gives false. A missing
                    // key or a non-int value throws, and the catch then skips the KPI and
                    // money-in-hand sections.
                    CanShowIntroVideo = ((int)Application.Current.Properties["AppUsageCounter"] > 5) ? false : true;
                }
                else
                {
                    CanShowIntroVideo = false;
                }

                #region Kpi

                var result = await _dashboardService.GetSaleInvoiceKpis();
                // A null reply leaves SaleInvoiceKpiItem null; the loop below then throws into the
                // shared catch, which skips Money In Hand too.
                SaleInvoiceKpiItem = result?.ModelList.ToObservableCollection();

                foreach (var item in SaleInvoiceKpiItem)
                {
                    // The arrow points down only when the previous amount exceeds the current one;
                    // equal amounts show the up arrow.
                    item.Arrowpic = item.LastAmount > item.Amount ? "arrowdown.png" : "arrowup.png";
                    // Icons are numbered in load order: four KPIs on the first call get Dicon1.jpg
                    // to Dicon4.jpg.
                    item.Icon = "Dicon" + (i++) + ".jpg";

                    // CurrencySymbolEnable chooses between the configured currency symbol and the
                    // currency code.
                    if (CurrencySymbolEnable)
                    {
                        item.CurrencySymbol = _settingsService.CurrencySymbolSetting;
                    }
                    else
                    {
                        item.CurrencySymbol = _settingsService.CurrencyCodeSetting;
                    }
                }

                #endregion

                #region Money In Hand

                var moneyInHandResult = await _dashboardService.GetMoneyInHand();
                MoneyInHandItem = moneyInHandResult?.ModelList.ToObservableCollection();
                foreach (var item in MoneyInHandItem)
                {
                    // The balance is rounded to whole units with decimal.Round, which rounds
                    // midpoints to even, then formatted with group separators: 1234.56 with symbol
                    // "$" gives "$ 1,235" under a culture that uses commas.
                    item.MyQuantity = item.CurrencySymbol + " " + decimal.Round(item.Balance, 0).ToString("#,##0");
                }

                #endregion
            }
            catch (Exception)
            {

            }

            #region Income Chart

            try
            {
                var rResult = await _dashboardService.GetIncome(11);
                var result = rResult?.ModelList.ToObservableCollection();

                var observableCollection = new ObservableCollection<ChartDataModel>();
                var hasSomeValue = false;
                // Each income row becomes three chart points in the order Invoiced, Over Due,
                // Payment, so two rows give six points.
                foreach (var income in result)
                {
                    if (income.InvoicedAmount != 0 || income.OverDueAmount != 0 || income.PaymentAmount != 0)
                    {
                        hasSomeValue = true;
                    }
                    observableCollection.Add(new ChartDataModel()
                    {
                        Name = "Invoiced",
                        Value = income.InvoicedAmount
                    });
                    observableCollection.Add(new ChartDataModel()
                    {
                        Name = "Over Due",
                        Value = income.OverDueAmount
                    });
                    observableCollection.Add(new ChartDataModel()
                    {
                        Name = "Payment",
                        Value = income.PaymentAmount
                    });
                }
                // If every amount is zero, or there are no rows, IncomeDecimalItem keeps the
                // collection it already had.
                if (hasSomeValue)
                {
                    IncomeDecimalItem = observableCollection;
                }
            }
            catch (Exception ex)
            {

            }
            #endregion

            #region Top Products

            try
            {
                var hasData = false;
                var rResult = await _dashboardService.GetTopProducts(3);
                var result = rResult?.ModelList.ToObservableCollection();
                // The list is kept unless it is a single zero-amount "Other Products" row; an
                // empty list throws at result[0], and the catch leaves the previous collection in
                // place.
                if (result.Count > 1 || result[0].Name != "Other Products" || result[0].Amount != 0)
                {
                    hasData = true;
                }

                if (hasData)
                {
                    TopProductsItem = result;
                }
            }
            catch (Exception)
            {
                
            }

            #endregion

            #region Top Customers

            try
            {
                var hasData = false;
                var rResult = await _dashboardService.GetTopCustomers(3);
                var result = rResult?.ModelList.ToObservableCollection();
                // Same rule as Top Products, applied to the "Other Customers" row.
                if (result.Count > 1 || result[0].Name != "Other Customers" || result[0].Amount != 0)
                {
                    hasData = true;
                }

                if (hasData)
                {
                    TopCustomersItem = result;
                }
            }
            catch (Exception)
            {
                
            }

            #endregion

            #region Account Receivable Chart
            try
            {
                var hasData = false;
                var rColumnConfigResult = await _dashboardService.GetAgedARColumnConfiguration(AgingType.Receivable);
                var columnConfigItem = rColumnConfigResult?.ModelList;
                // A null configuration throws here, and the catch skips the whole receivables
                // chart.
                if (columnConfigItem.Count > 0)
                {
                    foreach (var item in columnConfigItem)
                    {
                        // Labels are split from a bracketed, comma-separated string: "[0 to 30
                        // Days],[31 to 60 Days]" becomes "0 - 30 " and "31 - 60 ", spaces kept;
                        // any "to" inside a label is replaced as well.
                        foreach (var column in item.ColumnNames.Replace("[", "").Replace("]", "").Replace("to", "-").Replace("Days", "").Split(','))
                        {
                            // ColumnNames is never cleared, so each InitializeAsync appends
                            // another set of labels.
                            ColumnNames.Add(column);
                        }
                    }
                }


                var rARResult = await _dashboardService.GetAccountReceivableAging();
                var result = rARResult?.ModelList;
                if (result.Count > 0)
                {
                    hasData = true;
                }
                else if (result.Count == 0)
                {

                    // With no aging rows, six fixed bucket labels with null amounts are added in
                    // place of server data.
                    AccountReceivableItem.Add(new ARAgingModel
                    {
                        Days = "0-30",
                        Amount = null
                    });
                    AccountReceivableItem.Add(new ARAgingModel
                    {
                        Days = "31-60",
                        Amount = null
                    });
                    AccountReceivableItem.Add(new ARAgingModel
                    {
                        Days = "61-90",
                        Amount = null
                    });
                    AccountReceivableItem.Add(new ARAgingModel
                    {
                        Days = "91-180",
                        Amount = null
                    });
                    AccountReceivableItem.Add(new ARAgingModel
                    {
                        Days = "181-360",
                        Amount = null
                    });
                    AccountReceivableItem.Add(new ARAgingModel
                    {
                        Days = "360+",
                        Amount = null
                    });
                }

                

                if (hasData)
                {

                    // Only the first aging row is used. Label n is paired with Column n for up to
                    // ten labels, so six labels map to Column0 through Column5. Labels past the
                    // tenth and columns without a label are left out.
                    if (result.Count > 0)
                    {
                        if (ColumnNames.Count > 0)
                        {
                            // AccountReceivableItem is appended to, not replaced, so repeated
                            // loads add points after the earlier ones.
                            AccountReceivableItem.Add(new ARAgingModel
                            {
                                Days = ColumnNames[0],
                                Amount = result[0].Column0
                            });
                        }
                        if (ColumnNames.Count > 1)
                        {
                            AccountReceivableItem.Add(new ARAgingModel
                            {
                                Days = ColumnNames[1],
                                Amount = result[0].Column1
                            });
                        }
                        if (ColumnNames.Count > 2)
                        {
                            AccountReceivableItem.Add(new ARAgingModel
                            {
                                Days = ColumnNames[2],
                                Amount = result[0].Column2
                            });
                        }
                        if (ColumnNames.Count > 3)
                        {
                            AccountReceivableItem.Add(new ARAgingModel
                            {
                                Days = ColumnNames[3],
                                Amount = result[0].Column3
                            });
                        }
                        if (ColumnNames.Count > 4)
                        {
                            AccountReceivableItem.Add(new ARAgingModel
                            {
                                Days = ColumnNames[4],
                                Amount = result[0].Column4
                            });
                        }
                        if (ColumnNames.Count > 5)
                        {
                            AccountReceivableItem.Add(new ARAgingModel
                            {
                                Days = ColumnNames[5],
                                Amount = result[0].Column5
                            });
                        }
                        if (ColumnNames.Count > 6)
                        {
                            AccountReceivableItem.Add(new ARAgingModel
                            {
                                Days = ColumnNames[6],
                                Amount = result[0].Column6
                            });
                        }
                        if (ColumnNames.Count > 7)
                        {
                            AccountReceivableItem.Add(new ARAgingModel
                            {
                                Days = ColumnNames[7],
                                Amount = result[0].Column7
                            });
                        }
                        if (ColumnNames.Count > 8)
                        {
                            AccountReceivableItem.Add(new ARAgingModel
                            {
                                Days = ColumnNames[8],
                                Amount = result[0].Column8
                            });
                        }
                        if (ColumnNames.Count > 9)
                        {
                            AccountReceivableItem.Add(new ARAgingModel
                            {
                                Days = ColumnNames[9],
                                Amount = result[0].Column9
                            });
                        }
                    }
                }
            }
            catch (Exception ex)
            {

            }

            #endregion

            #region Expenses
            try
            {
                var hasData = false;
                var rResult = await _dashboardService.GetExpenses(3);
                var result = rResult?.ModelList.ToObservableCollection();
                // Expenses are kept unless the reply is a single zero-amount row; an empty list
                // throws, and the catch leaves the collection unchanged.
                if (result.Count > 1 || result[0].Amount != 0)
                {
                    hasData = true;
                }

                if (hasData)
                {
                    ExpensesItem = result;
                }
            }
            catch (Exception ex)
            {

            } 
            #endregion
        }

        /// <summary>
        /// Reads the installed version through IAppVersion and the store version on a worker
        /// thread; both stay "0" when offline or on other platforms. It then compares them part by
        /// part.
        /// </summary>
        public async Task CheckAppVersionAsync()
        {
            string appValue = "0";
            string storeValue = "0";

            if (await _syncProcess.IsInternetConnectedAsync())
            {
                switch (Device.RuntimePlatform)
                {

                    case Device.iOS:
                        appValue = DependencyService.Get<IAppVersion>().GetVersion();
                        // Both store lookups download synchronously, so they run on a worker
                        // thread.
                        storeValue = await Task.Run(() => GetAppStoreVersion());

                        break;

                    case Device.Android:
                        appValue = DependencyService.Get<IAppVersion>().GetVersion();
                        storeValue = await Task.Run(() => GetPlayStoreVersion());

                        break;

                    default:
                        break;
                }
            }
            string[] storeParts = storeValue.Split('.');
            string[] appParts = appValue.Split('.');

            // A two-part store version gets a zero patch part: "3.2" becomes "3.2.0".
            if (storeParts.Length == 2)
            {
                storeValue = storeValue + ".0";
                storeParts = storeValue.Split('.');
            }

            // Parts are compared as numbers, major first, then minor, then patch, so "1.10.0" is
            // newer than "1.9.0"; store 2.1.0 against app 2.0.5 is newer at the minor part and
            // prompts.
            if ((float.Parse(storeParts[0]) > float.Parse(appParts[0]))
                || (float.Parse(storeParts[0]) == float.Parse(appParts[0]) && float.Parse(storeParts[1]) > float.Parse(appParts[1]))
                || (float.Parse(storeParts[0]) == float.Parse(appParts[0]) && float.Parse(storeParts[1]) == float.Parse(appParts[1]) && float.Parse(storeParts[2]) > float.Parse(appParts[2])))
            {

                // The store opens only if the user confirms; each platform gets its own store app
                // URI.
                var isTrue = await _dialogService.ShowConfirmDialog("A new version is available",
                    "Version Check", "YES", "No");
                if (isTrue)
                {
                    string url = null;
                    switch (Device.RuntimePlatform)
                    {
                        case Device.Android:
                            url = "market://details?id=" + "com.example.invoicing";
                            break;
                        case Device.iOS:
                            url = "itms-apps://itunes.apple.com/us/app/" + "com.example.accounts" + "/id0000000000";
                            break;
                    }

                    await Launcher.OpenAsync(new Uri(url));
                }

            }
        }

        public string GetAppStoreVersion()
        {

            // The lookup address is the configured App Store base plus a query for the app's
            // bundle id.
            string Http = _settingsService.AppStoreAddressSetting + "lookup?bundleId=com.example.accounts";

            string url = string.Format(Http);
            using (WebClient wc = new WebClient())
            {
                var Data = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, object>>(wc.DownloadString(url));

                if (Data != null)
                {
                    if (Data.Count >= 1)
                    {
                        // The reply is read only when resultCount is above zero. results is
                        // re-serialized with ToString and parsed again as a list, and the first
                        // entry's version field is kept, or an empty string if it has none.
                        if (Data["resultCount"] != null && Convert.ToInt32(Data["resultCount"].ToString()) > 0)
                        {
                            var dictionary = Newtonsoft.Json.JsonConvert.DeserializeObject<List<object>>(Data["results"].ToString());
                            if (dictionary != null)
                            {
                                if (dictionary.Count > 0)
                                {
                                    var result = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, object>>(dictionary[0].ToString());
                                    appStoreAppVersion = result.ContainsKey("version") ? result["version"].ToString() : string.Empty;
                                }
                            }
                        }
                    }
                }
            }

            return appStoreAppVersion;
        }

        public string GetPlayStoreVersion()
        {
            string url = _settingsService.PlayStoreAddressSetting + "store/apps/details?id=com.example.invoicing&hl=en";

            using (var client = new WebClient())
            {
                // The page is downloaded synchronously and read to the end as UTF-8 before
                // matching.
                using (var stream = client.OpenRead(url))
                {
                    string google_playstore_webText = new StreamReader(stream, Encoding.UTF8).ReadToEnd();
                    // The pattern takes a version that sits between a fixed span class marker and
                    // the closing span tag, with one to three digits per part and an optional
                    // third part, so both "3.2.1" and "3.2" match.
                    Regex pattern = new Regex(@"(?<=""htlgb"">)(\d{1,3}\.\d{1,3}\.{0,1}\d{0,3})(?=<\/span>)", RegexOptions.Compiled);
                    var result = pattern.Matches(google_playstore_webText);
                    // The first match wins; with no match the method returns "Unknown".
                    return result.Count > 0 ? result[0].Value : "Unknown";
                }
            }
        }


    }
}
