namespace LorroTix.Enumerations
{
    /// <summary>
    /// The class of an account in the chart of accounts; sent to the server as its number.
    /// </summary>
    public enum AccountClasses
    {
        Assets = 1,
        Revenue = 4,
        Expenses = 5
    }
}
