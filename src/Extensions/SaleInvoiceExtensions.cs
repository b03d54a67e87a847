/*
 * Builds a draft sale invoice in place from an earlier document: another invoice, a quotation, an
 * order, a delivery, or a delivery combined with its order or quotation. Every overload overwrites
 * the header fields it handles, dates the invoice today, marks it Draft and replaces
 * SaleInvoiceDetails with a fresh collection of new line, discount and tax objects. Each line
 * resolves its product in the supplied products list, and purchase and maximum retail prices are
 * divided by the invoice's ExchangeRate, so the rate must be in place before the lines are built.
 * The two combined overloads first run the delivery overload, then overlay prices, batches and
 * taxes per product from the order or quotation.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using LorroTix.Enumerations;
using LorroTix.Models;

namespace LorroTix.Extensions
{
    public static class SaleInvoiceExtensions
    {
        /// <summary>
        /// Copies an existing invoice into a new draft. Warehouse, batch, selling price and amounts
        /// come from the source lines unchanged, and no link to a quotation, order or delivery is
        /// set. The products list must contain each product id on the source lines exactly once,
        /// because Single throws InvalidOperationException when it finds no match or several.
        /// </summary>
        public static void Populate(this SaleInvoice saleInvoice, SaleInvoice source, List<Product> products)
        {
            saleInvoice.CustomerId = source.CustomerId;
            saleInvoice.CurrencyId = source.CurrencyId;
            saleInvoice.Customer = source.Customer;
            saleInvoice.Currency = source.Currency;
            // Set before the line loop because each line's PurchasePrice and MaximumRetailPrice
            // are divided by this rate; for example a catalog purchase price of 150 with a rate of
            // 1.5 gives 100 on the line.
            saleInvoice.ExchangeRate = source.ExchangeRate;
            saleInvoice.AccountId = source.AccountId;
            // .Date drops the time of day, so the copy is dated today at midnight instead of
            // keeping the source date.
            saleInvoice.Date = DateTime.Now.Date;
            saleInvoice.Reference = source.Reference;
            saleInvoice.GrossAmount = source.GrossAmount;
            saleInvoice.TaxAmount = source.TaxAmount;
            saleInvoice.DiscountPercent = source.DiscountPercent;
            saleInvoice.DiscountAmount = source.DiscountAmount;
            saleInvoice.NetAmount = source.NetAmount;
            saleInvoice.MasterGroupId = source.MasterGroupId;
            // The copy starts as a draft whatever status the source invoice had.
            saleInvoice.Status = SaleInvoiceStatus.Draft;
            // A new collection, so the lines added below are not added to the source invoice's own
            // line collection.
            saleInvoice.SaleInvoiceDetails = new ObservableCollection<SaleInvoiceDetail>();

            // One invoice line is created per source line, in the source's order.
            foreach (var sourceDetail in source.SaleInvoiceDetails)
            {
                // Product comes from the products list rather than from the source line, and that
                // list also supplies the current purchase and maximum retail prices converted into
                // the invoice currency; selling price, discounts and amounts stay as on the source
                // line.
                var detail = new SaleInvoiceDetail
                {
                    ProductId = sourceDetail.ProductId,
                    BatchId = sourceDetail.BatchId,
                    Product = products.Single(t => t.Id == sourceDetail.ProductId),
                    Batch = sourceDetail.Batch,
                    WarehouseId = sourceDetail.WarehouseId,
                    AccountId = sourceDetail.AccountId,
                    Description = sourceDetail.Description,
                    Quantity = sourceDetail.Quantity,
                    Price = sourceDetail.Price,
                    PurchasePrice = products.Single(t => t.Id == sourceDetail.ProductId).PurchasePrice / saleInvoice.ExchangeRate,
                    MaximumRetailPrice = products.Single(t => t.Id == sourceDetail.ProductId).MaximumRetailPrice / saleInvoice.ExchangeRate,
                    DiscountInPercent = sourceDetail.DiscountInPercent,
                    DiscountInAmount = sourceDetail.DiscountInAmount,
                    DiscountInPrice = sourceDetail.DiscountInPrice,
                    GrossAmount = sourceDetail.GrossAmount,
                    TaxAmount = sourceDetail.TaxAmount,
                    DiscountAmount = sourceDetail.DiscountAmount,
                    NetAmount = sourceDetail.NetAmount,
                    PackingDetail = sourceDetail.PackingDetail,
                    DetailAGroupId = sourceDetail.DetailAGroupId,
                    DetailBGroupId = sourceDetail.DetailBGroupId,
                    QuantityCalculation = sourceDetail.QuantityCalculation
                };

                // Discount rows are rebuilt as new objects so the copy owns its own rows; the
                // referenced Discount itself is assigned, not duplicated.
                detail.Discounts = new ObservableCollection<SaleInvoiceDetailDiscount>();

                foreach (var discount in sourceDetail.Discounts)
                {
                    var d = new SaleInvoiceDetailDiscount
                    {
                        DiscountId = discount.DiscountId,
                        Discount = discount.Discount,
                        Sort = discount.Sort,
                        discountType = discount.discountType,
                        DiscountInPercent = discount.DiscountInPercent,
                        DiscountInAmount = discount.DiscountInAmount,
                        DiscountInPrice = discount.DiscountInPrice,
                        DiscountAmount = discount.DiscountAmount,
                        AppliedOn = discount.AppliedOn
                    };

                    detail.Discounts.Add(d);
                }

                detail.Taxes = new ObservableCollection<SaleInvoiceDetailTax>();

                foreach (var tax in sourceDetail.Taxes)
                {
                    // TaxRate is read from the linked Tax rather than from the source row, so the
                    // tax's present rate is used and tax.Tax must be loaded for every tax row.
                    var t = new SaleInvoiceDetailTax
                    {
                        TaxId = tax.TaxId,
                        AppliedOn = tax.AppliedOn,
                        TaxRate = tax.Tax.Rate,
                        Tax = tax.Tax,
                        Sort = tax.Sort
                    };

                    detail.Taxes.Add(t);
                }
                saleInvoice.SaleInvoiceDetails.Add(detail);
            }
        }


        /// <summary>
        /// Converts a quotation into a draft invoice linked through SaleQuotationId. Every line is
        /// placed in the given warehouse and gets its batch from getBatchId. Header amounts other
        /// than DiscountPercent are not copied.
        /// </summary>
        public static void Populate(this SaleInvoice saleInvoice, SaleQuotation saleQuotation, int warehouseId, Func<int, int?> getBatchId, List<Product> products)
        {
            saleInvoice.SaleQuotationId = saleQuotation.Id;
            saleInvoice.CustomerId = saleQuotation.CustomerId;
            saleInvoice.CurrencyId = saleQuotation.CurrencyId;
            saleInvoice.Customer = saleQuotation.Customer;
            saleInvoice.Currency = saleQuotation.Currency;
            saleInvoice.ExchangeRate = saleQuotation.ExchangeRate;
            saleInvoice.Date = DateTime.Now.Date;
            saleInvoice.Reference = saleQuotation.Reference;
            // The quotation's Terms text becomes the invoice Comments.
            saleInvoice.Comments = saleQuotation.Terms;
            saleInvoice.DiscountPercent = saleQuotation.DiscountPercent;
            saleInvoice.MasterGroupId = saleQuotation.MasterGroupId;
            saleInvoice.Status = SaleInvoiceStatus.Draft;
            saleInvoice.SaleInvoiceDetails = new ObservableCollection<SaleInvoiceDetail>();

            foreach (var saleQuotationDetail in saleQuotation.SaleQuotationDetails)
            {
                // The batch is looked up only for products with HasBatch, using the base product
                // id when there is one and the product's own id otherwise; products without
                // batches get null. For example HasBatch true with BaseProductId 7 calls
                // getBatchId(7). The test reads the Product navigation of the quotation line, so
                // that must be loaded.
                var detail = new SaleInvoiceDetail
                {
                    SaleInvoiceId = saleQuotationDetail.SaleQuotationId,
                    ProductId = saleQuotationDetail.ProductId,
                    Product = products.Single(t => t.Id == saleQuotationDetail.ProductId),
                    BatchId = (saleQuotationDetail.Product.HasBatch && saleQuotationDetail.Product.BaseProductId != null ? getBatchId(saleQuotationDetail.Product.BaseProductId.Value) : saleQuotationDetail.Product.HasBatch ? getBatchId(saleQuotationDetail.ProductId) : null),
                    WarehouseId = warehouseId,
                    AccountId = saleQuotationDetail.AccountId,
                    Description = saleQuotationDetail.Description,
                    Quantity = saleQuotationDetail.Quantity,
                    Price = saleQuotationDetail.Price,
                    PurchasePrice = products.Single(t => t.Id == saleQuotationDetail.ProductId).PurchasePrice / saleInvoice.ExchangeRate,
                    MaximumRetailPrice = products.Single(t => t.Id == saleQuotationDetail.ProductId).MaximumRetailPrice / saleInvoice.ExchangeRate,
                    DiscountInPercent = saleQuotationDetail.DiscountInPercent,
                    DiscountInAmount = saleQuotationDetail.DiscountInAmount,
                    DiscountInPrice = saleQuotationDetail.DiscountInPrice,
                    GrossAmount = saleQuotationDetail.GrossAmount,
                    TaxAmount = saleQuotationDetail.TaxAmount,
                    DiscountAmount = saleQuotationDetail.DiscountAmount,
                    NetAmount = saleQuotationDetail.NetAmount,
                    DetailAGroupId = saleQuotationDetail.DetailAGroupId,
                    DetailBGroupId = saleQuotationDetail.DetailBGroupId,
                    QuantityCalculation = saleQuotationDetail.QuantityCalculation
                };

                // Discount rows are copied into new objects in the same way as in the invoice
                // overload.
                detail.Discounts = new ObservableCollection<SaleInvoiceDetailDiscount>();

                foreach (var discount in saleQuotationDetail.Discounts)
                {
                    var d = new SaleInvoiceDetailDiscount
                    {
                        DiscountId = discount.DiscountId,
                        Discount = discount.Discount,
                        Sort = discount.Sort,
                        discountType = discount.discountType,
                        DiscountInPercent = discount.DiscountInPercent,
                        DiscountInAmount = discount.DiscountInAmount,
                        DiscountInPrice = discount.DiscountInPrice,
                        DiscountAmount = discount.DiscountAmount,
                        AppliedOn = discount.AppliedOn
                    };

                    detail.Discounts.Add(d);
                }

                detail.Taxes = new ObservableCollection<SaleInvoiceDetailTax>();

                foreach (var tax in saleQuotationDetail.Taxes)
                {
                    var t = new SaleInvoiceDetailTax
                    {
                        TaxId = tax.TaxId,
                        AppliedOn = tax.AppliedOn,
                        TaxRate = tax.Tax.Rate,
                        Tax = tax.Tax,
                        Sort = tax.Sort
                    };

                    detail.Taxes.Add(t);
                }

                saleInvoice.SaleInvoiceDetails.Add(detail);
            }
        }

        /// <summary>
        /// Converts a sale order into a draft invoice linked to the order. Unlike the quotation
        /// overload, line gross, tax, discount and net amounts are not copied, and only
        /// DiscountPercent of the header amounts is taken. Batches come from getBatchId under the
        /// same rule.
        /// </summary>
        public static void Populate(this SaleInvoice saleInvoice, SaleOrder saleOrder, int warehouseId, Func<int, int?> getBatchId, List<Product> products)
        {
            // The quotation link is carried over from the order, so the invoice points at whatever
            // quotation id the order holds.
            saleInvoice.SaleQuotationId = saleOrder.SaleQuotationId;
            saleInvoice.SaleOrderId = saleOrder.Id;
            saleInvoice.CustomerId = saleOrder.CustomerId;
            saleInvoice.Customer = saleOrder.Customer;
            saleInvoice.Currency = saleOrder.Currency;
            saleInvoice.CurrencyId = saleOrder.CurrencyId;
            saleInvoice.ExchangeRate = saleOrder.ExchangeRate;
            saleInvoice.Date = DateTime.Now.Date;
            saleInvoice.Reference = saleOrder.Reference;
            saleInvoice.Comments = saleOrder.Comments;
            saleInvoice.DiscountPercent = saleOrder.DiscountPercent;
            saleInvoice.MasterGroupId = saleOrder.MasterGroupId;
            saleInvoice.Status = SaleInvoiceStatus.Draft;
            saleInvoice.SaleInvoiceDetails = new ObservableCollection<SaleInvoiceDetail>();

            foreach (var saleOrderDetail in saleOrder.SaleOrderDetails)
            {
                // Batch selection follows the HasBatch and BaseProductId rule of the quotation
                // overload, here read from the order line's Product navigation.
                var detail = new SaleInvoiceDetail
                {
                    SaleInvoiceId = saleOrderDetail.SaleOrderId,
                    ProductId = saleOrderDetail.ProductId,
                    Product = products.Single(t => t.Id == saleOrderDetail.ProductId),
                    BatchId = (saleOrderDetail.Product.HasBatch && saleOrderDetail.Product.BaseProductId != null ? getBatchId(saleOrderDetail.Product.BaseProductId.Value) : saleOrderDetail.Product.HasBatch ? getBatchId(saleOrderDetail.ProductId) : null),
                    WarehouseId = warehouseId,
                    AccountId = saleOrderDetail.AccountId,
                    Description = saleOrderDetail.Description,
                    Quantity = saleOrderDetail.Quantity,
                    Price = saleOrderDetail.Price,
                    PurchasePrice = products.Single(t => t.Id == saleOrderDetail.ProductId).PurchasePrice / saleInvoice.ExchangeRate,
                    MaximumRetailPrice = products.Single(t => t.Id == saleOrderDetail.ProductId).MaximumRetailPrice / saleInvoice.ExchangeRate,
                    DiscountInPercent = saleOrderDetail.DiscountInPercent,
                    DiscountInAmount = saleOrderDetail.DiscountInAmount,
                    DiscountInPrice = saleOrderDetail.DiscountInPrice,
                    DetailAGroupId = saleOrderDetail.DetailAGroupId,
                    DetailBGroupId = saleOrderDetail.DetailBGroupId,
                    QuantityCalculation = saleOrderDetail.QuantityCalculation
                };

                detail.Discounts = new ObservableCollection<SaleInvoiceDetailDiscount>();

                foreach (var discount in saleOrderDetail.Discounts)
                {
                    var d = new SaleInvoiceDetailDiscount
                    {
                        DiscountId = discount.DiscountId,
                        Discount = discount.Discount,
                        Sort = discount.Sort,
                        discountType = discount.discountType,
                        DiscountInPercent = discount.DiscountInPercent,
                        DiscountInAmount = discount.DiscountInAmount,
                        DiscountInPrice = discount.DiscountInPrice,
                        DiscountAmount = discount.DiscountAmount,
                        AppliedOn = discount.AppliedOn
                    };

                    detail.Discounts.Add(d);
                }

                detail.Taxes = new ObservableCollection<SaleInvoiceDetailTax>();

                foreach (var tax in saleOrderDetail.Taxes)
                {
                    var t = new SaleInvoiceDetailTax
                    {
                        TaxId = tax.TaxId,
                        AppliedOn = tax.AppliedOn,
                        TaxRate = tax.Tax.Rate,
                        Tax = tax.Tax,
                        Sort = tax.Sort
                    };

                    detail.Taxes.Add(t);
                }

                saleInvoice.SaleInvoiceDetails.Add(detail);
            }
        }

        /// <summary>
        /// Builds a draft invoice from a delivery alone. The delivery supplies quantities, batches
        /// and its warehouse, while account, price, purchase price, maximum retail price and taxes
        /// come from the product record. Neither currency nor exchange rate is assigned here, so
        /// prices are divided by whatever ExchangeRate the invoice already holds. Discounts are not
        /// set.
        /// </summary>
        public static void Populate(this SaleInvoice saleInvoice, SaleDelivery saleDelivery, List<Product> products)
        {
            // All three document links are taken from the delivery, so the invoice records the
            // same quotation and order the delivery points to.
            saleInvoice.SaleQuotationId = saleDelivery.SaleQuotationId;
            saleInvoice.SaleOrderId = saleDelivery.SaleOrderId;
            saleInvoice.SaleDeliveryId = saleDelivery.Id;
            saleInvoice.CustomerId = saleDelivery.CustomerId;
            saleInvoice.Customer = saleDelivery.Customer;
            // This replaces any MasterGroupId that the combined overloads set before calling this
            // one.
            saleInvoice.MasterGroupId = saleDelivery.MasterGroupId;
            saleInvoice.Date = DateTime.Now.Date;
            saleInvoice.Reference = saleDelivery.Reference;
            saleInvoice.Comments = saleDelivery.Comments;
            saleInvoice.Status = SaleInvoiceStatus.Draft;
            saleInvoice.SaleInvoiceDetails = new ObservableCollection<SaleInvoiceDetail>();

            foreach (var saleDeliveryDetail in saleDelivery.SaleDeliveryDetails)
            {
                // Every line takes the warehouse of the delivery header.
                var detail = new SaleInvoiceDetail
                {
                    SaleInvoiceId = saleDeliveryDetail.SaleDeliveryId,
                    ProductId = saleDeliveryDetail.ProductId,
                    Product = products.Single(t => t.Id == saleDeliveryDetail.ProductId),
                    BatchId = saleDeliveryDetail.BatchId,
                    Batch = saleDeliveryDetail.Batch,
                    WarehouseId = saleDelivery.WarehouseId,
                    Description = saleDeliveryDetail.Description,
                    Quantity = saleDeliveryDetail.Quantity,
                    DetailAGroupId = saleDeliveryDetail.DetailAGroupId,
                    DetailBGroupId = saleDeliveryDetail.DetailBGroupId,
                    QuantityCalculation = saleDeliveryDetail.QuantityCalculation
                };

                // Single in the initializer above has already confirmed the product appears
                // exactly once in the list, so this lookup finds it and productDetail is not null.
                var productDetail = products.FirstOrDefault(p => p.Id == detail.ProductId);
                detail.AccountId = productDetail.SalesAccountId;
                // Catalog prices are converted into the invoice currency by dividing by the rate;
                // a sale price of 200 at rate 2 gives 100.
                detail.Price = productDetail.SalePrice / saleInvoice.ExchangeRate;
                detail.PurchasePrice = productDetail.PurchasePrice / saleInvoice.ExchangeRate;
                detail.MaximumRetailPrice = productDetail.MaximumRetailPrice / saleInvoice.ExchangeRate;
                detail.Taxes = new ObservableCollection<SaleInvoiceDetailTax>();

                // Taxes are taken from the product's sale taxes, not from the delivery line.
                foreach (var tax in productDetail.SaleTaxes)
                {
                    var t = new SaleInvoiceDetailTax
                    {
                        TaxId = tax.TaxId,
                        AppliedOn = tax.AppliedOn,
                        TaxRate = tax.Tax.Rate,
                        Tax = tax.Tax,
                        Sort = tax.Sort
                    };

                    detail.Taxes.Add(t);
                }

                saleInvoice.SaleInvoiceDetails.Add(detail);
            }
        }

        /// <summary>
        /// Builds an invoice from a delivery and the order behind it. The delivery overload creates
        /// one line per delivered item; each line is then matched to the first still unused order
        /// line for the same product, which supplies price, discounts, group ids and taxes. Lines
        /// with no match take catalog price and sale taxes.
        /// </summary>
        public static void Populate(this SaleInvoice saleInvoice, SaleDelivery saleDelivery, SaleOrder saleOrder, int warehouseId, Func<int, int?> getBatchId, List<Product> products)
        {
            // Header discounts are taken only from a saved order with Id above zero. The delivery
            // overload called next does not assign DiscountPercent or DiscountAmount, so these
            // survive it, but it does assign MasterGroupId from the delivery.
            if (saleOrder.Id > 0)
            {
                //Utilisé pour récupérer les groupes de prix et les remises
                saleInvoice.DiscountPercent = saleOrder.DiscountPercent;
                saleInvoice.DiscountAmount = saleOrder.DiscountAmount;
                saleInvoice.MasterGroupId = saleOrder.MasterGroupId;
            }
            // Must run before the loop below, because it replaces SaleInvoiceDetails with the
            // fresh lines that the loop then adjusts.
            saleInvoice.Populate(saleDelivery, products);

            // A zero rate after the delivery overload falls back to the order's rate; lines
            // already priced by that overload were divided by the earlier value, and only the
            // prices recomputed in the loop below use this one.
            if (saleInvoice.ExchangeRate == 0)
            {
                saleInvoice.ExchangeRate = saleOrder.ExchangeRate;
            }

            // A working copy of the order lines, so the Remove below consumes matches without
            // changing saleOrder.SaleOrderDetails.
            var saleOrderDetails = new List<SaleOrderDetail>();
            saleOrderDetails.AddRange(saleOrder.SaleOrderDetails);

            foreach (var detail in saleInvoice.SaleInvoiceDetails)
            {
                // Matching is by product only, taking the first remaining order line; with order
                // lines for product 5 at prices 10 then 12 and two delivered lines for product 5,
                // the first invoice line gets 10 and the second 12.
                var orderDetail = saleOrderDetails.FirstOrDefault(d => d.ProductId == detail.ProductId);
                // The delivery overload already resolved each ProductId with Single, so this
                // lookup finds the product.
                var productDetail = products.FirstOrDefault(p => p.Id == detail.ProductId);

                if (orderDetail != null)
                {
                    // The delivery's batch is replaced using the HasBatch and BaseProductId rule,
                    // read here from the catalog product rather than from a line navigation.
                    detail.BatchId = productDetail.HasBatch && productDetail.BaseProductId != null ? getBatchId(productDetail.BaseProductId.Value) : productDetail.HasBatch ? getBatchId(productDetail.Id) : null;
                    detail.Product = products.Single(t => t.Id == orderDetail.ProductId);
                    detail.WarehouseId = warehouseId;
                    // The order price is used as is, while purchase and maximum retail prices are
                    // recomputed from the catalog at the current rate.
                    detail.Price = orderDetail.Price;
                    detail.PurchasePrice = products.Single(t => t.Id == orderDetail.ProductId).PurchasePrice / saleInvoice.ExchangeRate;
                    detail.MaximumRetailPrice = products.Single(t => t.Id == orderDetail.ProductId).MaximumRetailPrice / saleInvoice.ExchangeRate;
                    detail.DiscountInPercent = orderDetail.DiscountInPercent;
                    detail.DiscountInAmount = orderDetail.DiscountInAmount;
                    detail.DiscountInPrice = orderDetail.DiscountInPrice;
                    detail.AccountId = orderDetail.AccountId;
                    detail.DetailAGroupId = orderDetail.DetailAGroupId;
                    detail.DetailBGroupId = orderDetail.DetailBGroupId;
                    detail.QuantityCalculation = orderDetail.QuantityCalculation;
                    detail.Taxes = new ObservableCollection<SaleInvoiceDetailTax>();
                    foreach (var tax in orderDetail.Taxes)
                    {
                        var t = new SaleInvoiceDetailTax
                        {
                            TaxId = tax.TaxId,
                            AppliedOn = tax.AppliedOn,
                            TaxRate = tax.Tax.Rate,
                            Tax = tax.Tax,
                            Sort = tax.Sort
                        };

                        detail.Taxes.Add(t);
                    }
                    // Removing the used order line makes the next invoice line for the same
                    // product match the following order line.
                    saleOrderDetails.Remove(orderDetail);
                }
                else
                {
                    // Lines without an order counterpart take the catalog sale price and the
                    // product's sale taxes; batch, warehouse and discounts stay as the delivery
                    // overload left them.
                    detail.Price = productDetail.SalePrice;
                    detail.PurchasePrice = products.Single(t => t.Id == productDetail.Id).PurchasePrice / saleInvoice.ExchangeRate;
                    detail.MaximumRetailPrice = products.Single(t => t.Id == productDetail.Id).MaximumRetailPrice / saleInvoice.ExchangeRate;
                    detail.Taxes = new ObservableCollection<SaleInvoiceDetailTax>();
                    foreach (var tax in productDetail.SaleTaxes)
                    {
                        var t = new SaleInvoiceDetailTax
                        {
                            TaxId = tax.TaxId,
                            AppliedOn = tax.AppliedOn,
                            TaxRate = tax.Tax.Rate,
                            Tax = tax.Tax,
                            Sort = tax.Sort
                        };

                        detail.Taxes.Add(t);
                    }
                }
                // Runs for matched and unmatched lines alike, so the product's sales account
                // replaces the AccountId copied from the order line above.
                detail.AccountId = productDetail.SalesAccountId;
            }
        }


        /// <summary>
        /// Applies the same overlay as the order variant, but against a quotation: each line is
        /// matched by product to the first unused quotation line. Unmatched lines change only price
        /// and taxes, keeping purchase and maximum retail prices, batch and warehouse from the
        /// delivery overload. No final step resets AccountId, so matched lines keep the quotation
        /// line's account.
        /// </summary>
        public static void Populate(this SaleInvoice saleInvoice, SaleDelivery saleDelivery, SaleQuotation saleQuotation, int warehouseId, Func<int, int?> getBatchId, List<Product> products)
        {
            // Only a saved quotation with Id above zero supplies header discounts; the
            // MasterGroupId set here is replaced by the delivery's in the call below.
            if (saleQuotation.Id > 0)
            {
                //Utilisé pour récupérer les groupes de prix et les remises
                saleInvoice.DiscountPercent = saleQuotation.DiscountPercent;
                saleInvoice.DiscountAmount = saleQuotation.DiscountAmount;
                saleInvoice.MasterGroupId = saleQuotation.MasterGroupId;
            }
            saleInvoice.Populate(saleDelivery, products);

            // As in the order variant, only the prices recomputed in the loop use this fallback
            // rate.
            if (saleInvoice.ExchangeRate == 0)
            {
                saleInvoice.ExchangeRate = saleQuotation.ExchangeRate;
            }

            var saleQuotationDetails = new ObservableCollection<SaleQuotationDetail>();
            // When the quotation has lines, this is its own collection rather than a copy, so the
            // Remove below takes matched lines out of saleQuotation.SaleQuotationDetails itself; a
            // null collection becomes an empty one and every invoice line is treated as unmatched.
            saleQuotationDetails = saleQuotation.SaleQuotationDetails ?? new ObservableCollection<SaleQuotationDetail>();

            foreach (var detail in saleInvoice.SaleInvoiceDetails)
            {
                // Matching is by product only, against the first quotation line not yet consumed.
                var quoteDetail = saleQuotationDetails.FirstOrDefault(d => d.ProductId == detail.ProductId);
                var productDetail = products.FirstOrDefault(p => p.Id == detail.ProductId);

                if (quoteDetail != null)
                {
                    // The quotation price is used as is, purchase and maximum retail prices are
                    // recomputed from the catalog at the current rate, and the quotation line's
                    // account replaces the sales account set by the delivery overload.
                    detail.Product = products.Single(t => t.Id == quoteDetail.ProductId);
                    detail.BatchId = productDetail.HasBatch && productDetail.BaseProductId != null ? getBatchId(productDetail.BaseProductId.Value) : productDetail.HasBatch ? getBatchId(productDetail.Id) : null;
                    detail.WarehouseId = warehouseId;
                    detail.Price = quoteDetail.Price;
                    detail.PurchasePrice = products.Single(t => t.Id == quoteDetail.ProductId).PurchasePrice / saleInvoice.ExchangeRate;
                    detail.MaximumRetailPrice = products.Single(t => t.Id == quoteDetail.ProductId).MaximumRetailPrice / saleInvoice.ExchangeRate;
                    detail.DiscountInPercent = quoteDetail.DiscountInPercent;
                    detail.DiscountInAmount = quoteDetail.DiscountInAmount;
                    detail.DiscountInPrice = quoteDetail.DiscountInPrice;
                    detail.AccountId = quoteDetail.AccountId;
                    detail.DetailAGroupId = quoteDetail.DetailAGroupId;
                    detail.DetailBGroupId = quoteDetail.DetailBGroupId;
                    detail.QuantityCalculation = quoteDetail.QuantityCalculation; 
                    detail.Taxes = new ObservableCollection<SaleInvoiceDetailTax>();
                    foreach (var tax in quoteDetail.Taxes)
                    {
                        var t = new SaleInvoiceDetailTax
                        {
                            TaxId = tax.TaxId,
                            AppliedOn = tax.AppliedOn,
                            TaxRate = tax.Tax.Rate,
                            Tax = tax.Tax,
                            Sort = tax.Sort
                        };

                        detail.Taxes.Add(t);
                    }
                    // Removing the matched quotation line lets a second invoice line for the same
                    // product match the next quotation line.
                    saleQuotationDetails.Remove(quoteDetail);
                }
                else
                {
                    // Without a quotation counterpart, only the price and taxes change, both taken
                    // from the product record.
                    detail.Price = productDetail.SalePrice;
                    detail.Taxes = new ObservableCollection<SaleInvoiceDetailTax>();
                    foreach (var tax in productDetail.SaleTaxes)
                    {
                        var t = new SaleInvoiceDetailTax
                        {
                            TaxId = tax.TaxId,
                            AppliedOn = tax.AppliedOn,
                            TaxRate = tax.Tax.Rate,
                            Tax = tax.Tax,
                            Sort = tax.Sort
                        };

                        detail.Taxes.Add(t);
                    }
                }
            }
        }
    }
}
