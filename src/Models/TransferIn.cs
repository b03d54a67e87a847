/*
 * Holds the header of an incoming warehouse transfer: the source and destination warehouses,
 * number, series, reference, status and date, with its lines in an ObservableCollection. It also
 * holds a TransferOut object and that record's id. Every setter passes through BaseModel's
 * SetProperty. Each warehouse is carried as an object, a nullable id and a name string. These
 * setters do not keep the three in step.
 */
using System;
using System.Collections.ObjectModel;
using LorroTix.Enumerations;
using System.ComponentModel.DataAnnotations;

namespace LorroTix.Models
{
    public class TransferIn : BaseModel
    {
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

        private DateTime date;

        public DateTime Date
        {
            get { return date; }
            set { SetProperty(ref date, value); }
        }

        /// <summary>
        /// From, FromId and FromWarehouseName are set independently, and assigning the Warehouse
        /// updates neither the id nor the name. Code that fills one has to fill the others itself
        /// if they are to agree.
        /// </summary>
        private Warehouse from;

        public Warehouse From
        {
            get { return from; }
            set { SetProperty(ref from, value); }
        }

        private int? fromId;

        /// <summary>
        /// Required rejects only null. A missing source warehouse fails validation, but a FromId of
        /// 0 passes.
        /// </summary>
        [Required(ErrorMessage = "From warehouse is required.")]
        public int? FromId
        {
            get { return fromId; }
            set { SetProperty(ref fromId, value); }
        }

        private string fromWarehouseName;

        public string FromWarehouseName
        {
            get { return fromWarehouseName; }
            set { SetProperty(ref fromWarehouseName, value); }
        }

        private int id;

        public int Id
        {
            get { return id; }
            set { SetProperty(ref id, value); }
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

        private string series;

        public string Series
        {
            get { return series; }
            set { SetProperty(ref series, value); }
        }

        private TransferInStatus status;

        public TransferInStatus Status
        {
            get { return status; }
            set { SetProperty(ref status, value); }
        }

        private Warehouse to;

        public Warehouse To
        {
            get { return to; }
            set { SetProperty(ref to, value); }
        }

        /// <summary>
        /// Has no validation attribute, so a null destination passes annotation-based validation.
        /// </summary>
        private int? toId;

        public int? ToId
        {
            get { return toId; }
            set { SetProperty(ref toId, value); }
        }

        private string toWarehouseName;

        public string ToWarehouseName
        {
            get { return toWarehouseName; }
            set { SetProperty(ref toWarehouseName, value); }
        }

        /// <summary>
        /// Starts as null because nothing here creates the collection, so it has to be assigned
        /// before lines are added. Replacing the whole collection goes through SetProperty. Adding
        /// or removing items is reported by the ObservableCollection's own CollectionChanged event.
        /// </summary>
        private ObservableCollection<TransferInDetail> transferInDetails;

        public ObservableCollection<TransferInDetail> TransferInDetails
        {
            get { return transferInDetails; }
            set { SetProperty(ref transferInDetails, value); }
        }

        private TransferOut transferOut;

        public TransferOut TransferOut
        {
            get { return transferOut; }
            set { SetProperty(ref transferOut, value); }
        }

        /// <summary>
        /// A non-nullable int that defaults to 0, unlike the nullable warehouse ids. It is not
        /// derived from TransferOut; each is set on its own.
        /// </summary>
        private int transferOutId;

        public int TransferOutId
        {
            get { return transferOutId; }
            set { SetProperty(ref transferOutId, value); }
        }
    }
}
