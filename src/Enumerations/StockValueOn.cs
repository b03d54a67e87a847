namespace LorroTix.Enumerations
{
    /// <summary>
    /// The price stock is valued at in the inventory value report.
    /// </summary>
    public enum StockValueOn
    {
        AverageCost = 1,
        PurchasePrice = 2,
        SalePrice = 3
    }
}
