/*
 * Fills an existing SaleDelivery as a new draft dated today, from another delivery, a sale order
 * or a sale quotation. Each overload copies header fields and then swaps in a fresh detail
 * collection with one new SaleDeliveryDetail per source line, so any details the target held
 * before are dropped. The order and quotation overloads have no batch on their lines, so they ask
 * the caller's getBatchId delegate for one per batched product.
 */
using LorroTix.Enumerations;
using LorroTix.Models;
using System;
using System.Collections.ObjectModel;

namespace LorroTix.Extensions
{
    public static class SaleDeliveryExtensions
    {
        /// <summary>
        /// Copies the source's BatchId and SerialNumber as they stand instead of looking a batch
        /// up. It never assigns Id, SaleOrderId or SaleQuotationId, so the target keeps whatever
        /// values it already had.
        /// </summary>
        public static void Populate(this SaleDelivery saleDelivery, SaleDelivery source)
        {
            saleDelivery.CustomerId = source.CustomerId;
            // Taking .Date drops the time of day, so the delivery gets local midnight of the
            // current day rather than the source's date.
            saleDelivery.Date = DateTime.Now.Date;
            saleDelivery.Reference = source.Reference;
            saleDelivery.ShippingAddress = source.ShippingAddress;
            saleDelivery.Comments = source.Comments;
            saleDelivery.MasterGroupId = source.MasterGroupId;
            saleDelivery.WarehouseId = source.WarehouseId;
            // The status is reset to Draft whatever state the source was in.
            saleDelivery.Status = SaleDeliveryStatus.Draft;
            // A null source detail collection makes the foreach below throw.
            saleDelivery.SaleDeliveryDetails = new ObservableCollection<SaleDeliveryDetail>();
            foreach (var detail in source.SaleDeliveryDetails)
            {
                var newDetail = new SaleDeliveryDetail
                {
                    ProductId = detail.ProductId,
                    BatchId = detail.BatchId,
                    Product = detail.Product,
                    Batch = detail.Batch,
                    AccountId = detail.AccountId,
                    Description = detail.Description,
                    Quantity = detail.Quantity,
                    DetailAGroupId = detail.DetailAGroupId,
                    DetailBGroupId = detail.DetailBGroupId,
                    QuantityCalculation = detail.QuantityCalculation,
                    SerialNumber = detail.SerialNumber
                };

                saleDelivery.SaleDeliveryDetails.Add(newDetail);
            }
        }

        /// <summary>
        /// Records both the order's Id and the order's own SaleQuotationId. ShippingAddress and
        /// WarehouseId are not set here.
        /// </summary>
        public static void Populate(this SaleDelivery saleDelivery, SaleOrder saleOrder, Func<int, int?> getBatchId)
        {
            saleDelivery.SaleQuotationId = saleOrder.SaleQuotationId;
            saleDelivery.SaleOrderId = saleOrder.Id;
            saleDelivery.CustomerId = saleOrder.CustomerId;
            saleDelivery.Date = DateTime.Now.Date;
            saleDelivery.Reference = saleOrder.Reference;
            saleDelivery.Comments = saleOrder.Comments;
            saleDelivery.MasterGroupId = saleOrder.MasterGroupId;
            saleDelivery.Status = SaleDeliveryStatus.Draft;
            saleDelivery.SaleDeliveryDetails = new ObservableCollection<SaleDeliveryDetail>();
            foreach (var detail in saleOrder.SaleOrderDetails)
            {
                // SaleDeliveryId takes saleDelivery.Id as it is at call time. For BatchId: if
                // Product.HasBatch is false, BatchId is null and the delegate is not called.
                // Otherwise, a product with BaseProductId 7 calls getBatchId(7), and one without a
                // base calls getBatchId(detail.ProductId). detail.Product must be non-null.
                var newDetail = new SaleDeliveryDetail()
                {
                    SaleDeliveryId = saleDelivery.Id,
                    BatchId = detail.Product.HasBatch ? (detail.Product.BaseProductId == null ? getBatchId(detail.ProductId) : getBatchId(detail.Product.BaseProductId.Value)) : null,
                    AccountId = detail.AccountId,
                    ProductId = detail.ProductId,
                    Product = detail.Product,
                    Description = detail.Description,
                    Quantity = detail.Quantity,
                    DetailAGroupId = detail.DetailAGroupId,
                    DetailBGroupId = detail.DetailBGroupId,
                    QuantityCalculation = detail.QuantityCalculation
                };

                saleDelivery.SaleDeliveryDetails.Add(newDetail);
            }
        }

        /// <summary>
        /// The quotation's Terms go into Comments. SaleOrderId, ShippingAddress and WarehouseId are
        /// left unassigned.
        /// </summary>
        public static void Populate(this SaleDelivery saleDelivery, SaleQuotation saleQuotation, Func<int, int?> getBatchId)
        {
            saleDelivery.SaleQuotationId = saleQuotation.Id;
            saleDelivery.CustomerId = saleQuotation.CustomerId;
            saleDelivery.Date = DateTime.Now.Date;
            saleDelivery.Reference = saleQuotation.Reference;
            saleDelivery.Comments = saleQuotation.Terms;
            saleDelivery.MasterGroupId = saleQuotation.MasterGroupId;
            saleDelivery.Status = SaleDeliveryStatus.Draft;
            saleDelivery.SaleDeliveryDetails = new ObservableCollection<SaleDeliveryDetail>();
            foreach (var detail in saleQuotation.SaleQuotationDetails)
            {
                // BatchId follows the same HasBatch and BaseProductId rule as the sale order
                // overload.
                var newDetail = new SaleDeliveryDetail()
                {
                    SaleDeliveryId = saleDelivery.Id,
                    BatchId = detail.Product.HasBatch ? (detail.Product.BaseProductId == null ? getBatchId(detail.ProductId) : getBatchId(detail.Product.BaseProductId.Value)) : null,
                    AccountId = detail.AccountId,
                    ProductId = detail.ProductId,
                    Product = detail.Product,
                    Description = detail.Description,
                    Quantity = detail.Quantity,
                    DetailAGroupId = detail.DetailAGroupId,
                    DetailBGroupId = detail.DetailBGroupId,
                    QuantityCalculation = detail.QuantityCalculation
                };

                saleDelivery.SaleDeliveryDetails.Add(newDetail);
            }
        }
    }
}
