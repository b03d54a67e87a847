/*
 * Holds a purchase receipt header as a bindable model: vendor, warehouse, group, numbering fields,
 * status, attachments and the received lines in PurchaseReceiptDetails. Every property writes
 * through SetProperty from BaseModel with its backing field passed by ref. It refers to its
 * purchase order only by PurchaseOrderId and carries no amounts of its own. No validation
 * attributes are applied to this class.
 */
using System;
using System.Collections.ObjectModel;
using LorroTix.Enumerations;

namespace LorroTix.Models
{
    public class PurchaseReceipt : BaseModel
    {
        /// <summary>
        /// Null until assigned. Adding or removing attachments raises CollectionChanged on the
        /// collection, not a change on this property.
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
        /// A non-nullable DateTime, so a receipt whose date is never set reads DateTime.MinValue.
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
        /// The MasterGroup object and MasterGroupId are separate stores, and setting one does not
        /// update the other.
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

        /// <summary>
        /// An int with no matching object reference, reading 0 until set.
        /// </summary>
        private int purchaseOrderId;

        public int PurchaseOrderId
        {
            get { return purchaseOrderId; }
            set { SetProperty(ref purchaseOrderId, value); }
        }

        /// <summary>
        /// Null until assigned. Each PurchaseReceiptDetail keeps its own PurchaseReceiptId, which
        /// this class does not fill in.
        /// </summary>
        private ObservableCollection<PurchaseReceiptDetail> purchaseReceiptDetails;

        public ObservableCollection<PurchaseReceiptDetail> PurchaseReceiptDetails
        {
            get { return purchaseReceiptDetails; }
            set { SetProperty(ref purchaseReceiptDetails, value); }
        }

        private string reference;

        public string Reference
        {
            get { return reference; }
            set { SetProperty(ref reference, value); }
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

        private PurchaseReceiptStatus status;

        /// <summary>
        /// An enum that reads its zero value until set.
        /// </summary>
        public PurchaseReceiptStatus Status
        {
            get { return status; }
            set { SetProperty(ref status, value); }
        }

        private Contact vendor;

        public Contact Vendor
        {
            get { return vendor; }
            set { SetProperty(ref vendor, value); }
        }

        /// <summary>
        /// VendorId is non-nullable while WarehouseId is nullable, so a missing vendor reads 0 and
        /// a missing warehouse reads null. Neither id is synced with its object.
        /// </summary>
        private int vendorId;

        public int VendorId
        {
            get { return vendorId; }
            set { SetProperty(ref vendorId, value); }
        }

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
