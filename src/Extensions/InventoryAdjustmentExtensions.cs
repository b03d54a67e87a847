/*
 * Copies a stock adjustment's header and lines into another adjustment as a new draft. The date is
 * reset to today and the status to Draft. Each line is rebuilt as a new object, carrying its
 * product, batch, warehouse, quantity, cost, serial number and groups.
 */
using System;
using System.Collections.ObjectModel;
using LorroTix.Enumerations;
using LorroTix.Models;

namespace LorroTix.Extensions
{
    public static class InventoryAdjustmentExtensions
    {
        /// <summary>
        /// Copies a stock adjustment as a draft dated today. Product, Batch and Warehouse are taken
        /// from the source line, and the amounts are copied as stored.
        /// </summary>
        public static void Populate(this InventoryAdjustment inventoryAdjustment, InventoryAdjustment source)
        {
            inventoryAdjustment.AdjustmentTypeId = source.AdjustmentTypeId;
            inventoryAdjustment.AdjustmentType = source.AdjustmentType;
            // Only the date part is kept, so a copy made at 15:30 is dated today at 00:00.
            inventoryAdjustment.Date = DateTime.Now.Date;
            // The header total is copied, not summed again from the lines.
            inventoryAdjustment.NetAmount = source.NetAmount;
            inventoryAdjustment.MasterGroupId = source.MasterGroupId;
            inventoryAdjustment.MasterGroup = source.MasterGroup;
            // Draft (0) is below Pending (10), so the copy counts as unsaved.
            inventoryAdjustment.Status = InventoryAdjustmentStatus.Draft;
            // Any existing adjustment lines are replaced.
            inventoryAdjustment.InventoryAdjustmentDetails = new ObservableCollection<InventoryAdjustmentDetail>();

            foreach (var sourceDetail in source.InventoryAdjustmentDetails)
            {
                // Quantity, Cost and NetAmount are copied as they stand, so a line's NetAmount is
                // not worked out again from Quantity and Cost.
                var detail = new InventoryAdjustmentDetail
                {
                    ProductId = sourceDetail.ProductId,
                    Product = sourceDetail.Product,
                    BatchId = sourceDetail.BatchId,
                    Batch = sourceDetail.Batch,
                    WarehouseId = sourceDetail.WarehouseId,
                    Warehouse = sourceDetail.Warehouse,
                    Quantity = sourceDetail.Quantity,
                    Cost = sourceDetail.Cost,
                    NetAmount = sourceDetail.NetAmount,
                    SerialNumber = sourceDetail.SerialNumber,
                    DetailAGroupId = sourceDetail.DetailAGroupId,
                    DetailAGroup = sourceDetail.DetailAGroup,
                    DetailBGroupId = sourceDetail.DetailBGroupId,
                    DetailBGroup = sourceDetail.DetailBGroup
                };
                inventoryAdjustment.InventoryAdjustmentDetails.Add(detail);
            }
        }
    }
}
