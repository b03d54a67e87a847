namespace LorroTix.Enumerations
{
    /// <summary>
    /// Status filter of the stock movement list (the app names no value).
    /// </summary>
    public enum StockMovementStatus
    {
    }
}
