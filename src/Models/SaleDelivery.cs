/*
 * Holds one sale delivery. The customer, warehouse and master group are each kept both as an
 * object and as an id, and the quotation, order and invoice are linked by id. Two observable
 * collections hold the details and the attachments. The only validation is the Range check on
 * CustomerId.
 */
using System;
using System.Collections.ObjectModel;
using LorroTix.Enumerations;
using System.ComponentModel.DataAnnotations;

namespace LorroTix.Models
{
    public class SaleDelivery : BaseModel
    {
        /// <summary>
        /// No collection is created here, so Attachments and SaleDeliveryDetails are null until
        /// assigned. Adding or removing items changes the collection without running this setter.
        /// </summary>
        private ObservableCollection<Attachment> attachments;

        public ObservableCollection<Attachment> Attachments
        {
            get { return attachments; }
            set { SetProperty(ref attachments, value); }
        }

        private string comments;

        public string Comments
        {
            get { return comments; }
            set { SetProperty(ref comments, value); }
        }

        private string currencyCode;

        public string CurrencyCode
        {
            get { return currencyCode; }
            set { SetProperty(ref currencyCode, value); }
        }

        /// <summary>
        /// Customer and CustomerId are independent fields. Assigning a Contact here does not set
        /// CustomerId, so the Range check still fails on 0 until the id is set too.
        /// </summary>
        private Contact customer;

        public Contact Customer
        {
            get { return customer; }
            set { SetProperty(ref customer, value); }
        }

        private int customerId;

        /// <summary>
        /// The default of 0 is below the minimum of 1, so an unset customer fails with "Customer is
        /// required."
        /// </summary>
        [Range(1, int.MaxValue, ErrorMessage = "Customer is required.")]
        public int CustomerId
        {
            get { return customerId; }
            set { SetProperty(ref customerId, value); }
        }

        /// <summary>
        /// Not nullable; unset, it is DateTime.MinValue.
        /// </summary>
        private DateTime date;

        public DateTime Date
        {
            get { return date; }
            set { SetProperty(ref date, value); }
        }

        private int id;

        public int Id
        {
            get { return id; }
            set { SetProperty(ref id, value); }
        }

        /// <summary>
        /// As with Customer, MasterGroup and MasterGroupId are not kept in step here. MasterGroupId
        /// is nullable, so reads null when none is chosen.
        /// </summary>
        private MasterGroup masterGroup;

        public MasterGroup MasterGroup
        {
            get { return masterGroup; }
            set { SetProperty(ref masterGroup, value); }
        }

        private int? masterGroupId;

        public int? MasterGroupId
        {
            get { return masterGroupId; }
            set { SetProperty(ref masterGroupId, value); }
        }

        private string number;

        public string Number
        {
            get { return number; }
            set { SetProperty(ref number, value); }
        }

        private string reference;

        public string Reference
        {
            get { return reference; }
            set { SetProperty(ref reference, value); }
        }

        private ObservableCollection<SaleDeliveryDetail> saleDeliveryDetails;

        public ObservableCollection<SaleDeliveryDetail> SaleDeliveryDetails
        {
            get { return saleDeliveryDetails; }
            set { SetProperty(ref saleDeliveryDetails, value); }
        }

        /// <summary>
        /// The three link ids are plain ints with no Range check, so an unset link reads 0, and
        /// nothing here requires any of them to be set.
        /// </summary>
        private int saleInvoiceId;

        public int SaleInvoiceId
        {
            get { return saleInvoiceId; }
            set { SetProperty(ref saleInvoiceId, value); }
        }

        private int saleOrderId;

        public int SaleOrderId
        {
            get { return saleOrderId; }
            set { SetProperty(ref saleOrderId, value); }
        }

        private int saleQuotationId;

        public int SaleQuotationId
        {
            get { return saleQuotationId; }
            set { SetProperty(ref saleQuotationId, value); }
        }

        private string series;

        public string Series
        {
            get { return series; }
            set { SetProperty(ref series, value); }
        }

        private string shippingAddress;

        public string ShippingAddress
        {
            get { return shippingAddress; }
            set { SetProperty(ref shippingAddress, value); }
        }

        /// <summary>
        /// Not nullable, so a new delivery holds the enum's zero value until Status is set.
        /// </summary>
        private SaleDeliveryStatus status;

        public SaleDeliveryStatus Status
        {
            get { return status; }
            set { SetProperty(ref status, value); }
        }

        /// <summary>
        /// Warehouse and the nullable WarehouseId are stored apart, and setting one does not change
        /// the other.
        /// </summary>
        private Warehouse warehouse;

        public Warehouse Warehouse
        {
            get { return warehouse; }
            set { SetProperty(ref warehouse, value); }
        }

        private int? warehouseId;

        public int? WarehouseId
        {
            get { return warehouseId; }
            set { SetProperty(ref warehouseId, value); }
        }
    }
}
