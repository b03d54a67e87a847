/*
 * Carries the filter for the expense detail report, with optional account, expense account,
 * contact, detail groups, master group and status, all as nullable values. The only validation
 * attribute ties To to From. Every setter routes through SetProperty.
 */
using System;
using LorroTix.Enumerations;
using LorroTix.Validations;

namespace LorroTix.Models.Reports.Parameters
{
    /// <summary>
    /// Filter of the expense detail report.
    /// </summary>
    public class ExpenseDetailParams : BaseModel
    {
        private int id;

        public int Id
        {
            get { return id; }
            set { SetProperty(ref id, value); }
        }

        private int[] branchIds;

        public int[] BranchIds
        {
            get { return branchIds; }
            set { SetProperty(ref branchIds, value); }
        }

        /// <summary>
        /// AccountId and ExpenseAccountId are two separate optional ids, each null when not chosen,
        /// and match the two account names on ExpenseDetailReportItem.
        /// </summary>
        private int? accountId;

        public int? AccountId
        {
            get { return accountId; }
            set { SetProperty(ref accountId, value); }
        }

        private int? expenseAccountId;

        public int? ExpenseAccountId
        {
            get { return expenseAccountId; }
            set { SetProperty(ref expenseAccountId, value); }
        }

        /// <summary>
        /// Only an id is kept for the contact; this filter has no Contact object.
        /// </summary>
        private int? contactId;

        public int? ContactId
        {
            get { return contactId; }
            set { SetProperty(ref contactId, value); }
        }

        /// <summary>
        /// The A and B group ids are independent optional selections, matching the two detail-group
        /// lists on the report row.
        /// </summary>
        private int? detailAGroupId;

        public int? DetailAGroupId
        {
            get { return detailAGroupId; }
            set { SetProperty(ref detailAGroupId, value); }
        }

        private int? detailBGroupId;

        public int? DetailBGroupId
        {
            get { return detailBGroupId; }
            set { SetProperty(ref detailBGroupId, value); }
        }

        private int? masterGroupId;

        public int? MasterGroupId
        {
            get { return masterGroupId; }
            set { SetProperty(ref masterGroupId, value); }
        }

        /// <summary>
        /// Null is a state distinct from every ExpenseStatus member.
        /// </summary>
        private ExpenseStatus? status;

        public ExpenseStatus? Status
        {
            get { return status; }
            set { SetProperty(ref status, value); }
        }

        private DateTime from;

        public DateTime From
        {
            get { return from; }
            set { SetProperty(ref from, value); }
        }

        private DateTime to;

        /// <summary>
        /// The attribute refers to From through this string literal, so a rename of From has to
        /// update it by hand.
        /// </summary>
        [DateEqualGreaterThan("From")]
        public DateTime To
        {
            get { return to; }
            set { SetProperty(ref to, value); }
        }
    }
}
