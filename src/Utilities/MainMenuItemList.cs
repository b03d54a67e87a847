/*
 * Defines the side menu as a list of groups, each a collection of screen entries under a header
 * item. A group's constructor builds only its header, and its entries are added afterwards through
 * the collection initializer using the Item helper. Groups with entries have no page of their own
 * and show the expand arrow, while Dashboard, Referral Program, Sync and Logout carry a page and
 * no arrow. AllMainMenuItems rebuilds the whole tree on each read, so changes to one copy, such as
 * expanding a group or adding Setup entries, do not reach the next.
 */
using System;
using System.Collections.ObjectModel;
using LorroTix.Enumerations;
using LorroTix.ViewModels;
using LorroTix.ViewModels.Reports;

namespace LorroTix.Utilities
{
    /// <summary>
    /// A group of the side menu: its header item (Parent) and, while expanded, its entries.
    /// </summary>
    public class MainMenuItemList : ObservableCollection<MainMenuItem>
    {
        /// <summary>
        /// Set once in the constructor and not itself an element of the collection, so enumerating
        /// a group yields only its entries. The header's Expanded flag is the group's open state.
        /// Because the group is an ObservableCollection, adding or removing entries raises
        /// CollectionChanged for any bound list.
        /// </summary>
        public MainMenuItem Parent { get; }

        /// <summary>
        /// viewModelToLoad is null for groups that only expand. expanded and showExpandIcon are
        /// stored on the header as given, so passing true for expanded turns the header's arrow to
        /// 180 from the start.
        /// </summary>
        public MainMenuItemList(MenuItemType menuItemType, string menuText, Type viewModelToLoad, bool expanded, bool showExpandIcon)
        {
            // Only the header is created here, and the new group starts with no entries.
            // MainMenuItem raises no change notifications, so flipping Expanded on this header
            // later does not by itself update a bound StateIcon.
            Parent = new MainMenuItem
            {
                MenuItemType = menuItemType,
                MenuText = menuText,
                ViewModelToLoad = viewModelToLoad,
                Expanded = expanded,
                ShowExpandIcon = showExpandIcon
            };
        }

