namespace LorroTix.Enumerations
{
    /// <summary>
    /// The amount a line discount is worked out on.
    /// </summary>
    public enum DiscountAppliedOn
    {
        GrossAmount = 0
    }
}
