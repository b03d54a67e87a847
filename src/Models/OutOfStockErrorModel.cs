/*
 * Wraps a list of out-of-stock items. List starts null until assigned.
 */
using System;
using System.Collections.Generic;

namespace LorroTix.Models
{
    public class OutOfStockErrorModel
    {
        public List<OutOfStockItem> List { get; set; }
    }
}
