/*
 * Fills a PurchaseReturn in place as a draft dated today, either as a copy of another return or
 * from a purchase invoice. Both paths copy currency, exchange rate, header totals and
 * QuantityCalculation. They then rebuild the detail collection line by line with warehouse, batch,
 * serial number, amounts, discounts and taxes. Each line's Product is resolved from the caller's
 * products list with Single. Sale and retail prices are recomputed from that product divided by
 * the return's ExchangeRate, which is why the rate is assigned before the detail loop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LorroTix.Enumerations;
using LorroTix.Models;

namespace LorroTix.Extensions
{
    public static class PurchaseReturnExtensions
    {
        /// <summary>
        /// Duplicates an existing return, keeping its totals and line amounts as stored, so the
        /// copy starts as a draft with the same figures as the source.
        /// </summary>
        public static void Populate(this PurchaseReturn purchaseReturn, PurchaseReturn source, List<Product> products)
		{
            purchaseReturn.VendorId = source.VendorId;
            purchaseReturn.CurrencyId = source.CurrencyId;
            purchaseReturn.Vendor = source.Vendor;
            purchaseReturn.Currency = source.Currency;
            // Set before the loop, because every line divides product prices by
            // purchaseReturn.ExchangeRate.
            purchaseReturn.ExchangeRate = source.ExchangeRate;
            purchaseReturn.Date = DateTime.Now.Date;
            purchaseReturn.Reference = source.Reference;
            purchaseReturn.Comments = source.Comments;
            purchaseReturn.GrossAmount = source.GrossAmount;
            purchaseReturn.TaxAmount = source.TaxAmount;
            purchaseReturn.DiscountPercent = source.DiscountPercent;
            purchaseReturn.DiscountAmount = source.DiscountAmount;
            purchaseReturn.NetAmount = source.NetAmount;
            purchaseReturn.MasterGroupId = source.MasterGroupId;
            purchaseReturn.QuantityCalculation = source.QuantityCalculation;
            purchaseReturn.Status = PurchaseReturnStatus.Draft;

            // A fresh collection replaces any existing lines, so repeated calls do not accumulate
            // rows.
            purchaseReturn.PurchaseReturnDetails = new System.Collections.ObjectModel.ObservableCollection<PurchaseReturnDetail>();
		    foreach (PurchaseReturnDetail sourceDetail in source.PurchaseReturnDetails)
		    {
                // Price and all discount and amount fields come from the source line, while
                // SalePrice and MaximumRetailPrice come from the current product: a
                // MaximumRetailPrice of 200 at a rate of 2 becomes 100. Single throws
                // InvalidOperationException when the product id is absent from products or matches
                // more than one entry.
                PurchaseReturnDetail detail = new PurchaseReturnDetail
                {
                    ProductId = sourceDetail.ProductId,
                    Product = products.Single(t => t.Id == sourceDetail.ProductId),
                    WarehouseId = sourceDetail.WarehouseId,
					BatchId = sourceDetail.BatchId,
					AccountId = sourceDetail.AccountId,
                    Description = sourceDetail.Description,
                    Quantity = sourceDetail.Quantity,
                    Price = sourceDetail.Price,
                    SalePrice = products.Single(t => t.Id == sourceDetail.ProductId).SalePrice / purchaseReturn.ExchangeRate,
                    MaximumRetailPrice = products.Single(t => t.Id == sourceDetail.ProductId).MaximumRetailPrice / purchaseReturn.ExchangeRate,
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
                // Each discount row is recreated as a new object with every field copied, keeping
                // the source's Sort and AppliedOn.
                detail.Discounts = new System.Collections.ObjectModel.ObservableCollection<PurchaseReturnDetailDiscount>();
                foreach (PurchaseReturnDetailDiscount sourceDetailDiscount in sourceDetail.Discounts)
                {
                    PurchaseReturnDetailDiscount detailDiscount = new PurchaseReturnDetailDiscount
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
                    };
                    detail.Discounts.Add(detailDiscount);
                }
                detail.Taxes = new System.Collections.ObjectModel.ObservableCollection<PurchaseReturnDetailTax>();
                foreach (PurchaseReturnDetailTax sourceDetailTax in sourceDetail.Taxes)
                {
                    // TaxRate is taken from the linked Tax's Rate instead of the source row's
                    // TaxRate, so if the two differ the copy gets the Tax's value; Tax must be
                    // non-null on every row.
                    PurchaseReturnDetailTax detailTax = new PurchaseReturnDetailTax
                    {
                        TaxId = sourceDetailTax.TaxId,
                        AppliedOn = sourceDetailTax.AppliedOn,
                        TaxRate = sourceDetailTax.Tax.Rate,
                        Tax = sourceDetailTax.Tax,
                        Sort = sourceDetailTax.Sort
                    };
                    detail.Taxes.Add(detailTax);
                }
                purchaseReturn.PurchaseReturnDetails.Add(detail);
            }
        }

        /// <summary>
        /// Turns a purchase invoice into a draft return of the whole invoice, linked back through
        /// PurchaseInvoiceId and the invoice's PurchaseReceiptId.
        /// </summary>
        public static void Populate(this PurchaseReturn purchaseReturn, PurchaseInvoice purchaseInvoice, List<Product> products)
		{
            purchaseReturn.PurchaseInvoiceId = purchaseInvoice.Id;
            purchaseReturn.PurchaseReceiptId = purchaseInvoice.PurchaseReceiptId;
            purchaseReturn.VendorId = purchaseInvoice.VendorId;
            purchaseReturn.CurrencyId = purchaseInvoice.CurrencyId;
            purchaseReturn.Vendor = purchaseInvoice.Vendor;
            purchaseReturn.Currency = purchaseInvoice.Currency;
            // The invoice's exchange rate is kept, so amounts stay in the invoice currency; it
            // must be set before the loop divides product prices by it.
            purchaseReturn.ExchangeRate = purchaseInvoice.ExchangeRate;
            purchaseReturn.Date = DateTime.Now.Date;
            purchaseReturn.Reference = purchaseInvoice.Reference;
            purchaseReturn.Comments = purchaseInvoice.Comments;
            // Header totals are copied unchanged from the invoice, matching the full set of lines
            // added below.
            purchaseReturn.GrossAmount = purchaseInvoice.GrossAmount;
            purchaseReturn.TaxAmount = purchaseInvoice.TaxAmount;
            purchaseReturn.DiscountPercent = purchaseInvoice.DiscountPercent;
            purchaseReturn.DiscountAmount = purchaseInvoice.DiscountAmount;
            purchaseReturn.NetAmount = purchaseInvoice.NetAmount;
            purchaseReturn.MasterGroupId = purchaseInvoice.MasterGroupId;
            purchaseReturn.QuantityCalculation = purchaseInvoice.QuantityCalculation;
            purchaseReturn.Status = PurchaseReturnStatus.Draft;

            purchaseReturn.PurchaseReturnDetails = new System.Collections.ObjectModel.ObservableCollection<PurchaseReturnDetail>();
		    // Every invoice line becomes one return line with the full invoiced quantity, so the
		    // draft starts as a return of everything invoiced.
		    foreach (PurchaseInvoiceDetail purchaseInvoiceDetail in purchaseInvoice.PurchaseInvoiceDetails)
		    {
                // Warehouse, batch and serial number are taken from the invoice line. SalePrice
                // and MaximumRetailPrice are recomputed from the product divided by the exchange
                // rate, so a SalePrice of 90 at a rate of 3 gives 30.
                PurchaseReturnDetail detail = new PurchaseReturnDetail
                {
                    ProductId = purchaseInvoiceDetail.ProductId,
                    Product = products.Single(t => t.Id == purchaseInvoiceDetail.ProductId),
                    WarehouseId = purchaseInvoiceDetail.WarehouseId,
					BatchId = purchaseInvoiceDetail.BatchId,
					AccountId = purchaseInvoiceDetail.AccountId,
                    Description = purchaseInvoiceDetail.Description,
                    Quantity = purchaseInvoiceDetail.Quantity,
                    Price = purchaseInvoiceDetail.Price,
                    SalePrice = products.Single(t => t.Id == purchaseInvoiceDetail.ProductId).SalePrice / purchaseReturn.ExchangeRate,
                    MaximumRetailPrice = products.Single(t => t.Id == purchaseInvoiceDetail.ProductId).MaximumRetailPrice / purchaseReturn.ExchangeRate,
                    DiscountInPercent = purchaseInvoiceDetail.DiscountInPercent,
                    DiscountInAmount = purchaseInvoiceDetail.DiscountInAmount,
                    DiscountInPrice = purchaseInvoiceDetail.DiscountInPrice,
                    GrossAmount = purchaseInvoiceDetail.GrossAmount,
                    TaxAmount = purchaseInvoiceDetail.TaxAmount,
                    DiscountAmount = purchaseInvoiceDetail.DiscountAmount,
                    NetAmount = purchaseInvoiceDetail.NetAmount,
                    DetailAGroupId = purchaseInvoiceDetail.DetailAGroupId,
                    DetailBGroupId = purchaseInvoiceDetail.DetailBGroupId,
                    QuantityCalculation = purchaseInvoiceDetail.QuantityCalculation,
                    SerialNumber = purchaseInvoiceDetail.SerialNumber
                };
                detail.Discounts = new System.Collections.ObjectModel.ObservableCollection<PurchaseReturnDetailDiscount>();
                // Invoice discount rows are mapped field by field onto return discount rows, which
                // are a separate type, so a property added to either type has to be listed here to
                // be carried over.
                foreach (PurchaseInvoiceDetailDiscount purchaseInvoiceDetailDiscount in purchaseInvoiceDetail.Discounts)
                {
                    PurchaseReturnDetailDiscount detailDiscount = new PurchaseReturnDetailDiscount
                    {
                        DiscountId = purchaseInvoiceDetailDiscount.DiscountId,
                        Discount = purchaseInvoiceDetailDiscount.Discount,
                        Sort = purchaseInvoiceDetailDiscount.Sort,
                        discountType = purchaseInvoiceDetailDiscount.discountType,
                        DiscountInPercent = purchaseInvoiceDetailDiscount.DiscountInPercent,
                        DiscountInAmount = purchaseInvoiceDetailDiscount.DiscountInAmount,
                        DiscountInPrice = purchaseInvoiceDetailDiscount.DiscountInPrice,
                        DiscountAmount = purchaseInvoiceDetailDiscount.DiscountAmount,
                        AppliedOn = purchaseInvoiceDetailDiscount.AppliedOn
                    };
                    detail.Discounts.Add(detailDiscount);
                }
                detail.Taxes = new System.Collections.ObjectModel.ObservableCollection<PurchaseReturnDetailTax>();
                // As with discounts, invoice tax rows become return tax rows, and because TaxRate
                // comes from Tax.Rate, each invoice tax row needs its Tax loaded.
                foreach (PurchaseInvoiceDetailTax purchaseInvoiceDetailTax in purchaseInvoiceDetail.Taxes)
                {
                    PurchaseReturnDetailTax detailTax = new PurchaseReturnDetailTax
                    {
                        TaxId = purchaseInvoiceDetailTax.TaxId,
                        AppliedOn = purchaseInvoiceDetailTax.AppliedOn,
                        TaxRate = purchaseInvoiceDetailTax.Tax.Rate,
                        Tax = purchaseInvoiceDetailTax.Tax,
                        Sort = purchaseInvoiceDetailTax.Sort
                    };
                    detail.Taxes.Add(detailTax);
                }
                purchaseReturn.PurchaseReturnDetails.Add(detail);
            }
        }
	}
}
