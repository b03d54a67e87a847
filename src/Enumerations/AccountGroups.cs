namespace LorroTix.Enumerations
{
    /// <summary>
    /// The level of an account in the chart: Type, then Control, then Transactional.
    /// </summary>
    public enum AccountGroups
    {
        Type = 1,
        Control = 2,
        Transactional = 10
    }
}
