using System;

namespace LorroTix.Models
{
    /// <summary>
    /// Report names as the server's report routes spell them.
    /// </summary>
    public static class FileModule
    {
        public const string CustomerBalancesReport = "CustomerBalancesReport";
    }
}
