namespace LorroTix.SQLLIteDB
{
    /// <summary>
    /// Key strings for kinds of data, one per entity or lookup, plus All. They are static fields,
    /// not constants, so any code can reassign them at run time and every later reader sees the new
    /// value. For the same reason they cannot be used as switch case labels or attribute arguments.
    /// The values do not always equal the SQLite table names. Customer holds "Customers" and
    /// Products holds "Products", while the tables are named Customer and Product.
    /// ProductCategories and SaleOrders contain spaces. Country, Company, Branch, Account and the
    /// sales-geography strings do match their Table attributes. Check a value against the Table
    /// attribute before using it as a table name in raw SQL. Changing a value changes every
    /// comparison or lookup made with it.
    /// </summary>
    public class Tables
    {
        // <summary>
        /// Public field for All string constant .
        /// </summary>        
        public static string All = "All";
        // <summary>
        /// Public field for Country string constant .
        /// </summary>        
        public static string Country = "Country";
        // <summary>
        /// Public field for Customer string constant .
        /// </summary>        
        public static string Customer = "Customers";
        // <summary>
        /// Public field for Vendor string constant .
        /// </summary>        
        public static string Vendor = "Vendors";
        // <summary>
        /// Public field for Currency string constant .
        /// </summary>        
        public static string Currency = "Currency";
        // <summary>
        /// Public field for Company string constant .
        /// </summary>        
        public static string Company = "Company";
        // <summary>
        /// Public field for Branch string constant .
        /// </summary>        
        public static string Branch = "Branch";
        // <summary>
        /// Public field for Product string constant .
        /// </summary>        
        public static string Products = "Products";
        // <summary>
        /// Public field for Product Category string constant .
        /// </summary>        
        public static string ProductCategories = "Product Categories";
        // <summary>
        /// Public field for Units string constant .
        /// </summary>        
        public static string Units = "Units";
        // <summary>
        /// Public field for Taxes string constant .
        /// </summary>        
        public static string Taxes = "Taxes";
        /// <summary>
        /// Public field for Sale Orders string constant .
        /// </summary>        
        public static string SaleOrders = "Sale Orders";
        /// <summary>
        /// Public field for Detail Group A string constant .
        /// </summary>        
        public static string DetailAGroup = "DetailAGroup";
        /// <summary>
        /// Public field for Detail Group B string constant .
        /// </summary>        
        public static string DetailBGroup = "DetailBGroup";
        /// <summary>
        /// Public field for Master Group string constant .
        /// </summary>        
        public static string MasterGroup = "MasterGroup";
        // <summary>
        /// Public field for Account string constant .
        /// </summary>        
        public static string Account = "Account";
        // <summary>
        /// Public field for Branch Cash Account string constant .
        /// </summary>        
        public static string BranchCashAccount = "BranchCashAccount";
        // <summary>
        /// Public field for Branch Bank Account string constant .
        /// </summary>        
        public static string BranchBankAccount = "BranchBankAccount";
        // <summary>
        /// Public field for Warehouse string constant .
        /// </summary>        
        public static string Warehouse = "Warehouse";
        // <summary>
        /// Public field for Region string constant .
        /// </summary>        
        public static string Region = "Region";
        // <summary>
        /// Public field for Zone string constant .
        /// </summary>        
        public static string Zone = "Zone";
        // <summary>
        /// Public field for Territory string constant .
        /// </summary>        
        public static string Territory = "Territory";
        // <summary>
        /// Public field for Area string constant .
        /// </summary>        
        public static string Area = "Area";
        // <summary>
        /// Public field for Sub Area string constant .
        /// </summary>        
        public static string SubArea = "SubArea";
        // <summary>
        /// Public field for Sales Person string constant .
        /// </summary>        
        public static string SalesPerson = "SalesPerson";
        // <summary>
        /// Public field for Salesman string constant .
        /// </summary>        
        public static string Salesman = "Salesman";
        // <summary>
        /// Public field for Order Booker string constant .
        /// </summary>        
        public static string OrderBooker = "OrderBooker";
        // <summary>
        /// Public field for Delivery Person string constant .
        /// </summary>        
        public static string DeliveryPerson = "DeliveryPerson";
    }
}
