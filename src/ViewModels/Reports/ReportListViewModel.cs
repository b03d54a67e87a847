/*
 * Keeps a fixed catalogue of report entries and exposes the ones matching a free-text filter as
 * ReportList. GetReports rebuilds the filtered list in three cases: when the view model is
 * constructed, whenever the filter value changes, and when FilterCommand runs. Tapping an entry
 * reads its MenuItemType and navigates to the matching report form view model through the
 * navigation service. Adding a report therefore needs both a new entry in the catalogue and a
 * matching case in OnReportTapped; an entry without a case shows in the list but navigates
 * nowhere.
 */
using Acr.UserDialogs;
using Syncfusion.ListView.XForms;
using LorroTix.Enumerations;
using LorroTix.Models;
using LorroTix.Services.Interface;
using LorroTix.ViewModels.Base;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace LorroTix.ViewModels.Reports
{
    internal class ReportListViewModel : ViewModelBase
    {
        #region Methods

        /// <summary>
        /// Backing field for the filtered, bound list. GetReports replaces it with a new collection
        /// each time instead of editing it in place.
        /// </summary>
        private ObservableCollection<ReportItem> reportList;
        /// <summary>
        /// Starts empty so that the first GetReports call, from the constructor, returns every
        /// catalogue entry.
        /// </summary>
        private string _filter = string.Empty;
        /// <summary>
        /// The full catalogue of 18 entries. GetReports matches the filter against Title, GroupName
        /// and Description, so all three need non-null values. MenuItemType is what OnReportTapped
        /// switches on to choose where to navigate.
        /// </summary>
        private List<ReportItem> list = new List<ReportItem>()
        {
                new ReportItem
                {
                     GroupName = "Ledgers",
                     Title = "Customer Ledger Report",
                     Description = "Report displays a listing of all transactions for selected customer" +
                     ", within a specified date range. ",
                     ViewModel = typeof(CustomerLedgerReportFormViewModel),
                     MenuItemType = MenuItemType.CustomerLedgerReport
                },

                new ReportItem
                {
                     GroupName = "Inventory",
                     Title = "Stock On Hand Report",
                     Description = "A summary belonging to a business provides the stock of various items. ",
                     ViewModel = typeof(InventoryDetailReportFormViewModel),
                     MenuItemType = MenuItemType.InventoryDetailReport
                },

                new ReportItem
                {
                     GroupName = "Inventory",
                     Title = "Stock On Hand Report (With Value)",
                     Description = "A summary of products belonging to a business provides a detailed information of the stock and its value.",
                     ViewModel = typeof(InventoryDetailWithValueReportFormViewModel),
                     MenuItemType = MenuItemType.InventoryDetailWithValueReport
                },

                new ReportItem
                {
                     GroupName = "Sales",
                     Title = "Sale Invoice Report",
                     Description = "Can help you analyze sales performance of your business",
                     ViewModel = typeof(CustomerInvoiceReportFormViewModel),
                     MenuItemType = MenuItemType.CustomerInvoiceReport
                },

                new ReportItem
                {
                     GroupName = "Sales",
                     Title = "Sale Delivery Report",
                     Description = "List all sales delivery challan in a specified date range of all or a single customer.",
                     ViewModel = typeof(CustomerDeliveryReportFormViewModel),
                     MenuItemType = MenuItemType.CustomerDeliveryReport
                },

                new ReportItem
                {
                     GroupName = "Sales",
                     Title = "Receive Money Report",
                     Description = "Shows all the receive money allocated or unallocated with any invoice filtered by customers by a specific date range.",
                     ViewModel = typeof(CustomerPaymentReportFormViewModel),
                     MenuItemType = MenuItemType.CustomerPaymentReport
                },

                new ReportItem
                {
                     GroupName = "Sales",
                     Title = "Customer Balances Report",
                     Description = "This gives a lists of balances of all the customers by customer category.",
                     ViewModel = typeof(CustomerBalancesReportFormViewModel),
                     MenuItemType = MenuItemType.CustomerBalancesReport
                },

                 new ReportItem
                {
                     GroupName = "Accounts",
                     Title = "Expense Report",
                     Description = "An expense report is displaying business expenses sorted by cash or accounts account within a specified date range.",
                     ViewModel = typeof(ExpenseDetailReportFormViewModel),
                     MenuItemType = MenuItemType.ExpenseDetailReport
                },

                new ReportItem
                {
                     GroupName = "Sales",
                     Title = "Aged Account Receivable Report",
                     Description = "This report lists unpaid/unsettled customer invoices by customer category.",
                     ViewModel = typeof(AgedAccountReceivableReportFormViewModel),
                     MenuItemType = MenuItemType.AgedAccountReceivableReport
                },

                new ReportItem
                {
                     GroupName = "Ledgers",
                     Title = "Vendor Ledger Report",
                     Description = "Reports displays a listing of all transactions for selected vendor" +
                     ",within a specified date range.",
                     ViewModel = typeof(VendorLedgerReportFormViewModel),
                     MenuItemType = MenuItemType.VendorLedgerReport
                },

                new ReportItem
                {
                     GroupName = "Ledgers",
                     Title = "Consolidated Ledger (Customer & Vendor) Report",
                     Description = "This report displays the consolidate transactional activities of a contact registered as customer and also as a vendor.",
                     ViewModel = typeof(ConsolidatedLedgerReportFormViewModel),
                     MenuItemType = MenuItemType.ConsolidatedLedgerReport
                },

                new ReportItem
                {
                     GroupName = "Sales",
                     Title = "Due Invoice Report",
                     Description = "This report lists unpaid overdue customer invoices.",
                     ViewModel = typeof(DueInvoiceReportFormViewModel),
                     MenuItemType = MenuItemType.DueInvoiceReport
                },

                new ReportItem
                {
                     GroupName = "Ledgers",
                     Title = "Product Ledger Report",
                     Description = "This report will list all the transactional activity of the product in a specified date range for a single warehouse.",
                     ViewModel = typeof(ProductLedgerReportFormViewModel),
                     MenuItemType = MenuItemType.ProductLedgerReport
                },

                new ReportItem
                {
                     GroupName = "Sales",
                     Title = "Sales Order Report",
                     Description = "This report Can help you analyze sale orders performance of your business.",
                     ViewModel = typeof(SaleOrderReportFormViewModel),
                     MenuItemType = MenuItemType.SaleOrderReport
                },

                new ReportItem
                {
                     GroupName = "Sales",
                     Title = "Product Wise Profit Report",
                     Description = "This report Provides the profit on sold products in a specified date range.",
                     ViewModel = typeof(ProductWiseProfitReportFormViewModel),
                     MenuItemType = MenuItemType.ProductWiseProfitReport
                },
                new ReportItem
                {
                     GroupName = "Sales",
                     Title = "Customer Refund Report",
                     Description = "Shows all the refunds by the customer either unallocated or allocated" +
                     " with any invoice, return or payment filtered by a specific date range.",
                     ViewModel = typeof(CustomerRefundReportFormViewModel),
                     MenuItemType = MenuItemType.CustomerRefundReport
                },

                new ReportItem
                {
                     GroupName = "Accounts",
                     Title = "Account Ledger Report",
                     Description = "An account ledger is a report used to display companies transactions against each ledger account within a specified date range.",
                     ViewModel = typeof(AccountLedgerReportFormViewModel),
                     MenuItemType = MenuItemType.AccountLedgerReport
                },
                 new ReportItem
                {
                     GroupName = "Sales",
                     Title = "Sales Return Report",
                     Description = "This report gives the detail of sales return and the products/services associated with that return within the date range.",
                     ViewModel = typeof(SaleReturnReportFormViewModel),
                     MenuItemType = MenuItemType.SaleReturnReport
                },
        };

        #endregion Methods

        #region CTor

        /// <summary>
        /// The list is built right away, so the page has all entries bound before any filter is
        /// typed.
        /// </summary>
        public ReportListViewModel(
            IConnectionService connectionService,
            INavigationService navigationService,
            IDialogService dialogService,
            ISettingsService settingService) : base(connectionService, navigationService, dialogService, settingService)
        {
            // With the filter still empty, this fills ReportList with every entry and sets
            // NoRecordExist to false.
            GetReports();
        }

        #endregion CTor

        #region NotifyPropertyChanged

        /// <summary>
        /// The setter always raises the change notification, even when the same instance is
        /// assigned.
        /// </summary>
        public ObservableCollection<ReportItem> ReportList
        {
            get
            {
                return reportList;
            }
            set
            {
                reportList = value;
                OnPropertyChanged(nameof(ReportList));
            }
        }

        /// <summary>
        /// Lower-case name as it stands; this is the text bound to the search box.
        /// </summary>
        public string filter
        {
            get
            {
                return _filter;
            }
            set
            {
                // The list is rebuilt only when SetProperty reports a change, so setting the same
                // text again does no filtering.
                if (SetProperty(ref _filter, value))
                {
                    GetReports();
                }
            }
        }

        #endregion NotifyPropertyChanged

        #region COMMANDS

        /// <summary>
        /// Reruns the filter with the current text without changing it, for example from an
        /// explicit search action.
        /// </summary>
        public ICommand FilterCommand
        {
            get
            {
                return new Command(() =>
                {
                    GetReports();
                });
            }
        }

        /// <summary>
        /// Gets the Report tapped command.
        /// </summary>
        public ICommand ReportTappedCommand
        {
            // The Syncfusion tap arguments carry the tapped ReportItem in ItemData.
            get { return new Command<Syncfusion.ListView.XForms.ItemTappedEventArgs>(OnReportTapped); }
        }

        /// <summary>
        /// Casts the tapped data to ReportItem and maps its MenuItemType to one form view model.
        /// The navigation runs while the loading dialog created in the using statement is open, and
        /// that dialog is disposed when the block exits.
        /// </summary>
        private async void OnReportTapped(Syncfusion.ListView.XForms.ItemTappedEventArgs selectedReportItem)
        {
            using (var dlg = _dialogService.Loading("Loading"))
            {
                // Each case must stay in step with an entry in the catalogue. A MenuItemType with
                // no case falls through without navigating, and no error is shown.
                switch (((ReportItem)selectedReportItem.ItemData).MenuItemType)
                {
                    case MenuItemType.CustomerLedgerReport:
                        await _navigationService.NavigateToAsync<CustomerLedgerReportFormViewModel>();
                        break;

                    case MenuItemType.InventoryDetailReport:
                        await _navigationService.NavigateToAsync<InventoryDetailReportFormViewModel>();
                        break;

                    case MenuItemType.InventoryDetailWithValueReport:
                        await _navigationService.NavigateToAsync<InventoryDetailWithValueReportFormViewModel>();
                        break;

                    case MenuItemType.CustomerInvoiceReport:
                        await _navigationService.NavigateToAsync<CustomerInvoiceReportFormViewModel>();
                        break;

                    case MenuItemType.CustomerDeliveryReport:
                        await _navigationService.NavigateToAsync<CustomerDeliveryReportFormViewModel>();
                        break;

                    case MenuItemType.CustomerPaymentReport:
                        await _navigationService.NavigateToAsync<CustomerPaymentReportFormViewModel>();
                        break;

                    case MenuItemType.CustomerBalancesReport:
                        await _navigationService.NavigateToAsync<CustomerBalancesReportFormViewModel>();
                        break;

                    case MenuItemType.ExpenseDetailReport:
                        await _navigationService.NavigateToAsync<ExpenseDetailReportFormViewModel>();
                        break;

                    case MenuItemType.AgedAccountReceivableReport:
                        await _navigationService.NavigateToAsync<AgedAccountReceivableReportFormViewModel>();
                        break;

                    case MenuItemType.VendorLedgerReport:
                        await _navigationService.NavigateToAsync<VendorLedgerReportFormViewModel>();
                        break;

                    case MenuItemType.ConsolidatedLedgerReport:
                        await _navigationService.NavigateToAsync<ConsolidatedLedgerReportFormViewModel>();
                        break;

                    case MenuItemType.DueInvoiceReport:
                        await _navigationService.NavigateToAsync<DueInvoiceReportFormViewModel>();
                        break;

                    case MenuItemType.ProductLedgerReport:
                        await _navigationService.NavigateToAsync<ProductLedgerReportFormViewModel>();
                        break;

                    case MenuItemType.SaleOrderReport:
                        await _navigationService.NavigateToAsync<SaleOrderReportFormViewModel>();
                        break;

                    case MenuItemType.ProductWiseProfitReport:
                        await _navigationService.NavigateToAsync<ProductWiseProfitReportFormViewModel>();
                        break;

                    case MenuItemType.CustomerRefundReport:
                        await _navigationService.NavigateToAsync<CustomerRefundReportFormViewModel>();
                        break;

                    case MenuItemType.AccountLedgerReport:
                        await _navigationService.NavigateToAsync<AccountLedgerReportFormViewModel>();
                        break;

                    case MenuItemType.SaleReturnReport:
                        await _navigationService.NavigateToAsync<SaleReturnReportFormViewModel>();
                        break;
                }
                dlg.Show();
                IsBusy = true;
                IsBusy = false;
                dlg.Hide();
            }
        }

        /// <summary>
        /// Filters the catalogue case-insensitively by lower-casing both sides before the substring
        /// test. An entry passes if its Title, GroupName or Description contains the filter text.
        /// For example, the filter "ledger" matches the five entries with "Ledger" in their titles,
        /// so NoRecordExist becomes false. A filter that matches nothing yields an empty list and
        /// sets NoRecordExist to true.
        /// </summary>
        private void GetReports()
        {
            // A null, empty or whitespace-only filter short-circuits the test, so every entry is
            // kept.
            ReportList = new ObservableCollection<ReportItem>(list.Where(i => string.IsNullOrWhiteSpace(filter) ||
             i.Title.ToLower().Contains(filter.ToLower()) ||
             i.GroupName.ToLower().Contains(filter.ToLower()) ||
             i.Description.ToLower().Contains(filter.ToLower())));
            // NoRecordExist is raised explicitly here along with ReportList, so the empty-state
            // view updates on each rebuild.
            NoRecordExist = ReportList.Count == 0;
            OnPropertyChanged(nameof(NoRecordExist));
            OnPropertyChanged(nameof(ReportList));
        }

        #endregion COMMANDS
    }
}