        /// <summary>
        /// Every group of the menu and the screens in it, new on each call, all groups collapsed.
        /// MenuViewModel adds the company's master and detail groups to Setup.
        /// </summary>
        public static ObservableCollection<MainMenuItemList> AllMainMenuItems => new ObservableCollection<MainMenuItemList>
        {
            new MainMenuItemList(MenuItemType.Dashboard, "Dashboard", typeof(DashboardViewModel), false, false),
            new MainMenuItemList(MenuItemType.Sales, "Sales", null, false, true)
            {
                Item(MenuItemType.Sales, "Customers", typeof(CustomerListViewModel)),
                Item(MenuItemType.Sales, "Customer Categories", typeof(CustomerCategoryListViewModel)),
                Item(MenuItemType.Sales, "Sale Quotations", typeof(SaleQuotationListViewModel)),
                Item(MenuItemType.Sales, "Sale Orders", typeof(SaleOrderListViewModel)),
                Item(MenuItemType.Sales, "Sale Deliveries", typeof(SaleDeliveryListViewModel)),
                Item(MenuItemType.Sales, "Sale Invoices", typeof(SaleInvoiceListViewModel)),
                Item(MenuItemType.Sales, "Sale Returns", typeof(SaleReturnListViewModel)),
                Item(MenuItemType.Sales, "Receive Money", typeof(CustomerPaymentListViewModel)),
                Item(MenuItemType.Sales, "Customer Refunds", typeof(CustomerRefundListViewModel)),
                Item(MenuItemType.Sales, "Customer Settlements", typeof(CustomerSettlementListViewModel)),
                Item(MenuItemType.Sales, "Credit Notes", typeof(CreditNoteListViewModel)),
                Item(MenuItemType.Sales, "Recurring Invoices", typeof(RecurringInvoiceListViewModel))
            },
            new MainMenuItemList(MenuItemType.Purchases, "Purchases", null, false, true)
            {
                Item(MenuItemType.Purchases, "Vendors", typeof(VendorListViewModel)),
                Item(MenuItemType.Purchases, "Vendor Categories", typeof(VendorCategoryListViewModel)),
                Item(MenuItemType.Purchases, "Purchase Orders", typeof(PurchaseOrderListViewModel)),
                Item(MenuItemType.Purchases, "Purchase Receipts", typeof(PurchaseReceiptListViewModel)),
                Item(MenuItemType.Purchases, "Purchase Invoices", typeof(PurchaseInvoiceListViewModel)),
                Item(MenuItemType.Purchases, "Purchase Returns", typeof(PurchaseReturnListViewModel)),
                Item(MenuItemType.Purchases, "Pay Money", typeof(VendorPaymentListViewModel)),
                Item(MenuItemType.Purchases, "Vendor Refunds", typeof(VendorRefundListViewModel)),
                Item(MenuItemType.Purchases, "Vendor Settlements", typeof(VendorSettlementListViewModel)),
                Item(MenuItemType.Purchases, "Debit Notes", typeof(DebitNoteListViewModel))
            },
            new MainMenuItemList(MenuItemType.Accounting, "Accounting", null, false, true)
            {
                Item(MenuItemType.Accounting, "Expenses", typeof(ExpenseListViewModel)),
                Item(MenuItemType.Accounting, "Bank Accounts", typeof(BankAccountListViewModel)),
                Item(MenuItemType.Accounting, "Bank Deposits", typeof(BankDepositListViewModel)),
                Item(MenuItemType.Accounting, "Fund Transfers", typeof(FundTransferListViewModel)),
                Item(MenuItemType.Accounting, "Journal Entries", typeof(JournalEntryListViewModel)),
                Item(MenuItemType.Accounting, "Chart of Accounts", typeof(ChartOfAccountListViewModel)),
                Item(MenuItemType.Accounting, "Taxes", typeof(TaxesListViewModel))
            },
            new MainMenuItemList(MenuItemType.Inventory, "Inventory", null, false, true)
            {
                Item(MenuItemType.Inventory, "Products", typeof(ProductListViewModel)),
                Item(MenuItemType.Inventory, "Product Categories", typeof(ProductCategoryListViewModel)),
                Item(MenuItemType.Inventory, "Brands", typeof(BrandsListViewModel)),
                Item(MenuItemType.Inventory, "Warehouses", typeof(WarehouseListViewModel)),
                Item(MenuItemType.Inventory, "Adjustment Types", typeof(AdjustmentTypesListViewModel)),
                Item(MenuItemType.Inventory, "Inventory Adjustments", typeof(InventoryAdjustmentListViewModel)),
                Item(MenuItemType.Inventory, "Stock Movements", typeof(StockMovementListViewModel)),
                Item(MenuItemType.Inventory, "Transfer Out", typeof(TransferOutListViewModel)),
                Item(MenuItemType.Inventory, "Transfer In", typeof(TransferInListViewModel))
            },
            new MainMenuItemList(MenuItemType.Reports, "Reports", null, false, true)
            {
                Item(MenuItemType.Reports, "All Reports", typeof(ReportListViewModel)),
                Item(MenuItemType.ProfitOrLossReport, "Profit or Loss", typeof(ProfitOrLossReportFormViewModel))
            },
            new MainMenuItemList(MenuItemType.Setup, "Setup", null, false, true)
            {
                Item(MenuItemType.Setup, "Companies", typeof(CompanyViewModel)),
                Item(MenuItemType.Setup, "Employees", typeof(EmployeesListViewModel)),
                Item(MenuItemType.Setup, "Departments", typeof(DepartmentsListViewModel)),
                Item(MenuItemType.Setup, "Designations", typeof(DesignationsListViewModel)),
                Item(MenuItemType.Setup, "Custom Fields", typeof(CustomFieldsListViewModel)),
                Item(MenuItemType.Setup, "Regions", typeof(RegionListViewModel))
            },
            new MainMenuItemList(MenuItemType.ReferralProgram, "Referral Program", typeof(ReferralProgramViewModel), false, false),
            new MainMenuItemList(MenuItemType.Sync, "Sync", typeof(SyncViewModel), false, false),
            // MenuViewModel clears the session when the entry's text is "Logout".
            new MainMenuItemList(MenuItemType.Logout, "Logout", typeof(LoginViewModel), false, false)
        };

        /// <summary>
        /// Builds one screen entry. Expanded and ShowExpandIcon stay at false, so an entry's arrow
        /// rotation is 0 and it never counts as expandable; tapping it relies only on
        /// ViewModelToLoad.
        /// </summary>
        private static MainMenuItem Item(MenuItemType menuItemType, string menuText, Type viewModelToLoad)
        {
            // The entry's MenuItemType is the one passed in and need not match its group's. Profit
            // or Loss sits in the Reports group with the type ProfitOrLossReport, while the
            // group's other entry uses Reports.
            return new MainMenuItem { MenuItemType = menuItemType, MenuText = menuText, ViewModelToLoad = viewModelToLoad };
        }
    }
}
