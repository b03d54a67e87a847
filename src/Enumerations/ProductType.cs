namespace LorroTix.Enumerations
{
    /// <summary>
    /// The kind of a product.
    /// </summary>
    public enum ProductType
    {
        Product = 1,
        Services = 2,
        ProductVariant = 3
    }
}
