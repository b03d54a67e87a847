/*
 * Fills a sale return either from another sale return or from a sale invoice, producing a new
 * draft. Both overloads copy the header with today's date and Draft status, then rebuild each line
 * with new discount and tax rows, carrying over batch and warehouse ids. Each line's Product comes
 * from the supplied products list and its cost prices are divided by the return's exchange rate.
 * Referenced objects such as Customer, Currency, Discount and Tax are shared with the source
 * rather than cloned.
 */
using System.Collections.Generic;
using LorroTix.Enumerations;
using LorroTix.Models;
using System.Linq;
using System.Collections.ObjectModel;
using System;

namespace LorroTix.Extensions
{
    public static class SaleReturnExtensions
    {
        /// <summary>
        /// Copies a sale return into this one. The target's Id is not assigned, and replacing
        /// SaleReturnDetails below discards any lines the target already held.
        /// </summary>
        public static void Populate(this SaleReturn saleReturn, SaleReturn source, List<Product> products)
        {
            saleReturn.CustomerId = source.CustomerId;
            saleReturn.CurrencyId = source.CurrencyId;
            saleReturn.Customer = source.Customer;
            saleReturn.Currency = source.Currency;
            // Copied before the lines because each line divides its product's PurchasePrice and
            // MaximumRetailPrice by saleReturn.ExchangeRate; a product price of 300 at a rate of 3
            // becomes 100.
            saleReturn.ExchangeRate = source.ExchangeRate;
            // Today's date at midnight, not the source's date.
            saleReturn.Date = DateTime.Now.Date;
            saleReturn.Reference = source.Reference;
            saleReturn.Comments = source.Comments;
            saleReturn.GrossAmount = source.GrossAmount;
            saleReturn.TaxAmount = source.TaxAmount;
            saleReturn.DiscountPercent = source.DiscountPercent;
            saleReturn.DiscountAmount = source.DiscountAmount;
            saleReturn.NetAmount = source.NetAmount;
            saleReturn.MasterGroupId = source.MasterGroupId;
            saleReturn.QuantityCalculation = source.QuantityCalculation;
            // The copy always starts as Draft.
            saleReturn.Status = SaleReturnStatus.Draft;
            // The MasterGroup object is copied by reference alongside its id.
            saleReturn.MasterGroup = source.MasterGroup;
            saleReturn.MasterGroupId = source.MasterGroupId;
            saleReturn.SaleReturnDetails = new ObservableCollection<SaleReturnDetail>();

            foreach (var sourceDetail in source.SaleReturnDetails)
            {
                // This copy also carries BatchId, WarehouseId and the DetailAGroup and
                // DetailBGroup objects. Single throws InvalidOperationException unless exactly one
                // product in the list has the line's ProductId.
                var detail = new SaleReturnDetail
                {
                    ProductId = sourceDetail.ProductId,
                    Product = products.Single(t => t.Id == sourceDetail.ProductId),
                    BatchId = sourceDetail.BatchId,
                    WarehouseId = sourceDetail.WarehouseId,
                    AccountId = sourceDetail.AccountId,
                    Description = sourceDetail.Description,
                    Quantity = sourceDetail.Quantity,
                    Price = sourceDetail.Price,
                    PurchasePrice = products.Single(t => t.Id == sourceDetail.ProductId).PurchasePrice / saleReturn.ExchangeRate,
                    MaximumRetailPrice = products.Single(t => t.Id == sourceDetail.ProductId).MaximumRetailPrice / saleReturn.ExchangeRate,
                    DiscountInPercent = sourceDetail.DiscountInPercent,
                    DiscountInAmount = sourceDetail.DiscountInAmount,
                    DiscountInPrice = sourceDetail.DiscountInPrice,
                    GrossAmount = sourceDetail.GrossAmount,
                    TaxAmount = sourceDetail.TaxAmount,
                    DiscountAmount = sourceDetail.DiscountAmount,
                    NetAmount = sourceDetail.NetAmount,
                    DetailAGroupId = sourceDetail.DetailAGroupId,
                    DetailBGroupId = sourceDetail.DetailBGroupId,
                    QuantityCalculation = sourceDetail.QuantityCalculation,
                    DetailAGroup = sourceDetail.DetailAGroup,
                    DetailBGroup = sourceDetail.DetailBGroup,
                    Discounts = new ObservableCollection<SaleReturnDetailDiscount>(),
                    Taxes = new ObservableCollection<SaleReturnDetailTax>()
                };

                // Each discount row is new, so the copy can be edited without touching the source,
                // while the Discount itself is shared.
                foreach (var sourceDiscount in sourceDetail.Discounts)
                {
                    var discount = new SaleReturnDetailDiscount
                    {
                        DiscountId = sourceDiscount.DiscountId,
                        Discount = sourceDiscount.Discount,
                        Sort = sourceDiscount.Sort,
                        discountType = sourceDiscount.discountType,
                        DiscountInPercent = sourceDiscount.DiscountInPercent,
                        DiscountInAmount = sourceDiscount.DiscountInAmount,
                        DiscountInPrice = sourceDiscount.DiscountInPrice,
                        DiscountAmount = sourceDiscount.DiscountAmount,
                        AppliedOn = sourceDiscount.AppliedOn,
                    };
                    detail.Discounts.Add(discount);
                }

                // TaxRate is read from the linked Tax, so each source tax row must have Tax
                // loaded; a null Tax throws NullReferenceException.
                foreach (var sourceTax in sourceDetail.Taxes)
                {
                    var tax = new SaleReturnDetailTax
                    {
                        TaxId = sourceTax.TaxId,
                        AppliedOn = sourceTax.AppliedOn,
                        TaxRate = sourceTax.Tax.Rate,
                        Tax = sourceTax.Tax,
                        Sort = sourceTax.Sort,
                    };
                    detail.Taxes.Add(tax);
                }

                // The line is added once its discounts and taxes are complete.
                saleReturn.SaleReturnDetails.Add(detail);
            }
        }

