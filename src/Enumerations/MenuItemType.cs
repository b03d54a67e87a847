/*
 * Names the entries of the side menu and the report list; no value has an explicit number, so each
 * takes its position, with Dashboard as 0 and Logout as 9.
 */
namespace LorroTix.Enumerations
{
    /// <summary>
    /// The entries of the menu and of the report list.
    /// </summary>
    public enum MenuItemType
    {
        Dashboard,
        Sales,
        Purchases,
        Accounting,
        Inventory,
        Reports,
        Setup,
        ReferralProgram,
        Sync,
        Logout,
        /// <summary>
        /// MasterGroup, DetailAGroup and DetailBGroup, at 10 to 12, share names with values of
        /// Pages; inserting a value above shifts every later number.
        /// </summary>
        MasterGroup,
        DetailAGroup,
        DetailBGroup,
        AccountLedgerReport,
        AgedAccountReceivableReport,
        ConsolidatedLedgerReport,
        CustomerBalancesReport,
        CustomerDeliveryReport,
        CustomerInvoiceReport,
        CustomerLedgerReport,
        CustomerPaymentReport,
        CustomerRefundReport,
        DueInvoiceReport,
        ExpenseDetailReport,
        InventoryDetailReport,
        InventoryDetailWithValueReport,
        ProductLedgerReport,
        ProductWiseProfitReport,
        ProfitOrLossReport,
        SaleOrderReport,
        SaleReturnReport,
        VendorLedgerReport
    }
}
