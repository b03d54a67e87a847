/*
 * Holds the sale order filter: branches, a customer, a master group, an order status, five
 * location ids from region down to sub-area, three person ids and a date range. Every member
 * except Id, BranchIds and the two dates is nullable, so an unset one reads null. No member
 * carries a validation attribute, so nothing here ties To to From or checks one location against
 * another.
 */
using System;
using LorroTix.Enumerations;

namespace LorroTix.Models.Reports.Parameters
{
    /// <summary>
    /// Filter of the sale orders report.
    /// </summary>
    public class SaleOrderReportParams : BaseModel
    {
        private int id;

        public int Id
        {
            get { return id; }
            set { SetProperty(ref id, value); }
        }

        /// <summary>
        /// Null until assigned; setting an element in place does not run the setter.
        /// </summary>
        private int[] branchIds;

        public int[] BranchIds
        {
            get { return branchIds; }
            set { SetProperty(ref branchIds, value); }
        }

        private int? customerId;

        public int? CustomerId
        {
            get { return customerId; }
            set { SetProperty(ref customerId, value); }
        }

        private int? masterGroupId;

        public int? MasterGroupId
        {
            get { return masterGroupId; }
            set { SetProperty(ref masterGroupId, value); }
        }

        /// <summary>
        /// The nullable enum keeps "no status chosen" apart from the enum's zero value.
        /// </summary>
        private SaleOrderStatus? status;

        public SaleOrderStatus? Status
        {
            get { return status; }
            set { SetProperty(ref status, value); }
        }

        /// <summary>
        /// The location ids are stored independently, so setting a sub-area does not fill or clear
        /// the region, zone, territory or area.
        /// </summary>
        private int? regionId;

        public int? RegionId
        {
            get { return regionId; }
            set { SetProperty(ref regionId, value); }
        }

        private int? zoneId;

        public int? ZoneId
        {
            get { return zoneId; }
            set { SetProperty(ref zoneId, value); }
        }

        private int? territoryId;

        public int? TerritoryId
        {
            get { return territoryId; }
            set { SetProperty(ref territoryId, value); }
        }

        private int? areaId;

        public int? AreaId
        {
            get { return areaId; }
            set { SetProperty(ref areaId, value); }
        }

        private int? subAreaId;

        public int? SubAreaId
        {
            get { return subAreaId; }
            set { SetProperty(ref subAreaId, value); }
        }

        /// <summary>
        /// Each person id is its own field, so all three can be set at once.
        /// </summary>
        private int? salesmanId;

        public int? SalesmanId
        {
            get { return salesmanId; }
            set { SetProperty(ref salesmanId, value); }
        }

        private int? orderBookerId;

        public int? OrderBookerId
        {
            get { return orderBookerId; }
            set { SetProperty(ref orderBookerId, value); }
        }

        private int? deliveryPersonId;

        public int? DeliveryPersonId
        {
            get { return deliveryPersonId; }
            set { SetProperty(ref deliveryPersonId, value); }
        }

        /// <summary>
        /// Unset dates are DateTime.MinValue.
        /// </summary>
        private DateTime from;

        public DateTime From
        {
            get { return from; }
            set { SetProperty(ref from, value); }
        }

        private DateTime to;

        public DateTime To
        {
            get { return to; }
            set { SetProperty(ref to, value); }
        }
    }
}
