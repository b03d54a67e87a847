namespace LorroTix.Enumerations
{
    /// <summary>
    /// Account type filter of the account end point (the app names no value).
    /// </summary>
    public enum AccountTypes
    {
    }
}
