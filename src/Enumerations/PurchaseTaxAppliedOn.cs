using System.ComponentModel;

namespace LorroTix.Enumerations
{
    /// <summary>
    /// The amount a purchase tax is worked out on; Compound taxes go on top of the taxes before them.
    /// </summary>
    public enum PurchaseTaxAppliedOn
    {
        [Description("Sale Price")]
        SalePrice = 1,
        [Description("Purchase Price")]
        PurchasePrice = 2,
        [Description("Maximum Retail Price")]
        MaximumRetailPrice = 3,
        Compound = 4
    }
}
