/*
 * Defines named string values for the operations on each business record: customers, stock,
 * transfers, sales and purchase documents, payments and refunds. Callers can refer to a field
 * instead of repeating the literal. Each record follows a pattern: Add and Update, often an
 * Update...DetailList name, then Revise, MarkAsPending, MarkAsApproved and a closing state such as
 * MarkAsVoid, plus Create...From... names. Most fields are const. Every ...DetailList name, the
 * Add and Update names of payments, refunds, expenses and journal entries,
 * ScanSerialNumbersforProduct and AddMultipleDiscount are static fields instead.
 */
namespace LorroTix.Constants
{
    /// <summary>
    /// The class has only public fields and no methods. The compiler copies const values into each
    /// referencing assembly at build time, so changing a const value means rebuilding every
    /// assembly that uses it. The static string fields are read at run time and do not need that
    /// rebuild.
    /// </summary>
    public class MessagingConstants
    {
        /// <summary>
        /// Each record in this block has only an Add and an Update name, with no detail list or
        /// approval states. Each value here is the same text as its field name, so a search for the
        /// value finds the field.
        /// </summary>
        public const string AddCustomer = "AddCustomer";
        public const string UpdateCustomer = "UpdateCustomer";
        public const string AddUser = "AddUser";
        public const string UpdateUser = "UpdateUser";
        public const string AddCompany = "AddCompany";
        public const string UpdateCompany = "UpdateCompany";
        public const string AddEmployee = "AddEmployee";
        public const string UpdateEmployee = "UpdateEmployee";
        public const string AddDepartment = "AddDepartment";
        public const string UpdateDepartment = "UpdateDepartment";
        public const string AddCustomField = "AddCustomField";
        public const string UpdateCustomField = "UpdateCustomField";

        /// <summary>
        /// Stock movements get Add, Update and a detail-list name, but no Revise or MarkAs states,
        /// unlike the inventory adjustments that follow.
        /// </summary>
        public const string AddStockMovement = "AddStockMovement";
        public const string UpdateStockMovement = "UpdateStockMovement";
        /// <summary>
        /// This field is static, not const, so it cannot be a switch case label or an attribute
        /// argument. For example, case MessagingConstants.AddStockMovement compiles, but case
        /// MessagingConstants.UpdateStockMovementDetailList does not. The same holds for every
        /// other static field in this class.
        /// </summary>
        public static string UpdateStockMovementDetailList = "UpdateStockMovementDetailList";
        /// <summary>
        /// Inventory adjustments use the full lifecycle set: Add, Update, detail list, Revise and
        /// three MarkAs states ending in Void. The transfer, payment, refund, delivery, receipt and
        /// return groups below repeat this shape.
        /// </summary>
        public const string AddInventoryAdjustment = "AddInventoryAdjustment";
        public const string UpdateInventoryAdjustment = "UpdateInventoryAdjustment";
        public static string UpdateInventoryAdjustmentDetailList = "UpdateInventoryAdjustmentDetailList";
        public const string ReviseInventoryAdjustment = "ReviseInventoryAdjustment";
        public const string MarkAsPendingInventoryAdjustment = "MarkAsPendingInventoryAdjustment";
        public const string MarkAsApprovedInventoryAdjustment = "MarkAsApprovedInventoryAdjustment";
        public const string MarkAsVoidInventoryAdjustment = "MarkAsVoidInventoryAdjustment";

