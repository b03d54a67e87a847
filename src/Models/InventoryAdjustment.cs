/*
 * Bindable header of an inventory adjustment that holds its lines in InventoryAdjustmentDetails,
 * along with a date, currency, reference and status. Every setter passes its backing field by ref
 * to BaseModel's SetProperty. NetAmount is stored rather than summed from the lines, so code that
 * edits lines must reassign it. AdjustmentTypeId is the only validated member.
 */
using System;
using System.Collections.ObjectModel;
using LorroTix.Enumerations;
using System.ComponentModel.DataAnnotations;

namespace LorroTix.Models
{
    public class InventoryAdjustment : BaseModel
    {
        /// <summary>
        /// Kept apart from AdjustmentTypeId. Nothing here sets one from the other, so both must be
        /// assigned.
        /// </summary>
        private AdjustmentTypes adjustmentType;

        public AdjustmentTypes AdjustmentType
        {
            get { return adjustmentType; }
            set { SetProperty(ref adjustmentType, value); }
        }

        private int adjustmentTypeId;

        /// <summary>
        /// An id of 0, the default, fails with this message under DataAnnotations validation, while
        /// 1 or more passes, for example 2.
        /// </summary>
        [Range(1, int.MaxValue, ErrorMessage = "Adjustment type is required.")]
        public int AdjustmentTypeId
        {
            get { return adjustmentTypeId; }
            set { SetProperty(ref adjustmentTypeId, value); }
        }

        private Currency currency;

        public Currency Currency
        {
            get { return currency; }
            set { SetProperty(ref currency, value); }
        }

        /// <summary>
        /// Separate from Currency, so switching currencies leaves this code unchanged unless it is
        /// set too.
        /// </summary>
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

        private int id;

        public int Id
        {
            get { return id; }
            set { SetProperty(ref id, value); }
        }

        /// <summary>
        /// Null until assigned. Adding or removing lines does not run this setter; only replacing
        /// the whole collection does.
        /// </summary>
        private ObservableCollection<InventoryAdjustmentDetail> inventoryAdjustmentDetails;

        public ObservableCollection<InventoryAdjustmentDetail> InventoryAdjustmentDetails
        {
            get { return inventoryAdjustmentDetails; }
            set { SetProperty(ref inventoryAdjustmentDetails, value); }
        }

        private MasterGroup masterGroup;

        public MasterGroup MasterGroup
        {
            get { return masterGroup; }
            set { SetProperty(ref masterGroup, value); }
        }

        /// <summary>
        /// Nullable, so null means no master group is chosen.
        /// </summary>
        private int? masterGroupId;

        public int? MasterGroupId
        {
            get { return masterGroupId; }
            set { SetProperty(ref masterGroupId, value); }
        }

        private decimal netAmount;

        public decimal NetAmount
        {
            get { return netAmount; }
            set { SetProperty(ref netAmount, value); }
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

        /// <summary>
        /// Holds the zero value of InventoryAdjustmentStatus until a caller sets it.
        /// </summary>
        private InventoryAdjustmentStatus status;

        public InventoryAdjustmentStatus Status
        {
            get { return status; }
            set { SetProperty(ref status, value); }
        }
    }
}
