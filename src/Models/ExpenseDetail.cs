/*
 * One bindable expense line, made of an account, an optional DetailAGroup and DetailBGroup, a
 * gross amount, a tax amount and the list of taxes applied to it. Setters pass their backing
 * fields by ref to BaseModel's SetProperty. AccountId and GrossAmount are the validated members,
 * and TaxAmount is stored rather than summed from Taxes.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;

namespace LorroTix.Models
{
    public class ExpenseDetail : BaseModel
    {
        private Account account;

        public Account Account
        {
            get { return account; }
            set { SetProperty(ref account, value); }
        }

        private int accountId;

        /// <summary>
        /// An unset AccountId of 0 fails with this message under DataAnnotations validation; any id
        /// from 1 up passes.
        /// </summary>
        [Range(1, int.MaxValue, ErrorMessage = "Account is required.")]
        public int AccountId
        {
            get { return accountId; }
            set { SetProperty(ref accountId, value); }
        }

        private string borderColor;

        public string BorderColor
        {
            get { return borderColor; }
            set { SetProperty(ref borderColor, value); }
        }

        private string description;

        public string Description
        {
            get { return description; }
            set { SetProperty(ref description, value); }
        }

        private DetailAGroup detailAGroup;

        public DetailAGroup DetailAGroup
        {
            get { return detailAGroup; }
            set { SetProperty(ref detailAGroup, value); }
        }

        private int? detailAGroupId;

        public int? DetailAGroupId
        {
            get { return detailAGroupId; }
            set { SetProperty(ref detailAGroupId, value); }
        }

        private DetailBGroup detailBGroup;

        public DetailBGroup DetailBGroup
        {
            get { return detailBGroup; }
            set { SetProperty(ref detailBGroup, value); }
        }

        private int? detailBGroupId;

        public int? DetailBGroupId
        {
            get { return detailBGroupId; }
            set { SetProperty(ref detailBGroupId, value); }
        }

        /// <summary>
        /// A flag stored for the caller; this class never sets it from validation results.
        /// </summary>
        private bool displayError;

        public bool DisplayError
        {
            get { return displayError; }
            set { SetProperty(ref displayError, value); }
        }

        /// <summary>
        /// Null until a caller assigns an identifier; this class creates none.
        /// </summary>
        private Guid? expenseDetialGUID;

        public Guid? ExpenseDetialGUID
        {
            get { return expenseDetialGUID; }
            set { SetProperty(ref expenseDetialGUID, value); }
        }

        private decimal? grossAmount;

        /// <summary>
        /// Only null fails. Because the value is nullable, an empty entry can be told apart from 0,
        /// and 0 or a negative amount still passes.
        /// </summary>
        [Required(ErrorMessage = "Gross amount is required.")]
        public decimal? GrossAmount
        {
            get { return grossAmount; }
            set { SetProperty(ref grossAmount, value); }
        }

        private int id;

        public int Id
        {
            get { return id; }
            set { SetProperty(ref id, value); }
        }

        private decimal taxAmount;

        public decimal TaxAmount
        {
            get { return taxAmount; }
            set { SetProperty(ref taxAmount, value); }
        }

        /// <summary>
        /// Null until assigned. Adding taxes to the collection does not change TaxAmount, which
        /// callers must set themselves.
        /// </summary>
        private ObservableCollection<ExpenseDetailTax> taxes;

        public ObservableCollection<ExpenseDetailTax> Taxes
        {
            get { return taxes; }
            set { SetProperty(ref taxes, value); }
        }
    }
}