        /// <summary>
        /// Transfers are split into an outgoing record and an incoming record, and each has its own
        /// complete set of names. An operation on one never shares a string with the other.
        /// </summary>
        public const string AddTransferOut = "AddTransferOut";
        public const string UpdateTransferOut = "UpdateTransferOut";
        public static string UpdateTransferOutDetailList = "UpdateTransferOutDetailList";
        public const string ReviseTransferOut = "ReviseTransferOut";
        public const string MarkAsPendingTransferOut = "MarkAsPendingTransferOut";
        public const string MarkAsApprovedTransferOut = "MarkAsApprovedTransferOut";
        public const string MarkAsVoidTransferOut = "MarkAsVoidTransferOut";
        public const string AddTransferIn = "AddTransferIn";
        public const string UpdateTransferIn = "UpdateTransferIn";
        public static string UpdateTransferInDetailList = "UpdateTransferInDetailList";
        public const string ReviseTransferIn = "ReviseTransferIn";
        public const string MarkAsPendingTransferIn = "MarkAsPendingTransferIn";
        public const string MarkAsApprovedTransferIn = "MarkAsApprovedTransferIn";
        public const string MarkAsVoidTransferIn = "MarkAsVoidTransferIn";
        /// <summary>
        /// Designations and the customer, vendor and product categories carry only Add and Update
        /// names, like the records at the top.
        /// </summary>
        public const string AddDesignation = "AddDesignation";
        public const string UpdateDesignation = "UpdateDesignation";
        public const string AddCustomerCategory = "AddCustomerCategory";
        public const string UpdateCustomerCategory = "UpdateCustomerCategory";
        public const string AddVendorCategory = "AddVendorCategory";
        public const string UpdateVendorCategory = "UpdateVendorCategory";
        public const string AddProductCategory = "AddProductCategory";
        public const string UpdateProductCategory = "UpdateProductCategory";
        public const string AddBankAccount = "AddBankAccount";
        public const string UpdateBankAccount = "UpdateBankAccount";
        public const string AddVendor = "AddVendor";
        public const string UpdateVendor = "UpdateVendor";
        /// <summary>
        /// EditTax is a third value, separate from AddTax and UpdateTax. Because it is a different
        /// string, code matching on UpdateTax does not react to EditTax, and code matching on
        /// EditTax does not react to UpdateTax.
        /// </summary>
        public const string AddTax = "AddTax";
        public const string UpdateTax = "UpdateTax";
        public const string EditTax = "EditTax";
        /// <summary>
        /// The customer payment Add, Update and detail-list names are static, while its Revise and
        /// MarkAs names are const. Within this one record, some names can be switch case labels and
        /// others cannot.
        /// </summary>
        public static string AddCustomerPayment = "AddCustomerPayment";
        public static string UpdateCustomerPayment = "UpdateCustomerPayment";
        public static string UpdateCustomerPaymentDetailList = "UpdateCustomerPaymentDetailList";
        public const string ReviseCustomerPayment = "ReviseCustomerPayment";
        public const string MarkAsPendingCustomerPayment = "MarkAsPendingCustomerPayment";
        public const string MarkAsApprovedCustomerPayment = "MarkAsApprovedCustomerPayment";
        public const string MarkAsVoidCustomerPayment = "MarkAsVoidCustomerPayment";
        /// <summary>
        /// Expense names use the same split as customer payments: the first three are static and
        /// the MarkAs names are const.
        /// </summary>
        public static string AddExpense = "AddExpense";
        public static string UpdateExpense = "UpdateExpense";
        public static string UpdateExpenseDetailList = "UpdateExpenseDetailList";
        public const string ReviseExpense = "ReviseCustomerPayment";
        public const string MarkAsPendingExpense = "MarkAsPendingExpense";
        public const string MarkAsApprovedExpense = "MarkAsApprovedExpense";
        public const string MarkAsVoidExpense = "MarkAsVoidExpense";
        /// <summary>
        /// Journal entries have only Add, Update and a detail-list name, with no Revise or MarkAs
        /// states, and all three are static.
        /// </summary>
        public static string AddJournalEntry = "AddJournalEntry";
        public static string UpdateJournalEntry = "UpdateJournalEntry";
        public static string UpdateJournalEntryDetailList = "UpdateJournalEntryDetailList";
        /// <summary>
        /// Adjustment types and warehouses carry only Add and Update names. The adjustment-type
        /// names keep the plural in both the field and the value.
        /// </summary>
        public const string AddAdjustmentTypes = "AddAdjustmentTypes";
        public const string UpdateAdjustmentTypes = "UpdateAdjustmentTypes";
        public const string AddWarehouse = "AddWarehouse";
        public const string UpdateWarehouse = "UpdateWarehouse";

