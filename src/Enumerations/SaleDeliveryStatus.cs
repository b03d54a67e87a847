namespace LorroTix.Enumerations
{
    /// <summary>
    /// Status of a sale delivery. View models compare the numbers: below Pending (10) is a draft and
    /// from Pending up it is saved on the server.
    /// </summary>
    public enum SaleDeliveryStatus
    {
        Draft = 0,
        Pending = 10,
        Approved = 20,
        Invoiced = 30,
        Completed = 40,
        Void = 50
    }
}
