namespace LorroTix.Enumerations
{
    /// <summary>
    /// The lists the sync page offers. The name of each value is the key of its list in
    /// LorroTix.SQLLIteDB.Tables, which the sync compares (Pages.Customers is "Customers").
    /// </summary>
    public enum Pages
    {
        Country,
        Customers,
        Vendors,
        Taxes,
        Account,
        Warehouse,
        Units,
        Products,
        MasterGroup,
        DetailAGroup,
        DetailBGroup,
        Salesman,
        OrderBooker,
        DeliveryPerson
    }
}
