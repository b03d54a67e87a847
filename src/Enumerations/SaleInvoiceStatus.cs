namespace LorroTix.Enumerations
{
    /// <summary>
    /// Status of a sale invoice. View models compare the numbers: below Pending (10) is a draft and
    /// from Pending up it is saved on the server.
    /// </summary>
    public enum SaleInvoiceStatus
    {
        Draft = 0,
        Pending = 10,
        Approved = 20,
        Paid = 30,
        Void = 50
    }
}
