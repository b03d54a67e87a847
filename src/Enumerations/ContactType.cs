namespace LorroTix.Enumerations
{
    /// <summary>
    /// The kind of contact; stored as its number in the local Customer table.
    /// </summary>
    public enum ContactType
    {
        Customer = 1,
        Vendor = 2
    }
}