        /// <summary>
        /// AddOrder and UpdateOrder are different strings from AddSaleOrder and AddPurchaseOrder
        /// further down, so code matching one does not match the others.
        /// </summary>
        public const string AddProduct = "AddProduct";
        public const string UpdateProduct = "UpdateProduct";
        public const string AddOrder = "AddOrder";
        public const string UpdateOrder = "UpdateOrder";
        /// <summary>
        /// Sale invoices declare a MarkAsSent state between approval and voiding. Only the sale and
        /// purchase invoice groups have this extra state.
        /// </summary>
        public const string AddSaleInvoice = "AddSaleInvoice";
        public const string UpdateSaleInvoice = "UpdateSaleInvoice";
        public static string UpdateSaleInvoiceDetailList = "UpdateSaleInvoiceDetailList";
        public const string ReviseSaleInvoice = "ReviseSaleInvoice";
        public const string MarkAsPendingSaleInvoice = "MarkAsPendingSaleInvoice";
        public const string MarkAsApprovedSaleInvoice = "MarkAsApprovedSaleInvoice";
        public const string MarkAsSentSaleInvoice = "MarkAsSentSaleInvoice";
        public const string MarkAsVoidSaleInvoice = "MarkAsVoidSaleInvoice";
        /// <summary>
        /// The field and value use the plural Sales, while the sale return record names use Sale.
        /// Callers must use this exact spelling.
        /// </summary>
        public const string CreateSalesReturnFromInvoice = "CreateSalesReturnFromInvoice";
        public const string AddPurchaseInvoice = "AddPurchaseInvoice";
        public const string UpdatePurchaseInvoice = "UpdatePurchaseInvoice";
        public static string UpdatePurchaseInvoiceDetailList = "UpdatePurchaseInvoiceDetailList";
        /// <summary>
        /// The lowercase "for" is part of the value. String == in C# compares ordinally and
        /// case-sensitively, so ScanSerialNumbersForProduct would not match this name.
        /// </summary>
        public static string ScanSerialNumbersforProduct = "ScanSerialNumbersforProduct";
        public static string AddMultipleDiscount = "AddMultipleDiscount";
        public const string RevisePurchaseInvoice = "RevisePurchaseInvoice";
        public const string MarkAsPendingPurchaseInvoice = "MarkAsPendingPurchaseInvoice";
        public const string MarkAsApprovedPurchaseInvoice = "MarkAsApprovedPurchaseInvoice";
        public const string MarkAsSentPurchaseInvoice = "MarkAsSentPurchaseInvoice";
        public const string MarkAsVoidPurchaseInvoice = "MarkAsVoidPurchaseInvoice";
        /// <summary>
        /// The field and value say Purchases, while the return group below is named PurchaseReturn.
        /// Both spellings must be used exactly as declared.
        /// </summary>
        public const string CreatePurchasesReturnFromInvoice = "CreatePurchasesReturnFromInvoice";
        /// <summary>
        /// Sale deliveries follow the full lifecycle set and add one Create...From... name after
        /// MarkAsVoid.
        /// </summary>
        public const string AddSaleDelivery = "AddSaleDelivery";
        public const string UpdateSaleDelivery = "UpdateSaleDelivery";
        public static string UpdateSaleDeliveryDetailList = "UpdateSaleDeliveryDetailList";
        public const string ReviseSaleDelivery = "ReviseSaleDelivery";
        public const string MarkAsPendingSaleDelivery = "MarkAsPendingSaleDelivery";
        public const string MarkAsApprovedSaleDelivery = "MarkAsApprovedSaleDelivery";
        public const string MarkAsVoidSaleDelivery = "MarkAsVoidSaleDelivery";
        public const string CreateSaleInvoiceFromInvoice = "CreateSaleInvoiceFromInvoice";
        public const string AddSaleReturn = "AddSaleReturn";
        public const string UpdateSaleReturn = "UpdateSaleReturn";
        public static string UpdateSaleReturnDetailList = "UpdateSaleReturnDetailList";
        public const string ReviseSaleReturn = "ReviseSaleReturn";
        public const string MarkAsPendingSaleReturn = "MarkAsPendingSaleReturn";
        public const string MarkAsApprovedSaleReturn = "MarkAsApprovedSaleReturn";
        public const string MarkAsVoidSaleReturn = "MarkAsVoidSaleReturn";
        public const string AddPurchaseReceipt = "AddPurchaseReceipt";
        public const string UpdatePurchaseReceipt = "UpdatePurchaseReceipt";
        public static string UpdatePurchaseReceiptDetailList = "UpdatePurchaseReceiptDetailList";
        public const string RevisePurchaseReceipt = "RevisePurchaseReceipt";
        public const string MarkAsPendingPurchaseReceipt = "MarkAsPendingPurchaseReceipt";
        public const string MarkAsApprovedPurchaseReceipt = "MarkAsApprovedPurchaseReceipt";
        public const string MarkAsVoidPurchaseReceipt = "MarkAsVoidPurchaseReceipt";
        public const string AddPurchaseReturn = "AddPurchaseReturn";
        public const string UpdatePurchaseReturn = "UpdatePurchaseReturn";
        public static string UpdatePurchaseReturnDetailList = "UpdatePurchaseReturnDetailList";
        public const string RevisePurchaseReturn = "RevisePurchaseReturn";
        public const string MarkAsPendingPurchaseReturn = "MarkAsPendingPurchaseReturn";
        public const string MarkAsApprovedPurchaseReturn = "MarkAsApprovedPurchaseReturn";
        public const string MarkAsVoidPurchaseReturn = "MarkAsVoidPurchaseReturn";
        /// <summary>
        /// Sale quotations declare three Create...FromQuotation names, one each for a sales order,
        /// an invoice and a delivery. That is more Create names than any other group has.
        /// </summary>
        public const string AddSaleQuotation = "AddSaleQuotation";
        public const string UpdateSaleQuotation = "UpdateSaleQuotation";
        public static string UpdateSaleQuotationDetailList = "UpdateSaleQuotationDetailList";
        public const string ReviseSaleQuotation = "ReviseSaleQuotation";
        public const string MarkAsPendingSaleQuotation = "MarkAsPendingSaleQuotation";
        public const string MarkAsApprovedSaleQuotation = "MarkAsApprovedSaleQuotation";
        public const string MarkAsVoidSaleQuotation = "MarkAsVoidSaleQuotation";
        public const string CreateSalesOrderFromQuotation = "CreateSalesOrderFromQuotation";
        public const string CreateSalesInvoiceFromQuotation = "CreateSalesInvoiceFromQuotation";
        public const string CreateSalesDeliveryFromQuotation = "CreateSalesDeliveryFromQuotation";
        /// <summary>
        /// Sale orders close with MarkAsCancelled or MarkAsCompleted instead of MarkAsVoid. They
        /// also have two Create...FromOrder names, for a delivery and an invoice.
        /// </summary>
        public const string AddSaleOrder = "AddSaleOrder";
        public const string UpdateSaleOrder = "UpdateSaleOrder";
        public static string UpdateSaleOrderDetailList = "UpdateSaleOrderDetailList";
        public const string ReviseSaleOrder = "ReviseSaleOrder";
        public const string MarkAsPendingSaleOrder = "MarkAsPendingSaleOrder";
        public const string MarkAsApprovedSaleOrder = "MarkAsApprovedSaleOrder";
        public const string MarkAsCancelledSaleOrder = "MarkAsCancelledSaleOrder";
        public const string MarkAsCompletedSaleOrder = "MarkAsCompletedSaleOrder";
        public const string CreateSalesDeliveryFromOrder = "CreateSalesDeliveryFromOrder";
        public const string CreateSalesInvoiceFromOrder = "CreateSalesInvoiceFromOrder";
        /// <summary>
        /// Purchase orders mirror sale orders. They close with Cancelled or Completed, and their
        /// two Create names are for a receipt and an invoice.
        /// </summary>
        public const string AddPurchaseOrder = "AddPurchaseOrder";
        public const string UpdatePurchaseOrder = "UpdatePurchaseOrder";
        public static string UpdatePurchaseOrderDetailList = "UpdatePurchaseOrderDetailList";
        public const string RevisePurchaseOrder = "RevisePurchaseOrder";
        public const string MarkAsPendingPurchaseOrder = "MarkAsPendingPurchaseOrder";
        public const string MarkAsApprovedPurchaseOrder = "MarkAsApprovedPurchaseOrder";
        public const string MarkAsCancelledPurchaseOrder = "MarkAsCancelledPurchaseOrder";
        public const string MarkAsCompletedPurchaseOrder = "MarkAsCompletedPurchaseOrder";
        public const string CreatePurchaseReceiptFromOrder = "CreatePurchaseReceiptFromOrder";
        public const string CreatePurchaseInvoiceFromOrder = "CreatePurchaseInvoiceFromOrder";
        /// <summary>
        /// Customer refunds, vendor payments and vendor refunds each declare Add, Update and the
        /// detail list as static, and Revise and the MarkAs names as const. This is the same split
        /// as customer payments.
        /// </summary>
        public static string AddCustomerRefund = "AddCustomerRefund";
        public static string UpdateCustomerRefund = "UpdateCustomerRefund";
        public static string UpdateCustomerRefundDetailList = "UpdateCustomerRefundDetailList";
        public const string ReviseCustomerRefund = "ReviseCustomerRefund";
        public const string MarkAsPendingCustomerRefund = "MarkAsPendingCustomerRefund";
        public const string MarkAsApprovedCustomerRefund = "MarkAsApprovedCustomerRefund";
        public const string MarkAsVoidCustomerRefund = "MarkAsVoidCustomerRefund";
        public static string AddVendorPayment = "AddVendorPayment";
        public static string UpdateVendorPayment = "UpdateVendorPayment";
        public static string UpdateVendorPaymentDetailList = "UpdateVendorPaymentDetailList";
        public const string ReviseVendorPayment = "ReviseVendorPayment";
        public const string MarkAsPendingVendorPayment = "MarkAsPendingVendorPayment";
        public const string MarkAsApprovedVendorPayment = "MarkAsApprovedVendorPayment";
        public const string MarkAsVoidVendorPayment = "MarkAsVoidVendorPayment";
        public static string AddVendorRefund = "AddVendorRefund";
        public static string UpdateVendorRefund = "UpdateVendorRefund";
        public static string UpdateVendorRefundDetailList = "UpdateVendorRefundDetailList";
        public const string ReviseVendorRefund = "ReviseVendorRefund";
        public const string MarkAsPendingVendorRefund = "MarkAsPendingVendorRefund";
        public const string MarkAsApprovedVendorRefund = "MarkAsApprovedVendorRefund";
        public const string MarkAsVoidVendorRefund = "MarkAsVoidVendorRefund";
    }
}
