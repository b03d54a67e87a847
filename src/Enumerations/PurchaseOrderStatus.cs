namespace LorroTix.Enumerations
{
    /// <summary>
    /// Status of a purchase order. View models compare the numbers: below Pending (10) is a draft and
    /// from Pending up it is saved on the server.
    /// </summary>
    public enum PurchaseOrderStatus
    {
        Draft = 0,
        Pending = 10,
        Approved = 20,
        Received = 30,
        Completed = 40,
        Cancelled = 50
    }
}
