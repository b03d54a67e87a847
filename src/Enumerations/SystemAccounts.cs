namespace LorroTix.Enumerations
{
    /// <summary>
    /// The default accounts the server keeps for each company.
    /// </summary>
    public enum SystemAccounts
    {
        AccountsReceivable = 1,
        AccountsPayable = 2,
        DefaultSales = 3,
        DefaultCostOfGoodSold = 4,
        DefaultInventory = 5,
        DefaultExpense = 6,
        DiscountsGiven = 7,
        DiscountsTaken = 8
    }
}
