/*
 * Holds one row of a per-customer report: a customer and a branch, each with an id and a name,
 * plus ten nullable amounts named Column0 to Column9. Every settable property stores into its
 * private field through the inherited SetProperty. TotalAmount is derived by adding the ten
 * amounts, so callers fill the columns and read the total without ever setting it.
 */
namespace LorroTix.Models.Reports
{
    public class AgedAccountReceivableReportItem : BaseModel
    {
        private int customerId;

        public int CustomerId
        {
            get { return customerId; }
            set { SetProperty(ref customerId, value); }
        }

        private string customerName;

        public string CustomerName
        {
            get { return customerName; }
            set { SetProperty(ref customerName, value); }
        }

        /// <summary>
        /// There is no setter or backing field, so the total is recomputed on every read from the
        /// current column values. The ?? operator counts each null column as zero: a row with only
        /// Column0 = 100 and Column3 = 50 set gives 150, and a row with every column null gives 0,
        /// not null. Decimal addition throws OverflowException if the sum goes beyond the range of
        /// decimal.
        /// </summary>
        public decimal TotalAmount
        {
            get => (Column0 ?? 0) + (Column1 ?? 0) + (Column2 ?? 0) + (Column3 ?? 0) + (Column4 ?? 0) + (Column5 ?? 0) + (Column6 ?? 0) + (Column7 ?? 0) + (Column8 ?? 0) + (Column9 ?? 0);
        }

        private int branchId;

        public int BranchId
        {
            get { return branchId; }
            set { SetProperty(ref branchId, value); }
        }

        private string branchName;

        public string BranchName
        {
            get { return branchName; }
            set { SetProperty(ref branchName, value); }
        }

        /// <summary>
        /// Column0 through Column9 are nullable, so a column left unset stays null rather than 0.
        /// Only TotalAmount treats null as zero; reading the column itself still returns null.
        /// </summary>
        private decimal? column0;

        public decimal? Column0
        {
            get { return column0; }
            set { SetProperty(ref column0, value); }
        }

        private decimal? column1;

        public decimal? Column1
        {
            get { return column1; }
            set { SetProperty(ref column1, value); }
        }

        private decimal? column2;

        public decimal? Column2
        {
            get { return column2; }
            set { SetProperty(ref column2, value); }
        }

        private decimal? column3;

        public decimal? Column3
        {
            get { return column3; }
            set { SetProperty(ref column3, value); }
        }

        private decimal? column4;

        public decimal? Column4
        {
            get { return column4; }
            set { SetProperty(ref column4, value); }
        }

        private decimal? column5;

        public decimal? Column5
        {
            get { return column5; }
            set { SetProperty(ref column5, value); }
        }

        private decimal? column6;

        public decimal? Column6
        {
            get { return column6; }
            set { SetProperty(ref column6, value); }
        }

        private decimal? column7;

        public decimal? Column7
        {
            get { return column7; }
            set { SetProperty(ref column7, value); }
        }

        private decimal? column8;

        public decimal? Column8
        {
            get { return column8; }
            set { SetProperty(ref column8, value); }
        }

        private decimal? column9;

        public decimal? Column9
        {
            get { return column9; }
            set { SetProperty(ref column9, value); }
        }
    }
}
