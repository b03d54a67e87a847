/*
 * Holds one stock movement between two warehouses, with its date, number, reference, comments and
 * lines in StockMovementDetails. Each property stores into a private field through BaseModel's
 * SetProperty, and nothing here derives one value from another. FromId and ToId carry Required
 * attributes, which apply only when DataAnnotations validation runs.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;

namespace LorroTix.Models
{
    public class StockMovement : BaseModel
    {
        private string comments;

        public string Comments
        {
            get { return comments; }
            set { SetProperty(ref comments, value); }
        }

        private DateTime date;

        public DateTime Date
        {
            get { return date; }
            set { SetProperty(ref date, value); }
        }

        private Warehouse from;

        /// <summary>
        /// Each warehouse is held as an object and as a nullable id; setting From does not fill
        /// FromId, and validation looks only at the id.
        /// </summary>
        public Warehouse From
        {
            get { return from; }
            set { SetProperty(ref from, value); }
        }

        private int? fromId;

        /// <summary>
        /// Required fails only on null, so 0 passes; FromId and ToId are checked separately, and
        /// nothing compares the two.
        /// </summary>
        [Required(ErrorMessage = "From warehouse is required.")]
        public int? FromId
        {
            get { return fromId; }
            set { SetProperty(ref fromId, value); }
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

        private ObservableCollection<StockMovementDetail> stockMovementDetails;

        public ObservableCollection<StockMovementDetail> StockMovementDetails
        {
            get { return stockMovementDetails; }
            set { SetProperty(ref stockMovementDetails, value); }
        }

        private Warehouse to;

        public Warehouse To
        {
            get { return to; }
            set { SetProperty(ref to, value); }
        }

        private int? toId;

        [Required(ErrorMessage = "To warehouse is required.")]
        public int? ToId
        {
            get { return toId; }
            set { SetProperty(ref toId, value); }
        }
    }
}
