namespace LorroTix.Enumerations
{
    /// <summary>
    /// Status of a inventory adjustment. View models compare the numbers: below Pending (10) is a draft and
    /// from Pending up it is saved on the server.
    /// </summary>
    public enum InventoryAdjustmentStatus
    {
        Draft = 0,
        Pending = 10,
        Approved = 20,
        Posted = 30,
        Void = 50
    }
}
