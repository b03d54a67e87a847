/*
 * Fills a PurchaseReceipt in place as a new draft dated today, from another receipt, from a
 * purchase order, or from a sale order with a given warehouse. Each path rebuilds the detail
 * collection from the source lines. Each Product is looked up in the caller's products list with
 * Single, which throws unless exactly one product matches the id. Receipt lines carry quantities
 * and grouping only; no prices, discounts or taxes are copied.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LorroTix.Enumerations;
using LorroTix.Models;

namespace LorroTix.Extensions
{
    public static class PurchaseReceiptExtensions
    {
		/// <summary>
		/// Duplicates another receipt's header, warehouse, shipping address and lines, including
		/// batch and serial number, under today's date and Draft status.
		/// </summary>
		public static void Populate(this PurchaseReceipt purchaseReceipt, PurchaseReceipt source, List<Product> products)
		{
			purchaseReceipt.VendorId = source.VendorId;
			purchaseReceipt.Vendor = source.Vendor;
			purchaseReceipt.WarehouseId = source.WarehouseId;
			purchaseReceipt.Date = DateTime.Now.Date;
			purchaseReceipt.Reference = source.Reference;
			purchaseReceipt.ShippingAddress = source.ShippingAddress;
			purchaseReceipt.Comments = source.Comments;
			purchaseReceipt.MasterGroupId = source.MasterGroupId;
			purchaseReceipt.Status = PurchaseReceiptStatus.Draft;

            // Assigning a new collection discards any lines the target already held.
            purchaseReceipt.PurchaseReceiptDetails = new System.Collections.ObjectModel.ObservableCollection<PurchaseReceiptDetail>();
            foreach (PurchaseReceiptDetail sourceDetail in source.PurchaseReceiptDetails)
            {
                PurchaseReceiptDetail detail = new PurchaseReceiptDetail
                {
                    ProductId = sourceDetail.ProductId,
                    Product = products.Single(t => t.Id == sourceDetail.ProductId),
                    BatchId = sourceDetail.BatchId,
                    Description = sourceDetail.Description,
                    Quantity = sourceDetail.Quantity,
                    DetailAGroupId = sourceDetail.DetailAGroupId,
                    DetailBGroupId = sourceDetail.DetailBGroupId,
                    QuantityCalculation = sourceDetail.QuantityCalculation,
                    SerialNumber = sourceDetail.SerialNumber
                };
                purchaseReceipt.PurchaseReceiptDetails.Add(detail);
            }
        }

		/// <summary>
		/// Receives a purchase order. The receipt is linked through PurchaseOrderId, its lines
		/// mirror the order lines, and batch ids are supplied by the getBatchId callback.
		/// </summary>
		public static void Populate(this PurchaseReceipt purchaseReceipt, PurchaseOrder purchaseOrder, Func<int, int?> getBatchId, List<Product> products)
		{
            purchaseReceipt.PurchaseOrderId = purchaseOrder.Id;
			purchaseReceipt.VendorId = purchaseOrder.VendorId;
			purchaseReceipt.Vendor = purchaseOrder.Vendor;
			purchaseReceipt.Date = DateTime.Now.Date;
			purchaseReceipt.Reference = purchaseOrder.Reference;
			purchaseReceipt.Comments = purchaseOrder.Comments;
            purchaseReceipt.MasterGroupId = purchaseOrder.MasterGroupId;
            purchaseReceipt.Status = PurchaseReceiptStatus.Draft;

            purchaseReceipt.PurchaseReceiptDetails = new System.Collections.ObjectModel.ObservableCollection<PurchaseReceiptDetail>();
            foreach (PurchaseOrderDetail purchaseOrderDetail in purchaseOrder.PurchaseOrderDetails)
            {
                // When the product has HasBatch, getBatchId is called with BaseProductId if that
                // is set, otherwise with the line's own ProductId; a product 12 with base product
                // 5 calls getBatchId(5). Products without batches get a null BatchId. The test
                // reads purchaseOrderDetail.Product, so that navigation must be loaded on each
                // order line.
                PurchaseReceiptDetail detail = new PurchaseReceiptDetail
                {
                    ProductId = purchaseOrderDetail.ProductId,
                    Product = products.Single(t => t.Id == purchaseOrderDetail.ProductId),
                    BatchId = purchaseOrderDetail.Product.HasBatch ? (purchaseOrderDetail.Product.BaseProductId == null ? getBatchId(purchaseOrderDetail.ProductId) : getBatchId(purchaseOrderDetail.Product.BaseProductId.Value)) : null,
                    Description = purchaseOrderDetail.Description,
                    Quantity = purchaseOrderDetail.Quantity,
                    DetailAGroupId = purchaseOrderDetail.DetailAGroupId,
                    DetailBGroupId = purchaseOrderDetail.DetailBGroupId,
                    QuantityCalculation = purchaseOrderDetail.QuantityCalculation
                };
                purchaseReceipt.PurchaseReceiptDetails.Add(detail);
            }
        }

		/// <summary>
		/// Builds a draft receipt straight from a sale order into warehouseId, using the sale
		/// order's reference, comments and lines; of the vendor, only its Id is stored.
		/// </summary>
		public static void Populate(this PurchaseReceipt purchaseReceipt, SaleOrder saleOrder, int warehouseId, Vendor vendor, decimal exchangeRate, List<Product> products)
		{
			purchaseReceipt.VendorId = vendor.Id;
			purchaseReceipt.Date = DateTime.Now.Date;
			purchaseReceipt.Reference = saleOrder.Reference;
			purchaseReceipt.Comments = saleOrder.Comments;
			purchaseReceipt.WarehouseId = warehouseId;
			purchaseReceipt.MasterGroupId = saleOrder.MasterGroupId;
			purchaseReceipt.Status = PurchaseReceiptStatus.Draft;

			purchaseReceipt.PurchaseReceiptDetails = new System.Collections.ObjectModel.ObservableCollection<PurchaseReceiptDetail>();
			// One receipt line is added for each sale order line, with the same quantity,
			// description and grouping ids.
			foreach (SaleOrderDetail saleOrderDetail in saleOrder.SaleOrderDetails)
			{
				PurchaseReceiptDetail detail = new PurchaseReceiptDetail
				{
					PurchaseReceiptId = saleOrderDetail.SaleOrderId,
					ProductId = saleOrderDetail.ProductId,
					Product = products.Single(t => t.Id == saleOrderDetail.ProductId),
					Description = saleOrderDetail.Description,
					Quantity = saleOrderDetail.Quantity,
					DetailAGroupId = saleOrderDetail.DetailAGroupId,
					DetailBGroupId = saleOrderDetail.DetailBGroupId,
					QuantityCalculation = saleOrderDetail.QuantityCalculation
				};
				purchaseReceipt.PurchaseReceiptDetails.Add(detail);
			}
		}
	}
}
