namespace LorroTix.Converters
{
    public static class DecimalStringFormat
    {
        /// <summary>
        /// The format amounts are written with in texts: thousands separators and two decimals.
        /// </summary>
        public static string DecimalFormat = "N2";
    }
}
