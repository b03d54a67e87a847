/*
 * Holds six AccountListItem roots, one per section. No total or profit is computed across them,
 * and any section left unassigned stays null.
 */
using System;

namespace LorroTix.Models.Reports
{
    /// <summary>
    /// The profit or loss statement as the server sends it: one account tree per section.
    /// </summary>
    public class ProfitOrLossResultSet : BaseModel
    {
        /// <summary>
        /// Each section is a single reference. Replacing it runs the setter, but changes made
        /// inside the AccountListItem do not.
        /// </summary>
        private AccountListItem revenue;

        public AccountListItem Revenue
        {
            get { return revenue; }
            set { SetProperty(ref revenue, value); }
        }

        /// <summary>
        /// No section has an initialiser, so a result set built without one reads null there.
        /// </summary>
        private AccountListItem directCost;

        public AccountListItem DirectCost
        {
            get { return directCost; }
            set { SetProperty(ref directCost, value); }
        }

        private AccountListItem expense;

        public AccountListItem Expense
        {
            get { return expense; }
            set { SetProperty(ref expense, value); }
        }

        private AccountListItem otherIncome;

        public AccountListItem OtherIncome
        {
            get { return otherIncome; }
            set { SetProperty(ref otherIncome, value); }
        }

        private AccountListItem otherExpense;

        public AccountListItem OtherExpense
        {
            get { return otherExpense; }
            set { SetProperty(ref otherExpense, value); }
        }

        private AccountListItem depreciation;

        public AccountListItem Depreciation
        {
            get { return depreciation; }
            set { SetProperty(ref depreciation, value); }
        }
    }
}
