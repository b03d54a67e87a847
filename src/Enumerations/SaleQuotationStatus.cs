namespace LorroTix.Enumerations
{
    /// <summary>
    /// Status of a sale quotation. The form compares the numbers: above Pending (10) it is no
    /// longer editable, and from Approved (20) on it can be sent, accepted, declined or ordered.
    /// </summary>
    public enum SaleQuotationStatus
    {
        Draft = 0,
        Pending = 10,
        Approved = 20,
        Sent = 30,
        Accepted = 40,
        Declined = 50,
        Ordered = 60,
        Void = 70
    }
}
