/*
 * Pairs a name and a balance with a quantity string. Only MyQuantity is written through
 * SetProperty; Name and Balance are plain auto-properties.
 */
using System;

namespace LorroTix.Models
{
    public class MoneyInHandItem : BaseModel
    {
        public string Name { get; set; }
        public decimal Balance { get; set; }

        private string myQuantity;

        public string MyQuantity
        {
            get { return myQuantity; }
            set { SetProperty(ref myQuantity, value); }
        }
    }
}
