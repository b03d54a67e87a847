namespace LorroTix.Enumerations
{
    /// <summary>
    /// Status of a sale order. View models compare the numbers: below Pending (10) is a draft and
    /// from Pending up it is saved on the server.
    /// Default is the status of a new order, the same as Draft.
    /// </summary>
    public enum SaleOrderStatus
    {
        Draft = 0,
        Default = Draft,
        Pending = 10,
        Approved = 20,
        PartiallyDelivered = 30,
        Delivered = 40,
        PartiallyCancelled = 50,
        Completed = 60,
        Cancelled = 70
    }
}