        /// <summary>
        /// Builds a draft return from a sale invoice. It links back through SaleInvoiceId and
        /// copies ManualRoundOff, and unlike the return copy it does not set the header
        /// QuantityCalculation or the MasterGroup object. Every invoice line is carried over with
        /// its full quantity.
        /// </summary>
        public static void Populate(this SaleReturn saleReturn, SaleInvoice saleInvoice, List<Product> products)
        {
            saleReturn.SaleInvoiceId = saleInvoice.Id;
            saleReturn.CustomerId = saleInvoice.CustomerId;
            saleReturn.CurrencyId = saleInvoice.CurrencyId;
            saleReturn.Customer = saleInvoice.Customer;
            saleReturn.Currency = saleInvoice.Currency;
            // Must be set before the line loop, since line cost prices are divided by it.
            saleReturn.ExchangeRate = saleInvoice.ExchangeRate;
            saleReturn.Date = DateTime.Now.Date;
            saleReturn.Reference = saleInvoice.Reference;
            saleReturn.Comments = saleInvoice.Comments;
            saleReturn.GrossAmount = saleInvoice.GrossAmount;
            saleReturn.TaxAmount = saleInvoice.TaxAmount;
            saleReturn.DiscountPercent = saleInvoice.DiscountPercent;
            saleReturn.DiscountAmount = saleInvoice.DiscountAmount;
            saleReturn.NetAmount = saleInvoice.NetAmount;
            // The invoice's round-off is copied as is; totals are not recalculated here.
            saleReturn.ManualRoundOff = saleInvoice.ManualRoundOff;
            saleReturn.MasterGroupId = saleInvoice.MasterGroupId;
            saleReturn.Status = SaleReturnStatus.Draft;
            saleReturn.SaleReturnDetails = new ObservableCollection<SaleReturnDetail>();

            // saleInvoice.SaleInvoiceDetails must not be null; an invoice with no lines gives a
            // return with no lines.
            foreach (var saleInvoiceDetail in saleInvoice.SaleInvoiceDetails)
            {
                // Each invoice line maps field for field onto a return line, keeping its batch,
                // warehouse and account; Product is looked up with Single, which throws unless
                // exactly one product matches.
                var detail = new SaleReturnDetail
                {
                    SaleReturnId = saleInvoiceDetail.SaleInvoiceId,
                    ProductId = saleInvoiceDetail.ProductId,
                    Product = products.Single(t => t.Id == saleInvoiceDetail.ProductId),
                    BatchId = saleInvoiceDetail.BatchId,
                    WarehouseId = saleInvoiceDetail.WarehouseId,
                    AccountId = saleInvoiceDetail.AccountId,
                    Description = saleInvoiceDetail.Description,
                    Quantity = saleInvoiceDetail.Quantity,
                    Price = saleInvoiceDetail.Price,
                    PurchasePrice = products.Single(t => t.Id == saleInvoiceDetail.ProductId).PurchasePrice / saleReturn.ExchangeRate,
                    MaximumRetailPrice = products.Single(t => t.Id == saleInvoiceDetail.ProductId).MaximumRetailPrice / saleReturn.ExchangeRate,
                    DiscountInPercent = saleInvoiceDetail.DiscountInPercent,
                    DiscountInAmount = saleInvoiceDetail.DiscountInAmount,
                    DiscountInPrice = saleInvoiceDetail.DiscountInPrice,
                    GrossAmount = saleInvoiceDetail.GrossAmount,
                    TaxAmount = saleInvoiceDetail.TaxAmount,
                    DiscountAmount = saleInvoiceDetail.DiscountAmount,
                    NetAmount = saleInvoiceDetail.NetAmount,
                    DetailAGroupId = saleInvoiceDetail.DetailAGroupId,
                    DetailBGroupId = saleInvoiceDetail.DetailBGroupId,
                    QuantityCalculation = saleInvoiceDetail.QuantityCalculation,
                    Discounts = new ObservableCollection<SaleReturnDetailDiscount>(),
                    Taxes = new ObservableCollection<SaleReturnDetailTax>()
                };

                // Discount rows are recreated with the invoice line's sort order, type and
                // amounts.
                foreach (var sourceDiscount in saleInvoiceDetail.Discounts)
                {
                    var discount = new SaleReturnDetailDiscount
                    {
                        DiscountId = sourceDiscount.DiscountId,
                        Discount = sourceDiscount.Discount,
                        Sort = sourceDiscount.Sort,
                        discountType = sourceDiscount.discountType,
                        DiscountInPercent = sourceDiscount.DiscountInPercent,
                        DiscountInAmount = sourceDiscount.DiscountInAmount,
                        DiscountInPrice = sourceDiscount.DiscountInPrice,
                        DiscountAmount = sourceDiscount.DiscountAmount,
                        AppliedOn = sourceDiscount.AppliedOn
                    };
                    detail.Discounts.Add(discount);
                }

                // Requires Tax on every invoice tax row, since TaxRate is read from
                // sourceTax.Tax.Rate.
                foreach (var sourceTax in saleInvoiceDetail.Taxes)
                {
                    var tax = new SaleReturnDetailTax
                    {
                        TaxId = sourceTax.TaxId,
                        AppliedOn = sourceTax.AppliedOn,
                        TaxRate = sourceTax.Tax.Rate,
                        Tax = sourceTax.Tax,
                        Sort = sourceTax.Sort,
                    };
                    detail.Taxes.Add(tax);
                }

                // Lines keep the invoice's order.
                saleReturn.SaleReturnDetails.Add(detail);
            }
        }
    }
}
