namespace LorroTix.Enumerations
{
    /// <summary>
    /// The side an aging report is taken for.
    /// </summary>
    public enum AgingType
    {
        Receivable = 1
    }
}
