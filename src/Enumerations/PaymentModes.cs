using System.ComponentModel;

namespace LorroTix.Enumerations
{
    /// <summary>
    /// How a payment or refund line is paid. Pickers show the Description and parse the
    /// chosen item back by its name.
    /// </summary>
    public enum PaymentModes
    {
        Cash = 1,
        Cheque = 2,
        [Description("Credit Card")]
        CreditCard = 3,
        [Description("Direct Deposit")]
        DirectDeposit = 4,
        Draft = 5
    }
}
