namespace LorroTix.Enumerations
{
    /// <summary>
    /// The kind of a line discount; its number is also the discount's sort order.
    /// </summary>
    public enum DiscountType
    {
        Percent = 0,
        Amount = 1,
        Price = 2
    }
}
