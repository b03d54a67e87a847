namespace LorroTix.Enumerations
{
    /// <summary>
    /// The kind of contact as stored for vendor categories.
    /// </summary>
    public enum ContactTypeRES
    {
        Customer = 1,
        Vendor = 2
    }
}
