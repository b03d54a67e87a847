using System;
using System.Collections.ObjectModel;

namespace LorroTix.Models
{
    public class SerialNumber
    {
        public int DocumentId { get; set; }

        public string DocumentType { get; set; }

        public int ProductId { get; set; }

        public string ProductSerialNumber { get; set; }

        public decimal ScannedCount { get; set; }

        public decimal ScanQuantity { get; set; }

        public ObservableCollection<SerialNumberDetails> SerialnumberdetailList { get; set; }

        public int WarehouseId { get; set; }
    }
}
