/*
 * Builds a new purchase invoice from an existing one, to be used as a copy. Populate copies the
 * source header, then sets the date to today and the status to Saved. It rebuilds every line, with
 * its discounts and taxes, as new objects. Each line's sale and maximum retail prices are not
 * copied: they are looked up in the given product list and divided by the copied exchange rate.
 * The product list must therefore be loaded before the call.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using LorroTix.Enumerations;
using LorroTix.Models;

namespace LorroTix.Extensions
{
    public static class PurchaseInvoiceExtensions
    {
        /// <summary>
        /// Copies a purchase invoice as a new saved invoice dated today. Header totals and line
        /// amounts are copied as stored. Every product referenced by a source line must appear
        /// exactly once in products, or Single throws.
        /// </summary>
        public static void Populate(this PurchaseInvoice purchaseInvoice, PurchaseInvoice source, List<Product> products)
        {
            purchaseInvoice.VendorId = source.VendorId;
            purchaseInvoice.Vendor = source.Vendor;
            purchaseInvoice.CurrencyId = source.CurrencyId;
            purchaseInvoice.Currency = source.Currency;
            // ExchangeRate must be assigned before the lines, which divide the product's sale and
            // retail prices by it.
            purchaseInvoice.ExchangeRate = source.ExchangeRate;
            // DateTime.Now.Date drops the time of day, so the copy is dated at midnight of the
            // device's current local day, whatever the source's date was.
            purchaseInvoice.Date = DateTime.Now.Date;
            purchaseInvoice.Reference = source.Reference;
            purchaseInvoice.Comments = source.Comments;
            purchaseInvoice.GrossAmount = source.GrossAmount;
            purchaseInvoice.TaxAmount = source.TaxAmount;
            purchaseInvoice.DiscountPercent = source.DiscountPercent;
            purchaseInvoice.DiscountAmount = source.DiscountAmount;
            purchaseInvoice.NetAmount = source.NetAmount;
            purchaseInvoice.MasterGroupId = source.MasterGroupId;
            purchaseInvoice.QuantityCalculation = source.QuantityCalculation;
            // The status is set to Saved whatever status the source had.
            purchaseInvoice.Status = PurchaseInvoiceStatus.Saved;
            // Any existing invoice lines are replaced.
            purchaseInvoice.PurchaseInvoiceDetails = new ObservableCollection<PurchaseInvoiceDetail>();

            // source.PurchaseInvoiceDetails must not be null. An empty source gives an invoice
            // with no lines but with the header totals still copied.
            foreach (var sourceDetail in source.PurchaseInvoiceDetails)
            {
                // The products lookup runs three times per line. If a product id is missing from
                // products or listed twice, Single throws InvalidOperationException. The header
                // and any lines already added stay on the invoice. Example: a product SalePrice of
                // 150 with ExchangeRate 1.5 gives a line SalePrice of 100.
                var detail = new PurchaseInvoiceDetail
                {
                    ProductId = sourceDetail.ProductId,
                    Product = products.Single(t => t.Id == sourceDetail.ProductId),
                    WarehouseId = sourceDetail.WarehouseId,
                    BatchId = sourceDetail.BatchId,
                    AccountId = sourceDetail.AccountId,
                    Description = sourceDetail.Description,
                    Quantity = sourceDetail.Quantity,
                    Price = sourceDetail.Price,
                    SalePrice = products.Single(t => t.Id == sourceDetail.ProductId).SalePrice / purchaseInvoice.ExchangeRate,
                    MaximumRetailPrice = products.Single(t => t.Id == sourceDetail.ProductId).MaximumRetailPrice / purchaseInvoice.ExchangeRate,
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
                    SerialNumber = sourceDetail.SerialNumber
                };
                // New collections are built so that adding or removing items on the copy's lines
                // does not touch the source's collections. sourceDetail.Discounts must not be
                // null.
                detail.Discounts = new ObservableCollection<PurchaseInvoiceDetailDiscount>();
                // Sort and AppliedOn are copied as stored, so the copy keeps the source's sequence
                // values.
                foreach (var sourceDetailDiscount in sourceDetail.Discounts)
                {
                    detail.Discounts.Add(new PurchaseInvoiceDetailDiscount
                    {
                        DiscountId = sourceDetailDiscount.DiscountId,
                        Discount = sourceDetailDiscount.Discount,
                        Sort = sourceDetailDiscount.Sort,
                        discountType = sourceDetailDiscount.discountType,
                        DiscountInPercent = sourceDetailDiscount.DiscountInPercent,
                        DiscountInAmount = sourceDetailDiscount.DiscountInAmount,
                        DiscountInPrice = sourceDetailDiscount.DiscountInPrice,
                        DiscountAmount = sourceDetailDiscount.DiscountAmount,
                        AppliedOn = sourceDetailDiscount.AppliedOn
                    });
                }
                // sourceDetail.Taxes must not be null either.
                detail.Taxes = new ObservableCollection<PurchaseInvoiceDetailTax>();
                // TaxRate is taken from the linked Tax, so Tax must be loaded on every source tax
                // line.
                foreach (var sourceDetailTax in sourceDetail.Taxes)
                {
                    // The line's TaxAmount and the header totals are copied, not recalculated from
                    // this TaxRate.
                    detail.Taxes.Add(new PurchaseInvoiceDetailTax
                    {
                        TaxId = sourceDetailTax.TaxId,
                        AppliedOn = sourceDetailTax.AppliedOn,
                        TaxRate = sourceDetailTax.Tax.Rate,
                        Tax = sourceDetailTax.Tax,
                        Sort = sourceDetailTax.Sort
                    });
                }
                // The line is added only after its discounts and taxes are built, so a throw
                // inside those loops leaves this line out of the invoice.
                purchaseInvoice.PurchaseInvoiceDetails.Add(detail);
            }
        }
    }
}
