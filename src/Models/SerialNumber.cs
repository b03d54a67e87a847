using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace LorroTix.Models
{
    public class SerialNumber
    {
        public int DocumentId { get; set; }

        public string DocumentType { get; set; }

        public int ProductId { get; set; }

        // The serials entered, joined by "|" as the lines store them and the serial page splits them.
        public string ProductSerialNumber => SerialnumberdetailList == null ? null : string.Join("|", SerialnumberdetailList.Select(x => x.SerialNumber));

        public decimal ScannedCount { get; set; }

        public decimal ScanQuantity { get; set; }

        public ObservableCollection<SerialNumberDetails> SerialnumberdetailList { get; set; }

        public int WarehouseId { get; set; }
    }
}
